using Zenrovio.Framework.Common;

namespace Zenrovio.Dormerex.Engineering
{
    /// <summary>
    /// An acoustic plumbing item (receiver, dome, earhook, tube ...) as the engineering model data
    /// holds it: its model measurement sets, MDA index, flags and display keys.
    /// </summary>
    public class AcousticPlumbingItem
    {
        public int Id { get; set; }

        public string Description { get; set; }

        public int ModelMeasurementSet { get; set; }

        /// <summary>
        /// False when the item has no ADRS measurement set; AdrsModelMeasurementSet is then -1.
        /// </summary>
        public bool HasAdrsData { get; set; }

        public int AdrsModelMeasurementSet { get; set; }

        public uint MdaIndex { get; set; }

        public int EarhookAndFilterValue { get; set; }

        public AcousticPlumbingIconType Icon { get; set; }

        public bool IsFittingDefault { get; set; }

        public bool IsMfgDefault { get; set; }

        public bool IsCategoryDefault { get; set; }

        public bool IsOccluded { get; set; }

        public bool IsThinTube { get; set; }

        public int DisplayOrder { get; set; }

        public string StringKey { get; set; }

        public int AcousticPlumbingItemCategory { get; set; }

        public string CategoryStringKey { get; set; }

        public bool SupportsIntegratedRealEarMeasurements { get; set; }

        public AcousticPlumbingOcclusionType OcclusionType { get; set; }

        public AcousticPlumbingConnector Connector { get; set; }

        /// <summary>
        /// The item's parameter set, or an empty string when it has none.
        /// </summary>
        public string ParameterSetXml { get; set; }

        public bool IsPediatricFittingDefaultGroup1 { get; set; }

        public bool IsPediatricFittingDefaultGroup2 { get; set; }

        public bool IsPediatricFittingDefaultGroup3 { get; set; }
    }
}

using Zenrovio.Dormerex;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// The engineering identity held in the instrument's manufacturer data area: which hybrid the
    /// instrument is built on. The hybrid id can only be changed while AccessMode is Write.
    /// </summary>
    public interface IEngineeringIdentityMda : IManufacturerDataArea
    {
        EngineeringIdentityMdaAccessMode AccessMode
        {
            get;
            set;
        }

        HybridID HybridId
        {
            get;
            set;
        }
    }
}

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The catalog edition and instrument configuration a product line is looked up for in the
    /// product catalog. Slope is empty or null for an instrument without a slope.
    /// </summary>
    public class LookupDataForProductLineID
    {
        public int CatalogID { get; set; }

        public int ProductFamilyID { get; set; }

        public int CircuitFeaturePackageID { get; set; }

        public int DesignGroupID { get; set; }

        public int Style { get; set; }

        public int PeakOutput { get; set; }

        public int Gain { get; set; }

        public string Slope { get; set; }
    }
}

/*
 * Holds one shared BitMaskFieldDefinition per named field of the audiology identity data, each
 * built once at type initialization from the field's name and three numbers. Entries appear in
 * order of their first number, which runs from 0 to 30 without decreasing.
 */
namespace Zenrovio.Dormerex.Audiology.Definition
{
    using Zenrovio.Framework.IO;

    /// <summary>
    /// Holding only static readonly fields means the definition references cannot be reassigned
    /// after initialization.
    /// </summary>
    public static class MdaDefinitionsAudiologyIdentityV2
    {
        /// <summary>
        /// The string argument repeats the field name exactly; nothing here ties the two together
        /// when renaming.
        /// </summary>
        public static readonly BitMaskFieldDefinition ReleaseVersion = new BitMaskFieldDefinition("ReleaseVersion", 0, 7, 6);

        public static readonly BitMaskFieldDefinition DevelopmentVersion = new BitMaskFieldDefinition("DevelopmentVersion", 0, 1, 6);

        public static readonly BitMaskFieldDefinition ProductFamilyId = new BitMaskFieldDefinition("ProductFamilyId", 2, 3, 12);

        public static readonly BitMaskFieldDefinition ProductLineId = new BitMaskFieldDefinition("ProductLineId", 4, 6, 15);

        public static readonly BitMaskFieldDefinition MatrixPeakOutput = new BitMaskFieldDefinition("MatrixPeakOutput", 6, 7, 8);

        public static readonly BitMaskFieldDefinition MatrixGain = new BitMaskFieldDefinition("MatrixGain", 7, 6, 7);

        public static readonly BitMaskFieldDefinition DesignGroupId = new BitMaskFieldDefinition("DesignGroupId", 8, 4, 13);

        /// <summary>
        /// This entry and the next two share the first number 10, as StyleId and
        /// CircuitFeaturePackageId share 16 and FitDepthId and AidState share 18.
        /// </summary>
        public static readonly BitMaskFieldDefinition IsBrandedBySuite = new BitMaskFieldDefinition("IsBrandedBySuite", 10, 7, 1);
        
        public static readonly BitMaskFieldDefinition SerialNumberLength = new BitMaskFieldDefinition("SerialNumberLength", 10, 6, 4);
        
        public static readonly BitMaskFieldDefinition SerialNumber = new BitMaskFieldDefinition("SerialNumber", 10, 2, 40);

        public static readonly BitMaskFieldDefinition StyleId = new BitMaskFieldDefinition("StyleId", 16, 7, 6);

        public static readonly BitMaskFieldDefinition CircuitFeaturePackageId = new BitMaskFieldDefinition("CircuitFeaturePackageId", 16, 1, 10);

        public static readonly BitMaskFieldDefinition FitDepthId = new BitMaskFieldDefinition("FitDepthId", 18, 5, 2);
        
        public static readonly BitMaskFieldDefinition AidState = new BitMaskFieldDefinition("AidState", 18, 3, 4);

        public static readonly BitMaskFieldDefinition BrandTime = new BitMaskFieldDefinition("BrandTime", 19, 7, 32);

        /// <summary>
        /// Its last number is 0, while every other entry has a positive one.
        /// </summary>
        public static readonly BitMaskFieldDefinition EndOfUserAreaA = new BitMaskFieldDefinition("EndOfUserAreaA", 30, 7, 0);
        // End of User A
    }
}

using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Rules shared by the instruments and the target generation.
    /// </summary>
    public static class CommonFunctions
    {
        /// <summary>
        /// True for a music memory (MECO) that gets the music targets: a music environment on any
        /// family but the partner's bone conduction device, whose music memory keeps the normal
        /// target.
        /// </summary>
        public static bool IsMusicMECO(MemoryEnvironment memoryEnvironment, ProductFamily productFamily)
        {
            return memoryEnvironment.IsMusicMECOEnvironment() && !productFamily.IsPelvitixMedBoneProductFamily();
        }

        /// <summary>
        /// The vent the model starts with when no acoustic option says otherwise (VIP-9887, at the
        /// callers): every product defaults to occluded and an open RIC to Vent 1.
        /// </summary>
        public static ModelingVent GetDefaultModelingVent(Audiogram audiogram, Matrix matrix, int styleId, RICReceiverTypeEnum receiverType,
            Side side, Side earSide, ProductFamily productFamily)
        {
            return (Style)styleId == Style.RicOpen ? ModelingVent.Vent1Occluded : ModelingVent.Occluded;
        }
    }
}

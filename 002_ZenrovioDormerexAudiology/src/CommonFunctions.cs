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
        /// The vent the model starts with for an ear: the larger the low-frequency loss (the mean
        /// air threshold at 250 and 500 Hz of earSide), the smaller the vent; an ear with no
        /// thresholds entered there is occluded (Vent 1), the default for every product.
        /// </summary>
        public static ModelingVent GetDefaultModelingVent(Audiogram audiogram, Matrix matrix, int styleId, RICReceiverTypeEnum receiverType,
            Side side, Side earSide, ProductFamily productFamily)
        {
            if (audiogram == null || (earSide != Side.Left && earSide != Side.Right))
            {
                return ModelingVent.Occluded;
            }

            AudiogramCurve thresholds = audiogram.GetATLCurve(earSide);
            var lowFrequencyThresholds = new System.Collections.Generic.List<double>();
            foreach (int frequency in new[] { 250, 500 })
            {
                AudiogramPoint point;
                if (thresholds != null && thresholds.TryGetValue(frequency, out point) && point != null &&
                    point.AudiogramPointType == AudiogramPointType.Air && point.Value != -32767)
                {
                    lowFrequencyThresholds.Add(point.Value);
                }
            }

            if (lowFrequencyThresholds.Count == 0)
            {
                return ModelingVent.Occluded;
            }

            double lowFrequencyLoss = System.Linq.Enumerable.Average(lowFrequencyThresholds);
            if (lowFrequencyLoss <= 20)
            {
                return ModelingVent.Open;
            }
            if (lowFrequencyLoss <= 30)
            {
                return ModelingVent.Large;
            }
            if (lowFrequencyLoss <= 40)
            {
                return ModelingVent.Medium;
            }
            if (lowFrequencyLoss <= 55)
            {
                return ModelingVent.Small;
            }
            return ModelingVent.Occluded;
        }
    }
}

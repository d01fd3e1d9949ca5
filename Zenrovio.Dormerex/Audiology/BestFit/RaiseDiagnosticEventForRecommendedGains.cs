using System;

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// The Raise diagnostic event for recommended gains
    /// </summary>
    public class RaiseDiagnosticEventForRecommendedGains : System.EventArgs
    {
        /// <summary>
        /// Band gains.
        /// </summary>
        public double[] BandGains;
        /// <summary>
        /// Soft channel gains
        /// </summary>
        public double[] SoftChannelGains;
        /// <summary>
        /// Average channel gains
        /// </summary>
        public double[] AverageChannelGains;
        /// <summary>
        /// Loud channel gains
        /// </summary>
        public double[] LoudChannelGains;
        /// <summary>
        /// Target match service object.
        /// </summary>
        public Zenrovio.Dormerex.Audiology.TargetMatch.TargetMatchService TargetMatchService;

        /// <summary>
        /// The raise diagnostic event for recommended gains
        /// </summary>
        /// <param name="bandGains"></param>
        /// <param name="softChannelGains"></param>
        /// <param name="averageChannelGains"></param>
        /// <param name="loudChannelGains"></param>
        /// <param name="targetMatchService"></param>
        public RaiseDiagnosticEventForRecommendedGains(double[] bandGains, double[] softChannelGains, double[] averageChannelGains, double[] loudChannelGains, Zenrovio.Dormerex.Audiology.TargetMatch.TargetMatchService targetMatchService)
        {
            // The arrays and the service are stored by reference, so a handler sees later changes
            // made by the raiser and can change them in turn.
            BandGains = bandGains;
            SoftChannelGains = softChannelGains;
            AverageChannelGains = averageChannelGains;
            LoudChannelGains = loudChannelGains;
            TargetMatchService = targetMatchService;
        }
    }
}

namespace Zenrovio.Dormerex.Audiology.TargetMatch
{
   /// <summary>
   /// Chooses how the compression slope is fitted when loud levels are included.
   /// </summary>
   public enum ErrorOptimization
   {
      None,
      /// <summary>
      /// Fits the slope from the soft and loud end points instead of least squares.
      /// </summary>
      PeakReduction
   }
}

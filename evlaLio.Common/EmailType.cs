/*
 * Shared enums. Several use aliases: FittingSide.Binaural and Bilateral equal Both (2), while
 * Unknown, NoConfiguration and NoConnectionSelected equal None (-1). Enum.ToString may print any
 * of the names that share a value.
 */
namespace evlaLio.Common
{
   public enum ProgressStatusEnum
   {
      Running = 0,
      Success = 1,
      Error = 2,
   }

   public enum FittingSide
   {
      /// <summary>
      /// FittingSide.Right is 0 but Side.Left is 0, so an integer cast between the two enums swaps
      /// the sides.
      /// </summary>
      Right = 0,
      Left = 1,
      Both = 2,
      None = -1,
      Binaural = Both,
      Unknown = None,
      NoConfiguration = None,
      Bilateral = Both,
      NoConnectionSelected = None,
      Tinnitus = 3
   }

   public enum Side
   {
      Left = 0,
      Right = 1,
   }

   public enum LocationKey
   {
      Recent = 0,
      Last = 1,
   }

   public enum FeatureState
   {
      None = -1,
      Off = 0,
      On = 1,
      NotApplicable = None,
      Active = On,
   }

   public enum Tier
   {
      /// <summary>
      /// No Tier member has the value 0; NotAvailable equals Unknown and NONEVOLV_LOW equals Low.
      /// </summary>
      Unknown = -1,
      EntryLevel = 1,
      Low = 2,
      Mid = 3,
      High = 4,
      Flagship = 5,
      Economy = 6,
      NotAvailable = Unknown,
      NONEVOLV_LOW = Low,
      NightHawk = 7,
      TeslaIota = 8,
      TeslaLambda = 9,
      TeslaKappa = 10,
      TeslaEpsilon = 11,
      TeslaTheta = 12,
      NotSpecifiedTier = 13,
   }
}

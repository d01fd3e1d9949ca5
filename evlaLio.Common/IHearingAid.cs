/*
 * State of the aid on one Side: identifiers, battery, volume and signal levels, memories,
 * streaming, tinnitus settings, power-on gain, firmware bytes and product tier.
 */
namespace evlaLio.Common
{
   public interface IHearingAid
   {
      Side Side { get; set; }	
      string ID { get; set; }
      string OtherID { get; set; }
      int BatteryLevel { get; set; }
      int Volume { get; set; }
      int ReturnLevel { get; set; }
      int SignalStrength { get; set; }

      void AddMemory(int memoryID);

      FeatureState StreamingStatus { get; set; }

      bool AreAllProfessionalMemoriesLoaded { get; set; }
      bool IsReconnecting { get; set; }
      string Manufacturer { get; set; }
      /// <summary>
      /// These two properties are get-only, so only the implementation sets them.
      /// </summary>
      int PreStreamingVolume { get;}
      byte[] FirmwareVersion { get; }

      int TinnitusLevel { get; set; }
      int TinnitusMuteState { get; set; }
      int TinnitusReturnLevel { get; set; }

      double PowerOnGainPercent { get; set; }
      Tier ProductTier { get; set; }
   }
}

/*
 * Contract for a source of per-aid values. Events report values as they change or are received,
 * while the methods write settings and request reads. Methods that take a Side act on one aid, and
 * those named for all peripherals or all sides act on every connected aid.
 */
using System.Threading.Tasks;

namespace evlaLio.Common
{
   public interface IAidCharacteristicSource
   {
      event System.EventHandler<IntCharacteristicEventArgs> BatteryLevelChanged;
      event System.EventHandler<IntCharacteristicEventArgs> SignalStrengthChanged;
      event System.EventHandler<StringCharacteristicEventArgs> AidIDChanged;
      event System.EventHandler<StringCharacteristicEventArgs> OtherHAIdChanged;
      event System.EventHandler<IntCharacteristicEventArgs> VolumeChanged;
      event System.EventHandler<TinnitusLevelEventArgs> TinnitusLevelChanged;
      event System.EventHandler<IntCharacteristicEventArgs> ActiveMemoryIndexChanged;
      event System.EventHandler<SideEventArgs> AidDiscovered;
      event System.EventHandler<IntCharacteristicEventArgs> StreamingChanged;
      event System.EventHandler<StringCharacteristicEventArgs> ManufacturerChanged;
      event System.EventHandler<BoolCharacteristicEventArgs> NoiseControlChanged;
      event System.EventHandler<CharacteristicEventArgs<byte[]>> VersionChanged;
      event System.EventHandler<IntCharacteristicEventArgs> DefaultVolumeReceived;
      event System.EventHandler<IntCharacteristicEventArgs> DefaultTinnitusLevelReceived;
      event System.EventHandler<IntListEventArgs> TinnitusMemoryEnabled;
      event System.EventHandler<HaInfoEventArgs> HaInfoChanged;

      /// <summary>
      /// The side comes second here but last in WriteTinnitusLevel, so callers must check the
      /// argument order.
      /// </summary>
      void WriteDeviceVolume(int value, Side side, int returnLevel);

      void WriteTinnitusLevel(int muteState, int level, int returnLevel, Side side);

      void ReadAudioCharacteristic(Side side);

      /// <summary>
      /// raiseChangeEvents lets a caller choose whether the change events fire; the bool result
      /// reports the outcome of the write.
      /// </summary>
      Task<bool> WriteActiveMemoryToAllPeripherals(int memoryID, bool raiseChangeEvents);

      Task WriteCustomMemoryNameToAllPeripherals(string memoryName);

      /// <summary>
      /// Progress is reported through the given IProgress while the returned task runs.
      /// </summary>
      Task GetAllMemories(Side side, System.IProgress<MemoryProgress> progress);

      /// <summary>
      /// Meant to be used in pairs with StopListeningForRSSI.
      /// </summary>
      void StartListeningForRSSI();

      void StopListeningForRSSI();

      /// <summary>
      /// Looks up the program name for one memory index on one side.
      /// </summary>
      Task<string> GetSelectedProgramName(int memoryIndex, Side side);

      void ReadStreamingStatus();

      void WriteNoiseControlToAllSides(bool isOn);
   }
}

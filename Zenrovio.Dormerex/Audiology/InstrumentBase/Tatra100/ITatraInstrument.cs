using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    /// enumeration for the FirmwareInputLevel of instrument.
    /// </summary>
    /// <exclude>Excluded</exclude>
    [System.Reflection.Obfuscation(Exclude = true)]
    enum FirmwareInputLevelx
    {
        /// <summary>
        /// Below 40dBSPL
        /// </summary>
        Below40 = 0,
        /// <summary>
        /// 40 - 45dBSPL
        /// </summary>
        Between40and45,
        /// <summary>
        /// 45 - 50dBSPL
        /// </summary>
        Between45and50,
        /// <summary>
        /// 50 - 55dBSPL
        /// </summary>
        Between50and55,
        /// <summary>
        /// 55 - 60dBSPL
        /// </summary>
        Between55and60,
        /// <summary>
        /// 60 - 65dBSPL
        /// </summary>
        Between60and65,
        /// <summary>
        /// 65 - 70dBSPL
        /// </summary>
        Between65and70,
        /// <summary>
        /// 70 - 75dBSPL
        /// </summary>
        Between70and75,
        /// <summary>
        /// 75 - 80dBSPL
        /// </summary>
        Between75and80,
        /// <summary>
        /// 80 - 85dBSPL
        /// </summary>
        Between80and85,
        /// <summary>
        /// 85 - 90dBSPL
        /// </summary>
        Between85and90,
        /// <summary>
        /// Above 90dBSPL
        /// </summary>
        Above90
    }
    /// <exclude>Excluded</exclude>
    public enum SmoothingAlgorithm { Unknown = 0, Akima, Linear };
    
    /// <summary>
    /// Writes each instrument block out in turn; each method name matches a Deserialize method in
    /// the companion interface.
    /// </summary>
    interface ITatraInstrumentSerializer
    {
        void SerializeInstrumentBuilderInputs();
        void SerializeAudiologyIdentity();
        void SerializeFirmwareConfig();
        void SerializeFirmwareVersion();
        /// <summary>
        /// The flag separates snapshots taken for undo from ordinary serialization.
        /// </summary>
        void SerializeFittingMda(bool serializeForUndo);
	    void SerializeMicAndRecvrCalibExtensionData();
        void SerializeSurfWirelessConfiguration();
        void SerializeReceiverLinearity();
        void SerializeFirmwareFeatureVersions();
        /// <summary>
        /// Memories 1 to 6 each have their own method, so adding a memory slot means adding a
        /// method here and in the deserializer.
        /// </summary>
        void SerializeMemory1();
        void SerializeMemory2();
        void SerializeMemory3();
        void SerializeMemory4();
        void SerializeMemory5();
        void SerializeMemory6();
        void SerializeGlobalParameters_Digital();
        void SerializeGlobalParameters_Acoustic();
        void SerializeSelfLearningStates();
        void SerializeEngineeringIdentity();
        void SerializeLinkedMemories();
        void SerializeDataLog();
        void SerializeDataLogParameters();
        /// <summary>
        /// As with the fitting data, undo snapshots take a separate path.
        /// </summary>
        void SerializeModel(bool serializeForUndo);
        void SerializeReminderInterval();
        void SerializeSelfDiagnostics();
        void SerializeBluetoothBlocks();
        void SerializeAutoAcclimatizationLog();
        void SerializeOCLMaxThreshold();
        void SerializeIndicatorBlocks();

    }

    /// <exclude>Excluded</exclude>
    interface ITatraInstrumentDeserializer
    {
        /// <summary>
        /// This method is to deserialize MDA
        /// </summary>
        /// <returns>The IAudiologyIdentityMdaV1</returns>
        IAudiologyIdentityMdaV1 DeserializeIdentityMDA();

        /// <summary>
        /// This method is to deserialize DataLog Memory Blocks data
        /// </summary>
        void DeserializeDataLog();

        /// <summary>
        /// This method is used to deserialize the DataLogParameter block if present
        /// </summary>
        void DeserializeDataLogParameters();

        /// <summary>
        /// This method is to deserialize Engineering Identity
        /// </summary>
        void DeserializeEngineeringIdentity();

        /// <summary>
        /// This method is to deserialize Firmware Version
        /// </summary>
        void DeserializeFirmwareVersion();

        /// <summary>
        /// This method is to deserialize FittingMDA
        /// </summary>
        void DeserializeFittingMDA();

        /// <summary>
        /// This method is to deserialize Global Parameters Acoustic
        /// </summary>
        void DeserializeGlobalParameters_Acoustic();

        /// <summary>
        /// This method is used to deserialize the self learning states.
        /// </summary>
        void DeserializeSelfLearningStates();

        /// <summary>
        /// This method is to deserialize Global Parameters Digital
        /// </summary>
        void DeserializeGlobalParameters_Digital();

        /// <summary>
        /// This method is to deserialize Memory1
        /// </summary>
        void DeserializeMemory1();

        /// <summary>
        /// This method is to deserialize Memory2
        /// </summary>
        void DeserializeMemory2();

        /// <summary>
        /// This method is to deserialize Memory3
        /// </summary>
        void DeserializeMemory3();

        /// <summary>
        /// This method is to deserialize Memory4
        /// </summary>
        void DeserializeMemory4();

        /// <summary>
        /// This method is to deserialize Memory5
        /// </summary>
        void DeserializeMemory5();

        /// <summary>
        /// This method is to deserialize Memory6
        /// </summary>
        void DeserializeMemory6();

        /// <summary>
        /// This method is to deserialize MicAndRecvrCalibExtensionData
        /// </summary>
        void DeserializeMicAndRecvrCalibExtensionData();

        /// <summary>
        /// This method is to deserialize Model
        /// </summary>
        void DeserializeModel();

        /// <summary>
        /// This method is to deserialize ReceiverLinearity.
        /// </summary>
        void DeserializeReceiverLinearity();

        /// <summary>
        /// This method is used to deserialize the rminder interval date
        /// </summary>
        void DeserializeReminderDate();

        /// <summary>
        /// This method is to deserialize SelfDiagnostics
        /// </summary>
        void DeserializeSelfDiagnostics();

        /// <summary>
        /// This method is to deserialize the SURF Wireless Configuration.
        /// </summary>
        void DeserializeSurfWirelessConfiguration();

        /// <summary>
        /// This method is to deserialize the Firmware Feature Versions.
        /// </summary>
        void DeserializeFirmwareFeatureVersions();

        /// <summary>
        /// This method is to deserialize bluetooth blocks.
        /// </summary>
        void DeserializeBluetoothMemoryBlocks();

        /// <summary>
        /// Deserializes the AutoAcclimatizationLog.
        /// </summary>
        void DeserializeAutoAcclimatizationLog();

        /// <summary>
        /// Deserialize the OCL maximum threshold
        /// </summary>
        void DeserializeOCLMaxThreshold();

        /// <summary>
        /// Deserialize the indicators.
        /// </summary>
        void DeserializeIndicatorBlocks();

        /// <summary>
        /// Deserializes the linked memories (KXP) from blocks, if the instrument supports it.
        /// </summary>
        void DeserializeLinkedMemories();
    }
}

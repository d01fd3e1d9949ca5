using Zenrovio.Framework.IO;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// MDA definitions
    /// Definitions of locations in MDA header.
    /// </summary>
    public static class MdaDefinitionsFittingV6
    {
        #region bytes
        /// <summary>
        /// byte 0 bits 7-2
        /// </summary>
        public static readonly BitMaskFieldDefinition ReleaseVersion =
            new BitMaskFieldDefinition("ReleaseVersion", 0, 7, 6);

        /// <summary>
        /// byte 0 bits 1-0 and byte 1 bits 7-4
        /// </summary>
        public static readonly BitMaskFieldDefinition DevelopmentVersion =
            new BitMaskFieldDefinition("DevelopmentVersion", 0, 1, 6);

        /// <summary>
        /// byte 1 bits 3-0 and byte 2
        /// </summary>
        public static readonly BitMaskFieldDefinition ReceiverModelId =
            new BitMaskFieldDefinition("ReceiverModelId", 1, 3, 12);

        /// <summary>
        /// byte 3 bits 7-5
        /// </summary>
        public static readonly BitMaskFieldDefinition HAFirmwareUpgradeStatus =
            new BitMaskFieldDefinition("HAFirmwareUpgradeStatus", 3, 7, 3);

        /// <summary>
        /// byte 3 bit 4
        /// </summary>
        public static readonly BitMaskFieldDefinition AllowedToBeReadByAnyZenrovioInspire =
            new BitMaskFieldDefinition("AllowedToBeReadByAnyZenrovioInspire", 3, 4, 1);

        /// <summary>
        /// byte 3 bits 3-2
        /// </summary>
        public static readonly BitMaskFieldDefinition CrosBiCrosDeviceType =
            new BitMaskFieldDefinition("CrosBiCrosDeviceType", 3, 3, 2);

        /// <summary>
        /// byte 4 bit 6
        /// </summary>
        public static readonly BitMaskFieldDefinition IsResetSettingsInProgress = 
            new BitMaskFieldDefinition("IsResetInProgress", 4, 6, 1);

        /// <summary>
        /// byte 3 bit 1
        /// </summary>
        public static readonly BitMaskFieldDefinition Side =
            new BitMaskFieldDefinition("Side", 3, 1, 1);

        /// <summary>
        /// byte 3 bit 0
        /// </summary>
        public static readonly BitMaskFieldDefinition AutoFitHasRun =
            new BitMaskFieldDefinition("AutoFitHasRun", 3, 0, 1);

        /// <summary>
        /// byte 4 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition FittingFormula =
            new BitMaskFieldDefinition("FittingFormula", 4, 5, 6);

        /// <summary>
        /// bytes 5-44
        /// </summary>
        public static readonly BitMaskFieldDefinition PatientName =
            new BitMaskFieldDefinition("PatientName", 5, 7, 320);

        /// <summary>
        /// byte 45 bits 5-0 and bytes 46-47
        /// </summary>
        public static readonly BitMaskFieldDefinition DisplayPair =
            new BitMaskFieldDefinition("DisplayPair", 45, 5, 22);

        /// <summary>
        /// byte 54 bits 5,4
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramUCLSource =
            new BitMaskFieldDefinition("AudiogramUCLSource", 54, 5, 2);

        /// <summary>
        /// byte 54 bits 3,2
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramBCLSource =
            new BitMaskFieldDefinition("AudiogramBCLSource", 54, 3, 2);

        /// <summary>
        /// byte 54 bits 1,0
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramThresholdSource =
            new BitMaskFieldDefinition("AudiogramThresholdSource", 54, 1, 2);

        /// <summary>
        /// byte 55 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition ACAudiogramPointType0 =
            new BitMaskFieldDefinition("ACAudiogramPointType0", 55, 7, 1);

        /// <summary>
        /// byte 55 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramThresholds0 =
            new BitMaskFieldDefinition("AudiogramThresholds0", 55, 5, 6);

        /// <summary>
        /// byte 56 bits 7
        /// </summary>
        public static readonly BitMaskFieldDefinition ACAudiogramPointType1 =
            new BitMaskFieldDefinition("ACAudiogramPointType1", 56, 7, 1);

        /// <summary>
        /// byte 56 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramThresholds1 =
            new BitMaskFieldDefinition("AudiogramThresholds1", 56, 5, 6);

        /// <summary>
        /// byte 57 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition ACAudiogramPointType2 =
            new BitMaskFieldDefinition("ACAudiogramPointType2", 57, 7, 1);

         /// <summary>
        /// byte 57 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramThresholds2 =
            new BitMaskFieldDefinition("AudiogramThresholds2", 57, 5, 6);

        /// <summary>
        /// byte 58 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition ACAudiogramPointType3 =
            new BitMaskFieldDefinition("ACAudiogramPointType3", 58, 7, 1);

        /// <summary>
        /// byte 58 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramThresholds3 =
            new BitMaskFieldDefinition("AudiogramThresholds3", 58, 5, 6);

        /// <summary>
        /// byte 59 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition ACAudiogramPointType4 =
            new BitMaskFieldDefinition("ACAudiogramPointType4", 59, 7, 1);

        /// <summary>
        /// byte 59 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramThresholds4 =
            new BitMaskFieldDefinition("AudiogramThresholds4", 59, 5, 6);

        /// <summary>
        /// byte 60 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition ACAudiogramPointType5 =
            new BitMaskFieldDefinition("ACAudiogramPointType5", 60, 7, 1);

        /// <summary>
        /// byte 60 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramThresholds5 =
            new BitMaskFieldDefinition("AudiogramThresholds5", 60, 5, 6);

        /// <summary>
        /// byte 61 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition ACAudiogramPointType6 =
            new BitMaskFieldDefinition("ACAudiogramPointType6", 61, 7, 1);

        /// <summary>
        /// byte 61 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramThresholds6 =
            new BitMaskFieldDefinition("AudiogramThresholds6", 61, 5, 6);

        /// <summary>
        /// byte 62 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition ACAudiogramPointType7 =
            new BitMaskFieldDefinition("ACAudiogramPointType7", 62, 7, 1);

        /// <summary>
        /// byte 62 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramThresholds7 =
            new BitMaskFieldDefinition("AudiogramThresholds7", 62, 5, 6);

        /// <summary>
        /// byte 63 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition ACAudiogramPointType8 =
            new BitMaskFieldDefinition("ACAudiogramPointType8", 63, 7, 1);

        /// <summary>
        /// byte 63 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramThresholds8 =
            new BitMaskFieldDefinition("AudiogramThresholds8", 63, 5, 6);

        /// <summary>
        /// byte 64 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition ACAudiogramPointType9 =
            new BitMaskFieldDefinition("ACAudiogramPointType9", 64, 7, 1);

        /// <summary>
        /// byte 64 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramThresholds9 =
            new BitMaskFieldDefinition("AudiogramThresholds9", 64, 5, 6);

        /// <summary>
        /// byte 65 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition ACAudiogramPointType10 =
            new BitMaskFieldDefinition("ACAudiogramPointType10", 65, 7, 1);

        /// <summary>
        /// byte 65 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition AudiogramThresholds10 =
            new BitMaskFieldDefinition("AudiogramThresholds10", 65, 5, 6);

        /// <summary>
        /// byte 66 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition BCAudiogramPointType0 =
             new BitMaskFieldDefinition("BCAudiogramPointType0", 66, 7, 1);

        /// <summary>
        /// byte 66 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition BCL0 =
            new BitMaskFieldDefinition("BCL0", 66, 5, 6);

        /// <summary>
        /// byte 67 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition BCAudiogramPointType1 =
            new BitMaskFieldDefinition("BCAudiogramPointType1", 67, 7, 1);

        /// <summary>
        /// byte 67 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition BCL1 =
            new BitMaskFieldDefinition("BCL1", 67, 5, 6);

        /// <summary>
        /// byte 68 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition BCAudiogramPointType2 =
            new BitMaskFieldDefinition("BCAudiogramPointType2", 68, 7, 1);

        /// <summary>
        /// byte 68 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition BCL2 =
            new BitMaskFieldDefinition("BCL2", 68, 5, 6);

        /// <summary>
        /// byte 69 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition BCAudiogramPointType3 =
            new BitMaskFieldDefinition("BCAudiogramPointType3", 69, 7, 1);

        /// <summary>
        /// byte 69 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition BCL3 =
            new BitMaskFieldDefinition("BCL3", 69, 5, 6);

        /// <summary>
        /// byte 70 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition BCAudiogramPointType4 =
            new BitMaskFieldDefinition("BCAudiogramPointType4", 70, 7, 1);

        /// <summary>
        /// byte 70 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition BCL4 =
            new BitMaskFieldDefinition("BCL4", 70, 5, 6);

        /// <summary>
        /// byte 71 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition BCAudiogramPointType5 =
            new BitMaskFieldDefinition("BCAudiogramPointType5", 71, 7, 1);

        /// <summary>
        /// byte 71 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition BCL5 =
            new BitMaskFieldDefinition("BCL5", 71, 5, 6);

        /// <summary>
        /// byte 72 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition BCAudiogramPointType6 =
            new BitMaskFieldDefinition("BCAudiogramPointType6", 72, 7, 1);

        /// <summary>
        /// byte 72 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition BCL6 =
            new BitMaskFieldDefinition("BCL6", 72, 5, 6);

        /// <summary>
        /// byte 73 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition BCAudiogramPointType7 =
            new BitMaskFieldDefinition("BCAudiogramPointType7", 73, 7, 1);

        /// <summary>
        /// byte 73 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition BCL7 =
            new BitMaskFieldDefinition("BCL7", 73, 5, 6);

        /// <summary>
        /// byte 74 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition BCAudiogramPointType8 =
            new BitMaskFieldDefinition("BCAudiogramPointType8", 74, 7, 1);

        /// <summary>
        /// byte 74 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition BCL8 =
            new BitMaskFieldDefinition("BCL8", 74, 5, 6);

        /// <summary>
        /// byte 75 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition BCAudiogramPointType9 =
            new BitMaskFieldDefinition("BCAudiogramPointType9", 75, 7, 1);

        /// <summary>
        /// byte 75 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition BCL9 =
            new BitMaskFieldDefinition("BCL9", 75, 5, 6);

        /// <summary>
        /// byte 76 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition BCAudiogramPointType10 =
            new BitMaskFieldDefinition("BCAudiogramPointType10", 76, 7, 1);

        /// <summary>
        /// byte 76 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition BCL10 =
            new BitMaskFieldDefinition("BCL10", 76, 5, 6);

        /// <summary>
        /// byte 77 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition UCL0 =
            new BitMaskFieldDefinition("UCL0", 77, 5, 6);

        /// <summary>
        /// byte 78 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition UCL1 =
            new BitMaskFieldDefinition("UCL1", 78, 5, 6);

        /// <summary>
        /// byte 79 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition UCL2 =
            new BitMaskFieldDefinition("UCL2", 79, 5, 6);

        /// <summary>
        /// byte 80 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition UCL3 =
            new BitMaskFieldDefinition("UCL3", 80, 5, 6);

        /// <summary>
        /// byte 81 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition UCL4 =
            new BitMaskFieldDefinition("UCL4", 81, 5, 6);

        /// <summary>
        /// byte 82 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition UCL5 =
            new BitMaskFieldDefinition("UCL5", 82, 5, 6);

        /// <summary>
        /// byte 83 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition UCL6 =
            new BitMaskFieldDefinition("UCL6", 83, 5, 6);

        /// <summary>
        /// byte 84 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition UCL7 =
            new BitMaskFieldDefinition("UCL7", 84, 5, 6);

        /// <summary>
        /// byte 85 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition UCL8 =
            new BitMaskFieldDefinition("UCL8", 85, 5, 6);

        /// <summary>
        /// byte 86 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition UCL9 =
            new BitMaskFieldDefinition("UCL9", 86, 5, 6);

        /// <summary>
        /// byte 87 bits 5-0
        /// </summary>
        public static readonly BitMaskFieldDefinition UCL10 =
            new BitMaskFieldDefinition("UCL10", 87, 5, 6);

        /// <summary>
        /// byte 88 bits 6-0
        /// </summary>
        public static readonly BitMaskFieldDefinition MemoryEnvironment0 =
             new BitMaskFieldDefinition("MemoryEnvironment0", 88, 6, 7);

        /// <summary>
        /// byte 89 bits 6-0
        /// </summary>
        public static readonly BitMaskFieldDefinition MemoryEnvironment1 =
             new BitMaskFieldDefinition("MemoryEnvironment1", 89, 6, 7);

        /// <summary>
        /// byte 90 bits 6-0
        /// </summary>
        public static readonly BitMaskFieldDefinition MemoryEnvironment2 =
             new BitMaskFieldDefinition("MemoryEnvironment2", 90, 6, 7);

        /// <summary>
        /// byte 91 bits 6-0
        /// </summary>
        public static readonly BitMaskFieldDefinition MemoryEnvironment3 =
             new BitMaskFieldDefinition("MemoryEnvironment3", 91, 6, 7);

        /// <summary>
        /// byte 92 bits 6-0
        /// </summary>
        public static readonly BitMaskFieldDefinition MemoryEnvironment4 =
             new BitMaskFieldDefinition("MemoryEnvironment4", 92, 6, 7);

        /// <summary>
        /// byte 93 bits 6-0
        /// </summary>
        public static readonly BitMaskFieldDefinition MemoryEnvironment5 =
             new BitMaskFieldDefinition("MemoryEnvironment5", 93, 6, 7);

        /// <summary>
        /// byte 94 bits 6-0
        /// </summary>
        public static readonly BitMaskFieldDefinition MemoryEnvironment6 =
             new BitMaskFieldDefinition("MemoryEnvironment6", 94, 6, 7);

        /// <summary>
        /// byte 95 bits 6-0
        /// </summary>
        public static readonly BitMaskFieldDefinition MemoryEnvironment7 =
             new BitMaskFieldDefinition("MemoryEnvironment7", 95, 6, 7);

        /// <summary>
        /// byte 96 bits 7-5
        /// </summary>
        public static readonly BitMaskFieldDefinition MusicAdaptationLevelMemory0 =
            new BitMaskFieldDefinition("MusicAdaptationLevelMemory0", 96, 7, 3);

        /// <summary>
        /// byte 96 bits 4-2
        /// </summary>
        public static readonly BitMaskFieldDefinition MusicAdaptationLevelMemory1 =
            new BitMaskFieldDefinition("MusicAdaptationLevelMemory1", 96, 4, 3);

        /// <summary>
        /// byte 96 bits 1-0 and byte 97 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition MusicAdaptationLevelMemory2 =
            new BitMaskFieldDefinition("MusicAdaptationLevelMemory2", 96, 1, 3);

        /// <summary>
        /// byte 97 bits 6-4
        /// </summary>
        public static readonly BitMaskFieldDefinition MusicAdaptationLevelMemory3 =
           new BitMaskFieldDefinition("MusicAdaptationLevelMemory3", 97, 6, 3);

        /// <summary>
        /// byte 97 bits 3-1
        /// </summary>
        public static readonly BitMaskFieldDefinition MusicAdaptationLevelMemory4 =
          new BitMaskFieldDefinition("MusicAdaptationLevelMemory4", 97, 3, 3);

        /// <summary>
        /// byte 97 bits 0 and byte 98 bits 7-6
        /// </summary>
        public static readonly BitMaskFieldDefinition MusicAdaptationLevelMemory5 =
           new BitMaskFieldDefinition("MusicAdaptationLevelMemory5", 97, 0, 3);

        /// <summary>
        /// byte 98 bits 5-3
        /// </summary>
        public static readonly BitMaskFieldDefinition MusicAdaptationLevelMemory6 =
           new BitMaskFieldDefinition("MusicAdaptationLevelMemory6", 98, 5, 3);

        /// <summary>
        /// byte 98 bits 2-0
        /// </summary>
        public static readonly BitMaskFieldDefinition MusicAdaptationLevelMemory7 =
           new BitMaskFieldDefinition("MusicAdaptationLevelMemory7", 98, 2, 3);

        /// <summary>
        /// byte 99 bit 4
        /// </summary>
        public static readonly BitMaskFieldDefinition MiniMobileEnabled =
            new BitMaskFieldDefinition("MiniMobileEnabled", 99, 4, 1);

        /// <summary>
        /// byte 99 bit 3
        /// </summary>
        public static readonly BitMaskFieldDefinition ReceiverChangePromptOccurred =
             new BitMaskFieldDefinition("ReceiverChangePromptOccurred", 99, 3, 1);

        /// <summary>
        /// byte 99 bit 2
        /// </summary>
        public static readonly BitMaskFieldDefinition ReceiverChangeInProgress =
             new BitMaskFieldDefinition("ReceiverChangeInProgress", 99, 2, 1);

        /// <summary>
        /// byte 99 bit 1
        /// </summary>
        public static readonly BitMaskFieldDefinition UserTestMode =
             new BitMaskFieldDefinition("UserTestMode", 99, 1, 1);

        /// <summary>
        /// byte 99 bit 0
        /// </summary>
        public static readonly BitMaskFieldDefinition AidInTestMode =
             new BitMaskFieldDefinition("AidInTestMode", 99, 0, 1);

        /// <summary>
        /// byte 100 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition CustomizedParameters =
             new BitMaskFieldDefinition("CustomizedParameters", 100, 7, 1);

        /// <summary>
        /// byte 100 bit 6
        /// </summary>
        public static readonly BitMaskFieldDefinition CheckForFittingFormulaConflict =
             new BitMaskFieldDefinition("CheckForFittingFormulaConflict", 100, 6, 1);

        /// <summary>
        /// byte 100 bit 5
        /// </summary>
        public static readonly BitMaskFieldDefinition FirstTargetMatchAppliedToMem6 =
             new BitMaskFieldDefinition("FirstTargetMatchAppliedToMem6", 100, 5, 1);

        /// <summary>
        /// byte 100 bit 4
        /// </summary>
        public static readonly BitMaskFieldDefinition AutoAcclimatizationStartLevel =
             new BitMaskFieldDefinition("AutoAcclimatizationStartLevel", 100, 4, 1);

        /// <summary>
        /// byte 100 bit 3
        /// </summary>
        public static readonly BitMaskFieldDefinition AdaptiveExpansionApplied =
             new BitMaskFieldDefinition("AdaptiveExpansionApplied", 100, 3, 1);

        /// <summary>
        /// byte 100 bit 2
        /// </summary>
        public static readonly BitMaskFieldDefinition AFIStateIsValid =
             new BitMaskFieldDefinition("AFIStateIsValid", 100, 2, 1);

        /// <summary>
        /// byte 100 bit 1
        /// </summary>
        public static readonly BitMaskFieldDefinition ProcessedAutoPathCondition =
             new BitMaskFieldDefinition("ProcessedAutoPathCondition", 100, 1, 1);

        /// <summary>
        /// byte 100 bit 0
        /// </summary>
        public static readonly BitMaskFieldDefinition TouchMemoryAndVolumeControlConfigurationPromptOccurred =
             new BitMaskFieldDefinition("TouchMemoryAndVolumeControlConfigurationPromptOccurred", 100, 0, 1);

        /// <summary>
        /// byte 101 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition FunctionsLikeDigitalRotaryTinnitus =
            new BitMaskFieldDefinition("FunctionsLikeDigitalRotrayTinnitus", 101, 7, 1);

        /// <summary>
        /// byte 101 bit 6
        /// </summary>
        public static readonly BitMaskFieldDefinition RemoteMicEnabled =
            new BitMaskFieldDefinition("RemoteMicEnabled", 101, 6, 1);

        /// <summary>
        /// byte 101 bit 5
        /// </summary>
        public static readonly BitMaskFieldDefinition FittedAsBinaural =
            new BitMaskFieldDefinition("FittedAsBinaural", 101, 5, 1);

        /// <summary>
        /// byte 101 bit 4
        /// </summary>
        public static readonly BitMaskFieldDefinition SubscriptionEnabled =
            new BitMaskFieldDefinition("SubscriptionEnabled", 101, 4, 1);

        /// <summary>
        /// byte 101 bit 3
        /// </summary>
        public static readonly BitMaskFieldDefinition VentSetByInspire =
            new BitMaskFieldDefinition("VentSetByInspire", 101, 3, 1);

        /// <summary>
        /// byte 101 bit 2
        /// </summary>
        public static readonly BitMaskFieldDefinition ChangedByBestFitPro =
            new BitMaskFieldDefinition("ChangedByBestFitPro", 101, 2, 1);

        /// <summary>
        /// byte 101 bit 1
        /// </summary>
        public static readonly BitMaskFieldDefinition PushButtonMixed =
            new BitMaskFieldDefinition("PushButtonMixed", 101, 1, 1);

        /// <summary>
        /// byte 101 bit 0
        /// </summary>
        public static readonly BitMaskFieldDefinition FunctionsLikeDRVC =
            new BitMaskFieldDefinition("FunctionsLikeDRVC", 101, 0, 1);

        /// <summary>
        /// byte 102 bits 4-0
        /// </summary>
        public static readonly BitMaskFieldDefinition EarHookID =
            new BitMaskFieldDefinition("EarHookID", 102, 4, 5);

        /// <summary>
        /// bytes 103-104
        /// </summary>
        public static readonly BitMaskFieldDefinition BestFitParameterSetVersion = 
            new BitMaskFieldDefinition("BestFitParameterSetVersion", 103, 7, 16);
        
        /// <summary>
        /// byte 105 bits 3-0
        /// </summary>
        public static readonly BitMaskFieldDefinition TatraTelephoneBeepTonesLevelOffsetFrom60dB = 
            new BitMaskFieldDefinition("TatraTelephoneBeepTonesLevelOffsetFrom60dB", 105, 3, 4);

        /// <summary>
        /// byte 106 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition TatraTelephoneBackCompatHasBeenRun =
            new BitMaskFieldDefinition("TatraTelephoneBackCompatHasBeenRun", 106, 7, 1);

        /// <summary>
        /// byte 106 bit 6
        /// </summary>
        public static readonly BitMaskFieldDefinition TatraTelephoneBeepTonesEnabled =
            new BitMaskFieldDefinition("TatraTelephoneBeepTonesEnabled", 106, 6, 1);

        /// <summary>
        /// byte 106 bits 5-4
        /// </summary>
        public static readonly BitMaskFieldDefinition RicReceiverType =
            new BitMaskFieldDefinition("RicReceiverType", 106, 5, 2);
        
        /// <summary>
        /// byte 106 bits 3-2
        /// </summary>
        public static readonly BitMaskFieldDefinition WirelessRemoteStyle =
            new BitMaskFieldDefinition("WirelessRemoteStyle", 106, 3, 2);

        /// <summary>
        /// byte 106 bits 1-0
        /// </summary>
        public static readonly BitMaskFieldDefinition WirelessRemoteType =
            new BitMaskFieldDefinition("WirelessRemoteType", 106, 1, 2);

        /// <summary>
        /// byte 107 bit 4
        /// </summary>
        public static readonly BitMaskFieldDefinition E2EAccessoryStreamEnabled =
            new BitMaskFieldDefinition("E2EAccessoryStreamEnabled", 107, 4, 1);

        /// <summary>
        /// byte 107 bit 3
        /// </summary>
        public static readonly BitMaskFieldDefinition E2ETinnitusEnabled =
            new BitMaskFieldDefinition("E2ETinnitusEnabled", 107, 3, 1);

        /// <summary>
        /// byte 107 bit 2
        /// </summary>
        public static readonly BitMaskFieldDefinition E2EMuteEnabled =
            new BitMaskFieldDefinition("E2EMuteEnabled", 107, 2, 1);

        /// <summary>
        /// byte 107 bit 1
        /// </summary>
        public static readonly BitMaskFieldDefinition E2EVolumeControlEnabled =
            new BitMaskFieldDefinition("E2EVolumeControlEnabled", 107, 1, 1);

        /// <summary>
        /// byte 107 bit 0
        /// </summary>
        public static readonly BitMaskFieldDefinition E2EMemoryEnabled =
            new BitMaskFieldDefinition("E2EMemoryEnabled", 107, 0, 1);

        /// <summary>
        /// byte 108 bit 7
        /// </summary>
        public static readonly BitMaskFieldDefinition UseMeasuredRECD =
            new BitMaskFieldDefinition("UseMeasuredRECD", 108, 7, 1);

        /// <summary>
        /// byte 108 bit 6
        /// </summary>
        public static readonly BitMaskFieldDefinition IsRealEarCapable =
            new BitMaskFieldDefinition("IsRealEarCapable", 108, 6, 1);

        /// <summary>
        /// byte 108 bit 5
        /// </summary>
        public static readonly BitMaskFieldDefinition IsTestREMToneLevelSetToPediatric =
            new BitMaskFieldDefinition("IsTestREMToneLevelSetToPediatric", 108, 5, 1);

        /// <summary>
        /// byte 108 bit 4
        /// </summary>
        public static readonly BitMaskFieldDefinition UseAdvancedRealEarModelError =
            new BitMaskFieldDefinition("UseAdvancedRealEarModelError", 108, 4, 1);

        /// <summary>
        /// byte 108 bits 3-2
        /// </summary>
        public static readonly BitMaskFieldDefinition AverageAREInputLevel =
            new BitMaskFieldDefinition("AverageAREInputLevel", 108, 3, 2);

        /// <summary>
        /// byte 108 bits 1-0
        /// </summary>
        public static readonly BitMaskFieldDefinition SoftAREInputLevel =
            new BitMaskFieldDefinition("SoftAREInputLevel", 108, 1, 2);

        /// <summary>
        /// byte 109 bits 7-6
        /// </summary>
        public static readonly BitMaskFieldDefinition PediatricGroup =
            new BitMaskFieldDefinition("PediatricGroup", 109, 7, 2);

        /// <summary>
        /// byte 109 bits 5-4
        /// </summary>
        public static readonly BitMaskFieldDefinition ExperienceManagerLevel =
            new BitMaskFieldDefinition("ExperienceManagerLevel", 109, 5, 2);

        /// <summary>
        /// byte 109 bits 3-0
        /// </summary>
        public static readonly BitMaskFieldDefinition VentID =
            new BitMaskFieldDefinition("VentID", 109, 3, 4);

        /// <summary>
        /// byte 110 bits 5-0 and byte 111
        /// </summary>
        public static readonly BitMaskFieldDefinition HaLockCode =
            new BitMaskFieldDefinition("HaLockCode", 110, 5, 14);

        /// <summary>
        /// byte 112-115
        /// </summary>
        public static readonly BitMaskFieldDefinition FitTime =
            new BitMaskFieldDefinition("FitTime", 112, 7, 32);

        /// <summary>
        /// byte 116 - 119
        /// </summary>
        public static readonly BitMaskFieldDefinition DataLogClearedTimeInUTC =
            new BitMaskFieldDefinition("DataLogClearedTimeInUTC", 116, 7, 32);

        /// <summary>
        /// byte 120 bits 5-7
        /// </summary>
        public static readonly BitMaskFieldDefinition EarpieceID =
            new BitMaskFieldDefinition("EarpieceID", 120, 7, 3);

        /// <summary>
        /// byte 120 bits 1-4
        /// </summary>
        public static readonly BitMaskFieldDefinition EarbudID =
            new BitMaskFieldDefinition("EarbudID", 120, 4, 4);

        /// <summary>
        /// byte 120 bit 0
        /// </summary>
        public static readonly BitMaskFieldDefinition IsTinnitusEnabledInAnyMemory =
            new BitMaskFieldDefinition("IsTinnitusEnabledInAnyMemory", 120, 0, 1);

        /// <summary>
        /// byte 121 bits 0-2
        /// </summary>
        public static readonly BitMaskFieldDefinition ExperienceLevelGeneration2 =
            new BitMaskFieldDefinition("ExperienceLevelGeneration2", 121, 2, 3);

        /// <summary>
        /// byte 121 bits 5-4
        /// </summary>
        public static readonly BitMaskFieldDefinition InitialFitExperienceLevel =
            new BitMaskFieldDefinition("InitialFitExperienceLevel", 121, 5, 2);

        /// <summary>
        /// byte B171
        /// </summary>
        public static readonly BitMaskFieldDefinition EndOfUserAreaB = 
            new BitMaskFieldDefinition("EndOfUserAreaB", 171, 7, 0);
        #endregion
    }
}

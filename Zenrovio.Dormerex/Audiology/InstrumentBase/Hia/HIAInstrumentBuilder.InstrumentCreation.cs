/*
 * Builds HIA audiology instruments and their memories, either from a product configuration with a
 * firmware configuration or from serialized data. Each instrument path builds an instrument
 * definition from the config, a catalog edition and the valid circuit features. It then wires an
 * engineering instrument to that definition and applies identity and MDA data. Most paths then
 * reflect the inner instrument while memory-block change events are suspended. CreateMemoryAndFill
 * fills one memory with channels, adjustments that depend on circuit features, bands, and the
 * quick-fit multi-adjustments that group them. It also stores the parent instrument in the
 * builder's parentHiaInstrument field, which it reads for the rest of the call.
 */
using System;
using System.Globalization;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
  public abstract partial class HIAInstrumentBuilder: ICachingInstrumentBuilder
  {
    /// <summary>
    /// Builds one memory for the given index. Channels are created first because the closing loop
    /// reads each channel's GSoft and GLoud adjustments. The multi-adjustments are created before
    /// the band loop so that each band can be added to them as it is made. The directionality
    /// manager is set last, after all adjustments and bands exist.
    /// </summary>
    protected virtual IMemory CreateMemoryAndFill( AudiologyInstrumentConfig audiologyInstrumentConfig
                                                 , IAudiologyInstrument parentInstrument
                                                 , int                  memoryIndex
                                                 , bool                 isCustom = false
                                                 , bool                 isAutoStreaming = false)
    {
      // The cast throws InvalidCastException if the parent is not an HIAInstrument. The field is
      // kept on the builder, so a later call for another instrument replaces it.
      this.parentHiaInstrument = (HIAInstrument) parentInstrument;
      HIAMemory     hiaMemory = CreateMemory(this.parentHiaInstrument);
      hiaMemory.SetParentInstrument(parentInstrument);
      hiaMemory.SetMemoryIndex(memoryIndex);
      hiaMemory.SetIsCustomMemory(isCustom);
      hiaMemory.SetIsAutoStreamingMemory(isAutoStreaming);
      MemoryAdjustments memoryAdjustments = hiaMemory.Adjustments;
      // One channel is created per ChannelCount of the definition. A count of zero leaves the
      // memory without channels, and the closing music loop then does nothing.
      for (int channelIndex = 0; channelIndex < parentInstrument.Definition.ChannelCount; ++channelIndex)
        hiaMemory.Channels.Add(CreateChannelAndFill(audiologyInstrumentConfig, hiaMemory, channelIndex));

      // The virtual volume control adjustment is added only when the definition supports neither
      // of the two variable volume control features.
      bool vvcSupported = parentHiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.VariableVolumeControlA)
                       || parentHiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.VariableVolumeControlB);
      if (!vvcSupported)
        AddMemoryAdjustment(CreateVirtualVolumeControlAdjustment((Style) audiologyInstrumentConfig.StyleID), hiaMemory);

      AddMemoryAdjustment(CreateFeedBackAdjustment(parentInstrument), hiaMemory);
      // Direct audio input is offered on a Power_BTE shell unless its StyleID is 14. On any other
      // shell it is offered only when DriverVolumeControl is not supported. In both cases the
      // Orion and NightTime family groups are excluded.
      if ((audiologyInstrumentConfig.ShellCode == ShellCode.Power_BTE && audiologyInstrumentConfig.StyleID != 14 
       || audiologyInstrumentConfig.ShellCode != ShellCode.Power_BTE && !parentHiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.DriverVolumeControl))
       && audiologyInstrumentConfig.ProductFamilyGroup != ProductFamilyGroup.Orion
       && audiologyInstrumentConfig.ProductFamilyGroup != ProductFamilyGroup.NightTime)
      {
        // This result is null-checked and registered here rather than through AddMemoryAdjustment,
        // because its enabled state is then set from firmware.
        HIADirectAudioInputAdjustment dai = CreateDirectAudioInputAdjustment(parentInstrument);
        if (dai != null)
        {
          dai.SetParentMemory(hiaMemory);
          memoryAdjustments.Add(dai.Name, dai);
          EngineeringInstrument enginInstr = parentHiaInstrument.EngineeringInstrument;

          // The firmware memory for this index is looked up through GetFirmwareMemory. The DAI
          // mode is read only when that parameter exists, so the enabled state is left as created
          // when it is absent.
          if (enginInstr.FirmwareData.ParamExists(CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex), (ParamIdentifier)70, 0))
          {
            DAIType daiSetting = (DAIType)(Int32)enginInstr.GetDAIModeParamValue(CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex), (ParamIdentifier)70);

            // On and On_wAVC enable direct audio input, while On_Telephone and Off disable it. Any
            // other value leaves the enabled state unchanged.
            switch (daiSetting)
            {
              case DAIType.On:
                dai.SetEnabledInternal(true);
                break;
              case DAIType.On_wAVC:
                dai.SetEnabledInternal(true);
                break;
              case DAIType.On_Telephone:
                dai.SetEnabledInternal(false);
                break;
              case DAIType.Off:
                dai.SetEnabledInternal(false);
                break;
            }
          }
        }
      }

      AddMemoryAdjustment(CreateDirectAudioInputAdvancedAdjustment(parentInstrument.Definition), hiaMemory);
      AddMemoryAdjustment(CreateDynamicAdvantageForDAIAdvAdjustment(parentInstrument.Definition), hiaMemory);
      AddMemoryAdjustment(CreateTelephoneEnabledAdjustment(parentInstrument), hiaMemory);

      // Each telecoil-related adjustment is added when at least one of the circuit features that
      // use it is present, and Telecoil_Standard turns on all of them. For example, a device with
      // only Autocoil gets the autocoil, ATR, MT and telecoil mic attenuation adjustments, but not
      // the telecoil enabled one.
      bool telephoneEnabled = parentHiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.Telephone);
      bool autocoilEnabled = parentHiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.Autocoil);
      bool atrEnabled = parentHiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.Automatic_Telecoil_Response);

      bool telecoilEnabled = parentHiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.Telecoil_Standard);
      if (telephoneEnabled || telecoilEnabled)
        AddMemoryAdjustment(CreateTelecoilEnabledAdjustment(), hiaMemory);

      if (autocoilEnabled || telecoilEnabled)
        AddMemoryAdjustment(CreateAutocoilEnabledAdjustment(), hiaMemory);

      if (atrEnabled || telecoilEnabled || autocoilEnabled)
        AddMemoryAdjustment(CreateATREnabledAdjustment(), hiaMemory);

      if (telephoneEnabled || autocoilEnabled || telecoilEnabled)
      {
        AddMemoryAdjustment(CreateEnableMTAdjustment(), hiaMemory);
        AddMemoryAdjustment(CreateTelecoilMicAttenuationAdjustment(), hiaMemory);
      }

      // Directional adjustments need dynamic or shared mic directionality. The low-frequency
      // roll-off is skipped for instruments that are fixed directional.
      if (parentHiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.DynamicMicDirectionality)
        || parentHiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.SharedMicDirectionality))
      {
        AddMemoryAdjustment(CreateDirectionalAdjustment(parentInstrument.Definition), hiaMemory);
        if (!parentHiaInstrument.IsFixedDirectional)
          AddMemoryAdjustment(this.CreateDirLowFreqRollOffAdjustment(parentInstrument), hiaMemory);
      }
      
      AddMemoryAdjustment(CreateEarToEarOverrideAdjustment(parentInstrument), hiaMemory);
      
      // The expansion and quiet gain reduction adjustments are each null-checked and registered
      // inline. The product check below throws if both factories return an adjustment.
      HIAExpansionAdjustment expansionAdjustment = this.CreateExpansionAdjustment();
      if (expansionAdjustment != null)
      {
        expansionAdjustment.SetParentMemory(hiaMemory);
        memoryAdjustments.Add(expansionAdjustment.Name, expansionAdjustment);
      }
      HIAExpansionAdjustment qgr = this.CreateQuietGainReduction();
      if (qgr != null)
      {
        qgr.SetParentMemory(hiaMemory);
        memoryAdjustments.Add(qgr.Name, qgr);
      }
      // The check runs after both adjustments have already been added, so the exception leaves
      // this memory partly built.
      if (expansionAdjustment != null && qgr != null)
        throw new AudiologyException("This product is trying to create both the Expansion adjustment and the QuietGainReduction adjustment.  Only one is allowed.");
      AddMemoryAdjustment(CreateNoiseMgmtAdjustment(), hiaMemory);
      AddMemoryAdjustment(this.CreateOtherSpeechGainReduction(parentInstrument.Definition), hiaMemory);

      AddMemoryAdjustment(CreateFrequencyTranslationEnabledAdjustment(parentInstrument.Definition), hiaMemory);
      AddMemoryAdjustment(CreateFrequencyTranslationGainAdjustment(parentInstrument.Definition), hiaMemory);
      AddMemoryAdjustment(CreateFrequencyTranslationRangeAdjustment(parentInstrument.Definition), hiaMemory);
      // The frequency translation object is built for this memory's index once the three frequency
      // translation adjustments are registered.
      hiaMemory.OnSetFrequencyTranslation(this.CreateFrequencyTranslation(parentInstrument, hiaMemory.MemoryIndex));

      AddMemoryAdjustment(this.CreateSpatialHearingEnabledAdjustment(parentInstrument), hiaMemory);
      AddMemoryAdjustment(this.CreateNaturalEarEnabledAdjustment(parentInstrument), hiaMemory);
      AddMemoryAdjustment(CreateHIATieGSoftAndGAverageTogetherEnableAdjustment(parentInstrument.Definition), hiaMemory);
      AddMemoryAdjustment(CreateMusicAdaptationAdjustment(), hiaMemory);
      AddMemoryAdjustment(CreateNoiseOnlyGainReduction(parentInstrument.Definition), hiaMemory);
      AddMemoryAdjustment(CreateThresholdSpectrumTypeAdjustment(), hiaMemory);
      AddMemoryAdjustment(CreateThresholdLowFrequencyFlatAdjustment(), hiaMemory);
      AddMemoryAdjustment(CreateThresholdHighFrequencyFlatAdjustment(), hiaMemory);
      AddMemoryAdjustment(CreateHIAWindNoiseGainReductionAdjustment(parentInstrument), hiaMemory);
      AddMemoryAdjustment(CreateHIAMachineNoiseGainReductionAdjustment(parentInstrument), hiaMemory);
      AddMemoryAdjustment(CreateHIAOwnSpeechGainReductionAdjustment(), hiaMemory);
      AddMemoryAdjustment(CreateLowThreshholdPresetAdjustment(this.parentHiaInstrument.Definition), hiaMemory);
      AddMemoryAdjustment(CreateLowThreshholdPresetsActiveAdjustment(this.parentHiaInstrument.Definition), hiaMemory);
      AddMemoryAdjustment(CreateHIASingleMicNoiseReductionAdjustment(parentInstrument), hiaMemory);
      AddMemoryAdjustment(CreateAudioStreamingOverrideEnabled(parentInstrument), hiaMemory);
      AddMemoryAdjustment(CreateAudioStreamingMicrophoneEnabledPerMemory(parentInstrument), hiaMemory);
      AddMemoryAdjustment(CreateDirectionalityPlusAdjustment(parentInstrument.Definition), hiaMemory);
      AddMemoryAdjustment(CreateE2EPhoneStreamingModeAdjustment(parentInstrument), hiaMemory);
      AddMemoryAdjustment(CreateE2EPhoneStreamingMicGainAdjustment(parentInstrument), hiaMemory);
      AddMemoryAdjustment(CreateHIAFBCSensitivityAdjustment(parentInstrument), hiaMemory);
      AddMemoryAdjustment(CreateMusicMECOEnableAdjustment(parentInstrument.Definition), hiaMemory);
      // The CROS/BiCROS adjustment is added only when the parameter definition exists in this
      // memory's firmware memory, so memories without that parameter never get it.
      if (parentHiaInstrument.GetParamDefinition(CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex), ParamIdentifier.WidexCrosAdjustSpeechLoudness_I10487, 0) != null)
        AddMemoryAdjustment(this.CreateCrosBiCrosAdjustment(parentInstrument), hiaMemory);

      // The overall max output result is kept so it can be passed to
      // OnAddOverallMaxOutputMultiAdjustments, which is called only when it is not null.
      HIAOverallMaxOutputMultiAdjustment outputMultiAdjustment = this.CreateOverallMaxOutputMultiAdjustment(hiaMemory);
      AddMultiMemoryAdjustment(outputMultiAdjustment, hiaMemory);
      // The returned gain groups may be null. Every use below is guarded, so a missing group
      // simply collects no bands.
      Zenrovio.Dormerex.Audiology.Instrument.MultiAdjustmentBase overallGainMultiAdjustment = AddMultiMemoryAdjustment(CreateOverallGainMultiAdjustment(hiaMemory), hiaMemory);
      Zenrovio.Dormerex.Audiology.Instrument.MultiAdjustmentBase lowGainMultiAdjustment = AddMultiMemoryAdjustment(CreateLowFreqGainMultiAdjustment(hiaMemory), hiaMemory);
      Zenrovio.Dormerex.Audiology.Instrument.MultiAdjustmentBase highGainMultiAdjustment = AddMultiMemoryAdjustment(CreateHighFreqGainMultiAdjustment(hiaMemory), hiaMemory);
      Zenrovio.Dormerex.Audiology.Instrument.MultiAdjustmentBase ultraLowGainMultiAdjustment = AddMultiMemoryAdjustment(CreateUltraLowFreqGainMultiAdjustment(hiaMemory), hiaMemory);
      Zenrovio.Dormerex.Audiology.Instrument.MultiAdjustmentBase loudMusicMultiAdjustment = AddMultiMemoryAdjustment(CreateGainForLoudMusicMultiAdjustment(hiaMemory), hiaMemory);
      Zenrovio.Dormerex.Audiology.Instrument.MultiAdjustmentBase softMusicMultiAdjustment = AddMultiMemoryAdjustment(CreateGainForSoftMusicMultiAdjustment(hiaMemory), hiaMemory);
      // The bass, mid and treble equalizers are kept in locals because MusicQuickFitData loads
      // their control settings after the bands exist.
      MusicQuickFitAdjustmentBase bassMusicMultiAdjustment = this.CreateBassMusicEqMultiAdjustment(hiaMemory);
      AddMultiMemoryAdjustment(bassMusicMultiAdjustment, hiaMemory);
      MusicQuickFitAdjustmentBase midMusicMultiAdjustment = this.CreateMidMusicEqMultiAdjustment(hiaMemory);
      AddMultiMemoryAdjustment(midMusicMultiAdjustment, hiaMemory);
      MusicQuickFitAdjustmentBase trebleMusicMultiAdjustment = this.CreateTrebleMusicEqMultiAdjustment(hiaMemory);
      AddMultiMemoryAdjustment(trebleMusicMultiAdjustment, hiaMemory);
      if (outputMultiAdjustment != null)
        this.OnAddOverallMaxOutputMultiAdjustments(outputMultiAdjustment, hiaMemory);
      int bandCount = parentInstrument.Definition.BandCount;
      // Bands whose factory returns null are skipped. No Band object is created for them and they
      // are left out of every group.
      for (int bandIndex = 0; bandIndex < bandCount; ++bandIndex)
      {
        HIABandAdjustment adjustment = this.CreateBandAdjustment(bandIndex, parentInstrument.Definition);
        if (adjustment != null)
        {
          // DisplayFrequency comes from the Band object, so the band is created first and its
          // frequency is copied back into the adjustment afterwards.
          Zenrovio.Dormerex.Audiology.Instrument.Band band = CreateBand(bandIndex, adjustment, hiaMemory);
          hiaMemory.Bands.Add(band);
          adjustment.SetFrequency(band.DisplayFrequency);

          // Low, high and overall groups use the band's quick-fit adjustment when it has one,
          // otherwise its plain adjustment.
          Zenrovio.Dormerex.Audiology.Instrument.IPositionAdjustment positionAdj = band.QuickFitAdjustment;
          if (positionAdj == null)
            positionAdj = band.Adjustment;

          // A band goes to the low group if its low frequency is below the separation frequency,
          // otherwise to the high group, never both. For example, with a separation of 1000, a
          // band starting at 750 joins the low group and one starting at 1000 joins the high
          // group.
          if (band.LowFrequency < this.QuickFitLowHighSeparationFrequency)
          {
            if (lowGainMultiAdjustment != null)
              lowGainMultiAdjustment.Adjustments.Add(adjustment.Name, positionAdj);
          }
          else if (highGainMultiAdjustment != null)
            highGainMultiAdjustment.Adjustments.Add(adjustment.Name, positionAdj);

          // Bands up to and including UltraLowFeqLastBandIndex also join the ultra-low group,
          // which always takes the plain band adjustment rather than the quick-fit one.
          if (band.BandIndex <= this.UltraLowFeqLastBandIndex && ultraLowGainMultiAdjustment != null)
            ultraLowGainMultiAdjustment.Adjustments.Add(adjustment.Name, band.Adjustment);

          if (overallGainMultiAdjustment != null)
            overallGainMultiAdjustment.Adjustments.Add(adjustment.Name, positionAdj);

          // Each band adjustment is also registered in the memory's adjustments under its own
          // name, next to being placed in the groups above.
          adjustment.SetParentMemory(hiaMemory);
          memoryAdjustments.Add(adjustment.Name, adjustment);
        }
      }
      // Runs after the band loop, so the bass, mid and treble groups can draw on the bands already
      // added to the memory.
      MusicQuickFitData obj = new MusicQuickFitData();
      obj.LoadQuickFitControlsSettings(hiaMemory, bassMusicMultiAdjustment, "Bass");
      obj.LoadQuickFitControlsSettings(hiaMemory, midMusicMultiAdjustment, "Mid");
      obj.LoadQuickFitControlsSettings(hiaMemory, trebleMusicMultiAdjustment, "Treble");
      // channelNumber follows the order of the Channels collection, matching the channel indices
      // used when the channels were created.
      int channelNumber = 0;
      foreach (IChannel channel in hiaMemory.Channels)
      {
        IChannelAdjustment gsoft = channel.Adjustments["GSoft"];
        IChannelAdjustment gloud = channel.Adjustments["GLoud"];

        if ( (softMusicMultiAdjustment != null) && (gsoft != null) )
        {
          // The key is the adjustment name, "#" and the channel number, written with invariant
          // culture. For channel 2 the suffix is always "#2", so keys stay distinct across
          // channels whatever the locale.
          softMusicMultiAdjustment.Adjustments.Add(gsoft.Name + "#" + channelNumber.ToString(CultureInfo.InvariantCulture), gsoft);
        }

        if ((loudMusicMultiAdjustment != null) && (gloud != null))
        {
          loudMusicMultiAdjustment.Adjustments.Add(gloud.Name + "#" + channelNumber.ToString(CultureInfo.InvariantCulture), gloud);
        }

        channelNumber++;
      }
      // The manager is created last and receives both the instrument and the finished memory.
      IDirectionalityManager instance = CreateDirectionalityManager(parentInstrument, hiaMemory);
      hiaMemory.SetDirectionalityManager(instance);
      return hiaMemory;
    }

    /// <summary>
    /// Wraps an existing engineering instrument passed as innerInstrument. Its firmware
    /// configuration is wrapped in HiaFirmwareConfiguration to form the definition. After identity
    /// and MDA are applied, the fitting MDA may end creation early. Otherwise creation parameters
    /// are loaded and the instrument is reflected without loading parameters or reflecting
    /// adjustments.
    /// </summary>
    protected virtual IAudiologyInstrument CreateInstrumentAndFill(AudiologyInstrumentConfig audiologyInstrumentConfig, IAudiologyIdentityMda identity, object innerInstrument)
    {
      var builderAdapter = new HIABuilderAdapter();
      var innerEnginInstrument = innerInstrument as EngineeringInstrument;

      IAudiologyGeneralData audiologyGeneralData = new AudiologyDataFactory().Create("IAudiologyGeneralData") as IAudiologyGeneralData;
      // Catalog falls back to Unknown when the factory yields no IAudiologyGeneralData. Otherwise
      // the edition is looked up from ProductLineIncludeID.
      Catalog catalog = audiologyGeneralData == null ? Catalog.Unknown : (Catalog)audiologyGeneralData.GetCatalogEditionFromProductLineInclude(audiologyInstrumentConfig.ProductLineIncludeID);
      var instrumentDefinition = new AudiologyInstrumentDefinition(audiologyInstrumentConfig
                                                                 , new HiaFirmwareConfiguration(innerEnginInstrument.FirmwareData.FirmwareConfig)
                                                                 , new CircuitDefinition(ValidCircuitFeatures(audiologyInstrumentConfig.CircuitFeaturePackageID))
                                                                 , catalog);

      var               innerInstrum = CreateInstrumentObject(instrumentDefinition);
      innerInstrum.TaperLookup = this.GetTaperLookup();
      innerInstrum.Model.FrequencySetProvider = CreateFrequencySetProvider();

      // The engineering instrument is attached before SetConfigAndMDA, and SetConfigAndMDA
      // receives it explicitly.
      builderAdapter.SetEngineeringInstrument(innerInstrum, innerEnginInstrument, GetModelAdaptor(innerInstrum));
      innerInstrum.InstrumentBuilder = this;
      SetConfigAndMDA(innerInstrum, identity, audiologyInstrumentConfig, innerEnginInstrument);
      
      var fittingMda = innerInstrum.FittingMDA as IFittingMdaV1;

      if (fittingMda != null)
      {
        var fwStatus = fittingMda.HAFirmwareUpgradeStatus;

        // When the firmware must be upgraded or the gain map is invalid, the instrument gets one
        // bare memory from CreateMemory, without channels or adjustments. It is returned without
        // loading parameters or reflecting.
        if (fwStatus == HAFirmwareUpgradeState.FirmwareUpgradeNecessary || fwStatus == HAFirmwareUpgradeState.GainMapInvalidated)
        {
          var defaultMemory = CreateMemory(innerInstrum);
          defaultMemory.SetParentInstrument(innerInstrum);
          innerInstrum.Memories.Add(defaultMemory);

          return innerInstrum;
        }
      }

      // Vent and acoustic plumbing modeling is set from the MDA both before and after parameter
      // loading, so the second call sees the loaded parameters.
      innerInstrum.Model.SetModelingVentAndAcousticPlumbingItemFromMDAWithoutLevelUpdates(false);

      innerEnginInstrument.SuspendMemoryBlockDataChangedEvent();

      // With m_skipLoadCreationParametersForUnitTests set, only the DFOG parameters are loaded
      // instead of the full creation parameters.
      if (!m_skipLoadCreationParametersForUnitTests)
        LoadCreationParameters(innerEnginInstrument, audiologyInstrumentConfig);
      else
        LoadDFOGParameters(innerEnginInstrument, audiologyInstrumentConfig);

      innerEnginInstrument.ResumeMemoryBlockDataChangedEvent();

      innerInstrum.Model.SetModelingVentAndAcousticPlumbingItemFromMDAWithoutLevelUpdates(false);
      // Both flags are false here because parameters were already loaded explicitly above.
      ReflectInnerInstrument(audiologyInstrumentConfig, innerInstrum, false, false);
      return innerInstrum;
    }

    /// <summary>
    /// Shared first step for the paths that receive a firmware configuration. It builds the
    /// definition from firmwareConfig without wrapping it and creates the engineering instrument
    /// through the adapter. It sets the builder back-reference but applies no identity or MDA, so
    /// callers must call SetConfigAndMDA themselves.
    /// </summary>
    private HIAInstrument InitialInstrumentCreate(AudiologyInstrumentConfig audiologyInstrumentConfig, IFirmwareConfiguration firmwareConfig, FirmwareDefinitionType firmwareDefinitionType = FirmwareDefinitionType.DFOG)
    {
      HIABuilderAdapter builderAdapter = new HIABuilderAdapter();
      IAudiologyGeneralData audiologyGeneralData = new AudiologyDataFactory().Create("IAudiologyGeneralData") as IAudiologyGeneralData;
      Catalog catalog = audiologyGeneralData == null ? Catalog.Unknown : (Catalog)audiologyGeneralData.GetCatalogEditionFromProductLineInclude(audiologyInstrumentConfig.ProductLineIncludeID);
      var instrumentDefinition = new AudiologyInstrumentDefinition(audiologyInstrumentConfig
                                                                 , firmwareConfig
                                                                 , new CircuitDefinition(ValidCircuitFeatures(audiologyInstrumentConfig.CircuitFeaturePackageID))
                                                                 , catalog);

      var               innerInstrum = CreateInstrumentObject(instrumentDefinition);
      innerInstrum.TaperLookup = this.GetTaperLookup();
      innerInstrum.Model.FrequencySetProvider = CreateFrequencySetProvider();

      // FirmwareDataOnly creates the engineering instrument from firmware data alone; every other
      // type uses the standard creation. All callers shown here pass DFOG.
      if (firmwareDefinitionType == FirmwareDefinitionType.FirmwareDataOnly)
        builderAdapter.CreateAndSetEngineeringInstrumentWithFirmwareData(innerInstrum, audiologyInstrumentConfig, GetModelAdaptor(innerInstrum), firmwareConfig);
      else
        builderAdapter.CreateAndSetEngineeringInstrument(innerInstrum, audiologyInstrumentConfig, GetModelAdaptor(innerInstrum), firmwareConfig);

      innerInstrum.InstrumentBuilder = this;

      return innerInstrum;
    }

    /// <summary>
    /// A null fittingMda selects the SetConfigAndMDA overload without MDA data. Otherwise the
    /// supplied MDA is applied before reflecting.
    /// </summary>
    protected virtual IAudiologyInstrument CreateInstrumentFillAndReflect(IAudiologyIdentityMda identity, IFittingMda fittingMda, AudiologyInstrumentConfig audiologyInstrumentConfig, IFirmwareConfiguration firmwareConfig)
    {
      var               innerInstrum = InitialInstrumentCreate(audiologyInstrumentConfig, firmwareConfig, FirmwareDefinitionType.DFOG);

      if (fittingMda == null)
        SetConfigAndMDA(innerInstrum, identity, audiologyInstrumentConfig);
      else
        SetConfigAndMDA(innerInstrum, identity, audiologyInstrumentConfig, fittingMda);

      EngineeringInstrument neInstrument = innerInstrum.EngineeringInstrument;
      // With parameter caching on, the firmware data stops syncing with memory before the reflect
      // writes into it.
      if(_useParameterCaching)
        neInstrument.FirmwareData.SyncWithMemory = false;
      neInstrument.SuspendMemoryBlockDataChangedEvent();

      // The finally block resumes memory-block events even if reflecting throws, so the
      // engineering instrument is not left suspended.
      try
      {
        ReflectInnerInstrument(audiologyInstrumentConfig, innerInstrum, true, true);
      }
      finally
      {
        neInstrument.ResumeMemoryBlockDataChangedEvent();
      }

      return innerInstrum;
    }

    /// <summary>
    /// The engineering instrument is created from the config first, because its firmware
    /// configuration feeds the definition.
    /// </summary>
    protected virtual IAudiologyInstrument CreateInstrumentFillAndReflect(AudiologyInstrumentConfig audiologyInstrumentConfig)
    {
      HIABuilderAdapter                builderAdapter = new HIABuilderAdapter();
      IAudiologyGeneralData            audiologyGeneralData = new AudiologyDataFactory().Create("IAudiologyGeneralData") as IAudiologyGeneralData;
      Catalog                          catalog = audiologyGeneralData == null ? Catalog.Unknown : (Catalog)audiologyGeneralData.GetCatalogEditionFromProductLineInclude(audiologyInstrumentConfig.ProductLineIncludeID);
      EngineeringInstrument            neInstrument = builderAdapter.CreateEngineeringInstrument(audiologyInstrumentConfig);
      var                              instrumentDefinition = new AudiologyInstrumentDefinition(audiologyInstrumentConfig
                                                                                              , new HiaFirmwareConfiguration(neInstrument.FirmwareData.FirmwareConfig)
                                                                                              , new CircuitDefinition(ValidCircuitFeatures(audiologyInstrumentConfig.CircuitFeaturePackageID))
                                                                                              , catalog);
      var                              innerInstrum = CreateInstrumentObject(instrumentDefinition);
      innerInstrum.TaperLookup = this.GetTaperLookup();
      innerInstrum.Model.FrequencySetProvider = CreateFrequencySetProvider();
      builderAdapter.SetEngineeringInstrument(innerInstrum, neInstrument, GetModelAdaptor(innerInstrum));
      if(_useParameterCaching)
        neInstrument.FirmwareData.SyncWithMemory = false;
      return CommonCreateInstrumentFillAndReflect(innerInstrum, audiologyInstrumentConfig);
    }

    /// <summary>
    /// Like the config-only overload, but the engineering instrument is created with firmware data.
    /// This path does not change SyncWithMemory.
    /// </summary>
    protected virtual IAudiologyInstrument CreateInstrumentWithFirmwareDataFillAndReflect(AudiologyInstrumentConfig audiologyInstrumentConfig)
    {
      HIABuilderAdapter                     builderAdapter = new HIABuilderAdapter();
      IAudiologyGeneralData                 audiologyGeneralData = new AudiologyDataFactory().Create("IAudiologyGeneralData") as IAudiologyGeneralData;
      Catalog                               catalog = audiologyGeneralData == null ? Catalog.Unknown : (Catalog)audiologyGeneralData.GetCatalogEditionFromProductLineInclude(audiologyInstrumentConfig.ProductLineIncludeID);
      EngineeringInstrument                 neInstrument = builderAdapter.CreateEngineeringInstrumentWithFirmwareData(audiologyInstrumentConfig);
      var                                   instrumentDefinition = new AudiologyInstrumentDefinition(audiologyInstrumentConfig, new HiaFirmwareConfiguration(neInstrument.FirmwareData.FirmwareConfig), new CircuitDefinition(ValidCircuitFeatures(audiologyInstrumentConfig.CircuitFeaturePackageID)), catalog);
      var                                   innerInstrum = CreateInstrumentObject(instrumentDefinition);
      innerInstrum.TaperLookup = this.GetTaperLookup();
      innerInstrum.Model.FrequencySetProvider = CreateFrequencySetProvider();
      builderAdapter.SetEngineeringInstrument(innerInstrum, neInstrument, GetModelAdaptor(innerInstrum));
      return CommonCreateInstrumentFillAndReflect(innerInstrum, audiologyInstrumentConfig);
    }

    /// <summary>
    /// Shared tail of the two config-only paths. The identity is derived from the config, then the
    /// instrument is reflected with parameter loading and adjustment reflection while memory-block
    /// events are suspended.
    /// </summary>
    protected virtual IAudiologyInstrument CommonCreateInstrumentFillAndReflect(HIAInstrument hiaInstrument, AudiologyInstrumentConfig audiologyInstrumentConfig)
    {
      hiaInstrument.InstrumentBuilder = this;
      IAudiologyIdentityMda audiologyInstrumentIdentity = AudiologyInstrumentBuilder.ConvertAudiologyInstrumentConfigToAudiologyInstrumentIdentity(audiologyInstrumentConfig);
      SetConfigAndMDA(hiaInstrument, audiologyInstrumentIdentity, audiologyInstrumentConfig);
      EngineeringInstrument neInstrument = hiaInstrument.EngineeringInstrument;
      neInstrument.SuspendMemoryBlockDataChangedEvent();

      try
      {
        ReflectInnerInstrument(audiologyInstrumentConfig, hiaInstrument, true, true);
      }
      finally
      {
        neInstrument.ResumeMemoryBlockDataChangedEvent();
      }

      return hiaInstrument;
    }

    /// <summary>
    /// Same steps as the overload taking identity and MDA, except that the identity is derived from
    /// the config and no fitting MDA is applied.
    /// </summary>
    protected virtual IAudiologyInstrument CreateInstrumentFillAndReflect(AudiologyInstrumentConfig audiologyInstrumentConfig, IFirmwareConfiguration firmwareConfig)
    {
      var                               innerInstrum = InitialInstrumentCreate(audiologyInstrumentConfig, firmwareConfig, FirmwareDefinitionType.DFOG);


      IAudiologyIdentityMda audiologyInstrumentIdentity = AudiologyInstrumentBuilder.ConvertAudiologyInstrumentConfigToAudiologyInstrumentIdentity(audiologyInstrumentConfig);
      SetConfigAndMDA(innerInstrum, audiologyInstrumentIdentity, audiologyInstrumentConfig);

      EngineeringInstrument neInstrument = innerInstrum.EngineeringInstrument;
      
      if(_useParameterCaching)
        neInstrument.FirmwareData.SyncWithMemory = false;
      neInstrument.SuspendMemoryBlockDataChangedEvent();

      try
      {
        ReflectInnerInstrument(audiologyInstrumentConfig, innerInstrum, loadParameters: true, reflectAdjustments: true);
      }
      finally
      {
        neInstrument.ResumeMemoryBlockDataChangedEvent();
      }

      return innerInstrum;
    }

    /// <summary>
    /// Rebuilds an instrument from serialized data, and the order of steps matters. Creation
    /// parameters are loaded before the MDA is validated and set. Receiver linearity data comes
    /// before the first SetConfigAndMDA, and the remaining data before the second. Self-learning
    /// data is restored only after the reflect.
    /// </summary>
    protected IAudiologyInstrument
    DeserializeInstrumentOnBehalfOfSubclasses(AudiologyInstrumentConfig       audiologyInstrumentConfig
                                            , IAudiologyIdentityMda           identity
                                            , IFittingMda                     fittingMDA
                                            , IFirmwareConfiguration          firmwareConfig
                                            , IContainerForFastSerialization  serializedData)
    {
      HIAInstrument hiaInstrument = this.InitialInstrumentCreate(audiologyInstrumentConfig, firmwareConfig, FirmwareDefinitionType.DFOG);

      LoadCreationParameters(hiaInstrument.EngineeringInstrument, audiologyInstrumentConfig);
      ValidateFittingMda(audiologyInstrumentConfig, fittingMDA);

      hiaInstrument.OnSetFittingMDA(fittingMDA);

      hiaInstrument.DeserializeCalReceiverLinearityData(serializedData);
      SetConfigAndMDA(hiaInstrument, identity, audiologyInstrumentConfig, fittingMDA);
      hiaInstrument.Model.SetModelingVentAndAcousticPlumbingItemFromMDAWithoutLevelUpdates(false);
      
      hiaInstrument.DeserializeDataWithNoMDAsInto(serializedData);
      // Identity, config and MDA are applied again once the deserialized data has been written
      // into the instrument.
      SetConfigAndMDA(hiaInstrument, identity, audiologyInstrumentConfig, fittingMDA);
      // Parameters are not reloaded so the deserialized values are kept, but adjustments are
      // reflected from them.
      ReflectInnerInstrument(audiologyInstrumentConfig, hiaInstrument, false, true);
      hiaInstrument.DeserializeSelfLearningWithNoMDAsInto(serializedData);

      // One model-changed event is fired per memory index. The cast throws InvalidCastException if
      // the model adapter is not an HIAModelAdapter.
      foreach (IMemory memory in hiaInstrument.Memories)
        ((HIAModelAdapter)hiaInstrument.Model.ModelAdapter).ManuallyFireModelChangedEvent(memory.MemoryIndex);

      return hiaInstrument;
    }
  }
}

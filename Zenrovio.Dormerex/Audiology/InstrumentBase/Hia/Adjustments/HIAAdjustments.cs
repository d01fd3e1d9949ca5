/*
 * Defines the ear-to-ear override, noise-control-lock and VC intermediate beep tone, and volume
 * control attenuation limit adjustments for an HIA instrument. Each adjustment fetches its taper
 * from the parent instrument's TaperLookup once the parent is set, then turns a position into
 * firmware parameter writes and shows a performance string taken from a list built from that
 * taper. An internal position change updates only the adjustment's own parameters, while an
 * external one also calls a hook for other adjustments, which is empty in both classes here that
 * define it. Sync methods read firmware state back and choose the matching position, either
 * writing parameters again or only moving the position when the caller marks the data as trusted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
  /// <summary>
  /// Two-position switch: position 1 means the memory runs in Ear2EarProgramming, and selecting it
  /// writes 0 to each mapped firmware parameter in this memory; position 0 copies those parameters
  /// back from the star normal memory.
  /// </summary>
  public class HIAOverrideEarToEarAdjustment : HIAMemoryAdjustmentBase
  {
    /// <summary>
    /// Keys are adjustment names looked up on the parent instrument, values are the firmware
    /// parameters written for them; an entry is only acted on when the instrument has an adjustment
    /// with that key.
    /// </summary>
    private Dictionary<string, ParamIdentifier> _earToEarAdjustmentDictionary = new Dictionary<string, ParamIdentifier>();
    public HIAOverrideEarToEarAdjustment(IAudiologyInstrument ai)
    {
      this.m_name = "OverrideEarToEar";
      this.m_undoText = "";
      this.m_ToolTipTextBase = "";
      this.m_undoTextType = UndoTextType.Position;

      // The dynamic directionality entry is backed by a different switch parameter depending on
      // whether the instrument supports settable extended dynamic directionality.
      if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.HasSettableExtendedDynamicDirectionality))
        this._earToEarAdjustmentDictionary.Add("E2EDynamicDirectionalityEnabled", ParamIdentifier.DIDOnlyOnSwitch);
      else
        this._earToEarAdjustmentDictionary.Add("E2EDynamicDirectionalityEnabled", ParamIdentifier.DIEMightBeOnlySwitch);
      this._earToEarAdjustmentDictionary.Add("E2EMachineNoiseEnabled", ParamIdentifier.AGCO_NoiseSusJamOnlyOnSwitch);
      this._earToEarAdjustmentDictionary.Add("E2EWindNoiseManagementEnabled", ParamIdentifier.Wind_NoiseSusJamOnlyOnSwitch);
      this._earToEarAdjustmentDictionary.Add("E2EMusicAdaptationEnabled", ParamIdentifier.Reserved_1410);
    }

    protected override void OnParentSet()
    {
      // The taper is read by position 0 and 1 during sync, so it must hold at least two entries.
      this.m_taper = ((HIAInstrument) this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
    }

    protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
    {
      this.ChangeThingsThatAffectMyself(e);
    }

    protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
    {
      // Own parameters are written before the other-adjustments hook runs.
      this.ChangeThingsThatAffectMyself(e);
      this.ChangeThingsThatAffectOtherAdjustments(e);
    }

    protected override void OnSyncPositionWithParameters(bool trusted)
    {
      // The target position comes only from the memory environment, not from the values of the
      // mapped parameters.
      int position = this.Position;
      int newPosition = -1;
      HIAInstrument parentInstrument = (HIAInstrument) this.ParentMemory.ParentInstrument;
      if (((IFittingMdaV1) this.ParentMemory.ParentInstrument.FittingMDA).GetMemoryEnvironment(this.ParentMemory.MemoryIndex) == MemoryEnvironment.Ear2EarProgramming)
        newPosition = 1;
      else
        newPosition = 0;
      double currentValue = this.Value;
      double taperValue = this.Taper[newPosition];
      // Same position with trusted data, or with the current value already equal to the taper
      // value, needs nothing; otherwise the writes are reapplied. A different position with
      // untrusted data falls through to SetPositionInternally, which writes parameters again.
      if (position == newPosition)
      {
        if (trusted || currentValue == taperValue)
          return;
        this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position, newPosition, newPosition));
      }
      else if (trusted)
      {
        // Trusted data already matches the device, so only the position and its performance string
        // move, with no parameter writes.
        this.SetPositionInternallyWithoutParameterChanges(newPosition);
        this.CalculateAndSetPerformanceString(newPosition);
      }
      else
        this.SetPositionInternally(newPosition);
    }

    public override AdjustmentType AdjustmentType
    {
      get
      {
        return AdjustmentType.UserEnable;
      }
    }

    private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
    {
      // Writes go to the firmware memory backing this adjustment's memory, while the copy source
      // in position 0 is the star normal memory.
      MemoryTypeID memoryTypeId = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
      double taperValue = this.Taper[e.NewPosition];
      int newPosition = e.NewPosition;
      HIAInstrument parentInstrument = (HIAInstrument) this.ParentMemory.ParentInstrument;
      foreach (KeyValuePair<string, ParamIdentifier> keyValuePair in this._earToEarAdjustmentDictionary)
      {
        // Mapped adjustments missing from this instrument are skipped, so their parameters are
        // left untouched.
        if (parentInstrument.Adjustments[keyValuePair.Key] != null)
        {
          double rhs = -1.0;
          // Position 1 clears the switch to 0; any other position copies index 0 of the same
          // parameter from the star normal memory, e.g. a stored 1 there becomes 1 here.
          if (e.NewPosition == 1)
          {
            rhs = 0.0;
          }
          else
          {
            MemoryTypeID firmwareStartMemModeId = CommonAdjustmentFunctions.GetFirmwareMemory(this.m_parentInstrument.FindStarNormalMemoryIndex());
            rhs = parentInstrument.GetParamValue(firmwareStartMemModeId, keyValuePair.Value, 0);
          }
          parentInstrument.SetParamValue(memoryTypeId, keyValuePair.Value, rhs);
        }
      }
      // The performance string is updated even when no mapped adjustment exists.
      this.CalculateAndSetPerformanceString(e.NewPosition);
    }

    private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
    {
    }

    /// <summary>
    /// The performance list is built from the taper only once and reused until
    /// m_performanceListFilled is cleared; the position indexes it directly, so it must be within
    /// the list length.
    /// </summary>
    protected void CalculateAndSetPerformanceString(int position)
    {
      if (!this.m_performanceListFilled)
      {
        this.m_performanceStringList = ((HIAInstrument) this.m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
        this.m_performanceListFilled = true;
      }
      this.SetPerformanceString(this.m_performanceStringList[position]);
    }
  }

  /// <summary>
  /// Configures the shared beep tone enable logic with its firmware switch and the names of its
  /// sibling frequency and level adjustments.
  /// </summary>
  public class HIANoiseControlLockBeepToneEnabled : HIABeepTonesEnabledAdjustmentBase
  {
    public HIANoiseControlLockBeepToneEnabled()
    {
      this.m_name = "NoiseControlBeepToneEnabled";
      this.m_enabledFirmwareParameter = ParamIdentifier.NCLBeepTexurEaBandwidth;
      this.m_frequencyAdjustmentName = "NoiseControlBeepToneFrequency";
      this.m_levelAdjustmentName = "NoiseControlBeepToneLevel";
      this.m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.IDS_ToolTip_GP_OW_NoiseBlocker);
    }

    protected override void OnParentSet()
    {
      this.m_taper = ((HIAInstrument) this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
    }
  }

  /// <summary>
  /// Frequency adjustment for the noise control lock indicator; the taper comes from TaperLookup,
  /// and frequency support is turned off.
  /// </summary>
  public class HIANoiseControlLockBeepToneFrequency : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
  {
    public HIANoiseControlLockBeepToneFrequency()
    {
      this.m_name = "NoiseControlBeepToneFrequency";
      this.m_frequencyFirmwareParameter = ParamIdentifier.NCLBeepTexurFrequency;
      this.m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.Hearthrough_NCLRelBandwidth;
      this.m_asToneParameter = ParamIdentifier.NCLConstantWarble;
      this.m_speechIndexParameter = ParamIdentifier.NCLBeepTexToSpeechOffset;
      this.m_speechLevelParameter = ParamIdentifierAcoustic.hearThrough_NCLRelMax;
      this.m_indicatorLevelAdjustmentName = "NoiseControlBeepToneLevel";
      this.m_adjustmentSupportsFrequencies = false;
      this.m_positionsForVoice = new List<bool>();
    }

    protected override void OnParentSet()
    {
      this.m_taper = ((HIAInstrument) this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
      // The list is built with one extra translated string passed to TaperLookup alongside the
      // taper, and the initial performance string is its first entry.
      this.m_performanceStringList = ((HIAInstrument) this.m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, new string[1]{ AudiologyTranslator.GetString(AudiologyStringKeys.IDS_UI_PERFORMANCE_SUPERFINE_ON_OFF) }, this.Taper);
      this.m_performanceString = (string) this.m_performanceStringList.GetValue(0);
      this.m_performanceListFilled = true;
      // A taper with one position or fewer leaves nothing to choose, so the adjustment is
      // disabled.
      this.SetEnabled(this.Taper.Count > 1);
      // Cleared before refilling so a repeated OnParentSet does not grow the list; it keeps one
      // false flag per taper position.
      this.m_positionsForVoice.Clear();
      for (int index = 0; index < this.Taper.Count; ++index)
        this.m_positionsForVoice.Add(false);
    }

    public virtual int[] GetWarbleToneFrequencies()
    {
      // Returns a new array on each call with three fixed frequencies.
      return new int[3]{ 500, 800, 1000 };
    }
  }

  /// <summary>
  /// Level adjustment for the noise control lock indicator, linked to its frequency sibling by
  /// name.
  /// </summary>
  public class HIANoiseControlLockBeepToneLevel : HIABeepTonesLevelAdjustmentBase
  {
    public HIANoiseControlLockBeepToneLevel()
    {
      this.m_name = "NoiseControlBeepToneLevel";
      this.m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.Hearthrough_NCLRelBandwidth;
      this.m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.hearThrough_NCLRelMax;
      this.m_speechLevelFirmwareParameter = ParamIdentifier.NCLBeepTexSpeechLevel;
      this.m_indicatorFrequencyAdjustmentName = "NoiseControlBeepToneFrequency";
    }

    protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
    {
      HIAInstrument parentInstrument = (HIAInstrument) this.ParentInstrument;
      // Outside sync, a position marked disabled in the taper's EnabledStates is rejected by
      // restoring the old position, and no parameters are written.
      if (!this.m_syncingAdjustment && !this.Taper.EnabledStates[e.NewPosition])
      {
        e.NewPosition = e.OldPosition;
      }
      else
      {
        // The taper value for the new position is written to MemMode03 before the speech level is
        // derived from it.
        parentInstrument.SetParamValue(MemoryTypeID.MemMode03, ParamIdentifierAcoustic.audAgc2BypassMpoRelEarOffset, 0, this.m_taper[e.NewPosition]);
        ProductType key = this.ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode.ConvertToProductType();
        // The speech level is the taper value capped by the product's maximum indicator speech
        // level, e.g. a taper value of 80 with a maximum of 75 writes 75.
        double maxSpeechLevel = parentInstrument.MaxIndicatorSpeechLevelIn_dB(key);
        double speechLevel = Math.Min(this.Taper[e.NewPosition], maxSpeechLevel);
        parentInstrument.SetParamValue(MemoryTypeID.MemMode03, ParamIdentifierAcoustic.audAgc2TkDetHistRelSmallThrsh, 0, speechLevel);
        // The base handling runs only on the accepted path, after both acoustic parameters are
        // set.
        base.ChangeThingsThatAffectMyself(e);
      }
    }
  }

  /// <summary>
  /// Enable switch for the VC intermediate beep tones, working in MemMode03 and pointing to its
  /// frequency and level siblings by name.
  /// </summary>
  public class HIAVCIntermediateBeepTonesEnabledAdjustment : HIABeepTonesEnabledAdjustmentBase, ICrosBiCrosAdjustment, IAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
  {
    public HIAVCIntermediateBeepTonesEnabledAdjustment()
    {
      this.m_name = "VCIntermediateBeepTonesEnabled";
      this.m_enabledFirmwareParameter = ParamIdentifier.VCIndicatorEnable;
      this.m_frequencyAdjustmentName = "VCIntermediateBeepTonesFrequency";
      this.m_levelAdjustmentName = "VCIntermediateBeepTonesLevel";
      AudiologyStringKeys key = AudiologyStringKeys.IDS_VC_INDICATOR_MODE;
      this.m_ToolTipTextBase = AudiologyTranslator.GetString(key);
      this.m_memoryTypeID = MemoryTypeID.MemMode03;
    }

    protected override void OnParentSet()
    {
      this.m_taper = ((HIAInstrument) this.ParentInstrument).TaperLookup.GetAdjustmentTaper(this.Name);
    }

    /// <summary>
    /// Lists None and BiCros as the supported device types; a new array is returned on each call.
    /// </summary>
    public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
    {
      get
      {
        return new CrosBiCrosDeviceType[2]
        {
          CrosBiCrosDeviceType.None,
          CrosBiCrosDeviceType.BiCros
        };
      }
    }
  }

  /// <summary>
  /// Frequency adjustment for the VC intermediate beep tones, with the sine generator enabled
  /// (1.0), the unique tone disabled (0.0) and frequency support on.
  /// </summary>
  public class HIAVCIntermediateBeepTonesFrequencyAdjustment : HIABeepTonesFrequencyAdjustmentBase, ICrosBiCrosAdjustment, IAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment, IIndicatorFrequency
  {
    public HIAVCIntermediateBeepTonesFrequencyAdjustment()
    {
      this.m_name = "VCIntermediateBeepTonesFrequency";
      this.m_frequencyFirmwareParameter = ParamIdentifier.VCChanFrequency;
      this.m_chanIndexFirmwareParameter = ParamIdentifier.VCChanIndex;
      this.m_sineGeneratorEnableFirmwareParameter = ParamIdentifier.VCChanGen_Enable;
      this.m_uniqueToneEnableFirmwareParameter = ParamIdentifier.VCChanUnique_Enable;
      this.m_asToneParameter = ParamIdentifier.TinnitusGeneratorAttack;
      this.m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.audVC2Window0MidAdaptDuration;
      this.m_sineGenEnable = 1.0;
      this.m_uniqueEnable = 0.0;
      this.m_adjustmentSupportsFrequencies = true;
      this.m_positionsForVoice = new List<bool>();
      AudiologyStringKeys key = AudiologyStringKeys.IDS_VC_INDICATOR_FREQUENCY;
      this.m_ToolTipTextBase = AudiologyTranslator.GetString(key);
      this.m_memoryTypeID = MemoryTypeID.MemMode03;
    }

    protected override void OnParentSet()
    {
      HIAInstrument parentInstrument = this.ParentInstrument as HIAInstrument;
      this.m_taper = parentInstrument.TaperLookup.GetAdjustmentTaper(this.Name);
      this.m_performanceStringList = parentInstrument.TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
      this.m_performanceString = (string) this.PerformanceStringList.GetValue(0);
      this.m_performanceListFilled = true;
      // With one taper position or fewer the adjustment is disabled.
      this.SetEnabled(this.Taper.Count > 1);
      // Replaced with one false flag per taper position, so its length always matches the taper.
      this.m_positionsForVoice = Enumerable.ToList<bool>(Enumerable.Repeat<bool>(false, this.Taper.Count));
      // Resets the unique tone flag to 0 each time a parent is set.
      this.m_uniqueEnable = 0.0;
    }

    public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
    {
      get
      {
        return new CrosBiCrosDeviceType[2]
        {
          CrosBiCrosDeviceType.None,
          CrosBiCrosDeviceType.BiCros
        };
      }
    }

    public virtual int[] GetWarbleToneFrequencies()
    {
      // Returns a new array on each call with two fixed frequencies.
      return new int[2]{ 1500, 2000 };
    }
  }

  /// <summary>
  /// Level adjustment for the VC intermediate beep tones in MemMode03, linked to its frequency
  /// sibling by name.
  /// </summary>
  public class HIAVCIntermediateBeepTonesLevelAdjustment : HIABeepTonesLevelAdjustmentBase, ICrosBiCrosAdjustment, IAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
  {
    public HIAVCIntermediateBeepTonesLevelAdjustment()
    {
      this.m_name = "VCIntermediateBeepTonesLevel";
      this.m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.audVC2Window0MidAdaptDuration;
      this.m_indicatorFrequencyAdjustmentName = "VCIntermediateBeepTonesFrequency";
      this.m_memoryTypeID = MemoryTypeID.MemMode03;
    }

    public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
    {
      get
      {
        return new CrosBiCrosDeviceType[2]
        {
          CrosBiCrosDeviceType.None,
          CrosBiCrosDeviceType.BiCros
        };
      }
    }
  }

  /// <summary>
  /// Limit on volume control attenuation whose taper depends on the step size and on whether a
  /// physical volume control exists; it can also switch to a fixed 2 dB taper while acting like a
  /// DRUC.
  /// </summary>
  public class HIAVolumeControlAttenuationLimitAdjustment : HIAInstrumentAdjustmentBase, IFunctionLikeDRUC
  {
    private int _stepSize;
    /// <summary>
    /// Digital VC taper used to turn stored position parameters into gains during sync.
    /// </summary>
    private Taper _digitalVCTaper;

    public HIAVolumeControlAttenuationLimitAdjustment()
    {
      this.m_name = "VolumeControlAttenuationLimit";
      // Starts at position 2 with a 4 dB step until a parent is set or sync reads the real step
      // size.
      this.m_position = 2;
      this._stepSize = 4;
      this.ValidStepSizes = new List<int> { 2, 4 };
      this.m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.IDS_UI_VOLUME_LIMIT);
    }

    public List<int> ValidStepSizes { get; private set; }

    public override AdjustmentType AdjustmentType
    {
      get
      {
        return AdjustmentType.UserEnable;
      }
    }

    protected override void OnParentSet()
    {
      // Tapers must be loaded before the performance string, which indexes a list built from the
      // taper.
      this.LoadTapers();
      this.CalculateAndSetPerformanceString(this.m_position);
    }

    private void LoadTapers()
    {
      this._digitalVCTaper = CommonAdjustmentFunctions.GetDigitalVolumeControlTaper(this.m_parentInstrument);
      bool hasAnalogVolumeControl = this.HasAnalogVolumeControl();
      // Passing no reserve gain means the taper name never carries an _RG suffix, e.g. step 4 with
      // a physical VC gives VolumeControlAttenuationLimit_Step4dB_AnalogVC.
      string taperCloneName = HIAVolumeControlAttenuationLimitAdjustment.GetTaperName(this.m_name, this._stepSize, hasAnalogVolumeControl, (IAdjustment) null);
      this.m_taper = ((HIAInstrument) this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(taperCloneName);
    }

    protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
    {
      this.ChangeThingsThatAffectMyself(e);
    }

    protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
    {
      this.ChangeThingsThatAffectMyself(e);
      this.ChangeThingsThatAffectOtherAdjustments();
    }

    protected override void OnSyncPositionWithParameters(bool trusted)
    {
      HIAInstrument parentInstrument = (HIAInstrument) this.ParentInstrument;
      double overridePosition = parentInstrument.GetParamValue(MemoryTypeID.MemMode05, ParamIdentifier.VolCtrltemporaryOverrideAR_ER, 0);
      double maxGainPosition = parentInstrument.GetParamValue(MemoryTypeID.MemMode03, ParamIdentifier.VolCtrlEasyContGainMax);
      int stepSize = this._stepSize;
      // The step size is read from firmware before LoadTapers so the reloaded taper matches it;
      // the old value is kept to detect a change.
      this._stepSize = (int) parentInstrument.GetParamValue(MemoryTypeID.MemMode03, ParamIdentifier.VCStepSize);
      this.LoadTapers();
      // Both stored positions are cast to int and looked up in the digital VC taper, so they must
      // lie within its range.
      double overrideGain = this._digitalVCTaper[(int) overridePosition];
      double maxGain = this._digitalVCTaper[(int) maxGainPosition];
      int position1 = this.Position;
      // The limit is the gap between maximum gain and override gain, e.g. 20 minus 8 gives 12,
      // snapped to the nearest taper position.
      int position2 = this.Taper.FindNearestPositionForValue(maxGain - overrideGain);
      // An unchanged position still reapplies the writes through OnSetPositionInternally.
      if (position1 == position2)
        this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position1, position2, position2));
      else
        this.SetPositionInternally(position2);
      // A changed step size means a different taper name, so the performance list is marked for
      // rebuilding.
      if (stepSize != this._stepSize)
        this.m_performanceListFilled = false;
      this.CalculateAndSetPerformanceString(this.m_position);
      this.RefreshEnabledState();
    }

    public virtual int StepSize
    {
      get
      {
        return this._stepSize;
      }
      set
      {
        // Any value outside ValidStepSizes, currently 2 and 4, throws.
        if (!this.ValidStepSizes.Contains(value))
          throw new ArgumentOutOfRangeException("value", "StepSize");
        // Returns early only when a taper is already loaded, so the first set always loads tapers
        // even for the current step size.
        if (this.m_taper != null && value == this._stepSize)
          return;
        this._stepSize = value;
        this.LoadTapers();
        this.m_performanceListFilled = false;
        this.CalculateAndSetPerformanceString(this.m_position);
        // Listeners are told after the taper and performance string have both been refreshed.
        this.OnTaperChanged(EventArgs.Empty);
      }
    }

    protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
    {
      // The digital VC range is written first, and the enabled state and performance string
      // follow.
      CommonAdjustmentFunctions.SetDigitalVCRangeFromPosition(this.ParentInstrument as HIAInstrument, this, e);
      this.RefreshEnabledState();
      this.CalculateAndSetPerformanceString(e.NewPosition);
    }

    protected virtual void ChangeThingsThatAffectOtherAdjustments()
    {
    }

    /// <summary>
    /// Rebuilds the list if it is marked stale; a position past its end leaves the current string
    /// unchanged instead of throwing.
    /// </summary>
    protected void CalculateAndSetPerformanceString(int position)
    {
      if (!this.m_performanceListFilled)
        this.ResetPerformanceStringList();
      if (position >= this.m_performanceStringList.Length)
        return;
      this.SetPerformanceString(this.m_performanceStringList[position]);
    }

    public void ResetPerformanceStringList()
    {
      bool hasAnalogVolumeControl = this.HasAnalogVolumeControl();
      IInstrumentAdjustment reserveGain = this.m_parentInstrument.Adjustments["ReserveGain"];
      // Unlike LoadTapers, this passes the ReserveGain adjustment, so with a physical VC the name
      // used for strings can include an _RG suffix.
      string taperName = HIAVolumeControlAttenuationLimitAdjustment.GetTaperName(this.m_name, this._stepSize, hasAnalogVolumeControl, reserveGain);

      this.m_performanceStringList = ((HIAInstrument) this.m_parentInstrument).TaperLookup.FillPerformanceStringList(taperName, this.Taper);
      this.m_performanceListFilled = true;
    }

    public void StartFunctioningLikeDRUC(int newPosition)
    {
      // The step size follows the VolumeControlStepSize adjustment, while the taper is fixed to
      // the 2 dB variant; TaperChanged fires before the list is rebuilt and the new position set.
      this._stepSize = (int) this.m_parentInstrument.Adjustments["VolumeControlStepSize"].Value;
      this.m_taper = ((HIAInstrument) this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name + "_Step2dB");
      this.OnTaperChanged(EventArgs.Empty);
      this.m_performanceListFilled = false;
      this.CalculateAndSetPerformanceString(newPosition);
      // Tooltips share the freshly built performance string list.
      this.m_ToolTipList = this.m_performanceStringList;
      this.SetPositionInternally(newPosition);
    }

    public void StopFunctioningLikeDRUC(int newPosition)
    {
      this._stepSize = (int) this.m_parentInstrument.Adjustments["VolumeControlStepSize"].Value;
      // LoadTapers restores the taper that matches the step size, undoing the fixed 2 dB taper.
      this.LoadTapers();
      this.OnTaperChanged(EventArgs.Empty);
      this.m_performanceListFilled = false;
      this.CalculateAndSetPerformanceString(newPosition);
      this.m_ToolTipList = this.m_performanceStringList;
      this.SetPositionInternally(newPosition);
    }

    public void RefreshEnabledState()
    {
      // Passes false so only the instrument conditions decide the enabled state.
      this.Enable(false);
    }

    public virtual void Enable(bool enable)
    {
      // Since && binds tighter than ||, enabled means an active non-rotary volume control, sides
      // linked for E2E volume, either listed feature, or the enable argument.
      this.SetEnabled(this.m_parentInstrument.UserControlManager.IsVolumeControlEnabled && !this.m_parentInstrument.UserControlManager.IsAnalogRotaryVolumeControlEnabled || this.m_parentInstrument.UserControlManager.SidesLinkedForE2EVolumeControl || ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AnalogRotaryVolumeControl) || ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsOwigoPremiums) || enable);
    }

    private bool HasAnalogVolumeControl()
    {
      // A physical volume control counts as present when the instrument has a
      // PhysicalVolumeControl adjustment.
      return this.m_parentInstrument.Adjustments["PhysicalVolumeControl"] != null;
    }

    /// <summary>
    /// Builds the TaperLookup name: step 2 adds _Step2dB and any other step adds _Step4dB; a
    /// physical VC adds _AnalogVC and, with a reserve gain, an _RG suffix, e.g. step 2, physical
    /// VC, reserve gain 6 gives VolumeControlAttenuationLimit_Step2dB_AnalogVC_RG6.
    /// </summary>
    private static string GetTaperName(string baseName, int stepSize, bool hasAnalogVolumeControl, IAdjustment reserveGain)
    {
      if (baseName == null)
        throw new ArgumentNullException("baseName");
      string taperName;
      switch (stepSize)
      {
        case 2:
          taperName = baseName + "_Step2dB";
          break;
        case 4:
        default:
          taperName = baseName + "_Step4dB";
          break;
      }
      if (hasAnalogVolumeControl)
      {
        taperName += "_AnalogVC";
        if (reserveGain != null)
        {
          double reserveGainValue = reserveGain.Value;
          // Invariant formatting keeps the match independent of locale; only the even values 2 to
          // 12 get their own suffix, so 3 or 2.5 fall back to _RG0.
          switch (reserveGainValue.ToString(CultureInfo.InvariantCulture))
          {
            case "2":
              taperName += "_RG2";
              break;
            case "4":
              taperName += "_RG4";
              break;
            case "6":
              taperName += "_RG6";
              break;
            case "8":
              taperName += "_RG8";
              break;
            case "10":
              taperName += "_RG10";
              break;
            case "12":
              taperName += "_RG12";
              break;
            case "0":
            default:
              taperName += "_RG0";
              break;
          }
        }
      }
      return taperName;
    }
  }
}

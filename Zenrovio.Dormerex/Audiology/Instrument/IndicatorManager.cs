/*
 * Keeps the instrument's indicators keyed by ID and sets their default levels, frequency
 * positions, enabled states and alert cues. Two GlobalIndicator objects, one for voice and one for
 * tones, hold the IDs split by IsVoice. They also hold the default level that UpdateDefaultLevels
 * derives from the audiogram average, the pediatric group and the indicators' tapers.
 * InitializeGlobalIndicators must run after Indicators is filled, because the level, frequency and
 * reset methods reach the instrument through GlobalTones and GlobalSpeech. A dependency table lets
 * one indicator push its enable position or availability to others, and a lock-guarded cache holds
 * warble-tone frequencies per indicator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public class IndicatorManager
	{
		/// <summary>
		/// Parent indicator ID, then dependency type, then the indicators that follow the parent;
		/// AddDependency fills it and SyncDependentIndicators reads it; nothing stops the same
		/// dependent being listed twice.
		/// </summary>
		private Dictionary<IndicatorID, Dictionary<IndicatorDependencyType, List<IndicatorID>>> _dependencies =
			new Dictionary<IndicatorID, Dictionary<IndicatorDependencyType, List<IndicatorID>>>();

		/// <summary>
		/// Lazily built cache of warble-tone frequencies per indicator; a request for an ID it
		/// lacks clears it and rebuilds all of it.
		/// </summary>
		private Dictionary<IndicatorID, int[]> m_warbleToneFreqsForIndicator = new Dictionary<IndicatorID, int[]>();
		/// <summary>
		/// Both the read and the load take this lock; C# locks are reentrant, so the load called
		/// from inside GetWarbleFrequenciesForIndicator does not block itself.
		/// </summary>
		private readonly object m_warbleToneLock = new object();

		#region Public Properties

		/// <summary>
		/// Not read inside this class; the notes in DetermineBeepToneEnabledState expect callers to
		/// set it around that call.
		/// </summary>
		public bool SuppressPositionChangeEvents { get; set; }

		/// <summary>
		/// To suppress Indicator Changes like alert selections,
		/// enable selections, vol levels and controls
		/// </summary>
		public bool SuppressIndicatorChanges { get; set; }

		/// <summary>
		/// Replacing this dictionary leaves the global voice and tone lists holding the old IDs
		/// until RefreshIndicatorLists or InitializeGlobalIndicators runs.
		/// </summary>
		public Dictionary<IndicatorID, IIndicator> Indicators { get; set; }

		/// <summary>
		/// Stored by InitializeCommonAdjustmentFunctions and not invoked anywhere in this class.
		/// </summary>
		public Action<IAudiologyInstrument, List<String>, bool> CommonIndicatorUpdateFunction;

		/// <summary>
		/// Get memory indicators.
		/// </summary>
		public IEnumerable<IndicatorID> MemoryIndicators
		{
			// The filter runs on each enumeration, so the result follows the current contents of
			// Indicators.
			get { return (Indicators.Keys.Where(indicator => indicator.IsMemoryIndicator())); }
		}

		/// <summary>
		/// Get tinnitus indicators.
		/// </summary>
		public IEnumerable<IndicatorID> TinnitusIndicators
		{
			get { return (Indicators.Keys.Where(indicator => indicator.IsTinnitusIndicator())); }
		}

		/// <summary>
		/// Get balance indicators.
		/// </summary>
		public IEnumerable<IndicatorID> BalanceIndicators
		{
			get { return (Indicators.Keys.Where(indicator => indicator.IsBalanceIndicator())); }
		}

		/// <summary>
		/// Cap for both tone and speech default levels outside the adult group; it is first snapped
		/// to the nearest position on the indicator's taper.
		/// </summary>
		protected const int PEDIATRIC_TONE_VALUE = 60;
		/// <summary>
		/// Fixed starting speech level whenever the instrument supports VoiceLevelRepresentation,
		/// in place of the audiogram average.
		/// </summary>
		public const double INPUT_REFERRED_DEFAULT_SPEECH_LEVEL = 70;
		public const double OUTPUT_REFERRED_DEFAULT_SPEECH_LEVEL = 75;
		public IAdjustment IndicatorLevelDependency { get; set; }
		/// <summary>
		/// Voice-side global; its DefaultLevel is written only by UpdateDefaultLevels.
		/// </summary>
		public GlobalIndicator GlobalSpeech { get; private set; }
		public GlobalIndicator GlobalTones { get; private set; }

		/// <summary>
		/// Returns LowBattery unless LowBattery is present and has no speech, in which case
		/// MemChange; if LowBattery is absent it is still returned.
		/// </summary>
		public IndicatorID GlobalSpeechIndicatorToPlay
		{
			get
			{
				var defaultIndicatorId = IndicatorID.LowBattery;
				if (Indicators.ContainsKey(IndicatorID.LowBattery))
				{
					if (!Indicators[IndicatorID.LowBattery].IsSpeechAvailable)
					{
						defaultIndicatorId = IndicatorID.MemChange;
					}
				}

				return defaultIndicatorId;
			}
		}

		/// <summary>
		/// Called first for each indicator in SetDefaultFrequencyForSingleIndicator; returning true
		/// skips the built-in frequency rules for that indicator, and a null value would throw when
		/// called.
		/// </summary>
		public Func<IIndicator, bool> HandleSpecialCasesForDetermineBeepToneFrequency { get; set;}
		#endregion

		#region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public IndicatorManager()
        {
			// Set here so SetDefaultFrequencyForSingleIndicator can call the hook without a null
			// check.
			HandleSpecialCasesForDetermineBeepToneFrequency = DefaultHandleSpecialCasesForDetermineBeepToneFrequency;
			Indicators = new Dictionary<IndicatorID, IIndicator>();
            // Both globals get a back-reference to this manager but have no instrument until
            // InitializeGlobalIndicators.
            GlobalSpeech = new GlobalIndicator(this, IndicatorPresentationType.Voice);
            GlobalTones = new GlobalIndicator(this, IndicatorPresentationType.PureTone);
            SuppressIndicatorChanges = false;
        }

		/// <summary>
		/// Overwrites any earlier callback.
		/// </summary>
		public void InitializeCommonAdjustmentFunctions(Action<IAudiologyInstrument, List<String>, bool> commonIndicatorUpdateFunction)
		{
			CommonIndicatorUpdateFunction = commonIndicatorUpdateFunction;
		}

	    /// <summary>
	    /// Appends to the global lists without clearing them and subscribes the vent handler on
	    /// each call, so a second call adds the IDs and the subscription again;
	    /// RefreshIndicatorLists rebuilds the lists from empty.
	    /// </summary>
	    public void InitializeGlobalIndicators(IAudiologyInstrument ai)
        {
            GlobalSpeech.AudiologyInstrument = ai;
            GlobalTones.AudiologyInstrument = ai;
	        // The fitting data must be an IFittingMdaV1 or the cast throws; the group read here is
	        // used only for the reminder.
	        var pedGrp = ((IFittingMdaV1)ai.FittingMDA).PediatricGroup;

            foreach (var i in Indicators.Values)
            {
                if (i.IsVoice)
                    GlobalSpeech.IndicatorList.Add(i.ID);
                else
                    GlobalTones.IndicatorList.Add(i.ID);

                // Each indicator gets the instrument it belongs to, which the level and state
                // methods later need.
                i.AudiologyInstrument = ai;
            }

			// The reminder ID isn't visible to the user; it is only accessed via the remote control. 
			// But we need it to be initialized with access to the pediatric group for certain instruments
			// We initialize it here.
			if (ai.IndicatorMgr.Indicators.ContainsKey(IndicatorID.Reminder))
			{
				((IndicatorBase)ai.IndicatorMgr.Indicators[IndicatorID.Reminder]).CalculateAvailableState(pedGrp);
			}

	        // Any change to the acoustic option with vent recomputes the tone levels of every
	        // indicator.
	        ai.Model.AcousticOptionWithVentItemChanged += Model_AcousticOptionWithVentItemChanged;
        }

        private void Model_AcousticOptionWithVentItemChanged(object o, EventArgs e)
        {
            ResetToneTaperEnabledState();
        }

	    /// <summary>
	    /// Clears both lists first, so unlike InitializeGlobalIndicators it can run repeatedly
	    /// without duplicating IDs.
	    /// </summary>
	    public void RefreshIndicatorLists()
        {
            GlobalTones.IndicatorList.Clear();
            GlobalSpeech.IndicatorList.Clear();
            foreach (var i in Indicators.Values)
            {
                if (i.IsVoice)
                    GlobalSpeech.IndicatorList.Add(i.ID);
                else
                    GlobalTones.IndicatorList.Add(i.ID);
            }
        }

        /// <summary>
        /// Finds the indicator whose level adjustment has the given name and sets its level to the
        /// mean of matching peers, falling back to the global default level; an unknown name
        /// returns without change.
        /// </summary>
        public virtual void SetNewlyEnabledIndicatorToAverageLevel(string beepToneLevelAdjName)
        {
            // First match in dictionary order; every indicator visited must have a non-null Level.
            var currAdj = Indicators.Values.FirstOrDefault(a => a.Level.Name == beepToneLevelAdjName);
            if (currAdj == null)
                return;

            IList<IIndicator> checkedIndicators = new List<IIndicator>();

            // Peers must share the group, be available and visible, have a different level name,
            // the same enable position and the same voice or tone kind.
            if (currAdj.Group.IsUngrouped() == false)
            {
                checkedIndicators =
                (from i in Indicators.Values
                 where (i.Group == currAdj.Group &&
                   i.IsIndicatorAvailable &&
                   i.IsVisible &&
                   i.Level.Name != currAdj.Level.Name &&
                   i.Enable.Position == currAdj.Enable.Position &&
                   i.IsVoice == currAdj.IsVoice)
                 select i).ToList();

                // For a memory indicator, peers are narrowed to the same memory indicator type;
                // the cast assumes every same-group peer implements IMemoryIndicator.
                var memoryIndicator = currAdj as IMemoryIndicator;

                if (memoryIndicator != null)
                {
                    checkedIndicators =
                    checkedIndicators.Where(i => ((IMemoryIndicator)i).MemoryIndicatorType ==
                      memoryIndicator.MemoryIndicatorType).ToList();
                }
            }

	        // Fallback across all groups keeps the first indicator of each group plus every
	        // ungrouped one; for A and B in group G1, C in G2 and ungrouped D, the peers are A, C
	        // and D.
	        if (checkedIndicators.Any() == false)
            {
                // if we don't have a matching group, try to average using other ungrouped indicators
                var ungrouped = (from i in Indicators.Values
                                 where (i.IsVoice == currAdj.IsVoice &&
                                   i.IsIndicatorAvailable &&
                                   i.IsVisible &&
                                   i.Level.Name != currAdj.Level.Name &&
                                   i.Enable.Position == currAdj.Enable.Position)
                                 select i).ToList();

                // no combining towne chimes with alert cues
                checkedIndicators =
                ungrouped.Where(i => !i.Group.IsUngrouped()).GroupBy(i => i.Group).Select(g => g.First()).Union(ungrouped.Where(i => i.Group.IsUngrouped()))
                    .ToList();
            }

            double averageLevel;
            // Example: peer levels 60, 70 and 80 average to 70, and the nearest taper position to
            // 70 becomes the new position.
            if (checkedIndicators.Any())
            {
                averageLevel = checkedIndicators.Average(i => Indicators[i.ID].Level.Value);
                currAdj.Level.Position = currAdj.Level.Taper.FindNearestPositionForValue(averageLevel);
            }
            else
            {
				// No peers at all, so the global default for the indicator's kind is used, as last
				// computed by UpdateDefaultLevels.
				var defaultLevel = currAdj.IsVoice ? GlobalSpeech.DefaultLevel : GlobalTones.DefaultLevel;
				currAdj.Level.Position = currAdj.Level.Taper.FindNearestPositionForValue(defaultLevel); 
			}
		}

		/// <summary>
		/// This method can reset the DefaultLevel for both speech and tones.
		/// </summary>
		public void ResetGlobalDefaultLevels()
		{
			// Needs the instrument set on GlobalTones; recomputes both defaults using the fitting
			// data's own pediatric group, then resets both globals' performance strings.
			var mda = (IFittingMdaV1)GlobalTones.AudiologyInstrument.FittingMDA;
			UpdateDefaultLevels(mda.PediatricGroup, mda);
			GlobalTones.ResetPerformanceString();
			GlobalSpeech.ResetPerformanceString();
		}

        /// <summary>
        /// Every indicator is cast to IndicatorBase by the foreach; only levels that implement
        /// IIndicatorLevel recompute their tone levels.
        /// </summary>
        public void ResetToneTaperEnabledState()
        {
            foreach (IndicatorBase ib in Indicators.Values)
            {
                var silvl = ib.Level as IIndicatorLevel;
                if (silvl != null)
                    silvl.CalculateToneLevels(ib.ID);
            }
        }

        /// <summary>
        /// Stops at the first indicator whose Frequency is the same adjustment reference; that
        /// indicator's level must implement IIndicatorLevel or the cast throws.
        /// </summary>
        public void ResetIndividualToneTaperEnabledState(IAdjustment adjFreq)
        {
            foreach (IndicatorBase ib in Indicators.Values)
            {
                if (ib.Frequency == adjFreq)
                {
                    ((IIndicatorLevel)ib.Level).CalculateToneLevels(ib.ID);
                    return;
                }
            }
        }

		/// <summary>
		/// A null or empty name, or one that matches no indicator's level, leaves AllIndicators
		/// selected, so every indicator is updated.
		/// </summary>
		public void DetermineBeepToneLevels(string adjustmentName, PediatricGroup pediatricGroup)
        {
            IndicatorID indicator = IndicatorID.AllIndicators;

	        if (String.IsNullOrEmpty(adjustmentName) == false)
            {
                foreach (IndicatorID i in Indicators.Keys)
                {
                    if (Indicators[i].Level.Name == adjustmentName)
                    {
                        indicator = i;
                        break;
                    }
                }
            }
			
	        DetermineBeepToneLevels(indicator, pediatricGroup);

		}

		/// <summary>
		/// IDs missing from Indicators are skipped; the default levels are recomputed once for each
		/// ID processed.
		/// </summary>
		public void DetermineBeepToneLevelsForSpecifiedIndicatorIDs(IEnumerable<IndicatorID> indicators, PediatricGroup pediatricGroup)
		{
			foreach (var indicator in indicators)
			{
				if (Indicators.ContainsKey(indicator))
				{
					DetermineBeepToneLevels(indicator, pediatricGroup);
				}
			}
		}

        /// <summary>
        /// Sets the indicator's defaultLevel, prioritizing the Pediatric Warning volumes.
        /// </summary>
        /// <param name="currentIndicator"></param>
        /// <param name="pediatricGroup"></param>
        public void DetermineBeepToneLevels(IndicatorID currentIndicator, PediatricGroup pediatricGroup)
        {
            var mda = (IFittingMdaV1)GlobalTones.AudiologyInstrument.FittingMDA;

            // Defaults are recomputed on every call before any position is set, so positions
            // follow the current audiogram and pediatric group.
            UpdateDefaultLevels(pediatricGroup, mda);

	        var toneDefaultLevel = GlobalTones.DefaultLevel;
	        var voiceDefaultLevel = GlobalSpeech.DefaultLevel;

            // Voice indicators snap to the speech default and tone indicators to the tone default;
            // a single ID absent from Indicators throws KeyNotFoundException in the else branch.
            if (currentIndicator == IndicatorID.AllIndicators)
            {
                // Update all the indicators at once.
                foreach (IIndicator indicator in Indicators.Values)
                {
                    if (indicator.IsVoice)
                    {
                        indicator.Level.Position = indicator.Level.Taper.FindNearestPositionForValue(voiceDefaultLevel);
                    }
                    else
                    {
                        var silvl = indicator.Level as IIndicatorLevel;
                        if (silvl != null)
                        {
                            // Tone levels are recomputed before the snap here; the
                            // single-indicator branch below does not recompute them.
                            silvl.CalculateToneLevels(indicator.ID);
                        }
                    	indicator.Level.Position = indicator.Level.Taper.FindNearestPositionForValue(toneDefaultLevel);
                    }
                }
            }
            else
            {
                // Just recalculate the indicator specified.
                if (Indicators[currentIndicator].IsVoice)
                {
                    Indicators[currentIndicator].Level.Position = Indicators[currentIndicator].Level.Taper.FindNearestPositionForValue(voiceDefaultLevel);                    
                }
                else
                {
					Indicators[currentIndicator].Level.Position = Indicators[currentIndicator].Level.Taper.FindNearestPositionForValue(toneDefaultLevel);
                }
            }

        }

        /// <summary>
        /// Takes the current fitting response, any special modes that affect indicator tone levels, and the pediatric group, and
	    /// determines the default levels for tones and voice based on those aspects.
        /// </summary>
	    /// <param name="pediatricGroup">The current pediatric group.</param>
	    /// <param name="mda">The current fitting data.</param>
	    protected virtual void UpdateDefaultLevels(PediatricGroup pediatricGroup, IFittingMdaV1 mda)
        {
            // Input-referred instruments start speech at the fixed 70 rather than the
            // audiogram-based average.
            bool isInputReferred = GlobalSpeech.AudiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.VoiceLevelRepresentation);
            double toneLevel = GlobalTones.CurrentAverageLevelUsingAudiogram(mda);
            double speechLevel = (isInputReferred) ? INPUT_REFERRED_DEFAULT_SPEECH_LEVEL : GlobalSpeech.CurrentAverageLevelUsingAudiogram(mda);
            IAdjustment voiceAdj = null;
	        IAdjustment toneAdj = null;
	        // Highest MaxEnabledPosition over all tone-presented indicators; Int32.MinValue is
	        // left when none is found.
	        int maxPosition = Int32.MinValue;
            // Only indicators whose Frequency implements IPresentationAdjustment count; toneAdj
            // and voiceAdj end as the last matching Level in dictionary order.
            foreach (var keyValuePair in Indicators)
            {
                IIndicator indicator = keyValuePair.Value;
                IPresentationAdjustment presentationAdj = indicator.Frequency as IPresentationAdjustment;
                if (presentationAdj != null)
                {
                    IndicatorPresentationType parentPresentationtype = presentationAdj.CurrentPresentationType;
                    switch (parentPresentationtype)
                    {
                        case IndicatorPresentationType.PureTone:
                        case IndicatorPresentationType.WarbleTone:
                            toneAdj = indicator.Level;
                            // maxPosition is the largest over all tone indicators, but it is later
                            // looked up in the taper of the last one found.
                            maxPosition = Math.Max(maxPosition, toneAdj.MaxEnabledPosition);
                            break;
                        case IndicatorPresentationType.Voice:
                            voiceAdj = indicator.Level;
                            break;
                    }
                }

            }

            // Adults: the tone level is capped by the taper value at maxPosition, for example an
            // average of 85 with a taper value of 80 gives 80; with no tone indicator the cap is
            // TONE_DEFAULT_LEVEL.
            if (pediatricGroup == PediatricGroup.Adults)
            {
	            if (maxPosition != Int32.MinValue && toneAdj != null)
	            {
					toneLevel = Math.Min(toneAdj.Taper[maxPosition], toneLevel);
	            }
	            else
	            {
		            toneLevel = Math.Min(GlobalIndicator.TONE_DEFAULT_LEVEL, toneLevel);
	            }

	            // Speech is capped by the voice taper's value at its own highest enabled position;
	            // with no voice indicator, input-referred speech stays 70 and otherwise is capped
	            // by VOICE_DEFAULT_LEVEL.
	            if (voiceAdj != null)
                {
                    speechLevel = Math.Min(voiceAdj.Taper[voiceAdj.MaxEnabledPosition], speechLevel);
                }
                else
                {
                    speechLevel = (isInputReferred) ? INPUT_REFERRED_DEFAULT_SPEECH_LEVEL : Math.Min(GlobalIndicator.VOICE_DEFAULT_LEVEL, speechLevel);
                }
            }
            else
            {
                // Children
                if (toneAdj != null)
                {
                    // Children: the cap is the taper value nearest 60; if that value is 62, an
                    // average of 70 becomes 62 and an average of 55 stays 55.
                    toneLevel = Math.Min(toneAdj.Taper[toneAdj.Taper.FindNearestPositionForValue(PEDIATRIC_TONE_VALUE)], toneLevel);
                }
                else
                {
                    toneLevel = Math.Min(PEDIATRIC_TONE_VALUE, toneLevel);
                }
                
                //Bypassing Pediatric Speech level rule For Input Referred Speech Level as of now
                if (isInputReferred == false)
                {
                    if (voiceAdj != null)
                    {
                        speechLevel = Math.Min(voiceAdj.Taper[voiceAdj.Taper.FindNearestPositionForValue(PEDIATRIC_TONE_VALUE)], speechLevel);
                    }
                    else
                    {
                        speechLevel = Math.Min(PEDIATRIC_TONE_VALUE, speechLevel);
                    }
                } 
            }

            // Both results become the defaults that DetermineBeepToneLevels and
            // SetNewlyEnabledIndicatorToAverageLevel read.
            GlobalTones.DefaultLevel = toneLevel;
            GlobalSpeech.DefaultLevel = speechLevel;
        }

        public void DetermineBeepToneFrequencies()
        {
            foreach (IIndicator i in Indicators.Values)
            {
                SetDefaultFrequencyForSingleIndicator(i);
            }
        }

		/// <summary>
		/// IDs missing from Indicators are skipped.
		/// </summary>
		public void DetermineBeepToneFrequenciesForSpecifiedIndicatorIDs(IEnumerable<IndicatorID> indicators)
		{
			foreach (var indicator in indicators)
			{
				if (Indicators.ContainsKey(indicator))
				{
					SetDefaultFrequencyForSingleIndicator(Indicators[indicator]);
				}
			}
		}

		/// <summary>
		/// Sets an indicator's default frequency position: after the hook, the last taper position
		/// (speech) or a fixed tone position is chosen by indicator ID and the instrument's voice
		/// language; the instrument must be an AudiologyInstrumentBase.
		/// </summary>
		private void SetDefaultFrequencyForSingleIndicator(IIndicator indicator)
	    {
		    if (HandleSpecialCasesForDetermineBeepToneFrequency(indicator)) { return;}
		    // PowerOn also takes the speech position on instruments with VoiceLevelRepresentation
		    // even when no voice language is selected; MemChange needs the voice language.
		    if (indicator.ID == IndicatorID.MemChange || indicator.ID == IndicatorID.PowerOn)
		    {
			    //SE21A-62 - In case of Speech Power on and Memory change tones, if language selected is Voice then default selected should be Voice option
			    if (((AudiologyInstrumentBase)GlobalTones.AudiologyInstrument).IsVoiceLanguageSelected ||(((AudiologyInstrumentBase)GlobalTones.AudiologyInstrument).Definition.SupportsAudiologyFeature(AudiologyFeature.VoiceLevelRepresentation) && indicator.ID == IndicatorID.PowerOn))
				    indicator.Frequency.Position = indicator.Frequency.Taper.Count - 1;//Speech frequency
			    else
				    indicator.Frequency.Position = 3;// Watch beep
		    }
		    else
		    {
			    // These IDs take the speech position only when a voice language is selected; every
			    // other ID always gets position 0.
			    if (indicator.ID == IndicatorID.Reminder || indicator.ID == IndicatorID.SelfCheckFail || indicator.ID == IndicatorID.SelfCheckPass || indicator.ID == IndicatorID.GenericFail || indicator.ID == IndicatorID.LowBattery)
			    {
				    //SE21A-62.... same as above
				    if (((AudiologyInstrumentBase)GlobalTones.AudiologyInstrument).IsVoiceLanguageSelected)
					    indicator.Frequency.Position = indicator.Frequency.Taper.Count - 1;//Speech frequency
				    else
					    indicator.Frequency.Position = 0;//warble tone
			    }
			    else
			    {
				    indicator.Frequency.Position = 0;
			    }
		    }
	    }

		/// <summary>
		/// Always false, so by default every indicator follows the built-in rules.
		/// </summary>
		private bool DefaultHandleSpecialCasesForDetermineBeepToneFrequency(IIndicator indicator)
		{
			return false;
		}

        /// <summary>
        /// Recomputes availability and enabled position for every indicator; each must be an
        /// IndicatorBase.
        /// </summary>
        public void DetermineBeepToneEnabledState(PediatricGroup pediatricGroup)
        {
			// SomeIndicators are allowed to enable a feature on the instrument when they are enabled.
			// So we only want to trigger these operations when there is actual user intent to enable them.
			// Therefore, SuppressPositionChangeEvents should be used in conjunction with this.

            foreach (var indicator in Indicators.Values) //only indicators
            {
				((IndicatorBase)indicator).CalculateAvailableStateAndEnabledPosition(true, pediatricGroup);
            }
        }

		/// <summary> Added for MSP-42 - telephone indicator not available in cancel mode programming
		/// 
		/// </summary>
		/// <param name="memory">The current memory.</param>
		/// <param name="pediatricGroup">The pediatric group.</param>
		public void DetermineBeepToneEnabledStateForMemory(IMemory memory, PediatricGroup pediatricGroup)
		{
			var supportMemoryIndicator = memory.ParentInstrument.Has(AudiologyFeature.VoiceLevelRepresentation);

			foreach (var indicator in Indicators.Values) //only indicators
			{
				bool isTelephoneIndicator;
				// With the VoiceLevelRepresentation feature, a memory indicator counts as
				// telephone by its memory indicator type, and one that is not an IMemoryIndicator
				// counts as not telephone; otherwise only the Telephone ID counts.
				if (supportMemoryIndicator && indicator.ID.IsMemoryIndicator())
				{
					var memoryIndicator = indicator as IMemoryIndicator;

					isTelephoneIndicator = memoryIndicator?.MemoryIndicatorType == MemoryIndicatorType.Telephone;
				}
				else
				{
					isTelephoneIndicator = (indicator.ID == IndicatorID.Telephone);
				}

				//Hide Telephone indicator for Standard Hearing, Hearing Assistance, All Directional and Omni Directional.
				//Check with Telephone if programmingmode is Cancel.
				if (isTelephoneIndicator)
				{
					// In an incompatible environment the telephone indicator's state is not
					// recomputed and keeps its previous values.
					if (memory.MemoryEnvironment.IsTelephoneIndicatorCompatibleEnvironment())
					{
						((IndicatorBase)indicator).CalculateAvailableStateAndEnabledPosition(true, pediatricGroup);
					}
				}
				else
				{
					((IndicatorBase)indicator).CalculateAvailableStateAndEnabledPosition(true, pediatricGroup);
				}
			}
		}

        /// <summary>
        /// Only voice indicators with an Alert are touched: LowBattery and Reminder get position 1,
        /// the rest 0; tone indicators keep their alert position.
        /// </summary>
        public void DetermineBeepToneAlertCue ()
        {
            foreach (var indicator in Indicators.Values)
            {
                if (indicator.Alert != null)
                {
                    if (indicator.IsVoice)
                    {
                        if (indicator.ID == IndicatorID.LowBattery || indicator.ID == IndicatorID.Reminder)
                            indicator.Alert.Position = 1;
                        else
                            indicator.Alert.Position = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the speech list if it holds the ID, otherwise the tone list, even for an ID in
        /// neither; true only when exactly one indicator in that list is enabled at position 1,
        /// GenericFail not counted, and that one need not be the given ID.
        /// </summary>
        public bool IsOnlyOneIndicatorOfTypeTurnedOn(IndicatorID id)
        {
            var global = GlobalTones;
            if (GlobalSpeech.IndicatorList.Contains(id))
            {
                global = GlobalSpeech;
            }
			int n = 0;
			// Iterates a copy of the list; each listed ID must still be in Indicators or the
			// lookup throws.
			foreach (IndicatorID key in global.IndicatorList.ToArray())
			{
				if (Indicators[key].Enable.Enabled)
				{
					if (Indicators[key].Enable.Position == 1 && Indicators[key].ID != IndicatorID.GenericFail)
					{
						n++;
					}
				}
			}
			if (n == 1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Copies the parent's enable position or availability to each registered dependent; with
		/// nothing registered it does nothing, and parent and dependent IDs must be in Indicators.
		/// </summary>
		public void SyncDependentIndicators(IndicatorID parentIndicatorID, IndicatorDependencyType dependencyType)
		{
			if (_dependencies.ContainsKey(parentIndicatorID) && _dependencies[parentIndicatorID].ContainsKey(dependencyType))
			{
				var parentIndicator = Indicators[parentIndicatorID];
				var dependentIndicators = _dependencies[parentIndicatorID][dependencyType].Select(d => Indicators[d]);

				foreach (var dependentIndicator in dependentIndicators)
				{
					switch (dependencyType)
					{
						case IndicatorDependencyType.EnablePosition:
							dependentIndicator.Enable.Position = parentIndicator.Enable.Position;
							break;
						case IndicatorDependencyType.AvailableState:
							((IndicatorBase)dependentIndicator).SetIndicatorAvailable(parentIndicator.IsIndicatorAvailable);
							break;
						default:
							// Reached only when dependents were registered under a type this
							// switch does not handle.
							throw new AudiologyException(string.Format(CultureInfo.InvariantCulture,
								"Unsupported dependency type '{0}' passed to SyncDependentIndicators", dependencyType));
					}
				}
			}
		}

		/// <summary>
		/// Creates the nested entries on first use; the dependent is appended without a duplicate
		/// check.
		/// </summary>
		public void AddDependency(IndicatorID parentIndicatorID, IndicatorID dependentIndicatorID, IndicatorDependencyType dependencyType)
		{
			if (!_dependencies.ContainsKey(parentIndicatorID))
			{
				_dependencies.Add(parentIndicatorID, new Dictionary<IndicatorDependencyType, List<IndicatorID>>());
			}
			if (!_dependencies[parentIndicatorID].ContainsKey(dependencyType))
			{
				_dependencies[parentIndicatorID].Add(dependencyType, new List<IndicatorID>());
			}
			_dependencies[parentIndicatorID][dependencyType].Add(dependentIndicatorID);
		}

		#region Warble Tone Methods

		/// <summary>
		/// A missing ID triggers a full reload; an ID still absent afterwards throws
		/// KeyNotFoundException and reloads again on each request; callers receive the cached array
		/// itself.
		/// </summary>
		public int[] GetWarbleFrequenciesForIndicator(IndicatorID indicatorID)
		{
			lock (m_warbleToneLock)
			{
				if ((m_warbleToneFreqsForIndicator.Count == 0) ||
					(!m_warbleToneFreqsForIndicator.ContainsKey(indicatorID)))
				{
					// Clearing first is required because the reload uses Dictionary.Add, which
					// throws on a key already present.
					m_warbleToneFreqsForIndicator.Clear();
					LoadWarbleToneFreqsForIndicator();
				}
				return m_warbleToneFreqsForIndicator[indicatorID];
			}
		}

		/// <summary>
		/// Fills the cache for a fixed list of IDs; IDs not in Indicators, or whose Frequency is
		/// not an IIndicatorFrequency, get no entry.
		/// </summary>
		private void LoadWarbleToneFreqsForIndicator()
		{
			lock (m_warbleToneLock)
			{
				AddWarbleToneFrequency(IndicatorID.LowBattery);
				AddWarbleToneFrequency(IndicatorID.Telephone);
				AddWarbleToneFrequency(IndicatorID.VCMax);
				AddWarbleToneFrequency(IndicatorID.VCMin);
				AddWarbleToneFrequency(IndicatorID.TinnitusMax);
				AddWarbleToneFrequency(IndicatorID.TinnitusMin);
				AddWarbleToneFrequency(IndicatorID.BalanceMax);
				AddWarbleToneFrequency(IndicatorID.BalanceMin);
				AddWarbleToneFrequency(IndicatorID.VCIncrease);
				AddWarbleToneFrequency(IndicatorID.VCProgrammed);
				AddWarbleToneFrequency(IndicatorID.VCDecrease);
				AddWarbleToneFrequency(IndicatorID.VCIntermediate);
				AddWarbleToneFrequency(IndicatorID.TinnitusHome);
				AddWarbleToneFrequency(IndicatorID.TinnitusStep);
				AddWarbleToneFrequency(IndicatorID.BalanceHome);
				AddWarbleToneFrequency(IndicatorID.BalanceStep);
				AddWarbleToneFrequency(IndicatorID.Standby);
				AddWarbleToneFrequency(IndicatorID.SelfCheckPass);
				AddWarbleToneFrequency(IndicatorID.CrosStreamStart);
				AddWarbleToneFrequency(IndicatorID.SelfCheckFail);
				AddWarbleToneFrequency(IndicatorID.CrosStreamStop);
				AddWarbleToneFrequency(IndicatorID.T2Wake);
				AddWarbleToneFrequency(IndicatorID.SpecialFeature);
				AddWarbleToneFrequency(IndicatorID.PhoneAlertIndicator);
				AddWarbleToneFrequency(IndicatorID.ANCSAlert);
				AddWarbleToneFrequency(IndicatorID.TruLinkStreamBoostMemoryChange);
				AddWarbleToneFrequency(IndicatorID.NoiseControl);
				AddWarbleToneFrequency(IndicatorID.Reminder);
				AddWarbleToneFrequency(IndicatorID.GenericFail);
				AddWarbleToneFrequency(IndicatorID.PowerOn);
				AddWarbleToneFrequency(IndicatorID.Memory1);
				AddWarbleToneFrequency(IndicatorID.Memory2);
				AddWarbleToneFrequency(IndicatorID.Memory3);
				AddWarbleToneFrequency(IndicatorID.Memory4);
				AddWarbleToneFrequency(IndicatorID.Memory5);
				AddWarbleToneFrequency(IndicatorID.Memory6);
				AddWarbleToneFrequency(IndicatorID.PowerOff);
			}
		}

		private void AddWarbleToneFrequency(IndicatorID indicatorId)
		{
			if (Indicators.ContainsKey(indicatorId))
			{
				var indicatorFrequency = Indicators[indicatorId].Frequency as IIndicatorFrequency;
				if (indicatorFrequency != null)
				{
					m_warbleToneFreqsForIndicator.Add(indicatorId, indicatorFrequency.GetWarbleToneFrequencies());
				}
			}
		}

		#endregion

		/// <summary>
		/// SE21A-262: Recalc GlobalSpeech and GlobalTones on volume control memory change for T2
		/// </summary>
		public void RecalcGlobal()
		{
			// Both lists are repopulated before either max/min recalculation, so the flags are
			// computed over the current lists.
			GlobalSpeech.RepopulateIndicatorList();
			GlobalTones.RepopulateIndicatorList();
			GlobalSpeech.RecalculateAndSetIsMaxAndIsMin();
			GlobalTones.RecalculateAndSetIsMaxAndIsMin();
		}
		#endregion
	}
}

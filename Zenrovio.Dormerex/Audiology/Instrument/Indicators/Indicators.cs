using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
 
namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
	/// <summary>
	/// Whenever sounds are enabled/disabled (due to a change in storage capacity, for example),
	/// the enabled flag of all sounds in every indicator is updated in bulk and one <see cref="Sound"/>.EnabledChanged event would be raised.
	/// Also, <see cref="PercentOccupied"/> would change.
	/// Subscribers of this class's <see cref="SelectionChanged"/> event should not rely solely on the EventArgs but
	/// should refresh the entire GUI when the event fires. This is because in these situations multiple indicator/sound objects 
	/// would potentially change but the event only received one event at a time.
	/// </summary>
	public class Indicators : Dictionary<VoiceIndicator, Indicator>
	{
        
        #region Events

        /// <summary>
        /// PercentOccupied event raised.
        /// </summary>
        public event EventHandler PercentOccupiedChanged;

        /// <summary>
        /// Language changed event raised.
        /// </summary>
        public event EventHandler LanguageChanged;

        /// <summary>
        /// Throw percent occupied event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPercentOccupiedChanged( EventArgs e )
        {
            if ( PercentOccupiedChanged != null )
            {
                PercentOccupiedChanged( this, e );
            }
        }

        /// <summary>
        /// Refresh sounds to displayed in a language, and throw the language changed event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnLanguageChanged( EventArgs e )
        {
            // Sounds are refreshed before LanguageChanged fires, so subscribers read the new
            // language's sounds. Only dictionary values are refreshed; the cue indicator is not in
            // Values.
            foreach ( Indicator indicator in Values )
            {
                indicator.RefreshSounds( LanguageId );
            }

            if ( LanguageChanged != null )
            {
                LanguageChanged( this, e );
            }
        }

        #endregion Events

        #region Fields
        private IAudiologyInstrument _instrument;
		private Indicator _cueIndicator;
		private int _languageId;
		private int _percentOccupied;
		private int _maximumMemorySize;
        /// <summary>
        /// MaximumMemorySize has a private setter and only the constructors assign it, so every
        /// instance budgets against this value.
        /// </summary>
        private const int DefaultMaxMemorySize = 10000;//This value is the measured storage available for audio files when recording

	    #endregion Fields
        
		#region Constructors

	    /// <summary>
	    /// Indicators constructor.
	    /// </summary>
	    /// <param name="languageId"></param>
	    public Indicators( int languageId )
		{
			_languageId = languageId;
            // Set before the indicators are built, because their SelectedSoundChanged handler
            // measures against it.
            MaximumMemorySize = DefaultMaxMemorySize;
            GetIndicators();
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="languageId"></param>
        /// <param name="instrument"></param>
        public Indicators( int languageId, IAudiologyInstrument instrument)
        {
            _languageId = languageId;
            MaximumMemorySize = DefaultMaxMemorySize;
            // Instrument must be assigned first, since GetInstrumentIndictors reads its
            // adjustments.
            Instrument = instrument;
            GetInstrumentIndictors();
        }

		#endregion Constructors

        #region Properties

        /// <summary>
        /// Get/set the instrument instance.
        /// </summary>
        public IAudiologyInstrument Instrument
        {
            get { return _instrument; }
            private set { _instrument = value; }
        }

        /// <summary>
        /// Get/set device maximum memory size.
        /// </summary>
        public int MaximumMemorySize
        {
            get { return _maximumMemorySize; }
            private set { _maximumMemorySize = value; }
        }

	    /// <summary>
        /// Get/set the percent occupied by voice indicators.
	    /// </summary>
        public int PercentOccupied
        {
            get { return _percentOccupied; }
            private set
            {
                // The event fires only on an actual change, so a recalculation that lands on the
                // same percentage raises nothing.
                if ( _percentOccupied != value )
                {
                    _percentOccupied = value;
                    OnPercentOccupiedChanged( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Get/set the display language for the indicator sounds.
        /// </summary>
        public int LanguageId
        {
            get { return _languageId; }
            internal set
            {
                // Setting the same id neither refreshes sounds nor raises LanguageChanged.
                if ( _languageId != value )
                {
                    _languageId = value;
                    OnLanguageChanged( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Get/set the cue indicator.
        /// </summary>
        public Indicator CueIndicator
        {
            get { return _cueIndicator; }
            private set { _cueIndicator = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Create the indicators and load with all sounds.
        /// </summary>
        private void GetIndicators()
        {
            foreach ( VoiceIndicator indicatorENUM in Enum.GetValues(typeof(VoiceIndicator)) )
            {
                Indicator indicator = new Indicator( indicatorENUM, LanguageId );
                indicator.SelectedSoundChanged += indicator_SelectedSoundChanged;
                // The cue indicator is kept outside the dictionary, so loops over Values skip it
                // and the memory calculation adds it separately.
                if ( indicatorENUM == VoiceIndicator.Cue )
                {
                    CueIndicator = indicator;
                }
                else
                {
                    Add( indicatorENUM, indicator );
                }
            }
        }

        /// <summary>
        /// Create the indicators and load with instrument valid sounds.
        /// </summary>
        private void GetInstrumentIndictors()
        {
            IndicatorAdjustments indicatorAdjustments = new IndicatorAdjustments();
            foreach ( VoiceIndicator indicatorENUM in Enum.GetValues( typeof( VoiceIndicator ) ) )
            {
                if ( indicatorENUM == VoiceIndicator.Cue )
                {
                    // The cue indicator is subscribed too, so changing its sound recalculates memory.
                    CueIndicator = new Indicator( indicatorENUM, LanguageId );
                    CueIndicator.SelectedSoundChanged += indicator_SelectedSoundChanged;
                }
                else
                {
                    IndicatorAdjustment indicatorAdjustment = indicatorAdjustments[indicatorENUM];
                    // Indicators whose enabled adjustment the instrument lacks are left out, so
                    // the dictionary may hold fewer keys than VoiceIndicator has; check
                    // ContainsKey before indexing.
                    if ( Instrument.Adjustments[indicatorAdjustment.EnabledAdjustment] != null )
                    {
                        InstrumentIndicator indicator = new InstrumentIndicator( Instrument, indicatorENUM, LanguageId, indicatorAdjustment.EnabledAdjustment, indicatorAdjustment.FrequencyAdjustment );
                        indicator.SelectedSoundChanged += indicator_SelectedSoundChanged;
                        Add( indicatorENUM, indicator );
                    }
                }
            }
        }

        /// <summary>
        /// Get all indicators that are selected.
        /// </summary>
        public IndicatorSelections GetSelectedIndicators()
        {
			IndicatorSelections indicatorSelections = new IndicatorSelections(LanguageId);
            foreach ( Indicator indicator in Values )
            {
                if ( indicator.SelectedSound != null )
                {
                    indicatorSelections.Selections.Add( indicator.VoiceIndicator, new SoundKey( indicator.SelectedSound.SoundType, indicator.SelectedSound.Id ) );
                }
            }
			return indicatorSelections;
		}

		/// <summary>
		/// Set status of indicator sounds based on an auxiliary IndicatorSelections object.
		/// </summary>
		/// <param name="selections"></param>
		public void SetSelectedIndicators(IndicatorSelections selections)
		{
			foreach( Indicator indicator in Values )
			{
				// This replaces the whole selection: any indicator missing from selections ends
				// with no sound selected.
				if(selections.Selections.ContainsKey(indicator.VoiceIndicator))
				{
					indicator.SelectSound(selections.Selections[indicator.VoiceIndicator]);
				}
				else
				{
					indicator.SelectedSound = null;
				}
			}
		}
		
		/// <summary>
		/// Update the remaining Memory and percentage occupied of the instrument memory.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void indicator_SelectedSoundChanged(object sender, EventArgs e)
		{
			// Memory use is recomputed from scratch on every selection change, so the result does
			// not depend on the order of changes.
			int memoryOccupied = 0;
			int remainingMemory = 0;

			// Find out how much memory is being used.
			if( CueIndicator.SelectedSound != null )
			{
				memoryOccupied = CueIndicator.SelectedSound.Size;
			}
			foreach(Indicator indicator in Values)
			{
				if(indicator.SelectedSound != null)
				{
					memoryOccupied += indicator.SelectedSound.Size;
				}
			}
			
			// Work out how much memory is remaining.
			if( MaximumMemorySize > memoryOccupied )
			{
					remainingMemory = MaximumMemorySize - memoryOccupied;
					// Convert.ToInt32 rounds to the nearest integer, with halves going to the even
					// value, rather than truncating.
					PercentOccupied = (Convert.ToInt32((Convert.ToDouble(memoryOccupied) / Convert.ToDouble(MaximumMemorySize)) * 100));
			}
			else
			{
				PercentOccupied = 100;
			}
			
			// Enable / Disable all sound choices based on the remaining memory.
			foreach (Indicator indicator in Values)
			{
				foreach (Sound sound in indicator.Sounds.Values)
				{
					// Each indicator's selected sound keeps its enabled state. Every other sound
					// is enabled only if it fits in the remaining memory, counted with the current
					// selection still in place. Zero-size tones always fit.
					if( indicator.SelectedSound != null )
					{
						if(!indicator.SelectedSound.Equals(sound))
						{
							sound.Enabled = ((sound.Size <= remainingMemory) ? true : false);
						}
					}
					else
					{
						sound.Enabled = ((sound.Size <= remainingMemory) ? true : false);
					}
				}
			}	
		}

        #endregion Methods
    }
}

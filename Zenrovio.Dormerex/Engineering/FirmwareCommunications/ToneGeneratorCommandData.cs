namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{

    /// <summary>
    /// ToneGeneratorCommandData.
    /// </summary>
    public class ToneGeneratorCommandData : IToneGeneratorCommandData
    {
        #region Construction & Destruction

        #region Default constructor.
        /// <summary>
        /// Builds a ToneGeneratorCommandData object.
        /// </summary>
        public ToneGeneratorCommandData()
        {
            m_ToneGeneratorLevelData = new System.Collections.Generic.List<IToneGeneratorFreqLevelData>();
        }
        #endregion Default constructor.

        /// <summary>
        /// Builds a ToneGeneratorCommandData object.
        /// </summary>
        public ToneGeneratorCommandData(double interStimulusInterval, double rampDuration, double toneDuration, int minSequenceCount)
        {
            // The list is created here so a new command starts with an empty tone list rather than
            // null; the setter below can still replace it with null.
            m_ToneGeneratorLevelData = new System.Collections.Generic.List<IToneGeneratorFreqLevelData>();
            m_InterStimulusInterval = interStimulusInterval;
            m_RampDuration = rampDuration;
            m_ToneDuration = toneDuration;
            // Values are stored as given; none of these four settings is range-checked.
            m_MinSequenceCount = minSequenceCount;
        }

        #endregion Construction & Destruction

        #region Public methods


        double m_InterStimulusInterval;
        /// <summary>
        /// Time between tone bursts, in seconds.
        /// </summary>
        public double InterStimulusInterval
        {
            get { return m_InterStimulusInterval; }
            set { m_InterStimulusInterval = value; }
        }


        double m_RampDuration;
        /// <summary>
        /// Apply an on/off ramp on the tone stimulus with the ramp duration in seconds.
        /// </summary>
        public double RampDuration
        {
            get { return m_RampDuration; }
            set { m_RampDuration = value; }
        }


        double m_ToneDuration;
        /// <summary>
        /// Length of time the tone will be presented.
        /// </summary>
        public double ToneDuration
        {
            get { return m_ToneDuration; }
            set { m_ToneDuration = value; }
        }


        int m_MinSequenceCount;
        /// <summary>
        /// The minimum number of sequences through the test array.
        /// </summary>
        public int MinSequenceCount
        {
            get { return m_MinSequenceCount; }
            set { m_MinSequenceCount = value; }
        }


        System.Collections.Generic.List<IToneGeneratorFreqLevelData> m_ToneGeneratorLevelData;
        /// <summary>
        /// Specify the frequencies and levels to play in the test array.
        /// </summary>
        public System.Collections.Generic.List<IToneGeneratorFreqLevelData> ToneGeneratorFreqLevelData
        {
            get { return m_ToneGeneratorLevelData; }
            set { m_ToneGeneratorLevelData = value; }
        }


        /// <summary>
        /// The level stays at its field default of -60 dBFS, with SPL 60 and sensitivity 120.
        /// </summary>
        public virtual IToneGeneratorFreqLevelData ToneFactory(double Frequency, bool rewind)
        {
            return new ToneGeneratorFreqLevelData(Frequency, rewind);
        }

        /// <summary>
        /// The dBFS level is derived as SPL minus sensitivity, so 70 SPL with sensitivity 110 gives
        /// -40 dBFS.
        /// </summary>
        public virtual IToneGeneratorFreqLevelData ToneFactory(double Frequency, double levelInSpl, double acousticSensitivity, bool rewind)
        {
            return new ToneGeneratorFreqLevelData(Frequency, levelInSpl, acousticSensitivity, rewind);
        }

        /// <summary>
        /// The level is taken directly in dBFS, and the SPL and sensitivity fields keep their
        /// defaults.
        /// </summary>
        public virtual IToneGeneratorFreqLevelData ToneFactory(double Frequency, double levelInDBFS, bool rewind)
        {
            return new ToneGeneratorFreqLevelData(Frequency, levelInDBFS, rewind);
        }

        #endregion Public methods

    }
}

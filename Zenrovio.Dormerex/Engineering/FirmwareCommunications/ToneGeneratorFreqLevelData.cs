/*
 * Holds one frequency and level entry for a tone sequence, with the level kept internally in dBFS.
 * The level can be set directly through LevelInDBFS, or derived as SPL level minus acoustic
 * sensitivity, recomputed whenever either of those two values is set. Frequency, level and
 * sensitivity setters check their range and throw ArgumentException when the value falls outside
 * it, leaving the stored value unchanged. The rewind flag is stored as given.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// ToneGeneratorFreqLevelData.
    /// </summary>
    public class ToneGeneratorFreqLevelData : IToneGeneratorFreqLevelData
    {
        #region Construction & Destruction

        #region Default constructor.
        /// <summary>
        /// Builds a ToneGeneratorFreqLevelData object.
        /// </summary>
        public ToneGeneratorFreqLevelData()
        {
        }
        #endregion Default constructor.

        /// <summary>
        /// Builds a ToneGeneratorFreqLevelData object.
        /// </summary>
        public ToneGeneratorFreqLevelData(double frequency, bool rewind)
        {
            m_Frequency = frequency;
            m_Rewind = rewind;
        }

        /// <summary>
        /// Builds a ToneGeneratorFreqLevelData object.
        /// </summary>
        public ToneGeneratorFreqLevelData(double frequency, double levelInDB, bool rewind)
        {
            // Stores the level in the same field that LevelInDBFS returns, so this overload sets
            // the dBFS level directly.
            m_Frequency = frequency;
            m_Level = levelInDB;
            m_Rewind = rewind;
        }

        /// <summary>
        /// Builds a ToneGeneratorFreqLevelData object.
        /// </summary>
        public ToneGeneratorFreqLevelData(double frequency, double levelInDBSPL, double acousticSensitivity, bool rewind)
        {
            // Goes through the Frequency property, so an out-of-range frequency throws here.
            Frequency = frequency;
            // Writes the field without a check or recompute; the dBFS level is derived on the next
            // line, which needs this SPL value already stored. For example, 80 dB SPL with a
            // sensitivity of 120 gives -40 dBFS.
            m_LevelSPL = levelInDBSPL;
            AcousticSensitivity = acousticSensitivity;
            Rewind = rewind;
        }
        #endregion Construction & Destruction

        #region Public methods

        /// <summary>
        /// Used when a constructor leaves the frequency unset.
        /// </summary>
        double m_Frequency = 1000;
        /// <summary>
        /// Frequency of the tone.
        /// </summary>
        public double Frequency
        {
            get
            {
                return m_Frequency;
            }

            set
            {
                // Both bounds are exclusive, so 0 and 8000 are rejected.
                if ((value > 0) && (value < 8000))
                {
                    m_Frequency = value;
                }
                else
                {
                    throw new System.ArgumentException("Value out of range.", "Frequency");
                }
            }
        }


        /// <summary>
        /// The default matches the default SPL level minus the default sensitivity (60 - 120).
        /// </summary>
        double m_Level = -60;
        /// <summary>
        /// Level of the tone.
        /// </summary>
        public double LevelInDBFS
        {
            get
            {
                return m_Level;
            }

            set
            {
                // Accepts 0 down to values just above -93; exactly -93 throws.
                if ((value <= 0) && (value > -93)) // Range is from 0 to -93 dBFS
                {
                    m_Level = value;
                }
                else
                {
                    throw new System.ArgumentException("Value out of range.", "LevelInDBFS");
                }
                m_Level = value;
            }
        }


        double m_LevelSPL = 60;
        /// <summary>
        /// Level of the tone.
        /// </summary>
        public double LevelInDBSPL
        {
            get
            {
                return m_LevelSPL;
            }

            set
            {
                if (value > 0)
                {
                    m_LevelSPL = value;
                    // Keeps the dBFS level in step with the SPL value; with the default
                    // sensitivity of 120, setting 70 gives -50 dBFS.
                    m_Level = m_LevelSPL - m_AcousticSensitivity;
                }
                else
                {
                    throw new System.ArgumentException("Value out of range.", "LevelInDBSPL");
                }
            }
        }

        double m_AcousticSensitivity = 120;
        public double AcousticSensitivity
        {
            get
            {
                return m_AcousticSensitivity;
            }
            set
            {
                if (value > 0)
                {
                    m_AcousticSensitivity = value;
                    // Uses the stored SPL level, so changing the sensitivity alone shifts the dBFS
                    // level by the opposite amount.
                    m_Level = m_LevelSPL - m_AcousticSensitivity;
                }
                else
                {
                    throw new System.ArgumentException("Value out of range.", "AcousticSensitivity");
                }
            }
        }
        bool m_Rewind;
        /// <summary>
        /// Tells the firmware to rewind the stimulus before presentation.
        /// </summary>
        /// <remarks>
        /// This is only applicable when a long duration stimulus is specified (not supported).
        /// </remarks>
        public bool Rewind
        {
            get
            {
                return m_Rewind;
            }

            set
            {
                m_Rewind = value;
            }
        }
        #endregion Public methods

    }
}

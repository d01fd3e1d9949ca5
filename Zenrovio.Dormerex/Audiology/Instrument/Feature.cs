using System;
using System.Globalization;
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Represents a feature of an instrument.
    /// </summary>
    public class Feature
    {
        private FeatureID m_ID;

        /// <summary>
        /// Initializes a new instance of the <see cref="Feature"/> class.
        /// </summary>
        /// <param name="ID">The ID.</param>
        public Feature(FeatureID ID)
        {
            m_ID = ID;
        }

        /// <summary>
        /// Gets the type of the feature.
        /// </summary>
        public FeatureType Type
        {
            get
            {
                // Read-time mapping: an unlisted FeatureID throws NotImplementedException here,
                // not in the constructor. New FeatureID members need a case added.
                switch (m_ID)
                {
                    case FeatureID.BassCutFilterSwitch:
                    case FeatureID.TrebleCutFilterSwitch:
                        return FeatureType.Cut;
                    case FeatureID.DFSLow:
                    case FeatureID.DFSMedium:
                    case FeatureID.DFSHigh:
                        return FeatureType.Volume;
                    case FeatureID.WindActive:
                    case FeatureID.WindLow:
                    case FeatureID.WindHigh:
                    case FeatureID.WindLevel:
                        return FeatureType.Wind;
                    case FeatureID.TBDRedWDRLow:
                    case FeatureID.TBDRedWDRHigh:
                        return FeatureType.WDR;
                    default:
                        throw new NotImplementedException(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                "The FeatureID of '{0}' does not have a FeatureType associated with it yet.",
                                m_ID.ToString()));
                }
            }
        }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public FeatureID ID
        {
            get { return m_ID; }
            // ID can be changed after construction. Type follows the current ID, so it can start
            // throwing after a set.
            set { m_ID = value; }
        }
    }

}

using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This class is passed to the Fw layer to indicate which instruments are set to have a DES written, when 
    /// adjustments are changed. If we add more instrument types, we can add specific code paths or fall-thru logic
    /// here, to implement the new instrument behavior.  In the initial implementation, the UI sets the adjustment configuration
    /// based on the selected ProductFamilyGroup. This raises the level of abstraction. Alternatively the adjustments to 
    /// propagate could be specified by PlatformGroup, ASP (or MCAN), Rvcheck, and possible instrument restrictions (Super fashion,
    /// mainline,rechargale, etc.). Ultimately, we could information from the instrument definition XML file to determine what to 
    /// propagate.
    /// </summary>
    public class E2EAdjustmentConfiguration
    {
        /// <summary>
        /// List of EarToEarChildAdjustments.
        /// </summary>
        private List<EarToEarChildAdjustmentInfo> _earToEarChildAdjustments = new List<EarToEarChildAdjustmentInfo>();

        /// <summary>
        /// Initializes a new instance of the E2EAdjustmentConfiguration class. 
        /// </summary>
        /// <param name="earToEarAdjustmentName">Ear To Ear Adjustment Name.</param>
        public E2EAdjustmentConfiguration(string earToEarAdjustmentName)
        {            
            // Every child adjustment added to this configuration is listed under this one
            // ear-to-ear adjustment name.
            this.EarToEarAdjustmentName = earToEarAdjustmentName;
        }

        /// <summary>
        /// Gets the Ear To Ear Adjustment Name.
        /// </summary>
        public string EarToEarAdjustmentName { get; private set; }

        /// <summary>
        /// Gets EarToEarChildAdjustments.
        /// </summary>
        public EarToEarChildAdjustmentInfo[] EarToEarChildAdjustments
        {
            get
            {
                // A fresh array each time, so callers cannot change the internal list through it.
                return _earToEarChildAdjustments.ToArray();
            }
        }

        /// <summary>
        /// Add EarToEarChildAdjustment.
        /// </summary>
        /// <param name="earToEarChildAdjustmentInfo">EarToEarChildAdjustmentInfo instance.</param>
        public void AddEarToEarChildAdjustment(EarToEarChildAdjustmentInfo earToEarChildAdjustmentInfo)
        {
            // Duplicates and nulls are not checked; entries are kept in the order they are added.
            _earToEarChildAdjustments.Add(earToEarChildAdjustmentInfo);
        }

        /// <summary>
        /// This inner class contains the state of each child adjustment.
        /// </summary>
        public class EarToEarChildAdjustmentInfo
        {
            /// <summary>
            /// Initializes a new instance of the EarToEarChildAdjustmentInfo class.
            /// </summary>
            /// <param name="adjustmentName">Child Adjustment Name.</param>
            /// <param name="rightInstrumentEnabled">Indicates whether the right instrument is enabled.</param>
            /// <param name="leftInstrumentEnabled">Indicates whether the left instrument is enabled.</param>
            public EarToEarChildAdjustmentInfo(string adjustmentName, bool rightInstrumentEnabled, bool leftInstrumentEnabled)
            {
                // The flags are fixed once constructed; to change which instruments take an
                // adjustment, a new info object has to be added.
                this.AdjustmentName = adjustmentName;
                this.RightInstrumentEnabled = rightInstrumentEnabled;
                this.LeftInstrumentEnabled = leftInstrumentEnabled;
            }

            /// <summary>
            /// Gets the Child Adjustment Name.
            /// </summary>
            public string AdjustmentName { get; private set; }

            /// <summary>
            /// Gets a value indicating whether the left instrument is enabled.
            /// </summary>
            public bool LeftInstrumentEnabled { get; private set; }

            /// <summary>
            /// Gets a value indicating whether the right instrument is enabled.
            /// </summary>
            public bool RightInstrumentEnabled { get; private set; }
        }
    }
}

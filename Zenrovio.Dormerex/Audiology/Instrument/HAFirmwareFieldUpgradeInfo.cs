/*
 * Holds the result of a firmware field upgrade check. It records whether an update is available,
 * required, critical or forced, the source and target versions, text lists, and product upgrade
 * and tier update choices keyed by numeric id, with the ids now in progress. Apart from the
 * constructor defaults and the version cloning, every member only stores and returns its value.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class HAFirmwareFieldUpgradeInfo
    {
        private List<string> _FeatureUpgradeList;
        private List<string> _AdditionalDescriptionList;
        /// <summary>
        /// Both versions are null until their setters are called.
        /// </summary>
        private Version _SourceVersionInfo;
        private Version _TargetVersionInfo;
        /// <summary>
        /// Each string key maps to a pair of doubles. The class only stores them and gives them no
        /// meaning.
        /// </summary>
        private Dictionary<string, Tuple<double, double>> _upgradeTimes;

        /// <summary>
        /// Exposed as UpdateAvailable and UpdateRequired; the field names differ from the property
        /// names.
        /// </summary>
        private bool _FFUAvailable;
        private bool _FFURequired;
        private bool _ProductUpgadeAvailable;
        /// <summary>
        /// Keyed by uint id, like _TierUpdateList.
        /// </summary>
        private Dictionary<uint, string> _ProductUpgradeList;
        private List<string> _UpgradeWarningList;
        /// <summary>
        /// Zero after construction, as is _TierUpdateCodeIDInProgress.
        /// </summary>
        private uint _ProductUpgradeCodeIDInProgress;
        private bool _TargetAudienceSupportsProductUpgrade;
        /// <summary>
        /// Not assigned in the constructor, so it starts at the default false.
        /// </summary>
        private bool _UpgradeBothFirmwareAndProduct;
        private bool _TierUpdateRequiresActivationCode;
        private bool _TierUpdateAvailable;
        private Dictionary<uint, string> _TierUpdateList;
        private uint _TierUpdateCodeIDInProgress;
        private uint _TierUpdateSelected;
        private bool _CrossBiCrosTierUpdateAvailable;
        /// <summary>
        /// Maps an int key to a uint. It is exposed as CrosBiCrosTierUpdateDictionary, so the field
        /// name is spelled differently from the property.
        /// </summary>
        private Dictionary<int, uint> _CrosBiCrosTierUpdateDicationary;
        private bool _CriticalUpdate;
        private bool _ForceUpdate;
        private string _CriticalUpdateMessage;

        /// <summary>
        /// Constructor
        /// </summary>
        public HAFirmwareFieldUpgradeInfo()
        {
            // Every list and dictionary starts empty rather than null. SourceVersionInfo,
            // TargetVersionInfo and TargetFirmwareWirelessAppId start null.
            _FeatureUpgradeList = new List<string>();
            _AdditionalDescriptionList = new List<string>();
            _FFUAvailable = false;
            _FFURequired = false;
            _ProductUpgadeAvailable = false;
            _ProductUpgradeList = new Dictionary<uint, string>();
            _UpgradeWarningList = new List<string>();
            _ProductUpgradeCodeIDInProgress = 0;
            _TargetAudienceSupportsProductUpgrade = false;
            _TierUpdateRequiresActivationCode = false;
            _TierUpdateAvailable = false;
            _TierUpdateList = new Dictionary<uint, string>();
            _TierUpdateCodeIDInProgress = 0;
            _TierUpdateSelected = 0;
            _CrossBiCrosTierUpdateAvailable = false;
            _CrosBiCrosTierUpdateDicationary = new Dictionary<int, uint>();
            _upgradeTimes = new Dictionary<string, Tuple<double, double>>();
            _CriticalUpdate = false;
            _ForceUpdate = false;
            _CriticalUpdateMessage = string.Empty;
        }

        /// <summary>
        /// Backed by _FeatureUpgradeList. The getter hands out the stored list itself, so callers
        /// that add to it change this object. The setter replaces the reference and accepts null.
        /// </summary>
        public List<string> Descriptions
        {
            get { return _FeatureUpgradeList; }
            set { _FeatureUpgradeList = value; }
        }

        public List<string> AdditionalDescriptions
        {
            get { return _AdditionalDescriptionList; }
            set { _AdditionalDescriptionList = value; }
        }

        public List<string> UpgradeWarningList
        {
            get { return _UpgradeWarningList; }
            set { _UpgradeWarningList = value; }
        }

        public Dictionary<string, Tuple<double, double>> UpgradeTimes
        {
            get { return _upgradeTimes; }
            set { _upgradeTimes = value; }
        }

        public Version SourceVersionInfo
        {
            get { return _SourceVersionInfo; }
            // The value must not be null, because Clone is called on it. The stored Version is a
            // separate copy of the one passed in.
            set { _SourceVersionInfo = (Version)value.Clone(); }
        }

        public Version TargetVersionInfo
        {
            get { return _TargetVersionInfo; }
            set { _TargetVersionInfo = (Version)value.Clone(); }
        }

        /// <summary>
        /// Reads and writes _FFUAvailable.
        /// </summary>
        public bool UpdateAvailable
        {
            get { return _FFUAvailable; }
            set { _FFUAvailable = value; }
        }

        public bool UpdateRequired
        {
            get { return _FFURequired; }
            set { _FFURequired = value; }
        }

        public bool CriticalUpdate
        {
            get { return _CriticalUpdate; }
            set { _CriticalUpdate = value; }
        }

        public bool ForceUpdate
        {
            get { return _ForceUpdate; }
            set { _ForceUpdate = value; }
        }

        /// <summary>
        /// Starts as an empty string; the setter accepts null.
        /// </summary>
        public string CriticalUpdateMessage
        {
            get { return _CriticalUpdateMessage; }
            set { _CriticalUpdateMessage = value; }
        }

        public bool ProductUpgradeAvailable
        {
            get { return _ProductUpgadeAvailable; }
            set { _ProductUpgadeAvailable = value; }
        }

        public Dictionary<uint, string> ProductUpgradeList
        {
            get { return _ProductUpgradeList; }
            set { _ProductUpgradeList = value; }
        }

        public uint ProductUpgradeCodeIDInProgress
        {
            get { return _ProductUpgradeCodeIDInProgress; }
            set { _ProductUpgradeCodeIDInProgress = value; }
        }

        public bool TargetAudienceSupportsProductUpgrade
        {
            get { return _TargetAudienceSupportsProductUpgrade; }
            set { _TargetAudienceSupportsProductUpgrade = value; }
        }

        public bool TierUpdateAvailable
        {
            get { return _TierUpdateAvailable; }
            set { _TierUpdateAvailable = value; }
        }

        public Dictionary<uint, string> TierUpdateList
        {
            get { return _TierUpdateList; }
            set { _TierUpdateList = value; }
        }

        public uint TierUpdateCodeIDInProgress
        {
            get { return _TierUpdateCodeIDInProgress; }
            set { _TierUpdateCodeIDInProgress = value; }
        }

        public uint TierUpdateSelected
        {
            get { return _TierUpdateSelected; }
            set { _TierUpdateSelected = value; }
        }

        public bool TierUpdateRequiresActivationCode
        {
            get { return _TierUpdateRequiresActivationCode; }
            set { _TierUpdateRequiresActivationCode = value; }
        }

        /// <summary>
        /// Backed by _CrossBiCrosTierUpdateAvailable, spelled differently from the property.
        /// </summary>
        public bool CrosBiCrosTierUpdateAvailable
        {
            get { return _CrossBiCrosTierUpdateAvailable; }
            set { _CrossBiCrosTierUpdateAvailable = value; }
        }

        public Dictionary<int, uint> CrosBiCrosTierUpdateDictionary
        {
            get { return _CrosBiCrosTierUpdateDicationary; }
            set { _CrosBiCrosTierUpdateDicationary = value; }
        }

        public bool UpgradeBothFirmwareAndProduct
        {
            get { return _UpgradeBothFirmwareAndProduct; }
            set { _UpgradeBothFirmwareAndProduct = value; }
        }

        /// <summary>
        /// Stays null until it is assigned.
        /// </summary>
        public int? TargetFirmwareWirelessAppId { get; set; }
    }
}

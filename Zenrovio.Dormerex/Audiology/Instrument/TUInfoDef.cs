/*
 * A tier upgrade definition holding an id, the available tier upgrades, cross-side tier upgrades,
 * product and design settings and two flags. CloneInto produces an independent copy whose
 * dictionaries can be changed without affecting the source.
 */
using System.Collections.Generic;
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Marked serializable, so each field type must stay serializable. The int, uint, bool and
    /// Dictionary fields are.
    /// </summary>
    [Serializable]
    public class TUInfoDef
    {
        uint m_TierUpgradeID;
        Dictionary<uint, string> m_AvailableTierUpgrades = new Dictionary<uint, string>();
        /// <summary>
        /// Maps an int key to a uint, matching CrosBiCrosTierUpdateDictionary in
        /// HAFirmwareFieldUpgradeInfo.
        /// </summary>
        Dictionary<int, uint> m_AvailableCrosBiCrosTierUpgrades = new Dictionary<int, uint>();
        int m_ProductLineInclude;
        int m_EngineeringInstrument;
        int m_DesignGroup;
        int m_NewProductFamily;
        int m_NewCFP;
        bool m_TargetAudienceSupportsTierUpgrade;
        bool m_TierUpdateRequiresActivationCode;

        public TUInfoDef()
        {
            // Sets the same value the field would have by default.
            this.m_TierUpdateRequiresActivationCode = false;
        }

        public uint TierUpgradeID
        {
            get { return m_TierUpgradeID; }
            set { m_TierUpgradeID = value; }
        }

        public Dictionary<uint, string> AvailableTierUpgrades
        {
            get { return m_AvailableTierUpgrades; }
            set { m_AvailableTierUpgrades = value; }
        }

        public Dictionary<int, uint> AvailableCrosBiCrosTierUpgrades
        {
            get { return m_AvailableCrosBiCrosTierUpgrades; }
            set { m_AvailableCrosBiCrosTierUpgrades = value; }
        }

        public int ProductLineInclude
        {
            get { return m_ProductLineInclude; }
            set { m_ProductLineInclude = value; }
        }

        public int EngineeringInstrument
        {
            get { return m_EngineeringInstrument; }
            set { m_EngineeringInstrument = value; }
        }

        public int DesignGroup
        {
            get { return m_DesignGroup; }
            set { m_DesignGroup = value; }
        }

        public int NewProductFamily
        {
            get { return m_NewProductFamily; }
            set { m_NewProductFamily = value; }
        }

        public int NewCFP
        {
            get { return m_NewCFP; }
            set { m_NewCFP = value; }
        }

        public bool TargetAudienceSupportsTierUpgrade
        {
            get { return m_TargetAudienceSupportsTierUpgrade; }
            set { m_TargetAudienceSupportsTierUpgrade = value; }
        }

        public bool TierUpdateRequiresActivationCode
        {
            get { return m_TierUpdateRequiresActivationCode; }
            set { m_TierUpdateRequiresActivationCode = value; }
        }

        public void CloneInto(out TUInfoDef dest)
        {
            dest = new TUInfoDef();
            dest.m_TierUpgradeID = m_TierUpgradeID;
            // Copies the entries into a new dictionary, so adding or removing entries in one
            // object leaves the other unchanged. The keys and values are uint, int and string, so
            // no shared mutable data remains. A null dictionary stays null in the copy.
            dest.m_AvailableTierUpgrades = m_AvailableTierUpgrades == null ? null : new Dictionary<uint, string>(m_AvailableTierUpgrades);
            dest.m_AvailableCrosBiCrosTierUpgrades = m_AvailableCrosBiCrosTierUpgrades == null ? null : new Dictionary<int, uint>(m_AvailableCrosBiCrosTierUpgrades);
            dest.m_ProductLineInclude = m_ProductLineInclude;
            // The remaining scalar fields are copied by value.
            dest.m_EngineeringInstrument = m_EngineeringInstrument;
            dest.m_DesignGroup = m_DesignGroup;
            dest.m_NewProductFamily = m_NewProductFamily;
            dest.m_NewCFP = m_NewCFP;
            dest.m_TargetAudienceSupportsTierUpgrade = m_TargetAudienceSupportsTierUpgrade;
            dest.m_TierUpdateRequiresActivationCode = m_TierUpdateRequiresActivationCode;
        }
    }
}

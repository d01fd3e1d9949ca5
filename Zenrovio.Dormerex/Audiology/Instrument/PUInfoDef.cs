/*
 * Describes one product upgrade: its id, function, two attributes, the available upgrades by id,
 * product-line and design settings, a target Matrix, several flags, and the adjustments to record
 * with their values and a comment. Apart from the defaults set on the fields, it only stores
 * values for callers.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class PUInfoDef
    {
        uint m_ProductUpgradeID;
        /// <summary>
        /// The three strings start empty rather than null; the setters accept null.
        /// </summary>
        string m_ProductUpgradeFunction = string.Empty;
        string m_ProductUpgradeAttribute1 = string.Empty;
        string m_ProductUpgradeAttribute2 = string.Empty;
        /// <summary>
        /// Keyed by uint id, like the other upgrade lists in this namespace.
        /// </summary>
        Dictionary<uint, string> m_AvailableProductUpgrades = new Dictionary<uint, string>();
        int m_ProductLineInclude;
        int m_EngineeringInstrument;
        int m_DesignGroup;
        /// <summary>
        /// A fresh Matrix is created with each instance, so the getter never returns null unless a
        /// caller sets null.
        /// </summary>
        Matrix m_UpgradedMatrix = new Matrix();
        /// <summary>
        /// Defaults to true, while every other flag here starts false.
        /// </summary>
        bool m_IsChargeableUpgrade = true;
        bool m_MatrixChange;
        bool m_TargetAudienceSupportsProductUpgrade;
        bool m_UpgradeBothFirmwareAndProduct;
        int m_NewCircuitFeaturePackageId;
        /// <summary>
        /// Created once with the object and never replaced, because AdjustmentsToSave has no
        /// setter.
        /// </summary>
        List<Tuple<string, int?, int?, string>> m_AdjustmentsToSave = new List<Tuple<string, int?, int?, string>>();

        public uint ProductUpgradeID
        {
            get { return m_ProductUpgradeID; }
            set { m_ProductUpgradeID = value; }
        }

        public string ProductUpgradeFunction
        {
            get { return m_ProductUpgradeFunction; }
            set { m_ProductUpgradeFunction = value; }
        }

        public string ProductUpgradeAttribute1
        {
            get { return m_ProductUpgradeAttribute1; }
            set { m_ProductUpgradeAttribute1 = value; }
        }

        public string ProductUpgradeAttribute2
        {
            get { return m_ProductUpgradeAttribute2; }
            set { m_ProductUpgradeAttribute2 = value; }
        }

        public Dictionary<uint, string> AvailableProductUpgrades
        {
            get { return m_AvailableProductUpgrades; }
            set { m_AvailableProductUpgrades = value; }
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

        public Matrix UpgradedMatrix
        {
            get { return m_UpgradedMatrix; }
            set { m_UpgradedMatrix = value; }
        }

        public bool MatrixChange
        {
            get { return m_MatrixChange; }
            set { m_MatrixChange = value; }
        }

        public bool TargetAudienceSupportsProductUpgrade
        {
            get { return m_TargetAudienceSupportsProductUpgrade; }
            set { m_TargetAudienceSupportsProductUpgrade = value; }
        }

        public bool IsChargeableUpgrade
        {
            get { return m_IsChargeableUpgrade; }
            set { m_IsChargeableUpgrade = value; }
        }

        public int NewCircuitFeaturePackageId
        {
            get { return m_NewCircuitFeaturePackageId; }
            set { m_NewCircuitFeaturePackageId = value; }
        }

        /// <summary>
        /// This list saves the initial, target adjustments and comment to each adjustment.
        /// </summary>
        public List<Tuple<string, int?, int?, string>> AdjustmentsToSave
        {
            // Callers fill the list through this getter. The two int? items can be null when a
            // value is absent.
            get { return m_AdjustmentsToSave; }
        }

        public bool UpgradeBothFirmwareAndProduct
        {
            get { return m_UpgradeBothFirmwareAndProduct; }
            set { m_UpgradeBothFirmwareAndProduct = value; }
        }
    }
}

using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// A firmware definition version: the leading numbers of a firmware configuration
    /// (PlatformID.PlatformVersion.FirmwareID.FittingBreakingVersion[.FittingCompatibleVersion])
    /// from which a definition has a feature. FirmwareConfig.CompareFWDefVersion orders a
    /// configuration against it. The names give the numbers: Version12_01_05_00 and
    /// FWDEF_1201_0600 are 12.01.05.00 and 12.01.06.00, FW_12_0_1_6_0 the same 12.01.06.00,
    /// Version1016 is 10.16, and ORELA2_1_1_01 is Orela 2 (12.03.02) at 1.01.
    /// </summary>
    public sealed class FWDefVersion
    {
        public static readonly FWDefVersion Version1016 = new FWDefVersion(10, 16);

        public static readonly FWDefVersion Version12_01_05_00 = new FWDefVersion(12, 1, 5, 0);

        public static readonly FWDefVersion FWDEF_1201_0600 = new FWDefVersion(12, 1, 6, 0);

        public static readonly FWDefVersion FW_12_0_1_6_0 = FWDEF_1201_0600;

        public static readonly FWDefVersion ORELA2_1_1_01 = new FWDefVersion(12, 3, 2, 1, 1);

        private readonly int[] m_numbers;

        private FWDefVersion(params int[] numbers)
        {
            if (numbers == null || numbers.Length == 0 || numbers.Length > 5)
                throw new ArgumentException("A firmware definition version has one to five numbers.", "numbers");
            m_numbers = (int[])numbers.Clone();
        }

        /// <summary>
        /// The numbers in configuration order, platform first.
        /// </summary>
        public int[] Numbers
        {
            get { return (int[])m_numbers.Clone(); }
        }
    }
}

/*
 * Extension helpers on indicator enums. A group type maps to the fixed set of indicator IDs it
 * covers, and each Is…Indicator test answers the reverse question for one group. The lists in
 * GetRelatedIndicators and the switch cases below are kept by hand and must name the same IDs, or
 * grouping and membership tests will disagree.
 */
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public static class IndicatorGroupTypeExtensions
    {
        /// <summary>
        /// True only for Ungrouped. This test is separate from GetRelatedIndicators, which also
        /// returns an empty list for other unlisted types.
        /// </summary>
        public static bool IsUngrouped(this IndicatorGroupType type)
        {
            return type == IndicatorGroupType.Ungrouped;
        }

        /// <summary>
        /// Each call builds a new list, so a caller can change the result without affecting later
        /// calls.
        /// </summary>
        public static IEnumerable<IndicatorID> GetRelatedIndicators(this IndicatorGroupType type)
        {
            switch (type)
            {
                case IndicatorGroupType.Volume:
                    return new List<IndicatorID>
                    {
                        IndicatorID.VCDecrease,
                        IndicatorID.VCIncrease,
                        IndicatorID.VCMin,
                        IndicatorID.VCMax,
                        IndicatorID.VCIntermediate,
                        IndicatorID.VCProgrammed
                    };

                case IndicatorGroupType.Tinnitus:
                    return new List<IndicatorID>
                    {
                        IndicatorID.TinnitusHome,
                        IndicatorID.TinnitusMax,
                        IndicatorID.TinnitusMin,
                        IndicatorID.TinnitusStep
                    };

                case IndicatorGroupType.Balance:
                    return new List<IndicatorID>
                    {
                        IndicatorID.BalanceHome,
                        IndicatorID.BalanceMax,
                        IndicatorID.BalanceMin,
                        IndicatorID.BalanceStep
                    };

                case IndicatorGroupType.Memory:
                    return new List<IndicatorID>
                    {
                        IndicatorID.Memory1,
                        IndicatorID.Memory2,
                        IndicatorID.Memory3,
                        IndicatorID.Memory4,
                        IndicatorID.Memory5,
                        IndicatorID.Memory6
                    };
            }

            // Ungrouped and any other type without a case get an empty list rather than null, so
            // callers can enumerate the result without checking it.
            return new List<IndicatorID>();
        }

        /// <summary>
        /// Covers the same six IDs as the Volume list. Any other ID, including tinnitus, balance
        /// and memory ones, gives false.
        /// </summary>
        public static bool IsVolumeIndicator(this IndicatorID id)
        {
            switch (id)
            {
                case IndicatorID.VCDecrease:
                case IndicatorID.VCIncrease:
                case IndicatorID.VCMin:
                case IndicatorID.VCMax:
                case IndicatorID.VCIntermediate:
                case IndicatorID.VCProgrammed:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Matches the Tinnitus group's four IDs: home, max, min and step.
        /// </summary>
        public static bool IsTinnitusIndicator(this IndicatorID id)
        {
            switch (id)
            {
                case IndicatorID.TinnitusHome:
                case IndicatorID.TinnitusMax:
                case IndicatorID.TinnitusMin:
                case IndicatorID.TinnitusStep:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Matches the Balance group's four IDs, in the same home, max, min and step pattern as
        /// tinnitus.
        /// </summary>
        public static bool IsBalanceIndicator(this IndicatorID id)
        {
            switch (id)
            {
                case IndicatorID.BalanceHome:
                case IndicatorID.BalanceMax:
                case IndicatorID.BalanceMin:
                case IndicatorID.BalanceStep:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Covers Memory1 through Memory6, the same six IDs the Memory group returns.
        /// </summary>
        public static bool IsMemoryIndicator(this IndicatorID id)
        {
            switch (id)
            {
                case IndicatorID.Memory1:
                case IndicatorID.Memory2:
                case IndicatorID.Memory3:
                case IndicatorID.Memory4:
                case IndicatorID.Memory5:
                case IndicatorID.Memory6:
                    return true;

                default:
                    return false;
            }
        }
    }
}

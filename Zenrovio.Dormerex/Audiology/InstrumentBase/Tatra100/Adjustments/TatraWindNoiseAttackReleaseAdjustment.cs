/*
 * Points the inherited wind-noise attack and release logic at one attack-time and one release-time
 * firmware parameter, both read and written in hardware-features memory.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraWindNoiseAttackReleaseAdjustment : HIAWindNoiseAttackReleaseAdjustment
    {
        #region Constructors
        public TatraWindNoiseAttackReleaseAdjustment()
        {
            m_attackParameters = new ParamIdentifier[] { ParamIdentifier.WindNoiseAttackTimeSec };
            m_releaseParameters = new ParamIdentifier[] { ParamIdentifier.WindNoiseReleaseTimeSec };
            m_memoryType = MemoryTypeID.HwFeatures;
        }
        #endregion
    }
}

/*
 * Tatra machine-noise attack/release adjustment, which targets the PROGRAM_1 firmware memory.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraMachineNoiseAttackRelease : HIAMachineNoiseAttackRelease
    {
        public TatraMachineNoiseAttackRelease()
        {
            m_memoryType = MemoryTypeID.PROGRAM_1;
        }
    }
}

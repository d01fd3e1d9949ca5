/*
 * Writes the memory-change alert parameter for each memory channel. It listens for memory
 * environment changes so that the affected channel's alert is rewritten with the current position.
 * A channel whose environment is any type of telephone gets taper[0] instead of the chosen
 * position. The event subscriptions made when the parent is set are removed again on dispose.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public sealed class HIAMemoryChangeBeepTonesAlert : HIABeepTonesAlertAdjustmentBase
    {
        public HIAMemoryChangeBeepTonesAlert()
        {
            m_name = "MemoryChangeBeepTonesAlert";
            m_alertFirmwareParameter = ParamIdentifier.MEMORYCHANGEBEEPTONESWARBLE;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TTMEMORYCHANGEALERT);
        }

        protected override void OnParentSet()
        {
            base.m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            // Limits handling to memory indices 0 through 3. The event handler ignores any other
            // index, including negative ones.
            m_maxChannelIndexToUse = 3;

            foreach (IMemory memory in ParentInstrument.Memories)
            {
                memory.MemoryEnvironmentPartiallyChanged += Memory_MemoryEnvironmentPartiallyChanged;
            }
        }

        private void Memory_MemoryEnvironmentPartiallyChanged(IMemory memory, MemoryEnvironment newEnvironment, MemoryEnvironment oldEnvironment)
        {
            if (memory.MemoryIndex < 0 || memory.MemoryIndex > m_maxChannelIndexToUse)
                return;
            SetAlertParameterPosition(memory.MemoryIndex, base.Position);
        }

        protected override void SetAlertParameterPosition(int index, int position)
        {
            var instrument = ParentInstrument as HIAInstrument;
            // For example, with position 2 a telephone memory is written taper[0], while every
            // other memory gets taper[2].
            if (((IFittingMdaV1)instrument.FittingMDA).GetMemoryEnvironment(index).IsAnyTypeOfTelephone())
            {
                instrument.SetParamValue(Engineering.Firmware.Memory.MemoryTypeID.CURRENTMEMORY, m_alertFirmwareParameter, index, m_taper[0], false);
            }
            else
            {
                instrument.SetParamValue(Engineering.Firmware.Memory.MemoryTypeID.CURRENTMEMORY, m_alertFirmwareParameter, index, m_taper[position], false);
            }
        }

        protected override void PerformDispose()
        {
            // Unsubscribing from the same memories stops the handler from running for this
            // adjustment after it is disposed.
            foreach (IMemory memory in ParentInstrument.Memories)
            {
                memory.MemoryEnvironmentPartiallyChanged -= Memory_MemoryEnvironmentPartiallyChanged;
            }
            base.PerformDispose();
        }
    }
}

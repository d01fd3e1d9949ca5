using System;
using System.Collections.Generic;
using System.Linq;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;

using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;



namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.DaiFixServices
{
    /// <summary>
    /// Handles the firmware specifics for ensuring there are no Style/DAI2 conflicts
    /// </summary>
    class DaiFixService
    {
        private readonly HIAInstrument instrument;

        /// <summary>
        /// Initializes a new instance of the DaiFixService class, wrapping the specified instrument.
        /// </summary>
        /// <param name="instrument">The instrument for which to apply changes for the DAI2 vs Style conflict.</param>
        public DaiFixService(IAudiologyInstrument instrument)
        {
            // Only HIAInstrument is accepted. Any other instrument type throws
            // InvalidCastException.
            this.instrument = (HIAInstrument)instrument;
        }

        /// <summary>
        /// The memory IDs to be iterated when editing DAI2 values.
        /// </summary>
        private static readonly MemoryTypeID[] memoryIds = new MemoryTypeID[]
        {
            MemoryTypeID.MEMORY1,    
            MemoryTypeID.MEMORY2,   
            MemoryTypeID.MEMORY3,    
            MemoryTypeID.MEMORY4    
        };

        /// <summary>
        /// Gets the memories whose Dai2 value is checked against the instrument's target style.
        /// </summary>
        private IEnumerable<IMemory> GetMemoriesThatCanHaveDai()
        {
            return instrument.Memories;
        }

        /// <summary>
        /// Only Solo and SoloPlus have a defined value, which is 0. Every other style throws
        /// ArgumentException.
        /// </summary>
        private double ValidValueByStyle(Style style)
        {
            double expectedValue;
            
            if (style == Style.Solo || style == Style.SoloPlus)
            {
                expectedValue = 0;
            }
            else
            {
                throw new ArgumentException("style is not a valid value ");
            }

            return expectedValue;
        }

        private bool DoesMemoryHaveValidValueByStyle(IMemory memory, Style style)
        {
            // DAI2_ENABLE is read on channel 1 and compared exactly, with no quantization
            // tolerance.
            var value = instrument.GetParamValue(memoryIds[memory.MemoryIndex], ParamIdentifier.DAI2_ENABLE, 1);
            return value == ValidValueByStyle(style);
        }

        /// <summary>
        /// Returns true if there is a conflict between the instrument's Dai2 value, and its target style.
        /// Dai2 is only used by CIC instruments; not ITEs.
        /// To ensure the previous fix remains compatible for older files, we cannot do anything with ITEs, 
        /// since they did not exist when this fix was coded.
        /// This established a convention that someone, someday will be confused by.
        /// </summary>
        public bool ErrorExists
        {
            get
            {
                var fw = instrument.GetFirmwareVersion();
                var style = instrument.Definition.AudiologyInstrumentConfig.Style;

                // Check to see if fix applies only to hardware/firmware combinations
                // that had unexpected values set by legacy tools.
                if (fw.Major == 2 && fw.Minor == 10)
                {
                    if ((style == Style.Solo || style == Style.SoloPlus) )
                    {
                        return GetMemoriesThatCanHaveDai()
                            .Any(x => !DoesMemoryHaveValidValueByStyle(x, style));
                    }
                }

                // All other styles during any firmware revision, or any firmware for
                // any other style, return false.
                return false;
            }
        }

        /// <summary>
        /// Normally this would allow the user to view the ErrorExists result, and then implement some fix if it's true.
        /// However since this legacy fix is a "catch all" that occurs when a file is opened, it is not performed through the 
        /// normal DiscussList/FixProblem protocol, but instead performs its duty directly, without any later action by the user.
        /// </summary>
        public void FixProblem()
        {
            // There is no firmware or style check here. For a style other than Solo or SoloPlus,
            // enumerating the memories throws ArgumentException from ValidValueByStyle, so callers
            // should run this only when ErrorExists is true.
            var style = instrument.Definition.AudiologyInstrumentConfig.Style;
            var invalidMemories = GetMemoriesThatCanHaveDai()
                .Where(x => !DoesMemoryHaveValidValueByStyle(x, style));

            foreach(var memory in invalidMemories)
            {
                var memId = memoryIds[memory.MemoryIndex];
                var newValue = ValidValueByStyle(style);
                instrument.SetParamValue(memId, ParamIdentifier.DAI2_ENABLE, 1, newValue, false);
            }
        }
    }
}

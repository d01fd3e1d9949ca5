using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Feature.Diagnostics;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Text;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Handles configuring the OverallGain HIA adjustment to it's Tatra specific configuration.
    /// </summary>
    public class TatraOverallGainMultiAdjustment : TatraGainMultiAdjustment
    {
        /// <summary>
        /// Initializes a new instance of the TatraOverallGainMultiAdjustment class.
        /// </summary>
        /// <param name="parentMemory"></param>
        public TatraOverallGainMultiAdjustment(IMemory parentMemory)
            : base( parentMemory, "OverallGain", AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAOverallGainMultiAdjustment_UndoText), AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAOverallGainMultiAdjustment_ToolTip) ) {
        }
    }
}

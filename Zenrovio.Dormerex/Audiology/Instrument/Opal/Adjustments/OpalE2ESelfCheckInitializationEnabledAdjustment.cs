/*
 * Sets up the ear-to-ear self-check initialization flag as one system-wide parameter, linked to
 * the SelfDiagEnable adjustment as its child. On external changes it also keeps the
 * RemoteControlSpecialFeature adjustment consistent with the flag.
 */
using System;
using System.Text;
using Zenrovio.Dormerex.Audiology;
using FirmwareEnums = Zenrovio.Dormerex.Engineering.FirmwareEnums;
using Adjustments = Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Params = Zenrovio.Dormerex.Engineering.Firmware;
using Memory = Zenrovio.Dormerex.Engineering.Firmware.Memory;
namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    public class OpalE2ESelfCheckInitializationEnabledAdjustment:OpalE2EInstrumentBaseAdjustment
    {
        public OpalE2ESelfCheckInitializationEnabledAdjustment()
        {
            m_name = "E2ESelfCheckInitializationEnabled";
            m_undoTextType = UndoTextType.Success;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.E2ESelfCheckInitializationEnabled);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustingThe) + ": " + AudiologyTranslator.GetString(AudiologyStringKeys.E2ESelfDiagEnable);
            ParameterType = ParameterType.System;
            ParamIdentifier = Params.ParamIdentifier.E2ESelfCheckInitializationEnabled;
            // The child name lets ChildAdjustmentPosition and ChildAdjustmentEnabled report the
            // SelfDiagEnable adjustment.
            ChildAdjustmentName = "SelfDiagEnable";
        }

        /// <summary>
        /// The base handler runs first, so the remote follows the position it leaves after the
        /// pairing check, not one that check vetoed.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            base.OnSetPositionExternally(e);
            var remote = ParentInstrument.Adjustments["RemoteControlSpecialFeature"];
            if (remote != null)
            {
                (remote as ITaperAndPerformanceStringUpdateable).UpdateTaperAndPerformanceString(e.NewPosition == 1);

                // When self-check leaves position 1 and the remote sits at 1, the remote is forced
                // back to 0. With self-check going from 1 to 0 and the remote at 1, the remote
                // becomes 0; a remote already at 0 is left alone.
                if (e.NewPosition != 1 && remote.Position == 1)
                {
                    remote.Position = 0;
                }
            }
        }
    }
}

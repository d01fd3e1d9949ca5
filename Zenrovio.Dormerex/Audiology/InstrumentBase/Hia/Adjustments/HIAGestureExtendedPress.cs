/*
 * Gesture adjustment for the extended press that names "GestureExtendedPressE2E" as its E2E
 * partner and decides, from the selected user-control function, whether the press raises or lowers
 * volume on this instrument. Fixed device functions give a constant answer, the bilateral and
 * combined functions depend on the instrument's side, and the two BiCROS functions depend on the
 * CROS/BiCROS device type. Any other function is neither an increase nor a decrease.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public abstract class HIAGestureExtendedPress : HIAGestureAdjustment
    {
        protected HIAGestureExtendedPress() : base(AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Extended_Press_PerformanceList_Title))
        {
            m_name = "GestureExtendedPress";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Extended_Press_ToolTip_Title);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Extended_Press_Undo_Title);
        }

        public override bool IsDirectionIncrease
        {
            get
            {
                // Bilateral functions count as an increase on the right side, while
                // IncreaseAndDecreaseVolumeDevice2 and IncreaseVolumeDevice1DecreaseVolumeDevice2
                // count as an increase on the left. For example, IncreaseVolumeBilateral on a Left
                // instrument returns false here and true from IsDirectionDecrease.
                switch (PositionAsUserControlFunction)
                {
                    case UserControlFunction.IncreaseVolumeDevice1:
                    case UserControlFunction.IncreaseVolumeDevice2:
                    case UserControlFunction.IncreaseVolumeDevice1NextMemoryDevice2:
                    case UserControlFunction.IncreaseVolumeDevice2NextMemoryDevice1:
                        return true;

                    case UserControlFunction.IncreaseVolumeBilateral:
                    case UserControlFunction.IncreaseAndDecreaseVolumeBilateral:
                        return (ParentInstrument.Side == Zenrovio.Dormerex.Audiology.Side.Right);

                    case UserControlFunction.IncreaseAndDecreaseVolumeDevice2:
                    case UserControlFunction.IncreaseVolumeDevice1DecreaseVolumeDevice2:
                        return (ParentInstrument.Side == Zenrovio.Dormerex.Audiology.Side.Left);

                    // Bicros is an increase for a Left device type and Bicros2 for a Right one;
                    // IsDirectionDecrease mirrors this, so for Left or Right exactly one of the
                    // two properties is true.
                    case UserControlFunction.Bicros:
                        return (ParentInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Left);

                    case UserControlFunction.Bicros2:
                        return (ParentInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Right);

                    default:
                        return false;
                }
            }
        }

        public override bool IsDirectionDecrease
        {
            get
            {
                // The side-dependent cases mirror IsDirectionIncrease, so a Left or Right
                // instrument gets exactly one direction for each of them. DecreaseVolumeBilateral
                // is a decrease on either side and is never an increase.
                switch (PositionAsUserControlFunction)
                {
                    case UserControlFunction.DecreaseVolumeDevice1:
                    case UserControlFunction.DecreaseVolumeDevice2:
                    case UserControlFunction.DecreaseVolumeDevice1NextMemoryDevice2:
                    case UserControlFunction.DecreaseVolumeDevice2NextMemoryDevice1:
                    case UserControlFunction.DecreaseVolumeBilateral:
                        return true;

                    case UserControlFunction.IncreaseAndDecreaseVolumeDevice2:
                    case UserControlFunction.IncreaseVolumeDevice1DecreaseVolumeDevice2:
                        return (ParentInstrument.Side == Zenrovio.Dormerex.Audiology.Side.Right);

                    case UserControlFunction.IncreaseVolumeBilateral:
                    case UserControlFunction.IncreaseAndDecreaseVolumeBilateral:
                        return (ParentInstrument.Side == Zenrovio.Dormerex.Audiology.Side.Left);

                    case UserControlFunction.Bicros2:
                        return (ParentInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Left);

                    case UserControlFunction.Bicros:
                        return (ParentInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Right);

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Matches the m_name of HIAGestureExtendedPressE2E, whose GestureAdjustmentName points
        /// back to this adjustment's name.
        /// </summary>
        protected override string E2EAdjustmentName
        {
            get { return "GestureExtendedPressE2E"; }
        }
    }
}

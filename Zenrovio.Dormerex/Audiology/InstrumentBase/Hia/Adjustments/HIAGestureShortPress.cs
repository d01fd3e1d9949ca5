/*
 * Short-press gesture adjustment whose direction properties map the selected user-control function
 * to raising or lowering volume on this instrument. Device1 functions keep their sign, but the
 * Device2 volume functions count with the opposite sign, so DecreaseVolumeDevice2 reads as an
 * increase here.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public abstract class HIAGestureShortPress : HIAGestureAdjustment
	{
		protected HIAGestureShortPress() : base(AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Single_Pressure_PerformanceList_Title))
		{
			m_name = "GestureShortPress";
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Single_Pressure_ToolTip_Title);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Gesture_HIA_Single_Pressure_Undo_Title);
		}

		/// <summary>
		/// Matches the m_name of HIAGestureShortPressE2E, the toggle paired with this gesture.
		/// </summary>
		protected override string E2EAdjustmentName
		{
			get { return "GestureShortPressE2E"; }
		}
		
		public override bool IsDirectionIncrease
		{
			get
			{
				// For example, IncreaseVolumeDevice2 returns false here and true from
				// IsDirectionDecrease, the reverse of HIAGestureExtendedPress. The side and BiCROS
				// cases are the same as in that class.
				switch (PositionAsUserControlFunction)
				{
					case UserControlFunction.IncreaseVolumeDevice1:
					case UserControlFunction.DecreaseVolumeDevice2:
					case UserControlFunction.IncreaseVolumeDevice1NextMemoryDevice2:
					case UserControlFunction.DecreaseVolumeDevice2NextMemoryDevice1:
						return true;

					case UserControlFunction.IncreaseVolumeBilateral:
					case UserControlFunction.IncreaseAndDecreaseVolumeBilateral:
						return (ParentInstrument.Side == Zenrovio.Dormerex.Audiology.Side.Right);

					case UserControlFunction.IncreaseAndDecreaseVolumeDevice2:
					case UserControlFunction.IncreaseVolumeDevice1DecreaseVolumeDevice2:
						return (ParentInstrument.Side == Zenrovio.Dormerex.Audiology.Side.Left);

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
				// DecreaseVolumeBilateral is a decrease on either side and never an increase. The
				// other side-dependent and BiCROS cases mirror IsDirectionIncrease, so a Left or
				// Right instrument gets exactly one direction for each of them.
				switch (PositionAsUserControlFunction)
				{
					case UserControlFunction.DecreaseVolumeDevice1:
					case UserControlFunction.IncreaseVolumeDevice2:
					case UserControlFunction.DecreaseVolumeDevice1NextMemoryDevice2:
					case UserControlFunction.IncreaseVolumeDevice2NextMemoryDevice1:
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
	}
}

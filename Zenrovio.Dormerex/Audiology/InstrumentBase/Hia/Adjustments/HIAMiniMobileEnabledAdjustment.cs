/*
 * Mini Mobile enable switch built on the remote-mic enable adjustment. It keeps its state in the
 * MiniMobileEnabled flag of the fitting data. It forwards auto-streaming sync to the
 * AutoStreamingEnabled adjustment, tagged as the MiniMobile streamer. It also reports whether the
 * cell-phone/entertainment or remote-mic streamer is switched on.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIAMiniMobileEnabledAdjustment : HIARemoteMicEnabledAdjustment
	{
		public HIAMiniMobileEnabledAdjustment()
		{
			m_name = "MiniMobileEnabled";
			m_undoTextType = UndoTextType.AdjustmentNoModuleUpdate;
			// Tooltips libraries should be updated.
			m_ToolTipTextBase = AudiologyTranslator.GetString( AudiologyStringKeys.MiniMobileEnabledToolTipString );
			m_undoText = AudiologyTranslator.GetString( AudiologyStringKeys.MiniMobileEnabledUndoString );
		}


		// Setting in FittingMDA for direct access
		protected override bool FittingMDABitValue
		{
			get { return GetFittingMDA().MiniMobileEnabled; }
			set { GetFittingMDA().MiniMobileEnabled = value; }
		}


		protected override void SyncAutoStreamerEnabled( HIAInstrument hiaInstrument, bool turnOn )
		{
			// If the AutoStreamingEnabled adjustment is missing or of another type, the as-cast
			// yields null and the sync call is skipped.
			var autoStreamingEnabledAdjustment =
				hiaInstrument.Adjustments["AutoStreamingEnabled"] as HIAAutoStreamingEnabledAdjustment;
			autoStreamingEnabledAdjustment?.SyncAutoStreamerEnabled( hiaInstrument,
					HIAAutoStreamingEnabledAdjustment.AudioStreamers.MiniMobile, turnOn );
		}


		protected override bool AreOtherPerMemoryMicrophoneStreamersEnabled()
		{
			// Check if other per-memory microphone streamers are enabled
			IPositionAdjustment cpedEnabled =
				ParentInstrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"];
			IInstrumentAdjustment remoteMicEnabled = ParentInstrument.Adjustments["RemoteMicEnabled"];

			// A missing adjustment counts as off: a null cpedEnabled makes the lifted comparison
			// false, and remoteMicEnabled is null-checked.
			return cpedEnabled?.Position == 1 || (remoteMicEnabled != null
				&& remoteMicEnabled.Position == 1);
		}
	}
}

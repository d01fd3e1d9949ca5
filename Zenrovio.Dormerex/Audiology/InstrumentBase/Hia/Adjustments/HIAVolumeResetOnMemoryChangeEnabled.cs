/*
 * Instrument-wide adjustment that mirrors the global VOLUME_CONTROL_MAINTAIN_ON_MEMORY_CHANGE
 * parameter through its taper. Internal and external position changes take the same path: they
 * write the taper value at the new position to the parameter and refresh the performance string.
 * Syncing reads the parameter back, maps it to a taper position and reconciles it with the current
 * position. OnParentSet loads m_taper and must run before any position change or sync.
 */
using System.Text;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIAVolumeResetOnMemoryChangeEnabled : HIAInstrumentAdjustmentBase
	{
		public HIAVolumeResetOnMemoryChangeEnabled()
		{
			m_name = "VolumeResetOnMemoryChangeEnabled";
			m_ToolTipTextBase = AudiologyTranslator.GetString( AudiologyStringKeys.VolumeResetOnMemoryChangeEnabledToolTipString );
			m_undoText = AudiologyTranslator.GetString( AudiologyStringKeys.VolumeResetOnMemoryChangeEnabledUndoString );
			m_undoTextType = UndoTextType.Adjustment;
		}


		protected override void OnParentSet()
		{
			m_taper = ( (HIAInstrument)m_parentInstrument ).TaperLookup.GetAdjustmentTaper( m_name );
		}


		protected override void OnSetPositionInternally( AdjustmentPositionChangeAttemptedEventArgs e )
		{
			ChangeThingsThatAffectMyself( e );
		}


		protected override void OnSetPositionExternally( AdjustmentPositionChangeAttemptedEventArgs e )
		{
			ChangeThingsThatAffectMyself( e );
		}


		/// <summary>
		/// Reconciles the firmware value with the current position: keep the position, move it
		/// without writing parameters (trusted), or move it through the normal setter (untrusted).
		/// </summary>
		protected override void OnSyncPositionWithParameters( bool trusted )
		{
			var hiaInstrument = (HIAInstrument)ParentInstrument;

			double curDelta = (double)Value;
			double bigNum = hiaInstrument.GetParamValue( MemoryTypeID.GLOBAL,
				ParamIdentifier.VOLUME_CONTROL_MAINTAIN_ON_MEMORY_CHANGE );
			int oldPosition = Position;
			int newTaperPosition = Taper.FindNearestPositionForValue( bigNum );
			// The position is unchanged, but when the source is untrusted and Value differs from
			// the firmware value, the taper value for this position is written back.
			if( oldPosition == newTaperPosition )
			{
				// Icon Airaudlog read write issue.
				if( !trusted && curDelta != bigNum )
				{
					var e = new AdjustmentPositionChangeAttemptedEventArgs( oldPosition,
						newTaperPosition, newTaperPosition );
					OnSetPositionInternally( e );
				}
			}
			else if( trusted ) // Called with external parameters valid
			{
				SetPositionInternallyWithoutParameterChanges( newTaperPosition );
				CalculateAndSetPerformanceString( newTaperPosition );
			}
			else
			{
				SetPositionInternally( newTaperPosition );
			}
		}


		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.Feature; }
		}


		private void ChangeThingsThatAffectMyself( AdjustmentPositionChangeAttemptedEventArgs e )
		{
			// Calculate value from taper
			var instrument = (HIAInstrument)ParentInstrument;

			// e.NewPosition must index within m_taper, which OnParentSet loaded.
			double tapperValueAtIndex = m_taper[e.NewPosition];
			instrument.SetParamValue( MemoryTypeID.GLOBAL,
				ParamIdentifier.VOLUME_CONTROL_MAINTAIN_ON_MEMORY_CHANGE,
				tapperValueAtIndex );

			CalculateAndSetPerformanceString( e.NewPosition );
		}


		protected void CalculateAndSetPerformanceString( int position )
		{
			// The performance string list is built once per instance and then indexed by position,
			// so position must lie within it.
			if( !m_performanceListFilled )
			{
				m_performanceStringList = ( (HIAInstrument)m_parentInstrument ).TaperLookup.FillPerformanceStringList( Name, Taper );
				m_performanceListFilled = true;
			}
			SetPerformanceString( m_performanceStringList[position] );
		}
	}
}

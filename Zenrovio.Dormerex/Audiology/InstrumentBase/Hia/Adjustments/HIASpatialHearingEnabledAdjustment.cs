using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments {
	/// <summary>
	/// Per-memory spatial hearing switch. The position is 0 or 1 and indexes the taper directly.
	/// </summary>
	public class HIASpatialHearingEnabledAdjustment : HIAMemoryAdjustmentBase {

		public HIASpatialHearingEnabledAdjustment() {
			m_name = "SpatialHearingEnabled";
			m_ToolTipTextBase =
				AudiologyTranslator.GetString( AudiologyStringKeys.SpatialHearingEnabledAdjustmenToolTipString );
			m_undoText =
				AudiologyTranslator.GetString( AudiologyStringKeys.SpatialHearingEnabledAdjustmenUndoString );
		}

		protected override void OnParentSet() {
			m_taper = ( (HIAInstrument)m_parentInstrument ).TaperLookup.GetAdjustmentTaper( m_name );
		}

		protected override void OnSetPositionInternally( AdjustmentPositionChangeAttemptedEventArgs e ) {
			ChangeThingsThatAffectMyself( e );
		}

		protected override void OnSetPositionExternally( AdjustmentPositionChangeAttemptedEventArgs e ) {
			ChangeThingsThatAffectMyself( e );
			ChangeThingsThatAffectOtherAdjustments( e );
		}


		protected override void OnSyncPositionWithParameters( bool trusted ) {
			HIAInstrument hiaInstrument = (HIAInstrument)m_parentInstrument;
			double existingValue = Value;
			int oldPosition = Position;

			int value;
			// The adjustment may be enabled based on feature level.
			if( CommonAdjustmentFunctions.Tesla.DoesCurrentInstrumentStateSupportSpatialHearing( m_parentInstrument,
					ParentMemory.MemoryIndex ) ) {
				MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory( ParentMemory.MemoryIndex );
				// Any device value other than exactly 1 reads as off.
				value = hiaInstrument.GetParamValue( firmwareMemory,
					Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.GENERIC_MEMORY_PARAM_SPATIAL_HEARING_ENABLED ) == 1
					? 1
					: 0;
				SetEnabled( true );
			} else {
				// Unsupported states force position 0 and disable the control, whatever the device
				// holds.
				value = 0;
				SetEnabled( false );
			}
			double newValue = m_taper[value];

			if( oldPosition == value ) {
				if( !trusted && existingValue != newValue ) {
					var e = new AdjustmentPositionChangeAttemptedEventArgs( oldPosition,
						value, value );
					OnSetPositionInternally( e );
				}
			} else if( trusted ) {
				SetPositionInternallyWithoutParameterChanges( value );
			} else {
				SetPositionInternally( value );
			}
			// Runs on every branch, so the text is refreshed even when the position is unchanged.
			CalculateAndSetPerformanceString( value );
		}


		public override AdjustmentType AdjustmentType {
			get { return AdjustmentType.Feature; }
		}


		private void ChangeThingsThatAffectMyself( AdjustmentPositionChangeAttemptedEventArgs e ) {
			// Calculate value from taper
			var instrument = (HIAInstrument)ParentMemory.ParentInstrument;
			Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID firmwareMemory =
				CommonAdjustmentFunctions.GetFirmwareMemory( ParentMemory.MemoryIndex );

			// Forcing both the field and the event args to 0 makes the write below always turn the
			// feature off when it is unsupported.
			if( !CommonAdjustmentFunctions.Tesla.DoesCurrentInstrumentStateSupportSpatialHearing(
				m_parentInstrument, ParentMemory.MemoryIndex ) ) {
				m_position = 0;
				e.NewPosition = 0;
			}

			double taperValueAtIndex = m_taper[e.NewPosition];
			instrument.SetParamValue( firmwareMemory,
				Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.GENERIC_MEMORY_PARAM_SPATIAL_HEARING_ENABLED,
				taperValueAtIndex );

			CalculateAndSetPerformanceString( e.NewPosition );
		}


		private void ChangeThingsThatAffectOtherAdjustments( AdjustmentPositionChangeAttemptedEventArgs e ) {
			// Spatial Hearing is independent of current Memory Compatibility state
			if( m_position != e.OldPosition ) {
				ParentMemory.UpdateThresholds( ParentMemory.MemoryEnvironment );

				// Adjust the gain settings in the SSP target region (4~7kHz)
				// so that the SSP on/off behavior is as close as possible for all situations.
				UpdateGainSettingsInSHATargetRegion( m_position == 1 );

				m_parentInstrument.Model.OnSpatialHearingChanged( ParentMemory.MemoryIndex );
			}

			// Per the ASD suggestion this supercedes the Frequency Translation.
			IMemoryAdjustment adj = ParentMemory?.Adjustments["FrequencyTranslationEnabled"];
			// Turning spatial hearing on switches off frequency translation in this memory.
			// Turning it off leaves frequency translation alone.
			if( e.NewPosition == 1 && adj != null ) {
				adj.Position = 0;
			}
		}


		/// <summary>
		/// Adjust the gain settings in the SSP target region (4~7kHz)
		/// so that the SSP on/off behavior is as close as possible for all situations.
		/// </summary>
		public void UpdateGainSettingsInSHATargetRegion( bool shaOn ) {
			Curve shaOffsets =
				new CurveData().GetSpatialHearingOffsets( m_parentInstrument.Model.GetAudiologyMetadata(),
					m_parentInstrument.Model.FrequencySetProvider.CurveFrequencies );

			// Only bands from 4 to 7 kHz inclusive are shifted.
			foreach( Band band in ParentMemory.Bands.Where( b => b.DisplayFrequency >= 4000 && b.DisplayFrequency <= 7000 ) ) {
				int offsetAdjust =
					(int)Math.Round( shaOffsets.InterpolateToFrequency( band.DisplayFrequency ) ) / 2;
				if( shaOn ) {
					offsetAdjust = -offsetAdjust;
				}
				// Reset the fine tuning position to take account of the current SHA state.
				IFineTuningAdjustment fineTuning = band.FineTuningAdjustment;
				fineTuning.Position += offsetAdjust;
			}
		}


		/// <summary>
		/// Ensures that the SHA is off when the instrument doesn't support SHA.
		/// </summary>
		public void DetermineEnabledStateAndPosition( MemoryEnvironment memoryEnvironment ) {
			if( CommonAdjustmentFunctions.Tesla.DoesCurrentInstrumentStateSupportSpatialHearing( m_parentInstrument, memoryEnvironment ) ) {
				SetEnabled( true );
			} else {
				// Position goes to 0 before disabling, so the feature is off in firmware while the
				// control is greyed out.
				SetPositionInternally( 0 );
				SetEnabled( false );
			}

			m_parentInstrument.Model.OnSpatialHearingEnabledChanged( ParentMemory.MemoryIndex );
		}


		protected void CalculateAndSetPerformanceString( int position ) {
			if( !m_performanceListFilled ) {
				m_performanceStringList =
					( (HIAInstrument)m_parentInstrument ).TaperLookup.FillPerformanceStringList( Name, Taper );
				m_performanceListFilled = true;
			}
			SetPerformanceString( m_performanceStringList[position] );
		}

	}
}

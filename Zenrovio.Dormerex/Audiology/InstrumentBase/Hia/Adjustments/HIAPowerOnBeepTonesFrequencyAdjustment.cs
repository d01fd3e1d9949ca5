using System;
using System.Collections.Generic;
using System.Linq;

using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Power-on beep frequency or speech cue adjustment; it also reports which CROS device types it
    /// applies to.
    /// </summary>
    public class HIAPowerOnBeepTonesFrequencyAdjustment : HIABeepTonesFrequencyAdjustmentBase, ICrosBiCrosAdjustment
     {
        public HIAPowerOnBeepTonesFrequencyAdjustment()
        {
            m_name = "PowerOnBeepTonesFrequency";

            m_chanIndexFirmwareParameter = ParamIdentifier.PIDPowerOnBeepChannelIndex;
            m_frequencyFirmwareParameter = ParamIdentifier.PIDPowerOnBeepIndex;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.PIDPowerOnBeepDbspl;
            m_asToneParameter = ParamIdentifier.PIDPowerOnBeepAsTone;
            m_speechIndexParameter = ParamIdentifier.PIDPowerOnBeepCueIndex;
            m_speechLevelParameter = ParamIdentifierAcoustic.PIDPowerOnBeepCueDbspl;
            m_indicatorLevelAdjustmentName = "PowerOnBeepTonesLevel";
            m_indicatorAlertAdjustmentName = "PowerOnBeepTonesAlert";

            // Position used when a taper rebuild leaves the current position past the end of the
            // new taper.
            m_defaultFrequencyPosition                  = 3;
            m_positionsForVoice                         = new List<bool>();

        }

        protected override void OnParentSet()
        {
            // this will generate an exception if this adjustment doesn't have a taper
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            // get a lista of unique performance strings based on the adjustment taper
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
            // Index 0 is read right after filling, so this relies on the taper yielding at least
            // one performance string.
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;

            m_positionsForVoice.Clear();
            // A taper with a single position leaves nothing to choose, so the adjustment is
            // disabled.
            SetEnabled(Taper.Count > 1);
            // One flag per taper position; UpdateTaper later appends true entries for voice
            // phrases, so the list stays the same length as the taper.
            for (int i = 0; (i < Taper.Count); ++i)
            {
                // pre populate m_positionsForVoice with false
                // This is so all long running code doesn't have to occur in the taper but just when ever call UpdateTaper occurs
                m_positionsForVoice.Add(false);
            }
        }

    
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
           
            // Current state is captured first so it can be compared against the firmware-derived
            // state below.
            double currentValue = Value;
            double newValue = Double.MinValue;

            int currentPosition = Position;
            int newPosition = Int32.MinValue;
            
            if (m_adjustmentSupportsFrequencies)
            {
              // When a level parameter exists, the firmware frequency is the source of truth;
              // otherwise the adjustment keeps its own Value.
              if (m_acousticLevelFirmwareParameter != ParamIdentifierAcoustic.None)
              {
                // If the level is set by a parameter then 
                // the frequency is what is on the firmware.
                newValue = hiaInstrument.GetParamValue(MemoryTypeID.MTInstrument, m_frequencyFirmwareParameter);
              }
              else
              {
                // The level is not set by a parameter
                // so get the frequency from this adjustment's Value
                newValue = currentValue;
              }

              // Get the position determined by the above Value
              newPosition = Taper.FindNearestPositionForValue(newValue);
            }
            else
            {
              // Only instruments that define the as-tone parameter are synced here; otherwise
              // newPosition stays Int32.MinValue.
              if (hiaInstrument.GetParamDefinition(MemoryTypeID.MTInstrument, m_asToneParameter, 0) != null)
              {
                if (hiaInstrument.GetParamValue(MemoryTypeID.MTInstrument, m_asToneParameter, 0) == 0)
                {
                  newValue = hiaInstrument.GetParamValue(MemoryTypeID.MTInstrument, m_speechIndexParameter, 0);
                  // A zero as-tone flag means speech cue: the value is the cue index, and the
                  // position is the one nearest that cue index.
                  newPosition = Taper.FindNearestPositionForValue(newValue);
                }
                else
                {
                  newValue = hiaInstrument.GetParamValue(MemoryTypeID.MTInstrument, m_frequencyFirmwareParameter);
                  newPosition = Taper.FindNearestPositionForValue(newValue);
                }
              }
            }
   
            // If positions are the same no change is needed
            if (currentPosition == newPosition)
            {
                // If Value is different we need to reset Value clearing pending location
                if (!trusted && (currentValue != newValue))
                {
                    // Reset value for this adjustment
                    bool suppressStatus = m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents;
                    // Position-change events are muted while resetting, and the caller's previous
                    // flag is restored afterwards.
                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = true;
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, newPosition, newPosition));
                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = suppressStatus;;
                }
            }
            else
            {
                // The parameters have changed since the Value was last
                // updated, so update the Value
                if (trusted)
                {
                    bool suppressStatus = m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents;
                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = true;
                    // The trusted path moves the position without writing parameters back to the
                    // instrument, then refreshes the display string itself.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = suppressStatus;;
                    return;
                }
                else
                {
                    bool suppressStatus = m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents;
                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = true;
                    base.SetPositionInternally(newPosition);
                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = suppressStatus;;
                }
            }
        }

        /// <summary>
        /// Rebuilds the taper from the lookup, then appends one position per voice phrase, with
        /// each phrase's Index as the taper value.
        /// </summary>
        public override void UpdateTaper(List<VoiceSetPhrase> data)
        {
            // this will generate an exception if this adjustment doesn't have a taper
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            m_positionsForVoice.Clear();
            for (int i = 0; (i < Taper.Count); ++i)
            {
                // pre populate m_positionsForVoice with false
                // This is so all long running code doesn't have to occur in the taper but just when ever call UpdateTaper occurs
                m_positionsForVoice.Add(false);
            }

            // With no phrases, the performance strings come from the taper alone and frequency
            // support is left unchanged.
            if (data.Count <= 0)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, Taper);
            }
            else
            {
                string[] performanceStrs = new string[data.Count];
                int j = 0;
                
                foreach (VoiceSetPhrase voiceSetPhrase in data)
                {
                    // Each phrase adds a taper entry and a true voice flag at the same index, so
                    // both lists grow together.
                    Taper.Add(voiceSetPhrase.Index);
                    m_positionsForVoice.Add(true);

                    performanceStrs[j] = voiceSetPhrase.Text;
                    ++j;
                }

                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, performanceStrs, Taper);
                m_ToolTipList = m_performanceStringList;
                // Once voice phrases are loaded, the sync method reads from the as-tone and speech
                // parameters instead of the frequency path.
                m_adjustmentSupportsFrequencies = false;

                m_performanceListFilled = true;
            }


            // if the current position is outside the range of the positions allowed by the new taper, then bump us if necessary
            if (m_position >= Taper.Count)
            {
                // Example: if the new taper has 3 positions and the current position is 5, the
                // position falls back to the default of 3.
                SetPositionInternally(m_defaultFrequencyPosition);
            }

            OnTaperChanged(EventArgs.Empty);
        }

        #region ICrosBiCrosAdjustment Members


        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get
            {
                return new[] { CrosBiCrosDeviceType.ReceiverInTheCanalCROS, CrosBiCrosDeviceType.StreamCROSTypeIIa };
            }
        }

        #endregion
    }
}

/*
 * Extends the DRVC step-size adjustment for instruments where the step size depends on the volume
 * control setup and feeds a reserve gain adjustment. StartFunctioningLikeDRUC and
 * StopFunctioningLikeDRUC switch the taper and enabled state between rotary-VC and normal
 * behaviour; each reloads the taper, rebuilds the performance strings and raises a taper change.
 * When the fitting data does not report a digital rotary VC, syncing derives the position from the
 * DigitalVCRange position instead of from firmware. External changes push the new step size into
 * ReserveGain and re-place its position.
 */
using System;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAVolumeControlStepSizeAdjustment : HIAVolumeControlStepSizeForDRVCAdjustment, IFunctionLikeDRUC, ISetEnablePropertyExternally
    {
        /// <summary>
        /// Constructor for the HIAVolumeControlStepSize class.
        /// </summary>
        public HIAVolumeControlStepSizeAdjustment()
        {
            this.m_reverseUndoSuffix = true;
        }

        #region IFunctionLikeDRUC Members

        /// <summary>
        /// Order matters: the taper is reloaded by AdjustmentTaperName before
        /// m_performanceListFilled is cleared, so the list is rebuilt from the new taper. Unlike
        /// StopFunctioningLikeDRUC, this method also makes the rebuilt list the tooltip list.
        /// </summary>
        public void StartFunctioningLikeDRUC(int newPosition)
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(AdjustmentTaperName);
            m_position = newPosition;

            UpdateEnabledState();

            m_performanceListFilled = false;
            CalculateAndSetPerformanceString(m_position);
            m_ToolTipList = m_performanceStringList;

            this.OnTaperChanged(EventArgs.Empty);
        }

        public void StopFunctioningLikeDRUC(int newPosition)
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(AdjustmentTaperName);
            m_position = newPosition;

            UpdateEnabledState();

            m_performanceListFilled = false;
            CalculateAndSetPerformanceString(m_position);

            this.OnTaperChanged(EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// A fitting that functions like a digital rotary VC always disables the adjustment.
        /// Otherwise the enabled state follows whether any volume control is enabled, subject to
        /// the overrides in Enable.
        /// </summary>
        protected virtual void UpdateEnabledState()
        {
            if (this.m_parentInstrument.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)m_parentInstrument.FittingMDA).FunctionsLikeDigitalRotaryVC)
            {
                this.Enable(false);
            }
            else
            {
                this.Enable(ParentInstrument.VolumeControlManager.IsAnyVolumeControlEnabled);
            }
        }

        #region IInstrumentAdjustment Members

        /// <summary>
        /// With a rotary-VC fitting the base sync is used. Otherwise the position comes from
        /// DigitalVCRange: 0 and 1 give 0, while 2, 3 or any other value give 1. For example, a
        /// range at 3 sets position 1 and sets ReserveGain.StepSize to the taper value at 1
        /// converted to int. m_position is assigned directly, so no parameter write or event
        /// follows, and both named adjustments must exist as the cast types.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            if (this.m_parentInstrument.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)m_parentInstrument.FittingMDA).FunctionsLikeDigitalRotaryVC)
            {
                base.OnSyncPositionWithParameters(trusted);
            }
            else
            {
                HIAAdjustmentBase volumeControlRange = this.ParentInstrument.Adjustments["DigitalVCRange"] as HIAAdjustmentBase;
                HIAReserveGainAdjustment reserveGain = this.ParentInstrument.Adjustments["ReserveGain"] as HIAReserveGainAdjustment;

                switch (volumeControlRange.Position)
                {
                    case 0: //Driver VC Off
                    case 1: //Driver VC On
                        m_position = 0;
                        break;
                    case 2: //Acoustic VC Off
                    case 3: //Acoustic VC On
                    default:
                        m_position = 1;
                        break;
                }

                reserveGain.StepSize = Convert.ToInt32(this.Taper[m_position]);
                CalculateAndSetPerformanceString(m_position);

                this.UpdateEnabledState();
            }
        }

        /// <summary>
        /// Loads the taper named by AdjustmentTaperName in place of the base's fixed DRVC taper,
        /// then sets the enabled state from the current fitting.
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(AdjustmentTaperName);
            CalculateAndSetPerformanceString(m_position);
            this.UpdateEnabledState();
        }
        #endregion

        /// <summary>
        /// Re-evaluates the enabled state after every position change, since the base only stores
        /// the position and its text.
        /// </summary>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            base.ChangeThingsThatAffectMyself(e);
            this.UpdateEnabledState();
        }


        /// <summary>
        /// Requires ReserveGain, and does nothing when the step size is unchanged. A new size of 2
        /// moves reserve gain position 1 to 2 and re-applies any other position; a size of 4
        /// re-applies the current position; any other size throws NotSupportedException. StepSize
        /// is set before the re-apply, so reserve gain's internal set runs with the new size.
        /// </summary>
        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAReserveGainAdjustment reserveGain = this.ParentInstrument.Adjustments["ReserveGain"] as HIAReserveGainAdjustment;

            if (reserveGain == null)
            {
                throw new AudiologyException(@"HIAVolumeControlStepSize adjustment expects to access the HIAReserveGain adjustment on the instrument.");
            }

            // Convert.ToInt32 rounds a taper value to the nearest integer, with halves going to
            // the even one.
            int iNewStepSize = Convert.ToInt32(this.Taper[e.NewPosition]);

            if (iNewStepSize != reserveGain.StepSize)
            {
                reserveGain.StepSize = iNewStepSize;

                int iOldPositionReserveGain = reserveGain.Position;

                if (iNewStepSize == 2)
                {
                    switch (iOldPositionReserveGain)
                    {
                        case 1:
                            reserveGain.SetPositionInternally(2);
                            break;
                        case 0:
                        default:
                            reserveGain.SetPositionInternally(iOldPositionReserveGain);
                            break;
                    }
                }
                else if (iNewStepSize == 4)
                {
                    reserveGain.SetPositionInternally(iOldPositionReserveGain);
                }
                else
                {
                    throw new NotSupportedException();
                }

                // Clear the volume indicators cache without raise an 'externally set' event because there
                // is no way to determine if the user made this change or not.
                reserveGain.SetPositionAndRaiseEventOnly_ForAlternatePositionSettingOnly(new AdjustmentPositionChangeAttemptedEventArgs(iOldPositionReserveGain, reserveGain.Position, reserveGain.Position));
                CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForVolumeIndicators(this.ParentInstrument, true, false);
            }
        }

        /// <summary>
        /// Support for an acoustic volume control overrides a disable request and keeps the
        /// adjustment enabled. Failing that, a rotary-VC fitting forces it disabled, even on an
        /// enable request. Otherwise the request is applied as given.
        /// </summary>
        public void Enable(bool enable)
        {
            if (!enable && (this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AdjustmentAcousticVolumeControl) ||
                    this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AdjustmentAcousticUserVolumeControl)))
            {
                this.SetEnabled(true);
            }
            else if (this.m_parentInstrument.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)this.m_parentInstrument.FittingMDA).FunctionsLikeDigitalRotaryVC)
            {
                this.SetEnabled(false);
            }
            else
            {
                this.SetEnabled(enable);
            }
        }
    }
}

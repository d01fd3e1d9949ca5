/*
 * Derives the remote control enabled position, 0 or 1, from the fitting data's wireless remote
 * style, with a rule that depends on the firmware version. It mirrors each externally set position
 * into the instrument's remote control feature and exposes a fixed pairing address prefix.
 */
using System;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    public class OpalRemoteControlEnabledAdjustment : RemoteControlEnabledAdjustmentBase, IPairingAddressPrefix
    {
        public OpalRemoteControlEnabledAdjustment()
            : base()
        {
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ToolTip_EnablingTheRemoteControl);
        }

        /// <summary>
        /// Never reassigned here, so Prefix always returns this initial value.
        /// </summary>
        private String m_PairingAddressPrefix = "3E";

        protected override double GetNewValueFromParameters()
        {
            // Every branch below assigns ret, so the initial value is never returned.
            double ret = Double.MaxValue;

            IFittingMdaV2 fittingMda = (IFittingMdaV2)ParentInstrument.FittingMDA;
            // On Evanston-or-higher firmware, only PairedWirelessRemote gives 1. InstrumentRemote
            // gives 0 regardless of the feature flag.
            if (InstrumentBase.Hia.HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(ParentInstrument))
            {
                if (fittingMda.WirelessRemoteStyle == WirelessRemoteStyle.PairedWirelessRemote)
                {
                    ret = 1;
                }
                else
                {
                    ret = 0;
                }
            }
            else
            {
                // On older firmware, the InstrumentRemote style follows the remote control
                // feature's IsEnabled flag.
                if (fittingMda.WirelessRemoteStyle == WirelessRemoteStyle.InstrumentRemote)
                {
                    ret = this.ParentInstrument.InstrumentRemoteControlFeature.IsEnabled ? 1 : 0;
                }
                else if (fittingMda.WirelessRemoteStyle == WirelessRemoteStyle.PairedWirelessRemote)
                {
                    ret = 1;
                }
                else
                {
                    ret = 0;
                }
            }

            return ret;
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            base.ChangeThingsThatAffectOtherAdjustments(e);
            // Position 1 turns the feature on and any other position turns it off. On older
            // firmware with InstrumentRemote, this is the flag that GetNewValueFromParameters
            // reads back.
            ParentInstrument.InstrumentRemoteControlFeature.IsEnabled = e.NewPosition == 1;
        }

        #region IPairingAddressPrefix Members
        public string Prefix
        {
            get { return m_PairingAddressPrefix; }
        }
        #endregion
    }
}

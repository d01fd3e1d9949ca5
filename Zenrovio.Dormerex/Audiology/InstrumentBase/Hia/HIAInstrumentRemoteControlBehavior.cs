/*
 * Exposes remote control pairing for an HIA instrument by mapping the enabled and paired states
 * onto one wireless address, which is read and written through delegates supplied at construction.
 * Two values are reserved: DisabledAddress means off, BroadcastAddress means on but unpaired, and
 * any other address means paired.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class HIAInstrumentRemoteControlBehavior : Zenrovio.Dormerex.Audiology.Instrument.InstrumentRemoteControlBehavior
    {
        public static readonly int DisabledAddress = 0;
        public static readonly int BroadcastAddress = 4194051;
        
        private Action<HIAWirelessAddress> addressSetter;
        private Func<HIAWirelessAddress> addressGetter;
        private Func<HIAWirelessAddress> addressWhenUnpaired;
        
        /// <summary>
        /// Every read calls the getter, so nothing is cached. The setter skips the current value
        /// and both reserved values; IsEnabled is what writes those.
        /// </summary>
        public override int RemoteControlAddress
        {
            get { return addressGetter.Invoke().Value; }
            set
            {
                if (value != RemoteControlAddress && value != DisabledAddress && value != BroadcastAddress)
                {
                    addressSetter.Invoke(new HIAWirelessAddress(value));
                }
            }
        }

        public override bool IsPairedWithRemoteControl
        {
            get
            {
                return RemoteControlAddress != HIAInstrumentRemoteControlBehavior.DisabledAddress
                    && (RemoteControlAddress != HIAInstrumentRemoteControlBehavior.BroadcastAddress);
            }
        }

        public override bool IsEnabled
        {
            get { return RemoteControlAddress != DisabledAddress; }
            set
            {
                // Enabling writes BroadcastAddress and disabling writes DisabledAddress, but only
                // on an actual change, so enabling an already paired instrument keeps its paired
                // address.
                int newAddress = value ? BroadcastAddress : DisabledAddress;
                if (value != IsEnabled)
                {
                    addressSetter.Invoke(new HIAWirelessAddress(newAddress));
                }
            }
        }
        
        public override void UnpairFromRemoteControl()
        {
            // Writes whatever address the unpaired delegate returns, and skips the write when the
            // instrument already holds that address.
            var unpairedAddress = addressWhenUnpaired.Invoke();
            if (RemoteControlAddress != (unpairedAddress).Value)
            {
                addressSetter.Invoke(unpairedAddress);
            }
        }
        
        public HIAInstrumentRemoteControlBehavior(Func<HIAWirelessAddress> addressGetter, Action<HIAWirelessAddress> addressSetter, Func<HIAWirelessAddress> addressWhenUnpaired)
        {
            this.addressGetter = addressGetter;
            this.addressSetter = addressSetter;
            this.addressWhenUnpaired = addressWhenUnpaired;
        }
    }
}

using System;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This class implements the Null Object Pattern for devices that do not have the intelligence
    /// to handle this behavior. Instead of checking for null, the programmer may always check "if there was a failure".
    /// </summary>
    /// <seealso cref="InstrumentRemoteControlBehavior" />
    public class IncapableInstrumentRemoteControlBehavior : InstrumentRemoteControlBehavior
    {
        /// <summary>
        /// Common instance shared by all legacy devices.
        /// </summary>
        public static readonly IncapableInstrumentRemoteControlBehavior Common = new IncapableInstrumentRemoteControlBehavior();

        /// <summary>Gets or sets the remote control address.</summary>
        /// <value>The remote control address.</value>
        /// <exception cref="AudiologyException">This instrument does not support wireless configuration.</exception>
        public override int RemoteControlAddress
        {
            // Every member throws the same AudiologyException, so callers must catch that
            // exception instead of testing for null. The single Common instance can be shared
            // because the class holds no state.
            get { throw new AudiologyException("This instrument does not support wireless configuration.".ToString(CultureInfo.InvariantCulture)); }
            set { throw new AudiologyException("This instrument does not support wireless configuration.".ToString(CultureInfo.InvariantCulture)); }
        }

        /// <summary>Gets a value indicating whether this instance is paired with remote control.</summary>
        /// <value>
        ///   <c>true</c> if this instance is paired with remote control; otherwise, <c>false</c>.
        /// </value>
        /// <exception cref="AudiologyException">This instrument does not support wireless configuration.</exception>
        public override bool IsPairedWithRemoteControl
        {
            // Even a query such as pairing status throws instead of returning false.
            get { throw new AudiologyException("This instrument does not support wireless configuration.".ToString(CultureInfo.InvariantCulture)); }
        }

        /// <summary>Gets or sets a value indicating whether this instance is enabled.</summary>
        /// <value>
        ///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        /// <exception cref="AudiologyException">This instrument does not support wireless configuration.</exception>
        public override bool IsEnabled
        {
            get { throw new AudiologyException("This instrument does not support wireless configuration.".ToString(CultureInfo.InvariantCulture)); }
            set { throw new AudiologyException("This instrument does not support wireless configuration.".ToString(CultureInfo.InvariantCulture)); }
        }

        /// <exception cref="AudiologyException">This instrument does not support wireless configuration.</exception>
        public override void UnpairFromRemoteControl()
        {
            // Unpairing also throws instead of acting as a silent no-op.
            throw new AudiologyException("This instrument does not support wireless configuration.".ToString(CultureInfo.InvariantCulture));
        }
    }
}

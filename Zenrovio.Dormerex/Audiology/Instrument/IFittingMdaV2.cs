using Zenrovio.Dormerex.Audiology.Definition;


namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Fitting MDA v2 interface
    /// </summary>
    public interface IFittingMdaV2 : IFittingMdaV1
    {
        /// <summary>
        /// Patient name stored with the fitting record.
        /// </summary>
        string PatientName { get; set; }

        /// <summary>
        /// DisplayPair and PushButtonMixed are stored as integer codes.
        /// </summary>
        int DisplayPair { get; set; }

        int PushButtonMixed { get; set; }

        /// <summary>
        /// Makes the volume control behave like a digital rotary control.
        /// </summary>
        bool FunctionsLikeDigitalRotaryVC { get; set; }

        /// <summary>
        /// Type and style of the wireless remote, stored with the fit.
        /// </summary>
        WirelessRemoteType WirelessRemoteType { get; set; }

        WirelessRemoteStyle WirelessRemoteStyle { get; set; }

        /// <summary>
        /// Level at which auto acclimatization starts.
        /// </summary>
        AutoAcclimatizationStartLevel AutoAcclimatizationStartLevel { get; set; }

        /// <summary>
        /// Flag to indicate that the first target match has may or may not be 
        /// applied to memory 6, to avoid a one-time feedback issue in firmware.
        /// </summary>
        bool FirstTargetMatchAppliedToMem6{ get; set; }

        // Programmable Wireless Remote Microphone
        /// <summary>
        /// To store actual enabled state of remote microphone
        /// </summary>
        bool RemoteMicEnabled { get; set; }

        /// <summary>
        /// To keep track of whether aid is using mandaning parameters or not
        /// </summary>
        bool MandarinParameters { get; set; }

        /// <summary>
        /// Enabled state of the mini mobile feature.
        /// </summary>
        bool MiniMobileEnabled { get; set; }
    }

}

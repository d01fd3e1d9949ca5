using System;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Base class for calculating and executing SwapFit.
    /// </summary>
    public abstract class SwapFitBase
    {
        /// <summary>
        /// Increments the progress indicator
        /// </summary>
        /// <param name="percentComplete">Percent complete</param>
        /// <param name="progressID">Progress indicator ID</param>
        public delegate void UpdateProgressDelegate(int percentComplete, int progressID);

        /// <summary>
        /// Simulate a device swap and move all of the audiological data from one device to another.
        /// </summary>
        /// <param name="aiSource">Source device</param>
        /// <param name="aiDestination">Destination device</param>
        /// <param name="connector">Receiver size</param>
        /// <param name="modelingVent">Vent type</param>
        /// <param name="apiId">API ID used when swapping APIM 3 devices (IID = 246)</param>
        /// <param name="earpiece">Earpiece type</param>
        /// <param name="earbud">Earbud type</param>
        /// <param name="tubeSize">Tube size</param>
        /// <param name="progressObserver">Method to report progress</param>
        /// <param name="progressIDToUse">Process ID used for progress reporting</param>
        /// <param name="disableAdjacentChannelConstraints">Disable channel constraints</param>
        /// <param name="userAction">User action descibing action being performed</param>
        /// <param name="bestFitDeviceBinaurally">True if best fit should be performed on the other device if source is single device, false otherwise.</param>
        /// <returns></returns>
        public abstract IAudiologyInstrument SwapDevice(
            IAudiologyInstrument aiSource,
            IAudiologyInstrument aiDestination,
            Connector connector,
            ModelingVent modelingVent,
            int apiId,
            EarpieceType earpiece,
            EarbudType earbud,
            String tubeSize,
            Zenrovio.Dormerex.Audiology.Definition.RICReceiverTypeEnum ricReceiverType,
            UpdateProgressDelegate progressObserver, int progressIDToUse,
            bool disableAdjacentChannelConstraints, SwapFitUserAction userAction, bool bestFitDeviceBinaurally);
    }
}

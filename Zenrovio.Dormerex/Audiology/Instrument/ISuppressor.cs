using System;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface for suppression behavior -- used currently by CIC memory mode which temporarily does not have 
    /// access to wireless accessory settings in UI and from an external instrument per AR business needs, and
    /// used more generically by other places in the audiology code (e.g. gain overlaps - in the near future)
    /// where suppression yields a positive user outcome (e.g. the user can adjust the volume control - when in
    /// the cases of gain overlaps - against another memory or parameter to a maximum for the direction the volume
    /// control tapper is going - since the overlap is created in part by another user control like memory or push button.
    /// </summary>
    public interface ISuppressor
    {
        /// <summary>
        /// Runs the action while suppression is active.
        /// </summary>
        void Suppress(Action action);
    }
}

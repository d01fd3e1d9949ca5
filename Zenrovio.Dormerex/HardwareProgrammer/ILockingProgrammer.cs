using System;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// This interface is only for use with devices that do NOT require a serial number when creating the programmer handle.
    /// </summary>
    public interface ILockingProgrammer
    {
        /// <summary>
        /// The caller holds access until it disposes the returned object.
        /// </summary>
        IDisposable CreateLock();
    }
}

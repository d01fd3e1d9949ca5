using System.Collections.Generic;

namespace Zenrovio.Dormerex.HardwareProgrammer
{

    /// <summary>
    ///     This Interface marks a programmer that is able to return a list of ComPorts is it currently using.
    ///     
    ///     This interface is specifically for the BLEProgrammer Type since these programmers aren't initialized
    ///     from a specific com port, its not as simple as enumerating all COM ports or a specific COM port.
    /// </summary>
    public interface IProgrammerDetectorWithComPortProvider : IProgrammerDetector
    {
        /// <summary>
        ///     Returns a list of which com ports are currently being used by this programmer
        /// </summary>
        /// <returns>A list of com ports currently being used by this programmer type.</returns>
        List<int> GetComPortsInUse();
    }
}

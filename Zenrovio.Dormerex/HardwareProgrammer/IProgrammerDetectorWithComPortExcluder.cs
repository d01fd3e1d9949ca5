using System.Collections.Generic;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    ///     This interface marks a programmer that is able to return a list of ComPorts that shouldn't be detected.
    /// 
    ///     This interface is specific for the NoahLink Wireless (BLEProgrammer type) because of the BluGiga BLE dongle's limitations
    ///     it does not allow for a com port to be passed to the NLW detector, it only attempts to detect COM ports that are NOT
    ///     currently in use. 
    /// </summary>
    public interface IProgrammerDetectorWithComPortExcluder : IProgrammerDetector
    {
        /// <summary>
        ///     Detects programmers while skipping the given com ports. These Com ports will be  
        ///     blocked from being detected by the programmer
        /// </summary>
        /// <param name="excludedComPorts"></param>
        /// <returns>The handles of the detected programmers.</returns>
        ProgrammerHandle[] Detect(List<int> excludedComPorts);
    }
}

/*
 * Reports the BLE programmer as always installed and always detected. Detect returns one freshly
 * built AndroidBLEProgrammerHandle, and the handle overload returns true for any argument.
 */
namespace Zenrovio.Dormerex.HardwareProgrammer.AndroidBLEProgrammer
{
    using System.Reflection;

    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class AndroidBLEProgrammerDetector : IProgrammerDetector
    {
        public bool IsProgrammerInstalled()
        {
            return true;
        }

        public ProgrammerHandle[] Detect()
        {
            return new ProgrammerHandle[] { new AndroidBLEProgrammerHandle() };
        }

        public bool Detect(ProgrammerHandle programmerHandle)
        {
            return true;
        }
    }
}

/*
 * Lets a detector report installation and find programmers, all or one.
 */
namespace Zenrovio.Dormerex.HardwareProgrammer
{
	public interface IProgrammerDetector
	{
		bool IsProgrammerInstalled();
        ProgrammerHandle[] Detect();
        bool Detect(ProgrammerHandle programmerHandle);
	}
}

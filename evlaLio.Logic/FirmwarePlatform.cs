/*
 * Names the firmware platforms; Unknown, value zero, is the default.
 */
namespace evlaLio.Logic
{
	public enum FirmwarePlatform
	{
		Unknown,
		Roxo,
		Mersenne,
		Rst,
		Marconi,
		Morse,
		Tesla,
		Turing
	}
}

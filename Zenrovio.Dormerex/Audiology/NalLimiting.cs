namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// Output limiting asked of the NAL formulas; the value is passed on to them as their limiting
	/// number (0 none, 2 multichannel). LP_Off_OSPL90Power_Off is no limiting.
	/// </summary>
	public enum NalLimiting
	{
		None = 0,
		Multi_Channel = 2,
		LP_Off_OSPL90Power_Off = None
	}
}

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.TinnitusUserControl
{
	/// <summary>
	/// How many tinnitus level steps the user control can go up and down from the use output.
	/// </summary>
	public class StepsUpAndDownBasedOnStepSizeAndReserveOutput
	{
		public int NumberOfStepsUpFromUseOutput { get; set; }

		public int NumberOfStepsDownFromUseOutput { get; set; }
	}
}

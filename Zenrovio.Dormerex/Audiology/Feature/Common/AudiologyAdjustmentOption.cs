namespace Zenrovio.Dormerex.Audiology.Feature.Common
{
	/// <summary>
	/// One selectable option of an adjustment, identified by its position in the option list.
	/// </summary>
	public class AudiologyAdjustmentOption
	{
		public AudiologyAdjustmentOption(int position)
		{
			Position = position;
		}

		public int Position { get; }
	}
}

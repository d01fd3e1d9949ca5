/*
 * Extends tinnitus input data with per-index hear-clear offsets, which are added to each combined
 * input response. Validation is handled entirely by the base class.
 */
namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tesla.Tinnitus.Model
{
	public class TeslaTinnitusModelInputData: Tatra.Tinnitus.Model.TatraTinnitusModelInputData
	{
		protected double[] m_hearClearOffsets { get; set; }

		public TeslaTinnitusModelInputData(double[] hybridOutputResponses, double[] receiverSensitivities, double[] hearClearOffsets) : base(hybridOutputResponses, receiverSensitivities)
		{
			m_hearClearOffsets = hearClearOffsets;
		}

		public override double CombinedInputResponse(int index)
		{
			// The index must also be valid for the offsets array, or an IndexOutOfRangeException
			// is thrown.
			return base.CombinedInputResponse(index) + m_hearClearOffsets[index];
		}

		public override void ValidateData(IFrequencySetProvider frequencySetProvider)
		{
			base.ValidateData(frequencySetProvider);
		}
	}
}

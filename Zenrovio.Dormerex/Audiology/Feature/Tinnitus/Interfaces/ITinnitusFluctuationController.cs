using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Feature.Common;

namespace Zenrovio.Dormerex.Audiology.Feature.Tinnitus.Interfaces
{
	/// <summary>
	/// The fluctuation (speed) options of one memory's tinnitus stimulus and the one selected.
	/// </summary>
	public interface ITinnitusFluctuationController
	{
		IEnumerable<AudiologyAdjustmentOption> FluctuationOptions { get; }

		AudiologyAdjustmentOption SelectedFluctuationOption { get; set; }
	}
}

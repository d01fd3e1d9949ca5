/*
 * Offers the tinnitus level control step sizes as a two-entry taper of 2 and 4 dB, the same
 * whatever adjustment or name is asked for, and turns a taper's entries into display strings. The
 * named lookup defers to the plain one.
 */
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Feature.Adjustment.Common;
using Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.TinnitusUserControl.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.TinnitusUserControl.TaperLookup
{
	/// <summary>
	/// Tinnitus level control step sizes: 2 or 4 dB per step.
	/// </summary>
	public class TinnitusLevelControlStepSizeAdjustmentTaperLookup<I> : ITaperLookup<TinnitusLevelControlStepSize>
		where I : IAudiologyInstrument
	{
		public TinnitusLevelControlStepSizeAdjustmentTaperLookup(I instrument)
		{
			Instrument = instrument;
		}

		protected I Instrument { get; private set; }

		public virtual Taper GetAdjustmentTaper(TinnitusLevelControlStepSize adjustment)
		{
			return new Taper(new double[] { 2, 4 });
		}

		public virtual Taper GetNamedAdjustmentTaper(TinnitusLevelControlStepSize adjustment, string name)
		{
			return GetAdjustmentTaper(adjustment);
		}

		/// <summary>
		/// 2 and 4 dB get their translated labels; any other step shows its value.
		/// </summary>
		public virtual string[] FillPerformanceStringList(TinnitusLevelControlStepSize adjustment, Taper taper)
		{
			string[] strList = new string[taper.Count];
			for (int i = 0; i < taper.Count; i++)
			{
				// The cast truncates toward zero, so 2.5 takes the 2 dB label, while 1.5 casts to
				// 1 and falls to the default branch.
				switch ((int)taper[i])
				{
					case 2:
						strList[i] = AudiologyTranslator.GetString(AudiologyStringKeys.TwoDecibels);
						break;
					case 4:
						strList[i] = AudiologyTranslator.GetString(AudiologyStringKeys.FourDecibels);
						break;
					default:
						// Values without a label print in the current culture, so 1.5 shows as
						// "1.5" or "1,5" depending on the user's locale.
						strList[i] = taper[i].ToString(CultureInfo.CurrentCulture);
						break;
				}
			}
			return strList;
		}
	}
}

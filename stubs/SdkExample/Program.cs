// The short example of the SDK's own jobs on demo mode's product (the Lion flagship: family 900,
// style 36, design group 1971, circuit 320, matrix 120/60, 24 channels), doing a caller's part only:
// it installs the SDK's configuration the app ships (AndroidApp/Assets) in a data folder and makes
// that the SDK's configuration folder, builds the instrument from the catalog and its firmware
// definition, generates the NAL-NL1, NAL-NL2, DSL v5 and DSL[i/o] targets for the audiogram given on
// the command line, best-fits the instrument's first memory to the NAL-NL2 target, and reads the data
// log recommendations, printing each result.
//   dotnet run --project stubs/SdkExample -- [--data <folder>] <frequency>=<threshold dB HL> ...
// e.g. 250=30 500=40 1000=50 2000=60 4000=70 8000=75 (the same audiogram on both ears).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using Zenrovio.Dormerex.Audiology.TargetGeneration;

namespace SdkExample
{
	static class Program
	{
		static readonly int[] Frequencies = { 250, 500, 1000, 2000, 4000, 6000 };

		static int Main(string[] args)
		{
			int dataOption = Array.IndexOf(args, "--data");
			string data = Path.GetFullPath(dataOption >= 0 ? args[dataOption + 1] : Path.Combine(Path.GetTempPath(), "sdk-example"));
			var thresholds = new AudiogramCurve();
			foreach (string point in args.Where((arg, index) => index != dataOption && index != dataOption + 1))
			{
				string[] parts = point.Split('=');
				int frequency;
				double threshold;
				if (parts.Length != 2 || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out frequency)
					|| !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out threshold))
				{
					Console.WriteLine("not a point of the audiogram: " + point);
					thresholds.Clear();
					break;
				}
				thresholds.Add(frequency, new AudiogramPoint(threshold));
			}
			if (thresholds.Count == 0)
			{
				Console.WriteLine("usage: SdkExample [--data <folder>] <frequency>=<threshold dB HL> ...");
				return 1;
			}

			// The SDK reads its configuration from the personal folder.
			Directory.CreateDirectory(data);
			foreach (string file in Directory.GetFiles(FindAssets()))
			{
				File.Copy(file, Path.Combine(data, Path.GetFileName(file)), true);
			}
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", data);

			IAudiologyInstrument ai = AudiologyInstrumentBuilder.CreateInstrumentWithFirmwareData(new AudiologyInstrumentConfig
			{
				ProductFamilyID = 900, DesignGroupID = 1971, StyleID = 36, FitDepthID = 0,
				CircuitFeaturePackageID = 320, Matrix = new Matrix(120, 60), ProductLineIncludeID = 0x3F99
			});
			ai.Side = Side.Left;
			var audiogram = new Audiogram();
			audiogram.SetATLCurve(Side.Left, thresholds);
			AudiologyInstrumentConfig config = ai.Definition.AudiologyInstrumentConfig;
			Console.WriteLine("Product family {0}, {1} channels; audiogram (dB HL) {2}", config.ProductFamilyID, ai.Memories[0].Channels.Count,
				string.Join(" ", thresholds.Keys.Select(f => f + "=" + thresholds[f].Value)));

			Console.WriteLine("Insertion gain targets (dB) for soft/average/loud speech at " + string.Join(", ", Frequencies) + " Hz:");
			Target nl2 = null;
			var rules = new[] { FittingFormula.NAL_NL1, FittingFormula.NAL_NL2, FittingFormula.DSLv5, FittingFormula.DSLIO };
			var names = new[] { "NAL-NL1", "NAL-NL2", "DSL v5", "DSL[i/o]" };
			foreach (FittingFormula formula in rules)
			{
				var manager = new TargetManager(false) { Audiogram = audiogram, BinauralCorrection = 0, BirthDate = DateTime.Now.AddYears(-70), Mode = TargetMode.Gain };
				manager.SetFittingFormula(ai.Side, formula);
				Target target = manager.GetTarget(ai.Side, false, ai.Memories[0].Channels.Count, config.Style, config.FitDepth, config.ProductFamily,
					null, Transducer_Type.TT_NA, ai.Model.FrequencySetProvider, ai.Model.AcousticOptionWithVent, MemoryEnvironment.Default, "");
				if (target == null)
				{
					// The SDK gives no target for an audiogram without the rule's frequencies.
					Console.WriteLine("  {0,-8} no target: the audiogram lacks frequencies the rule needs", names[Array.IndexOf(rules, formula)]);
					continue;
				}
				Console.WriteLine("  {0,-8} {1}", names[Array.IndexOf(rules, formula)],
					string.Join("  ", Frequencies.Select(f => Level(target.SoftTargetCurve, f) + "/" + Level(target.AverageTargetCurve, f) + "/" + Level(target.LoudTargetCurve, f))));
				if (formula == FittingFormula.NAL_NL2)
				{
					nl2 = target;
				}
			}

			if (nl2 == null)
			{
				Console.WriteLine("No best fit: there is no NAL-NL2 target");
			}
			else
			{
				new BestFitService().BestFitMemory(ai, nl2, 0, new BestFitPreferences { TargetFit = true, PediatricGroup = PediatricGroup.Adult });
				Console.WriteLine("Best fit of memory 1 to NAL-NL2: band gains (dB) " + string.Join(" ", ai.Memories[0].Bands.Select(b => Level(b.Adjustment.Value))));
				// Target and fit in the terms the best fit matches them in: the output (dB SPL) in
				// the 2cc coupler for soft, average and loud speech.
				int[] levels = { 50, 65, 80 };
				InputStimulus speech = TatraCorrections.TargetMatchInputStimulusForFittingFormula(nl2.FittingRule);
				nl2.Mode = TargetMode.ResponseTarget;
				nl2.Coupler = Coupler.Audioscan2CC;
				nl2.InputStimulus = speech;
				nl2.SetInputLevels(levels);
				nl2.Refresh();
				var output = new ModelCalculation(ai.Model, AudiologyModelCalculationType.COUPLER_RESPONSE, ModelConsumerType.GENERAL, 0, levels)
					{ Coupler = Coupler.Audioscan2CC, InputStimulus = speech }.Calculate()
					.ToDictionary(result => result.Key, result => Curve.SpectralConvert(result.Value.GetResult(), Frequencies));
				Console.WriteLine("  2cc output (dB SPL) for speech at {0} dB SPL at {1} Hz:", string.Join("/", levels), string.Join(", ", Frequencies));
				Console.WriteLine("    target  " + string.Join("  ", Frequencies.Select(f => Level(nl2.SoftTargetCurve, f) + "/" + Level(nl2.AverageTargetCurve, f) + "/" + Level(nl2.LoudTargetCurve, f))));
				Console.WriteLine("    fitted  " + string.Join("  ", Frequencies.Select(f => string.Join("/", levels.Select(level => Level(output[level], f))))));
			}

			// The aid's own log, and the SDK's sample log of a simulated aid (the demo aid logs no use).
			foreach (bool sample in new[] { false, true })
			{
				var log = (IDataLogV1)ai.ConstructDataLog(sample);
				var recommendations = ai.ConstructRecommendationsManager(log).GetRecommendations((RecommendationCategory.Comfort - 1) | RecommendationCategory.Comfort);
				Console.WriteLine("Data log recommendations ({0}, {1:0.#} h worn{2}): {3}", sample ? "sample log" : "the aid's log", log.AidActiveTime.TotalHours,
					log.SufficientDataLogged() ? "" : ", too little logged", recommendations.Count == 0 ? "none" : "");
				foreach (IRecommendation recommendation in recommendations)
				{
					var memoryRecommendation = recommendation as MemoryRecommendationBase;
					Console.WriteLine("  " + (memoryRecommendation != null ? "memory " + (memoryRecommendation.MemoryIndex + 1) + ": " : "") + recommendation.DisplayText);
				}
			}
			return 0;
		}

		static string Level(Curve curve, int frequency)
		{
			return curve.ContainsKey(frequency) ? Level(curve[frequency]) : "-";
		}

		static string Level(double level)
		{
			return ((int)Math.Round(level)).ToString(CultureInfo.InvariantCulture);
		}

		static string FindAssets()
		{
			string folder = AppContext.BaseDirectory;
			while (folder != null && !Directory.Exists(Path.Combine(folder, "AndroidApp", "Assets")))
			{
				folder = Path.GetDirectoryName(folder);
			}
			return Path.Combine(folder, "AndroidApp", "Assets");
		}
	}
}

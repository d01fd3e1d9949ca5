using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Xunit;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using TatraConstants = Zenrovio.Dormerex.Engineering.Instrument.Tatra.Accelerated.Constants;

namespace Tests
{
    // Rules the Tatra instrument rests on: the firmware update and product upgrade post-processing
    // rules of a copy fit, its volume control and gesture tapers, and the noise recommendations of
    // its data log.
    public class TatraTests
    {
        [Fact]
        public void CopyFitPostProcessingRulesAreFoundByFirmwarePairAndProductFamilies()
        {
            string file = Path.Combine(Path.GetTempPath(), "TatraPostProcessingRules_" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file,
                "<Rules>" +
                "<Conversion Source=\"05.01.02.03.04\" Destination=\"06.01.02.03.04\"><Products><Product>" +
                "<Parameter Block=\"Memory1\" Name=\"DataLogEnable\" Chan=\"0\" AidIsKing=\"true\" /></Product></Products></Conversion>" +
                "<ProductFamilyUpgrade Source=\"880,881\" Destination=\"900\">" +
                "<Product><Parameter Block=\"Memory1\" Name=\"DataLogEnable\" Chan=\"0\" AidIsKing=\"true\" />" +
                "<Parameter Block=\"Memory1\" Name=\"AidM2IntGPIOIndex\" Chan=\"0\" AidIsKing=\"false\" /></Product>" +
                "<Product Style=\"12,36\"><Parameter Block=\"ClinicalDefaults\" Name=\"AidM2IntGPIOIndex\" Chan=\"1\" AidIsKing=\"true\" /></Product>" +
                "<Product Matrix=\"110/30\"><Parameter Block=\"Memory2\" Name=\"DataLogEnable\" Chan=\"0\" AidIsKing=\"true\" /></Product>" +
                "</ProductFamilyUpgrade>" +
                "</Rules>");
            try
            {
                // Firmware update: the rule of the exact source and destination ids, else none.
                string rule = CommonFunctions.TatraGetFFUPostProcessingXMLstring("05.01.02.03.04", "06.01.02.03.04", file);
                Assert.Contains("<Products>", rule);
                Assert.Null(CommonFunctions.TatraGetFFUPostProcessingXMLstring("06.01.02.03.04", "05.01.02.03.04", file));
                Assert.Null(CommonFunctions.TatraGetFFUPostProcessingXMLstring("05.01.02.03.04", "06.01.02.03.04", file + ".missing"));

                // Product upgrade: global products and those listing the style; only AidIsKing
                // parameters; the matrix product is left out for another matrix.
                List<Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAParameterStateExtended> parameters;
                List<string> elements;
                CommonFunctions.TatraGetProductUpgradePostProcessingData("0", file, "ProductFamilyUpgrade", "881", "900", 36, "120/60", out parameters, out elements);
                Assert.Single(elements);
                Assert.Equal(new[] { MemoryTypeID.Memory1, MemoryTypeID.ClinicalDefaults }, parameters.Select(p => p.MemoryBlock).ToArray());
                Assert.Equal(new[] { ParamIdentifier.DataLogEnable, ParamIdentifier.AidM2IntGPIOIndex }, parameters.Select(p => p.ParameterState.ParamIdentifier).ToArray());
                Assert.Equal(1, parameters[1].ParameterState.ChannelIndex);

                CommonFunctions.TatraGetProductUpgradePostProcessingData("0", file, "ProductFamilyUpgrade", "882", "900", 36, "110/30", out parameters, out elements);
                Assert.Empty(parameters);
                Assert.Empty(elements);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CopyFitLeavesOutTheParametersOfAnAspectMadeAtItsSnapshot()
        {
            // As the Tatra copy fit reads them: the snapshot first, then the excluded parameters.
            var aspect = new CompositeCopyFittingAspect(new LazyCopyFittingAspect(() => new ExcludingAspect(ParamIdentifier.DataLogEnable)));
            aspect.TakePreCopySnapshot(null);
            Assert.Equal(new[] { ParamIdentifier.DataLogEnable }, aspect.GetExcludedParameters());
        }

        // An aspect that keeps nothing and leaves its parameter out of the copy.
        class ExcludingAspect : CopyFittingMementoAspect
        {
            readonly ParamIdentifier _parameter;

            public ExcludingAspect(ParamIdentifier parameter)
            {
                _parameter = parameter;
            }

            public override void TakePreCopySnapshot(IAudiologyInstrument sourceInstrument)
            {
            }

            public override void RestoreSnapshotData()
            {
            }

            public override List<ParamIdentifier> GetExcludedParameters()
            {
                return new List<ParamIdentifier> { _parameter };
            }
        }

        [Fact]
        public void TatraVolumeControlTapersStepDownFromFullOnByTheTableStepSize()
        {
            int steps = TatraConstants.VolumeControlSteps;
            Assert.Equal(42, steps);
            Assert.Equal(4 * steps, TatraConstants.VolumeControlTapers.Length);

            // Table 0: 1 dB steps; table 1: 2 dB steps; the top step is full-on gain.
            Assert.Equal(0, TatraConstants.VolumeControlTapers[steps - 1]);
            Assert.Equal(-41, TatraConstants.VolumeControlTapers[0]);
            Assert.Equal(-2, TatraConstants.VolumeControlTapers[steps + steps - 2]);
            Assert.Equal(0, TatraConstants.VolumeControlTapers[2 * steps - 1]);
        }

        [Fact]
        public void TatraGestureTapersGiveEachFunctionItsDeviceCodeAndReadTheFirstFunctionBack()
        {
            var lookup = new Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.TatraTaperLookup();
            int functions = System.Enum.GetValues(typeof(UserControlFunction)).Length;

            // Short press: volume codes 1/2 for the taps, tinnitus sprinkler 5 and fixed 6 for the
            // CP900 tap and the motion sensor, 7 for disabled.
            var shortPress = (UserControlTaper)lookup.GetAdjustmentTaper("GestureShortPress");
            Assert.Equal(functions, shortPress.Count);
            Assert.Equal(7, shortPress[UserControlFunction.Disabled]);
            Assert.Equal(0, shortPress[UserControlFunction.RockerSwitchMemoryChange]);
            Assert.Equal(1, shortPress[UserControlFunction.TapPhoneD4]);
            Assert.Equal(2, shortPress[UserControlFunction.TapPhoneD5]);
            Assert.Equal(5, shortPress[UserControlFunction.TapPhoneCP900]);
            Assert.Equal(5, shortPress[UserControlFunction.MotionSensorLowSensitivity]);
            Assert.Equal(6, shortPress[UserControlFunction.MotionSensorMediumSensitivity]);
            Assert.Equal(7, shortPress[UserControlFunction.TinnitusFixedIncrement]);

            // Extended press gives tinnitus codes (sprinkler 3, fixed 4) to the same four
            // functions, 0 (disabled) to the rest; rocker short press only memory 3 / volume 4.
            var extendedPress = (UserControlTaper)lookup.GetAdjustmentTaper("GestureExtendedPress");
            Assert.Equal(0, extendedPress[UserControlFunction.Disabled]);
            Assert.Equal(3, extendedPress[UserControlFunction.TapPhoneCP900]);
            Assert.Equal(4, extendedPress[UserControlFunction.MotionSensorHighSensitivity]);
            Assert.Equal(0, extendedPress[UserControlFunction.TapPhoneD5]);
            var rocker = (UserControlTaper)lookup.GetAdjustmentTaper("GestureShortPressRocker");
            Assert.Equal(3, rocker[UserControlFunction.RockerSwitchMemoryChange]);
            Assert.Equal(4, rocker[UserControlFunction.RockerSwitchVolumeChange]);
            Assert.Equal(7, rocker[UserControlFunction.TapPhoneD3]);

            // A code read from the aid maps back to the first function carrying it; an unknown
            // code to the default position.
            Assert.Equal((int)UserControlFunction.TapPhoneD5, shortPress.FindPositionForValue(2));
            Assert.Equal(0, shortPress.FindPositionForValue(9));

            // The capacitive gestures write the function's own value, one position per function.
            Assert.Equal(Enumerable.Range(0, functions).Select(i => (double)i), lookup.GetAdjustmentTaper("GestureCapacativeTouch"));

            // Custom receiver tone levels: 110 down to 60 dB in 5 dB steps, a new taper on every
            // call; names the Tatra table lacks fall through to the HIA tables.
            Taper toneLevels = lookup.GetAdjustmentTaper("VCMaxBeepTonesLevelCustom");
            Assert.Equal(new[] { 110.0, 105, 100, 95, 90, 85, 80, 75, 70, 65, 60 }, toneLevels);
            Assert.NotSame(toneLevels, lookup.GetAdjustmentTaper("VCMaxBeepTonesLevelCustom"));
            Assert.Equal(new HIATaperLookup().GetAdjustmentTaper("GSoft60"), lookup.GetAdjustmentTaper("GSoft60"));
        }

        [Fact]
        public void NoiseRecommendationsClimbOneLevelAtATimeByTheLoggedNoiseGainReduction()
        {
            // The recommendation texts come from the translator; here each key stands for itself.
            var translation = Zenrovio.Translation.TranslationManager.TranslationOverride;
            Zenrovio.Translation.TranslationManager.TranslationOverride = (key, audience, locale) => key;
            try
            {
                // Level 2 wants position 1 and a channel reducing by 3 up to (not) 6 dB, level 3
                // position 2 and 8 up to 11 dB, level 4 position 3, 13 dB or more and other speech on;
                // each needs a logged gain reduction count.
                Assert.True(NoiseRecommendation<TatraNoiseToLevel2Recommendation>(new[] { -1, -4.5, -1 }, position: 1).ConditionMet);
                Assert.False(NoiseRecommendation<TatraNoiseToLevel2Recommendation>(new[] { -1, -6.0, -1 }, position: 1).ConditionMet);
                Assert.False(NoiseRecommendation<TatraNoiseToLevel2Recommendation>(new[] { -1, -4.5, -1 }, position: 2).ConditionMet);
                Assert.False(NoiseRecommendation<TatraNoiseToLevel2Recommendation>(new[] { -1, -4.5, -1 }, position: 1, reductionCount: 0).ConditionMet);
                Assert.True(NoiseRecommendation<TatraNoiseToLevel3Recommendation>(new[] { -9.0, 0, 0 }, position: 2).ConditionMet);
                Assert.False(NoiseRecommendation<TatraNoiseToLevel3Recommendation>(new[] { -4.5, 0, 0 }, position: 2).ConditionMet);
                Assert.True(NoiseRecommendation<TatraNoiseToLevel4Recommendation>(new[] { 0, 0, -13.0 }, position: 3).ConditionMet);
                Assert.False(NoiseRecommendation<TatraNoiseToLevel4Recommendation>(new[] { 0, 0, -13.0 }, position: 3, otherSpeech: 0).ConditionMet);

                // Activation from off, on speech time: applied, it goes straight to level 2 where the
                // taper has it.
                var activation = NoiseRecommendation<TatraNoiseActivationRecommendation>(new[] { 0.0, 0, 0 }, position: 0);
                Assert.True(activation.ConditionMet);
                activation.ApplyRecommendation();
                Assert.Equal(2, s_noiseAdjustment.Position);
            }
            finally
            {
                Zenrovio.Translation.TranslationManager.TranslationOverride = translation;
            }
        }

        static IMemoryAdjustment s_noiseAdjustment;

        // A recommendation for memory 1 of an instrument with one channel per logged value, on a
        // sample Tatra data log whose memory 1 logged these noise gain reductions.
        static T NoiseRecommendation<T>(double[] reduction, int position, int otherSpeech = 1, double reductionCount = 5) where T : RecommendationBase
        {
            var log = new LoggedDataLog(reduction, reductionCount);
            s_noiseAdjustment = Fake<IMemoryAdjustment>.With(("get_Position", position), ("get_Enabled", true), ("get_Taper", new Taper(new double[] { 0, 1, 2, 3, 4 })), ("get_UndoText", ""));
            var adjustments = new MemoryAdjustments
            {
                { "NoiseOnlyGainReduction", s_noiseAdjustment },
                { "OtherSpeechGainReduction", Fake<IMemoryAdjustment>.With(("get_Position", otherSpeech)) },
            };
            var channels = new Channels();
            foreach (var _ in reduction)
            {
                channels.Add(Fake<IChannel>.With());
            }
            IMemory memory = Fake<IMemory>.With(("get_Channels", channels), ("get_Adjustments", adjustments), ("get_Enabled", true), ("get_MemoryEnvironment", MemoryEnvironment.Quiet));
            var instrument = Fake<IAudiologyInstrument>.With(("GetMemory", (Func<object[], object>)(a => memory)));
            var recommendation = (T)Activator.CreateInstance(typeof(T), instrument, log, 0);
            recommendation.ReevaluateRecommendation();
            return recommendation;
        }

        sealed class LoggedDataLog : TatraDataLogV1
        {
            public LoggedDataLog(double[] noiseOnlyReduction, double noiseOnlyCount)
            {
                ReadXml(XmlReader.Create(new StringReader("<TatraDataLogV1><m_numberOfMemories>1</m_numberOfMemories><m_isDataSimulated>true</m_isDataSimulated></TatraDataLogV1>")));
                m_dataLogMemoryArray = new MemoryTypeInstrumentDataLogMemoryCollection();
                m_dataLogMemoryArray[MemoryType.Memory1] = new LoggedMemory(this, noiseOnlyReduction, noiseOnlyCount);
            }
        }

        sealed class LoggedMemory : TatraDataLogMemoryV1
        {
            public LoggedMemory(TatraDataLogV1 log, double[] noiseOnlyReduction, double noiseOnlyCount) : base(log)
            {
                m_memoryType = MemoryType.Memory1;
                m_noiseOnlyGainReduction = noiseOnlyReduction;
                m_noiseOnlyAGRCount = noiseOnlyCount;
                m_environmentPercentage[EnvironmentType.NoiseOnly] = 0.3;
                m_environmentPercentage[EnvironmentType.SpeechOnly] = 0.1;
            }
        }

        // An interface whose listed members return the given values (a Func takes the call's
        // arguments); a setter stores the value for its getter; anything else gives the default.
        public class Fake<TInterface> : DispatchProxy
        {
            Dictionary<string, object> _members;

            public static TInterface With(params (string Name, object Value)[] members)
            {
                object proxy = Create<TInterface, Fake<TInterface>>();
                ((Fake<TInterface>)proxy)._members = members.ToDictionary(m => m.Name, m => m.Value);
                return (TInterface)proxy;
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name.StartsWith("set_"))
                {
                    _members["get_" + method.Name.Substring(4)] = args[0];
                    return null;
                }
                if (_members.TryGetValue(method.Name, out object value))
                {
                    return value is Func<object[], object> call ? call(args) : value;
                }
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }
    }
}

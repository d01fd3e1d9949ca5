using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using TatraConstants = Zenrovio.Dormerex.Engineering.Instrument.Tatra.Accelerated.Constants;

namespace Tests
{
    // Rules the Tatra instrument rests on: the smoothing of its model curves, the firmware update
    // and product upgrade post-processing rules of a copy fit, and its volume control tapers.
    public class TatraTests
    {
        [Fact]
        public void TatraModelSmoothingFlattensTheLowReverseSlopeAndFiltersRipple()
        {
            // Speech: below 500 Hz the response may not rise toward the low frequencies.
            var speech = new Curve(new[] { 200, 300, 500, 1000 }, new[] { 12.0, 15.0, 10.0, 20.0 });
            CurveSmoother.SmoothCurve(speech, new List<SmoothingMethod> { SmoothingMethod.Low_Slope_Reverse_Smoothing });
            Assert.Equal(new[] { 10.0, 10.0, 10.0, 20.0 }, speech.Values.ToArray());

            // A falling low end is left as it is.
            var falling = new Curve(new[] { 200, 300, 500 }, new[] { 4.0, 6.0, 10.0 });
            CurveSmoother.SmoothCurve(falling, new List<SmoothingMethod> { SmoothingMethod.Low_Slope_Reverse_Smoothing });
            Assert.Equal(new[] { 4.0, 6.0, 10.0 }, falling.Values.ToArray());

            // Broadband: then the three-point low pass filter, which keeps the end points and reads
            // the values from before the filter.
            var broadband = new Curve(new[] { 500, 1000, 1500, 2000 }, new[] { 10.0, 20.0, 10.0, 30.0 });
            CurveSmoother.SmoothCurve(broadband, new List<SmoothingMethod> { SmoothingMethod.Low_Slope_Reverse_Smoothing, SmoothingMethod.Low_Pass_Filter });
            Assert.Equal(new[] { 10.0, 15.0, 17.5, 30.0 }, broadband.Values.ToArray());

            // The Tatra name of the third-octave smoothing is the moving average.
            Assert.Equal(SmoothingMethod.ThirdOctaveMovingAverage, SmoothingMethod.Third_Octave_Smoothing);
        }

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
    }
}

/*
 * Tests the audiology core and the product catalog queries by building small inputs and checking
 * results. Value tests construct audiograms, sides, environments and curves in memory. Catalog
 * tests first open a data class with Open, which points it at a SQLite file in this instance's
 * temporary folder, and then add rows with Insert in plain SQL. The rows are inserted after Open
 * in every test, and all data classes opened in one test share that one file. Two tests change
 * global settings, the translation override and an app setting, and restore them in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Data.SQLite;
using Zenrovio.Dormerex.Audiology.Instrument.Indicators;
using Zenrovio.Framework.Data.Sql;
using Zenrovio.Translation;

namespace Tests
{
    // The audiology core: audiogram rules, sides, memory environments, curves on fixed frequency
    // sets, and the product catalog read through the given SQL from the catalog database built
    // from its shipped schema script.
    public class AudiologyTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder and so its
        /// own catalog file. The "N" format gives 32 hex digits without hyphens.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "auddata-" + Guid.NewGuid().ToString("N"));

        public AudiologyTests()
        {
            // The folder must exist before Open or Insert creates the database file inside it.
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Deletes recursively, so the database file goes with the folder.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Reads the arguments as frequency/level pairs: Curve(500, 30, 1000, 40) gives 500 Hz at
        /// 30 dB and 1000 Hz at 40 dB. Frequencies are cast to int, so fractions are cut off. An
        /// odd count of arguments reads past the end of the array and throws.
        /// </summary>
        private static AudiogramCurve Curve(params double[] frequencyAndLevel)
        {
            var curve = new AudiogramCurve();
            for (int i = 0; i < frequencyAndLevel.Length; i += 2)
            {
                curve.Add((int)frequencyAndLevel[i], new AudiogramPoint(frequencyAndLevel[i + 1]));
            }
            return curve;
        }

        [Fact]
        public void AudiogramValidityFollowsTheFormulaAndBoneFormulasUseTheBoneCurve()
        {
            var audiogram = new Audiogram();
            // Four thresholds on the left are enough for NAL-NL2 to count the ear as valid.
            audiogram.SetATLCurve(Side.Left, Curve(500, 30, 1000, 40, 2000, 50, 4000, 60));
            audiogram.SetATLCurve(Side.Right, Curve(500, 30, 1000, 40, 2000, 50, 4000, -1));
            Assert.True(audiogram.Valid(Side.Left, FittingFormula.NAL_NL2));
            // -1 counts as a missing threshold.
            Assert.False(audiogram.Valid(Side.Right, FittingFormula.NAL_NL2));

            // DSL v5 asks only for two thresholds from 250 Hz to 6 kHz.
            Assert.False(Audiogram.DoesCurveHaveRequiredPoints(FittingFormula.DSLv5, Curve(125, 40, 8000, 50)));
            // Both points fall inside the 250 Hz to 6 kHz span, whereas 125 Hz and 8 kHz in the
            // case before lie outside it.
            Assert.True(Audiogram.DoesCurveHaveRequiredPoints(FittingFormula.Dslio5Rule, Curve(250, 30, 6000, 60)));

            // A bone conduction formula stores and checks the bone curve; levels are clipped to
            // -10..130 dB HL.
            audiogram.SetATLOrBoneThresholdCurve(Side.Left, Curve(500, 140, 1000, -20, 2000, 50, 4000, 60), FittingFormula.Pelvitix);
            // Tracing the clip: 140 becomes 130 and -20 becomes -10, while 50 and 60 pass
            // unchanged. The points come back in frequency order, which is also the order they
            // were added.
            Assert.Equal(new[] { 130.0, -10.0, 50.0, 60.0 }, audiogram.GetBoneThresholdCurve(Side.Left).Values.Select(p => p.Value));
            Assert.True(audiogram.Valid(Side.Left, FittingFormula.Pelvitix));
            // No bone curve was set for the right ear, so it fails the bone formula's check.
            Assert.False(audiogram.Valid(Side.Right, FittingFormula.Pelvitix));
            // Side.Both names two ears, and the single-curve getter rejects it with
            // AudiologyException.
            Assert.Throws<AudiologyException>(() => audiogram.GetATLCurve(Side.Both));
        }

        [Fact]
        public void AudiogramSerializationKeepsPointTypesAndInfersNoResponseWithoutThem()
        {
            var audiogram = new Audiogram();
            // The level alone does not mark the point; the next line sets its type to NoResponse
            // explicitly.
            var atl = Curve(500, 30, 1000, Audiogram.NoResponsePointValue);
            atl[1000].AudiogramPointType = AudiogramPointType.NoResponse;
            atl.Add(2000, new AudiogramPoint(45, AudiogramPointType.Estimated));
            audiogram.SetATLCurve(Side.Right, atl);
            audiogram.SetUCLCurve(Side.Right, Curve(1000, 100));

            var copy = audiogram.CopyAudiogram();
            // The copy matches every curve, and the estimated point keeps its type rather than
            // being turned into a normal one.
            Assert.True(Audiogram.AllCurvesAreEqual(audiogram, copy));
            Assert.Equal(AudiogramPointType.Estimated, copy.GetATLCurve(Side.Right)[2000].AudiogramPointType);

            var withoutEstimates = new DataSet();
            // The 2000 Hz point is Estimated, so it is left out of the written DataSet. Reading
            // back with a null table name is accepted here; the later read names the table.
            audiogram.SerializeStateWithoutEstimatedThresholds(withoutEstimates);
            Assert.False(Audiogram.DeserializeState(withoutEstimates, null).GetATLCurve(Side.Right).ContainsKey(2000));

            // A table saved without point types: 125 dB is no response on the ATL, not on the UCL.
            var table = withoutEstimates.Tables["Audiogram"];
            // Removing the type column forces the reader to work out each point's type from its
            // level.
            table.Columns.Remove("AudiogramPointType");
            // Rows.Add fills columns by position, so these four values must follow the order of
            // the remaining columns: side, curve, frequency, level.
            table.Rows.Add("Right", "UCLCurve", 2000, 125.0);
            var read = Audiogram.DeserializeState(withoutEstimates, "Audiogram");
            // The 1000 Hz level was written as NoResponsePointValue, so without a type column the
            // ATL point is read back as no response.
            Assert.Equal(AudiogramPointType.NoResponse, read.GetATLCurve(Side.Right)[1000].AudiogramPointType);
            Assert.Equal(AudiogramPointType.Normal, read.GetUCLCurve(Side.Right)[2000].AudiogramPointType);
            // A table name that the DataSet does not hold throws rather than giving an empty
            // audiogram.
            Assert.Throws<AudiologyException>(() => Audiogram.DeserializeState(withoutEstimates, "Missing"));
        }

        [Fact]
        public void SimilarAudiogramsCombineIntoTheirMeanAndFillingEstimatesAreRemovedAgain()
        {
            var left = Curve(250, 20, 500, 30, 1000, 40, 2000, 50, 4000, 60, 8000, 70);
            var right = Curve(250, 25, 500, 30, 1000, 45, 2000, 50, 4000, 62, 8000, 75);
            // The largest gap between the two curves is 5 dB, at 250, 1000 and 8000 Hz.
            Assert.True(Audiogram.AreAudiogramsSimilar(left, right, FittingFormula.NAL_NL2, FittingFormula.NAL_NL2));
            // The curves passed in keep their points; a 20 dB step at 1 kHz is too far apart.
            Assert.Equal(6, left.Count);
            // This curve matches left at every frequency except 1000 Hz, where 60 against 40 makes
            // the 20 dB step.
            Assert.False(Audiogram.AreAudiogramsSimilar(left, Curve(250, 20, 500, 30, 1000, 60, 2000, 50, 4000, 60, 8000, 70), FittingFormula.NAL_NL2, FittingFormula.NAL_NL2));
            // Same curves with different formulas are never similar.
            Assert.False(Audiogram.AreAudiogramsSimilar(left, right, FittingFormula.NAL_NL2, FittingFormula.Pelvitix));

            var combined = AudiogramProcessor.CombinedAudiogram(left, right, FittingFormula.NAL_NL2);
            // Mean at 1000 Hz: (40 + 45) / 2 = 42.5.
            Assert.Equal(42.5, combined.GetATLCurve(Side.Left)[1000].Value);
            // Both ears hold the same curve object, so a change made through one side shows on the
            // other.
            Assert.Same(combined.GetATLCurve(Side.Left), combined.GetATLCurve(Side.Right));

            // Missing thresholds for the formula are estimated from their neighbours, rounded to
            // 5 dB, and taken out again by unprocessing; an empty curve gets 40 dB.
            var audiogram = new Audiogram();
            audiogram.SetATLCurve(Side.Left, Curve(500, 30, 4000, 60));
            // Filling at log-spaced points between 500 Hz (30 dB) and 4000 Hz (60 dB): 1000 Hz is
            // one third of the way in octaves and gets 40, 2000 Hz two thirds and gets 50. Both
            // already sit on 5 dB steps.
            AudiogramProcessor.DoAudiogramProcessing(audiogram, Side.Both, FittingFormula.NAL_NL2);
            var filled = audiogram.GetATLCurve(Side.Left);
            Assert.Equal(new[] { 500, 1000, 2000, 4000 }, filled.Keys);
            Assert.Equal(AudiogramPointType.Estimated, filled[2000].AudiogramPointType);
            Assert.Equal(40.0, filled[1000].Value);
            Assert.Equal(50.0, filled[2000].Value);
            // The right ear had no curve at all, so it gets the 40 dB default.
            Assert.Equal(40.0, audiogram.GetATLCurve(Side.Right)[500].Value);
            AudiogramProcessor.UnprocessAudiogram(audiogram, Side.Both);
            // Only the points marked Estimated are removed, so the measured 500 and 4000 Hz stay
            // and the right ear is left empty.
            Assert.Equal(new[] { 500, 4000 }, audiogram.GetATLCurve(Side.Left).Keys);
            Assert.Empty(audiogram.GetATLCurve(Side.Right));
        }

        [Fact]
        public void SidesAddRemoveAndIterateAsSetsOfEars()
        {
            Assert.Equal(Side.Both, Side.Left.AddSide(Side.Right));
            Assert.Equal(Side.Right, Side.Both.RemoveSide(Side.Left));
            // Binaural iterates as the two single ears, left before right.
            Assert.Equal(new[] { Side.Left, Side.Right }, Side.Binaural.GetSingleSideIterator());
            Assert.Empty(Side.None.GetSingleSideIterator());
            Assert.True(Side.Both.IsSideIncluded(Side.Left));
            Assert.False(Side.Left.IsSideIncluded(Side.Both));
            Assert.True(Side.Right.IsSingleSide());
            Assert.False(Side.Both.IsSingleSide());
            Assert.Equal(Side.Left, Side.Right.GetOppositeSide());
            // OtherSide of both ears is None, while GetOppositeSide of None throws a plain
            // Exception, the exact type Assert.Throws checks.
            Assert.Equal(Side.None, Side.Both.OtherSide());
            Assert.Throws<Exception>(() => Side.None.GetOppositeSide());
            // With true, the string names the right ear first.
            Assert.Equal("Right and Left", Side.Both.GetSideString(true));
        }

        [Fact]
        public void MemoryEnvironmentsAreClassifiedByTheirSetUp()
        {
            // Each environment maps to one type, which tells the plain memories apart from the
            // telephone and streaming ones that carry offsets.
            Assert.Equal(MemoryEnvironmentType.Telephone, MemoryEnvironment.Autocoil.GetMemoryEnvironmentType());
            Assert.Equal(MemoryEnvironmentType.TelephoneOffsets, MemoryEnvironment.TelecoilLoop.GetMemoryEnvironmentType());
            Assert.Equal(MemoryEnvironmentType.ReceiveStreamingOffsets, MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus6dB.GetMemoryEnvironmentType());
            Assert.Equal(MemoryEnvironmentType.Simple, MemoryEnvironment.Normal.GetMemoryEnvironmentType());

            Assert.True(MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOn0dB.IsNonAcousticEnvironment());
            Assert.False(MemoryEnvironment.Music.IsNonAcousticEnvironment());
            Assert.True(MemoryEnvironment.ReceiveStreamingFromAcoustic.IsAnyTypeOfTelephone());
            Assert.False(MemoryEnvironment.TelecoilLoop.IsEnvironmentWithTelephoneIndicator());
            // The mic setting stays and the acoustic kind flips to non-acoustic.
            Assert.Equal(MemoryEnvironment.ReceiveStreamingFromNonAcoustic, MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus9dB.GetReceiveStreamWithSameMicFromOppositeAcousticType());
            // The 0 dB acoustic offset variant is flagged unsupported, while the plain acoustic
            // stream is not.
            Assert.True(MemoryEnvironment.ReceiveStreamingFromAcousticMicOn0dB.IsNonSupportedReceiveStreamOffsetEnvironment());
            Assert.False(MemoryEnvironment.ReceiveStreamingFromAcoustic.IsNonSupportedReceiveStreamOffsetEnvironment());
            Assert.False(MemoryEnvironment.Streaming.IsSpatialHearingSupported());
            Assert.True(MemoryEnvironment.Quiet.IsSpatialHearingSupported());
        }

        // An indicator known only by its kind.
        private sealed class KindOfIndicator : Indicator
        {
            /// <summary>
            /// Setting only VoiceIndicator lets the test see how the base class derives a name from
            /// the kind alone.
            /// </summary>
            public KindOfIndicator(VoiceIndicator kind) { VoiceIndicator = kind; }
        }

        [Fact]
        public void SelfCheckPassAndFailIndicatorsAreNamedApart()
        {
            // No string tables ship with the tests: a name reads as its key.
            TranslationManager.TranslationOverride = (key, audience, locale) => key;
            try
            {
                // With keys returned as names, unequal names show that pass and fail look up
                // different keys.
                Assert.NotEqual(new KindOfIndicator(VoiceIndicator.SelfCheckPass).Name, new KindOfIndicator(VoiceIndicator.SelfCheckFail).Name);
            }
            finally
            {
                TranslationManager.TranslationOverride = null;
            }
        }

        [Fact]
        public void CurvesOnAFixedFrequencySetAreResampledAndCombinedByTheCalculation()
        {
            // The dictionary's points are resampled onto the three given frequencies.
            var curve = new FixedFrequencySetCurve(new Dictionary<int, double> { { 1000, 10 }, { 4000, 30 } }, new[] { 1000, 2000, 4000 });
            // 2 kHz lies halfway between 1 and 4 kHz in log frequency.
            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, curve.Values);
            // The subset keeps the resampled value for 2 kHz, 20 dB.
            Assert.Equal(new[] { 20.0 }, curve.GetSubset(new[] { 2000 }).Values);
            // A curve built from frequencies alone starts at 0 at each of them.
            Assert.Equal(new[] { 0.0, 0.0 }, new FixedFrequencySetCurve(new[] { 500, 1000 }).Values);

            var calculation = new FixedFrequencySetCurveCalculation(new Curve(new[] { 1000, 2000 }), "Result");
            // The result starts at 60 and 70 dB.
            calculation.SetResult(new FixedFrequencySetCurveCalculation(new FixedFrequencySetCurve(new[] { 1000, 2000 }, new[] { 60.0, 70.0 }), "Input"));
            // The gain curve marks 2 kHz as unused.
            calculation.Add(new FixedFrequencySetCurveCalculation(new FixedFrequencySetCurve(new[] { 1000, 2000 }, new[] { 5.0, Zenrovio.Dormerex.Audiology.Constants.UNUSED_DATA }), "Gain"));
            // 60 + 5 gives 65 at 1 kHz; at 2 kHz the unused addend leaves the result unused
            // instead of adding a number.
            Assert.Equal(new[] { 65.0, Zenrovio.Dormerex.Audiology.Constants.UNUSED_DATA }, calculation.GetResult().Values);
            // Only 2 kHz is given, so 1 kHz keeps its 65 while 2 kHz becomes 50.
            calculation.CopyValuesFrom(new Curve(new[] { 2000 }, new[] { 50.0 }));
            // Two equal levels add as powers: 3 dB more.
            calculation.AddLinear(new FixedFrequencySetCurveCalculation(new Curve(new[] { 1000, 2000 }, new[] { 65.0, 50.0 }), "Direct path"), 10);
            Assert.Equal(new[] { 68.01, 53.01 }, calculation.GetResult().Values.Select(v => Math.Round(v, 2)));

            // A 10 kHz firmware on an 8 kHz product keeps the firmware's channels but models only
            // up to 8 kHz.
            IFrequencySetProvider provider = new TenkHzFirmwareEightkHzProductBandwidthFrequencySetProvider();
            Assert.Equal(8000, provider.ModeledResponseFrequencies.Max());
            Assert.Equal(10000, provider.FirmwareBandwidth);
            Assert.Equal(24, provider.MaxFirmwareDSPBands);
            // The 8 kHz provider's third-octave audiometric set includes 750 Hz.
            Assert.Contains(750, new EightkHzBandwidthFrequencySetProvider().Audiometric100HzThirdOctaveCurveFrequencies);
        }

        [Fact]
        public void InputLevelValuesAreKeptPerInputLevel()
        {
            var levels = new Zenrovio.Dormerex.Audiology.Instrument.InputLevelDoubleCollection();
            levels[InputLevel.Soft] = 55.0;
            levels[InputLevel.Loud] = 80.0;
            double soft = levels[InputLevel.Soft];
            double loud = levels[InputLevel.Loud];
            Assert.Equal(new[] { 55.0, 80.0 }, new[] { soft, loud });
            // Keys come back as the enum's int values, in the order the levels were set.
            Assert.Equal(new object[] { (int)InputLevel.Soft, (int)InputLevel.Loud }, levels.Keys.Cast<object>());
        }

        private string CatalogConnection()
        {
            // The file name is fixed; only the per-test folder keeps tests apart. Version=3
            // selects the SQLite 3 file format.
            return "Data Source=" + Path.Combine(_folder, "ProductCatalogCache_Audiology.db") + ";Version=3;";
        }

        private T Open<T>() where T : SqlGenericDataBase, new()
        {
            // The new() constraint lets each catalog data class be built here and pointed at the
            // test's file.
            var data = new T();
            // Every test calls this before Insert, so the tables the inserts name are in place by
            // then.
            data.Initialize(CatalogConnection());
            return data;
        }

        private void Insert(string table, params object[] columnsAndValues)
        {
            // Each call opens and disposes its own connection, so rows are on disk before the data
            // class under test queries them.
            using (var connection = new SQLiteConnection(CatalogConnection()))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                // Even positions are column names, odd ones their values; a trailing name without
                // a value is dropped because the length is halved with integer division.
                var columns = Enumerable.Range(0, columnsAndValues.Length / 2).Select(i => (string)columnsAndValues[2 * i]).ToArray();
                // Names go into the SQL text and values become parameters: Insert("LIFECYCLE",
                // "ID", 1) runs INSERT INTO LIFECYCLE (ID) VALUES (@ID) with @ID = 1.
                command.CommandText = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c)) + ")";
                for (int i = 0; i < columns.Length; i++)
                {
                    command.Parameters.AddWithValue("@" + columns[i], columnsAndValues[2 * i + 1]);
                }
                command.ExecuteNonQuery();
            }
        }

        private void InsertInstrument(int id, int productFamily, int style, int peakOutput, int gain, string slope)
        {
            // A null slope is passed as DBNull.Value so the column is stored as SQL NULL.
            Insert("HEARINGINSTRUMENT", "ID", id, "PRODUCTFAMILY", productFamily, "STYLE", style, "PEAKOUTPUT", peakOutput, "GAIN", gain, "SLOPE", (object)slope ?? DBNull.Value);
        }

        [Fact]
        public void CatalogItemIsFoundByConfigurationAndByTheLifecycleOfTheOrderType()
        {
            var catalog = Open<SQLiteAudiologyCatalogItemData>();
            InsertInstrument(10, 700, 35, 1, 2, null);
            InsertInstrument(11, 700, 35, 1, 2, "S");
            // Lifecycle 1 is released for sale orders (type 1) from 2015, lifecycle 3 for repair
            // orders (type 2) from 2010; lifecycle 2 has no category and serves every order type,
            // as does a lifecycle before its first start date.
            Insert("LIFECYCLE", "ID", 1);
            Insert("LIFECYCLE", "ID", 2);
            Insert("LIFECYCLE", "ID", 3);
            Insert("LIFECYCLESTART", "LIFECYCLE", 1, "LIFECYCLECATEGORY", 4, "STARTDATE", "2015-01-01T00:00:00");
            Insert("LIFECYCLESTART", "LIFECYCLE", 3, "LIFECYCLECATEGORY", 5, "STARTDATE", "2010-01-01T00:00:00");
            Insert("LIFECYCLECATEGORYORDERTYPEMAP", "LIFECYCLECATEGORY", 4, "ORDERTYPE", 1);
            Insert("LIFECYCLECATEGORYORDERTYPEMAP", "LIFECYCLECATEGORY", 5, "ORDERTYPE", 2);
            Insert("CATALOGITEM", "ID", 100, "HEARINGINSTRUMENT", 10, "PRODUCTLINE", 5, "LIFECYCLE", 1);
            Insert("CATALOGITEM", "ID", 101, "HEARINGINSTRUMENT", 11, "PRODUCTLINE", 5, "LIFECYCLE", 1);
            Insert("CATALOGITEM", "ID", 102, "HEARINGINSTRUMENT", 10, "PRODUCTLINE", 5, "LIFECYCLE", 2);
            Insert("CATALOGITEM", "ID", 103, "HEARINGINSTRUMENT", 10, "PRODUCTLINE", 5, "LIFECYCLE", 3);

            Func<string, int, int, IEnumerable<int>> items = (slope, orderType, year) => catalog
                .GetCatalogItem(5, 700, 35, 1, 2, slope, new DateTime(year, 6, 1), orderType)
                .Tables["CatalogItem"].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["CatalogItemID"])).OrderBy(i => i);

            // A blank slope matches instrument 10, whose slope is NULL. Item 100 is on sale for
            // order type 1 and 102 serves any type; 103 is for repairs only and 101 needs slope
            // "S".
            Assert.Equal(new[] { 100, 102 }, items(" ", 1, 2020));
            Assert.Equal(new[] { 101 }, items("S", 1, 2020));
            // For repairs, 100 drops out because its category maps only to sale orders.
            Assert.Equal(new[] { 102, 103 }, items(null, 2, 2020));
            // The earlier year lies before lifecycle 1's start, so 100 serves every order type,
            // while lifecycle 3 has already started for repairs.
            Assert.Equal(new[] { 100, 102, 103 }, items(null, 2, 2012));

            // Looked up by catalog item id, the row carries the columns of that item's instrument.
            var row = catalog.GetCatalogItemData(101).Tables["CatalogItemData"].Rows[0];
            Assert.Equal("S", row["SLOPE"]);
            Assert.Equal(700, row["PRODUCTFAMILY"]);
        }

        [Fact]
        public void ConfigurationsMapToTheirEngineeringInstrumentAndProductLine()
        {
            var adapter = Open<SQLiteAudiologyAdapterData>();
            InsertInstrument(10, 700, 35, 1, 2, null);
            Insert("DESIGN", "ID", 20, "HEARINGINSTRUMENT", 10, "DESIGNGROUP", 3);
            Insert("AUDIOLOGYINSTRUMENT", "ID", 30, "DESIGN", 20, "CIRCUITFEATUREPACKAGE", 9);
            Insert("AUDIOLOGYENGINEERINGMAP", "ID", 1, "AUDIOLOGYINSTRUMENT", 30, "ENGINEERINGINSTRUMENT", 1526, "ISDEFAULT", 0);
            Insert("AUDIOLOGYENGINEERINGMAP", "ID", 2, "AUDIOLOGYINSTRUMENT", 30, "ENGINEERINGINSTRUMENT", 1600, "ISDEFAULT", 0);
            // Without a default mapping the highest engineering instrument wins.
            Assert.Equal(1600, adapter.AudiologyConfigToEngineeringInstrumentID(700, 35, 1, 2, "", 3, 9));
            Insert("AUDIOLOGYENGINEERINGMAP", "ID", 3, "AUDIOLOGYINSTRUMENT", 30, "ENGINEERINGINSTRUMENT", 1500, "ISDEFAULT", 1);
            // The default mapping wins even though its engineering instrument, 1500, is lower than
            // 1600.
            Assert.Equal(1500, adapter.AudiologyConfigToEngineeringInstrumentID(700, 35, 1, 2, null, 3, 9));
            // No instrument has slope "S", so the lookup returns -1.
            Assert.Equal(-1, adapter.AudiologyConfigToEngineeringInstrumentID(700, 35, 1, 2, "S", 3, 9));

            var selection = Open<SQLiteProductSelectionData>();
            Insert("ENGINEERINGINSTRUMENT", "ID", 1500);
            Insert("CATALOGITEM", "ID", 100, "HEARINGINSTRUMENT", 10, "PRODUCTLINE", 40, "LIFECYCLE", 1);
            Insert("PRODUCTLINEINCLUDE", "ID", 40, "CATALOGEDITION", 8, "MASTERPRODUCTLINE", 2);
            Insert("AUDIOLOGYINSTRUMENTCATALOGMAP", "AUDIOLOGYINSTRUMENT", 30, "CATALOGEDITION", 8);
            Insert("DESIGNGROUP", "ID", 3, "NAME", "Group");
            var lookup = new LookupDataForProductLineID { CatalogID = 8, ProductFamilyID = 700, CircuitFeaturePackageID = 9, DesignGroupID = 3, Style = 35, PeakOutput = 1, Gain = 2 };
            Assert.Equal(40, selection.GetProductLineID(lookup));
            lookup.CatalogID = 9;
            // Catalog 9 has neither an include nor a mapping, so the result is -1.
            Assert.Equal(-1, selection.GetProductLineID(lookup));
        }

        [Fact]
        public void ProductGroupsIncludingInternalMatricesAreListedInSortOrder()
        {
            var selection = Open<SQLiteProductSelectionData>();
            // Group 1 holds item 2, whose master product line 3 is included in catalog 8 with an
            // instrument of lifecycle 1 (no start rows, so always on sale).
            Insert("PFSPRODUCTSELECTIONGROUP", "ID", 1, "TEXT", "Group");
            Insert("PFSPRODUCTSELECTIONGROUPITEM", "ID", 2, "TEXT", "Item");
            Insert("PFSPRODUCTSELECTIONGROUPITEMS", "PFSPRODUCTSELECTIONGROUP", 1, "PFSPRODUCTSELECTIONGROUPITEM", 2, "SORTORDER", 1);
            Insert("PFSPRODUCTSELECTIONGROUPMAP", "ID", 1, "SORTORDER", 1, "PFSPRODUCTSELECTIONGROUP", 1, "CATALOGEDITION", 8);
            Insert("PFSPRODUCTSELECTIONGROUPITMMAP", "MASTERPRODUCTLINE", 3, "PFSPRODUCTSELECTIONGROUPITEM", 2);
            Insert("MASTERPRODUCTLINE", "ID", 3);
            Insert("PRODUCTLINEINCLUDE", "ID", 5, "CATALOGEDITION", 8, "MASTERPRODUCTLINE", 3, "LIFECYCLE", 1);
            Insert("LIFECYCLE", "ID", 1);
            Insert("CATALOGITEM", "ID", 100, "HEARINGINSTRUMENT", 10, "PRODUCTLINE", 5, "LIFECYCLE", 1);
            InsertInstrument(10, 700, 35, 1, 2, null);
            Insert("DESIGN", "ID", 20, "HEARINGINSTRUMENT", 10, "DESIGNGROUP", 3);
            Insert("AUDIOLOGYINSTRUMENT", "ID", 30, "DESIGN", 20, "CIRCUITFEATUREPACKAGE", 9);

            // The instrument is not mapped to the catalog, so only the variant that includes
            // internal matrices lists it.
            var table = new DataTable();
            // Load reads the reader the query returns; the second argument is left null.
            table.Load(selection.GetProductGroupsAndItems(8, null));
            Assert.Empty(table.Rows);
            // AppSettings is shared process-wide, so the key is removed in the finally block for
            // the tests that follow.
            Zenrovio.Framework.ConfigurationManager.AppSettings["IncludeInternalMatricesInProductSelection"] = "true";
            try
            {
                table = new DataTable();
                table.Load(selection.GetProductGroupsAndItems(8, null));
                // Assert.Single both checks there is one row and returns it.
                var row = Assert.Single(table.Rows.Cast<DataRow>());
                Assert.Equal("Group", row["GroupText"]);
                Assert.Equal("Item", row["ItemText"]);
            }
            finally
            {
                Zenrovio.Framework.ConfigurationManager.AppSettings.Remove("IncludeInternalMatricesInProductSelection");
            }
        }

        [Fact]
        public void StyleRepairModificationsAreTheProductsOfTheCatalogsFamilies()
        {
            var repair = Open<SQLiteRepairSelectionData>();
            // Recommended product 1 goes with family 700, which has an instrument in catalog 8.
            Insert("CATALOGEDITION", "ID", 8, "NAME", "Catalog");
            Insert("PRODUCTFAMILY", "ID", 700, "NAME", "Family");
            Insert("PRODUCTLINEINCLUDE", "ID", 5, "CATALOGEDITION", 8, "MASTERPRODUCTLINE", 3);
            InsertInstrument(10, 700, 35, 1, 2, null);
            Insert("CATALOGITEM", "ID", 100, "HEARINGINSTRUMENT", 10, "PRODUCTLINE", 5);
            Insert("RECOMMENDPRODUCT", "ID", 1, "NAME", "Product", "VALUE", 2.0);
            Insert("RECOMMENDPRODUCTFAMILYMAP", "PRODUCTFAMILY", 700, "RECOMMENDPRODUCT", 1);

            var table = new DataTable();
            table.Load(repair.GetStyleRepairModifications(8));
            Assert.Equal("Product", Assert.Single(table.Rows.Cast<DataRow>())["NAME"]);
            table = new DataTable();
            // No product line is included in catalog 9, so no family and no product is found.
            table.Load(repair.GetStyleRepairModifications(9));
            Assert.Empty(table.Rows);
        }

        [Fact]
        public void MemoryEnvironmentOffsetsAreReadForTheStyleGroupInSortOrder()
        {
            var environments = Open<SQLiteAudiologyMemoryEnvironmentData>();
            Insert("ADJUSTMENT", "ID", 1, "NAME", "Gain");
            Insert("ADJUSTMENT", "ID", 2, "NAME", "Compression");
            // Style 35 belongs to style group 7; the music environment (3) of family 700 lowers the
            // gain and then changes the compression of that group.
            Insert("ENVIRONMENTSTYLEGROUPITEM", "ENVIRONMENTSTYLEGROUP", 7, "STYLE", 35);
            // Compression is inserted first but has sort order 2.
            Insert("ENVIRONMENTADJUSTMENTMAP", "ADJUSTMENT", 2, "ENVIRONMENTSTYLEGROUP", 7, "ENVIRONMENT", 3, "PRODUCTFAMILY", 700, "SORTORDER", 2, "POSITIONCHANGE", 1.0, "INCLUDEINTARGETMATCH", "N");
            Insert("ENVIRONMENTADJUSTMENTMAP", "ADJUSTMENT", 1, "ENVIRONMENTSTYLEGROUP", 7, "ENVIRONMENT", 3, "PRODUCTFAMILY", 700, "SORTORDER", 1, "POSITIONCHANGE", -3.0, "INCLUDEINTARGETMATCH", "Y");
            // This row is for environment 4 and must not appear when environment 3 is read.
            Insert("ENVIRONMENTADJUSTMENTMAP", "ADJUSTMENT", 1, "ENVIRONMENTSTYLEGROUP", 7, "ENVIRONMENT", 4, "PRODUCTFAMILY", 700, "SORTORDER", 1, "POSITIONCHANGE", 2.0, "INCLUDEINTARGETMATCH", "Y");

            var rows = environments.GetMemoryEnvironmentOffsets(700, 3, 35).Tables["MemoryEnvironments"].Rows.Cast<DataRow>().ToArray();
            // Rows come back by SORTORDER, not by insertion order, so Gain comes before
            // Compression.
            Assert.Equal(new[] { "Gain", "Compression" }, rows.Select(r => (string)r["NAME"]));
            Assert.Equal(-3.0, Convert.ToDouble(rows[0]["POSITIONCHANGE"]));
            Assert.Equal("Y", rows[0]["INCLUDEINTARGETMATCH"]);
            // Style 34 is in no style group, so the same family and environment give no rows.
            Assert.Empty(environments.GetMemoryEnvironmentOffsets(700, 3, 34).Tables["MemoryEnvironments"].Rows);
        }
    }
}

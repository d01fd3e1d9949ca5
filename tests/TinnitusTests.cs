using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Feature.Providers.Tesla.TinnitusUserControl.Adjustments;
using Zenrovio.Dormerex.Audiology.Feature.Providers.Tesla.TinnitusUserControl.TaperLookup;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Translation;
using Xunit;

namespace Tests
{
    // An HIA aid whose parameters are a plain table and whose other members do nothing.
    internal abstract class PlainParameterAid : HIAInstrument
    {
        public readonly Dictionary<(ParamIdentifier, int), double> Values = new Dictionary<(ParamIdentifier, int), double>();

        protected PlainParameterAid(AudiologyInstrumentDefinition definition) : base(definition) { m_taperLookup = new HIATaperLookup(); }

        public override double GetParamValue(MemoryTypeID m, ParamIdentifier p) => GetParamValue(m, p, 0);
        public override double GetParamValue(MemoryTypeID m, ParamIdentifier p, int channel) => Values.TryGetValue((p, channel), out var v) ? v : 0;
        public override double SetParamValue(MemoryTypeID m, ParamIdentifier p, double value) => SetParamValue(m, p, 0, value);
        public override double SetParamValue(MemoryTypeID m, ParamIdentifier p, int channel, double value, bool clip = false) => Values[(p, channel)] = value;

        protected override string GetFFUPostProcessingFilename() => null;
        protected override string Serialize(bool serializingFromUndo) => null;
        protected override string Reserialize(string serializedData) => null;
        public override void GetRawPlayableRangesForInSituByInstrumentConfig(out Curve upperLimit, out Curve lowerLimit) { upperLimit = lowerLimit = null; }
        protected override void SetThresholdsToDefault(int memoryIndex) { }
        public override IDataLog AttachDataLogToInstrument(IDataLog dataLog) => dataLog;
        public override IDataLog ConstructDataLog(bool useSampleLogData) => null;
        public override IRecommendationsManager ConstructRecommendationsManager(IDataLog dataLog) => null;
        public override IRecommendationsManager ConstructRecommendationsManager(IDataLog dataLog, MemoryType memoryType) => null;
        protected override CopyFittingMementoAspect GetCopyFittingAspect(IAudiologyInstrument sourceInstrument) => null;
        public override IDataLog GetDataLog() => null;
        public override Version GetFirmwareVersion() => new Version(1, 0);
        protected override void OnSetCrossoversToDefaults(int memoryIndex) { }
        public override bool PrivateFirmwareAccessEnabled { get; set; }
        public override bool DigitalDampingOffered => false;
        public override string Serialize(SerializationType serializationType) => null;
    }

    // The tinnitus level user control: its step size (2 or 4 dB, fixed to 2 where the device
    // decides it), and the level table around the use output that the step size, the reserve
    // output and the attenuation limit write into the aid.
    public class TinnitusTests : IDisposable
    {
        // A firmware configuration that offers no firmware feature.
        public class NoFirmwareFeatures : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }

        // An HIA aid whose parameters are a plain table (index 18 anchors the level table).
        private sealed class Aid : PlainParameterAid
        {
            public Aid(params CircuitFeatures[] circuit) : base(Definition(circuit)) { }

            private static AudiologyInstrumentDefinition Definition(CircuitFeatures[] circuit)
            {
                var config = new AudiologyInstrumentConfig(ProductFamily.LionFlagship, Style.RIC13, new Matrix(120, 60), 1971, 320, FitDepth.Aperture, 0x3F99);
                return new AudiologyInstrumentDefinition(config, DispatchProxy.Create<IFirmwareConfiguration, NoFirmwareFeatures>(), new CircuitDefinition(circuit), Catalog.ZenrovioOpenMarket);
            }

            public double[] Table => Enumerable.Range(0, 35).Select(i => GetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument2, i)).ToArray();
        }

        // The attenuation limit: only its position is read.
        private sealed class Limit : HIAInstrumentAdjustmentBase
        {
            public Limit(int position) { m_name = "TinnitusLevelControlAttenuationLimit"; m_position = position; }
            public override AdjustmentType AdjustmentType => AdjustmentType.Firmware;
        }

        public TinnitusTests()
        {
            // No string tables ship: a label reads as its key number.
            TranslationManager.TranslationOverride = (key, audience, locale) => key;
        }

        public void Dispose()
        {
            TranslationManager.TranslationOverride = null;
        }

        private static (Aid, TeslaTinnitusLevelControlStepSize, TeslaTinnitusLevelControlReserveOutput) Build(int reserve, int limit, params CircuitFeatures[] circuit)
        {
            var aid = new Aid(circuit);
            var step = new TeslaTinnitusLevelControlStepSize(new TeslaTinnitusLevelControlStepSizeAdjustmentTaperLookup<Aid>(aid));
            var reserveOutput = new TeslaTinnitusLevelControlReserveOutput(step);
            var limitAdjustment = new Limit(limit);
            aid.Adjustments.Add(InstrumentAdjustment.TinnitusLevelControlStepSize, step);
            aid.Adjustments.Add(InstrumentAdjustment.TinnitusLevelControlReserveOutput, reserveOutput);
            aid.Adjustments.Add(InstrumentAdjustment.TinnitusLevelControlAttenuationLimit, limitAdjustment);
            step.SetParentInstrumentOnBaseClass(aid);
            reserveOutput.SetParentInstrumentOnBaseClass(aid);
            limitAdjustment.SetParentInstrumentOnBaseClass(aid);
            reserveOutput.SetPositionInternallyWithoutParameterChanges(reserve);
            return (aid, step, reserveOutput);
        }

        [Fact]
        public void StepSizeIs2Or4dBUnlessTheDeviceFixesItAndWritesTheLevelTableAroundTheAnchor()
        {
            var (aid, step, reserve) = Build(2, 1);
            Assert.Equal(new double[] { 2, 4 }, step.Taper);
            Assert.True(step.Enabled);

            // 2 dB, reserve 2, limit 1: up two steps and down two (limit + 1) around index 18,
            // the ends held flat.
            step.SetTinnitusLevelControlRangeParameters();
            double[] table = aid.Table;
            Assert.Equal(18, aid.GetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument12));
            Assert.Equal(new double[] { -4, -4, -2, 0, 2, 4, 4 }, table.Skip(15).Take(7));
            Assert.Equal(-4, table[0]);
            Assert.Equal(4, table[34]);
            var steps = step.GetStepUpAndDownForStepSizeAndReserveOutput(0, 2);
            Assert.Equal(2, steps.NumberOfStepsUpFromUseOutput);
            Assert.Equal(2, steps.NumberOfStepsDownFromUseOutput);

            // Choosing 4 dB moves the reserve output onto the 4 dB taper and rewrites the table;
            // reading the table back finds the 4 dB step again.
            step.SetPositionInternally(1);
            Assert.Equal(((int)AudiologyStringKeys.FourDecibels).ToString(), step.PerformanceString);
            Assert.Equal(new double[] { 0, 4, 8, 12 }, reserve.Taper);
            Assert.Equal(new double[] { -8, -4, 0, 4, 8, 8 }, aid.Table.Skip(16).Take(6));
            step.SetPositionInternallyWithoutParameterChanges(0);
            step.SyncPositionWithParameters();
            Assert.Equal(1, step.Position);

            // The reserve output alone rewrites the upper half: 4 dB times 3 steps.
            reserve.SetPositionInternally(3);
            Assert.Equal(new double[] { 0, 4, 8, 12, 12 }, aid.Table.Skip(18).Take(5));

            // A device that takes the step size from the control: only 2 dB, and the control
            // stays disabled whatever is asked.
            var (_, fixedStep, _) = Build(0, 0, CircuitFeatures.TakeCtlPlcBlkStpSizTaperFromCapp);
            Assert.Equal(new double[] { 2 }, fixedStep.Taper);
            Assert.False(fixedStep.Enabled);
            fixedStep.Enable(true);
            Assert.False(fixedStep.Enabled);
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Translation;

namespace Tests
{
    // Which remote control and streaming adjustments the Opal builders give an instrument, by the
    // features of its definition (OpalCommonAdjustments).
    public class OpalTests
    {
        private sealed class FeatureDefinition : AudiologyInstrumentDefinition
        {
            private readonly HashSet<AudiologyFeature> features;

            public FeatureDefinition(params AudiologyFeature[] features)
                : base(new AudiologyInstrumentConfig(ProductFamily.OpalTwo8Instrument, Style.RIC13, new Matrix(120, 60), 1971, 320, FitDepth.Aperture, 0x3F99), null, new CircuitDefinition(new CircuitFeatures[0]), Catalog.ZenrovioOpenMarket)
            {
                this.features = new HashSet<AudiologyFeature>(features);
            }

            public override bool SupportsAudiologyFeature(AudiologyFeature feature) => features.Contains(feature);
        }

        // The adjustment lists read only the instrument's definition.
        public class Aid : DispatchProxy
        {
            public AudiologyInstrumentDefinition Definition;

            protected override object Invoke(MethodInfo targetMethod, object[] args) =>
                targetMethod.Name == "get_Definition" ? Definition : throw new System.NotSupportedException(targetMethod.Name);

            public static IAudiologyInstrument With(params AudiologyFeature[] features)
            {
                IAudiologyInstrument ai = Create<IAudiologyInstrument, Aid>();
                ((Aid)(object)ai).Definition = new FeatureDefinition(features);
                return ai;
            }
        }

        private static string[] Names(IEnumerable<HIAInstrumentAdjustmentBase> adjustments) => adjustments.Select(a => a.Name).ToArray();

        [Fact]
        public void RemoteControlAndStreamingAdjustmentsFollowTheFeatures()
        {
            // No string tables ship with the tests: the adjustments' texts are their keys.
            TranslationManager.TranslationOverride = (key, audience, locale) => key;
            try
            {
                // Remote control switch, type and special feature, then streaming and its mode; the
                // Opal Two families list the special feature before the type.
                Assert.Equal(new[] { "RemoteControlEnabled", "RemoteControlType", "RemoteControlSpecialFeature", "AudioStreamingEnabled", "AudioStreamingMode" },
                    Names(OpalCommonAdjustments.GetOpalCommonAdjustments(Aid.With())));
                Assert.Equal(new[] { "RemoteControlEnabled", "RemoteControlSpecialFeature", "RemoteControlType", "AudioStreamingEnabled", "AudioStreamingMode" },
                    Names(OpalCommonAdjustments.GetOpalTwoCommonAdjustments(Aid.With())));

                // A remote microphone adds its switch and the mini mobile one.
                Assert.Equal(new[] { "RemoteControlEnabled", "RemoteControlType", "RemoteControlSpecialFeature", "AudioStreamingEnabled", "AudioStreamingMode", "RemoteMicEnabled", "MiniMobileEnabled" },
                    Names(OpalCommonAdjustments.GetOpalCommonAdjustments(Aid.With(AudiologyFeature.RemoteMic))));

                // Embedded streaming leaves out every streaming adjustment, the remote microphone too.
                Assert.Equal(new[] { "RemoteControlEnabled", "RemoteControlSpecialFeature", "RemoteControlType" },
                    Names(OpalCommonAdjustments.GetOpalTwoCommonAdjustments(Aid.With(AudiologyFeature.EmbeddedAudioStreaming, AudiologyFeature.RemoteMic))));

                // A hardwired product has none of them.
                Assert.Empty(OpalCommonAdjustments.GetOpalCommonAdjustments(Aid.With(AudiologyFeature.HardwiredProductShouldIgnoreThisFeature, AudiologyFeature.RemoteMic)));
            }
            finally
            {
                TranslationManager.TranslationOverride = null;
            }
        }
    }
}

/*
 * Checks which remote control and streaming adjustments the Opal builders list for a definition's
 * features, and how the remote's special feature adjustment works with the self check switch and
 * with tinnitus adjustments in the memories. Each fixture gives the code under test only what it
 * reads. A definition answers from a fixed feature set, an aid proxy exposes only that definition,
 * and a memory proxy holds its own adjustments and parent. Every test sets the static
 * TranslationOverride so that texts come back as their keys, and clears it in a finally block so
 * that other tests never see it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects;
using Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Translation;

namespace Tests
{
    // Which remote control and streaming adjustments the Opal builders give an instrument, by the
    // features of its definition (OpalCommonAdjustments).
    public class OpalTests
    {
        /// <summary>
        /// Its SupportsAudiologyFeature ignores the base class and answers from the features given,
        /// so an empty list means no feature is supported.
        /// </summary>
        private sealed class FeatureDefinition : AudiologyInstrumentDefinition
        {
            private readonly HashSet<AudiologyFeature> features;

            /// <summary>
            /// Aid.With uses this constructor, so its definitions are always of the
            /// OpalTwo8Instrument family.
            /// </summary>
            public FeatureDefinition(params AudiologyFeature[] features) : this(ProductFamily.OpalTwo8Instrument, features)
            {
            }

            /// <summary>
            /// The config values are the same for every family; the firmware configuration is null
            /// and the circuit has no features.
            /// </summary>
            public FeatureDefinition(ProductFamily family, params AudiologyFeature[] features)
                : base(new AudiologyInstrumentConfig(family, Style.RIC13, new Matrix(120, 60), 1971, 320, FitDepth.Aperture, 0x3F99), null, new CircuitDefinition(new CircuitFeatures[0]), Catalog.ZenrovioOpenMarket)
            {
                // A set, so a feature passed twice still counts once.
                this.features = new HashSet<AudiologyFeature>(features);
            }

            /// <summary>
            /// For example, Aid.With(AudiologyFeature.RemoteMic) answers true for RemoteMic and
            /// false for everything else.
            /// </summary>
            public override bool SupportsAudiologyFeature(AudiologyFeature feature) => features.Contains(feature);
        }

        // The adjustment lists read only the instrument's definition.
        public class Aid : DispatchProxy
        {
            /// <summary>
            /// A public field, because DispatchProxy.Create builds the proxy itself and the
            /// definition can only be set afterwards.
            /// </summary>
            public AudiologyInstrumentDefinition Definition;

            /// <summary>
            /// A property read reaches Invoke as its getter method, such as "get_Definition". Any
            /// other member throws with its name, so a builder that reads more than the definition
            /// fails the test loudly.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args) =>
                targetMethod.Name == "get_Definition" ? Definition : throw new System.NotSupportedException(targetMethod.Name);

            public static IAudiologyInstrument With(params AudiologyFeature[] features)
            {
                // The object Create returns is also an Aid, so the cast reaches its Definition
                // field.
                IAudiologyInstrument ai = Create<IAudiologyInstrument, Aid>();
                ((Aid)(object)ai).Definition = new FeatureDefinition(features);
                return ai;
            }
        }

        // A memory of an instrument, with only the adjustments put into it.
        public class BareMemory : DispatchProxy
        {
            /// <summary>
            /// Each proxy has its own MemoryAdjustments, which start empty.
            /// </summary>
            private readonly MemoryAdjustments adjustments = new MemoryAdjustments();
            /// <summary>
            /// This is returned as ParentInstrument; it stays null unless a test sets it.
            /// </summary>
            public IAudiologyInstrument Instrument;

            /// <summary>
            /// Only Adjustments and ParentInstrument are answered. Any other member returning a
            /// value type gets that type's default (0, false), and reference or void members get
            /// null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.Name == "get_Adjustments" ? adjustments : method.Name == "get_ParentInstrument" ? Instrument
                : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }

        // An Opal aid of a family and features, whose parameters are a plain table and which has
        // no paired aid's address.
        private sealed class Opal : PlainParameterAid
        {
            /// <summary>
            /// The features are passed through to a FeatureDefinition of the given family.
            /// </summary>
            public Opal(ProductFamily family, params AudiologyFeature[] features) : base(new FeatureDefinition(family, features)) { }

            /// <summary>
            /// The paired aid's address is always invalid, which is the condition the self check
            /// test depends on.
            /// </summary>
            public override bool IsE2EPairAddressValid() => false;
        }

        /// <summary>
        /// The order of the names is kept, so the assertions check the builders' order as well as
        /// their contents.
        /// </summary>
        private static string[] Names(IEnumerable<HIAInstrumentAdjustmentBase> adjustments) => adjustments.Select(a => a.Name).ToArray();

        [Fact]
        public void RemoteControlAndStreamingAdjustmentsFollowTheFeatures()
        {
            // No string tables ship with the tests: the adjustments' texts are their keys.
            TranslationManager.TranslationOverride = (key, audience, locale) => key;
            // The override is static, so it must be reset whatever the assertions do.
            try
            {
                // Remote control switch, type and special feature, then streaming and its mode; the
                // Opal Two families list the special feature before the type.
                Assert.Equal(new[] { "RemoteControlEnabled", "RemoteControlType", "RemoteControlSpecialFeature", "AudioStreamingEnabled", "AudioStreamingMode" },
                    Names(OpalCommonAdjustments.GetOpalCommonAdjustments(Aid.With())));
                // Same empty definition as above; only the order of the special feature and the
                // type differs.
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

        [Fact]
        public void TheSelfCheckSwitchRefusedForWantOfAPairedAidLeavesTheRemoteSelfCheckAlone()
        {
            TranslationManager.TranslationOverride = (key, audience, locale) => key;
            try
            {
                // An aid with no features.
                var aid = new Opal(ProductFamily.OpalTwo8Instrument);
                // The aid already has one memory, with no parent set, when the adjustments are
                // added to it.
                aid.Memories.Add(DispatchProxy.Create<IMemory, BareMemory>());
                var remote = new OpalRemoteControlSpecialFeatureAdjustment();
                var selfCheck = new OpalE2ESelfCheckInitializationEnabledAdjustment();
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(remote, aid);
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(selfCheck, aid);
                // The starting positions are set without parameter changes: the switch is on (1)
                // and the remote is on SelfCheck.
                selfCheck.SetPositionInternallyWithoutParameterChanges(1);
                remote.SetPositionInternallyWithoutParameterChanges((int)RemoteControlSpecialFeature.SelfCheck);
                ((ITaperAndPerformanceStringUpdateable)remote).UpdateTaperAndPerformanceString(true);

                // Without a paired aid's address the switch stays on, and so does the remote's self check.
                selfCheck.Position = 0;

                // Setting the position to 0 was refused, so the position is still 1.
                Assert.Equal(1, selfCheck.Position);
                Assert.Equal((int)RemoteControlSpecialFeature.SelfCheck, remote.Position);
                // The SelfCheck choice is still enabled in the remote's taper.
                Assert.True(remote.Taper.EnabledStates[(int)RemoteControlSpecialFeature.SelfCheck]);
            }
            finally
            {
                TranslationManager.TranslationOverride = null;
            }
        }

        [Fact]
        public void ATinnitusChangeStillReachesTheRemoteFeaturesOfAThreeMemoryAidDesynchronizedAndSynchronizedAgain()
        {
            TranslationManager.TranslationOverride = (key, audience, locale) => key;
            try
            {
                // A three-memory aid of the IndriMidLevelInstrument family that supports the
                // tinnitus generator.
                var aid = new Opal(ProductFamily.IndriMidLevelInstrument, AudiologyFeature.TinnitusGenerator);
                for (int i = 0; i < 3; i++)
                {
                    var memory = DispatchProxy.Create<IMemory, BareMemory>();
                    ((BareMemory)(object)memory).Instrument = aid;
                    var tinnitus = new TinnitusEnabledAdjustment();
                    // The adjustment is stored under its own Name; the last step looks it up as
                    // "TinnitusEnabled".
                    memory.Adjustments.Add(tinnitus.Name, tinnitus);
                    tinnitus.SetParentMemory(memory);
                    aid.Memories.Add(memory);
                }
                var remote = new OpalRemoteControlSpecialFeatureAdjustment();
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(remote, aid);
                // Counts how many times the remote's TaperChanged event is raised.
                int updates = 0;
                remote.TaperChanged += (s, e) => updates++;

                // The memories are synchronized, desynchronized and synchronized again before any
                // tinnitus change.
                remote.ProcessMemoriesSynchronized();
                remote.DesynchronizeMemories();
                remote.ProcessMemoriesSynchronized();
                // A change to one memory's tinnitus switch after the second synchronization.
                aid.Memories[0].Adjustments["TinnitusEnabled"].Position = 1;

                // Exactly one update is expected: no update, or a repeated one, fails the test.
                Assert.Equal(1, updates);
            }
            finally
            {
                TranslationManager.TranslationOverride = null;
            }
        }
    }
}

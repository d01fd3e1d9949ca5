/*
 * Builds the Opal wireless adjustments lazily as iterators, and yields nothing at all when the
 * definition has the hardwired-ignore feature. Both methods yield the same adjustments and differ
 * only in the order of the special-feature and type adjustments. Streaming adjustments are yielded
 * only when streaming is not embedded, and the remote-mic and mini-mobile ones also require
 * RemoteMic support.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    public static class OpalCommonAdjustments
    {
        /// <summary>
        /// Example: a definition with RemoteMic and neither EmbeddedAudioStreaming nor the
        /// hardwired flag yields seven adjustments; with EmbeddedAudioStreaming it yields three.
        /// Each enumeration checks the definition again and creates new instances.
        /// </summary>
        public static IEnumerable<HIAInstrumentAdjustmentBase> GetOpalCommonAdjustments(IAudiologyInstrument ai)
        {
            if (!ai.Definition.SupportsAudiologyFeature(AudiologyFeature.HardwiredProductShouldIgnoreThisFeature))
            {
                yield return new OpalRemoteControlEnabledAdjustment();
                yield return new OpalRemoteControlTypeAdjustment();
                yield return new OpalRemoteControlSpecialFeatureAdjustment();
                if (!ai.Definition.SupportsAudiologyFeature(AudiologyFeature.EmbeddedAudioStreaming))
                {
                    yield return new HIAAudioStreamingEnabled();
                    yield return new HIAAudioStreamingMode();
                    if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteMic))
                    {
                        yield return new HIARemoteMicEnabledAdjustment();
                        yield return new HIAMiniMobileEnabledAdjustment();
                    }
                }
            }
        }

        /// <summary>
        /// Same feature checks as above, but the special-feature adjustment comes before the type
        /// adjustment; OpalTwo16InstrumentBuilder uses this list.
        /// </summary>
        public static IEnumerable<HIAInstrumentAdjustmentBase> GetOpalTwoCommonAdjustments(IAudiologyInstrument ai)
        {
            if (!ai.Definition.SupportsAudiologyFeature(AudiologyFeature.HardwiredProductShouldIgnoreThisFeature))
            {
                yield return new OpalRemoteControlEnabledAdjustment();
                yield return new OpalRemoteControlSpecialFeatureAdjustment();
                yield return new OpalRemoteControlTypeAdjustment();
                if (!ai.Definition.SupportsAudiologyFeature(AudiologyFeature.EmbeddedAudioStreaming))
                {
                    yield return new HIAAudioStreamingEnabled();
                    yield return new HIAAudioStreamingMode();
                    if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteMic))
                    {
                        yield return new HIARemoteMicEnabledAdjustment();
                        yield return new HIAMiniMobileEnabledAdjustment();
                    }
                }
            }
        }
    }
}

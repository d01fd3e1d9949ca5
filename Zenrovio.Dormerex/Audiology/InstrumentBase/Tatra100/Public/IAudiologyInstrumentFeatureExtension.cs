/*
 * Extension methods expose feature lookup and external-provider registration through the
 * IAudiologyInstrument interface. Both delegate to the FeatureBuilder of a TatraInstrument and
 * fall back to a default result for any other instrument or a null builder.
 */
using System;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Feature;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Public
{

	public static class IAudiologyInstrumentFeatureExtension
	{

		public static T GetFeature<T>(this IAudiologyInstrument instrument) 
            where T : IFeature
		{
            if(instrument is TatraInstrument)
            {
                TatraInstrument inst = instrument as TatraInstrument;
                if(inst.FeatureBuilder != null)
                    return inst.FeatureBuilder.GetFeature<T>(); 
            }
			// Reached for a non-Tatra instrument or a null builder; for a reference-type T this is
			// null.
			return default(T);
		}

		public static IDisposable AddExternalProviderToFeatureComposition<E>(this IAudiologyInstrument instrument, E externalFeatureProvider) 
            where E : IExternalFeatureProvider
		{
            if (instrument is TatraInstrument)
            {
                TatraInstrument inst = instrument as TatraInstrument;
                if (inst.FeatureBuilder != null)
                    return inst.FeatureBuilder.AddExternalProviderToFeatureComposition<E>(externalFeatureProvider);
            }
            // Callers receive null rather than a disposable here, so they must null-check before
            // disposing.
            return null;
		}

	}

}

/*
 * Resolves an audiology provider of a requested type from a MEF composition container for
 * instrument type I, and caches one result per requested type. Candidates are searched in tiers:
 * exports for I, then for TatraInstrument, then for HIAInstrument, then general IAudiologyProvider
 * exports. The first tier with any export that is also a T wins. In the first two tiers, tinnitus
 * and AutoAcc provider types are returned only when the instrument definition supports that
 * feature.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument.ProviderInterfaces;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InternalProviders;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Feature
{
	internal class TatraInstrumentFeatureProviderBuilder<I> : IAudiologyProviderFactory where I : TatraInstrument
	{
		private CompositionContainer _container;

		private readonly AudiologyInstrumentDefinition _instrumentDefinition;

		/// <summary>
		/// Keyed by requested type. It also stores null results (no match or unsupported feature),
		/// so a miss is remembered until the cache is cleared.
		/// </summary>
		private Dictionary<Type, object> _cachedProviders = new Dictionary<Type, object>();

		public TatraInstrumentFeatureProviderBuilder(CompositionContainer container, AudiologyInstrumentDefinition definition)
		{
			_container = container;
			_instrumentDefinition = definition;
		}

		/// <summary>
		/// Call this after the container's exports change; otherwise earlier lookups, including
		/// misses, keep being returned.
		/// </summary>
		public void ContainerHasBeenModifiedSoClearCaches()
		{
			_cachedProviders.Clear();
		}

		public T GetAudiologyProvider<T>() where T : IAudiologyProvider
		{
			if (!_cachedProviders.ContainsKey(typeof(T)))
			{
				// Resolution runs only on the first request for each type.
				_cachedProviders.Add(typeof(T), GetAudiologyProvider_Private<T>());
			}
			return (T)_cachedProviders[typeof(T)];
		}

		private T GetAudiologyProvider_Private<T>()
		{
			// Each query keeps only exports that are also a T.
			IEnumerable<IAudiologyInstrumentProvider<I>> enumerable = from specificProvider in _container.GetExportedValues<IAudiologyInstrumentProvider<I>>()
				where specificProvider is T
				select specificProvider;
			IEnumerable<IAudiologyInstrumentProvider<TatraInstrument>> enumerable2 = from tatraProvider in _container.GetExportedValues<IAudiologyInstrumentProvider<TatraInstrument>>()
				where tatraProvider is T
				select tatraProvider;
			IEnumerable<IAudiologyInstrumentProvider<HIAInstrument>> enumerable3 = from hiaProvider in _container.GetExportedValues<IAudiologyInstrumentProvider<HIAInstrument>>()
				where hiaProvider is T
				select hiaProvider;
			IEnumerable<IAudiologyProvider> enumerable4 = from generalAudiologyProvider in _container.GetExportedValues<IAudiologyProvider>()
				where generalAudiologyProvider is T
				select generalAudiologyProvider;
			if (enumerable.Count() > 0)
			{
				string name = typeof(T).Name;
				// This tests the requested type's name, not the export's. The provider is returned
				// only if the definition exists and supports tinnitus relief; otherwise the result
				// is default.
				if (name.Contains("tinnitus") || name.Contains("Tinnitus"))
				{
					if (_instrumentDefinition != null && _instrumentDefinition.SupportsAudiologyFeature(AudiologyFeature.Tinnitus_SoundTherapy_TinnitusRelief))
					{
						return (T)enumerable.First();
					}
					return default(T);
				}
				if (name.Contains("autoacc") || name.Contains("AutoAcc"))
				{
					if (_instrumentDefinition != null && _instrumentDefinition.SupportsAudiologyFeature(AudiologyFeature.AutoAcc))
					{
						return (T)enumerable.First();
					}
					return default(T);
				}
				// Other types take the first match in this tier without any feature check.
				return (T)enumerable.FirstOrDefault();
			}
			// Reached only when no I-specific export is a T. The same feature checks then apply to
			// exports registered for TatraInstrument.
			if (enumerable2.Count() > 0)
			{
				string name2 = typeof(T).Name;
				if (name2.Contains("tinnitus") || name2.Contains("Tinnitus"))
				{
					if (_instrumentDefinition != null && _instrumentDefinition.SupportsAudiologyFeature(AudiologyFeature.Tinnitus_SoundTherapy_TinnitusRelief))
					{
						return (T)enumerable2.First();
					}
					return default(T);
				}
				if (name2.Contains("autoacc") || name2.Contains("AutoAcc"))
				{
					if (_instrumentDefinition != null && _instrumentDefinition.SupportsAudiologyFeature(AudiologyFeature.AutoAcc))
					{
						return (T)enumerable2.First();
					}
					return default(T);
				}
				return (T)enumerable2.FirstOrDefault();
			}
			// The HIA and general tiers apply no feature checks.
			if (enumerable3.Count() > 0)
			{
				return (T)enumerable3.FirstOrDefault();
			}
			if (enumerable4.Count() > 0)
			{
				return (T)enumerable4.FirstOrDefault();
			}
			return default(T);
		}
	}
}

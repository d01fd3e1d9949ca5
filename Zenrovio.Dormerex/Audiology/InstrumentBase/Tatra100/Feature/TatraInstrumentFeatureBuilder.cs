/*
 * Builds a MEF composition container for one Tatra instrument and uses it to find, create and
 * check audiology features, diagnostics and notification centers. The container is built lazily on
 * first use from this assembly and an optional provider assembly, and is seeded with the
 * instrument, support tokens, this gateway and a provider factory. Composing this object then
 * fills the long- and short-running discoverer lists, which the feature queries filter by support
 * and usability. External providers can be added and later removed through returned tokens, and
 * Dispose tears the container down so the next use rebuilds it.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Feature;
using Zenrovio.Dormerex.Audiology.Feature.Diagnostics;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InternalProviders;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.FeatureNotification;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Feature
{
    public class TatraInstrumentFeatureBuilder<I> : ITatraFeatureBuilder, IFeatureGateway, IDisposable, ITatraDiagnosticsBuilder
         where I : TatraInstrument
    {
        /// <summary>
        /// Feature ids checked against the instrument definition to decide which support tokens are
        /// exported into the container.
        /// </summary>
        private const AudiologyFeature TinnitusAudiologyFeature = (AudiologyFeature)72;
        private const AudiologyFeature SoundPointAudiologyFeature = (AudiologyFeature)50;

        /// <summary>
        /// Null until first use and again after Dispose; every public member builds it before
        /// touching it.
        /// </summary>
        private CompositionContainer _container;
        private TatraInstrumentFeatureProviderBuilder<I> _featureProviderBuilder;

        /// <summary>
        /// Filled by ComposeParts in ComposeFeatureDiscoverers; this list is not marked for
        /// recomposition.
        /// </summary>
        [ImportMany]
        private System.Collections.Generic.List<IFeatureDiscovery<ILongRunningFeature>> _longRunningFeatureDiscoverers;

        /// <summary>
        /// Marked for recomposition, so this list can be refilled when parts are added to or
        /// removed from the container later.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        private System.Collections.Generic.List<IFeatureDiscovery<IShortRunningFeature>> _shortRunningFeatureDiscoverers;

        // Flag to fix a stack overflow issue when disposing.
        private bool _disposing;

        // The storage class that provides the action to dispose the external provider from composition
        private class DisposableActionToken : IDisposable
        {
            /// <summary>
            /// Runs once per Dispose call; calling Dispose twice runs the action twice.
            /// </summary>
            private readonly Action _disposeAction;

            public DisposableActionToken(Action action)
            {
                this._disposeAction = action;
            }

            public void Dispose()
            {
                // Dispose of the provider from composition
                this._disposeAction.Invoke();
            }
        }

        /// <summary>
        /// No composition happens here; the container is only built when a member first needs it.
        /// </summary>
        public TatraInstrumentFeatureBuilder(I instrument, string providerBase)
        {
            this.Instrument = instrument;
            this.ProviderBase = providerBase;
        }

        private string ProviderBase { get; set; }
        private I Instrument { get; set; }

        private void ConstructCompositionContainer()
        {
            // Building only while the container is null keeps the exported values below from being
            // added twice.
            if (_container == null)
            {
                var catalog = new AggregateCatalog();
                // The SoundPoint and tinnitus implementations, the Tatra providers (SoundPoint,
                // tinnitus, tinnitus reserve output) and the event bus are parts of this assembly.
                catalog.Catalogs.Add(
                    new AssemblyCatalog(typeof(TatraInstrumentFeatureBuilder<>).Assembly));

                // Adds "Zenrovio.Hia.Audiology.Feature.Providers." plus ProviderBase; for example
                // "X" loads "Zenrovio.Hia.Audiology.Feature.Providers.X". A null or empty
                // ProviderBase adds nothing.
                if (!string.IsNullOrEmpty(this.ProviderBase))
                {
                    // Assembly.Load throws rather than returning null when the named assembly
                    // cannot be resolved.
                    System.Reflection.Assembly asm = System.Reflection.Assembly.Load(string.Format("Zenrovio.Hia.Audiology.Feature.Providers.{0}", this.ProviderBase));
                    if (asm != null)
                    {
                        catalog.Catalogs.Add(
                            new AssemblyCatalog(asm));
                    }
                }

                _container = new CompositionContainer(catalog);

                // Compose in the instrument under its concrete type when it is more specific than the base type.
                if (typeof(I) != typeof(TatraInstrument))
                {
                    _container.ComposeExportedValue<I>(this.Instrument);
                }

                // Compose in the Tinnitus support tokens if the Tinnitus Feature has been enabled.
                if (this.Instrument.Definition.SupportsAudiologyFeature(TinnitusAudiologyFeature))
                {
                    _container.ComposeExportedValue(new TinnitusFeatureSupportToken());
                    _container.ComposeExportedValue(new TinnitusE2EFeatureSupportToken());
                }

                // Compose in the SoundPoint support token if the SoundPoint Feature has been enabled. Else we will find it unsupported
                if (this.Instrument.Definition.SupportsAudiologyFeature(SoundPointAudiologyFeature))
                {
                    _container.ComposeExportedValue(new SoundPointFeatureSupportToken());
                }

                // Lets composed parts import this gateway; Dispose releases this same export
                // before disposing the container.
                _container.ComposeExportedValue<IFeatureGateway>(this);

                _container.ComposeExportedValue<TatraInstrument>(this.Instrument);

                _container.ComposeExportedValue<HIAInstrument>(this.Instrument);

                // Created after all other values are exported, because it takes the container, and
                // then exported so that parts can import it as their provider factory.
                _featureProviderBuilder = new TatraInstrumentFeatureProviderBuilder<I>(_container, this.Instrument.Definition);
                _container.ComposeExportedValue<IAudiologyProviderFactory>(_featureProviderBuilder);
            }
        }

        private void ComposeFeatureDiscoverers()
        {
            this.ConstructCompositionContainer();
            // Fills the ImportMany lists on this object from the container built above.
            _container.ComposeParts(this);
        }

        public void ComposeLongRunningFeatures()
        {
            // A discoverer counts only if it reports support and has a non-null Lifetime; each
            // match is cast and asked to create its long-running feature.
            this.EnsureFeatureDiscoverersCreated();

            foreach (var featureSupportProvider in _longRunningFeatureDiscoverers.Where(featureSupportProvider =>
                featureSupportProvider.IsFeatureSupported && featureSupportProvider.Lifetime != null))
            {
                (featureSupportProvider as ILongRunningFeature).CreateForLongRunning();
            }
        }

        public F GetFeature<F>() where F : IFeature
        {
            // Long-running discoverers are searched first, and the short-running ones only when
            // none match. A discoverer must implement IFeatureCreator<F> and report both supported
            // and usable.
            this.EnsureFeatureDiscoverersCreated();

            // First check via discovery
            var longTermFeatureCreator =
                _longRunningFeatureDiscoverers.Where(featureSupportProvider =>
                        featureSupportProvider is IFeatureCreator<F> && featureSupportProvider.IsFeatureSupported && featureSupportProvider.IsFeatureUsable)
                        .Select(featureSupportProvider => featureSupportProvider as IFeatureCreator<F>).FirstOrDefault();
            if (longTermFeatureCreator != null)
            {
                return longTermFeatureCreator.Feature.Value;
            }
            else
            {
                var shortTermFeatureCreator =
                    _shortRunningFeatureDiscoverers.Where(
                            shortTermFeatureDiscoverer =>
                                shortTermFeatureDiscoverer is IFeatureCreator<F> && shortTermFeatureDiscoverer.IsFeatureSupported && shortTermFeatureDiscoverer.IsFeatureUsable)
                                .Select(shortTermFeatureDiscoverer => shortTermFeatureDiscoverer as IFeatureCreator<F>)
                                .FirstOrDefault();
                if (shortTermFeatureCreator != null)
                {
                    return shortTermFeatureCreator.Feature.Value;
                }
            }
            // Returned when no discoverer matches, so reference feature types come back as null.
            return default(F);
        }

        public D GetDiagnostics<D>() where D : IDiagnostics
        {
            EnsureFeatureDiscoverersCreated();
            // Returns the first diagnostics export of type D, or the default when none exists.
            return _container.GetExportedValues<D>().FirstOrDefault();
        }

        private void EnsureFeatureDiscoverersCreated()
        {
            // A missing or empty long-running list also triggers composition, so an instrument
            // with no long-running discoverers recomposes this object on each call.
            if (_container == null || _longRunningFeatureDiscoverers == null || _longRunningFeatureDiscoverers.Count == 0)
            {
                this.ComposeFeatureDiscoverers();
            }
        }

        public IDisposable AddExternalProviderToFeatureComposition<E>(E externalFeatureProvider)
            where E : IExternalFeatureProvider
        {
            ConstructCompositionContainer();
            // A provider is added only if no export of type E is present yet; otherwise null is
            // returned and nothing changes. For example, a second call with the same E before the
            // first token is disposed returns null.
            if (_container.GetExportedValues<E>().Count() == 0)
            {
                var batch = new CompositionBatch();
                var part = batch.AddExportedValue(externalFeatureProvider);
                _container.Compose(batch);
                // The provider builder's caches are cleared after every add or remove so that it
                // sees the changed container.
                _featureProviderBuilder.ContainerHasBeenModifiedSoClearCaches();
                return new DisposableActionToken(() =>
                {
                    // After Dispose the container is null and the token does nothing; it also does
                    // nothing if E is no longer exported.
                    if (_container != null)
                    {
                        if (_container.GetExportedValues<E>().Any())
                        {
                            var removeBatch = new CompositionBatch();
                            removeBatch.RemovePart(part);
                            _container.Compose(removeBatch);
                            _featureProviderBuilder.ContainerHasBeenModifiedSoClearCaches();
                        }
                    }
                });
            }
            return null;
        }

        public IFeatureNotificationCenter<T> GetFeatureNotificationCenter<T>()
            where T : FeatureNotification.INotification
        {
            // Only builds the container; the feature discoverers do not need to be composed to
            // look up a notification center.
            ConstructCompositionContainer();
            return _container.GetExportedValues<IFeatureNotificationCenter<T>>().FirstOrDefault();
        }

        public bool IsFeatureSupported<F>() where F : IFeature
        {
            // Unlike GetFeature, this ignores IsFeatureUsable, so a feature can be reported as
            // supported while GetFeature still returns the default.
            this.EnsureFeatureDiscoverersCreated();

            // First check via discovery
            if (_longRunningFeatureDiscoverers.Where(featureSupportProvider =>
                featureSupportProvider is IFeatureCreator<F> && featureSupportProvider.IsFeatureSupported)
                .Select(featureSupportProvider => featureSupportProvider as IFeatureCreator<F>).Count() > 0)
            {
                return true;
            }
            else
            {
                if (_shortRunningFeatureDiscoverers.Where(
                        shortTermFeatureDiscoverer =>
                            shortTermFeatureDiscoverer is IFeatureCreator<F> && shortTermFeatureDiscoverer.IsFeatureSupported)
                            .Select(shortTermFeatureDiscoverer => shortTermFeatureDiscoverer as IFeatureCreator<F>).Count()
                    > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void Dispose()
        {
            // The flag blocks a nested Dispose call while the gateway export is being released and
            // the container is being torn down.
            if (_container != null && !_disposing)
            {
                _disposing = true;    
                var featureGateway = _container.GetExport<IFeatureGateway>();
                _container.ReleaseExport(featureGateway);
                _container.Dispose();
                _container = null;
            }
            // Cleared on every exit, so a later call after the container has been rebuilt disposes
            // it again.
            _disposing = false;
        }
    }
}

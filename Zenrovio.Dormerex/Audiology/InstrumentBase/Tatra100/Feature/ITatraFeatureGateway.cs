/*
 * Declares two builders. One hands out diagnostics by requested type. The other extends the
 * feature gateway with typed notification centers, adding external feature providers through a
 * disposable handle, and composing long-running features.
 */
using System;
using Zenrovio.Dormerex.Audiology.Feature;
using Zenrovio.Dormerex.Audiology.Feature.Diagnostics;
using Zenrovio.Dormerex.Audiology.FeatureNotification;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Feature
{
    public interface ITatraDiagnosticsBuilder
    {
        D GetDiagnostics<D>() where D : IDiagnostics;
    }

    public interface ITatraFeatureBuilder : IFeatureGateway, IDisposable
    {
        IFeatureNotificationCenter<T> GetFeatureNotificationCenter<T>() where T : INotification;

        IDisposable AddExternalProviderToFeatureComposition<E>(E externalFeatureProvider)
            where E : IExternalFeatureProvider;

        void ComposeLongRunningFeatures();
    }
}

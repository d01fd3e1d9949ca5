/*
 * Extends the sound point feature with interpolator setup that can be cancelled and report
 * progress, or start from previously saved matrices.
 */
using System;
using System.Threading;

namespace Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces
{
    public interface ISoundPointMobileFeature : ISoundPointFeature
    {
        void InitializeInterpolator(CancellationToken cancellationToken = default(CancellationToken), IProgress<int> progress = null);
        void InitializeInterpolator(IRetrievedMatrices savedMatrices);
        IRetrievedMatrices SavedMatrices { get; }

    }
}

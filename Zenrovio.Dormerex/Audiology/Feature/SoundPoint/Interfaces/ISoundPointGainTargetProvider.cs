/*
 * Exposes gain target views as an observable collection, so listeners see additions and removals.
 */
using System.Collections.ObjectModel;

namespace Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces
{
    public interface ISoundPointGainTargetProvider
    {
        ObservableCollection<ISoundPointGainTargetView> GainTargets { get; }
    }
}

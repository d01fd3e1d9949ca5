/*
 * Exposes tracked parameter views in an observable collection, with each view reporting its own
 * property changes.
 */
using System.Collections.ObjectModel;

namespace Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces
{
    public interface ISoundPointParameterTracker
    {
        ObservableCollection<ISoundPointParameterView> TrackedParameters { get; }
    }
}

using System.Collections.ObjectModel;

namespace Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces
{
    /// <summary>
    /// Contract for the sound map feature: builds the interpolator, moves the map point, and
    /// applies or reverts the resulting changes on the fitting.
    /// </summary>
    public interface ISoundPointFeature : IFeature
    {
        void InitializeInterpolator();
        void DoSoundPointFeatureChanges();
        void UndoSoundPointFeatureChanges();
        /// <summary>
        /// Map positions run from -1.0 to 1.0 either way, as the host's field gives them (centre 0).
        /// </summary>
        void DoInterpolation(double xMapPosition, double yMapPosition);
        ObservableCollection<ISoundPointParameterView> TrackedParameters { get; }
        void UpdateAudiologyModelsForSubjectiveSpace();
        ObservableCollection<ISoundPointGainTargetView> GainTargets { get; }
        void ReflectSubjectiveSpaceParametersToAdjustments();
        bool IsMemoryAllowedForSoundPoint(int memIndex);
    }
}

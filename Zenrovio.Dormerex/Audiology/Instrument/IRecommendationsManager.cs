using System;
using System.Collections;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Fetches recommendations and applies the checked ones by category.
    /// </summary>
    public interface IRecommendationsManager
    {
        /// <summary>
        /// Gets a list of nominal recommendations which would be shown in the AR Recommendations dialog at any time.
        /// </summary>
        /// <returns>a collection of IRecommendations that would be seen in the AR Recommendations dialog</returns>
        ArrayList GetRecommendations(RecommendationCategory recommendationCategory);
        
        /// <summary>
        /// Applies all the <see cref="IRecommendation"/> objects in this collection which have had their 
        /// <see cref="IRecommendation.Checked"/> property set to true.
        /// </summary>
        void ApplyRecommendations(RecommendationCategory recommendationCategory);

        /// <summary>
        /// An event which notifies the applying recommendations dialog or RecommendationListDialog for the application manager 
        /// that recommendations have been changed and should be refreshed to notify users
        /// <see cref="IRecommendation.Checked"/>".
        /// </summary>
        event EventHandler RecommendationsChanged;

        /// <summary>
        /// Determines whether the data log reset recommendations has been checked.
        /// </summary>
        /// <returns>true if any of the recommendations will cause data log reset or false otherwise</returns>
        bool DataLogResetRecommendationIsChecked();

        /// <summary>
        /// Updates the recommendations in the applying recommendations dialog when the user resets the data log.
        /// </summary>
        void UpdateRecommendationsForDataLogReset();
    }
}

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Common interface for AdjustmentRecommendations and GeneralRecommendations
    /// </summary>
    public interface IRecommendation
    {
        /// <summary>
        /// UI text to be displayed in the applying recommendations dialog or RecommendationListDialog for the application manager
        /// Should typically be <see cref="UndoText"/> negated when <see cref="Checked"/> is true.
        /// </summary>
        string DisplayText { get; }

        /// <summary>
        /// UI text for the recommendation when applied.
        /// </summary>
        string UndoText { get; }

        /// <summary>
        /// Gets whether the recommendation's conditions are met (<see cref="AdjustmentRecommendation.ConditionMet"/>
        /// or <see cref="GeneralRecommendation.ConditionsMet"/>).
        /// </summary>
        bool ConditionMet { get; }

        /// <summary>
        /// This represents whether the check box corresponding to the recommendation in the UI will show 
        /// whether the recommendation is checked or not and when checked it behaves differently
        /// <see cref="AdjustmentRecommendation.Checked"/> or <see cref="GeneralRecommendation.Checked"/>.
        /// </summary>
        bool Checked { get; set; }

        /// <summary>
        /// This represents what people would use as counseling documents to tell patients about the impact 
        /// of recomemmended settings. This is used in the AR Recommendations dialog and DHA (Apeipa) Manage Application Dialog.
        /// The Checked state of the recommendation should be remembered even between AR Recommendations / Manage Application Dialogs
        /// <see cref="AdjustmentRecommendation.Checked"/> or <see cref="GeneralRecommendation.Checked"/>.
        /// </summary>
        bool Counseling { get; }

        /// <summary>
        /// Provides the recommendation categories of <see cref="RecommendationCategory.None"/>, 
        /// <see cref="RecommendationCategory.AllSettings"/>
        /// or <see cref="RecommendationCategory.FineTuningOnly"/> enabling multiple sets of recommendations to be fetched.
        /// </summary>
        RecommendationCategory Category { get; }
    }
}

/*
 * Lists the keys of texts worded per product line, which an instrument turns into the text for the
 * current language.
 */
namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// Texts whose wording differs between product lines; an instrument gives the text of one
	/// in the current language (IAudiologyInstrument.GetTranslatedSynonym).
	/// </summary>
	public enum Synonyms
	{
		/// <summary>
		/// Members have no explicit values, so they number from 0 in declaration order. Inserting
		/// or reordering one shifts the number of every member after it.
		/// </summary>
		ConnectionManualStreamQueryOptionE,
		ConnectionManualStreamQueryOptionF,
		ConnectionManualStreamQueryOptionG,
		DIR,
		DirectionalMicrophone,
		DynamicRangeMarketingText,
		FeatureOverviewImage,
		FeaturesListText,
		FeedbackCancellation,
		FittingRangeMarketingText,
		HearingLossMarketingText,
		InfoSubMenuOptionA5,
		LanguageOptionTtyText,
		MachineNoiseSynonym,
		NoiseManagement,
		PartsNavigatorEdgeOption,
		PartsNavigatorExtendedOption,
		PartsNavigatorFoldedOption,
		PartsNavigatorForcedExtendedOption,
		PartsNavigatorForcedNoOcclusionOption,
		PartsNavigatorInvertOption,
		PartsNavigatorOpenOption,
		PartsNavigatorOtherOption,
		PatientLogSubMenuOptionA,
		PatientLogSubMenuOptionB,
		PatientLogSubMenuOptionC,
		PatientLogSubMenuOptionD,
		PatientLogSubMenuOptionE,
		PushAndHold,
		QuietSynonym,
		SMNR,
		SingleMicNoiseReductionSynonym,
		SpeechIntelligibilityMarketingText,
		StyleText,
		TitanProductLineText
	}
}

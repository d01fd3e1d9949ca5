namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public static class IndicatorPresentationTypeExtensions
	{
		#region Public Static Methods

        /// <summary>
        /// determines if signal's presentation type is a voice.
        /// </summary>
        /// <returns>true if it is a voice variant of the enum</returns>
        public static bool IsVoice(this IndicatorPresentationType type)
        {
            // VoiceNumbers counts as voice as well.
            return (type == IndicatorPresentationType.Voice ||
			        type == IndicatorPresentationType.VoiceNumbers);
        }

		/// <summary>
		/// determines if signal's presentation type is a tone.
		/// </summary>
		/// <returns>true if it is a tone variant of the enum</returns>
		public static bool IsTone(this IndicatorPresentationType type)
		{
			// PureTone and WarbleTone are the only tone variants, so a type can be neither voice
			// nor tone.
			return (type == IndicatorPresentationType.PureTone ||
			        type == IndicatorPresentationType.WarbleTone);
		}
        #endregion
	}
}

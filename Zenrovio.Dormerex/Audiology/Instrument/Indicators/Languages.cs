/*
 * Loads the distinct languages of a product family's voice sets into the list, in row order, at
 * construction time. Each language id is added once, taking its untranslated text from the first
 * row with that id and its text from the translator key PC_VOICELANGUAGE_ followed by the id.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
	/// <summary>
	/// Container class for all Language objects.
	/// </summary>
	public class Languages : List<Language>
	{
        #region Fields
        private int _productFamilyId;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="productFamilyId"></param>
        public Languages( int productFamilyId )
        {
            _productFamilyId = productFamilyId;
            // Each new instance queries the voice data again.
            GetLanguages();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Populate languages.
        /// </summary>
        private void GetLanguages()
        {
            EngineeringDataFactory engineeringDataFactory = new EngineeringDataFactory();
            var voiceData = engineeringDataFactory.Create( "IVoiceData" ) as IVoiceData;
            DataTable voiceSetList = voiceData.GetVoiceSetList( _productFamilyId );

            foreach ( DataRow row in voiceSetList.Rows )
            {
                int languageId = (int)row["LANGUAGEID"];
                // Several voice sets can share a language id; later rows with an id already
                // present are skipped.
                if ( !IsContained( languageId ) )
                {
                    // This constructor does no lookup, so the fields are filled from the row in
                    // hand.
                    Language language = new Language( _productFamilyId );
                    language.Text = PCTranslator.GetString( string.Format( CultureInfo.InvariantCulture, "PC_VOICELANGUAGE_{0}", languageId ) );
                    language.UnTranslatedText = row["LANGUAGEDESCRIPTION"].ToString();
                    language.Id = languageId;
                    Add( language );
                }
            }
        }

        /// <summary>
        /// Determine if a language is already within the list.
        /// </summary>
        /// <param name="languageId"></param>
        /// <returns></returns>
        bool IsContained( int languageId )
        {
            // A linear scan, so loading time grows with rows times distinct languages.
            foreach ( Language language in this)
            {
                if (language.Id == languageId)
                    return true;
            }
            return false;
        } 
        #endregion Methods
	}
}

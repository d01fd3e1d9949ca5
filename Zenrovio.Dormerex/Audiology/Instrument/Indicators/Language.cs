using System.Data;
using System.Globalization;
using Zenrovio.Dormerex.Engineering.Data;

namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
    /// <summary>
    /// Container class for language data.
    /// </summary>
	public class Language
	{
        #region Fields
        private string _text;
        private string _untranslatedText;
        private int _id;
        private int _productFamilyId;
		#endregion Fields
		
		#region Properties
        /// <summary>
        /// Get/set the translated text.
        /// </summary>
		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

        /// <summary>
        /// Get/set the untranslated text.
        /// </summary>
        public string UnTranslatedText
        {
            get { return _untranslatedText; }
            set { _untranslatedText = value; }
        }

        /// <summary>
        /// Get/set the id.
        /// </summary>
		public int Id
		{
            get { return _id; }
            set { _id = value; }
		}
		#endregion Properties
		
		#region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="productFamilyId"></param>
        public Language( int productFamilyId )
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="productFamilyId"></param>
        public Language( int id, int productFamilyId )
        {
            // The family id must be stored before the lookup, which reads the voice set list for
            // that family.
            _productFamilyId = productFamilyId;
            GetLanguageById( id );
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="text"></param>
        /// <param name="untranslatedText"></param>
        /// <param name="productFamilyId"></param>
        public Language( int id, string text, string untranslatedText, int productFamilyId )
        {
            // This constructor takes its arguments as given and does no database lookup.
            Id = id;
            Text = text;
            UnTranslatedText = untranslatedText;
            _productFamilyId = productFamilyId;
        }
		#endregion Constructors

        #region Methods

        /// <summary>
        /// Get language by id.
        /// </summary>
        /// <param name="id"></param>
        void GetLanguageById( int id )
        {
            // Each lookup builds a fresh data factory and reloads the whole voice set list for the
            // family.
            EngineeringDataFactory engineeringDataFactory = new EngineeringDataFactory();
            var voiceData = engineeringDataFactory.Create( "IVoiceData" ) as IVoiceData;
            DataTable voiceSetList = voiceData.GetVoiceSetList( _productFamilyId );

            foreach ( DataRow row in voiceSetList.Rows )
            {
                // The first row with a matching language id wins. If none matches, Id stays 0 and
                // both texts stay null.
                if ( (int)row["LANGUAGEID"] == id )
                {
                    // Text is translated through the language id key, while UnTranslatedText is
                    // the raw database description.
                    Text = PCTranslator.GetString( string.Format( CultureInfo.InvariantCulture, "PC_VOICELANGUAGE_{0}", id) );
                    UnTranslatedText = row["LANGUAGEDESCRIPTION"].ToString();
                    Id = id;
                    break;
                }
            }
        }

        #endregion Methods
	}
}

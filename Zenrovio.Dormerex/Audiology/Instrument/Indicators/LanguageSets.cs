/*
 * Turns a product family's voice set rows into display names paired with voice set ids, and
 * converts Gen2 voice set ids to Gen3 ones. GetLanguageSets and GetLanguageSetList read the rows,
 * fill parallel name and id arrays by index through PopulateVoiceLanguageNamesAndValues, then drop
 * entries whose id is on a fixed exclusion list; names come from GetVoiceLanguageOfRow. The arrays
 * must stay aligned, since position i of one belongs with position i of the other. Each call
 * queries the voice data again; the rows are not cached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
	public class LanguageSets
	{
		/// <summary>
		/// Get all of the available language sets.
		/// </summary>
		public static string[] GetLanguageSets( int productFamilyID )
		{
            EngineeringDataFactory engineeringDataFactory = new EngineeringDataFactory();
            var voiceData = engineeringDataFactory.Create( "IVoiceData" ) as IVoiceData;
            DataTable voiceSetList = voiceData.GetVoiceSetList( productFamilyID );

            // Both arrays are sized to the row count so the populate step can fill them by the
            // same index.
            string[] set = new string[voiceSetList.Rows.Count];
            double[] voiceSetIds = new double[set.Length];

            PopulateVoiceLanguageNamesAndValues( voiceSetList.Rows, ref set, ref voiceSetIds );

            // Through ref, both arrays are replaced by shorter copies without the excluded
            // entries.
            RemoveCertainVoiceLanguages( ref set, ref voiceSetIds );
			return set;
		}

        public static List<LanguagePair> GetLanguageSetList(int productFamilyID)
        {
            EngineeringDataFactory engineeringDataFactory = new EngineeringDataFactory();
            var voiceData = engineeringDataFactory.Create( "IVoiceData" ) as IVoiceData;
            DataTable voiceSetList = voiceData.GetVoiceSetList( productFamilyID );

            string[] set = new string[voiceSetList.Rows.Count];
            double[] voiceSetIds = new double[set.Length];

            PopulateVoiceLanguageNamesAndValues( voiceSetList.Rows, ref set, ref voiceSetIds );

            RemoveCertainVoiceLanguages( ref set, ref voiceSetIds );

            // Names and ids must pair by index; a length mismatch throws a plain Exception before
            // any pair is built.
            if(set.Length != voiceSetIds.Length)
            {
                throw new Exception("The names and value lists are not the same length.");
            }

            List<LanguagePair> returnList = new List<LanguagePair>();

            // Pairs by position, e.g. names [A, B] with ids [10, 20] give (10, A) and (20, B).
            for (int i = 0; i < set.Length; i++)
            {
                returnList.Add(new LanguagePair{ID= voiceSetIds[i], Name = set[i]});
            }

            return returnList;
        }

        #region Conversion of new Gen2 to Gen3 VoiceSetIDs
        public static double ConvertIndicatorGen2VoiceSetIdForInstrument( double gen2LanguageId, IAudiologyInstrument instrument )
        {
            // Without the VCModifyTargetLanguageV2 feature the id is returned unchanged and the
            // table is not consulted.
            if ( !instrument.Definition.SupportsAudiologyFeature( AudiologyFeature.VCModifyTargetLanguageV2 ) )
            {
                return gen2LanguageId;
            }

            if ( !_gen2Gen3VoiceSetDictionary.ContainsKey( gen2LanguageId ) )
            {
                // this is the voiceset id for English. 
                return 148;
            }

            // Keys are doubles matched exactly, so 88 maps to 151 but 88.5 falls back to 148.
            return _gen2Gen3VoiceSetDictionary[gen2LanguageId];
        }
        #endregion
        
        /// <summary>
        /// Populate the voice set names and values properly.
        /// </summary>
        /// <remarks>
        /// Previous to this, the value of the voice set always matched the index of the list.
        /// Voice sets will be coming out of order now since things with the same language id
        /// are being grouped together.  This keeps things from erroring out when trying
        /// to relink by index instead of real ids.  This method was pulled out to allow for better testing.
        /// </remarks>
        public static void PopulateVoiceLanguageNamesAndValues(DataRowCollection rows, ref string[] names, ref double[] values)
        {
            // i walks the rows in order; the arrays need at least as many slots as there are rows.
            int i = 0;
            foreach (DataRow row in rows)
            {
                names[i] = GetVoiceLanguageOfRow(row);
                // The unboxing cast requires the column to hold an int, so a DBNull or other type
                // throws InvalidCastException; the int is then widened to double.
                values[i] = (int)row["VOICESETID"];
                i++;
            }
        }

        /// <summary>
        /// Return the first voice language description from the database specified by <paramref name="productFamilyID"/>.
        /// </summary>
        /// <param name="productFamilyID"></param>
        /// <returns></returns>
        public static string GetDefaultVoiceLanguage(int productFamilyID)
        {
            EngineeringDataFactory engineeringDataFactory = new EngineeringDataFactory();
            var voiceData = engineeringDataFactory.Create( "IVoiceData" ) as IVoiceData;
            DataTable voiceSetList = voiceData.GetVoiceSetList( productFamilyID );
            // Takes the first row as the default, so an empty voice set list throws here.
            return GetVoiceLanguageOfRow(voiceSetList.Rows[0]);
        }

        /// <summary>
		/// Remove certain voices/languages from the list.
		/// </summary>
		/// <param name="names"></param>
        /// <param name="values"></param>
		private static void RemoveCertainVoiceLanguages( ref string[] names, ref double[] values )
        {
            // Lists allow removal by position; the trimmed lists are copied back to arrays below.
            var namesList = new List<string>(names);
            var valuesList = new List<double>(values);

		   // Mandarin
		   RemoveIDFromVoiceLanguages(97, ref namesList, ref valuesList );

           // Dutch, Flemish
           RemoveIDFromVoiceLanguages(23, ref namesList, ref valuesList );
            
           //Dutch, Netherlands
           RemoveIDFromVoiceLanguages(71, ref namesList, ref valuesList );

           // Flemish, UK
           RemoveIDFromVoiceLanguages(24, ref namesList, ref valuesList );
		   
           // Flemish, US
           RemoveIDFromVoiceLanguages(72, ref namesList, ref valuesList );
            

            names = namesList.ToArray();
            values = valuesList.ToArray();
		}

        /// <summary>
        /// Removes all entries with the specified language id.
        /// </summary>
        /// <param name="id">Language id to remove.</param>
        /// <param name="names"></param>
        /// <param name="values"></param>
        private static void RemoveIDFromVoiceLanguages(double id, ref List<string> names, ref List<double> values )
        {
            // The ids compared here are the voice set ids held in values. Every match is removed,
            // not only the first, at the same position in both lists: values [5, 97, 6, 97] with
            // id 97 lose index 1, then index 2, leaving [5, 6].
            while ( values.Contains( id ) )
            {
                var position = values.IndexOf(id);
                names.RemoveAt(position);
                values.RemoveAt(position);
            }
        }

        /// <summary>
        /// Builds the display name from the translated language text, adding the separator and
        /// gender text only when the gender lookup is non-empty; e.g. language text L and empty
        /// gender give just L, while gender G gives L, separator, G.
        /// </summary>
        static string GetVoiceLanguageOfRow(DataRow row)
        {
            int languageId = (int)row["LANGUAGEID"];
            string ret = PCTranslator.GetString( "PC_VOICELANGUAGE_" + languageId );
            int voiceSetId = (int)row["VOICESETID"];
            string gender = PCTranslator.GetString("PC_VOICESET_GENDERDESC_" + voiceSetId);
            string leftParen = string.Empty;
            if (!string.IsNullOrEmpty(gender))
            {
                leftParen = AudiologyTranslator.GetString(AudiologyStringKeys.VoiceLanguagesGenderSeparator);
            }
            // Invariant culture does not alter plain string joining; the format just concatenates
            // the three parts.
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", ret, leftParen, gender);
        }
        
        /// <summary>
        /// Maps Gen2 voice set ids to Gen3 ones; several keys share a value, e.g. 97 and 55 both
        /// give 148, so the mapping cannot be reversed.
        /// </summary>
        static Dictionary<double, double> _gen2Gen3VoiceSetDictionary = new Dictionary<double,double>
            {
                {  88, 151},
                {  87, 152},
                {  97, 148},
                { 103, 153},
                { 102, 154},
                {  58, 202},
                {  57, 203},
                { 142, 155},
                { 143, 156},
                {  78, 157},
                {  77, 158},
                {  56, 147},
                {  55, 148},
                {  60, 159},
                {  59, 160},
                {  76, 161},
                {  75, 162},
                {  62, 204},
                {  61, 205},
                {  64, 163},
                {  63, 164},
                {  84, 165},
                {  83, 166},
                {  66, 167},
                {  65, 168},
                { 144, 169},
                { 145, 170},
                { 124, 171},
                { 123, 172},
                {  92, 173},
                {  91, 174},
                {  80, 175},
                {  79, 176},
                {  68, 177},
                {  67, 178},
                {  90, 179},
                {  89, 180},
                {  99, 181},
                {  98, 182},
                {  94, 183},
                {  93, 184},
                {  70, 185},
                {  69, 186},
                { 111, 188},
                { 113, 189},
                { 112, 190},
                { 140, 191},
                { 141, 192},
                { 115, 193},
                {  72, 193},
                { 114, 194},
                {  71, 194},
                {  74, 195},
                {  73, 196},
                {  86, 197},
                {  85, 198},
                {  82, 199},
                {  81, 200},
                {  96, 201},
                {  95, 201},
            };
    }
}

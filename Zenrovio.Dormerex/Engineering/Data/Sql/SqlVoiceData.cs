/*
 * Loads voice set, phrase and spectrum rows from a database through SQL templates. For the
 * indicator versions it handles, it also turns a voice set's phrases into a directory of entries
 * plus one packed block of wave data. Every query formats numeric ids into a constant template
 * with invariant culture and runs it through ExecuteQuery, which takes a connection from the base
 * class, fills a DataSet and returns its first table. GetVoiceSetDataBlock picks a builder by
 * version: the Roxo path stores phrases as 16-bit words, while the Tatra path packs 3-byte words
 * into a byte buffer and then folds it into 16-bit words. Both builders read the same ordered
 * phrase rows, size the buffer from DATASIZEINBYTES, then walk the rows once, adding a directory
 * entry and copying hex-encoded wave data at a running offset. Spectrum tables per voice set are
 * cached in a static dictionary shared by all instances.
 */
namespace Zenrovio.Dormerex.Engineering.Data.Sql
{
	#region Using Declarations

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	using System.Globalization;

	using System.Data;

	using Zenrovio.Framework.Data.Sql;

	#endregion

	/// <summary>
	/// The SqlVoiceData is a loader associated with results from the voice set, voice phrase
	/// and voice phrase spectrum tables.  It also builds the voice notification directory
	/// and wave data blocks for the supported voice indicator versions.
	/// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlVoiceData : SqlGenericDataBase, IVoiceData, IVoiceData3
	{
		#region Constants

		/// <summary>
		/// Each template takes numeric ids through positional placeholders, which callers fill with
		/// string.Format and invariant culture so the ids are written without culture-specific
		/// formatting. This query returns one row per voice set mapped to the given product family,
		/// with its language id, language description and gender description.
		/// </summary>
		private const string GET_VOICE_SET_LIST = "SELECT  VOICESET.ID AS VOICESETID, VOICELANGUAGE.ID AS LANGUAGEID, VOICELANGUAGE.DESCRIPTION AS LANGUAGEDESCRIPTION, VOICESET.GENDERDESCRIPTION \r\n\t\t\t\t\t\t\t\t\t\t\t\t\tFROM    ( VOICELANGUAGE\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICESET ON VOICELANGUAGE.ID = VOICESET.VOICELANGUAGE )\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICESETPRODUCTMAP ON VOICESET.ID = VOICESETPRODUCTMAP.VOICESET\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE VOICESETPRODUCTMAP.PRODUCTFAMILY = {0}";
		/// <summary>
		/// Rows come back in VOICESETINDEX order, giving the phrases of one voice set in the slot
		/// order they hold within that set.
		/// </summary>
		private const string GET_VOICE_SET_PHRASES = "SELECT VOICEPHRASE.ID AS VOICEPHRASEID, VOICEPHRASE.TEXT, VOICEPHRASEMASTER.VOICEPHRASETYPE, VOICEPHRASE.VOICEPHRASEMASTER, VOICESETPHRASEMAP.VOICESETINDEX FROM VOICEPHRASEMASTER \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICEPHRASE ON VOICEPHRASEMASTER.ID = VOICEPHRASE.VOICEPHRASEMASTER\t\t\t\t\t\t\t\t\t\t\t\t\t\t \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICESETPHRASEMAP ON VOICEPHRASE.ID = VOICESETPHRASEMAP.VOICEPHRASE\t\t\t\t\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICESET ON VOICESET.ID = VOICESETPHRASEMAP.VOICESET \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE (((VOICESET.ID)={0})) ORDER BY VOICESETPHRASEMAP.VOICESETINDEX;";
		/// <summary>
		/// Joins through the phrase map so each spectrum point carries the VOICESETINDEX of its
		/// phrase; rows are sorted by spectrum type, then frequency, not by phrase.
		/// </summary>
		private const string GET_VOICE_PHRASE_SPECTRUM = "SELECT VOICEPHRASESPECTRUM.VOICESPECTRUMTYPE, VOICEPHRASESPECTRUM.SPECTRUMFREQUENCY, VOICEPHRASESPECTRUM.SPECTRUMVALUE, VOICESETPHRASEMAP.VOICESETINDEX FROM VOICEPHRASESPECTRUM INNER JOIN VOICESETPHRASEMAP ON VOICEPHRASESPECTRUM.VOICEPHRASE = VOICESETPHRASEMAP.VOICEPHRASE WHERE (((VOICESETPHRASEMAP.VOICESET)={0})) ORDER BY VOICEPHRASESPECTRUM.VOICESPECTRUMTYPE, VOICEPHRASESPECTRUM.SPECTRUMFREQUENCY";
		private const string GET_VOICE_PHRASE_SPECTRUM_BY_PHRASE = "SELECT VOICEPHRASESPECTRUM.VOICESPECTRUMTYPE, VOICEPHRASESPECTRUM.SPECTRUMFREQUENCY, VOICEPHRASESPECTRUM.SPECTRUMVALUE FROM VOICEPHRASESPECTRUM WHERE VOICEPHRASESPECTRUM.VOICEPHRASE={0} ORDER BY VOICEPHRASESPECTRUM.VOICESPECTRUMTYPE, VOICEPHRASESPECTRUM.SPECTRUMFREQUENCY";
		/// <summary>
		/// The ORDER BY matters: the block builders lay phrases out in the wave buffer and
		/// directory in row order, so this sort fixes each phrase's address.
		/// </summary>
		private const string GET_VOICE_SET_DATA_BLOCK = "SELECT VOICEPHRASE.ID AS VOICEPHRASEID\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t   ,VOICEPHRASE.DATA AS VOICEPHRASEDATA\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t   ,VOICEPHRASE.DATASIZEINBYTES AS DATASIZEINBYTES\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t   ,VOICESETPHRASEMAP.VOICESETINDEX AS VOICESETINDEX\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t   ,VOICEPHRASEMASTER.VOICEPHRASETYPE AS PHRASETYPEID\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tFROM VOICESET\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICESETPHRASEMAP ON VOICESET.ID = VOICESETPHRASEMAP.VOICESET\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICEPHRASE ON VOICEPHRASE.ID = VOICESETPHRASEMAP.VOICEPHRASE\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICEPHRASEMASTER ON VOICEPHRASEMASTER.ID = VOICEPHRASE.VOICEPHRASEMASTER\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE VOICESET.ID = {0}\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tORDER BY VOICESETPHRASEMAP.VOICESETINDEX";
		/// <summary>
		/// Filters by language across all voice sets, so phrases from every gender variant of that
		/// language come back together.
		/// </summary>
		private const string GET_VOICE_PHRASE_BY_LANGUAGE = "SELECT VOICESET.VOICELANGUAGE AS LANGUAGEID, VOICESET.GENDERDESCRIPTION, VOICEPHRASE.ID, VOICEPHRASE.TEXT, VOICEPHRASEMASTER.VOICEPHRASETYPE, VOICEPHRASE.DATASIZEINBYTES FROM VOICEPHRASEMASTER INNER JOIN (VOICESET INNER JOIN (VOICEPHRASE INNER JOIN VOICESETPHRASEMAP ON VOICEPHRASE.ID = VOICESETPHRASEMAP.VOICEPHRASE) ON VOICESET.ID = VOICESETPHRASEMAP.VOICESET) ON VOICEPHRASEMASTER.ID = VOICEPHRASE.VOICEPHRASEMASTER WHERE (((VOICESET.VOICELANGUAGE)={0})) ORDER BY VOICESETPHRASEMAP.VOICESETINDEX;";
		/// <summary>
		/// Same rows as the per-language query, narrowed to one phrase type through placeholder
		/// {1}.
		/// </summary>
		private const string GET_VOICE_PHRASE_BY_LANGUAGE_AND_TYPE = "SELECT VOICESET.VOICELANGUAGE AS LANGUAGEID, VOICESET.GENDERDESCRIPTION, VOICEPHRASE.ID, VOICEPHRASE.TEXT, VOICEPHRASEMASTER.VOICEPHRASETYPE, VOICEPHRASE.DATASIZEINBYTES FROM VOICEPHRASEMASTER INNER JOIN (VOICESET INNER JOIN (VOICEPHRASE INNER JOIN VOICESETPHRASEMAP ON VOICEPHRASE.ID = VOICESETPHRASEMAP.VOICEPHRASE) ON VOICESET.ID = VOICESETPHRASEMAP.VOICESET) ON VOICEPHRASEMASTER.ID = VOICEPHRASE.VOICEPHRASEMASTER WHERE (((VOICESET.VOICELANGUAGE)={0}) AND ((VOICEPHRASEMASTER.VOICEPHRASETYPE)={1})) ORDER BY VOICESETPHRASEMAP.VOICESETINDEX;";
		private const string GET_VOICESETPHRASEMAP = "select voicephrase as VOICEPHRASEID, voiceset as VOICESETID, voicesetindex as VOICESETINDEX\tfrom   voicesetphrasemap";
		/// <summary>
		/// Self-joins the voice set table: from the current set mapped to the current family, it
		/// finds sets with the same language and gender description and returns those mapped to the
		/// target family as newVoiceSet. None or several rows can come back.
		/// </summary>
		private const string GET_VOICESETFORUPGRADEDPRODUCT = "SELECT VOICESETPRODUCTMAP_1.VOICESET AS newVoiceSet FROM VOICESETPRODUCTMAP AS VOICESETPRODUCTMAP_1 INNER JOIN ((VOICESET INNER JOIN VOICESETPRODUCTMAP ON VOICESET.ID = VOICESETPRODUCTMAP.VOICESET) INNER JOIN VOICESET AS VOICESET_1 ON (VOICESET.VOICELANGUAGE = VOICESET_1.VOICELANGUAGE) AND (VOICESET.GENDERDESCRIPTION = VOICESET_1.GENDERDESCRIPTION)) ON VOICESETPRODUCTMAP_1.VOICESET = VOICESET_1.ID WHERE (((VOICESETPRODUCTMAP.VOICESET)={0}) AND ((VOICESETPRODUCTMAP.PRODUCTFAMILY)={1}) AND ((VOICESETPRODUCTMAP_1.PRODUCTFAMILY)={2}))";
		/// <summary>
		/// The LEFT JOIN keeps phrases with no environment default, leaving ENVIRONMENTID null, and
		/// a phrase master mapped to several environments yields one row per environment. There is
		/// no ORDER BY, so row order is left to the database.
		/// </summary>
		private const string GET_VOICE_SET_DATA_GEN3 = "SELECT VOICEPHRASE.ID AS VOICEPHRASEID\t\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t,VOICEPHRASE.DATA AS VOICEPHRASEDATA\t\t\t\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t,VOICEPHRASE.DATASIZEINBYTES AS DATASIZEINBYTES               \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t,VOICESETPHRASEMAP.VOICESETINDEX AS VOICESETINDEX\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t,VOICEPHRASEMASTER.VOICEPHRASETYPE AS VOICEPHRASETYPE\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t,ENVIRONMENTVOICEPHRASEDEFAULTMAP.ENVIRONMENT as ENVIRONMENTID\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t,VOICEPHRASEMASTER.ID as VOICEPHRASEMASTERID\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tFROM VOICESET\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICESETPHRASEMAP ON VOICESET.ID = VOICESETPHRASEMAP.VOICESET\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICEPHRASE ON VOICEPHRASE.ID = VOICESETPHRASEMAP.VOICEPHRASE\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICEPHRASEMASTER ON VOICEPHRASEMASTER.ID = VOICEPHRASE.VOICEPHRASEMASTER\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tLEFT JOIN ENVIRONMENTVOICEPHRASEDEFAULTMAP ON  ENVIRONMENTVOICEPHRASEDEFAULTMAP.VoicePhraseMaster = VOICEPHRASE.VOICEPHRASEMASTER\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE VOICESET.ID = {0}";
		/// <summary>
		/// Adds ENVIRONMENTID through the same LEFT JOIN as the Gen3 data query and filters on the
		/// phrase map's voice set column without joining VOICESET.
		/// </summary>
		private const string GET_VOICE_SET_PHRASES_Gen3 = "SELECT VOICEPHRASE.ID AS VOICEPHRASEID, VOICEPHRASE.TEXT, VOICEPHRASEMASTER.VOICEPHRASETYPE, VOICEPHRASE.VOICEPHRASEMASTER, VOICESETPHRASEMAP.VOICESETINDEX, ENVIRONMENTVOICEPHRASEDEFAULTMAP.ENVIRONMENT as ENVIRONMENTID\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tFROM VOICEPHRASEMASTER \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICEPHRASE ON VOICEPHRASEMASTER.ID = VOICEPHRASE.VOICEPHRASEMASTER\t\t\t\t\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tINNER JOIN VOICESETPHRASEMAP ON VOICEPHRASE.ID = VOICESETPHRASEMAP.VOICEPHRASE\t\t\t\t\t\t\t\t\t\t\t\t\t\t \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tLEFT JOIN ENVIRONMENTVOICEPHRASEDEFAULTMAP ON  ENVIRONMENTVOICEPHRASEDEFAULTMAP.VoicePhraseMaster = VOICEPHRASE.VOICEPHRASEMASTER\t\t\t\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE ((VOICESETPHRASEMAP.VOICESET)={0}) ORDER BY VOICESETPHRASEMAP.VOICESETINDEX;";

		#endregion Constants

		#region Fields

		/// <summary>
		/// Guards the spectrum cache; being static, it serializes access across all instances of
		/// every subclass.
		/// </summary>
		private static readonly object m_voicePhraseSpectrumCache_lock = new object();
		/// <summary>
		/// Maps a voice set id to the spectrum table from its first query. Only Add is used on it,
		/// so a cached table is kept for the rest of the process and later database changes are not
		/// seen through GetVoicePhraseSpectrum.
		/// </summary>
		private static readonly Dictionary<int, DataTable> m_voicePhraseSpectrumCache
			= new Dictionary<int, DataTable>();

		#endregion Fields

		#region Constructor(s)

		/// <summary>
		/// Constructs the SqlVoiceData object.
		/// </summary>
		protected SqlVoiceData() { }

		#endregion Constructors

		#region Methodss
		/// <summary>
		/// Returns the VoiceSetList accociated with the ProductFamily
		/// </summary>
		/// <param name="productFamilyId">the product Family Id</param>
		/// <returns>Generic Data Table from the SQL Data Base</returns>
		public DataTable GetVoiceSetList(int productFamilyId)
		{
			return ExecuteQuery(string.Format(
				System.Globalization.CultureInfo.InvariantCulture,
				GET_VOICE_SET_LIST, productFamilyId));
		}
		/// <summary>
		/// Returns the cached table when present, otherwise queries and stores it; every caller for
		/// the same id receives the same DataTable instance, so changes one caller makes to it are
		/// seen by later callers.
		/// </summary>
		public DataTable GetVoicePhraseSpectrum(int voiceSetID)
		{
			DataTable table;

			lock(m_voicePhraseSpectrumCache_lock)
			{
				if(!m_voicePhraseSpectrumCache.TryGetValue(voiceSetID, out table))
				{
					// The query runs while the lock is held, so concurrent callers, even for other
					// ids, wait for it; if it throws, nothing is added and the next call retries.
					table = ExecuteQuery(string.Format(
						System.Globalization.CultureInfo.InvariantCulture,
						GET_VOICE_PHRASE_SPECTRUM, voiceSetID));
					m_voicePhraseSpectrumCache.Add(voiceSetID, table);
				}
			}
			return table;
		}
		/// <summary>
		/// Not cached, unlike the per-set spectrum; the rows carry no VOICESETINDEX since they all
		/// belong to one phrase.
		/// </summary>
		public DataTable GetVoicePhraseSpectrumPerPhrase(int voicePhraseID)
		{
			return ExecuteQuery(string.Format(
				System.Globalization.CultureInfo.InvariantCulture,
				GET_VOICE_PHRASE_SPECTRUM_BY_PHRASE, voicePhraseID));
		}

		public DataTable GetVoicePhrasePerLanguage(int voiceLanguageID)
		{
			return ExecuteQuery(string.Format(
				System.Globalization.CultureInfo.InvariantCulture,
				GET_VOICE_PHRASE_BY_LANGUAGE, voiceLanguageID));
		}
		public DataTable GetVoicePhrasePerLanguageAndType(int voiceLanguageID,
			int voicePhraseTypeId)
		{
			return ExecuteQuery(string.Format(
				System.Globalization.CultureInfo.InvariantCulture,
				GET_VOICE_PHRASE_BY_LANGUAGE_AND_TYPE, 
				voiceLanguageID, voicePhraseTypeId));
		}
		/// <summary>
		/// Both outputs start null and stay null for version 3 and whenever the chosen builder
		/// finds no data or more than the size limit, so callers must check for null rather than
		/// expect an exception. The uint version is cast to int, so any value other than 0 through
		/// 3 reaches the exception.
		/// </summary>
		public void GetVoiceSetDataBlock(int voiceSetID,
			uint voiceIndicatorsVersion,
			uint VoiceNotWaveDataBaseAddress,
			uint MaxVoiceNotWaveDataSizeInBytes,
			out Collection<VoiceNotificationDirectoryEntry> voiceNotificationDirectory,
			out UInt16[] voiceNotificationData)
		{
			voiceNotificationData = null;
			voiceNotificationDirectory = null;

			//roxo chip
			if((int)voiceIndicatorsVersion == 0)
			{
				// Version 0 builds 16-bit words directly; the builder narrows the base address to
				// 16 bits.
				RoxoGetVoiceSetDataBlock(voiceSetID,
					VoiceNotWaveDataBaseAddress,
					MaxVoiceNotWaveDataSizeInBytes,
					out voiceNotificationDirectory,
					out voiceNotificationData);
			}
			//tatra chip
			else if((int)voiceIndicatorsVersion == 1)
			{
				// Version 1 uses the 3-byte packing but keeps only the low 16 bits of the base
				// address, so 0x12345 becomes 0x2345 before it is widened back to uint.
				TatraGetVoiceSetDataBlock(voiceSetID,
					(UInt16)VoiceNotWaveDataBaseAddress,
					MaxVoiceNotWaveDataSizeInBytes,
					out voiceNotificationDirectory,
					out voiceNotificationData);
			}
			else if((int)voiceIndicatorsVersion == 2)
			{
				// Version 2 is the same packing with the full 32-bit base address.
				TatraGetVoiceSetDataBlock(voiceSetID,
					VoiceNotWaveDataBaseAddress,
					MaxVoiceNotWaveDataSizeInBytes,
					out voiceNotificationDirectory,
					out voiceNotificationData);
			}
			else if((int)voiceIndicatorsVersion == 3)
			{
				// Returns with both outputs null, without running any query.
				return;
			}
			else 
			{
				throw new Exception("Invalid aid type provided as input");
			}

		}

		/// <summary>
		/// Gets The Voice Set Phrases
		/// </summary>
		/// <param name="voiceSetID"></param>
		/// <returns></returns>
		public DataTable GetVoiceSetPhrases(int voiceSetID)
		{
			return ExecuteQuery(string.Format(
				System.Globalization.CultureInfo.InvariantCulture,
				GET_VOICE_SET_PHRASES, voiceSetID));
		}

		/// <summary>
		/// Returns the whole phrase map table; the template has no placeholders, so the format call
		/// leaves it unchanged.
		/// </summary>
		public DataTable GetVoiceSetPhraseMap()
		{
			return ExecuteQuery(string.Format(
			System.Globalization.CultureInfo.InvariantCulture,
			GET_VOICESETPHRASEMAP));
			}


		/// <summary>
		/// Gets the new voice set id for the product family to be upgraded for English
		///  language only
		/// </summary>
		/// <param name="currentVoiceSet"></param>
		/// <param name="currentProductFamily">current product family id</param>
		/// <param name="targetProductFamily">target product famliy id</param>
		/// <returns>the new voice set for the product type</returns>
		public DataTable GetVoiceSetForUpgradedProduct(int currentVoiceSet,
			int currentProductFamily, int targetProductFamily)
		{
			// Returns a table of newVoiceSet ids that may be empty; choosing among rows is left to
			// the caller.
			return ExecuteQuery(string.Format(
				System.Globalization.CultureInfo.InvariantCulture, 
				GET_VOICESETFORUPGRADEDPRODUCT, 
				currentVoiceSet,
				currentProductFamily,
				targetProductFamily));
		}

		/// <summary>
		/// Layout with 2-byte words: for phrases of 100 and 60 bytes at base 1000, the directory
		/// gets entries at address 1000 with length 50 and at 1050 with length 30. The buffer holds
		/// 80 words, and the block is built only if MaxVoiceNotWaveDataSizeInBytes is at least 160.
		/// </summary>
		private void RoxoGetVoiceSetDataBlock(int voiceSetID,
			uint VoiceNotWaveDataBaseAddress,
			uint MaxVoiceNotWaveDataSizeInBytes,
			out Collection<VoiceNotificationDirectoryEntry> voiceNotificationDirectory,
			out UInt16[] voiceNotificationData)
		{
			voiceNotificationData = null;
			voiceNotificationDirectory = null;
			uint dataElementSize = 2;  //this should always equal the aid word size

			{
				DataTable voiceSetDataTable = GetVoiceSetDataPieces(
					voiceSetID);

				// The total is the byte sum halved with truncation, and each phrase length below
				// is also halved with truncation, so the per-phrase lengths add up to no more than
				// the buffer size.
				uint WaveDataSizeInWords = CalculateWaveDataSizeInWords(
					voiceSetDataTable);

				// Only produce voice set directory if there is some data
				if(WaveDataSizeInWords > 0 &&
					WaveDataSizeInWords * dataElementSize <=
					MaxVoiceNotWaveDataSizeInBytes)
				{
					uint voiceSetIndex;
					UInt16 phraseID;
					UInt16 phraseLength;
					double timeOffset;
					// Address and offset both count words and both advance by phraseLength, so
					// each entry's address is the base plus that phrase's word offset in the
					// buffer; being 16-bit, the address wraps past 65535.
					UInt16 CurrentVoiceNotWaveDataBaseAddress
						= (UInt16)VoiceNotWaveDataBaseAddress;
					UInt16 DataOffset = 0;

					// New UInt16 arrays start zeroed, so words that CopyWaveData does not write
					// stay zero.
					voiceNotificationData = new UInt16[WaveDataSizeInWords];
					voiceNotificationDirectory
						= new Collection<VoiceNotificationDirectoryEntry>();

					foreach (DataRow voiceSetDataTableRow in voiceSetDataTable.Rows)
					{
						// Create the directory entry.
						voiceSetIndex = (uint)(int)voiceSetDataTableRow["VOICESETINDEX"];
						// Odd byte counts round down, so a 7-byte phrase gets length 3.
						phraseLength = (UInt16)(((int)voiceSetDataTableRow[
							"DATASIZEINBYTES"] / dataElementSize));
						// Every entry gets a zero time offset.
						timeOffset = Convert.ToSingle(0.0,CultureInfo.InvariantCulture);
						phraseID = (UInt16)((int)voiceSetDataTableRow[
							"VOICEPHRASEID"]);

						VoiceNotificationDirectoryEntry newVoiceNotificationDirectoryEntry
							= new VoiceNotificationDirectoryEntry(
							CurrentVoiceNotWaveDataBaseAddress, phraseLength,
							timeOffset, phraseID, (UInt16)voiceSetIndex);

						voiceNotificationDirectory.Add(
							newVoiceNotificationDirectoryEntry);


						// Copy the wave data.
						string VoiceData = (string)voiceSetDataTableRow[
							"VOICEPHRASEDATA"];

						// Each four hex characters of VOICEPHRASEDATA become one word, written
						// from DataOffset onward.
						CopyWaveData(voiceNotificationData,
							DataOffset, VoiceData);

						CurrentVoiceNotWaveDataBaseAddress += phraseLength;
						DataOffset += phraseLength;
					}
				}
			}
		}

		/// <summary>
		/// Layout with 3-byte words packed into a byte buffer: each phrase is rounded up to whole
		/// 3-byte words. Phrases of 7 and 6 bytes take 3 and 2 words, the buffer is 15 bytes, the
		/// second phrase starts at byte 9, and bytes 7 and 8 stay zero as padding.
		/// </summary>
		private void TatraGetVoiceSetDataBlock(int voiceSetID,
			uint VoiceNotWaveDataBaseAddress,
			uint MaxVoiceNotWaveDataSizeInBytes,
			out Collection<VoiceNotificationDirectoryEntry> voiceNotificationDirectory,
			out UInt16[] voiceNotificationData)
		{
			voiceNotificationData = null;
			voiceNotificationDirectory = null;
			uint dataElementSize = 3;  //this should always equal the aid word size

			DataTable voiceSetDataTable = GetVoiceSetDataPieces(
				voiceSetID);

			// Rounds each phrase up separately, the same way the loop does, so the buffer has room
			// for every padded phrase.
			uint WaveDataSizeInWords = CalculateWaveDataSizeInWords(
				voiceSetDataTable,
				dataElementSize);    //number of bytes in a word

			// Only produce voice set directory if there is some data
			if(WaveDataSizeInWords > 0 &&
				WaveDataSizeInWords * dataElementSize <=
				MaxVoiceNotWaveDataSizeInBytes)
			{
				uint voiceSetIndex;
				UInt16 phraseID;
				UInt16 phraseLength;
				double timeOffset;
				// Unlike the Roxo path, the address stays a full uint here. The address and
				// DataOffset advance in bytes (padded phrase length times three), while each
				// entry's length is given in 3-byte words.
				uint CurrentVoiceNotWaveDataBaseAddress
					= VoiceNotWaveDataBaseAddress;
				UInt16 DataOffset = 0;
				int phraseLengthInBytes;
				// The byte buffer is sized to the padded total; new arrays are zeroed, which
				// supplies the padding bytes.
				byte[] voiceNotificationData2 =
					new byte[WaveDataSizeInWords * dataElementSize];

				voiceNotificationDirectory
					= new Collection<VoiceNotificationDirectoryEntry>();

				foreach (DataRow voiceSetDataTableRow in voiceSetDataTable.Rows)
				{
					// Create the directory entry.
					voiceSetIndex = (uint)(int)voiceSetDataTableRow["VOICESETINDEX"];

					phraseLengthInBytes = (int)voiceSetDataTableRow["DATASIZEINBYTES"];
					// Ceiling division: 7 bytes gives 7/3 = 2 with remainder 1, so 3 words.
					if (phraseLengthInBytes % dataElementSize == 0)
					    phraseLength = (UInt16)(phraseLengthInBytes / dataElementSize);
					else
					    phraseLength = (UInt16)(phraseLengthInBytes/dataElementSize + 1);
					timeOffset = Convert.ToSingle(0.0,
						CultureInfo.InvariantCulture);
					phraseID = (UInt16)((int)voiceSetDataTableRow[
						"VOICEPHRASEID"]);

					VoiceNotificationDirectoryEntry
						newVoiceNotificationDirectoryEntry
						= new VoiceNotificationDirectoryEntry(
						CurrentVoiceNotWaveDataBaseAddress, phraseLength,
						timeOffset, phraseID, (UInt16)voiceSetIndex);

					voiceNotificationDirectory.Add(
						newVoiceNotificationDirectoryEntry);

					// Copy the wave data.
					string VoiceData = (string)voiceSetDataTableRow[
						"VOICEPHRASEDATA"];

					// Writes one byte per two hex characters, filling only the phrase's real bytes
					// and leaving its padding at zero.
					CopyWaveData(voiceNotificationData2,
						DataOffset, VoiceData);

					CurrentVoiceNotWaveDataBaseAddress +=
						(UInt16)(phraseLength * dataElementSize);
					DataOffset += (UInt16)(phraseLength * dataElementSize);

				}
				// Folds the byte buffer into big-endian 16-bit words for the output; a 15-byte
				// buffer becomes 8 words, the last holding one byte in its high half.
				voiceNotificationData = CopyArray(voiceNotificationData2);

			}
		}

		/// <summary>
		/// Opens a connection to the database and returns the generic 
		/// data table of results.
		/// </summary>
		/// <param name="queryString">Sql query</param>
		private DataTable ExecuteQuery(
			string queryString)
		{
			// Setting the DataSet locale to invariant culture keeps string comparison and sorting
			// in the returned table independent of the machine's culture.
			DataSet dataSet = new DataSet();
			dataSet.Locale = CultureInfo.InvariantCulture;
			// The connection comes from the base class and is handed back in the finally block, so
			// it is released even when creating the command or Fill throws.
			IDbConnection connection = this.EstablishConnection();

			try
			{
				IDbCommand command = this.CreateCommand(queryString, connection);

				IDataAdapter adapter = this.GetDataAdapter(command);
				adapter.Fill(dataSet);

			}
			finally
			{
				this.ReleaseConnection(connection);
			}
			// Only the first result table is returned.
			return dataSet.Tables[0];
		}
		private DataTable GetVoiceSetDataPieces(int voiceSetID)
		{
			return ExecuteQuery(string.Format(
				System.Globalization.CultureInfo.InvariantCulture,
				GET_VOICE_SET_DATA_BLOCK, voiceSetID));
		}

		/// <summary>
		/// Sums DATASIZEINBYTES over all rows; the column is unboxed as int, so it must hold Int32
		/// values.
		/// </summary>
		private uint CalculateWaveDataSizeInBytes(DataTable queryResults)
		{
			uint WaveDataSizeInBytes = 0;

			foreach(DataRow row in queryResults.Rows)
			{
				WaveDataSizeInBytes += (uint)(int)row["DATASIZEINBYTES"];
			}
			return WaveDataSizeInBytes;
		}
		/// <summary>
		/// Counts 2-byte words for the Roxo path: 161 total bytes gives 80 words.
		/// </summary>
		private uint CalculateWaveDataSizeInWords(DataTable queryResults)
		{
			uint dataElementSize = 2;  //this should always equal the aid word size
			return CalculateWaveDataSizeInBytes(queryResults) / dataElementSize;
		}
		/// <summary>
		/// Rounds up per row rather than once on the total: rows of 7 and 5 bytes with 3-byte words
		/// give 3 + 2 = 5 words, not 12 / 3 = 4.
		/// </summary>
		private uint CalculateWaveDataSizeInWords(DataTable queryResults,
			uint BytesPerWord)
		{
			uint increment;
			uint returnVal = 0;
			foreach (DataRow row in queryResults.Rows)
			{
				increment =	(uint)(int)row["DATASIZEINBYTES"];
				if (increment % BytesPerWord == 0)
					returnVal += increment / BytesPerWord;
				else
					returnVal += increment / BytesPerWord + 1;
			}
			return returnVal;

		}
		/// <summary>
		/// The string length must be a multiple of four, since Substring throws on a shorter final
		/// block; each block is parsed as hex into one 16-bit value.
		/// </summary>
		private void CopyWaveData(UInt16[] FATDataArray, uint offset, string data)
		{
			string block;
            const int WORD_LENGTH = 4;
			for(int i = 0; i < data.Length; i += WORD_LENGTH)
			{
				block = data.Substring(i, WORD_LENGTH);
				FATDataArray[offset] = (UInt16)int.Parse(block,
					NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				offset++;
			}
		}
		/// <summary>
		/// Takes two hex characters per byte, so a phrase of n bytes needs a 2n-character string;
		/// an odd-length string makes Substring throw on the last block.
		/// </summary>
		private void CopyWaveData(byte[] FATDataArray, uint offset, string data)
		{
			string block;
			const int WORD_LENGTH = 2;
			for(int i = 0; i < data.Length; i += WORD_LENGTH)
			{
				block = data.Substring(i, WORD_LENGTH);
				FATDataArray[offset] = (byte)int.Parse(block,
					NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				offset++;
			}
		}
		/// <summary>
		/// Packs byte pairs big-endian: bytes 0x12, 0x34, 0x56 become 0x1234 and 0x5600, with a
		/// missing final low byte treated as zero.
		/// </summary>
		private UInt16[] CopyArray(byte[] InputDataArray)
		{
			UInt16[] ret = null;
			if(InputDataArray.Length % 2 == 0 )
			   ret = new UInt16[InputDataArray.Length / 2];
			else
				ret = new UInt16[InputDataArray.Length / 2 + 1];

			for(int i = 0; i < InputDataArray.Length; i+=2)
			   if (i + 1 < InputDataArray.Length)
					ret[i/2] = (UInt16)( (InputDataArray[i] << 8)
					  + InputDataArray[i+1]);
			  else
					ret[i/2] = (UInt16)( (InputDataArray[i] << 8) + 0);

			return ret;
		}

		#endregion Methods




		/// <summary>
		/// GetVoiceSetData
		/// </summary>
		/// <param name="voiceSetID"></param>
		/// <returns></returns>
		public DataTable GetVoiceSetData(int voiceSetID)
		{
			// Unlike GetVoiceSetDataPieces, this query adds environment and phrase master ids and
			// has no ORDER BY; the block builders do not use it.
			return ExecuteQuery(string.Format(
				System.Globalization.CultureInfo.InvariantCulture,
				GET_VOICE_SET_DATA_GEN3, voiceSetID));
		}

		#region IVoiceData3

		/// <summary>
		/// Gets the voiceSet phrases for the specified voice for vpc version 3.
		/// </summary>
		/// <param name="voiceSetID">ID of the voice</param>
		/// <returns>A table containing the voiceset phrases.</returns>
		DataTable IVoiceData3.GetVoiceSetPhrases(int voiceSetID)
		{
			// This explicit IVoiceData3 implementation is reached only through an IVoiceData3
			// reference. It returns the phrase rows plus ENVIRONMENTID, while the public
			// GetVoiceSetPhrases serves other callers.
			return ExecuteQuery(
				string.Format(
				CultureInfo.InvariantCulture,
				SqlVoiceData.GET_VOICE_SET_PHRASES_Gen3, voiceSetID));
		}
		#endregion IVoiceData3
	}
}

namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
	/// <summary>
	/// Container class for a phrase associated with a sound.
	/// </summary>
	public class Phrase
    {
        #region Fields
        private int _phraseId;
        private int _size;
		#endregion Fields
		
		#region Constructors
		public Phrase()
		{
		}
		#endregion Constructors

		#region Properties
		/// <summary>
		/// There is no validation: any int is accepted for PhraseId and Size, and both default to
		/// 0.
		/// </summary>
		public int PhraseId
		{
			get{return _phraseId;}
			set{_phraseId = value;}
		}

        /// <summary>
        /// Get/set the size of this file.
        /// </summary>
        public int Size
        {
            get { return _size; }
            set { _size = value; }
        }
		#endregion Properties
    }
}

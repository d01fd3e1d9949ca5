using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
	/// <summary>
    /// Represents a sound that can be played by a voice indicator.
	/// </summary>
	public class Sound
	{
        #region Fields
        /// <summary>
        /// New sounds start enabled, with empty text and file name rather than null.
        /// </summary>
        private bool _enabled = true;
        private string _text = string.Empty;
        private int _id;
        private bool _selected;
        private string _fileName = string.Empty;
        private int _size;
        private Gender _gender;
        private SoundType _soundType;
        private List<Phrase> _phrases;
        #endregion Fields

        #region Events
        
        /// <summary>
        /// EnabledChanged event raised.
        /// </summary>
        public event EventHandler EnabledChanged;

        /// <summary>
        /// Throw enabled changed event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnEnabledChanged( EventArgs e )
        {
            if ( EnabledChanged != null )
            {
                EnabledChanged( this, e );
            }
        }

        #endregion Events

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public Sound()
		{
            // Phrases starts as an empty list, so callers can Add without a null check unless the
            // setter replaces it.
            Phrases = new List<Phrase>();
		}
        #endregion Constructors

        #region Properties
        public string Text
        {
            get{return _text;}
            set{_text = value;}
        }

        public List<Phrase> Phrases
        {
            get { return _phrases; }
            set { _phrases = value; }
        }

        /// <summary>
        /// Get/set the enabled state of the sound.
        /// </summary>
        public bool Enabled
        {
            get{return _enabled;}
            set
            {
                // EnabledChanged fires only when the value flips, so the bulk enable pass in
                // Indicators raises one event per sound whose state actually changes.
                if ( _enabled != value )
                {
                    _enabled = value;
                    OnEnabledChanged( EventArgs.Empty );
                }
            }
        }

        public bool Selected
        {
            get{return _selected;}
            // Setting Selected raises no event.
            set{_selected = value;}
        }

        public SoundType SoundType
        {
            get{return _soundType;}
            set{_soundType = value;}
        }

        /// <summary>
        /// Get/set the size of this file.
        /// </summary>
        public int Size
        {
            get { return _size; }
            // Indicators compares Size against the remaining memory; 0 means the sound never uses
            // memory.
            set { _size = value; }
        }

        public int Id
        {
            get{return _id;}
            set{ _id = value;}
        }

        public string FileName
        {
            get{return _fileName;}
            set{_fileName = value;}
        }

        /// <summary>
        /// Get/set the gender of the voice associated with this sound.
        /// </summary>
        public Gender Gender
        {
            get { return _gender; }
            set { _gender = value; }
        }
        #endregion Properties
	}
}

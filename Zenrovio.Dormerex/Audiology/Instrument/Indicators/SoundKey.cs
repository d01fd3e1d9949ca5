namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
    /// <summary>
    /// Container class for sound data.
    /// </summary>
    public struct SoundKey
    {
        /// <summary>
        /// There is no Equals override, so ValueType equality compares both fields. Keys with the
        /// same type and id are the same dictionary key.
        /// </summary>
        SoundType _soundType;
        int _id;

        /// <summary>
        /// Get the sound type.
        /// </summary>
        public SoundType SoundType
        {
            get { return _soundType; }
        }

        /// <summary>
        /// Get the id.
        /// </summary>
        public int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="soundType"></param>
        /// <param name="id"></param>
        public SoundKey( SoundType soundType, int id )
        {
            _soundType = soundType;
            _id = id;
        }
    }
}

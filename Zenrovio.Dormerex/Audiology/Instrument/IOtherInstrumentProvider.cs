namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Used by AStreaming to return the instrument the app on the aid will talk to when the aid is
    /// a wireless accessory (or accessory streaming - doesn't matter).
    /// 
    /// This interface is mentioned here for completeness, but ideally there would be a factory or something
    /// created by higher layers to represent the different options here in a more robust way. I am using this
    /// for apeipa development, though, and writing more code is currently out of scope.
    /// 
    /// See ACE's "External Accessory Dialog" for an example of how this could be created -- but keep in mind I
    /// always have a global instrument to return if there isn't a special case.
    /// </summary>
    public interface IOtherInstrumentProvider
    {
        /// <summary>
        /// Returns the instrument to work with; the IOtherInstrumentProvider summary says a global
        /// instrument is always returned when there is no special case.
        /// </summary>
        IAudiologyInstrument GetOtherInstrument(IAudiologyInstrument ai);
    }
}

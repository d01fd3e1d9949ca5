namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    ///// This Handler is used to notify application when the wireless aid levels have been 
    ///// updated (initially or after any wireless control has been manipulated.
    /// </summary>
    /// <param name="side">Left, Right or mono in RTE.</param>
    /// <param name="WirelessLevels">The levels to send to instrument.</param>
    public delegate void WirelessAidLevelsUpdatedEventHandler(Side side, WirelessAidLevels WirelessLevels);
}

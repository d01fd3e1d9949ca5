namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// Whether the identity fields that are fixed at manufacture (the hybrid id) may be changed.
    /// </summary>
    public enum EngineeringIdentityMdaAccessMode
    {
        Read = 1,
        Write = 2
    }
}

namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// These are implicit codes from 0 to 2, so reordering the members changes their values.
    /// </summary>
    public enum ProductType
    {
        Custom,
        Standard,
        EarMold,
        BTE = Standard,
        Ric = 3,
        Aid = 4,
        RemoteControl = 5,
    }
}

namespace Zenrovio.Framework.Common
{
    /// <summary>
    /// The connector of an acoustic plumbing item. The engineering data stores each value one
    /// higher than the member here; a NULL there is NotSet.
    /// </summary>
    public enum AcousticPlumbingConnector
    {
        NotSet = -1,
        ScreumountREVMicX5 = 0
    }
}

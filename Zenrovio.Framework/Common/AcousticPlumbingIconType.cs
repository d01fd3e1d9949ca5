namespace Zenrovio.Framework.Common
{
    /// <summary>
    /// The icon shown for an acoustic plumbing item; the engineering data stores the number.
    /// </summary>
    public enum AcousticPlumbingIconType
    {
        RICTransparent = 1,
        RICTransparentOccluded = 2
    }
}

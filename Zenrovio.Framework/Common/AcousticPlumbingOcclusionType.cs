namespace Zenrovio.Framework.Common
{
    /// <summary>
    /// How an acoustic plumbing item occludes the ear canal; NA where the data gives none.
    /// </summary>
    public enum AcousticPlumbingOcclusionType
    {
        NA = 0,
        OpenFit = 1
    }
}

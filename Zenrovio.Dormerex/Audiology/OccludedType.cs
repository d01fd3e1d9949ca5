namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// How an acoustic plumbing item occludes the ear canal. NA (0) and OpenFit have the numbers of the
    /// engineering data's occlusion type; Modeled is an occlusion the acoustic model already holds.
    /// </summary>
    public enum OccludedType
    {
        NA = 0,
        OpenFit = 1,
        Modeled = 2
    }
}

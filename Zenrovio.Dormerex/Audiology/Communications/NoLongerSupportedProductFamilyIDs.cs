namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Product family IDs of instruments this software no longer fits: an identified instrument
    /// whose ProductFamilyId equals one of these values is refused. No family is listed yet.
    /// </summary>
    public enum NoLongerSupportedProductFamilyIDs
    {
    }
}

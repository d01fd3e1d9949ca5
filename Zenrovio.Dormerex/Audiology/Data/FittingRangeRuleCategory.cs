namespace Zenrovio.Dormerex.Audiology.Data
{
    /// <summary>
    /// The category of a standard fitting range rule. Its values are the catalog's
    /// FITTINGRANGERULECATEGORY numbers; no category is named in code.
    /// </summary>
    public enum FittingRangeRuleCategory
    {
    }
}

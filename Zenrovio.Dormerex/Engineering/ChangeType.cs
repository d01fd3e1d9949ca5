namespace Zenrovio.Dormerex.Engineering
{
    /// <summary>
    /// What happened to a point of a collection, as reported by PointsChangedHandler. No caller
    /// names a member yet.
    /// </summary>
    public enum ChangeType
    {
    }
}

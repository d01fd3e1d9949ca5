namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The experience manager's level. Migration_Option_Phonak is the transition from another
    /// product.
    /// </summary>
    public enum ExperienceManagerLevel
    {
        Inexperienced = 0,
        Familiar = 1,
        Experienced = 2,
        Migration_Option_Phonak = 3
    }
}

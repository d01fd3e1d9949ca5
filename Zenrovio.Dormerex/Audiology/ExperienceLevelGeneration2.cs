namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The second generation of experience levels; Unknown (0) is none given.
    /// </summary>
    public enum ExperienceLevelGeneration2
    {
        Unknown = 0,
        Novice = 1,
        Familiar = 2,
        Experienced = 3,
        Migration_Option_Phonak = 4,
        HighGain = 5,
        First = 6,
        Fourth = 7,
        NoneHidden = 8,
        Safety = 9,
        Second = 10,
        Third = 11
    }
}

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The wearer's experience level a best fit is done for. The Disabled levels and Invalid switch the
    /// experience-based adjustment off.
    /// </summary>
    public enum BestFitExperienceLevel
    {
        Invalid = 0,
        Inexperienced = 1,
        Familiar = 2,
        Experienced = 3,
        Transition = 4,
        HighGain = 5,
        DisabledInexperienced = 6,
        DisabledFamiliar = 7,
        DisabledExperienced = 8,
        DisabledTransition = 9,
        NewUser20to40dB = 10
    }
}

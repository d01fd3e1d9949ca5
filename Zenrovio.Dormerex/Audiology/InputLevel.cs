namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The level class of an input: soft, average (moderate) or loud speech, and the maximum output
    /// (headroom) level.
    /// </summary>
    public enum InputLevel
    {
        Soft = 0,
        Average = 1,
        Loud = 2,
        MaxOutput = 3,
        Input55 = 4,
        SPEECH = 5,
        Test = 6,
        soft = Soft,
        HeadRoom = MaxOutput,
        Headroom = MaxOutput
    }
}

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The vent size the acoustic model is calculated for; Undefined (0), also None, is none chosen.
    /// Vent1Occluded to Vent5 are the five sizes from occluded to open.
    /// </summary>
    public enum ModelingVent
    {
        Undefined = 0,
        Occluded = 1,
        Small = 2,
        Medium = 3,
        Large = 4,
        Open = 5,
        O = 6,
        Off = 7,
        Plugged = 8,
        None = Undefined,
        Vent1Occluded = Occluded,
        Closed = Occluded,
        Vent2 = Small,
        Vent3VentOut = Medium,
        Vent4 = Large,
        Vent5 = Open
    }
}

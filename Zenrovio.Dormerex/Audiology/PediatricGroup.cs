namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The pediatric fitting group of a wearer; None (0), also NotPediatric, is not a pediatric fitting.
    /// Level1 to Level3 are Group1 to Group3.
    /// </summary>
    public enum PediatricGroup
    {
        None = 0,
        Group1 = 1,
        Group2 = 2,
        Group3 = 3,
        Adult = 4,
        Adaptive = 5,
        Associated = 6,
        Awake = 7,
        Child = 8,
        Fixed = 9,
        FixedHA2 = 10,
        Geriatric = 11,
        Infant = 12,
        Myriad = 13,
        Newborn = 14,
        OldChild = 15,
        Short = 16,
        Unaided = 17,
        Unknown = 18,
        Velocity = 19,
        Vivante = 20,
        YoungChild = 21,
        NotPediatric = None,
        Level1 = Group1,
        Level2 = Group2,
        Level3 = Group3,
        Adults = Adult,
        Infants = Infant
    }
}

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The transducer and transfer data the DSL v5 library is set up with; the number is what the
    /// library takes as the transducer. TT_NA is no transducer given.
    /// </summary>
    public enum Transducer_Type
    {
        TT_NA = 0,
        HA2 = 1,
        Insert_Earphone = 2,
        InsertRECDTypicalREUG = 3,
        InsertRECDEstimatedREUG = 4,
        MouldedRECDSypicalREUG = 5,
        MouldedRECDEstimatedREUG = 6,
        TypicalRECDTypicalREUG = 7,
        TypicalRECDSypicalREUG = 8,
        TypicalRECDEstimatedREUG = 9,
        EstimatedRECDSypicalREUG = 10,
        EstimatedRECDEstimatedREUG = 11
    }
}

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The transducer the thresholds were measured with, as the DSL v5 engine takes it
    /// (DslioMain.SetTransducer). TT_NA (0) is none given; the RECD/REUG pairs tell which RECD
    /// (typical, estimated, measured with an insert tip or a mould) and which REUG (typical or
    /// estimated) turn the thresholds into ear canal levels. "Sypical" is the typical REUG.
    /// </summary>
    public enum Transducer_Type
    {
        TT_NA = 0,
        Insert_Earphone = 1,
        HA2 = 2,
        TypicalRECDTypicalREUG = 3,
        TypicalRECDSypicalREUG = 4,
        TypicalRECDEstimatedREUG = 5,
        EstimatedRECDSypicalREUG = 6,
        EstimatedRECDEstimatedREUG = 7,
        InsertRECDTypicalREUG = 8,
        InsertRECDEstimatedREUG = 9,
        MouldedRECDSypicalREUG = 10,
        MouldedRECDEstimatedREUG = 11
    }
}

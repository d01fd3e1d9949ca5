namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// The prescription variant given to the engines (TargetInputs.PrescriptionType).
    /// </summary>
    public enum Prescription_Type
    {
        FirCat = 0
    }
}

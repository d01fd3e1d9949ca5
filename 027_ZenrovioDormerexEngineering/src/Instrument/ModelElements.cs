namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// One acoustic curve of the engineering model: a value per frequency, for one input level.
    /// Both arrays are null when the model has no such curve.
    /// </summary>
    public class ModelElements
    {
        public int[] Frequencies { get; set; }

        public double[] MultipleInputs { get; set; }
    }
}

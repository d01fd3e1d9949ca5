namespace Zenrovio.Dormerex.Engineering
{
    /// <summary>
    /// One acoustic curve of the engineering layer: a value per frequency (Hz).
    /// </summary>
    public class ModelElements
    {
        public ModelElements(int[] frequencies, double[] multipleInputs)
        {
            Frequencies = frequencies;
            MultipleInputs = multipleInputs;
        }

        public int[] Frequencies { get; private set; }

        public double[] MultipleInputs { get; private set; }
    }
}

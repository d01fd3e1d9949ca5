using System;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// One point of a model response: a frequency in Hz and the model's value there.
    /// </summary>
    public class ModelElement
    {
        public ModelElement(double frequency, double value)
        {
            Frequency = frequency;
            Value = value;
        }

        public double Frequency { get; private set; }

        public double Value { get; set; }
    }
}

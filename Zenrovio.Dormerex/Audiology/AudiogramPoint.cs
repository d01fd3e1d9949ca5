namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// One threshold of an audiogram curve: its level in dB HL and whether it was measured, had no
    /// response or was estimated. Two points are equal when level and type are equal.
    /// </summary>
    public class AudiogramPoint
    {
        public AudiogramPoint(double value)
            : this(value, AudiogramPointType.Normal)
        {
        }

        public AudiogramPoint(double value, AudiogramPointType audiogramPointType)
        {
            this.Value = value;
            this.AudiogramPointType = audiogramPointType;
        }

        public double Value { get; set; }

        public AudiogramPointType AudiogramPointType { get; set; }

        public override bool Equals(object obj)
        {
            AudiogramPoint other = obj as AudiogramPoint;
            return other != null && other.Value == this.Value && other.AudiogramPointType == this.AudiogramPointType;
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode() ^ this.AudiogramPointType.GetHashCode();
        }

        public override string ToString()
        {
            return this.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + " (" + this.AudiogramPointType + ")";
        }
    }
}

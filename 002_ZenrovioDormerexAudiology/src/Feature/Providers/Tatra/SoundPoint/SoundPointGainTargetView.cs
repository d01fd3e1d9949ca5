namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.SoundPoint
{
    using System;
    using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces;

    /// <summary>
    /// One gain target on the sound map. Its offsets are a level change, a tilt in dB per octave
    /// around 1 kHz and a compression change that adds gain for soft input and takes the same
    /// away for loud input (negative: the other way round).
    /// </summary>
    public class SoundPointGainTargetView : ISoundPointGainTargetView
    {
        private static readonly int[] OffsetFrequencies = { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };

        public SoundPointGainTargetView(string title, double relativePointX, double relativePointY, double levelOffset, double tiltPerOctave, double compressionOffset)
        {
            Title = title;
            RelativePointX = relativePointX;
            RelativePointY = relativePointY;
            // Only a target that raises the gain draws on the reserve gain.
            IsReserveGainUsedToGenerate = levelOffset > 0.0;
            SoftTargetGainOffsets = OffsetCurve(levelOffset + compressionOffset, tiltPerOctave);
            AverageTargetGainOffsets = OffsetCurve(levelOffset, tiltPerOctave);
            LoudTargetGainOffsets = OffsetCurve(levelOffset - compressionOffset, tiltPerOctave);
        }

        public double RelativePointX { get; private set; }

        public double RelativePointY { get; private set; }

        public string Title { get; private set; }

        public bool IsReserveGainUsedToGenerate { get; private set; }

        public Curve SoftTargetGainOffsets { get; private set; }

        public Curve AverageTargetGainOffsets { get; private set; }

        public Curve LoudTargetGainOffsets { get; private set; }

        private static Curve OffsetCurve(double level, double tiltPerOctave)
        {
            var curve = new Curve(OffsetFrequencies);
            foreach (int frequency in OffsetFrequencies)
            {
                curve[frequency] = level + tiltPerOctave * Math.Log(frequency / 1000.0, 2.0);
            }
            return curve;
        }
    }
}

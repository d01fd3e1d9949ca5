namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.SoundPoint
{
    using System;
    using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces;

    /// <summary>
    /// One gain target on the sound map: its soft, average and loud gain offsets (dB at 1 kHz),
    /// each tilted by the same dB per octave around 1 kHz.
    /// </summary>
    public class SoundPointGainTargetView : ISoundPointGainTargetView
    {
        private static readonly int[] OffsetFrequencies = { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };

        public SoundPointGainTargetView(string title, double relativePointX, double relativePointY, double softOffset, double averageOffset, double loudOffset, double tiltPerOctave)
        {
            Title = title;
            RelativePointX = relativePointX;
            RelativePointY = relativePointY;
            // Only a target that raises the gain draws on the reserve gain.
            IsReserveGainUsedToGenerate = averageOffset > 0.0;
            SoftTargetGainOffsets = OffsetCurve(softOffset, tiltPerOctave);
            AverageTargetGainOffsets = OffsetCurve(averageOffset, tiltPerOctave);
            LoudTargetGainOffsets = OffsetCurve(loudOffset, tiltPerOctave);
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

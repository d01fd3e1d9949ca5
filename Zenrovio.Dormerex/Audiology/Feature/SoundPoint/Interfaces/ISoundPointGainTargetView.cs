using System.Linq;

namespace Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces
{
    /// <summary>
    /// One gain target on the sound map, holding its map position and its soft, average and loud
    /// gain offset curves.
    /// </summary>
    public interface ISoundPointGainTargetView
    {
        /// <summary>
        /// <para>Gets a value indicating the numeric X coordinate used to represent the target on a two dimensional map.</para>
        /// <para>The value is a number from 0.0 to 1.0.</para>
        /// </summary>
        double RelativePointX { get; }

        /// <summary>
        /// <para>Gets a value indicating the numeric Y coordinate used to represent the target on a two dimensional map.</para>
        /// <para>The value is a number from 0.0 to 1.0.</para>
        /// </summary>
        double RelativePointY { get; }

        /// <summary>
        /// <para>Gets the string representation of the target.</para>
        /// </summary>
        string Title { get; }

        /// <summary>
        /// <para>True if the target reserve gain will be used to apply audiogram adjustments.</para>
        /// </summary>
        bool IsReserveGainUsedToGenerate { get; }

        /// <summary>
        /// <para>Gets the data for the 'Soft' target gain offsets.</para>
        /// </summary>
        Curve SoftTargetGainOffsets { get; }

        /// <summary>
        /// <para>Gets the data for the 'Average' target gain offsets.</para>
        /// </summary>
        Curve AverageTargetGainOffsets { get; }

        /// <summary>
        /// <para>Gets the data for the 'Loud' target gain offsets.</para>
        /// </summary>
        Curve LoudTargetGainOffsets { get; }
    }
}

/*
 * Lets an adjustment report whether compression can go further.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface ICompressionRatioSupportingAdjustment
    {
        bool CanCompressFurther();
    }
}

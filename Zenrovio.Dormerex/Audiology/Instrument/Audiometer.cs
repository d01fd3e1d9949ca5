/*
 * Declares an Audiometer class that has no members.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class Audiometer
    {
    }
}

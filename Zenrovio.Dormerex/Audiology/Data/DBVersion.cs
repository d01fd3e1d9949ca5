/*
 * Mutable value type of three int fields; assignment copies it, and its default has all three at
 * zero.
 */
namespace Zenrovio.Dormerex.Audiology.Data
{
    public struct DBVersion
    {
        public int VersionID;
        public int Major;
        public int Minor;
    }
}

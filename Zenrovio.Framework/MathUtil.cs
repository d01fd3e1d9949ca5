/*
 * Integer power helpers that truncate double-precision Math.Pow results; BitUtil uses them for bit
 * masks.
 */
namespace Zenrovio.Framework
{

    public class MathUtil
    {
        public static int Pow(int x, int y)
        {
            return (int)System.Math.Pow(x, y);
        }

        public static uint Pow(uint x, uint y)
        {
            return (uint)System.Math.Pow(x, y);
        }
        private MathUtil()
        {
        }
    }
}

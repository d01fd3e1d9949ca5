using System;

namespace evlaLio.Data
{
    /// <summary>
    /// Packs matrix values into the byte blobs stored in MatrixData and unpacks them again: each
    /// double takes 8 bytes, in order.
    /// </summary>
    public static class DataUtil
    {
        public static byte[] DoubleToBytes(double[] values)
        {
            if (values == null)
            {
                return null;
            }
            var bytes = new byte[values.Length * sizeof(double)];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static double[] BytesToDouble(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            var values = new double[bytes.Length / sizeof(double)];
            Buffer.BlockCopy(bytes, 0, values, 0, values.Length * sizeof(double));
            return values;
        }
    }
}

/*
 * Small array helpers: join two arrays, read 1 to 4 bytes as a big-endian unsigned integer, zero
 * an array, wrap it read-only, and fill it with one value.
 */
using System;
using System.Collections.ObjectModel;

namespace evlaLio.Logic
{
    public static class ArrayExtensions
    {
        public static T[] Concat<T>(this T[] a, T[] b)
        {
            if (b == null)
            {
                throw new ArgumentNullException("b");
            }

            // The result has length a.Length + b.Length, with a's elements first and b's after
            // them.
            T[] bytes = new T[a.Length + b.Length];
            a.CopyTo(bytes, 0);
            b.CopyTo(bytes, a.Length);
            return bytes;
        }

        public static uint ToUIntBigEndian(this byte[] array)
        {
			// Only 1 to 4 bytes fit in a uint, so other lengths are rejected.
			if(array.Length == 0 || array.Length > 4)
			{
				throw new ArgumentOutOfRangeException("array");
			}

            uint result = 0;
            for (int i = 0; i < array.Length; i++) 
            {
                // The first byte is the most significant. For {0x01, 0x02}, i = 0 shifts by 8 to
                // give 256 and i = 1 adds 2, so the result is 258.
                result += (uint)array[i] << ((array.Length - i - 1) * 8);
            }
            return result;
        }

        public static void Clear<T>(this T[] array)
        {
            Array.Clear(array, 0, array.Length);
        }

        public static ReadOnlyCollection<T> ToReadOnly<T>(this T[] array)
        {
            // The read-only wrapper stays on the same array, so later changes to the array show
            // through it.
            return Array.AsReadOnly(array);
        }

        public static void FillWith<T>(this T[] array, T value)
        {
            for (var i = 0L; i < array.Length; i++)
                array[i] = value;
        }
    }
}

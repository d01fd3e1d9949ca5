/*
 * Tests whether a type is one of the eight built-in integer types, and finds the smallest and
 * largest member values of an enum as Int32. The range finder turns each member into a double
 * according to the enum's underlying type. It rejects any value outside the Int32 range and
 * requires at least one member.
 */
namespace Zenrovio.Framework
{
    using System;

    public class TypeUtl
    {
        /// <summary>
        /// Returns true for every integral type that can underlie an enum accepted by
        /// GetMinAndMaxInt32EnumValues.
        /// </summary>
        public static bool IsIntegralType(System.Type type)
        {
            if ((type == typeof(System.Byte)) ||
                (type == typeof(System.SByte)) ||
                (type == typeof(System.Int16)) ||
                (type == typeof(System.UInt16)) ||
                (type == typeof(System.Int32)) ||
                (type == typeof(System.UInt32)) ||
                (type == typeof(System.Int64)) ||
                (type == typeof(System.UInt64)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: members -2, 5 and 3 give minValue -2 and maxValue 5. The starting values are
        /// the opposite extremes, so the first member replaces both.
        /// </summary>
        public static void GetMinAndMaxInt32EnumValues(System.Type enumType, out System.Int32 minValue, out System.Int32 maxValue)
        {
            System.Type underlyingType = Enum.GetUnderlyingType(enumType);

            if ((enumType.IsEnum == false) ||
                (IsIntegralType(underlyingType) == false))
            {
                throw new System.ArgumentException("Expected an integral enumeration type");
            }

            minValue = System.Int32.MaxValue;
            maxValue = System.Int32.MinValue;

            bool sawOneEnumValue = false;
            foreach (ValueType enumRawValue in System.Enum.GetValues(enumType))
            {
                sawOneEnumValue = true;
                // A double holds every Int32 exactly, so for values that pass, the range checks
                // and the final int casts lose nothing.
                double dblEnumValue = System.Double.NaN;

                if (underlyingType == typeof(byte))
                {
                    // A boxed enum unboxes directly to its underlying type, so each branch must
                    // match that type exactly.
                    dblEnumValue = (byte)(object)enumRawValue;
                }
                else if (underlyingType == typeof(sbyte))
                {
                    dblEnumValue = (sbyte)(object)enumRawValue;
                }
                else if (underlyingType == typeof(short))
                {
                    dblEnumValue = (short)(object)enumRawValue;
                }
                else if (underlyingType == typeof(ushort))
                {
                    dblEnumValue = (ushort)(object)enumRawValue;
                }
                else if (underlyingType == typeof(int))
                {
                    dblEnumValue = (int)(object)enumRawValue;
                }
                else if (underlyingType == typeof(uint))
                {
                    dblEnumValue = (uint)(object)enumRawValue;
                }
                else if (underlyingType == typeof(long))
                {
                    dblEnumValue = (long)(object)enumRawValue;
                }
                else if (underlyingType == typeof(ulong))
                {
                    dblEnumValue = (ulong)(object)enumRawValue;
                }

                // Only uint, long and ulong enums can hold values beyond the Int32 range; such
                // values throw instead of being truncated.
                if (dblEnumValue > Int32.MaxValue)
                {
                    throw new System.ArgumentException("Enumerated Type values exceed Int32.MaxValue bound.");
                }
                if (dblEnumValue < Int32.MinValue)
                {
                    throw new System.ArgumentException("Enumerated Type values exceed Int32.minValue bound.");
                }

                if (dblEnumValue > maxValue)
                {
                    maxValue = (int)dblEnumValue;
                }
                if (dblEnumValue < minValue)
                {
                    minValue = (int)dblEnumValue;
                }
            }

            // An enum with no members reaches this point without entering the loop, and throws.
            if (sawOneEnumValue == false)
            {
                throw new System.ArgumentException("Expected an enumeration with at least one member.");
            }
        }
        private TypeUtl()
        {
        }
    }
}

/*
 * Describes a parameter whose value is a list, built from one definition per element of type T.
 * Minimum, maximum and default values and decoding all map the element definitions in their stored
 * order into a list. Encoding takes exactly one value per element and concatenates each element's
 * segments. The byte span runs from the lowest element offset to the highest element end. Cast
 * turns loosely typed input into List<T> before it is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace evlaLio.Logic
{
    public class CollectionParameterDefinition<T> : ParameterDefinition<List<T>>, IParameterDefinitionCollection
    {
        private readonly List<ParameterDefinition<T>> _elementDefinitions;

        /// <summary>
        /// The whole collection is read-only as soon as any one element definition is read-only.
        /// </summary>
        public CollectionParameterDefinition(IEnumerable<ParameterDefinition<T>> elements) :
            base(elements.Any( (ParameterDefinition<T> ed) => ed.IsReadOnly ) )
        {
            _elementDefinitions = new List<ParameterDefinition<T>>(elements);
        }

        public override List<T> MinValue
        {
            get
            {
                return _elementDefinitions.Select(def => def.MinValue).ToList();
            }
        }

        public override List<T> MaxValue
        {
            get
            {
                return _elementDefinitions.Select( def => def.MaxValue ).ToList();
            }
        }

        public override List<T> DefaultValue
        {
            get
            {
                return _elementDefinitions.Select( def => def.DefaultValue ).ToList();
            }
        }

        public override int ByteOffset
        {
            get
            {
                // With no element definitions, Min throws InvalidOperationException, and so do
                // ByteSize and WordByteSize through Max.
                return _elementDefinitions.Select(e => e.ByteOffset).Min();
            }
        }

        public override int ByteSize
        {
            get
            {
                // Gaps between elements count toward the size. For example, elements at offset 4
                // with size 2 and at offset 10 with size 4 give a highest end of 14, minus 4,
                // which is a size of 10.
                return _elementDefinitions.Select(e => e.ByteOffset + e.ByteSize).Max() - ByteOffset;
            }
        }

        public override int WordByteSize
        {
            get
            {
                return _elementDefinitions.Select(e => e.WordByteSize).Max();
            }
        }

        public override int ElementCount
        {
            get { return _elementDefinitions.Count; }
        }

        public override List<T> DecodeValue(IRandomAccessBuffer memory, OutOfRangeCallback outOfRange)
        {
            return
                _elementDefinitions
                    .Select( def => def.DecodeValue(memory, outOfRange))
                    .ToList();
        }

        public override IBufferSegment[] EncodeValue(List<T> value, OutOfRangeCallback outOfRange)
        {
            // Values are paired with element definitions by position, so the list must match them
            // one to one.
            if (value.Count != _elementDefinitions.Count)
            {
                throw new InvalidOperationException("This Definition expects " + _elementDefinitions.Count
                    + " values but " + value.Count + " were provided.");
            }
            var encodedValues = Enumerable.Empty<IBufferSegment>();
            for (var index = 0; index < value.Count; index++)
            {
                // Each EncodeValue call runs right away, once per element, while the loop builds
                // the sequence. ToArray then flattens the segments in element order.
                encodedValues = encodedValues.Concat(_elementDefinitions[index].EncodeValue(value[index], outOfRange));
            }
            return encodedValues.ToArray();
        }


        public override IEnumerable<AddressRange> GetAddressRanges()
        {
            return _elementDefinitions.SelectMany( element => element.GetAddressRanges());
        }

        /// <summary>
        /// Int arrays are converted only when T is byte, bool or double. Other element types, such
        /// as int, fall through to Fix. Convert.ToByte throws OverflowException for values outside
        /// 0 to 255, and ToBoolean maps any nonzero value to true.
        /// </summary>
        protected internal override List<T> Cast(object obj)
        {
            // An integer array needs to become a list of the specified type
            var intArray = obj as int[];
            if (null != intArray)
            {
                if (typeof (T) == typeof (byte))
                {
                    return intArray.Select(Convert.ToByte).ToList() as List<T>;
                }
                if (typeof (T) == typeof (bool))
                {
                    return intArray.Select(Convert.ToBoolean).ToList() as List<T>;
                }
                if (typeof (T) == typeof (double))
                {
                    return intArray.Select(Convert.ToDouble).ToList() as List<T>;
                }
            }

            // A list of doubles can be converted element by element
            var doubleList = obj as List<double>;
            if (null != doubleList)
            {
                if (typeof (T) == typeof (int))
                {
                    // Convert.ToInt32 rounds a double to the nearest integer, with ties going to
                    // the even one, so 2.5 becomes 2.
                    return doubleList.Select(Convert.ToInt32).ToList() as List<T>;
                }
                if (typeof (T) == typeof (bool))
                {
                    return doubleList.Select(Convert.ToBoolean).ToList() as List<T>;
                }
                if (typeof (T) == typeof (byte))
                {
                    return doubleList.Select(Convert.ToByte).ToList() as List<T>;
                }
            }

            // No special handling
            return Fix(obj);
        }

        private static List<T> Fix(object obj)
        {
            // Is a list already?
            var list = obj as List<T>;
            if (null != list)
            {
                // The caller's own list instance is returned, not a copy.
                return list;
            }

            // Is an enumerable already?
            var enumerable = obj as IEnumerable<T>;
            if (null != enumerable)
            {
                // Typed sequences such as T[] are copied into a new list.
                return enumerable.ToList();
            }

            // A non-generic enumerable has its elements converted one by one
            var array = obj as IEnumerable;
            if (null != array)
            {
                return ConvertEnumerable(array.Cast<object>());
            }

            throw new ArgumentException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Unable to coerce type {0} into {1}",
                    obj.GetType(), typeof (List<T>)));
        }

        private static List<T> ConvertEnumerable(IEnumerable<object> source)
        {
            IEnumerable<T> convertedSource;
            // The conversion uses the invariant culture, so the string "1.5" parses with a dot as
            // the decimal separator whatever the machine's locale.
            if (typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                convertedSource = source.Select(obj => (T) Convert.ChangeType(obj, typeof(T), CultureInfo.InvariantCulture));
            }
            else
            {
                // Will most likely fail, but nothing else to do.
                convertedSource = source.Cast<T>();
            }
            return convertedSource.ToList();
        }

        IEnumerable<ParameterDefinition> IParameterDefinitionCollection.InternalParameterDefinitions
        {
            // Exposes the element definitions through the non-generic base type, which IEnumerable
            // covariance allows without copying.
            get { return _elementDefinitions; }
        }
    }
}

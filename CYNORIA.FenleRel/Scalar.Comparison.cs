using System;

namespace CYNORIA.FenleRel
{
    /// <summary>
    /// A simple wrapper to TValue, which implements the comparison operators to treat derived classes as primitive values.
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    public abstract partial class Scalar<TValue> : IComparable, IComparable<TValue>, IComparable<Scalar<TValue>>, IEquatable<TValue>, IEquatable<Scalar<TValue>>
    {
        /// <summary>
        /// Compares this object with the specified object.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // A null argument counts as smaller than this scalar.
            if (object.ReferenceEquals(obj, null)) return 1;
            if (obj is TValue)
                return CompareTo((TValue)obj);
            else if (obj is Scalar<TValue>)
                return CompareTo((Scalar<TValue>)obj);
            else
                throw new ArgumentException("Object must be of type TValue or Scalar<TValue>.");
        }
        /// <summary>
        /// Compares this object with the specified object.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(TValue other)
        {
            if (object.ReferenceEquals(other, null)) return 1;
            // The choice of comparison path is made from the argument's type, but the cast is
            // applied to the wrapped Value, so a null Value throws here.
            if (other is IComparable<TValue>)
                return ((IComparable<TValue>)Value).CompareTo(other);
            else if (other is IComparable)
                return ((IComparable)Value).CompareTo(other);
            else
                throw new InvalidOperationException("'other' must be of a comparable type.");
        }
        /// <summary>
        /// Compares this object with the specified object.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(Scalar<TValue> other)
        {
            if (object.ReferenceEquals(other, null)) return 1;
            // TValue is a struct (Scalar.cs), so neither wrapped value is ever null and these two
            // checks never decide the result.
            if ((object)Value == null) return (object)other.Value == null ? 0 : -1;
            else if ((object)other.Value == null) return 1;
            return CompareTo(other.Value);
        }

        public bool Equals(Scalar<TValue> other)
        {
            if (object.ReferenceEquals(other, null)) return false;
            if ((object)other.Value == null) return (object)Value == null;
            return Equals(other.Value);
        }
        public bool Equals(TValue other)
        {
            if ((object)Value == null) return ((object)other == null);
            if ((object)other == null) return false;
            return Value.Equals(other);
        }

        /// <summary>
        /// Implicitly converts an object of type TValue to a Scalar of type TValue.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static implicit operator Scalar<TValue>(TValue value)
        {
            // Any TValue becomes a plain private wrapper, so the result is not one of the public
            // derived types.
            return new SimpleScalar(value);
        }
        /// <summary>
        /// Comparison operator.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool operator <(Scalar<TValue> value1, Scalar<TValue> value2)
        {
            return value1.CompareTo(value2) < 0;
        }
        /// <summary>
        /// Comparison operator.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool operator <(Scalar<TValue> value1, TValue value2)
        {
            return value1.CompareTo(value2) < 0;
        }
        /// <summary>
        /// Comparison operator.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool operator <=(Scalar<TValue> value1, Scalar<TValue> value2)
        {
            return value1.CompareTo(value2) <= 0;
        }
        /// <summary>
        /// Comparison operator.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool operator <=(Scalar<TValue> value1, TValue value2)
        {
            return value1.CompareTo(value2) <= 0;
        }
        /// <summary>
        /// Comparison operator.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool operator >(Scalar<TValue> value1, Scalar<TValue> value2)
        {
            return value1.CompareTo(value2) > 0;
        }
        /// <summary>
        /// Comparison operator.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool operator >(Scalar<TValue> value1, TValue value2)
        {
            return value1.CompareTo(value2) > 0;
        }
        /// <summary>
        /// Comparison operator.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool operator >=(Scalar<TValue> value1, Scalar<TValue> value2)
        {
            return value1.CompareTo(value2) >= 0;
        }
        /// <summary>
        /// Comparison operator.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool operator >=(Scalar<TValue> value1, TValue value2)
        {
            return value1.CompareTo(value2) >= 0;
        }
        /// <summary>
        /// Comparison operator.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool operator ==(Scalar<TValue> value1, Scalar<TValue> value2)
        {
            // Two null references are equal; a null only on the right side counts as not equal,
            // because CompareTo ranks null as smaller.
            if (object.ReferenceEquals(value1, null)) return object.ReferenceEquals(value2, null);
            else return value1.CompareTo(value2) == 0;
        }
        public static bool operator ==(Scalar<TValue> value1, TValue value2)
        {
            return value1.CompareTo(value2) == 0;
        }
        public static bool operator !=(Scalar<TValue> value1, Scalar<TValue> value2)
        {
            // Like ==, this guards a null on the left side, so a null left operand does not throw.
            if (object.ReferenceEquals(value1, null)) return !object.ReferenceEquals(value2, null);
            return value1.CompareTo(value2) != 0;
        }
        public static bool operator !=(Scalar<TValue> value1, TValue value2)
        {
            return value1.CompareTo(value2) != 0;
        }
        /// <summary>
        /// The comparison runs from the scalar's side, with its sign reversed by
        /// ComparisonMethodInverse.
        /// </summary>
        public static bool operator <(TValue v1, Scalar<TValue> v2)
        {
            return v2.ComparisonMethodInverse(v1) < 0;
        }
        public static bool operator <=(TValue v1, Scalar<TValue> v2)
        {
            return v2.ComparisonMethodInverse(v1) <= 0;
        }
        public static bool operator >(TValue v1, Scalar<TValue> v2)
        {
            return v2.ComparisonMethodInverse(v1) > 0;
        }
        public static bool operator >=(TValue v1, Scalar<TValue> v2)
        {
            return v2.ComparisonMethodInverse(v1) >= 0;
        }
        public static bool operator ==(TValue v1, Scalar<TValue> v2)
        {
            return v2.ComparisonMethodInverse(v1) == 0;
        }
        public static bool operator !=(TValue v1, Scalar<TValue> v2)
        {
            return v2.ComparisonMethodInverse(v1) != 0;
        }

        private int ComparisonMethodInverse(TValue other)
        {
            return -CompareTo(other);
        }

        private class SimpleScalar : Scalar<TValue>
        {
            public SimpleScalar(TValue value)
                :
                base(value)
            {
            }
            public override Scalar<TValue> Clone()
            {
                return new SimpleScalar(Value);
            }
        }
    }
}

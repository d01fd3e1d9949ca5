/*
 * Event argument wrapping a single value of any type; handlers can also replace the value through
 * Value.
 */
using System;

namespace evlaLio.Common
{
    public class TypedEventArg<T> : EventArgs
    {
        private T _Value;

        public TypedEventArg(T value)
        {
            _Value = value;
        }

        public T Value
        {
            get { return _Value;}
            set {_Value = value;}
        }
    }
}

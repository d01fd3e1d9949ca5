using System;

namespace CYNORIA.FenleRel
{
    using System;

    
    /// <summary>
    ///   Represents a scalar which will wrap a 32-bit unsigned integer value (<see cref="T:System.UInt32"/>)
    /// </summary>
    /// 
    public sealed class UnsignedIntegerScalar : Scalar<UInt32>
    {
        #region Constructors
        /// <summary>
        ///   Initializes a new instance of the <see cref="UnsignedIntegerScalar"/> class.
        /// </summary>
        /// 
        /// <param name="value">The 32-bit unsigned integer value.</param>
        /// 
        private UnsignedIntegerScalar(UInt32 value)
            : base(value)
        {
        }
        #endregion

        #region Operators
        /// <summary>
        ///   Implicit cast operation from <see cref="UnsignedIntegerScalar"/> to a 
        ///   32-bit unsigned integer value equal to the one wrapped by the instance.
        /// </summary>
        /// 
        /// <param name="scalar">The scalar to perform the cast.</param>
        /// 
        public static implicit operator UInt32(UnsignedIntegerScalar scalar)
        {
            // A null scalar causes a NullReferenceException here, since no null check is made.
            return scalar.Value;
        }

        /// <summary>
        ///   Implicit cast operation from 32-bit unsigned integer value to <see cref="UnsignedIntegerScalar"/>
        ///   wrapping the same 32-bit unsigned integer value.
        /// </summary>
        /// 
        /// <param name="value">The 32-bit unsigned integer value to perform the cast.</param>
        /// 
        public static implicit operator UnsignedIntegerScalar(UInt32 value)
        {
            // This is the only way to build an instance from outside, because the constructor is
            // private.
            return new UnsignedIntegerScalar(value);
        }
        #endregion
 
        #region Methods
        /// <summary>
        ///   Creates a new object that is a copy of the current instance.
        /// </summary>
        /// 
        /// <returns>A new object that is a copy of this instance.</returns>
        public override Scalar<UInt32> Clone()
        {
            // UInt32 is a value type, so the new scalar holds an independent copy of the value.
            return new UnsignedIntegerScalar(Value);
        }
        #endregion Methods
    }
}

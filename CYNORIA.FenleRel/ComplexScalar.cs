using System.Numerics;

namespace CYNORIA.FenleRel
{
    /// <summary>
    /// Represents a scalar of complex numbers.
    /// </summary>
    public sealed class ComplexScalar : Scalar<Complex>
    {
        /// <summary>
        /// The constructor is private, so instances are only created by the implicit conversion
        /// from Complex or by Clone.
        /// </summary>
        private ComplexScalar(Complex value)
            :
            base(value)
        {
        }
        /// <summary>
        /// Creates a copy of this ComplexScalar.
        /// </summary>
        /// <returns></returns>
        public override Scalar<Complex> Clone()
        {
            return new ComplexScalar(Value);
        }
        /// <summary>
        /// Implicitly converts a complex number into a ComplexScalar.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static implicit operator ComplexScalar(Complex value)
        {
            return new ComplexScalar(value);
        }
        /// <summary>
        /// Explicitly converts a ComplexScalar into a complex number.
        /// </summary>
        /// <param name="scalar"></param>
        /// <returns></returns>
        public static explicit operator Complex(ComplexScalar scalar)
        {
            // A null scalar makes this throw NullReferenceException.
            return scalar.Value;
        }
    }
}

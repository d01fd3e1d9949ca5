/*
 * Wraps a double as a scalar, created through the implicit conversion or Clone since the
 * constructor is private, and read back by the explicit cast.
 */
namespace CYNORIA.FenleRel
{
    public sealed class DoubleScalar : Scalar<double>
    {
        private DoubleScalar(double value)
            : base(value)
        {
        }


        public static implicit operator DoubleScalar(double value)
        {
            return new DoubleScalar(value);
        }

        public static explicit operator double(DoubleScalar scalar)
        {
            // A null argument throws NullReferenceException here, as nothing checks it before
            // Value is read.
            return scalar.Value;
        }

        /// <inheritdoc />
        public override Scalar<double> Clone()
        {
            return new DoubleScalar(Value);
        }
    }
}

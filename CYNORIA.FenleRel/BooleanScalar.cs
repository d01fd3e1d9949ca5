namespace CYNORIA.FenleRel
{
    /// <summary>
    /// Represents a scalar of boolean values.
    /// </summary>
    public sealed class BooleanScalar : Scalar<bool>
    {
        /// <summary>
        /// The constructor is private, so instances come from the conversion from bool or from
        /// Clone.
        /// </summary>
        private BooleanScalar(bool value)
            :
            base(value)
        {
        }
        /// <summary>
        /// Implicitly converts a BooleanScalar into a boolean.
        /// </summary>
        /// <param name="scalar"></param>
        /// <returns></returns>
        public static implicit operator bool(BooleanScalar scalar)
        {
            // A null BooleanScalar makes this throw NullReferenceException instead of giving
            // false.
            return scalar.Value;
        }
        /// <summary>
        /// Implicitly converts a boolean into a BooleanScalar.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static implicit operator BooleanScalar(bool value)
        {
            return new BooleanScalar(value);
        }
        /// <summary>
        /// Creates a copy of this BooleanScalar.
        /// </summary>
        /// <returns></returns>
        public override Scalar<bool> Clone()
        {
            return new BooleanScalar(Value);
        }
    }
}

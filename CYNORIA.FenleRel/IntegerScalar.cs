namespace CYNORIA.FenleRel
{
    /// <summary>
    /// This is the scalar type that holds a single int value.
    /// </summary>
    public sealed class IntegerScalar : Scalar<int>
    {
        private IntegerScalar(int value)
            : base(value)
        {
        }

        /// <summary>
        /// Determines int casting for IntegerScalar.
        /// </summary>
        /// <param name="scalar">The object to cast to int from.</param>
        /// <returns>The int value if the cast is successful.</returns>
        public static implicit operator int(IntegerScalar scalar)
        {
            // A null scalar throws NullReferenceException here.
            return scalar.Value;
        }

        /// <summary>
        /// Determines casting to a IntegerScalar from an int type.
        /// </summary>
        /// <param name="value">The value to convert to IntegerScalar.</param>
        /// <returns>The IntegerScalar if the cast is successful.</returns>
        public static implicit operator IntegerScalar(int value)
        {
            return new IntegerScalar(value);
        }

        /// <summary>
        /// Clones the value.
        /// </summary>
        /// <returns>The cloned scalar.</returns>
        public override Scalar<int> Clone()
        {
            return new IntegerScalar(Value);
        }
    }
}

namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// A RIC receiver's matrix together with its receiver type. Equality is the matrix's: two
    /// receivers with the same output, gain and slope are equal whatever their type.
    /// </summary>
    public class RICReceiverMatrix : Matrix
    {
        public RICReceiverMatrix(Matrix matrix)
            : base(matrix.Output, matrix.Gain, matrix.Slope)
        {
        }

        public RICReceiverMatrix(Matrix matrix, RICReceiverTypeEnum receiverType)
            : this(matrix)
        {
            this.RICRcvrType = receiverType;
        }

        public RICReceiverTypeEnum RICRcvrType { get; set; }
    }
}

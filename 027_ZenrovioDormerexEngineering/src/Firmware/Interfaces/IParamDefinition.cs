namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// The firmware definition of one parameter on one channel of a memory type.
    /// </summary>
    public interface IParamDefinition
    {
        ParamIdentifier ParameterIdentifier { get; }

        uint Channel { get; }

        bool ReadOnly { get; }

        double MinValue { get; }

        double MaxValue { get; }
    }
}

using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// A firmware definition could not be found, loaded or used. FirmwareConfig names the
    /// configuration concerned when one is known.
    /// </summary>
    public class FirmwareDefinitionException : EngineeringException
    {
        public FirmwareDefinitionException(string message)
            : base(message)
        {
        }

        public FirmwareDefinitionException(string message, FirmwareConfig firmwareConfig)
            : base(message)
        {
            FirmwareConfig = firmwareConfig;
        }

        public FirmwareDefinitionException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public FirmwareConfig FirmwareConfig { get; private set; }
    }
}

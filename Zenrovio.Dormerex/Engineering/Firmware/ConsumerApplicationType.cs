using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The kind of application a firmware definition is built for; the name can come from the
    /// application's configuration (Enum.Parse).
    /// </summary>
    public enum ConsumerApplicationType
    {
        NONE,
        EngineeringNew
    }
}

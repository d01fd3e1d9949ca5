using Zenrovio.Framework.Serialization;

namespace Zenrovio.Framework
{
    public enum FirmwareDefinitionType
    {
        FirmwareDefinition,
        /// <summary>
        /// Values are implicit, 0 and 1.
        /// </summary>
        FirmwareData
    }
}

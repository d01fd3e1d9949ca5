using Zenrovio.Framework.Serialization;

namespace Zenrovio.Framework
{
    public enum FirmwareDefinitionType
    {
        FirmwareDefinition,
        /// <summary>
        /// Values are implicit, 0 and 1.
        /// </summary>
        FirmwareData,
        // The kinds the SDK's callers pass and compare, each its own value.
        None,
        Unknown,
        Default,
        NotApplicable,
        Standard,
        Extended,
        Production,
        Experimental,
        Dfu,
        DFOG,
        FirmwareDataOnly,
        BTEOrDTE_FirmwareData,
        BTEOrDTE_NoFirmwareData,
        Hia,
        REMUrsa
    }
}

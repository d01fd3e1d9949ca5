/*
 * Holds one shared, case-insensitive translator between FirmwareDefinitionType members and their
 * names, built at type initialization.
 */
namespace Zenrovio.Framework
{
    public sealed class FirmwareDefinitionTypeStrings
    {
        public static EnumStringTranslater Instance { get { return _instance; } }

        private static readonly EnumStringTranslater _instance = new EnumStringTranslater(
            typeof(FirmwareDefinitionType), false);

    }
}

using System;

using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// Note: This class does not generate readable conversions from the Enumeration
    /// The Properties may be bitwise combined (AND'ed together) to give a compound value.
    /// to-string conversions still give the Enumerator name 
    /// (see class EnumStringTranslater for more information)
    /// </summary>
    public sealed class MemoryBlockDefinitionPropertiesStrings
    {
        /// <summary>
        /// A single translator for MemoryBlockDefinition.Properties is built before the class is
        /// first used. Every caller then shares this same instance.
        /// </summary>
        private static EnumStringTranslater _instance = new EnumStringTranslater(typeof(MemoryBlockDefinition.Properties));

        public static EnumStringTranslater Instance
        {
            get
            {
                return _instance;
            }
        }
    }
}

/*
 * Describes the BLE programmer as a ProgrammerHandle whose Identifier lives in the base class's
 * m_Properties dictionary under a fixed key. The constructor writes a default identifier, so the
 * key is present from construction on.
 */
namespace Zenrovio.Dormerex.HardwareProgrammer.AndroidBLEProgrammer
{
    using System.Reflection;

    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class AndroidBLEProgrammerHandle : ProgrammerHandle
    {
        // device identifier string name to use when passing programming handle to programmer.
        private const string SIdentifier = "Identifier";

        public AndroidBLEProgrammerHandle()
            : base(ProgrammerType.AndroidBLEProgrammer)
        {
            Identifier = "MyDevice";
        }

        public string Identifier
        {
            get { return GetPropertyString(SIdentifier); }
            set { SetPropertyString(SIdentifier, value); }
        }

        /// <summary>
        /// Adds the key on first use and overwrites it afterwards, so repeated sets never hit
        /// Dictionary.Add's duplicate-key exception.
        /// </summary>
        private void SetPropertyString(string S, string value)
        {
            if (m_Properties.ContainsKey(S))
            {
                m_Properties[S] = value;
            }
            else
            {
                m_Properties.Add(S, value);
            }
        }

        private string GetPropertyString(string S)
        {
            // Uses the indexer, so a missing key would throw KeyNotFoundException; the value
            // written by the constructor keeps the key present.
            return m_Properties[S];
        }
    }
}

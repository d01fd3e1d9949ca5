namespace Zenrovio.Dormerex.Audiology.Communications
{
    using Zenrovio.Dormerex;

    /// <summary>
    /// This class makes a connection with HIAProgrammerDetector in CommunicationsBase,
    /// through Late binding, rather than a static link to CommunicationsBase.
    /// </summary>
    public class ProgrammerDetectorFactory
    {
        /// <summary>
        /// The constructor is private because Create is static, so no instance of this class is
        /// needed.
        /// </summary>
        private ProgrammerDetectorFactory()
        {
            // prevent instances
        }

        /// <summary>
        /// Creates detector.
        /// </summary>
        /// <returns>
        /// New detector or error
        /// </returns>
        public static IProgrammerDetector Create()
        {
            // The assembly and type are resolved by name at run time, so renaming either breaks
            // only at run time, and this cast throws if the loaded object does not implement
            // IProgrammerDetector.
            var assemblyName = "Zenrovio.Dormerex";
            var typeName = "Zenrovio.Dormerex.Audiology.CommunicationsBase.Hia.HIAProgrammerDetector";
            return (IProgrammerDetector)LateBoundConfigLoader.CreateObject(assemblyName, typeName);
        }
    }
}

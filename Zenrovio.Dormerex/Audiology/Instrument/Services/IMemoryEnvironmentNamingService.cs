namespace Zenrovio.Dormerex.Audiology.Instrument.Services
{
    /// <summary>
    /// This service is responsible for renaming a memory intelligently based upon its environment.
    /// </summary>
    /// <remarks>
    /// The arguments for implementing this service as IMemoryEnvironmentNamingService versus current
    /// intelligent naming results from a constraint in assemblies and a competition for namespaces. The
    /// service could be stored in the F3 Instrument Services namespace, but is likely to be a source of
    /// CC.Net conlfict. The utilities don't have a better alternative to assembly collapsing than F3. Via,
    /// C# programming language conventions, one would expect that the object to be named in P3, but P3 cannot
    /// house the class due to a dependency constraint. P3 however, does house the interfaces necessary to
    /// define the instance members, and most importantly is able to be referenced within this assembly.
    /// </remarks>
    public interface IMemoryEnvironmentNamingService
    {
        /// <summary>
        /// Names a single memory from its current environment; RefreshMemoryNames does this for
        /// every memory on the platform.
        /// </summary>
        void UpdateMemoryName(IMemory memory);

        /// <summary>
        /// Updates the names for all platform memories based on the associated environments.
        /// </summary>
        void RefreshMemoryNames();
    }

}

using System;
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Represents a single memory's data log information. These are retrieved by enumerating a data log 
    /// until the list is exhausted.
    /// </summary>
    public interface IDataLogMemory 
    {
        /// <summary>
        /// The version tells which IDataLogMemoryV* interface the object also implements; cast to
        /// it before reading version data.
        /// </summary>
        int Version { get; }
    }
}

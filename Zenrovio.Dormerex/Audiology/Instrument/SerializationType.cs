namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>Defines types of serialization that are possible.</summary>
    public enum SerializationType
    {
        /// <summary>Standard serialization that is persistable to storage.</summary>
        Normal = 0,

        /// <summary>The input parameter in the vector includes the real ear measurement information.</summary>
        Undo,

        /// <summary>Serialization for tracking data.</summary>
        DataTracking,

        /// <summary>Serialization for cloud.</summary>
        Cloud,
        Standard = Normal,

        /// <summary>
        /// Serializations the Tatra instrument writes.
        /// </summary>
        XmlForModelTestGeneration = 1200,
        Diagnostics = 1201,
        BinaryForClone = 1202,
    }
}

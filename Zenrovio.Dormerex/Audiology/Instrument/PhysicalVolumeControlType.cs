namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the various types of physical volume controls. These are the actual devices and
    /// not things that are driven in software only.
    /// </summary>
    public enum PhysicalVolumeControlType
    {
        /// <summary>No physical volume control</summary>
        None = 0,

        /// <summary>Potentiometric volume control</summary>
        Analog,

        /// <summary>Resistor ladder volume control</summary>
        Digital,

        /// <summary>Capacitive touch switch volume control. Should map to both 1 and 2 cap switch controls.</summary>
        CapSwitch,
        
        /// <summary>Push button switch volume control</summary>
        PushButton,

        /// <summary>Single capacitive touch switch volume control.</summary>
        SingleCapSwitch,

        /// <summary>Rocker switch volume control.</summary>
        RockerSwitch,

        /// <summary>
        /// The volume is controlled only through a remote, with no control on the device.
        /// </summary>
        RemoteOnly,

        // Wheels that also switch memories
        EightPositionWheel = 20,
        AnalogWheel = 21,
        ThumbWheel = 22,
        Unknown = None,
        HaRemote = RemoteOnly,
    }
}

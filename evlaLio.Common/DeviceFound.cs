/*
 * Event argument types that carry a found device's name and address, paired device addresses, or
 * plain string values from event raisers to handlers.
 */
using System;

namespace evlaLio.Common
{
    public class DeviceFound
    {
        public string Address { get; set; }
        public string Name { get; set; }
    }

    public class DeviceFoundEventArgs : EventArgs
    {
        public DeviceFound Device { get; set; }

        public DeviceFoundEventArgs(string name, string address)
        {
            Device = new DeviceFound {Name = name, Address = address};
        }

        /// <summary>
        /// Leaves Device null; the caller sets it through the property.
        /// </summary>
        public DeviceFoundEventArgs()
        {
        }
    }

    public class PairedDevicesFoundEventArgs : EventArgs
    {
        public string[] Addresses { get; set; }
    }

    public class StringEventArgs : EventArgs
    {
        public string Value { get; set; }
    }

    public class StringArrayEventArgs : EventArgs
    {
        public string[] Values { get; set; }
    }
}

/*
 * Holds a set of discovery readings and addresses as plain get/set properties. Each property reads
 * and writes its backing field directly, with no validation, conversion or dependency between
 * fields. Callers can fill it in any order, and anything left unset keeps its default.
 */
using System;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    public class AidDiscoveryData
    {
        #region Private Member Declarations
        /// <summary>
        /// Null until assigned. The setter keeps the caller's array reference rather than a copy,
        /// so later changes to that array show through VendorData.
        /// </summary>
        private byte[] m_vendorData;
        private ushort m_lastChannelID;
        private byte m_numRespOnVertAntenna;
        private byte m_numRespOnHorzAntenna;
        private bool m_selfAnnounced;
        private byte m_avgSignalLevel;
        private byte m_avgNoiseLevel;
        /// <summary>
        /// The only value held as a double; the other level, count and time fields are bytes or
        /// ushorts. No setter checks a range, so any value of the field's type is stored as given.
        /// </summary>
        private double m_batteryLevel;
        private byte m_batteryPercent;
        private ushort m_timeSinceHeardFrom;
        /// <summary>
        /// The three address strings start as empty strings rather than null, but their setters
        /// still accept and store null.
        /// </summary>
        private string m_ConnectableAddress = string.Empty;
        private string m_DeviceAddress = string.Empty;
        private string m_PairDeviceAddress = string.Empty;
        #endregion

        public AidDiscoveryData()
        { }

        #region Properties

        public byte[] VendorData
        {
            get { return m_vendorData; }
            set { m_vendorData = value; }
        }

        public ushort LastChannelID
        {
            get { return m_lastChannelID; }
            set { m_lastChannelID = value; }
        }

        public byte NumRespOnVertAntenna
        {
            get { return m_numRespOnVertAntenna; }
            set { m_numRespOnVertAntenna = value; }
        }

        public byte NumRespOnHorzAntenna
        {
            get { return m_numRespOnHorzAntenna; }
            set { m_numRespOnHorzAntenna = value; }
        }

        public bool SelfAnnounced
        {
            get { return m_selfAnnounced; }
            set { m_selfAnnounced = value; }
        }

        public byte AvgSignalLevel
        {
            get { return m_avgSignalLevel; }
            set { m_avgSignalLevel = value; }
        }

        public byte AvgNoiseLevel
        {
            get { return m_avgNoiseLevel; }
            set { m_avgNoiseLevel = value; }
        }

        public Double BatteryLevel
        {
            get { return m_batteryLevel; }
            set { m_batteryLevel = value; }
        }

        public Byte BatteryPercent
        {
            get { return m_batteryPercent; }
            set { m_batteryPercent = value; }
        }

        public ushort TimeSinceHeardFrom
        {
            get { return m_timeSinceHeardFrom; }
            set { m_timeSinceHeardFrom = value; }
        }

        public string ConnectableAddress
        {
            get { return m_ConnectableAddress; }
            set { m_ConnectableAddress = value; }
        }

        public string DeviceAddress
        {
            get { return m_DeviceAddress; }
            set { m_DeviceAddress = value; }
        }

        public string PairDeviceAddress
        {
            get { return m_PairDeviceAddress; }
            set { m_PairDeviceAddress = value; }
        }

        #endregion


    }
}

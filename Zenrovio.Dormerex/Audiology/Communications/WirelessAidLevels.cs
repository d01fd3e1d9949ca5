/*
 * Holds one set of radio and power readings for a side: signal and noise levels, battery level and
 * percent, wireless channel and antenna. Each member is a plain field behind a get/set property
 * with no validation or conversion, so callers can fill it in any order and read the values back
 * unchanged.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public class WirelessAidLevels
    {
        private Side _Side;
        private byte _SignalLevel;
        private byte _NoiseLevel;
        private double _BatteryLevel;
        private byte _BatteryPercent;
        private ushort _WirelessChannel;
        private byte _Antenna;

        public WirelessAidLevels()
        {
            _Side = Side.Left;
            _SignalLevel = 0x00;
            _NoiseLevel = 0x00;
            // Battery level starts at Double.MinValue rather than zero, so a level that was never
            // assigned stays distinct from a real 0.0 reading.
            _BatteryLevel = Double.MinValue;
            _BatteryPercent = 0x00;
            _WirelessChannel = 0;
            _Antenna = 0x00;
        }

        #region Properties

        public Side Side
        {
            get
            {
                return _Side;
            }
            set
            {
                _Side = value;
            }
        }
        
        /// <summary>
        /// Signal and noise are raw bytes from 0 to 255, and nothing here scales them.
        /// </summary>
        public byte SignalLevel
        {
            get
            {
                return _SignalLevel;
            }
            set
            {
                _SignalLevel = value;
            }
        }

        public byte NoiseLevel
        {
            get
            {
                return _NoiseLevel;
            }
            set
            {
                _NoiseLevel = value;
            }
        }

        public double BatteryLevel
        {
            get
            {
                return _BatteryLevel;
            }
            set
            {
                _BatteryLevel = value;
            }
        }

        public byte BatteryPercent
        {
            get
            {
                return _BatteryPercent;
            }
            set
            {
                _BatteryPercent = value;
            }
        }

        /// <summary>
        /// As a ushort the channel ranges from 0 to 65535, and the default of 0 cannot be told
        /// apart from a real channel 0.
        /// </summary>
        public ushort WirelessChannel
        {
            get
	        {
		        return _WirelessChannel;
	        }
	        set
	        {
		        _WirelessChannel = value;
	        }
        }

        public byte Antenna
        {
            get
            {
                return _Antenna;
            }
            set
            {
                _Antenna = value;
            }
        }

        #endregion
    }
}

using System;
using System.Collections;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Base Class for all measurements
    /// </summary>
    public class MeasurementData : IMeasurementData, IEnumerable
    {
        private int m_version;
        private int m_ChannelCount;
	    private FirmwareMeasurementDataType m_type;

        /// <summary>
        /// Firmware Protocol Class referance
        /// </summary>
        protected IFirmwareProtocol m_FirmwareProtocol;
        
        /// <summary>
        /// PECS Firmware Protocol Class referance
        /// </summary>
        protected IPecsFirmwareProtocol m_PECSFirmwareProtocol;
        
        /// <summary>
        /// MeasurementData array
        /// </summary>
        protected double [] m_data;
        
        /// <summary>
        /// MeasurementData constructor
        /// </summary>
        /// <param name="firmwareProtocol"></param>
        /// <param name="type"></param>
        /// <param name="Version"></param>
        /// <param name="data"></param>
        public MeasurementData(IFirmwareProtocol firmwareProtocol, FirmwareMeasurementDataType type, int Version, double [] data)
        {
            m_FirmwareProtocol = firmwareProtocol;
            // This is null when the protocol is not a PECS protocol; subclasses must check it
            // before use.
            m_PECSFirmwareProtocol = firmwareProtocol as IPecsFirmwareProtocol;
            m_type = type;
            m_version = Version;
            m_data = data;
            // ChannelCount is fixed at construction. A null data array throws here.
            m_ChannelCount = data.Length;
        }
        
        /// <summary>
        /// Type accessor 
        /// </summary>
        public  FirmwareMeasurementDataType Type
	    { 
		    get { return m_type;}
	    }
        
        /// <summary>
        /// Version accessor
        /// </summary>        
        public int Version
        {
            get { return m_version; }
        }
       
        /// <summary>
        /// Count accessor
        /// </summary>
        public int ChannelCount
        {
            get { return m_ChannelCount; }
        }

        /// <summary>
        /// MeasurementData array
        /// </summary>
        public double [] Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// Overridable GetData
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public virtual double GetData(int key)
        {
            double Value = 0;

            // A negative key still indexes the array and throws IndexOutOfRangeException. A key
            // past the end returns 0 instead of throwing.
            if (m_data != null && key < m_data.Length)
                Value = m_data[key];

            return Value;
        }


        /// <summary>
        /// Overridable Refresh
        /// </summary>
        public virtual void Refresh()
        {
        }


        /// <summary>
        /// Overridable SetData
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        public virtual void SetData(int key, double data)
        {
            // Writes past the end are silently ignored.
            if (m_data != null && key < m_data.Length)
                m_data[key] = data;
        }


        /// <summary>
        /// GetEnumerator for MeasurementData
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            // Returns null rather than an empty enumerator when there is no data, so a foreach
            // over this object throws.
            IEnumerator getEnumerator = null;

            if (m_data != null)
            {
                getEnumerator = m_data.GetEnumerator();
            }

            return getEnumerator;
        }

    }

    /// <summary>
    /// Sub Class of MeasurementData
    /// </summary>
    public class BroadbandPower : MeasurementData
    {
        /// <summary>
        /// BroadbandPower constructor
        /// </summary>
        /// <param name="firmwareProtocol"></param>
        /// <param name="version"></param>
        public BroadbandPower(IFirmwareProtocol firmwareProtocol, int version)
            : base(firmwareProtocol, FirmwareMeasurementDataType.BroadbandPower, version, new double[1])
        {
        }
    }

    /// <summary>
    /// Sub Class of MeasurementData
    /// </summary>
    public class ChannelInputLevels : MeasurementData
    {
        /// <summary>
        /// ChannelInputLevels constructor
        /// </summary>
        /// <param name="firmwareProtocol"></param>
		/// <param name="version"></param>
		/// <param name="channels"></param>
		public ChannelInputLevels(IFirmwareProtocol firmwareProtocol, int version, int channels)
            : base(firmwareProtocol, FirmwareMeasurementDataType.ChannelInputLevels, version, new double[channels])
        {
        }
    }

    /// <summary>
    /// Sub Class of MeasurementData
    /// </summary>
    public class ChannelNoiseManagementGains : MeasurementData
    {
        /// <summary>
        /// ChannelNoiseManagementGains constructor
        /// </summary>
        /// <param name="firmwareProtocol"></param>
		/// <param name="version"></param>
		/// <param name="channels"></param>
		public ChannelNoiseManagementGains(IFirmwareProtocol firmwareProtocol, int version, int channels)
			: base(firmwareProtocol, FirmwareMeasurementDataType.ChannelNoiseManagementGains, version, new double[channels])
        {
        }
    }

    /// <summary>
    /// Sub Class of MeasurementData
    /// </summary>
    public class ChannelOutputLevels : MeasurementData
    {
        /// <summary>
        /// ChannelOutputLevels constructor
        /// </summary>
        /// <param name="firmwareProtocol"></param>
		/// <param name="version"></param>
		/// <param name="channels"></param>
		public ChannelOutputLevels(IFirmwareProtocol firmwareProtocol, int version, int channels)
            : base(firmwareProtocol, FirmwareMeasurementDataType.ChannelOutputLevels, version, new double[channels])
        {
        }
    }
    
    /// <summary>
    /// Sub Class of MeasurementData
    /// </summary>
    public class DSPBandLevels : MeasurementData
    {
        /// <summary>
        /// DSPBandLevels constructor
        /// </summary>
        /// <param name="firmwareProtocol"></param>
		/// <param name="version"></param>
		/// <param name="channels"></param>
		public DSPBandLevels(IFirmwareProtocol firmwareProtocol, int version, int channels)
            : base(firmwareProtocol, FirmwareMeasurementDataType.DSPBandLevels, version, new double[channels])
        {
        }
    }

    /// <summary>
    /// Sub Class of MeasurementData
    /// </summary>
    public class DynamicDirectionalMode : MeasurementData
    {
        /// <summary>
        /// DynamicDirectionalMode constructor
        /// </summary>
        /// <param name="firmwareProtocol"></param>
		/// <param name="version"></param>
		public DynamicDirectionalMode(IFirmwareProtocol firmwareProtocol, int version)
            : base(firmwareProtocol, FirmwareMeasurementDataType.DynamicDirectionalMode, version, new double[1])
        {
        }
    }

    /// <summary>
    /// Sub Class of MeasurementData
    /// </summary>
    public class ExpansionActiveFlags : MeasurementData
    {
        /// <summary>
        /// ExpansionActiveFlags constructor
        /// </summary>
        /// <param name="firmwareProtocol"></param>
		/// <param name="version"></param>
		/// <param name="channels"></param>
		public ExpansionActiveFlags(IFirmwareProtocol firmwareProtocol, int version, int channels)
            : base(firmwareProtocol, FirmwareMeasurementDataType.ExpansionActiveFlags, version, new double[channels])
        {
        }
    }

    /// <summary>
    /// Sub Class of MeasurementData
    /// </summary>
    public class EnvironmentDetectFlags : MeasurementData
    {
        /// <summary>
        /// EnvironmentDetectFlags constructor  
        /// </summary>
        /// <param name="firmwareProtocol"></param>
        /// <param name="version"></param>
        /// <param name="channels"></param>
        public EnvironmentDetectFlags(IFirmwareProtocol firmwareProtocol, int version, int channels)
            : base(firmwareProtocol, FirmwareMeasurementDataType.EnvironmentDetectFlags, version, new double[channels])
        {
        }
    }

    /// <summary>
    /// Sub Class of MeasurementData
    /// </summary>
    public class GainVector : MeasurementData 
    {
        /// <summary>
        /// GainVector constructor
        /// </summary>
        /// <param name="firmwareProtocol"></param>
		/// <param name="version"></param>
		/// <param name="channels"></param>
		public GainVector(IFirmwareProtocol firmwareProtocol, int version, int channels)
            : base(firmwareProtocol, FirmwareMeasurementDataType.GainVector, version, new double[channels])
        {
        }        
        
    }

    /// <summary>
    /// Sub Class of MeasurementData
    /// </summary>
    public class VolumeControlGain : MeasurementData 
    {
        /// <summary>
        /// VolumeControlGain constructor
        /// </summary>
        /// <param name="firmwareProtocol"></param>
		/// <param name="version"></param>
		public VolumeControlGain(IFirmwareProtocol firmwareProtocol, int version)
            : base(firmwareProtocol, FirmwareMeasurementDataType.VCGain, version, new double[1])
        {
        }    

    }

    /// <summary>
    /// Sub Class of MeasurementData
    /// </summary>
    public class WirelessStatistics : MeasurementData
    {
        /// <summary>
        /// WirelessStatistics constructor
        /// </summary>
        /// <param name="firmwareProtocol"></param>
        /// <param name="version"></param>
        /// <param name="statsCounter"></param>
        public WirelessStatistics(IFirmwareProtocol firmwareProtocol, int version, int statsCounter)
            : base(firmwareProtocol, FirmwareMeasurementDataType.WirelessStatistics, version, new double[statsCounter])
        {
        }
    }
    
}

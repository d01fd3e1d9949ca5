using System;
using System.Globalization;
using System.Xml;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Communications
{
	/// <summary>
	/// Class used to store wireless programmer statistics
	/// </summary>
	public class WirelessProgrammerStatistics
	{
		/// <summary>
		/// Statistics read from a ProgrammerStats XML report. Unlike the aid statistics, every
		/// element is required here.
		/// </summary>
		private int _receivePackets;
		private int _receiveErrors;
		private int _receiveIncorrectAddress;
		private int _receiveIncorrectSequenceNum;
		private int _transmitActual;
		private int _transmitFailed;
		private int _transmitRetreid;
		private int _address;

		private DateTime _receiveSnapShotTime = DateTime.Now;
		/// <summary>
		/// The antenna list starts as an empty array, so it can be enumerated before any load.
		/// </summary>
		private Antenna[] _antennas = new Antenna[0];

        /// <summary>
        /// Initializes a new instance of the <see cref="WirelessProgrammerStatistics"/> class.
        /// </summary>
        public WirelessProgrammerStatistics()
		{
		}

        /// <summary>
        /// Gets or sets the antennas. NOTE: getter will never return null
        /// </summary>
        /// <value>The antennas.</value>
        public Antenna[] Antennas
        {
            get
            {
                return _antennas;
            }
            set
            {
                _antennas = value;
            }
        }

        /// <summary>
		/// Gets or sets the receive packets.
		/// </summary>
		/// <value>The receive packets.</value>
		public int ReceivePackets
		{
			get
			{
				return _receivePackets;
			}
			set
			{
				_receivePackets = value;
			}
		}

		/// <summary>
		/// Gets or sets the receive errors.
		/// </summary>
		/// <value>The receive errors.</value>
		public int ReceiveErrors
		{
			get
			{
				return _receiveErrors;
			}
			set
			{
				_receiveErrors = value;
			}
		}

		/// <summary>
		/// Gets or sets the receive incorrect address.
		/// </summary>
		/// <value>The receive incorrect address.</value>
		public int ReceiveIncorrectAddress
		{
			get
			{
				return _receiveIncorrectAddress;
			}
			set
			{
				_receiveIncorrectAddress = value;
			}
		}

		/// <summary>
		/// Gets or sets the receive incorrect sequence number.
		/// </summary>
		/// <value>The receive incorrect sequence number.</value>
		public int ReceiveIncorrectSequenceNumber
		{
			get
			{
				return _receiveIncorrectSequenceNum;
			}
			set
			{
				_receiveIncorrectSequenceNum = value;
			}
		}

		/// <summary>
		/// Gets or sets the receive snap shot time.
		/// </summary>
		/// <value>The receive snap shot time.</value>
		public DateTime ReceiveSnapShotTime
		{
			get
			{
				return _receiveSnapShotTime;
			}
			set
			{
				_receiveSnapShotTime = value;
			}
		}

		/// <summary>
		/// Gets or sets the transmit actual.
		/// </summary>
		/// <value>The transmit actual.</value>
		public int TransmitActual
		{
			get
			{
				return _transmitActual;
			}
			set
			{
				_transmitActual = value;
			}
		}

		/// <summary>
		/// Gets or sets the transmit failed.
		/// </summary>
		/// <value>The transmit failed.</value>
		public int TransmitFailed
		{
			get
			{
				return _transmitFailed;
			}
			set
			{
				_transmitFailed = value;
			}
		}

		/// <summary>
		/// Gets or sets the transmit retried.
		/// </summary>
		/// <value>The transmit retried.</value>
		public int TransmitRetried
		{
			get
			{
				return _transmitRetreid;
			}
			set
			{
				_transmitRetreid = value;
			}
		}

		/// <summary>
		/// Gets or sets the address.
		/// </summary>
		/// <value>The address.</value>
		public int Address
		{
			get
			{
				return _address;
			}
			set
			{
				_address = value;
			}
		}

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public WirelessProgrammerStatistics Clone()
        {
            // Clone copies only the receive and transmit values below. Address and Antennas keep
            // the defaults of a new instance.
            WirelessProgrammerStatistics clone = new WirelessProgrammerStatistics();

            clone.ReceiveErrors = this.ReceiveErrors;
            clone.ReceiveIncorrectAddress = this.ReceiveIncorrectAddress;
            clone.ReceiveIncorrectSequenceNumber = this.ReceiveIncorrectSequenceNumber;
            clone.ReceivePackets = this.ReceivePackets;
            clone.ReceiveSnapShotTime = this.ReceiveSnapShotTime;
            clone.TransmitActual = this.TransmitActual;
            clone.TransmitFailed = this.TransmitFailed;
            clone.TransmitRetried = this.TransmitRetried;

            return clone;
        }

        /// <summary>
        /// Loads from XML.
        /// </summary>
        /// <param name="xmlDoc">The XML doc.</param>
        internal void LoadFromXml( XmlDocument xmlDoc)
		{
            // Any missing element throws an ApplicationException naming its path. The values read
            // before it are already stored, so a failed load leaves the object partly updated.
            this.ReceivePackets = this.GetIntegerFromXPath(xmlDoc, "/ProgrammerStats/Receive/Received");
            this.ReceiveErrors = this.GetIntegerFromXPath(xmlDoc, "/ProgrammerStats/Receive/ReceiveErrors");
            this.ReceiveIncorrectAddress = this.GetIntegerFromXPath(xmlDoc, "/ProgrammerStats/Receive/IncorrectAddress");
            this.ReceiveIncorrectSequenceNumber = this.GetIntegerFromXPath(xmlDoc, "/ProgrammerStats/Receive/IncorrectSeqNum");
            this.ReceiveSnapShotTime = this.GetDateTimeFromXPath(xmlDoc, "/ProgrammerStats/Receive/SnapShotTime");
            this.TransmitActual = this.GetIntegerFromXPath(xmlDoc, "/ProgrammerStats/Transmit/Actual");
            this.TransmitFailed = this.GetIntegerFromXPath(xmlDoc, "/ProgrammerStats/Transmit/Failed");
            this.TransmitRetried = this.GetIntegerFromXPath(xmlDoc, "/ProgrammerStats/Transmit/PacketsRetried");
            this.Address = this.GetIntegerFromXPath(xmlDoc, "/ProgrammerStats/Address");

            // Antennas are collected in a temporary list and assigned only after every antenna
            // node has parsed. A failure partway leaves the previous array in place.
            List<Antenna> tempAntennas = new List<Antenna>();
            //Load Antenna Nodes.
            XmlNodeList antennaNodes = xmlDoc.SelectNodes("/ProgrammerStats/Antenna");
            // Zero Antenna elements give an empty array, not null.
            foreach (XmlNode antennaNode in antennaNodes)
            {
                Antenna antenna = new Antenna();
                // The ID comes from the element's Node_Address attribute. The counts come from
                // child elements.
                antenna.ID = this.GetIntegerFromXPath(antennaNode, "@Node_Address");
                // The counts are 16-bit unsigned, so a value above 65535 or a negative value
                // throws while parsing.
                antenna.AntennaSwitches = this.GetUInt16FromXPath(antennaNode, "AntennaSwitches");
                antenna.PacketsTransmittedOnHorizontal = this.GetUInt16FromXPath(antennaNode, "PacketsTransmittedOnHorizontal");
                antenna.PacketsTransmittedOnVertical = this.GetUInt16FromXPath(antennaNode, "PacketsTransmittedOnVertical");
                tempAntennas.Add(antenna);
            }
            _antennas = tempAntennas.ToArray();
		}

		/// <summary>
		/// Gets the integer from xPath.
		/// </summary>
		/// <param name="xmlNode">The XML doc.</param>
		/// <param name="xPath">The x path.</param>
		/// <returns></returns>
		private int GetIntegerFromXPath(XmlNode xmlNode, string xPath)
		{
			// The path is relative to the given node, which allows the same helper to read both
			// whole-document paths and antenna child paths.
			XmlNode node = xmlNode.SelectSingleNode(xPath);
			if (null == node)
			{
				throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "Failed to find match for {0}",xPath));
			}

			return Convert.ToInt32(node.InnerText, CultureInfo.InvariantCulture);
		}

        /// <summary>
        /// Gets the UINT16 from xPath.
        /// </summary>
        /// <param name="xmlNode">The XML doc.</param>
        /// <param name="xPath">The x path.</param>
        /// <returns></returns>
        private UInt16 GetUInt16FromXPath( XmlNode xmlNode, string xPath)
        {
            XmlNode node = xmlNode.SelectSingleNode(xPath);
            if (null == node)
            {
                throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "Failed to find match for {0}", xPath));
            }

            return Convert.ToUInt16(node.InnerText, CultureInfo.InvariantCulture);
        }

		/// <summary>
		/// Gets the date time from xPath.
		/// </summary>
		/// <param name="xmlNode">The XML doc.</param>
		/// <param name="xPath">The x path.</param>
		/// <returns></returns>
		private DateTime GetDateTimeFromXPath(XmlNode xmlNode, string xPath)
		{
			XmlNode node = xmlNode.SelectSingleNode(xPath);
			if (null == node)
			{
                throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "Failed to find match for {0}", xPath));
			}

			return Convert.ToDateTime(node.InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Class used to store In Instrument Antenna Statistics
		/// </summary>
		public class Antenna
		{
			/// <summary>
			/// Per-antenna counters from one Antenna element. The constructor is internal, so
			/// instances come only from loading a report.
			/// </summary>
			private int _id;
			private UInt16 _antennaSwitches;
			private UInt16 _packetsTransmittedOnHorizontal;
			private UInt16 _packetsTransmittedOnVertical;

            internal Antenna()
            {
            }

			/// <summary>
			/// Gets or sets the ID.
			/// </summary>
			/// <value>The ID.</value>
			public int ID
			{
				get
				{
					return _id;
				}
				set
				{
					_id = value;
				}
			}

			/// <summary>
			/// Gets or sets the antenna switches.
			/// </summary>
			/// <value>The antenna switches.</value>
			public UInt16 AntennaSwitches
			{
				get
				{
					return _antennaSwitches;
				}
				set
				{
					_antennaSwitches = value;
				}
			}

			/// <summary>
			/// Gets or sets the packets transmitted on horizontal.
			/// </summary>
			/// <value>The packets transmitted on horizontal.</value>
			public UInt16 PacketsTransmittedOnHorizontal
			{
				get
				{
					return _packetsTransmittedOnHorizontal;
				}
				set
				{
					_packetsTransmittedOnHorizontal = value;
				}
			}

			/// <summary>
			/// Gets or sets the packets transmitted on vertical.
			/// </summary>
			/// <value>The packets transmitted on vertical.</value>
			public UInt16 PacketsTransmittedOnVertical
			{
				get
				{
					return _packetsTransmittedOnVertical;
				}
				set
				{
					_packetsTransmittedOnVertical = value;
				}
			}
		}
	}
}

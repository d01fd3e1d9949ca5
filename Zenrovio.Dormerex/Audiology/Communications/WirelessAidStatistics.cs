/*
 * Holds a snapshot of link counters, such as messages and packets sent and received, CRC, sequence
 * and reassembly errors, and antenna switches, together with an address and a snapshot time.
 * LoadFromXml fills every property from a child element of an AidStats root through two private
 * lookup helpers, and Clone copies all of them into a new instance. A missing integer element
 * reads as -1 and a missing time as DateTime.MinValue, so a partial document still loads. Text
 * that will not parse makes Convert throw, and that leaves the properties set before the failure
 * already overwritten.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.Communications
{
	public class WirelessAidStatistics
	{
		private int _messageCount;
		private int _ackRxTimeout;
		private int _unsupportedMsg;
		private int _txAborted;
		private int _csmaTimeout;
		private int _pcmError;
		private int _seqError;
		private int _crcError;
		private int _notOurAddress;
		private int _reassemblyError;
		private int _reassemblyRestart;
		private int _ackDuplicate;
		private int _messageTxed;
		private int _packetsTxed;
		private int _packetsRxed;
		private int _packetsRetried;
		private int _seqTblError;
		private int _intermixedAckTxed;
		private int _impliedStop;
		private int _currAntTrim;
		private int _switchToAlt;
		private int _switchToDisc;
		private int _address;
		/// <summary>
		/// Defaults to the local time when the object is constructed. Clone and LoadFromXml
		/// overwrite it.
		/// </summary>
		private DateTime _snapShotTime = DateTime.Now;

		/// <summary>
		/// All counters start at 0. A zero can therefore mean nothing was counted or nothing was
		/// loaded, whereas LoadFromXml writes -1 for an element that is absent.
		/// </summary>
		public WirelessAidStatistics()
		{
		}

		#region Properties

		public int MessageCount
		{
			get
			{
				return _messageCount;
			}
			set
			{
				_messageCount = value;
			}
		}

		public int AckRxTimeout
		{
			get
			{
				return _ackRxTimeout;
			}
			set
			{
				_ackRxTimeout = value;
			}
		}

		public int UnsupportedMsg
		{
			get
			{
				return _unsupportedMsg;
			}
			set
			{
				_unsupportedMsg = value;
			}
		}

		public int TxAborted
		{
			get
			{
				return _txAborted;
			}
			set
			{
				_txAborted = value;
			}
		}

		public int CSMATimeout
		{
			get
			{
				return _csmaTimeout;
			}
			set
			{
				_csmaTimeout = value;
			}
		}

		public int PCMError
		{
			get
			{
				return _pcmError;
			}
			set
			{
				_pcmError = value;
			}
		}

		public int SeqError
		{
			get
			{
				return _seqError;
			}
			set
			{
				_seqError = value;
			}
		}

		public int CRCError
		{
			get
			{
				return _crcError;
			}
			set
			{
				_crcError = value;
			}
		}

		public int NotOurAddress
		{
			get
			{
				return _notOurAddress;
			}
			set
			{
				_notOurAddress = value;
			}
		}

		public int ReassemblyError
		{
			get
			{
				return _reassemblyError;
			}
			set
			{
				_reassemblyError = value;
			}
		}

		public int ReassemblyRestart
		{
			get
			{
				return _reassemblyRestart;
			}
			set
			{
				_reassemblyRestart = value;
			}
		}

		public int AckDuplicate
		{
			get
			{
				return _ackDuplicate;
			}
			set
			{
				_ackDuplicate = value;
			}
		}

		public int MessageTxed
		{
			get
			{
				return _messageTxed;
			}
			set
			{
				_messageTxed = value;
			}
		}

		public int SeqTblError
		{
			get
			{
				return _seqTblError;
			}
			set
			{
				_seqTblError = value;
			}
		}

		public int PacketsTxed
		{
			get
			{
				return _packetsTxed;
			}
			set
			{
				_packetsTxed = value;
			}
		}

		public int PacketsRxed
		{
			get
			{
				return _packetsRxed;
			}
			set
			{
				_packetsRxed = value;
			}
		}

		public int PacketsRetried
		{
			get
			{
				return _packetsRetried;
			}
			set
			{
				_packetsRetried = value;
			}
		}

		/// <summary>
		/// This is the only non-integer value. The setter accepts any DateTime, including
		/// DateTime.MinValue written by LoadFromXml.
		/// </summary>
		public DateTime SnapShotTime
		{
			get
			{
				return _snapShotTime;
			}
			set
			{
				_snapShotTime = value;
			}
		}

		public int IntermixedAckTxed
		{
			get
			{
				return _intermixedAckTxed;
			}
			set
			{
				_intermixedAckTxed = value;
			}
		}

		public int ImpliedStop
		{
			get
			{
				return _impliedStop;
			}
			set
			{
				_impliedStop = value;
			}
		}

		public int CurrentAntennaTrim
		{
			get
			{
				return _currAntTrim;
			}
			set
			{
				_currAntTrim = value;
			}
		}

		public int SwitchToAlternate
		{
			get
			{
				return _switchToAlt;
			}
			set
			{
				_switchToAlt = value;
			}
		}

		public int SwitchToDiscovery
		{
			get
			{
				return _switchToDisc;
			}
			set
			{
				_switchToDisc = value;
			}
		}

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
		#endregion

		#region Method
		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns></returns>
		public WirelessAidStatistics Clone()
		{
			// The new instance briefly holds DateTime.Now and zeros until the assignments below
			// replace them. Every value copied is an int or a DateTime, so the clone shares no
			// state with the original.
			WirelessAidStatistics clone = new WirelessAidStatistics();

			clone.AckDuplicate = this.AckDuplicate;
			clone.AckRxTimeout = this.AckRxTimeout;
			clone.CRCError = this.CRCError;
			clone.CSMATimeout = this.CSMATimeout;
			clone.MessageCount = this.MessageCount;
			clone.MessageTxed = this.MessageTxed;
			clone.NotOurAddress = this.NotOurAddress;
			clone.PCMError = this.PCMError;
			clone.ReassemblyError = this.ReassemblyError;
			clone.ReassemblyRestart = this.ReassemblyRestart;
			clone.SeqError = this.SeqError;
			clone.SeqTblError = this.SeqTblError;
			// Copying the time keeps the original snapshot moment, so the clone does not carry the
			// time at which it was made.
			clone.SnapShotTime = this.SnapShotTime;
			clone.TxAborted = this.TxAborted;
			clone.UnsupportedMsg = this.UnsupportedMsg;
			clone.PacketsTxed = this.PacketsTxed;
			clone.PacketsRxed = this.PacketsRxed;
			clone.PacketsRetried = this.PacketsRetried;
			clone.IntermixedAckTxed = this.IntermixedAckTxed;
			clone.ImpliedStop = this.ImpliedStop;
			clone.CurrentAntennaTrim = this.CurrentAntennaTrim;
			clone.SwitchToAlternate = this.SwitchToAlternate;
			clone.SwitchToDiscovery = this.SwitchToDiscovery;
			clone.Address = this.Address;

			return clone;
		}

		/// <summary>
		/// Every XPath is absolute, so the document must have an AidStats root element. Any other
		/// root leaves every counter at -1 and the time at DateTime.MinValue. If a conversion
		/// throws partway through, the properties assigned before it keep their new values and the
		/// rest keep their old ones.
		/// </summary>
		internal void LoadFromXml(XmlDocument xmlDoc)
		{
			this.AckDuplicate = this.GetIntegerFromXPath(xmlDoc, "/AidStats/AckDuplicate");
			this.AckRxTimeout = this.GetIntegerFromXPath(xmlDoc, "/AidStats/AckRxTimeout");
			this.CRCError = this.GetIntegerFromXPath(xmlDoc, "/AidStats/CRCError");
			this.CSMATimeout = this.GetIntegerFromXPath(xmlDoc, "/AidStats/CSMATimeout");
			this.MessageCount = this.GetIntegerFromXPath(xmlDoc, "/AidStats/MessageCount");
			this.MessageTxed = this.GetIntegerFromXPath(xmlDoc, "/AidStats/MessageTxed");
			this.NotOurAddress = this.GetIntegerFromXPath(xmlDoc, "/AidStats/NotOurAddress");
			this.PCMError = this.GetIntegerFromXPath(xmlDoc, "/AidStats/PCMError");
			this.ReassemblyError = this.GetIntegerFromXPath(xmlDoc, "/AidStats/ReassemblyError");
			this.ReassemblyRestart = this.GetIntegerFromXPath(xmlDoc, "/AidStats/ReassemblyRestart");
			this.SeqError = this.GetIntegerFromXPath(xmlDoc, "/AidStats/SeqError");
			this.SeqTblError = this.GetIntegerFromXPath(xmlDoc, "/AidStats/SeqTblError");
			this.SnapShotTime = this.GetDateTimeFromXPath(xmlDoc, "/AidStats/SnapShotTime");
			this.TxAborted = this.GetIntegerFromXPath(xmlDoc, "/AidStats/TxAborted");
			this.UnsupportedMsg = this.GetIntegerFromXPath(xmlDoc, "/AidStats/UnsupportedMsg");
            // From here on the element names use underscores and differ from the property names,
            // for example Pkts_Retried for PacketsRetried. Renaming a property therefore does not
            // change which element it reads.
            this.PacketsRetried = this.GetIntegerFromXPath(xmlDoc, "/AidStats/Pkts_Retried");
            this.PacketsRxed = this.GetIntegerFromXPath(xmlDoc, "/AidStats/Pkts_Rxed");
            this.PacketsTxed = this.GetIntegerFromXPath(xmlDoc, "/AidStats/Pkts_Txed");
            this.IntermixedAckTxed = this.GetIntegerFromXPath(xmlDoc, "/AidStats/Intermixed_Ack_Txed");
            this.ImpliedStop = this.GetIntegerFromXPath(xmlDoc, "/AidStats/Implied_Stop");
            this.CurrentAntennaTrim = this.GetIntegerFromXPath(xmlDoc, "/AidStats/Current_Ant_Trim");
            this.SwitchToAlternate = this.GetIntegerFromXPath(xmlDoc, "/AidStats/Switch_To_Alt");
            this.SwitchToDiscovery = this.GetIntegerFromXPath(xmlDoc, "/AidStats/Switch_To_Disc");
            this.Address = this.GetIntegerFromXPath(xmlDoc, "/AidStats/Address");
		}

		/// <summary>
		/// Gets the integer from xPath.
		/// </summary>
		/// <param name="xmlDoc">The XML doc.</param>
		/// <param name="xPath">The x path.</param>
		/// <returns></returns>
		private int GetIntegerFromXPath(XmlDocument xmlDoc, string xPath)
		{
			// SelectSingleNode returns the first match in document order, so any duplicate
			// elements after it are ignored.
			XmlNode node = xmlDoc.SelectSingleNode(xPath);
			if (null == node)
			{
				// Returning -1 lets a caller tell a missing element apart from a counter whose
				// value is 0.
				return -1;
			}

			// Parsing uses the invariant culture, so " 42 " gives 42 on any machine. Empty or
			// non-numeric text throws FormatException, and a value outside the int range throws
			// OverflowException.
			return Convert.ToInt32(node.InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the date time from xPath.
		/// </summary>
		/// <param name="xmlDoc">The XML doc.</param>
		/// <param name="xPath">The x path.</param>
		/// <returns></returns>
		private DateTime GetDateTimeFromXPath(XmlDocument xmlDoc, string xPath)
		{
			XmlNode node = xmlDoc.SelectSingleNode(xPath);
			if (null == node)
			{
				// DateTime.MinValue marks a missing time element, in the same way that -1 marks a
				// missing counter.
				return DateTime.MinValue;
			}

			// The invariant culture makes parsing independent of the machine's regional settings.
			// Text that is not a recognisable date and time throws FormatException.
			return Convert.ToDateTime(node.InnerText, CultureInfo.InvariantCulture);
		}
		#endregion
	}
}

/*
 * Rates the quality of the discovery channels as one byte. For each discovery channel it fetches
 * that channel's capture data, reads the Score element and maps the score through a quadratic
 * curve. It then averages the two highest mapped values. Quality is read and written under
 * _qualityLock, while ChannelData holds the overall programmer channel data fetched at the start
 * of the run.
 */
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// This task encapsulates the read operation of the wireless discvery channel quality.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskGetWirelessDiscoveryChannelQuality : CommunicationAgent.Task
    {
        private byte _quality;
        /// <summary>
        /// Holds the overall programmer channel data and is exposed through ChannelData; it is not
        /// used for scoring.
        /// </summary>
        private XmlDocument _channelData;

        /// <summary>
        /// Guards _quality only; _channelData is read and written without it.
        /// </summary>
        object _qualityLock = new Object();


        public TaskGetWirelessDiscoveryChannelQuality(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
        }

        #region CommunicationAgent.Task Overrides

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // This document is only stored for ChannelData; the scores come from the per-channel
            // documents fetched below.
            _channelData = programmingService.GetWirelessProgrammerChannelData();
            ushort[] discoverChannels = programmingService.GetWirelessDiscoveryChannels();

            if (discoverChannels.Length < 1)
            {
                throw new AudiologyException("Expected at least one discovery channel.");
            }

            // A channel ID listed twice overwrites its dictionary entry. Because the next loop
            // walks discoverChannels, that ID still adds two display scores.
            Dictionary<UInt16, byte> channelQualityScore = new Dictionary<UInt16, byte>();
            foreach (ushort id in discoverChannels)
            {
                // One service call is made per discovery channel.
                XmlDocument channelData = programmingService.GetWirelessProgrammerChannelDataByChannel(id);

                // Each per-channel document must contain the channel under
                // /WirelessChannels/Channel with a matching ID attribute and a Score child; a
                // missing node aborts the whole run.
                string xpath = string.Format(System.Globalization.CultureInfo.InvariantCulture, "/WirelessChannels/Channel[@ID='{0}']/Score", id);
                XmlNode scoreNode = channelData.SelectSingleNode(xpath);
                if (scoreNode == null)
                {
                    throw new AudiologyException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Data for channel {0} not found.", id));
                }

                // The score text must parse as a byte in the invariant culture, 0 to 255. Anything
                // else makes Convert.ToByte throw, and the run fails.
                channelQualityScore[id] = Convert.ToByte(scoreNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }

            // Convert the programming pass score percentage to a 0-5 bar display.
            List<byte> programmingChannelDisplayScores = new List<byte>();
            foreach (ushort channel in discoverChannels)
            {
                // A score of 100 gives about -427, which is held at 0, so high raw scores map to
                // the bottom of the display range.
                byte pctScore = channelQualityScore[channel];
                // Quadratic mapping. pct 0 gives 5.353, rounded to 5. pct 20 gives 90. pct 60
                // gives 2.53, rounded to 3. The peak is about 100 near pct 30. Negative values
                // are raised to 0 before ToSByte.
                sbyte s = Convert.ToSByte(Math.Max(0.0, Math.Round(5.353 + (6.373 * pctScore) - (0.107 * pctScore * pctScore), 0, MidpointRounding.AwayFromZero)));
                byte value = (s < 0) ? (byte)0 : (byte)s;
                programmingChannelDisplayScores.Add(value);
            }
            // An ascending sort puts the two best scores at the end of the list.
            programmingChannelDisplayScores.Sort();
            // Use the average of the 2 highest scores.
            byte programmingChannelQuality;
            if (programmingChannelDisplayScores.Count == 1)
            {
                programmingChannelQuality = programmingChannelDisplayScores[0];
            }
            else if (programmingChannelDisplayScores.Count > 1)
            {
                // Example: mapped scores 3, 90 and 97 sort to 3, 90, 97. Then (97 + 90) / 2 =
                // 93.5, which rounds away from zero to 94.
                programmingChannelQuality = Convert.ToByte(Math.Round((Convert.ToDouble(programmingChannelDisplayScores[programmingChannelDisplayScores.Count - 1])
                                                                     + Convert.ToDouble(programmingChannelDisplayScores[programmingChannelDisplayScores.Count - 2])) / 2.0,
                                                                     MidpointRounding.AwayFromZero));

            }
            else
            {
                programmingChannelQuality = 0;
            }
            // Written through the private setter, so the value is stored under _qualityLock.
            Quality = programmingChannelQuality;
        }

        public override bool IsWriteTask
        {
            get
            {
                // not perceived as a write task. No instrument data will be modified on the hearing aid.
                return false;
            }
        }

        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Public Methods

        public byte Quality
        {
            get
            {
                lock (_qualityLock)
                {
                    return _quality;

                }
            }
            private set
            {
                lock (_qualityLock)
                {
                    _quality = value;
                }
            }
        }

        /// <summary>
        /// Gets the wireless channel capture data.
        /// </summary>
        /// <value>XML document of the wireless channel capture data.</value>
        public XmlDocument ChannelData
        {
            get { return _channelData; }
        }

        #endregion
    }
}

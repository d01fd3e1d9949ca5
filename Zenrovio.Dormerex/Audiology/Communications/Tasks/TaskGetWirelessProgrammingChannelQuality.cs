using System.Reflection;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// This task encapsulates the read operation of the wireless programming channel quality.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskGetWirelessProgrammingChannelQuality : CommunicationAgent.Task
    {
        private byte _quality;

        /// <summary>
        /// Guards _quality between the comm thread and readers on other threads.
        /// </summary>
        private object _qualityLock = new Object();

        #region Construction

        public TaskGetWirelessProgrammingChannelQuality(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
        }

        #endregion

        #region Results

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

        #endregion

        #region CommunicationAgent.Task Overrides

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // One capture document supplies the scores for all programming channels. This differs
            // from the discovery task, which reads each channel separately.
            XmlDocument programmingChannelCaptureData = programmingService.GetWirelessProgrammerChannelData();

            // Which channels can we use for programming? All but the discovery channels.
            List<ushort> programmingChannels = new List<ushort>(programmingService.GetWirelessProgrammingChannels());
            // Discovery channels are excluded, because they are not used for programming.
            foreach (ushort id in programmingService.GetWirelessDiscoveryChannels())
            {
                // Contains avoids a needless Remove. Remove drops only the first match, so a
                // duplicated ID in the programming list would survive once.
                if (programmingChannels.Contains(id))
                {
                    programmingChannels.Remove(id);
                }
            }

            // This should not happen since we remove the discovery channels but check it anyway.
            if (programmingChannels.Count == 0)
            {
                // With no programming channels the task fails instead of reporting a quality of 0.
                throw new AudiologyException("Expected at least one programming channel.");
            }

            // This comes from the channel capture data file. It has the raw data the the hearing aid captured for each channel. The captured scores are
            // out of 100 percentage points.
            Dictionary<UInt16, byte> channelQualityScore = new Dictionary<UInt16, byte>();
            foreach (ushort id in programmingChannels)
            {
                // Invariant culture keeps the channel ID in the XPath free of culture formatting.
                string xpath = string.Format(System.Globalization.CultureInfo.InvariantCulture, "/WirelessChannels/Channel[@ID='{0}']/Score", id);
                XmlNode scoreNode = programmingChannelCaptureData.SelectSingleNode(xpath);
                if (scoreNode == null)
                {
                    // A missing Score for any programming channel fails the whole task.
                    throw new AudiologyException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Data for channel {0} not found.", id));
                }

                // The score must parse as 0 to 255; otherwise FormatException or OverflowException
                // is thrown.
                channelQualityScore[id] = Convert.ToByte(scoreNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }

            // Convert the programming pass score percentage to a 0-5 bar display.
            List<byte> programmingChannelDisplayScores = new List<byte>();
            foreach (ushort channel in programmingChannels)
            {
                byte pctScore = channelQualityScore[channel];
                // pct 0 maps to 5.353, rounded to 5. pct 20 maps to 90. pct 60 maps to 2.53,
                // rounded to 3. The curve peaks near 100 around pct 30. From pct 77 up the result
                // is below -128, so it is held at -128 before ToSByte.
                sbyte s = Convert.ToSByte(Math.Max(-128.0, Math.Round(5.353 + (6.373 * pctScore) - (0.107 * pctScore * pctScore), 0, MidpointRounding.AwayFromZero)));
                // Negative results clamp to 0. For example, pct 70 gives about -73, which becomes
                // 0.
                byte value = (s < 0) ? (byte)0 : (byte)s;
                programmingChannelDisplayScores.Add(value);
            }
            // Sorted ascending, so the last two entries are the highest.
            programmingChannelDisplayScores.Sort();
            // Use the average of the 2 highest scores.
            byte programmingChannelQuality;
            if (programmingChannelDisplayScores.Count == 1)
            {
                programmingChannelQuality = programmingChannelDisplayScores[0];
            }
            else if (programmingChannelDisplayScores.Count > 1)
            {
                // The mean of the top two, rounded with halves away from zero. For example, 3 and
                // 4 give 4; 90 and 100 give 95.
                programmingChannelQuality = Convert.ToByte(Math.Round((Convert.ToDouble(programmingChannelDisplayScores[programmingChannelDisplayScores.Count - 1])
                                                                     + Convert.ToDouble(programmingChannelDisplayScores[programmingChannelDisplayScores.Count - 2])) / 2.0,
                                                                     MidpointRounding.AwayFromZero));
            }
            else
            {
                // Unreachable after the empty check above, but it leaves the result defined.
                programmingChannelQuality = 0;
            }
            // Set through the locked private setter, so readers never see a partly written value.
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
    }
}

/*
 * Reads signal, noise, battery, channel and antenna values for one side from the programming
 * service and hands them out as WirelessAidLevels snapshots. ExecuteBodyOnCommThread writes all
 * six values into m_aidLevels under a lock on that object. GetLevels copies them into a new
 * instance under the same lock, so one snapshot never mixes values from two reads.
 */
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TaskGetWirelessAidLevels : CommunicationAgent.Task
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so it serves both as a stable lock
        /// target and as the result store.
        /// </summary>
        private WirelessAidLevels m_aidLevels;

        public TaskGetWirelessAidLevels(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
            : base(userCallback, stateObject, commAgent, side)
        {
            // Only Side is set here; the level fields keep their default values until the first
            // run.
            m_aidLevels = new WirelessAidLevels();

            m_aidLevels.Side = Side;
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

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            byte signalLevel;
            byte noiseLevel;
            double batteryLevel;
            byte batteryPercent;
            ushort wirelessChannel;
            byte antenna;
            // The service is addressed by Side rather than by an instrument handle.
            programmingService.GetWirelessAidLevels(Side, out signalLevel, out noiseLevel, out batteryLevel, out batteryPercent, out wirelessChannel, out antenna);

            lock (m_aidLevels)
            {
                m_aidLevels.SignalLevel = signalLevel;
                m_aidLevels.NoiseLevel = noiseLevel;
                m_aidLevels.BatteryLevel = batteryLevel;
                m_aidLevels.BatteryPercent = batteryPercent;
                m_aidLevels.WirelessChannel = wirelessChannel;
                m_aidLevels.Antenna = antenna;
            }
        }

        /// <summary>
        /// Gets the wireless aid levels.
        /// </summary>
        public WirelessAidLevels GetLevels()
        {
            // A new object is returned, so later runs do not change what the caller already holds.
            WirelessAidLevels levels = new WirelessAidLevels();

            lock (m_aidLevels)
            {
                levels.Side = m_aidLevels.Side;
                levels.SignalLevel = m_aidLevels.SignalLevel;
                levels.NoiseLevel = m_aidLevels.NoiseLevel;
                levels.BatteryLevel = m_aidLevels.BatteryLevel;
                levels.BatteryPercent = m_aidLevels.BatteryPercent;
                levels.WirelessChannel = m_aidLevels.WirelessChannel;
                levels.Antenna = m_aidLevels.Antenna;
            }

            return levels;
        }
    }
}

/*
 * Wireless command set handed out by IProgrammer.GetWirelessCommands. It covers aid discovery,
 * binding aid addresses to programmer channels, frequency band settings, session and connection
 * stops, per-channel signal and battery readings, XML statistics and channel data, discovery mode
 * and age-out, and remote control address collection.
 */
using System.Collections.Generic;
using System.Xml;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    public interface IWirelessProgrammer
    {
        Dictionary<string, AidDiscoveryData> DiscoverAids(bool Flush);

        /// <summary>
        /// SetProgrammerChannel takes a channel and an address, and GetAssignedChannel maps an
        /// address back to a channel.
        /// </summary>
        void SetProgrammerChannel(ProgrammerChannel Channel, string Address);

        ProgrammerChannel GetAssignedChannel(string Address);

        void SetFrequency(byte FrequencyBandID);
        void SetTemporaryFrequencyBand(byte FrequencyBandID);
        byte GetTemporaryFrequencyBand();
        byte GetFrequency();
        void StopSession();

        void StopOneConnection(string Address);

        /// <summary>
        /// Each longer overload adds out parameters to the one before: first the wireless channel,
        /// then the antenna, and last alternate channel, best discovery channel and last-heard time
        /// alongside the antenna.
        /// </summary>
        void GetProgrammerChannelLevels(ProgrammerChannel Channel, out byte SignalLevel, out byte NoiseLevel, out double BatteryLevel, out byte BatteryPercent);
        void GetProgrammerChannelLevels(ProgrammerChannel Channel, out byte SignalLevel, out byte NoiseLevel, out double BatteryLevel, out byte BatteryPercent, out ushort WirelessChannel);
        void GetProgrammerChannelLevels(ProgrammerChannel Channel, out byte SignalLevel, out byte NoiseLevel, out double BatteryLevel, out byte BatteryPercent, out ushort WirelessChannel, out byte Antenna);
        void GetProgrammerChannelLevels(ProgrammerChannel Channel, out byte SignalLevel, out byte NoiseLevel, out double BatteryLevel, out byte BatteryPercent, out ushort WirelessChannel, out ushort AlternateChannelID, out ushort BestDiscChannelID, out ushort LastTimeHeardFrom, out byte Antenna);

        XmlDocument GetProgrammerWirelessStats();

        XmlDocument GetProgrammerChannelData();

        XmlDocument GetProgrammerChannelDataByChannel(ushort channel);

        ushort[] GetAvailableProgrammingChannels();
        
        ushort[] GetAvailableDiscoveryChannels();

        void ResetProgrammerWirelessStats();

        /// <summary>
        /// Unlike the ProgrammerChannel parameters above, this takes the ulong channel form used by
        /// IProgrammer.
        /// </summary>
        string GetWirelessProtocolAddressFromChannel(ulong channel);

        uint GetHearingAidResponseWaitTime();

        void SetHearingAidResponseWaitTime(uint HARespWaitTime);

        void SetDiscoveryMode(DiscoveryMode discoveryMode);

        DiscoveryMode GetDiscoveryMode();

        void EnableDiscoveryAgeOut(bool enableAgeOut);

        bool IsDiscoveryAgeOutEnabled(); 

        bool AreOtherSharcsDetected();

        void StartRemoteControlAddressCollection();

        uint StopAndRetrieveRemoteControlAddresses(out bool IsWellKnownAddress);
    }
}

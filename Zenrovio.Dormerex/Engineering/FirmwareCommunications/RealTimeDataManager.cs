/*
 * Wraps one IFirmwareMeasurements to switch real time data on or off and to fetch snapshots of it.
 * GetRealTimeData makes a single raw read, picks the richest data shape the measurements report
 * support for, wraps the array in it, and writes every field to the debug log before returning.
 * The measurements object passed to the constructor serves every call.
 */
using System.Globalization;
using Zenrovio.Framework;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Realtime Data worker class
    /// </summary>
    public class RealTimeDataManager
    {
        /// <summary>
        /// One static logger shared by all instances; WriteToLog writes at debug level only.
        /// </summary>
        static readonly ILog m_log = BasicLogManager.GetLogger(typeof(RealTimeDataManager));

        /// <summary>
        /// Firmware measurements used to obtain real time data.
        /// </summary>
        IFirmwareMeasurements _IFirmwareMeasurements;

        /// <summary>
        /// Currently requested real time data flags.
        /// </summary>
        RealTimeDataFlags _currentDataFlags;

        /// <summary>
        /// RealTimeDataManager constructor.
        /// </summary>
        public RealTimeDataManager(IFirmwareMeasurements iFirmwareMeasurements)
        {
            _IFirmwareMeasurements = iFirmwareMeasurements;
        }

        /// <summary>
        /// Toogles ON and OFF real time data.
        /// </summary>
        /// <param name="turnOn"></param>
        /// <param name="realTimeDataFlags"></param>
        public void ToggleRealTimeData(bool turnOn, RealTimeDataFlags realTimeDataFlags)
        {
            // The flags are stored before the toggle; the measurements call itself receives only
            // turnOn.
            _currentDataFlags = realTimeDataFlags;

            _IFirmwareMeasurements.ToggleRealTimeData(turnOn);
        }
        
        /// <summary>
        /// Creates the proper IRealtime data object to be returned
        /// </summary>
        public IRealTimeData GetRealTimeData()
        {
            // A single raw read; the wrapper type chosen below decides how this array is split
            // into fields.
            double[] rtData = _IFirmwareMeasurements.GetDigitalRealTimeData();

            IRealTimeData realTimeData;

            // interface checks

            if (_IFirmwareMeasurements.IsMeasurementSupported(FirmwareMeasurement.SpeechAndNoiseClassification))
            {
                // Checked first, so an instrument that supports both speech and noise
                // classification and corrected input levels gets RealTimeData_v3.
                realTimeData = new RealTimeData_v3(rtData);
            }
            else if (_IFirmwareMeasurements.IsMeasurementSupported(FirmwareMeasurement.CorrectedInputLevels))
            {
                // Chosen when corrected input levels are supported but speech and noise
                // classification is not.
                realTimeData = new RealTimeData_v2(rtData);
            }
            else
            {
                // Fallback when neither measurement is supported.
                realTimeData = new RealTimeData(rtData);
            }

            // Every read is logged before the caller receives the data.
            WriteToLog(realTimeData);

            return realTimeData;
        }

        void WriteToLog(IRealTimeData realTimeData)
        {
            m_log.Debug("Read of real time data ");
            // Per-channel arrays are logged one element per line as Name[index] = value, for
            // example GainPerChannel[0] = 12.5; an empty array logs nothing.
            for (int index = 0; index < realTimeData.AdaptationGainPerChannel.Length; index++)
                m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "AdaptationGainPerChannel[{0}] = {1}", index, realTimeData.AdaptationGainPerChannel[index]));

            for (int index = 0; index < realTimeData.BandLevels.Length; index++)
                m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "BandLevels[{0}] = {1}", index, realTimeData.BandLevels[index]));

            m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "DirectionalityWeighting = {0}", realTimeData.DirectionalityWeighting));

            for (int index = 0; index < realTimeData.ExpansionGainPerChannel.Length; index++)
                m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ExpansionGainPerChannel[{0}] = {1}", index, realTimeData.ExpansionGainPerChannel[index]));

            for (int index = 0; index < realTimeData.GainPerChannel.Length; index++)
                m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "GainPerChannel[{0}] = {1}", index, realTimeData.GainPerChannel[index]));

            for (int index = 0; index < realTimeData.IsExpansionActive.Length; index++)
                m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "IsExpansionActive[{0}] = {1}", index, realTimeData.IsExpansionActive[index]));

            // The v2 and v3 checks are independent, so an object implementing both interfaces has
            // both sets of fields logged.
            if (realTimeData is IRealTimeData_v2)
            {
                IRealTimeData_v2 realTimeData_v2 = (IRealTimeData_v2)realTimeData;
                for (int index = 0; index < realTimeData_v2.EstimatedInputLevel.Length; index++)
                    m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "EstimatedInputLevel[{0}] = {1}", index, realTimeData_v2.EstimatedInputLevel[index]));
            }

            if(realTimeData is IRealTimeData_v3)
            {
                IRealTimeData_v3 realTimeData_v3 = (IRealTimeData_v3)realTimeData;
                m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "IsSpeechInNoiseDetected = {0}", realTimeData_v3.IsSpeechInNoiseDetected));
                m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "IsSpeechDetected = {0}", realTimeData_v3.IsSpeechDetected));
                m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "IsNoiseOnlyDetected = {0}", realTimeData_v3.IsNoiseOnlyDetected));
            }

            // The scalar input level and detection flags common to every version close the log
            // entry.
            m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "InputLevelInDbSpl = {0}", realTimeData.InputLevelInDbSpl));
            m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "IsMachineNoiseDetected = {0}", realTimeData.IsMachineNoiseDetected));
            m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "IsOtherNoiseDetected = {0}", realTimeData.IsOtherNoiseDetected));
            m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "IsOwnSpeechDetected = {0}", realTimeData.IsOwnSpeechDetected));
            m_log.Debug(string.Format(System.Globalization.CultureInfo.InvariantCulture, "IsWindNoiseDetected = {0}", realTimeData.IsWindNoiseDetected));
        }
    }
}

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Root interface of the Data Log Reader API.
    /// </summary>
    public interface IDataLog
    {
        /// <summary>
        /// Data log version. Originally you could access this with a "Version" property, but in this particular case 
        /// there are enough custom instrument versions that the capability cannot be typed. Interesting.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// Constructed Data Logs (IDataLogs) can either be built from real instrument data or we can create sample data logs
        /// for testing purposes when we can't trust instrument data is where we want it to be for testing.
        /// </summary>
        bool IsDataSimulated { get; }

        /// <summary>
        /// Data logs that are retrieved from instrument data vs. being read from file exist
        /// in the application's memory space in unprocessed format until processing is requested.
        /// </summary>
        bool IsDataRetrieved { get; }

        /// <summary>
        /// The string and object forms of the state must round-trip.
        /// </summary>
        string SerializeStateData();
        void DeserializeStateData(string serializedState);
        DataLogState GetStateData();
        void SetStateData(DataLogState state);
    }
}

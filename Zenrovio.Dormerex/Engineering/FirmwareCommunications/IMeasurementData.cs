namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// One measurement read from the instrument: a value per channel.
    /// </summary>
    public interface IMeasurementData
    {
        FirmwareMeasurementDataType Type { get; }

        int Version { get; }

        int ChannelCount { get; }

        double[] Data { get; }

        double GetData(int key);

        void SetData(int key, double data);

        void Refresh();
    }
}

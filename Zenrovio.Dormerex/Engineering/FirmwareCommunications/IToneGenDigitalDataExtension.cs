
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    public static class IToneGenDigitalDataExtension
    {
        // Returns the SSI (ie./ original) data stream
        public static byte[] GetSSIDataStream(this IToneGenDigitalData toneGen)
        {
            // The flag returned from the out parameter is discarded.
            bool ignored = false;
            return toneGen.GetSSIDataStream(out ignored);
        }
    }
}

/*
 * Classifies a CROS/BiCROS device type: Receiver and Transmitter count as part of a CROS system,
 * and the second method returns the exact negation for every other value.
 */
namespace Zenrovio.Dormerex.Audiology.Definition
{
    public static class CrosBiCrosDeviceTypeExtensions
    {
        public static bool IsPartOfCrosSystem(this CrosBiCrosDeviceType crosBiCrosPairType)
        {
            return crosBiCrosPairType == CrosBiCrosDeviceType.Receiver || crosBiCrosPairType == CrosBiCrosDeviceType.Transmitter;
        }

        public static bool IsNotPartOfCrosBiCrosSystem(this CrosBiCrosDeviceType crosBiCrosPairType)
        {
            return !crosBiCrosPairType.IsPartOfCrosSystem();
        }
    }
}

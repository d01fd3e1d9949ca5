using System;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// We wan't to define an interface for the API that the different versions of
    /// the Firmware object conform to.
    /// </summary>
    public interface IFirmwareConfiguration : IComparable, IFirmwareFeatureSupport
    {
        /// <summary>
        /// Checks if this firmware version is backward compatible with Roxo or
        /// forward compatible with Glacier. Backwards mean we create an ID set in T12, forward
        /// means we pull from A2B.
        /// </summary>
        /// <param name="otherFirmwareConfig"></param>
        /// <returns></returns>
        bool IsCompatibleWith(IFirmwareConfiguration otherFirmwareConfig);

        /// <summary>
        /// Checks if instruments with these two firmware configurations can communicate
        /// after an upgrade.
        /// </summary>
        /// <param name="otherFirmwareConfig"></param>
        /// <returns></returns>
        bool IsCompatibleForFittingTogether(IFirmwareConfiguration otherFirmwareConfig);
        
        /// <summary>
        /// Check if the firmwares are compatible and tells us if there is an up/downgrade involved.
        /// </summary>
        /// <param name="OkAfterUpgrade"></param>
        /// <returns></returns>
        bool IsCompatibleForFittingTogether(IFirmwareConfiguration otherFirmwareConfig, out bool OkAfterUpgrade);

        /// <summary>
        /// Is the firmware + platform the same?
        /// </summary>
        /// <param name="otherFirmwareConfig"></param>
        /// <returns></returns>
        bool PlatformEqual(IFirmwareConfiguration otherFirmwareConfig);

        /// <summary>
        /// FirmwareID is an int, where Roxo is 0, Tatra is 1, Tesla is 2, Faraday is 3
        /// </summary>
        int FirmwareID { get; }

        /// <summary>
        /// PlatformID is an int, where A96/MasterA is 0, A231 is 1, A97/A150 is 2, A330a is 3
        /// </summary>
        int PlatformID { get; }

        /// <summary>
        /// returns the Firmware as a string
        /// </summary>
        /// <returns></returns>
        string Serialize();

        /// <summary>
        /// determines if the HA firmware is a DUluth-style, D2-based firmware - primarily called when reading firmware information from
        /// instruments.
        /// </summary>
        /// <returns><c>true</c>, if the firmware is a DUluth-style firmware- Cabochon and Faceplate formats, or L3 flavors of
        /// Foxglove (Focus v1.2) or Orela 1.3 Focus 2.0, Inspire, Cadenza, etc ;
        ///     <c>false</c>, Tesla, Faraday, Roxo, FoxgloveV1.1 (Orela V0.8)</returns>
        bool IsDenverOrDuluthFirmware();

        /// <summary>
        /// This property checks that the current min focus sa enforcement for the given firmware is in a single location.
        /// </summary>
        bool IsSaSSI { get; }
    }
}

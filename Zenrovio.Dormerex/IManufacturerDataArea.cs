#region

using System;

using System.Xml;

#endregion

namespace Zenrovio.Dormerex
{
	/// <summary>
	/// Manufacturer Data Area interface
	/// </summary>
    public interface IManufacturerDataArea
    {
        /// <summary>
        ///     Event callbacks for when the values of the MDA object have changed.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        ///     Gets the MDA data and returns a buffer.
        /// </summary>
        /// <value></value>
        byte[] GetBuffer();

        /// <summary>
        ///     Gets the size, in bytes, of the MDA
        /// </summary>
        /// <value></value>
        uint MdaByteLength { get; }

        /// <summary>
        ///     WriteXml renders an MDA into an XmlWriter output stream.
        /// </summary>
        /// <param name="writer"></param>
        void WriteXml(XmlWriter writer);

        /// <summary>
        ///     DevelopmentVersion property determines the version of the Development MDA.
        /// </summary>
        uint DevelopmentVersion { get; }

        /// <summary>
        ///     ReleaseVersion property returns the version of the Release MDA.
        /// </summary>
        uint ReleaseVersion { get; }

        /// <summary>
        ///     Determines if this instance of the MDA meets the minimum version.
        /// </summary>
        /// <param name="minReleaseVersion">Minimum release version.</param>
        /// <param name="minDevelopmentVersion">Minimum development version.</param>
        /// <returns>true if this instance meets the minimum version; false otherwise.</returns>
        bool IsMinimumVersion(int minReleaseVersion, int minDevelopmentVersion);
    }
}

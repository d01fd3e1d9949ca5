#region

using System;
using System.Globalization;
using System.Reflection;
using System.Xml;

using Zenrovio.Framework.IO;

#endregion

namespace Zenrovio.Dormerex
{
	/// <summary>
	/// Abstract base class for Manufacturer Data Areas.
	/// </summary>
	/// <remarks>
	/// This class abstracts the data buffer that represents MDA data
	/// and supplies common services and modes for all MDA's.
	/// </remarks>
    public abstract class ManufacturerDataAreaBase : IManufacturerDataArea
    {
        #region IManufacturerDataArea Members

		/// <summary>
		/// The buffer which is shared by all MDA classes that extend this abstract base.
		/// </summary>
		/// <value>The byte buffer.</value>
        protected IByteBuffer ByteBuffer { get { return _byteBuffer; } }

		/// <summary>
		/// DevelopmentVersion [abstract] readonly property determines the version of the Development MDA.
		/// </summary>
        public abstract uint DevelopmentVersion { get; }

		/// <summary>
		/// Gets the development version field instance.
		/// </summary>
		/// <param name="byteBuffer">The byte buffer.</param>
		/// <returns></returns>
        protected abstract BitMaskField GetDevelopmentVersionFieldInstance(IByteBuffer byteBuffer);

		/// <summary>
		/// ReleaseVersion [abstract] readonly property determines the version of the Release MDA.
		/// </summary>
        public abstract uint ReleaseVersion { get; }

		/// <summary>
		/// Gets the release version field instance.
		/// </summary>
		/// <param name="byteBuffer">The byte buffer.</param>
		/// <returns></returns>
        protected abstract BitMaskField GetReleaseVersionFieldInstance(IByteBuffer byteBuffer);

		/// <summary>
		/// Sets the development version for the MDA.
		/// </summary>
		/// <param name="developmentVersion">The development version.</param>
		protected abstract void SetDevelopmentVersion(uint developmentVersion);

		/// <summary>
		/// Sets the release version for the MDA
		/// </summary>
		/// <param name="releaseVersion">The release version.</param>
        protected abstract void SetReleaseVersion(uint releaseVersion);

		/// <summary>
		/// Gets the size, in bytes, of the MDA
		/// </summary>
		/// <value>The length of the MDA byte.</value>
        public abstract uint MdaByteLength { get; }

        /// <summary>
		/// Gets the MDA data and returns a buffer.
		/// </summary>
		/// <returns></returns>
        public byte[] GetBuffer()
		{
			// Reads MdaByteLength bytes from offset 0; a buffer shorter than that length makes the
			// read fail.
			return _byteBuffer.Read(0, (int)MdaByteLength);
		}

        /// <summary>
        /// WriteXml renders an MDA into an XmlWriter output stream.
        /// </summary>
        /// <param name="writer"></param>
        public abstract void WriteXml(XmlWriter writer);

        /// <summary>
        /// Event callbacks for when the values of the MDA object have changed.
        /// </summary>
        public event EventHandler Changed;

		/// <summary>
		/// Determines if this instance of the MDA meets the minimum version.
		/// </summary>
		/// <param name="minReleaseVersion">Minimum release version.</param>
		/// <param name="minDevelopmentVersion">Minimum development version.</param>
		/// <returns></returns>
        public bool IsMinimumVersion(int minReleaseVersion, int minDevelopmentVersion)
        {
            // Release is compared first, so development only matters when the release numbers are
            // equal: (2,0) meets a minimum of (1,9), and (1,3) does not meet (1,4).
            return (ReleaseVersion > minReleaseVersion
                    || (ReleaseVersion == minReleaseVersion && DevelopmentVersion >= minDevelopmentVersion));
        }

        #endregion


		#region Protected Methods

		/// <summary>
		/// Gets or sets a value indicating whether the Changed event is suppressed.
		/// </summary>
		protected bool Suppressed
		{
			get { return _suppressed; }
			set { _suppressed = value; }
		}


		/// <summary>
		/// Creates an MDA instance based upon a reflection for a particular version
		/// within the speicifed MDA.
		/// </summary>
		/// <param name="assembly">Assembly from which the MDA class will ba instanciated.</param>
		/// <param name="fullyQualifiedBaseClassName">Fully qualified name of the MDA (appending an integer version produces a known defined class).</param>
		/// <param name="mdaElement">MDA element that defines the information needed to construct the byte level storage or which version needed instantiated.</param>
		/// <param name="buffer">Data buffer to use for constructing the MDA; if this is null, a local buffer is sized appropriately.</param>
		/// <returns>The instanciated version of the specified MDA.</returns>
        protected static IManufacturerDataArea CreateFromXml(Assembly assembly, string fullyQualifiedBaseClassName, XmlElement mdaElement,
                IByteBuffer buffer)
        {
            uint releaseVersion = GetReleaseVersion(mdaElement);
            ManufacturerDataAreaBase manufacturerDataArea = ConstructClass(assembly, fullyQualifiedBaseClassName,
                    (releaseVersion == 0) ? 1 : releaseVersion);
            // The class is built with no arguments and only then given its buffer and values,
            // because the version cannot be passed to its constructor.
            manufacturerDataArea.InitializeClass(mdaElement, buffer);

            return manufacturerDataArea;
        }

		/// <summary>
		/// Creates an MDA instance based upon a reflection for a particular version
		/// within the speicifed MDA.
		/// </summary>
		/// <param name="assembly">Assembly from which the MDA class will ba instanciated.</param>
		/// <param name="fullyQualifiedBaseClassName">Fully qualified name of the MDA (appending an integer version produces a known defined class).</param>
		/// <param name="byteBuffer">Data buffer to use for constructing the MDA.</param>
		/// <param name="releaseVersion">MDA release version.</param>
		/// <returns>The instanciated version of the specified MDA.</returns>
        protected static IManufacturerDataArea CreateFromBuffer(Assembly assembly, string fullyQualifiedBaseClassName,
                IByteBuffer byteBuffer, uint releaseVersion)
        {
            ManufacturerDataAreaBase manufacturerDataArea = ConstructClass(assembly, fullyQualifiedBaseClassName, releaseVersion);
            // The development version is read from the buffer itself to choose the field layout.
            manufacturerDataArea.InitializeClass(byteBuffer);
            return manufacturerDataArea;
        }

		/// <summary>
		/// Gets the development version.
		/// </summary>
		/// <param name="mdaElement">The MDA element (defined by the MDA in XML).</param>
		/// <returns>The numeric value for the development version.</returns>
        protected static uint GetDevelopmentVersion(XmlElement mdaElement)
        {
            var developmentVersion = (XmlElement)mdaElement.SelectSingleNode("DevelopmentVersion");
            // A missing element gives null here and a NullReferenceException; GetElementText
            // throws MdaFormatException for the same case.
            return XmlConvert.ToUInt32(developmentVersion.InnerText);
        }

		/// <summary>
		/// Gets the release version.
		/// </summary>
		/// <param name="mdaElement">The MDA element.</param>
		/// <returns>The numerical value for the release vesion.</returns>
        protected static uint GetReleaseVersion(XmlElement mdaElement)
        {
            var releaseVersion = (XmlElement)mdaElement.SelectSingleNode("ReleaseVersion");
            return XmlConvert.ToUInt32(releaseVersion.InnerText);
        }

        /// <summary>
        /// Utility method to help parse simple XML data mapped to MDA items.
        /// </summary>
        /// <param name="parentElement">Parent element.</param>
        /// <param name="childName">Child element.</param>
        /// <returns>The inner text for the specified child of the parent element.</returns>
        /// <exception cref="MdaFormatException">Thrown when child computing element name is not found.  Indicates bad or unexpected XML.</exception>
        protected static string GetElementText(XmlElement parentElement, string childName)
        {
            var element = (XmlElement)parentElement.SelectSingleNode(childName);
            if (element == null)
            {
                throw new MdaFormatException(String.Format(CultureInfo.InvariantCulture, "The expected element '{0}' was not found in the xml.", childName));
            }
            return element.InnerText;
        }

		/// <summary>
		/// Initializes the MDA from a buffer.
		/// </summary>
		/// <param name="byteBuffer">A data buffer for storage.</param>
        protected virtual void AttachToBuffer(IByteBuffer byteBuffer)
        {
            _byteBuffer = byteBuffer;
        }

		/// <summary>
		/// Initializes the MDA with an internally allocated buffer sized for the development version.
		/// </summary>
		/// <param name="developmentVersion">The development version.</param>
        protected virtual void AttachToInternalBuffer(uint developmentVersion)
        {
            // The size depends on the development version, so the fields bound later fit inside
            // the buffer.
            _byteBuffer = new ByteBuffer(new byte[GetMdaSizeInstance(developmentVersion)]);
        }

        /// <summary>
        /// Returns the size (in bytes) of the MDA associated with the developmentVersion.
        /// </summary>
        /// <param name="developmentVersion"></param>
        /// <returns></returns>
        protected abstract int GetMdaSizeInstance(uint developmentVersion);

        /// <summary>
        /// Clears the buffer.
        /// </summary>
        protected void ClearBuffer()
        {
            // A new byte array is already all zeros; the loop below sets them to zero again.
            var CLEAR_BUFFER = new byte[ByteBuffer.Length];
            for (var i = 0; i < CLEAR_BUFFER.Length; i++)
            {
                CLEAR_BUFFER[i] = 0;
            }

            ByteBuffer.Write(CLEAR_BUFFER, 0);
        }

		/// <summary>
		/// Returns the internal data buffer.
		/// </summary>
		/// <returns></returns>
        protected IByteBuffer GetByteBuffer()
        {
            return ByteBuffer;
        }

		/// <summary>
		/// InitializeClass initializes the MDA class with a data buffer.
		/// </summary>
		/// <param name="byteBuffer">The byte buffer.</param>
        protected virtual void InitializeClass(IByteBuffer byteBuffer)
        {
            // Set before the fields are bound so that OnChanged raises no event during setup.
            _initializing = true;
            //Attach the fields to the byteBuffer
            AttachToBuffer(byteBuffer);

            //This will bind the fields based upon the developmentVersion and create the appropriate sized buffer;
            BindFields(GetDevelopmentVersionFieldInstance(byteBuffer).ValueAsUInt);
            _initializing = false;
        }

		/// <summary>
		/// InitializeClass initializes the MDA class with a MDA element (and an optional data buffer).
		/// </summary>
		/// <param name="mdaElement">The MDA element.</param>
		/// <param name="buffer">The buffer.</param>
        protected virtual void InitializeClass(XmlElement mdaElement, IByteBuffer buffer)
        {
            //The following function calls will always initialize the data fields to default values
            //However, that is okay becausee we will be reading the XML soon thereafter, we have not choice due to
            //not being abel to define the CTOR of the MDA class as having a specified developmentVersion

            uint developmentVersion = GetDevelopmentVersion(mdaElement);

            // A null buffer means a local one is made and sized for this development version.
            if (buffer == null)
            {
                AttachToInternalBuffer(developmentVersion);
            }
            else
            {
                AttachToBuffer(buffer);
            }

            //This will bind the fields based upon the developmentVersion and create the appropriate sized buffer;
            BindFields(developmentVersion);

            // Values set while reading the XML do not raise Changed.
            _initializing = true;
            ReadXml(mdaElement);
            _initializing = false;
        }

		/// <summary>
		/// BindFields associates the storage of children fields to the internal data buffer.
		/// </summary>
		/// <param name="developmentVersion">The development version.</param>
        protected abstract void BindFields(uint developmentVersion);

		/// <summary>
		/// Checksum [obsolete; see internal ChecksumField].
		/// </summary>
        protected abstract int Checksum { get; }

        /// <summary>
        /// Gets a value indicating whether initializing.
        /// </summary>
        /// <value>
        /// <c>true</c> if initializing; otherwise, <c>false</c>.
        /// </value>
        protected bool Initializing { get { return _initializing; } }

        /// <summary>
        /// Sets the class properties to default values by clearing the buffer.
        /// </summary>
        protected virtual void LoadDefaultValues()
        {
            ClearBuffer();
        }

		/// <summary>
		/// Fires the changed event, unless it is suppressed or the MDA is initializing.
		/// </summary>
        protected virtual void OnChanged()
        {
            // Raised only when there are subscribers, the object is not initializing and events
            // are not suppressed.
            if (Changed != null && !Initializing && !Suppressed)
            {
                Changed(this, new EventArgs());
            }
        }

		/// <summary>
		/// Prevents any Changed event from firing.
		/// </summary>
        protected virtual void UnlistenToOnChanged()
        {
            Suppressed = true;
        }

		/// <summary>
		/// Resumes firing Changed event, when the values change.
		/// </summary>
        protected virtual void ListenToOnChanged()
        {
            Suppressed = false;
        }

		/// <summary>
		/// Reads an XmlElement and sets all the values on the MDA.
		/// </summary>
		/// <param name="mdaElement">The MDA element.</param>
        protected virtual void ReadXml(XmlElement mdaElement)
        {
            // Missing elements throw MdaFormatException; text that is not a number throws
            // FormatException from XmlConvert.
            SetDevelopmentVersion(XmlConvert.ToUInt32(GetElementText(mdaElement, "DevelopmentVersion")));
            SetReleaseVersion(XmlConvert.ToUInt32(GetElementText(mdaElement, "ReleaseVersion")));
        }

		/// <summary>
		/// Throws the access violation exception when an attempt is made to set a property in an access mode does not allow it to be set.
		/// </summary>
		/// <exception cref="MdaAccessViolationException">The access mode does not allow data setting.</exception>
        protected void ThrowAccessViolation()
        {
            throw new MdaAccessViolationException("The current access mode does not allow you to set that property.");
        }

		/// <summary>
		/// Writes the versions to an XmlWriter.
		/// </summary>
		/// <param name="writer">The writer.</param>
        protected void WriteVersions(XmlWriter writer)
        {
            writer.WriteElementString("DevelopmentVersion", XmlConvert.ToString(DevelopmentVersion));
            writer.WriteElementString("ReleaseVersion", XmlConvert.ToString(ReleaseVersion));
        }

		#endregion

		#region Private Methods

		/// <summary>
		/// Constructs the MDA class based upon the reflection of an MDA class
		/// </summary>
		/// <param name="assembly">Assembly the MDA lives in.</param>
		/// <param name="fullyQualifiedBaseClassName">Assembly, fullyQualified MDA base class name.</param>
		/// <param name="version">Version of the MDA.</param>
		/// <returns>C# MDA object for the specified MDA.</returns>
        protected static ManufacturerDataAreaBase ConstructClass(Assembly assembly, string fullyQualifiedBaseClassName, uint version)
        {
            if (assembly == null)
            {
                throw new MdaFormatException("Can not create an MDA Base class. No assembly provided.");
            }

            if (fullyQualifiedBaseClassName.Length == 0)
            {
                throw new MdaFormatException("Can not create an MDA Base class. No class name provided.");
            }

            // The version number is added to the end of the class name: "Ns.Mda" with version 3
            // looks up "Ns.Mda3".
            Type type = assembly.GetType(fullyQualifiedBaseClassName + version);
            if (type == null)
            {
                throw new MdaFormatException(String.Format(CultureInfo.InvariantCulture, "Error reading aid.\r\r\nTry installing a newer version of Inspire or a different cable, flex strip, or boot.\r\nIf this problem persists, please call Technical Support.\r\nNo Class found for {0}.",
                        fullyQualifiedBaseClassName + version));
            }

            // The cast throws when the type found does not inherit from ManufacturerDataAreaBase;
            // a type with no public parameterless constructor fails in CreateInstance.
            return (ManufacturerDataAreaBase)Activator.CreateInstance(type);
        }

		#endregion

        #region Fields

        private bool _initializing;
		private bool _suppressed;
		private IByteBuffer _byteBuffer;

		#endregion Fields
    }
}

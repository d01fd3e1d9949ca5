/*
 * Defines the shared base for a family of versioned fitting data areas that sit over a byte
 * buffer. Static factories read the release and development version fields straight from a raw
 * buffer, or load an XML root element, and hand off to the ManufacturerDataAreaBase factory, which
 * builds the concrete FittingMdaV* type. Instances expose bit-field-backed properties and
 * per-memory settings. Each setter raises a change notification only when the stored value really
 * differs, and that notification can be suspended. Undo support re-reads the whole state from XML
 * or raw bytes while a protected flag marks that the read is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Framework.IO;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	/// <summary>
	/// Concrete subclasses bind the bit fields declared below; this class supplies version
	/// handling, change gating, undo plumbing and per-memory lookup tables on top of those fields.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
	public abstract class FittingMdaBase : ManufacturerDataAreaBase, IFittingMda
	{
		#region Abstract Methods

		/// <summary>
		/// The static size query takes a development version, so callers can know a layout's length
		/// without an instance; the instance form feeds MdaByteLength.
		/// </summary>
		public abstract int GetMdaSize(uint developmentVersion);
		protected abstract int GetMdaSizeInstance();

		public abstract int ReminderDateInterval { get; set; }
		public abstract MemoryEnvironment GetMemoryEnvironment(int memoryIndex);
		public abstract void SetMemoryEnvironment(int memoryIndex, MemoryEnvironment value);
		public abstract void PutAudiogramIntoMDA(Audiogram sourceAudiogram, Side sourceSide);

		#endregion Abstract Methods

		#region Static Methods

		// Create an instance of a specific storage format, determined by the size of the storage buffer.
		public static IFittingMda CreateFromBuffer(IByteBuffer byteBuffer)
		{
			// A null buffer is rejected up front because the version fields below are read
			// directly from it before any instance exists.
			if (byteBuffer == null)
				throw new System.ArgumentNullException("byteBuffer");

			IFittingMda fittingMda;

			// get the development version and release version of the storage format
			BitMaskField developmentVersion = GetDevelopmentVersionField(byteBuffer);
			// Both version fields are built over the caller's buffer with the same layout the
			// instance overrides use, so the static read and the bound instance fields see the
			// same bits.
			BitMaskField releaseVersion = GetReleaseVersionField(byteBuffer);

			// A zero in either version is refused before type resolution, so an unbranded buffer
			// never reaches the factory.
			if (releaseVersion.ValueAsUInt == 0 || developmentVersion.ValueAsUInt == 0)
			{
				throw new System.NotSupportedException("Release Version or Development Version fields cannot be zero. Please re-brand the Fitting MDA using a valid Release & Development Versions.");
			}

			string fullyQualifiedBaseTypeName = GetFullyQualifiedBaseTypeName();
			// The base factory receives this assembly, the namespace-qualified base name and the
			// release version, and returns the concrete instance; the cast to IFittingMda fails if
			// the resolved type does not implement it.
			fittingMda = ((IFittingMda)ManufacturerDataAreaBase.CreateFromBuffer(Assembly.GetExecutingAssembly(), fullyQualifiedBaseTypeName, byteBuffer, releaseVersion.ValueAsUInt));

			return fittingMda;
		}

		// Create an instance of a specific storage format, determined by the version attribute within the XML.
		public static IFittingMda CreateFromXml(XmlReader reader)
		{
			return CreateFromXml(reader, null);
		}

		// Create an instance of a specific storage format, determined by the version attribute within the XML.
		// Then, also initialize it with data provided by a ByteBuffer.
		public static IFittingMda CreateFromXml(XmlReader reader, IByteBuffer byteBuffer)
		{
			// The whole reader is loaded into a DOM so that only the root element is handed on;
			// content after the root is not consulted.
			XmlDocument doc = new XmlDocument();
			doc.Load(reader);
			XmlElement mdaElement = doc.DocumentElement;

			string fullyQualifiedBaseTypeName = GetFullyQualifiedBaseTypeName();
			// The optional buffer is passed through, so the created instance can be initialized
			// from bytes as well as from the XML.
			return (IFittingMda)ManufacturerDataAreaBase.CreateFromXml(Assembly.GetExecutingAssembly(), fullyQualifiedBaseTypeName, mdaElement, byteBuffer);
		}

		// Create an instance of the FittingMDA_V1 class.
		public static IFittingMda CreateNewV1()
		{
			return CreateNewV1(null);
		}

		public static IFittingMda CreateNewV1(IByteBuffer byteBuffer)
		{
			// The buffer may be null here; the overloads without a parameter pass null explicitly.
			return new FittingMdaV1(byteBuffer);
		}

		// Create an instance of the FittingMDA_V2 class.
		public static IFittingMda CreateNewV2()
		{
			return CreateNewV2(null);
		}

		public static IFittingMda CreateNewV2(IByteBuffer byteBuffer)
		{
			return new FittingMdaV2(byteBuffer);
		}

		public static IFittingMda CreateNewV5()
		{
			// Unlike V1 and V2, the V5 and V6 parameterless factories build the object directly
			// rather than going through a buffer overload.
			return new FittingMdaV5(null);
		}
		public static IFittingMda CreateNewV6()
		{
			return new FittingMdaV6(null);
		}

		public static IFittingMda CreateNewV5(IByteBuffer byteBuffer)
		{
			return new FittingMdaV5(byteBuffer);
		}

		#endregion Static Methods

		#region ManufacturerDataAreaBase Overrides

		public override void WriteXml(XmlWriter writer)
		{
		}

		#endregion ManufacturerDataAreaBase Overrides

		#region Dependency Injections

		public override uint DevelopmentVersion
		{
			get { return _developmentVersionField.ValueAsUInt; }
		}

		public override uint MdaByteLength
		{
			// Convert.ToUInt32 throws OverflowException if the subclass reports a negative size.
			get { return Convert.ToUInt32(GetMdaSizeInstance()); }
		}

		public override uint ReleaseVersion
		{
			get { return _releaseVersionField.ValueAsUInt; }
		}

		public void SuspendFittingMDAChangedEvent()
		{
			// These flags are plain booleans, not counters, so a nested Suspend/Resume pair
			// re-enables events at the first Resume.
			_enableFireDataChangedEvent = false;
		}

		public void ResumeFittingMDAChangedEvent()
		{
			_enableFireDataChangedEvent = true;
		}

		public void SuspendAcousticPlumbingItemChanged()
		{
			// Unlike the data-changed flag, which OnChanged checks below, this flag and the
			// audiogram flag are protected and are only acted on by subclasses.
			_enableAcousticPlumbingItemChangedEvent = false;
		}

		public void ResumeAcousticPlumbingItemChanged()
		{
			_enableAcousticPlumbingItemChangedEvent = true;
		}

		public void SuspendAudiogramChangedEvent()
		{
			_enableAudiogramChangedEvent = false;
		}

		public void ResumeAudiogramChangedEvent()
		{
			_enableAudiogramChangedEvent = true;
		}

		#endregion Dependency Injections

		#region Undo Support Methods

		// Used to serialize this FittingMDA instance to an XmlWriter for creating a copy.  Used for Undo functionality.
		public void WriteXmlForUndo(XmlWriter writer)
		{
			// The flag stays set only for the duration of WriteXml, so subclass serialization can
			// include undo-only content; finally clears it even if writing throws.
			m_serializeWithUndo = true;
			try
			{
				WriteXml(writer);
			}
			finally
			{
				m_serializeWithUndo = false;
			}
		}

		// Used to de-serialize a FittingMDA instance using an XmlReader.  Used for Undo functionality.
		public void DeserializeIntoForUndo(XmlReader reader)
		{
			// Subclass ReadXml overrides can check this flag to tell an undo restore from a normal
			// load.
			m_deserializeWithUndo = true;
			try
			{
				// Class type is checked in ReadXml method, so no need to check first.
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);
				XmlElement mdaElement = doc.DocumentElement;
				ReadXml(mdaElement);

				// Notify handlers the FittingMDA deserialization is complete.
				EventHandler handler = FittingMDADeserializedForUndo;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}
			finally
			{
				m_deserializeWithUndo = false;
			}
		}

		// Used to deserialize directly into this FittingMDA instance using a byteBuffer.  Used for Undo functionality.
		public void DeserializeIntoForUndo(byte[] byteBuffer)
		{
			m_deserializeWithUndo = true;
			try
			{
				// The hooks run around the raw overwrite so that a subclass can keep selected
				// in-memory values that the incoming bytes would otherwise replace.
				SaveFieldsBeforeUndo();
				// The incoming bytes overwrite the existing buffer starting at offset 0, so the
				// field objects bound to that buffer now read the restored values.
				ByteBuffer.Write(byteBuffer, 0);

				// Don't just call ReadBuffer or ReadXml.
				InitializeClass(ByteBuffer);
				RestoreFieldsAfterUndo();
				// OnChanged is raised once for the whole restore, and only if data-changed events
				// are not suspended.
				OnChanged();

				// Notify handlers the FittingMDA deserialization is complete.
				EventHandler handler = FittingMDADeserializedForUndo;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}
			finally
			{
				m_deserializeWithUndo = false;
			}
		}

		protected virtual void SaveFieldsBeforeUndo()
		{
		}

		protected virtual void RestoreFieldsAfterUndo()
		{
		}

		// Event Name to notify observers of deserialization complete.
		public event EventHandler FittingMDADeserializedForUndo;

		#endregion Undo Support Methods

		#region Public Methods

		public void SetToFactorySettings()
		{
			// You can provide basic initialization of values.  This function should initialize this object to a 
			// default state.
			LoadDefaultValues();
		}

		internal IList<int> GetFittingMDAMemorySpecificFields(int sourceMemoryIndex)
		{
			// The returned list is positional: environment, expansion mode, threshold spectrum
			// type, tie flag as 1 or 0. The setter reads it back in that same order.
			return OnGetFittingMDAMemorySpecificFields(sourceMemoryIndex);
		}

		internal void SetFittingMDAMemorySpecificFields(int destMemoryIndex, IList<int> state)
		{
			OnSetFittingMDAMemorySpecificFields(destMemoryIndex, state);
		}

		#endregion Public Methods

		#region Protected Methods

		protected static BitMaskField GetDevelopmentVersionField(IByteBuffer byteBuffer)
		{
			// The instance override GetDevelopmentVersionFieldInstance builds the same field, so
			// the layouts must be changed together.
			return new BitMaskField("DevelopmentVersion", 0, 6, (6), true, byteBuffer);
		}

		protected static BitMaskField GetReleaseVersionField(IByteBuffer byteBuffer)
		{
			return new BitMaskField("ReleaseVersion", 0, 0, (6), true, byteBuffer);
		}

		protected static string GetFullyQualifiedBaseTypeName()
		{
			// This yields the namespace of this class followed by "FittingMdaV", the prefix the
			// factories use to find the concrete type.
			return typeof(FittingMdaBase).Namespace + "." + _classBaseName;
		}

		protected override void BindFields(uint developmentVersion)
		{
			// The version fields are rebound on every call so that they point at the current
			// ByteBuffer.
			_releaseVersionField = GetReleaseVersionField(ByteBuffer);
			_developmentVersionField = GetDevelopmentVersionField(ByteBuffer);

			switch (developmentVersion)
			{
				case 1:
					// Only development version 1 has a checksum field; versions 2 and 3 bind
					// nothing extra here.
					_checksum = new BitMaskField("Checksum", 64, 0, 16, true, ByteBuffer);

					break;
				case 2:
				case 3:
					break;
				case 0:
				default:
					// Version 0 and any value outside 1 to 3 are logged and then rejected with
					// MdaHasInvalidDevelopmentVersionException.
					string message = string.Format(CultureInfo.InvariantCulture, "FittingMda [FittingMdaBase] has Invalid Development Version: {0}", developmentVersion);
					m_log.Warn(message);
					throw new MdaHasInvalidDevelopmentVersionException(message);
			}
		}

		/// <summary>
		/// This property changes the Checksum since the ManufacturerDataAreaBase class doesn't have a Checksum property.
		/// </summary>
		protected override int Checksum
		{
			get { throw new NotImplementedException("We are no longer using the CheckSum property of the FittingMDA.  It was never calculated so it is crap anyway.  See Marlowe."); }
		}

		protected override BitMaskField GetDevelopmentVersionFieldInstance(IByteBuffer byteBuffer)
		{
			return new BitMaskField("DevelopmentVersion", 0, 6, (6), true, byteBuffer);
		}

		protected override BitMaskField GetReleaseVersionFieldInstance(IByteBuffer byteBuffer)
		{
			return new BitMaskField("ReleaseVersion", 0, 0, (6), true, byteBuffer);
		}

		protected override void LoadDefaultValues()
		{
			base.LoadDefaultValues();
		}

		protected override void ReadXml(XmlElement mdaElement)
		{
			base.ReadXml(mdaElement);
		}

		protected override void SetDevelopmentVersion(uint developmentVersion)
		{
			_developmentVersionField.ValueAsUInt = developmentVersion;
		}

		protected override void SetReleaseVersion(uint releaseVersion)
		{
			_releaseVersionField.ValueAsUInt = releaseVersion;
		}

		/// <summary>
		/// Set the Release Version of the FittingMda instance.
		/// </summary>
		/// <param name="releaseVersion"></param>
		public void SetReleaseVersionFittingMDA(int releaseVersion)
		{
			SetReleaseVersion((uint)releaseVersion);
		}

		#endregion Protected Methods
		#region For Hi-Pro Compatibility

		/// <summary>
		/// Fire Data Changed Event from the HiPro Compatibility Methods instead of calling OnChanged directly.
		/// </summary>
		protected override void OnChanged()
		{
			// Every setter in this class routes through here, so SuspendFittingMDAChangedEvent
			// silences all of them at once.
			if (_enableFireDataChangedEvent)
			{
				base.OnChanged();
			}
		}

		private bool _enableFireDataChangedEvent = true;
		protected bool _enableAcousticPlumbingItemChangedEvent = true;
		protected bool _enableAudiogramChangedEvent = true;
	
		/// <summary>
		/// Needs to be overridden by leaf classes that support HiPro memories.
		/// Grab the required memory specific data for the source memory.
		/// </summary>
		/// <param name="sourceMemoryIndex"></param>
		/// <returns></returns>
		protected virtual IList<int> OnGetFittingMDAMemorySpecificFields(int sourceMemoryIndex)
		{
			// Indices 0 to 4 pass this check; the per-field getters then apply their own table
			// bounds and throw ArgumentException for any index not in their table.
			if (sourceMemoryIndex < 0 || sourceMemoryIndex > 4)
			{
				throw new AudiologyException(String.Format(CultureInfo.CurrentCulture, "FittingMDA cannot copy memory data from source MemoryIndex {0}.  MemoryIndex invalid.", sourceMemoryIndex));
			}
			return new List<int>()
			{
				(int)GetMemoryEnvironment(sourceMemoryIndex),
				GetMemoryExpansionMode(sourceMemoryIndex),
				GetMemoryThresholdSpectrumType(sourceMemoryIndex),
				GetTieGSoftAndGAvergeTogether(sourceMemoryIndex)?1:0,
			};
		}

		protected virtual void OnSetFittingMDAMemorySpecificFields(int destMemoryIndex, IList<int> state)
		{
			if (destMemoryIndex < 0 || destMemoryIndex > 4)
			{
				throw new AudiologyException(String.Format(CultureInfo.CurrentCulture, "FittingMDA cannot copy memory data to destination MemoryIndex {0}.  MemoryIndex invalid.", destMemoryIndex));
			}
			// The state list must hold at least four entries; the environment int is cast straight
			// back to the enum, and the tie flag becomes true only for exactly 1.
			SetMemoryEnvironment(destMemoryIndex, (MemoryEnvironment)state[0]);
			SetMemoryExpansionMode(destMemoryIndex, state[1]);
			SetMemoryThresholdSpectrumType(destMemoryIndex, state[2]);
			SetTieGSoftAndGAvergeTogether(destMemoryIndex, state[3]==1);
		}

		#endregion
		#region Internal & Private Methods

		protected static int ConvertFromAudiogramThresholdIndexToLevel(int index)
		{
			const int INVALID_AUDIOGRAMTHRESHOLD_INDEX = 64;
			// Indices 64 and above return -32767. For example, index 10 gives 10*5-10 = 40.
			int thresholdValue = -32767; // -32767 signifies that we have an index of 64 or higher.
			if (index < INVALID_AUDIOGRAMTHRESHOLD_INDEX)
			{
				thresholdValue = index * 5 - 10;
				// The null level skips clamping. Index 63 gives 63*5-10 = 305, which equals
				// MDA_NULL_AUDIOGRAM_LEVEL and is returned unchanged, while index 30 gives 140 and
				// is clamped to 130.
				if (thresholdValue != MDA_NULL_AUDIOGRAM_LEVEL)
				{
					if (thresholdValue > 130)
						thresholdValue = 130;
					else if (thresholdValue < -10)
						thresholdValue = -10;
				}
			}
			return thresholdValue;
		}

		protected static int ConvertFromLevelToAudiogramThresholdIndex(int level)
		{
			const int INVALID_AUDIOGRAMTHRESHOLD_INDEX = 64;
			int index = INVALID_AUDIOGRAMTHRESHOLD_INDEX;
			// This is the inverse of the method above: -32767 maps back to 64, and 305 skips
			// clamping, so (305+10)/5 = 63 round-trips.
			if (level != -32767)
			{
				if (level != MDA_NULL_AUDIOGRAM_LEVEL)
				{
					if (level > 130)
						level = 130;
					else if (level < -10)
						level = -10;
				}
				// Integer division truncates off-grid levels. For example, 42 gives 52/5 = 10, and
				// -20 is first clamped to -10, which gives 0.
				index = (level + 10) / 5;
			}
			return index;
		}

		public int HaLockCode
		{
			get
			{
				return Convert.ToInt32(_haLockCode.ValueAsUInt);
			}
			set
			{
				// The accepted range is 0 to 9999 inclusive. A value of 10000 or a negative value
				// throws, and writing the current value raises no change event.
				if (value >= 0 && value < 10000)
				{
					if (_haLockCode.ValueAsUInt != (uint)value)
					{
						_haLockCode.ValueAsUInt = (uint)value;
						OnChanged();
					}
				}
				else
				{
					throw new FittingMdaArgumentException("HaLockCode needs to between 0 and 9999 inclusive.");
				}
			}
		}

		public uint ExperienceManagerLevel
		{
			get
			{
				return _experienceManagerLevel.ValueAsUInt;
			}
			set
			{
				// The change check keeps repeated writes of the same level from raising OnChanged.
				if (_experienceManagerLevel.ValueAsUInt != value)
				{
					_experienceManagerLevel.ValueAsUInt = value;
					OnChanged();
				}
			}
		}

		public bool AllowedToBeReadByAnyZenrovioInspire
		{
			get
			{
				return _allowedToBeReadByAnyZenrovioInspire.ValueAsBool;
			}
			set
			{
				if (_allowedToBeReadByAnyZenrovioInspire.ValueAsBool != value)
				{
					_allowedToBeReadByAnyZenrovioInspire.ValueAsBool = value;
					OnChanged();
				}
			}
		}

		#region Memory
		public int GetMemoryExpansionMode(int memoryIndex)
		{
			// A null from the lookup means the index is outside the table, and it becomes an
			// ArgumentException here.
			BitMaskField bitMaskField = MemoryExpansionModeBitMaskField(memoryIndex);
			if (bitMaskField == null)
				throw new ArgumentException("The memory expansion Index specified is invalid.", "memoryIndex");

			return (int)bitMaskField.ValueAsUInt;
		}

		public void SetMemoryExpansionMode(int memoryIndex, int value)
		{
			BitMaskField bitMaskField = MemoryExpansionModeBitMaskField(memoryIndex);
			if (bitMaskField == null)
				throw new ArgumentException("The memory expansion Index specified is invalid.", "memoryIndex");

			// The comparison is done on the int view, and a new value is stored through an
			// unsigned cast.
			if ((int)bitMaskField.ValueAsUInt != value)
			{
				bitMaskField.ValueAsUInt = (uint)value;
				OnChanged();
			}
		}

		private BitMaskField MemoryExpansionModeBitMaskField(int memoryIndex)
		{
			// The table is filled lazily on first use, so it captures whatever field references
			// are bound at that moment and is never refilled afterwards.
			if (_memoryExpansionModeBitMasks.Any() == false)
			{
				CreateMemoryExpansionModeBitMasks();
			}

			// Validate Index in table
			if (memoryIndex < 0 || memoryIndex >= _memoryExpansionModeBitMasks.Count)
				return null;

			return _memoryExpansionModeBitMasks[memoryIndex];
		}

		/// <summary>
		/// Subclasses can override this to add or replace entries for layouts with a different
		/// number of memories.
		/// </summary>
		protected virtual void CreateMemoryExpansionModeBitMasks()
		{
			_memoryExpansionModeBitMasks.Add(0, _memoryExpansionMode0);
			_memoryExpansionModeBitMasks.Add(1, _memoryExpansionMode1);
			_memoryExpansionModeBitMasks.Add(2, _memoryExpansionMode2);
			_memoryExpansionModeBitMasks.Add(3, _memoryExpansionMode3);
		}

		public bool GetTieGSoftAndGAvergeTogether(int memoryIndex)
		{
			BitMaskField bitMaskField = TieGSoftAndGAvergeTogetherBitMaskField(memoryIndex);
			if (bitMaskField == null)
				throw new ArgumentException("The memory index " + memoryIndex + " specified is invalid for tie GSoft and GAverage together.", "memoryIndex");

			return bitMaskField.ValueAsBool;
		}

		public void SetTieGSoftAndGAvergeTogether(int memoryIndex, bool value)
		{
			BitMaskField bitMaskField = TieGSoftAndGAvergeTogetherBitMaskField(memoryIndex);
			if (bitMaskField == null)
				throw new ArgumentException("The memory index " + memoryIndex + " specified is invalid for tie GSoft and GAverage together.", "memoryIndex");

			// Like the other per-memory setters, this raises OnChanged only when the stored bit
			// actually flips.
			if (bitMaskField.ValueAsBool != value)
			{
				bitMaskField.ValueAsBool = value;
				OnChanged();
			}
		}

		private BitMaskField TieGSoftAndGAvergeTogetherBitMaskField(int memoryIndex)
		{
			if (_tieGSoftAndGAvergeTogetherBitMasks.Any() == false)
			{
				CreateTieGSoftAndGAvergeTogetherBitMasks();
			}

			// Validate Index in table
			if (memoryIndex < 0 || memoryIndex >= _tieGSoftAndGAvergeTogetherBitMasks.Count)
				return null;

			return _tieGSoftAndGAvergeTogetherBitMasks[memoryIndex];
		}

		protected virtual void CreateTieGSoftAndGAvergeTogetherBitMasks()
		{
			_tieGSoftAndGAvergeTogetherBitMasks.Add(0, _memory0TieGSoftAndGAverageTogether);
			_tieGSoftAndGAvergeTogetherBitMasks.Add(1, _memory1TieGSoftAndGAverageTogether);
			_tieGSoftAndGAvergeTogetherBitMasks.Add(2, _memory2TieGSoftAndGAverageTogether);
			_tieGSoftAndGAvergeTogetherBitMasks.Add(3, _memory3TieGSoftAndGAverageTogether);
		}

		public int GetMemoryThresholdSpectrumType(int memoryIndex)
		{
			BitMaskField bitMaskField = MemoryThresholdSpectrumTypeBitMaskField(memoryIndex);
			if (bitMaskField == null)
				throw new ArgumentException("The memory threshold spectrum type Index " + memoryIndex + " is invalid.", "memoryIndex");

			return (int)bitMaskField.ValueAsUInt;
		}

		public void SetMemoryThresholdSpectrumType(int memoryIndex, int value)
		{
			BitMaskField bitMaskField = MemoryThresholdSpectrumTypeBitMaskField(memoryIndex);
			if (bitMaskField == null)
				throw new ArgumentException("The memory threshold spectrum type Index " + memoryIndex + " is invalid.", "memoryIndex");

			if ((int)bitMaskField.ValueAsUInt != value)
			{
				bitMaskField.ValueAsUInt = (uint)value;
				OnChanged();
			}
		}

		public void CopyAudiogramFrom(IFittingMdaV1 sourceMda)
		{
			// The audiogram copy and side are taken from the source, and the version-specific
			// encoding is left to the subclass's PutAudiogramIntoMDA.
			Audiogram sourceAudiogram = sourceMda.GetAudiogramCopy(true);
			Side sourceSide = sourceMda.Side;
			PutAudiogramIntoMDA(sourceAudiogram, sourceSide);
		}
		/// <summary>
		/// This is the sentinel level that the threshold conversions pass through without clamping;
		/// it corresponds to index 63.
		/// </summary>
		public const int MDA_NULL_AUDIOGRAM_LEVEL = 305;

		private BitMaskField MemoryThresholdSpectrumTypeBitMaskField(int memoryIndex)
		{
			if (_memoryThresholdSpectrumTypeBitMasks.Any() == false)
			{
				CreateMemoryThresholdSpectrumTypeBitMasks();
			}

			// Validate Index in table
			if (memoryIndex < 0 || memoryIndex >= _memoryThresholdSpectrumTypeBitMasks.Count)
				return null;

			return _memoryThresholdSpectrumTypeBitMasks[memoryIndex];
		}

		protected virtual void CreateMemoryThresholdSpectrumTypeBitMasks()
		{
			_memoryThresholdSpectrumTypeBitMasks.Add(0, _memoryThresholdSpectrumType0);
			_memoryThresholdSpectrumTypeBitMasks.Add(1, _memoryThresholdSpectrumType1);
			_memoryThresholdSpectrumTypeBitMasks.Add(2, _memoryThresholdSpectrumType2);
			_memoryThresholdSpectrumTypeBitMasks.Add(3, _memoryThresholdSpectrumType3);
		}
		#endregion

		#endregion Internal & Private Methods

		#region Protected Variables
		//Since FittingMdaBase is its own ManufacturerDataAreaBase, you will need to surface it's Fields
		//so that consumers can read and set/get values.
		protected BitMaskField _releaseVersionField;
		protected BitMaskField _developmentVersionField;
		/// <summary>
		/// This field is set only in BindFields for development version 1; nothing else in this
		/// class reads or updates it.
		/// </summary>
		private BitMaskField _checksum;	// Only bound for FittingMDA development version 1.  Not updated in tool.
		protected bool m_serializeWithUndo;
		protected bool m_deserializeWithUndo;

		protected BitMaskField _haLockCode;
		protected BitMaskField _experienceManagerLevel;

		protected BitMaskField _allowedToBeReadByAnyZenrovioInspire;

		protected BitMaskField _memoryExpansionMode0;
		protected BitMaskField _memoryExpansionMode1;
		protected BitMaskField _memoryExpansionMode2;
		protected BitMaskField _memoryExpansionMode3;

		protected BitMaskField _memory0TieGSoftAndGAverageTogether;
		protected BitMaskField _memory1TieGSoftAndGAverageTogether;
		protected BitMaskField _memory2TieGSoftAndGAverageTogether;
		protected BitMaskField _memory3TieGSoftAndGAverageTogether;

		protected BitMaskField _memoryThresholdSpectrumType0;
		protected BitMaskField _memoryThresholdSpectrumType1;
		protected BitMaskField _memoryThresholdSpectrumType2;
		protected BitMaskField _memoryThresholdSpectrumType3;

		// Indexers to store lists of BitMaskField objects
		protected Dictionary<int, BitMaskField> _memoryExpansionModeBitMasks = new Dictionary<int, BitMaskField>();
		protected Dictionary<int, BitMaskField> _tieGSoftAndGAvergeTogetherBitMasks = new Dictionary<int, BitMaskField>();
		protected Dictionary<int, BitMaskField> _memoryThresholdSpectrumTypeBitMasks = new Dictionary<int, BitMaskField>();
		#endregion Protected Variables

		#region Protected Constructors

		/// <summary>
		/// Protected default constructor that does not instantiate the parent constructors.
		/// That will be the responsibility of the leaf class.
		/// </summary>
		protected FittingMdaBase()
		{
		}

		#endregion Protected Constructors

		#region Private Variables

		// To determine within the static functions what class to instantiate.
		private static readonly String _classBaseName = "FittingMdaV";

		// Creating an instance of ILog for logging to output file.
		private static readonly Zenrovio.Framework.Logging.ILog m_log = Zenrovio.Framework.Logging.BasicLogManager.GetLogger(typeof(IFittingMdaV1));

		#endregion Private Variables
	}
}

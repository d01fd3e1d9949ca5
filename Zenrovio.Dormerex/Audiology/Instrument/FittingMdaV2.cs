/*
 * Maps the version 2 fitting MDA layout onto a byte buffer. Each setting is a BitMaskField placed
 * by byte offset, first bit and bit count, and the typed properties read or write those bits.
 * BindFields lets V1 bind its fields first, then binds the V2 ones and rebinds bone conduction
 * level 6 over V1's slot; LoadDefaultValues stores the breaking version after the V1 defaults. The
 * memory accessors handle memories 4 and 5 here and pass other indices to V1, and the
 * bitmask-table overrides register those two memories in V1's lookup tables. Setters raise
 * OnChanged only on a real change, and XML reading and writing handle the V1 part first and then
 * the V2 elements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml;

using Zenrovio.Framework;
using Zenrovio.Framework.IO;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Fitting MDA for breaking version 2. It keeps the V1 layout in bytes 0 to 65 and adds the
    /// patient name, memory environments 4 and 5 with their per-memory fields, the remote and
    /// push button settings and the display pair from byte 66 on. Bits 5 to 7 of byte 45, bit 0 of
    /// byte 46 and bytes 106 and 107 stay free for the fields later versions add, so the bone
    /// conduction level 6 that V1 keeps in bytes 45 and 46 is moved to byte 116.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    internal class FittingMdaV2 : FittingMdaV1, IFittingMdaV2
    {
        /// <summary>
        /// Counted in characters at one Latin-1 byte each, so the name field spans 320 bits, bytes
        /// 66 to 105.
        /// </summary>
        private const int PATIENT_NAME_LENGTH = 40;

        /// <summary>
        /// Each field is a view onto ByteBuffer created in BindFields and stays null until then, so
        /// an instance made with the parameterless constructor has nothing to read until a buffer
        /// is bound.
        /// </summary>
        protected BitMaskField _patientName;
        protected BitMaskField _displayPair;
        protected BitMaskField _pushButtonMixed;
        protected BitMaskField _functionsLikeDRVC;
        protected BitMaskField _wirelessRemoteType;
        protected BitMaskField _wirelessRemoteStyle;
        protected BitMaskField _autoAcclimatizationStartLevel;
        protected BitMaskField _firstTargetMatchAppliedToMem6;
        protected BitMaskField _remoteMicEnabled;
        protected BitMaskField _mandarinParameters;
        protected BitMaskField _miniMobileEnabled;
        protected BitMaskField _memoryEnvironment4;
        protected BitMaskField _memoryEnvironment5;
        protected BitMaskField _memoryExpansionMode4;
        protected BitMaskField _memoryExpansionMode5;
        protected BitMaskField _memoryThresholdSpectrumType4;
        protected BitMaskField _memoryThresholdSpectrumType5;
        protected BitMaskField _memory4TieGSoftAndGAverageTogether;
        protected BitMaskField _memory5TieGSoftAndGAverageTogether;

        #region Construction

        /// <summary>
        /// Parameterless form used when the class is chosen by version; fields are bound when a
        /// buffer is given.
        /// </summary>
        public FittingMdaV2()
        {
        }

        /// <summary>
        /// Binds to the given buffer, or to an internal one when it is null, and loads defaults.
        /// </summary>
        public FittingMdaV2(IByteBuffer byteBuffer)
            : base(byteBuffer)
        {
        }

        #endregion

        /// <summary>
        /// Breaking version of the layout; it is written as the release version.
        /// </summary>
        protected virtual uint CurrentBreakingVersion
        {
            // Stored by LoadDefaultValues through SetReleaseVersion; a later layout overrides this
            // to store its own number.
            get { return 2; }
        }

        public override int GetMdaSize(uint developmentVersion)
        {
            // A development version of 0 is rejected here rather than given a size.
            if (developmentVersion == 0)
            {
                throw new MdaHasInvalidDevelopmentVersionException("FittingMda[FittingMdaV2] has Invalid Development Version: 0");
            }
            // The same size for every nonzero development version: the last field, BCL6, ends in
            // byte 116, so 117 bytes cover offsets 0 to 116.
            return 117;
        }

        protected override void BindFields(uint developmentVersion)
        {
            // V1 binds its fields first. The V2 bindings must come after it, so that BCL6 replaces
            // the slot V1 put in _bcThresholds[6] and is not itself replaced.
            base.BindFields(developmentVersion);

            // Fields are writable only when the development version is nonzero, which matches
            // GetMdaSize refusing version 0.
            bool allowWrite = developmentVersion != 0;
            // The arguments are name, byte offset, first bit and bit count. Here that is six bits
            // from bit 1 of byte 116, because bit 0 of that byte holds the end of DisplayPair.
            _bcThresholds[6] = new BitMaskField("BCL6", 116, 1, 6, allowWrite, ByteBuffer);
            _patientName = new BitMaskField("PatientName", 66, 0, PATIENT_NAME_LENGTH * 8, allowWrite, ByteBuffer);
            _memoryEnvironment4 = new BitMaskField("MemoryEnvironment4", 108, 0, 8, allowWrite, ByteBuffer);
            _memoryEnvironment5 = new BitMaskField("MemoryEnvironment5", 109, 0, 8, allowWrite, ByteBuffer);
            _memoryExpansionMode4 = new BitMaskField("MemoryExpansionMode4", 110, 0, 3, allowWrite, ByteBuffer);
            _memoryExpansionMode5 = new BitMaskField("MemoryExpansionMode5", 110, 3, 3, allowWrite, ByteBuffer);
            // Three bits starting at bit 6 of byte 110 run over into bit 0 of byte 111. That is
            // why the memory 5 spectrum type starts at bit 1 of byte 111.
            _memoryThresholdSpectrumType4 = new BitMaskField("MemoryThresholdSpectrumType4", 110, 6, 3, allowWrite, ByteBuffer);
            _memoryThresholdSpectrumType5 = new BitMaskField("MemoryThresholdSpectrumType5", 111, 1, 3, allowWrite, ByteBuffer);
            _memory4TieGSoftAndGAverageTogether = new BitMaskField("Memory4TieGSoftAndGAverageTogether", 111, 4, 1, allowWrite, ByteBuffer);
            _memory5TieGSoftAndGAverageTogether = new BitMaskField("Memory5TieGSoftAndGAverageTogether", 111, 5, 1, allowWrite, ByteBuffer);
            _pushButtonMixed = new BitMaskField("PushButtonMixed", 111, 6, 1, allowWrite, ByteBuffer);
            _functionsLikeDRVC = new BitMaskField("FunctionsLikeDRVC", 111, 7, 1, allowWrite, ByteBuffer);
            _autoAcclimatizationStartLevel = new BitMaskField("AutoAcclimatizationStartLevel", 112, 0, 1, allowWrite, ByteBuffer);
            _firstTargetMatchAppliedToMem6 = new BitMaskField("FirstTargetMatchAppliedToMem6", 112, 1, 1, allowWrite, ByteBuffer);
            _remoteMicEnabled = new BitMaskField("RemoteMicEnabled", 112, 2, 1, allowWrite, ByteBuffer);
            _mandarinParameters = new BitMaskField("CustomizedParameters", 112, 3, 1, allowWrite, ByteBuffer);
            _miniMobileEnabled = new BitMaskField("MiniMobileEnabled", 112, 4, 1, allowWrite, ByteBuffer);
            _wirelessRemoteType = new BitMaskField("WirelessRemoteType", 112, 5, 2, allowWrite, ByteBuffer);
            _wirelessRemoteStyle = new BitMaskField("WirelessRemoteStyle", 113, 0, 3, allowWrite, ByteBuffer);
            // 22 bits from bit 3 of byte 113: five bits in that byte, all of bytes 114 and 115,
            // and bit 0 of byte 116.
            _displayPair = new BitMaskField("DisplayPair", 113, 3, 22, allowWrite, ByteBuffer);
        }

        protected override void LoadDefaultValues()
        {
            base.LoadDefaultValues();
            // Called after the V1 defaults, so this is the version left in the buffer even if
            // those defaults write one.
            SetReleaseVersion(CurrentBreakingVersion);
        }

        #region Memory

        public override MemoryEnvironment GetMemoryEnvironment(int memoryIndex)
        {
            // Memories 4 and 5 exist only from V2 on. Every other index, valid or not, is answered
            // by V1.
            switch (memoryIndex)
            {
                case 4:
                    // The raw 8-bit value is cast without a range check, so a number with no named
                    // member comes back as an undefined MemoryEnvironment.
                    return (MemoryEnvironment)_memoryEnvironment4.ValueAsUInt;
                case 5:
                    return (MemoryEnvironment)_memoryEnvironment5.ValueAsUInt;
                default:
                    return base.GetMemoryEnvironment(memoryIndex);
            }
        }

        public override void SetMemoryEnvironment(int memoryIndex, MemoryEnvironment value)
        {
            // The field is picked in the switch so that both V2 memories share the
            // compare-and-notify step below. Other indices return once V1 has handled them.
            BitMaskField target;
            switch (memoryIndex)
            {
                case 4:
                    target = _memoryEnvironment4;
                    break;
                case 5:
                    target = _memoryEnvironment5;
                    break;
                default:
                    base.SetMemoryEnvironment(memoryIndex, value);
                    return;
            }
            // Skipping equal values means ReadXml and repeated sets raise OnChanged only when
            // something actually changed.
            if (target.ValueAsUInt != (uint)value)
            {
                target.ValueAsUInt = (uint)value;
                OnChanged();
            }
        }

        protected override void CreateMemoryExpansionModeBitMasks()
        {
            // V1 registers its memories first. Adding 4 and 5 afterwards lets the shared
            // Get/SetMemoryExpansionMode code reach the V2 fields by memory index. The fields must
            // already be bound, or null entries would be stored.
            base.CreateMemoryExpansionModeBitMasks();
            _memoryExpansionModeBitMasks.Add(4, _memoryExpansionMode4);
            _memoryExpansionModeBitMasks.Add(5, _memoryExpansionMode5);
        }

        protected override void CreateTieGSoftAndGAvergeTogetherBitMasks()
        {
            // The same pattern for the GSoft/GAverage tie flags, which use one bit per memory at
            // bits 4 and 5 of byte 111.
            base.CreateTieGSoftAndGAvergeTogetherBitMasks();
            _tieGSoftAndGAvergeTogetherBitMasks.Add(4, _memory4TieGSoftAndGAverageTogether);
            _tieGSoftAndGAvergeTogetherBitMasks.Add(5, _memory5TieGSoftAndGAverageTogether);
        }

        protected override void CreateMemoryThresholdSpectrumTypeBitMasks()
        {
            // The same pattern for the threshold spectrum types, which use three bits per memory.
            base.CreateMemoryThresholdSpectrumTypeBitMasks();
            _memoryThresholdSpectrumTypeBitMasks.Add(4, _memoryThresholdSpectrumType4);
            _memoryThresholdSpectrumTypeBitMasks.Add(5, _memoryThresholdSpectrumType5);
        }

        #endregion

        #region IFittingMdaV2

        /// <summary>
        /// Up to 40 characters, one byte each; characters outside Latin-1 are stored as '?'.
        /// </summary>
        public string PatientName
        {
            // All 40 bytes are decoded and trailing NUL characters are dropped, so a shorter
            // stored name reads back without padding and an all-NUL field reads as empty.
            get { return Encoding.Latin1.GetString(_patientName.ValueAsByteArray).TrimEnd('\0'); }
            set
            {
                // A null name is stored as an empty name.
                string name = value ?? string.Empty;
                // Longer names are cut to their first 40 characters; for example, a 45-character
                // name keeps characters 0 to 39.
                if (name.Length > PATIENT_NAME_LENGTH)
                {
                    name = name.Substring(0, PATIENT_NAME_LENGTH);
                }
                // The new name is compared with the stored, decoded name, so setting the same name
                // again neither rewrites the bytes nor raises OnChanged.
                if (name != PatientName)
                {
                    _patientName.ValueAsByteArray = Encoding.Latin1.GetBytes(name);
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Backed by 22 bits, so values from 0 to 4194303 survive a round trip through the buffer.
        /// </summary>
        public int DisplayPair
        {
            get { return (int)_displayPair.ValueAsUInt; }
            set { SetField(_displayPair, (uint)value); }
        }

        /// <summary>
        /// Backed by one bit, so only 0 and 1 survive a round trip.
        /// </summary>
        public int PushButtonMixed
        {
            get { return (int)_pushButtonMixed.ValueAsUInt; }
            set { SetField(_pushButtonMixed, (uint)value); }
        }

        public bool FunctionsLikeDigitalRotaryVC
        {
            get { return _functionsLikeDRVC.ValueAsBool; }
            set { SetField(_functionsLikeDRVC, value ? 1u : 0u); }
        }

        /// <summary>
        /// Backed by two bits, so only underlying values 0 to 3 can be stored.
        /// </summary>
        public WirelessRemoteType WirelessRemoteType
        {
            get { return (WirelessRemoteType)_wirelessRemoteType.ValueAsUInt; }
            set { SetField(_wirelessRemoteType, (uint)value); }
        }

        /// <summary>
        /// Backed by three bits, so only underlying values 0 to 7 can be stored.
        /// </summary>
        public WirelessRemoteStyle WirelessRemoteStyle
        {
            get { return (WirelessRemoteStyle)_wirelessRemoteStyle.ValueAsUInt; }
            set { SetField(_wirelessRemoteStyle, (uint)value); }
        }

        /// <summary>
        /// Backed by one bit, so only underlying values 0 and 1 can be stored.
        /// </summary>
        public AutoAcclimatizationStartLevel AutoAcclimatizationStartLevel
        {
            get { return (AutoAcclimatizationStartLevel)_autoAcclimatizationStartLevel.ValueAsUInt; }
            set { SetField(_autoAcclimatizationStartLevel, (uint)value); }
        }

        public bool FirstTargetMatchAppliedToMem6
        {
            get { return _firstTargetMatchAppliedToMem6.ValueAsBool; }
            set { SetField(_firstTargetMatchAppliedToMem6, value ? 1u : 0u); }
        }

        public bool RemoteMicEnabled
        {
            get { return _remoteMicEnabled.ValueAsBool; }
            set { SetField(_remoteMicEnabled, value ? 1u : 0u); }
        }

        /// <summary>
        /// Both the bit field and the XML element use the name CustomizedParameters, so renaming
        /// the element would stop XML written by this class from being read back into this flag.
        /// </summary>
        public bool MandarinParameters
        {
            get { return _mandarinParameters.ValueAsBool; }
            set { SetField(_mandarinParameters, value ? 1u : 0u); }
        }

        public bool MiniMobileEnabled
        {
            get { return _miniMobileEnabled.ValueAsBool; }
            set { SetField(_miniMobileEnabled, value ? 1u : 0u); }
        }

        #endregion

        #region Xml

        /// <summary>
        /// Writes the FittingMDA element; its content comes from WriteXmlElements, which each
        /// version extends.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            // A null writer is rejected before anything is written.
            if (writer == null)
            {
                throw new ArgumentException("Argument 'writer' cannot be null.", "writer");
            }
            // Any failure while writing, including one from the V1 elements, is wrapped in
            // MdaFormatException with the original exception kept as the inner one.
            try
            {
                writer.WriteStartElement("FittingMDA");
                WriteXmlElements(writer);
                writer.WriteEndElement();
            }
            catch (Exception e)
            {
                throw new MdaFormatException("Unable to write the Fitting MDA to XML.", e);
            }
        }

        /// <summary>
        /// Writes the versions and every field as child elements. The V1 elements are the ones the
        /// V1 format writes, undo rules included. Returns whether any data changed while writing;
        /// this version changes none.
        /// </summary>
        protected virtual bool WriteXmlElements(XmlWriter writer)
        {
            // The V1 output is first built in a scratch document, so that only its child elements
            // are copied under this FittingMDA element and not the root element V1 writes.
            var v1Document = new XmlDocument();
            // The writer must be disposed before the document is read, because a writer from
            // XPathNavigator.AppendChild adds its nodes only when it is closed.
            using (XmlWriter v1Writer = v1Document.CreateNavigator().AppendChild())
            {
                base.WriteXml(v1Writer);
            }
            foreach (XmlNode element in v1Document.DocumentElement.ChildNodes)
            {
                element.WriteTo(writer);
            }

            // The V2 elements follow the V1 ones in a fixed order. XmlConvert writes booleans as
            // true or false, and enums are written as their numeric values.
            writer.WriteElementString("PatientName", PatientName);
            writer.WriteElementString("DisplayPair", XmlConvert.ToString(DisplayPair));
            writer.WriteElementString("PushButtonMixed", XmlConvert.ToString(PushButtonMixed));
            writer.WriteElementString("FunctionsLikeDRVC", XmlConvert.ToString(FunctionsLikeDigitalRotaryVC));
            writer.WriteElementString("WirelessRemoteType", XmlConvert.ToString((int)WirelessRemoteType));
            writer.WriteElementString("WirelessRemoteStyle", XmlConvert.ToString((int)WirelessRemoteStyle));
            writer.WriteElementString("AutoAcclimatizationStartLevel", XmlConvert.ToString((int)AutoAcclimatizationStartLevel));
            writer.WriteElementString("FirstTargetMatchAppliedToMem6", XmlConvert.ToString(FirstTargetMatchAppliedToMem6));
            writer.WriteElementString("RemoteMicEnabled", XmlConvert.ToString(RemoteMicEnabled));
            writer.WriteElementString("CustomizedParameters", XmlConvert.ToString(MandarinParameters));
            writer.WriteElementString("MiniMobileEnabled", XmlConvert.ToString(MiniMobileEnabled));
            // Memories 4 and 5 are written through the same getters the V1 memories use, which
            // find the V2 fields through the tables registered above.
            for (int memoryIndex = 4; memoryIndex <= 5; memoryIndex++)
            {
                string memory = memoryIndex.ToString(CultureInfo.InvariantCulture);
                writer.WriteElementString("Memory" + memory + "Environment", XmlConvert.ToString((int)GetMemoryEnvironment(memoryIndex)));
                writer.WriteElementString("Memory" + memory + "ExpansionMode", XmlConvert.ToString(GetMemoryExpansionMode(memoryIndex)));
                writer.WriteElementString("Memory" + memory + "ThresholdSpectrumType", XmlConvert.ToString(GetMemoryThresholdSpectrumType(memoryIndex)));
                writer.WriteElementString("Memory" + memory + "TieGSoftAndGAverageTogether", XmlConvert.ToString(GetTieGSoftAndGAvergeTogether(memoryIndex)));
            }
            return false;
        }

        /// <summary>
        /// Reads the V1 elements, then the V2 ones; elements missing from older XML keep their
        /// default.
        /// </summary>
        protected override void ReadXml(XmlElement mdaElement)
        {
            // V1 elements are read first and the V2 setters run after them. Each setter raises
            // OnChanged only if its value differs.
            base.ReadXml(mdaElement);

            // A missing element gives the listed default, so XML without V2 elements sets these
            // fields to empty, 0, false, None or Current instead of keeping their earlier values.
            PatientName = mdaElement.ConvertChildText("PatientName", Convert.ToString, string.Empty);
            DisplayPair = mdaElement.ConvertChildText("DisplayPair", XmlConvert.ToInt32, 0);
            PushButtonMixed = mdaElement.ConvertChildText("PushButtonMixed", XmlConvert.ToInt32, 0);
            FunctionsLikeDigitalRotaryVC = mdaElement.ConvertChildText("FunctionsLikeDRVC", XmlConvert.ToBoolean, false);
            WirelessRemoteType = mdaElement.ConvertChildTextToEnum("WirelessRemoteType", WirelessRemoteType.None);
            WirelessRemoteStyle = mdaElement.ConvertChildTextToEnum("WirelessRemoteStyle", WirelessRemoteStyle.None);
            AutoAcclimatizationStartLevel = mdaElement.ConvertChildTextToEnum("AutoAcclimatizationStartLevel", AutoAcclimatizationStartLevel.Current);
            FirstTargetMatchAppliedToMem6 = mdaElement.ConvertChildText("FirstTargetMatchAppliedToMem6", XmlConvert.ToBoolean, false);
            RemoteMicEnabled = mdaElement.ConvertChildText("RemoteMicEnabled", XmlConvert.ToBoolean, false);
            MandarinParameters = mdaElement.ConvertChildText("CustomizedParameters", XmlConvert.ToBoolean, false);
            MiniMobileEnabled = mdaElement.ConvertChildText("MiniMobileEnabled", XmlConvert.ToBoolean, false);
            for (int memoryIndex = 4; memoryIndex <= 5; memoryIndex++)
            {
                string memory = memoryIndex.ToString(CultureInfo.InvariantCulture);
                // Each memory's four values go through the shared setters, which pick the V2 field
                // by memory index 4 or 5.
                SetMemoryEnvironment(memoryIndex, (MemoryEnvironment)mdaElement.ConvertChildText("Memory" + memory + "Environment", XmlConvert.ToInt32, 0));
                SetMemoryExpansionMode(memoryIndex, mdaElement.ConvertChildText("Memory" + memory + "ExpansionMode", XmlConvert.ToInt32, 0));
                SetMemoryThresholdSpectrumType(memoryIndex, mdaElement.ConvertChildText("Memory" + memory + "ThresholdSpectrumType", XmlConvert.ToInt32, 0));
                SetTieGSoftAndGAvergeTogether(memoryIndex, mdaElement.ConvertChildText("Memory" + memory + "TieGSoftAndGAverageTogether", XmlConvert.ToBoolean, false));
            }
        }

        #endregion

        /// <summary>
        /// Stores the value and raises OnChanged only when it differs from the stored one.
        /// </summary>
        private void SetField(BitMaskField field, uint value)
        {
            // Every V2 scalar setter goes through here: booleans arrive as 1 or 0, and ints and
            // enums as their uint value.
            if (field.ValueAsUInt != value)
            {
                field.ValueAsUInt = value;
                OnChanged();
            }
        }
    }
}

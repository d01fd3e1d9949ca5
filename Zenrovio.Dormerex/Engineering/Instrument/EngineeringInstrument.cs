using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// The engineering view of one hearing instrument: its firmware data (the parameters of every
    /// memory type and their working values), its engineering identity, its model and its parts.
    /// Parameters are read and written per memory type, parameter and channel; whole memory types
    /// are serialized to, and deserialized from, the parameter set format of the product catalog:
    /// <code>&lt;Memory Type="EEPROM_Memory1" SerializationParameterFormat="Digital"&gt;&lt;Parameter ID="GainAtCompThreshold" Channel="0" Value="12.5" /&gt;...&lt;/Memory&gt;</code>
    /// Digital sets name firmware parameters and hold firmware values; Acoustic sets name acoustic
    /// parameters and hold acoustic values.
    /// </summary>
    public class EngineeringInstrument
    {
        /// <summary>
        /// The form of the parameters in a serialized memory type.
        /// </summary>
        public enum SerializationParameterFormat
        {
            /// <summary>Firmware parameters with firmware values.</summary>
            Digital = 0,
            /// <summary>Acoustic parameters with acoustic values.</summary>
            Acoustic = 1,
            /// <summary>The name/value pairs of the firmware parameters: the Digital form.</summary>
            NameValuePairs = Digital,
            /// <summary>The acoustic settings: the Acoustic form.</summary>
            ASCCommands = Acoustic
        }

        private const string MemoryElement = "Memory";
        private const string ParameterElement = "Parameter";
        private const string TypeAttribute = "Type";
        private const string FormatAttribute = "SerializationParameterFormat";
        private const string IdAttribute = "ID";
        private const string ChannelAttribute = "Channel";
        private const string ValueAttribute = "Value";

        private static readonly Regex s_memoryType = new Regex("(<" + MemoryElement + "\\b[^>]*?\\s" + TypeAttribute + "\\s*=\\s*\")([^\"]*)(\")", RegexOptions.CultureInvariant);

        private IFirmwareData m_firmwareData;
        private IModel m_model;
        private IEngineeringIdentityMda m_identity;
        private EngineeringInstrumentConfig m_config;
        private readonly Dictionary<string, string> m_parts;
        private AcousticParameterTranslator m_acousticParameterTranslator;
        private bool m_memoryBlockDataChangedEventSuspended;
        private bool m_loggingParamsChangedDuringRead;
        private readonly List<string> m_paramsChangedDuringRead = new List<string>();

        /// <summary>
        /// Raised after parameters were deserialized into the instrument or bytes were written into
        /// its memory, unless the event is suspended.
        /// </summary>
        public event EventHandler MemoryBlockDataChanged;

        /// <summary>
        /// An instrument with no firmware data, to be filled by deserialization.
        /// </summary>
        public EngineeringInstrument()
        {
            m_parts = new Dictionary<string, string>();
        }

        /// <summary>
        /// An instrument on the given firmware data.
        /// </summary>
        /// <param name="firmwareData">The parameters of the firmware and their values.</param>
        /// <param name="model">The engineering model; null when the instrument has none.</param>
        /// <param name="identity">The engineering identity; null when it is not known.</param>
        /// <param name="config">What the instrument was built from; null when it was read.</param>
        /// <param name="parts">The parts of the instrument by part type (e.g. "Receiver").</param>
        public EngineeringInstrument(IFirmwareData firmwareData, IModel model, IEngineeringIdentityMda identity, EngineeringInstrumentConfig config, IDictionary<string, string> parts)
        {
            if (firmwareData == null)
            {
                throw new ArgumentNullException("firmwareData");
            }
            m_firmwareData = firmwareData;
            m_model = model;
            m_identity = identity;
            m_config = config;
            m_parts = parts == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parts);
        }

        #region Properties

        public IFirmwareData FirmwareData
        {
            get { return m_firmwareData; }
        }

        /// <summary>
        /// The definitions of the firmware's memory blocks and parameters.
        /// </summary>
        public IFirmwareSpecification FirmwareSpecification
        {
            get { return m_firmwareData == null ? null : m_firmwareData.FirmwareSpecification; }
        }

        /// <summary>
        /// The working values of the parameters.
        /// </summary>
        public IParameterValues ParamValues
        {
            get { return m_firmwareData == null ? null : m_firmwareData.ParameterValues; }
        }

        public IModel Model
        {
            get { return m_model; }
        }

        public IEngineeringIdentityMda EngineeringInstrumentIdentity
        {
            get { return m_identity; }
        }

        public EngineeringInstrumentConfig EngineeringInstrumentConfig
        {
            get { return m_config; }
        }

        /// <summary>
        /// The part names of the instrument by part type.
        /// </summary>
        public Dictionary<string, string> Parts
        {
            get { return m_parts; }
        }

        public AcousticParameterTranslator AcousticParameterTranslator
        {
            get { return m_acousticParameterTranslator ?? (m_acousticParameterTranslator = new AcousticParameterTranslator(this)); }
        }

        /// <summary>
        /// Supplies the auto acclimatization offsets to the model while a model calculation wants
        /// them; null otherwise.
        /// </summary>
        public Func<float[]> GetAutoAccOffsets { get; set; }

        /// <summary>
        /// Writes the instrument to, and reads it from, a protocol buffer (see GpbSerializer):
        /// its firmware data (which must be serializable itself), identity, configuration and
        /// parts. The model is not stored; it is catalog data.
        /// </summary>
        public object Serializer
        {
            get { return new InstrumentSerializer(this); }
        }

        public bool IsMemoryBlockDataChangedEventSuspended
        {
            get { return m_memoryBlockDataChangedEventSuspended; }
        }

        /// <summary>
        /// The parameters set while logging of parameters changed during a read was on, as
        /// "Memory.Parameter[channel]=value".
        /// </summary>
        public IList<string> ParamsChangedDuringRead
        {
            get { return m_paramsChangedDuringRead.AsReadOnly(); }
        }

        #endregion

        #region Parameter access

        public double GetParamValue(MemoryTypeID memType, ParamIdentifier paramId)
        {
            return GetParamValue(memType, paramId, 0);
        }

        public double GetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            return ParamValues.GetParamValue(memType, paramId, channel);
        }

        /// <summary>
        /// Gets the acoustic value of an acoustic parameter.
        /// </summary>
        public double GetParamValue(MemoryTypeID memType, ParamIdentifierAcoustic acousticParamId, int channel)
        {
            return AcousticParameterTranslator.GetValue(memType, acousticParamId, channel);
        }

        public double SetParamValue(MemoryTypeID memType, ParamIdentifier paramId, double value)
        {
            return SetParamValue(memType, paramId, 0, value, false);
        }

        public double SetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel, double value)
        {
            return SetParamValue(memType, paramId, channel, value, false);
        }

        /// <summary>
        /// Sets a parameter and returns the value it now holds (quantized by the firmware).
        /// </summary>
        /// <param name="clipIfValueOutOfBounds">True to clip a value outside the parameter's
        /// range to the range; false to have it rejected.</param>
        public double SetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel, double value, bool clipIfValueOutOfBounds)
        {
            double newValue = clipIfValueOutOfBounds
                ? ParamValues.SetParamValueClipIfOutOfBounds(memType, paramId, channel, value)
                : ParamValues.SetParamValue(memType, paramId, channel, value);

            if (m_loggingParamsChangedDuringRead)
            {
                m_paramsChangedDuringRead.Add(string.Format(CultureInfo.InvariantCulture, "{0}.{1}[{2}]={3}", memType, paramId, channel, newValue));
            }
            return newValue;
        }

        /// <summary>
        /// Sets an acoustic parameter from an acoustic value and returns the acoustic value it now
        /// holds.
        /// </summary>
        public double SetParamValue(MemoryTypeID memType, ParamIdentifierAcoustic acousticParamId, int channel, double value)
        {
            return SetParamValue(memType, acousticParamId, channel, value, false);
        }

        public double SetParamValue(MemoryTypeID memType, ParamIdentifierAcoustic acousticParamId, int channel, double value, bool clipIfValueOutOfBounds)
        {
            return AcousticParameterTranslator.SetValue(memType, acousticParamId, channel, value, clipIfValueOutOfBounds);
        }

        /// <summary>
        /// Gets the value the instrument itself holds for a parameter: the adaptive translator's
        /// instrument value when it keeps one, the working value otherwise.
        /// </summary>
        public double GetInstrumentParameter(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            double value;
            if (ParamValues.AdaptiveParameterTranslator != null
                && ParamValues.AdaptiveParameterTranslator.TryGetInstrumentValue(memType, paramId, channel, out value))
            {
                return value;
            }
            return GetParamValue(memType, paramId, channel);
        }

        /// <summary>
        /// Gets every parameter of a memory type with the value the instrument holds for it; null
        /// when the firmware has no such memory type.
        /// </summary>
        public InstrumentParameterWrappers GetInstrumentParameters(MemoryTypeID memType)
        {
            IParameterCollection collection = m_firmwareData.GetParameterCollection(memType);
            if (collection == null)
            {
                return null;
            }

            var parameters = new InstrumentParameterWrappers();
            foreach (IParamDefinition definition in collection.ParameterDefinitionList)
            {
                int channel = (int)definition.Channel;
                parameters.Add(new InstrumentParameterWrapper(memType, definition.ParameterIdentifier, channel,
                    GetInstrumentParameter(memType, definition.ParameterIdentifier, channel)));
            }
            return parameters;
        }

        /// <summary>
        /// Writes bytes into a memory block, whatever parameters they hold (the parameter
        /// definitions neither limit nor check them); the parameters in those bytes take the
        /// values the bytes give.
        /// </summary>
        /// <exception cref="EngineeringException">The firmware has no such memory block.</exception>
        public void SetMemoryValues(MemoryTypeID memType, uint byteOffset, byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            IMemoryBlockData block = m_firmwareData.MemoryBlockCollection.CreateOrFind(memType);
            if (block == null)
            {
                throw new EngineeringException("EngineeringInstrument.SetMemoryValues: the firmware has no memory block " + MemoryTypeName(memType) + ".");
            }
            block.SetDataRange((int)byteOffset, bytes, 0, bytes.Length);
            OnMemoryBlockDataChanged();
        }

        /// <summary>
        /// Gets the direct audio input mode of a memory: the parameter's value on channel 0.
        /// </summary>
        public double GetDAIModeParamValue(MemoryTypeID memType, ParamIdentifier paramId)
        {
            return GetParamValue(memType, paramId, 0);
        }

        /// <summary>
        /// The firmware configuration as the product catalog compares it:
        /// "platform.platformVersion.firmware.breaking.compatible" with the versions as two
        /// digits, e.g. "12.02.05.07.02".
        /// </summary>
        public string GetFWConfigString()
        {
            FirmwareConfig config = m_firmwareData.FirmwareConfig;
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1:00}.{2:00}.{3:00}.{4:00}",
                config.PlatformID, config.PlatformVersion, config.FirmwareID, config.FittingBreakingVersion, config.FittingCompatibleVersion);
        }

        /// <summary>
        /// The number of acoustic conditions the model keeps a curve for: coupler (open ear),
        /// 2 cc (pediatric, REAR), clinical RECD, ear to canal (REUG), REAV at 9 cm and the bell
        /// at 15 cm, in that order.
        /// </summary>
        public const int AcousticCurveCount = 6;

        /// <summary>
        /// The acoustic curves of the model, one per acoustic condition (see AcousticCurveCount),
        /// in that order. The value sets of this engineering model (ModelDataComponent) hold no
        /// measured curve for these conditions, so each element carries no data and the
        /// audiology model builds an empty curve from it.
        /// </summary>
        public List<ModelElements> GetAcousticCurves()
        {
            var curves = new List<ModelElements>(AcousticCurveCount);
            for (int i = 0; i < AcousticCurveCount; i++)
            {
                curves.Add(new ModelElements(null, null));
            }
            return curves;
        }

        /// <summary>
        /// The firmware versions the engineering firmware data offers for an engineering
        /// instrument.
        /// </summary>
        public static IEnumerable<FirmwareVersionInfo> GetFirmwareVersions(int engineeringInstrumentId)
        {
            var firmwareData = (IEngineeringFirmwareData)new EngineeringDataFactory().Create(typeof(IEngineeringFirmwareData).Name);
            return firmwareData.GetFirmwareVersions(engineeringInstrumentId);
        }

        #endregion

        #region Serialization of parameters

        public string SerializeParametersByMemoryType(MemoryTypeID memType)
        {
            return SerializeParametersByMemoryType(memType, SerializationParameterFormat.Digital);
        }

        /// <summary>
        /// Serializes the writable parameters of a memory type, in the order of the firmware
        /// definition. In the Acoustic format only the acoustic parameters are written.
        /// </summary>
        public string SerializeParametersByMemoryType(MemoryTypeID memType, SerializationParameterFormat format)
        {
            return SerializeParameters(memType, format, null);
        }

        /// <summary>
        /// Serializes the writable parameters of a memory type that the other instrument's
        /// firmware also holds, so that the result can be deserialized into that instrument.
        /// </summary>
        public string SerializeCommonParametersByMemoryType(MemoryTypeID memType, SerializationParameterFormat format, EngineeringInstrument otherInstrument)
        {
            if (otherInstrument == null)
            {
                throw new ArgumentNullException("otherInstrument");
            }
            return SerializeParameters(memType, format, otherInstrument.FirmwareData);
        }

        private string SerializeParameters(MemoryTypeID memType, SerializationParameterFormat format, IFirmwareData commonWith)
        {
            bool acoustic = format == SerializationParameterFormat.Acoustic;
            var sb = new StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "<{0} {1}=\"{2}\" {3}=\"{4}\">", MemoryElement, TypeAttribute, MemoryTypeName(memType), FormatAttribute, acoustic ? "Acoustic" : "Digital");

            IParameterCollection collection = m_firmwareData.GetParameterCollection(memType);
            if (collection != null)
            {
                foreach (IParamDefinition definition in collection.ParameterDefinitionList)
                {
                    ParamIdentifier paramId = definition.ParameterIdentifier;
                    int channel = (int)definition.Channel;
                    if (definition.ReadOnly || (acoustic && !AcousticParameterTranslator.IsAcoustic(paramId)))
                    {
                        continue;
                    }
                    if (commonWith != null && !commonWith.ParamExists(memType, paramId, channel))
                    {
                        continue;
                    }

                    string id;
                    double value;
                    if (acoustic)
                    {
                        id = ((ParamIdentifierAcoustic)paramId).ToString();
                        value = AcousticParameterTranslator.GetValue(memType, (ParamIdentifierAcoustic)paramId, channel);
                    }
                    else
                    {
                        id = paramId.ToString();
                        value = GetParamValue(memType, paramId, channel);
                    }
                    sb.AppendFormat(CultureInfo.InvariantCulture, "<{0} {1}=\"{2}\" {3}=\"{4}\" {5}=\"{6}\" />",
                        ParameterElement, IdAttribute, id, ChannelAttribute, channel, ValueAttribute, value.ToString("R", CultureInfo.InvariantCulture));
                }
            }

            sb.AppendFormat(CultureInfo.InvariantCulture, "</{0}>", MemoryElement);
            return sb.ToString();
        }

        public void DeserializeParameters(string serializedParameters)
        {
            DeserializeParameters(serializedParameters, false, null);
        }

        public void DeserializeParameters(string serializedParameters, bool clipIfValueOutOfBounds)
        {
            DeserializeParameters(serializedParameters, clipIfValueOutOfBounds, null);
        }

        /// <summary>
        /// Sets the parameters of every Memory element in the serialization (which may hold
        /// several, at any depth). A memory type this SDK does not know, or that the filter
        /// rejects, is skipped; so is a parameter the firmware does not hold on that memory type
        /// and channel, and a read-only one.
        /// </summary>
        /// <param name="serializedParameters">The serialized memory types; null or empty sets
        /// nothing.</param>
        /// <param name="clipIfValueOutOfBounds">True to clip values outside a parameter's range;
        /// false to have them rejected.</param>
        /// <param name="memoryTypeFilter">Decides per memory type whether its parameters are set;
        /// null sets all.</param>
        public void DeserializeParameters(string serializedParameters, bool clipIfValueOutOfBounds, Func<MemoryTypeID, bool> memoryTypeFilter)
        {
            if (string.IsNullOrEmpty(serializedParameters))
            {
                return;
            }

            int parametersSet = 0;
            using (XmlReader reader = CreateFragmentReader(serializedParameters))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element || reader.Name != MemoryElement)
                    {
                        continue;
                    }

                    MemoryTypeID memType;
                    bool known = TryParseMemoryType(reader.GetAttribute(TypeAttribute), out memType);
                    bool acoustic = string.Equals(reader.GetAttribute(FormatAttribute), "Acoustic", StringComparison.Ordinal);
                    bool apply = known && (memoryTypeFilter == null || memoryTypeFilter(memType));
                    if (reader.IsEmptyElement)
                    {
                        continue;
                    }

                    int depth = reader.Depth;
                    while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
                    {
                        if (apply && reader.NodeType == XmlNodeType.Element && reader.Name == ParameterElement
                            && SetSerializedParameter(memType, acoustic, reader.GetAttribute(IdAttribute), reader.GetAttribute(ChannelAttribute), reader.GetAttribute(ValueAttribute), clipIfValueOutOfBounds))
                        {
                            parametersSet++;
                        }
                    }
                }
            }

            if (parametersSet > 0)
            {
                OnMemoryBlockDataChanged();
            }
        }

        private bool SetSerializedParameter(MemoryTypeID memType, bool acoustic, string id, string channelText, string valueText, bool clipIfValueOutOfBounds)
        {
            int channel = string.IsNullOrEmpty(channelText) ? 0 : int.Parse(channelText, NumberStyles.Integer, CultureInfo.InvariantCulture);
            double value = double.Parse(valueText, NumberStyles.Float, CultureInfo.InvariantCulture);

            ParamIdentifier paramId;
            ParamIdentifierAcoustic acousticParamId = ParamIdentifierAcoustic.None;
            if (acoustic)
            {
                if (!Enum.TryParse(id, false, out acousticParamId))
                {
                    return false;
                }
                paramId = (ParamIdentifier)acousticParamId;
            }
            else if (!Enum.TryParse(id, false, out paramId))
            {
                return false;
            }

            IParamDefinition definition = m_firmwareData.GetParamDefinition(memType, paramId, channel);
            if (definition == null || definition.ReadOnly)
            {
                return false;
            }

            if (acoustic)
            {
                SetParamValue(memType, acousticParamId, channel, value, clipIfValueOutOfBounds);
            }
            else
            {
                SetParamValue(memType, paramId, channel, value, clipIfValueOutOfBounds);
            }
            return true;
        }

        /// <summary>
        /// Rewrites serialized parameters to belong to another memory type: the Type of every
        /// Memory element becomes the given one and nothing else changes.
        /// </summary>
        public static string ConvertSerializationToMemoryType(MemoryTypeID memType, string serializedParameters)
        {
            if (string.IsNullOrEmpty(serializedParameters))
            {
                return serializedParameters;
            }
            string typeName = MemoryTypeName(memType);
            return s_memoryType.Replace(serializedParameters, m => m.Groups[1].Value + typeName + m.Groups[3].Value);
        }

        /// <summary>
        /// Removes nodes from serialized parameters. Each key is the text a node starts with and
        /// its value the text the node ends with (e.g. "&lt;Memory Type=\"RAM_Memory2\"" and
        /// "&lt;/Memory&gt;"); every occurrence is removed from its start to the first end after
        /// it, both included. A start with no end after it is left in place.
        /// </summary>
        /// <summary>
        /// The six digital MSG curves the feedback initialization keeps in the instrument's memory
        /// (feedback canceller on and off, for the omni, directional and high-frequency
        /// directional microphones, in that order), each at the given frequencies (Hz). A curve
        /// the memory does not hold comes back without frequencies and values.
        /// </summary>
        public List<ModelElements> GetAcousticCurvesFromMemoryRegion(int[] frequencies)
        {
            MSGDataManager msgData = m_firmwareData == null ? null : m_firmwareData.MSGData;
            double[][] curves = msgData == null
                ? new double[6][]
                : new[]
                {
                    msgData.OnOmniDigitalMSGCurve, msgData.OffOmniDigitalMSGCurve,
                    msgData.OnDirectionalDigitalMSGCurve, msgData.OffDirectionalDigitalMSGCurve,
                    msgData.OnHFDirectionalDigitalMSGCurve, msgData.OffHFDirectionalDigitalMSGCurve
                };

            var elements = new List<ModelElements>();
            foreach (double[] curve in curves)
            {
                if (frequencies == null || curve == null || msgData.DigitalFrequency == null)
                {
                    elements.Add(new ModelElements(null, null));
                    continue;
                }
                int[] curveFrequencies = Array.ConvertAll(msgData.DigitalFrequency, f => (int)Math.Round(f));
                elements.Add(new ModelElements(frequencies, Zenrovio.Framework.SpectralConverter.ConvertFrequencySet(curveFrequencies, curve, frequencies)));
            }
            return elements;
        }

        public string RemoveNodesFromParameterString(string serializedParameters, IDictionary<string, string> removalList)
        {
            if (string.IsNullOrEmpty(serializedParameters) || removalList == null)
            {
                return serializedParameters;
            }

            string result = serializedParameters;
            foreach (KeyValuePair<string, string> node in removalList)
            {
                int start = result.IndexOf(node.Key, StringComparison.Ordinal);
                while (start >= 0)
                {
                    int end = result.IndexOf(node.Value, start + node.Key.Length, StringComparison.Ordinal);
                    if (end < 0)
                    {
                        break;
                    }
                    result = result.Remove(start, end + node.Value.Length - start);
                    start = result.IndexOf(node.Key, start, StringComparison.Ordinal);
                }
            }
            return result;
        }

        public List<string> RemoveNodesFromParameterString(List<string> serializedParameters, IDictionary<string, string> removalList)
        {
            if (serializedParameters == null)
            {
                return null;
            }
            return serializedParameters.ConvertAll(s => RemoveNodesFromParameterString(s, removalList));
        }

        /// <summary>
        /// The name of a memory type: its enum name, or the name a firmware definition gave it.
        /// </summary>
        private static string MemoryTypeName(MemoryTypeID memType)
        {
            return MemoryTypeIDStrings.Instance.EnumToStringMap[(int)memType] as string ?? ((int)memType).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The memory type of a name (an enum name or one a firmware definition gave) or of a
        /// number; false for a name no definition knows.
        /// </summary>
        private static bool TryParseMemoryType(string name, out MemoryTypeID memType)
        {
            memType = MemoryTypeID.NotDefined;
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            object value = MemoryTypeIDStrings.Instance.StringToEnumMap[name];
            if (value != null)
            {
                memType = (MemoryTypeID)(int)value;
                return true;
            }
            int number;
            if (int.TryParse(name, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                memType = (MemoryTypeID)number;
                return true;
            }
            return false;
        }

        private static XmlReader CreateFragmentReader(string text)
        {
            var settings = new XmlReaderSettings
            {
                ConformanceLevel = ConformanceLevel.Fragment,
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                IgnoreComments = true,
                IgnoreWhitespace = true
            };
            return XmlReader.Create(new StringReader(text), settings);
        }

        #endregion

        #region Identity

        /// <summary>
        /// The engineering identity as XML; "0" when the instrument has none.
        /// </summary>
        public string SerializeIdentity()
        {
            EngineeringIdentityMdaBase identity = m_identity as EngineeringIdentityMdaBase;
            if (identity != null)
            {
                return identity.ToXml();
            }
            if (m_identity == null)
            {
                return "0";
            }
            var sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(new StringWriter(sb, CultureInfo.InvariantCulture), new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
            {
                m_identity.WriteXml(writer);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Takes the engineering identity SerializeIdentity wrote; null, empty or "0" (no identity
        /// was saved) leaves the identity as it is.
        /// </summary>
        public void DeserializeIdentity(string serializedIdentity)
        {
            if (string.IsNullOrEmpty(serializedIdentity) || serializedIdentity.Trim() == "0")
            {
                return;
            }
            m_identity = EngineeringIdentityMdaBase.CreateFromXml(serializedIdentity.Trim());
        }

        /// <summary>
        /// Takes the engineering identity held in a buffer (the bytes GetBuffer of an identity
        /// gave), read as the family of the current identity.
        /// </summary>
        public void SetEngineeringInstrumentIdentityFromDeserializedBuffer(byte[] identityBuffer)
        {
            if (identityBuffer == null)
            {
                throw new ArgumentNullException("identityBuffer");
            }
            Type family = m_identity != null ? m_identity.GetType() : typeof(ManufacturableEngineeringIdentityMdaV1);
            m_identity = EngineeringIdentityMdaBase.CreateFromBufferOrType(new ByteBuffer((byte[])identityBuffer.Clone()), family);
        }

        #endregion

        #region Events and logging

        /// <summary>
        /// Stops MemoryBlockDataChanged from being raised until ResumeMemoryBlockDataChangedEvent;
        /// changes made meanwhile raise nothing afterwards.
        /// </summary>
        public void SuspendMemoryBlockDataChangedEvent()
        {
            m_memoryBlockDataChangedEventSuspended = true;
        }

        public void ResumeMemoryBlockDataChangedEvent()
        {
            m_memoryBlockDataChangedEventSuspended = false;
        }

        protected virtual void OnMemoryBlockDataChanged()
        {
            EventHandler handler = MemoryBlockDataChanged;
            if (!m_memoryBlockDataChangedEventSuspended && handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts recording the parameters set from now on (the adjustments reflected after a
        /// read of the instrument).
        /// </summary>
        public void EnableLoggingOfParamsChangedDuringRead()
        {
            m_paramsChangedDuringRead.Clear();
            m_loggingParamsChangedDuringRead = true;
        }

        /// <summary>
        /// Stops recording and writes the recorded parameters to the trace, under the side of the
        /// instrument.
        /// </summary>
        public void DisableLoggingOfParamsChangedDuringRead(string side)
        {
            m_loggingParamsChangedDuringRead = false;
            if (m_paramsChangedDuringRead.Count > 0)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1} parameters changed during read: {2}",
                    side, m_paramsChangedDuringRead.Count, string.Join("; ", m_paramsChangedDuringRead)), "EngineeringInstrument");
            }
        }

        #endregion

        #region Serialization of the instrument

        private sealed class InstrumentSerializer : IGpbSerializable
        {
            private const int Version = 1;
            private const int VersionField = 1;
            private const int FirmwareDataTypeField = 2;
            private const int FirmwareDataField = 3;
            private const int IdentityTypeField = 4;
            private const int IdentityBufferField = 5;
            private const int EngineeringInstrumentIdField = 6;
            private const int ShellCodeField = 7;
            private const int PartTypeField = 8;
            private const int PartNameField = 9;

            private readonly EngineeringInstrument m_instrument;
            private string m_firmwareDataType;
            private string m_identityType;
            private string m_partType;

            public InstrumentSerializer(EngineeringInstrument instrument)
            {
                m_instrument = instrument;
            }

            private IGpbSerializable SerializableFirmwareData
            {
                get
                {
                    IGpbSerializable firmwareData = m_instrument.m_firmwareData as IGpbSerializable;
                    if (m_instrument.m_firmwareData != null && firmwareData == null)
                    {
                        throw new EngineeringException("EngineeringInstrument: " + m_instrument.m_firmwareData.GetType().Name + " cannot be serialized.");
                    }
                    return firmwareData;
                }
            }

            private EngineeringInstrumentConfigManufacturableAcousticModel Config
            {
                get { return m_instrument.m_config as EngineeringInstrumentConfigManufacturableAcousticModel; }
            }

            public int ComputeSize()
            {
                int size = CodedOutputStream.ComputeInt32Size(VersionField, Version);
                IGpbSerializable firmwareData = SerializableFirmwareData;
                if (firmwareData != null)
                {
                    size += CodedOutputStream.ComputeStringSize(FirmwareDataTypeField, firmwareData.GetType().FullName);
                    size += CodedOutputStream.ComputeObjectSize(FirmwareDataField, firmwareData);
                }
                if (m_instrument.m_identity != null)
                {
                    size += CodedOutputStream.ComputeStringSize(IdentityTypeField, m_instrument.m_identity.GetType().FullName);
                    size += CodedOutputStream.ComputeBytesSize(IdentityBufferField, m_instrument.m_identity.GetBuffer());
                }
                if (Config != null)
                {
                    size += CodedOutputStream.ComputeInt32Size(EngineeringInstrumentIdField, Config.EngineeringInstrumentId);
                    size += CodedOutputStream.ComputeInt32Size(ShellCodeField, (int)Config.ShellCode);
                }
                foreach (KeyValuePair<string, string> part in m_instrument.m_parts)
                {
                    size += CodedOutputStream.ComputeStringSize(PartTypeField, part.Key);
                    size += CodedOutputStream.ComputeStringSize(PartNameField, part.Value ?? string.Empty);
                }
                return size;
            }

            public void Serialize(CodedOutputStream stream)
            {
                stream.WriteInt32(VersionField, Version);
                IGpbSerializable firmwareData = SerializableFirmwareData;
                if (firmwareData != null)
                {
                    // The type is written before the data, so the reader can create it first.
                    stream.WriteString(FirmwareDataTypeField, firmwareData.GetType().FullName);
                    stream.WriteObject(FirmwareDataField, firmwareData);
                }
                if (m_instrument.m_identity != null)
                {
                    stream.WriteString(IdentityTypeField, m_instrument.m_identity.GetType().FullName);
                    stream.WriteBytes(IdentityBufferField, m_instrument.m_identity.GetBuffer());
                }
                if (Config != null)
                {
                    stream.WriteInt32(EngineeringInstrumentIdField, Config.EngineeringInstrumentId);
                    stream.WriteInt32(ShellCodeField, (int)Config.ShellCode);
                }
                foreach (KeyValuePair<string, string> part in m_instrument.m_parts)
                {
                    stream.WriteString(PartTypeField, part.Key);
                    stream.WriteString(PartNameField, part.Value ?? string.Empty);
                }
            }

            public void BeginDeserialize(CodedInputStream stream)
            {
                m_instrument.m_parts.Clear();
                stream.BeginDeserialize(DeserializeField);
            }

            public void DeserializeField(int fieldNumber, CodedInputStream stream)
            {
                switch (fieldNumber)
                {
                    case VersionField:
                        if (stream.ReadInt32() != Version)
                        {
                            throw new EngineeringException("EngineeringInstrument: Version Mismatch");
                        }
                        break;
                    case FirmwareDataTypeField:
                        m_firmwareDataType = stream.ReadString();
                        break;
                    case FirmwareDataField:
                        var firmwareData = (IGpbSerializable)Activator.CreateInstance(FindType(m_firmwareDataType), true);
                        m_instrument.m_firmwareData = (IFirmwareData)stream.ReadObject(firmwareData);
                        break;
                    case IdentityTypeField:
                        m_identityType = stream.ReadString();
                        break;
                    case IdentityBufferField:
                        m_instrument.m_identity = EngineeringIdentityMdaBase.CreateFromBufferOrType(new ByteBuffer(stream.ReadBytes()), FindType(m_identityType));
                        break;
                    case EngineeringInstrumentIdField:
                        m_instrument.m_config = new EngineeringInstrumentConfigManufacturableAcousticModel { EngineeringInstrumentId = stream.ReadInt32() };
                        break;
                    case ShellCodeField:
                        int shellCode = stream.ReadInt32();
                        if (m_instrument.m_config != null)
                        {
                            m_instrument.m_config.ShellCode = (ShellCode)shellCode;
                        }
                        break;
                    case PartTypeField:
                        m_partType = stream.ReadString();
                        break;
                    case PartNameField:
                        m_instrument.m_parts[m_partType] = stream.ReadString();
                        break;
                    default:
                        throw new EngineeringException("EngineeringInstrument: DeSerialization error.");
                }
            }

            public void EndDeserialize()
            {
            }

            private static Type FindType(string fullName)
            {
                Type type = fullName == null ? null : (typeof(EngineeringInstrument).Assembly.GetType(fullName) ?? Type.GetType(fullName));
                if (type == null)
                {
                    throw new EngineeringException("EngineeringInstrument: unknown type " + fullName + ".");
                }
                return type;
            }
        }

        #endregion
    }
}

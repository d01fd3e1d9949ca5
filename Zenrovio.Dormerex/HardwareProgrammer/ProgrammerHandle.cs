/*
 * Identifies one programmer by its type plus a set of string properties, and converts it to text
 * and to a tagged binary form. Equality and hashing follow type and property contents, not
 * identity. The binary form holds a version field, the type, then each property as a tagged key
 * followed by an untagged value, so ComputeSize, Serialize and DeserializeField must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Text;

using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    public class ProgrammerHandle : IGpbSerializable
	{
        private ProgrammerType m_ProgrammerType;
		
		/// <summary>
		/// A StringDictionary lowercases its keys, which is why lookups elsewhere use names like
		/// serialnumber and firmwareversion.
		/// </summary>
		protected StringDictionary m_Properties;

		/// <summary>
		/// A stream carrying any version other than CurrentVersion is refused on read.
		/// </summary>
		private const int VersionField = 1;
		private const int CurrentVersion = 1;

		private const int ProgrammerTypeField = 2;
		private const int PropertiesField = 3;

        public ProgrammerHandle(ProgrammerType programmerType)
		{
            m_ProgrammerType = programmerType;
			m_Properties = new StringDictionary();
		}

		/// <summary>
		/// Leaves m_Properties null; DeserializeField creates it on first use.
		/// </summary>
		private ProgrammerHandle() { }

		public StringDictionary Properties
		{
            get { return m_Properties; }
		}

        public ProgrammerType ProgrammerType
		{
            get { return m_ProgrammerType; }
		}

		/// <summary>
		/// Produces Type=X followed by ,key=value for each property, e.g. Type=HIPRO,comport=3, the
		/// form ProgrammerHandleFactory.Create(string) and ProgrammerHandleParser read back.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
            string partialString = string.Format(CultureInfo.InvariantCulture, "Type={0}", m_ProgrammerType.ToString());
			builder.Append(partialString);
			foreach (string key in m_Properties.Keys)
			{
                partialString = string.Format(CultureInfo.InvariantCulture, ",{0}={1}", key, m_Properties[key].ToString());
				builder.Append(partialString);
			}

			return builder.ToString();
		}

        /// <summary>
        /// Keeps only the serial number and firmware version values, in the dictionary's
        /// enumeration order, e.g. Programmer=HIPRO, 1234.
        /// </summary>
        public string ShortIDString()
        {
            StringBuilder builder = new StringBuilder();
            string partialString = string.Format(CultureInfo.InvariantCulture, "Programmer={0}", m_ProgrammerType.ToString());
            builder.Append(partialString);
            foreach (string key in m_Properties.Keys)
            {
                if (key == "serialnumber" || key == "firmwareversion")
                {
                    partialString = string.Format(CultureInfo.InvariantCulture, ", {0}", m_Properties[key].ToString());
                    builder.Append(partialString);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Hashes on type alone, which stays consistent with Equals because equal handles always
        /// share a type.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)this.ProgrammerType;
        }

		public static bool operator==(ProgrammerHandle obj1, ProgrammerHandle obj2)
		{
			// Object.Equals avoids calling this operator recursively on a null check.
			if (Object.Equals(obj1,null))
				return Object.Equals(obj2,null);

			return obj1.Equals(obj2);
		}

		public static bool operator !=(ProgrammerHandle obj1, ProgrammerHandle obj2)
		{
			return !(obj1 == obj2);
		}

        public override bool Equals(Object programmerHandle)
        {
			bool result = false;

			// Null is unequal; the same instance is equal through the reference check in
			// base.Equals.
			if (Object.Equals(programmerHandle,null))
				result = false;
            else if (base.Equals(programmerHandle))
                result = true;
            else
            {
                ProgrammerHandle testHandle = (ProgrammerHandle)programmerHandle;
                if (this.ProgrammerType != testHandle.ProgrammerType)
                {
                    result = false;
                }
                else if (this.Properties.Count != testHandle.Properties.Count)
                {
                    result = false;
                }
                else
                {
                    // Counts already match, so finding each of this handle's values under the same
                    // key in the other proves both hold the same pairs; a missing key reads as
                    // null and differs from any non-null value.
                    result = true;
                    foreach (DictionaryEntry entry in this.Properties)
                    {
						if (testHandle.Properties[(string)entry.Key] != (string)entry.Value)
                        {
							result = false;
                            break;
                        }
                    }
                }    
            }

            return result;
		}

        public int ComputeSize()
		{
			int size = 0;
			// Adds up exactly what Serialize writes: version, type, and for each property a tagged
			// key plus an untagged value.
			size += CodedOutputStream.ComputeInt32Size(VersionField, CurrentVersion);
			size += CodedOutputStream.ComputeInt32Size(ProgrammerTypeField, (int)m_ProgrammerType);
			foreach (string key in m_Properties.Keys)
			{
				size += CodedOutputStream.ComputeStringSize(PropertiesField, key);
				size += CodedOutputStream.ComputeStringSizeWithoutTag(m_Properties[key]);
            }

			return size;
		}

		public void BeginDeserialize(CodedInputStream stream)
		{
			stream.BeginDeserialize(new DeserializeFieldHandler(DeserializeField));
		}

		public void DeserializeField(int fieldNumber, CodedInputStream stream)
		{
            if (m_Properties == null)
            {
                m_Properties = new StringDictionary();
            }
			switch (fieldNumber)
			{
				case VersionField:
					if (stream.ReadInt32() != CurrentVersion)
					{
						throw new VersionNotFoundException("ProgrammerHandle.DeserializeField: Version Mismatch");
					}
					break;
                case ProgrammerTypeField:
                    m_ProgrammerType = (ProgrammerType)stream.ReadInt32();
					break;
				case PropertiesField:
					// Reads the tagged key, then the untagged value that follows it, relying on
					// C#'s left-to-right argument evaluation. A repeated key makes
					// StringDictionary.Add throw.
					m_Properties.Add(stream.ReadString(), stream.ReadString());
					break;
				default:
					break;
			}
		}

		public void EndDeserialize()
		{}

		public void Serialize(CodedOutputStream stream)
		{
			stream.WriteInt32(VersionField, CurrentVersion);
			stream.WriteInt32(ProgrammerTypeField, (int)m_ProgrammerType);

			foreach (string key in m_Properties.Keys)
			{
				stream.WriteString(PropertiesField, key);
				// The value carries no tag, so a reader sees one field 3 per property and must
				// read both strings for it.
				stream.WriteStringwithoutTag(m_Properties[key]);
			}
		}
	}
}

using System;
using System.Globalization;
using System.Xml;
using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Stores the state data related to the self learning feature.
    /// </summary>
    public class SelfLearningBase : ISelfLearning, IGpbSerializable, IDisposable
    {
        /// <summary>
        /// Field number for field serialized.
        /// </summary>
        private const int SelfLearningField = 1;

        #region Private Variables

        /// <summary>
        /// Indicates the instrument this self learning state is associated with.
        /// </summary>
        private IAudiologyInstrument m_AudiologyInstrument = null;

        /// <summary>
        /// The amount of VC change that has been self learned.
        /// </summary>
        private double m_selfLearnedVC = 0;

        /// <summary>
        /// Indicates if self learning was applied for the memory.
        /// </summary>
        private bool m_selfLearningApplied = false;

        /// <summary>
        /// Indicates if self learning was unlearned for the memory.
        /// </summary>
        private bool m_selfLearningUnlearned = false;
        
        /// <summary>
        /// Indicates if the feedback data associated with the memory was invalid to calculate self learned result.
        /// </summary>
        private bool m_dataInvalid = false;

        /// <summary>
        /// Indicates if self learning triggered a response curve update.
        /// </summary>
        private bool m_responseModified = false;

        private bool m_suppressFiringResponseModifiedEvent = false;
        /// <summary>
        /// Stays -1 with the parameterless constructor until deserialization sets it.
        /// </summary>
        private int m_MemoryIndex = -1;
        private bool m_dataWasReadFromAid = false;
        private double m_LearnedVCforUI = 0;
        #endregion

        /// <summary>
        /// Constant indicating string to true. Used for serialization.
        /// </summary>
        private const string TRUE_STRING = "1";

        /// <summary>
        /// Constant indicating string to false. Used for serialization.
        /// </summary>
        private const string FALSE_STRING = "0";

        /// <summary>
        /// Constructor that allows caller to pass the audiology instrument using this self learning state.
        /// </summary>
        /// <param name="ai"></param>
        public SelfLearningBase(IAudiologyInstrument ai, int memoryIndex)
        {
            //make sure that the memory passed in is not null
            if (ai == null)
            {
                // A null instrument is rejected with ArgumentException, not ArgumentNullException.
                throw new ArgumentException("Trying to initialize self learning without specifying the associated instrument.");
            }
            this.m_MemoryIndex = memoryIndex;
            m_AudiologyInstrument = ai;
        }

        /// <summary>
        /// Leaves the instrument null and MemoryIndex -1; RemoveAppliedLearning on such an instance
        /// throws NullReferenceException.
        /// </summary>
        public SelfLearningBase()
        {
        }

        /// <summary>
        /// Raised when the self learning has changed.
        /// </summary>
        public event EventHandler SelfLearningChanged;

        /// <summary>
        /// Gets or sets the self learned VC.
        /// </summary>
        /// <value>
        /// The self learned VC.
        /// </value>
        public double SelfLearnedVC
        {
            get
            {
                return m_selfLearnedVC;
            }

            set
            {
                this.m_selfLearnedVC = value;
                // LearnedVCforUI is kept in step on every set. The event fires even when the value
                // is unchanged.
                this.LearnedVCforUI = value; // this is an old method used in CS4.0, hence aliasing the above variable
                FireSelfLearningChanged();
            }
        }

        public double LearnedVCforUI
        {
            get
            {
                return this.m_LearnedVCforUI;
            }

            set
            {
                // Rounds to an even dB value, with halves going to the even step count: 3 gives 4,
                // 5 gives 4, 7 gives 8, -3 gives -4.
                this.m_LearnedVCforUI = (int)Math.Round(value / 2) * 2;
            }
        }

        public double MockLearnedVCforUI
        {
            get
            {
                // Fixed values per memory index, unrelated to the learned state.
                switch (this.MemoryIndex)
                {
                    case 0:
                        return 2;
                    case 1:
                        return -2;
                    case 2:
                        return 4;
                    case 3:
                        return 2;
                    default:
                        return 0;
                }
            }
        }

        public bool DataWasReadFromAid
        {
            get
            {
                return this.m_dataWasReadFromAid;
            }
            set
            {
                this.m_dataWasReadFromAid = value;
            }
        }

        /// <summary>
        /// Gets or sets the self learning applied state.
        /// </summary>
        /// <value>
        /// The self learning applied state.
        /// </value>
        public bool SelfLearningApplied
        {
            get
            {
                return m_selfLearningApplied;
            }

            set
            {
                m_selfLearningApplied = value;
                FireSelfLearningChanged();
            }
        }

        /// <summary>
        /// Gets or sets the self learning unlearned state.
        /// </summary>
        /// <value>
        /// The self learning unlearned state.
        /// </value>
        public bool SelfLearningUnlearned
        {
            get
            {
                return m_selfLearningUnlearned;
            }

            set
            {
                // Unlike SelfLearnedVC and SelfLearningApplied, this setter and the ones below
                // raise no event.
                m_selfLearningUnlearned = value;
            }
        }

        /// <summary>
        /// Gets or sets the data invalid state.
        /// </summary>
        /// <value>
        /// The data invalid state.
        /// </value>
        public bool DataInvalid
        {
            get
            {
                return m_dataInvalid;
            }

            set
            {
                m_dataInvalid = value;
            }
        }

        /// <summary>
        /// Gets or sets the response modified.
        /// </summary>
        /// <value>
        /// The response modified.
        /// </value>
        public bool ResponseModified
        {
            get
            {
                return m_responseModified;
            }

            set
            {
                m_responseModified = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [suppress response modified event].
        /// </summary>
        /// <value>
        ///   <c>true</c> Supress event; otherwise, <c>false</c>.
        /// </value>
        public bool SuppressResponseModifiedEvent
        {
            get
            {
                return m_suppressFiringResponseModifiedEvent;
            }

            set
            {
                m_suppressFiringResponseModifiedEvent = value;
            }
        }


        /// <summary>
        /// Gets the memory index.
        /// </summary>
        /// <value>
        /// The memory index.
        /// </value>
        public int MemoryIndex
        {
            get
            {
                return this.m_MemoryIndex;
            }
        }


        /// <summary>
        /// Removes the self learned VC from volume control and band gains, and marks the SL
        /// state as unlearned.
        /// </summary>
        public void RemoveAppliedLearning()
        {
            // If an exception escapes the loop, suppression stays set and Unlearned is not marked.
            this.SuppressResponseModifiedEvent = true;

            IMemory getMem = m_AudiologyInstrument.GetMemory(this.m_MemoryIndex);

            // One transaction groups the changes to every channel.
            using (getMem.ParentInstrument.BeginAdjustmentChangeTransaction())
            {
                // we need to iterate over all channels
                for (int j = 0; j < getMem.Channels.Count; j++)
                {
                    // we need to iterate over all loudness adjustments
                    // for each channel
                    IAdjustment loud = getMem.Channels[j].Adjustments["GLoud"];
                    IAdjustment avg = getMem.Channels[j].Adjustments["GAverage"]; // can be NULL !!!
                    IAdjustment soft = getMem.Channels[j].Adjustments["GSoft"];

                    // GLoud and GSoft must exist, or this read throws NullReferenceException. The
                    // -1 for a missing GAverage is never written.
                    int loudTemPosition = loud.Position;
                    int avgTemPosition = (avg == null) ? -1 : avg.Position;
                    int softTemPosition = soft.Position;
                    // Two dB per step with half-to-even rounding, e.g. 6 gives 3 steps and 5 gives
                    // 2. All three curves shift by the same steps.
                    int adjPosition = (int)Math.Round(this.SelfLearnedVC / 2);

                    // Targets are computed once from the starting positions, so the repeated
                    // writes below all aim at the same values.
                    int newLoudPosition = loudTemPosition + adjPosition;
                    int newAvgPosition = avgTemPosition + adjPosition;
                    int newSoftPosition = softTemPosition + adjPosition;

                    // The targets are written several times in varying orders, always ending with
                    // loud; loud must remain the final write.
                    loud.Position = newLoudPosition;

                    if (avg != null)
                    {
                        avg.Position = newAvgPosition;
                    }

                    soft.Position = newSoftPosition;

                    if (avg != null)
                    {
                        loud.Position = newLoudPosition;
                        avg.Position = newAvgPosition;
                        soft.Position = newSoftPosition;
                    }

                    soft.Position = newSoftPosition;

                    if (avg != null)
                    {
                        avg.Position = newAvgPosition;
                    }

                    loud.Position = newLoudPosition; // Loud steps must be LAST!!! due to AdjachentChannelConstraint enforcement
                    if (avg != null)
                    {
                        soft.Position = newSoftPosition;
                        avg.Position = newAvgPosition;
                        loud.Position = newLoudPosition;
                    }
                }
            }
            // SelfLearningApplied is left as it is; only Unlearned is set.
            this.SelfLearningUnlearned = true;
            this.SuppressResponseModifiedEvent = false;
        }

        /// <summary>
        /// Serializes the object
        /// </summary>
        /// <returns></returns>
        public string SerializeStateData()
        {
            XmlDocument xmldoc = new XmlDocument();
            // Memory index 0 yields the element SectionMemory1SelfLearning; the string
            // deserializer looks it up by the same name.
            XmlElement xmlSLNode = xmldoc.CreateElement("SectionMemory" + (MemoryIndex + 1).ToString(CultureInfo.InvariantCulture) + "SelfLearning");

            // Six fields in fixed order, with booleans as "1" or "0" and numbers in invariant
            // culture, e.g. 0|2.5|0|1|1|0. The string deserializer reads them by position.
            string[] valueStrings = { m_MemoryIndex.ToString(CultureInfo.InvariantCulture),
                                      m_selfLearnedVC.ToString(CultureInfo.InvariantCulture),
                                      (m_dataInvalid == true)?TRUE_STRING:FALSE_STRING,
                                      (m_responseModified == true)?TRUE_STRING:FALSE_STRING,
                                      (m_selfLearningApplied == true)?TRUE_STRING:FALSE_STRING,
                                      (m_selfLearningUnlearned == true)?TRUE_STRING:FALSE_STRING                   
                                    };

            xmlSLNode.InnerXml = String.Join("|", valueStrings);

            return xmlSLNode.OuterXml;
        }

        /// <summary>
        /// Deserializes the data.
        /// </summary>
        /// <param name="serializedState">State of the serialized.</param>
        public void DeserializeStateData(string serializedState)
        {
            // An empty string changes nothing and raises no event; null throws
            // NullReferenceException.
            if (serializedState.Length > 0)
            {
                this.SuppressResponseModifiedEvent = true;
                XmlDocument doc = new XmlDocument();
                // External resources are not resolved while loading.
                doc.XmlResolver = null;
                doc.LoadXml(serializedState);
                // The element name comes from the current memory index, so state saved for another
                // memory is not found.
                XmlNodeList selfLearningNodes = doc.GetElementsByTagName("SectionMemory" + (m_MemoryIndex + 1).ToString(CultureInfo.InvariantCulture) + "SelfLearning");

                // Anything other than exactly one match leaves the fields unchanged, but the event
                // below still fires. Fewer than six fields throw IndexOutOfRangeException. Any
                // flag other than "1" reads as false.
                if (selfLearningNodes.Count == 1)
                {
                    string[] values = selfLearningNodes[0].InnerXml.Split('|');

                    m_MemoryIndex = Convert.ToInt32(values[0], CultureInfo.InvariantCulture);
                    // Goes through the setter, so LearnedVCforUI is updated and the event fires
                    // here as well.
                    SelfLearnedVC = Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
                    m_dataInvalid = (values[2] == TRUE_STRING) ? true : false;
                    m_responseModified = (values[3] == TRUE_STRING) ? true : false;
                    m_selfLearningApplied = (values[4] == TRUE_STRING) ? true : false;
                    m_selfLearningUnlearned = (values[5] == TRUE_STRING) ? true : false;
                }

                FireSelfLearningChanged();
                this.SuppressResponseModifiedEvent = false;
            }
        }

        /// <summary>
        /// Deserializes the data.
        /// </summary>
        /// <param name="storedStateData">The stored state data.</param>
        public void DeserializeStateData(ISelfLearning storedStateData)
        {
            // null is ignored without raising the event.
            if (storedStateData == null)
            {
                return;
            }

            this.SuppressResponseModifiedEvent = true;
            this.m_MemoryIndex = storedStateData.MemoryIndex;
            // The setter updates LearnedVCforUI and raises the event, which then fires again
            // below.
            this.SelfLearnedVC = storedStateData.SelfLearnedVC;
            this.m_dataInvalid = storedStateData.DataInvalid;
            this.m_responseModified = storedStateData.ResponseModified;
            this.m_selfLearningApplied = storedStateData.SelfLearningApplied;
            this.m_selfLearningUnlearned = storedStateData.SelfLearningUnlearned;

            FireSelfLearningChanged();
            this.SuppressResponseModifiedEvent = false;
        }

        #region IGpbSerializable Members

        /// <summary>
        /// Calculate the required save size of the file.
        /// </summary>
        /// <returns>the required bytes to save</returns>
        public int ComputeSize()
        {
            int size = 0;

            // Only the memory index carries a tag (field 1), and the other five values follow
            // untagged. ComputeSize, Serialize and DeserializeField must keep the same order.
            size += CodedOutputStream.ComputeInt32Size(1, this.m_MemoryIndex);
            size += CodedOutputStream.ComputeDoubleSizeWithoutTag(m_selfLearnedVC);
            size += CodedOutputStream.ComputeBoolSizeWithoutTag(this.m_dataInvalid);
            size += CodedOutputStream.ComputeBoolSizeWithoutTag(this.m_responseModified);
            size += CodedOutputStream.ComputeBoolSizeWithoutTag(this.m_selfLearningApplied);
            size += CodedOutputStream.ComputeBoolSizeWithoutTag(this.m_selfLearningUnlearned);

            return size;
        }

        /// <summary>
        /// Serializes to instrument into payload data.
        /// </summary>
        public void Serialize(CodedOutputStream stream)
        {
            // The literal 1 equals SelfLearningField, which DeserializeField expects.
            stream.WriteInt32(1, this.m_MemoryIndex);
            stream.WriteDoubleWithoutTag(this.m_selfLearnedVC);
            stream.WriteBoolWithoutTag(this.m_dataInvalid);
            stream.WriteBoolWithoutTag(this.m_responseModified);
            stream.WriteBoolWithoutTag(this.m_selfLearningApplied);
            stream.WriteBoolWithoutTag(this.m_selfLearningUnlearned);
        }

        /// <summary>
        /// Deserializes the Field
        /// </summary>
        /// <param name="fieldNumber">The field number to deserialize).</param>
        /// <param name="stream">The stream from which the data is read.</param>
        public void DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            switch (fieldNumber)
            {
                case SelfLearningField:
                    this.m_MemoryIndex = stream.ReadInt32();
                    // Read straight after the index without tags, mirroring Serialize.
                    // LearnedVCforUI and the event are bypassed here.
                    this.m_selfLearnedVC = stream.ReadDouble();
                    this.m_dataInvalid = stream.ReadBool();
                    this.m_responseModified = stream.ReadBool();
                    this.m_selfLearningApplied = stream.ReadBool();
                    this.m_selfLearningUnlearned = stream.ReadBool();
                    break;
                default:
                    // Any other field number aborts deserialization.
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, "An unknown Field value of {0} was encountered during deserialization of type {1}", fieldNumber, this.GetType()));
            }
        }

        /// <summary>
        /// Deserializes the nested fields.
        /// </summary>
        /// <param name="stream">The stream from which the data is read.</param>
        public void BeginDeserialize(CodedInputStream stream)
        {
            stream.BeginDeserialize(DeserializeField);
        }

        /// <summary>
        /// Ends the deserialization.
        /// </summary>
        public void EndDeserialize()
        {
            // do nothing
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Invokes listeners of self learning changed events.
        /// </summary>
        private void FireSelfLearningChanged()
        {
            if (SelfLearningChanged != null)
            {
                SelfLearningChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}

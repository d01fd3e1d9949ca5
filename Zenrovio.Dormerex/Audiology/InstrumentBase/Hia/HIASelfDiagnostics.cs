/*
 * Holds a hearing aid's baseline and self-diagnostic results and hands them out either from cached
 * session values or from the device's control memory. The two flags m_useSessionData and
 * m_needToReadFromAid choose the source on each property read. With session mode off and a pending
 * read, the first getter calls ReadDataFromAid, which loads the full set and clears the pending
 * flag, so later getters use the cache. The same values travel in two formats: a comma-separated
 * versioned string (Serialize / DeserializeInto) and a tagged field stream (IGpbSerializable).
 * Both loaders turn session mode back on, so loaded values are not overwritten by device reads.
 */
using System;
using System.Collections.Generic;
using S = Zenrovio.Dormerex.Engineering.Firmware;

using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class HIASelfDiagnostics : Zenrovio.Dormerex.Audiology.Instrument.ISelfDiagnostics, IGpbSerializable
    {
        //	These variables are part of the class interface
        private HIAInstrument m_instr;
        /// <summary>
        /// Same object as m_instr, cast to the engineering type; every control-memory read in this
        /// class goes through it. The cast in the constructor throws InvalidCastException if the
        /// instrument passed in is not an EngineeringInstrument.
        /// </summary>
        readonly private Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument m_ParentEngineeringInstrument;

        // Class Variables	
        private bool m_useSessionData; //	This flag is used for .Net to allow self diagnostics data to be used for live aid
        /// <summary>
        /// Only matters while m_useSessionData is false; ReadDataFromAid clears it after one full
        /// load, so a read request is served once.
        /// </summary>
        private bool m_needToReadFromAid; //	This flag is set by setting UseAidDataFlag = true.  In AudLib, we need to be able to check the results of a baseline test that has
        //	not been read from the session aid.  We could write serialization code to pass the data from the session aid into AudLib and back down again  
        //	but we decided instead to leverage the serialization code that already exists in the session aid.  So, instead of passing the data from the 
        //	session aid, we asked the session aid to read the data from the live aid.  
        private bool m_BaselineAttempted;
        private bool m_BaselineCaptured;
        private bool m_runningBaselineTask; // This flag is used to prevent read/write to aid when performing RESAT or Baseline Test (reading causes diagnostics to be marked as complete in AudLib
        private int m_BaselineFailureReason;
        private Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState m_DiagnosticsCompletedState = Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState.NotCompleted;
        private bool m_DiagnosticsPassed;
        private int m_CircuitPercentGood;
        private int m_ReceiverPercentGood;
        private int m_OmniMicPercentGood;
        private int m_DirMicPercentGood;
        private int m_NumberOfUserRuns;
        /// <summary>
        /// Becomes true only after a complete ReadDataFromAid pass or when a loaded value says so;
        /// the busy path in ReadDataFromAid leaves it unchanged.
        /// </summary>
        private bool m_DataReadFromLiveAid;

        // Serialization Variables
        private const int BaselineAttemptedField = 1;
        private const int BaselineCapturedField = 2;
        private const int BaselineFailureReasonField = 3;
        private const int DiagnosticsCompletedStateField = 4;
        private const int DiagnosticsPassedField = 5;
        private const int CircuitPercentGoodField = 6;
        private const int ReceiverPercentGoodField = 7;
        private const int OmniMicPercentGoodField = 8;
        private const int DirMicPercentGoodField = 9;
        private const int NumberOfUserRunsField = 10;
        private const int DataReadFromLiveAidField = 11;

		#region Construction and Deconstruction
		
		/// <summary>
		/// Starts in session mode with passing defaults: baseline attempted and captured,
		/// diagnostics passed and all four percentages at 100. Until data is loaded or read from
		/// the device, callers see a fully passing result.
		/// </summary>
		public HIASelfDiagnostics(HIAInstrument Inst)
        {
			// Public and Property Variables
			m_instr = Inst;
            m_ParentEngineeringInstrument = (Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument)Inst;
			
			// Private Instance Variables
			m_useSessionData = true;           
			m_needToReadFromAid = false;
            m_runningBaselineTask = false;
			
			// Private Serializable Instance Variables
			m_BaselineAttempted = true;
			m_BaselineCaptured = true;
			m_BaselineFailureReason = 0;
            m_DiagnosticsCompletedState = Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState.NotCompleted;
			m_DiagnosticsPassed = true;
			m_CircuitPercentGood = 100;
			m_ReceiverPercentGood = 100;
			m_OmniMicPercentGood = 100;
			m_DirMicPercentGood = 100;
			m_NumberOfUserRuns = 0;
            m_DataReadFromLiveAid = false;

		}
		
		#endregion

        #region HIASelfDiagonstics Public Properties

        /// <summary>
        /// Session mode returns the cache. If a device read is pending, the whole set is refreshed.
        /// Otherwise only this one parameter is re-read from control memory on every call.
        /// </summary>
        public bool BaselineAttempted
        {
            get
            {
                if (!m_useSessionData)
                {
                    if (m_needToReadFromAid)
                    {
                        ReadDataFromAid();
                    }
                    else
                    {
                        m_BaselineAttempted = (m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmBaselineAttempted) != 0);
                    }
                }

                return m_BaselineAttempted;
            }
        }

        public bool BaselineCaptured
        {
            get
            {
                if (!m_useSessionData)
                {
                    if (m_needToReadFromAid)
                    {
                        ReadDataFromAid();
                    }
                    else
                    {
                        // Reset first so a zero captured flag, or an attempted flag that is false,
                        // yields false. This uses the current m_BaselineAttempted field and does
                        // not re-read it, so reading BaselineAttempted first gives an up-to-date
                        // result, as Serialize does.
                        m_BaselineCaptured = false;
                        if (m_BaselineAttempted && (m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmBaselineCaptured) != 0))
                        {
                            m_BaselineCaptured = true;
                        }
                    }
                }

                return m_BaselineCaptured;
            }
        }

        public int BaselineFailureReason
        {
            get
            {
                if (!m_useSessionData)
                {
                    if (m_needToReadFromAid)
                    {
                        ReadDataFromAid();
                    }
                    else
                    {
                        // Read on every call when session mode is off and no full read is pending;
                        // the raw parameter value is cast to int.
                        m_BaselineFailureReason = (int)m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmBaselineFailureReason);
                    }
                }
                return m_BaselineFailureReason;
            }
        }

        /// <summary>
        /// Never touches the device, even with session mode off; it changes only through the
        /// setter, RunningBaselineTaskFlag, ReadDataFromAid or deserialization.
        /// </summary>
        public Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState DiagnosticsCompletedState
        {
            get
            {
                return m_DiagnosticsCompletedState;
            }
            set
            {
                m_DiagnosticsCompletedState = value;
            }
        }

        /// <summary>
        /// Unlike the three baseline getters, this and the getters below have no single-parameter
        /// read. With session mode off and no pending read they return whatever was last cached.
        /// </summary>
        public bool DiagnosticsPassed
        {
            get
            {
                if (!m_useSessionData)
                {
                    if (m_needToReadFromAid)
                    {
                        ReadDataFromAid();
                    }
                }
                return m_DiagnosticsPassed;
            }
        }

        public int CircuitPercentGood
        {
            get
            {
                if (!m_useSessionData)
                {
                    if (m_needToReadFromAid)
                    {
                        ReadDataFromAid();
                    }
                }
                return m_CircuitPercentGood;
            }
        }

        public int ReceiverPercentGood
        {
            get
            {
                if (!m_useSessionData)
                {
                    if (m_needToReadFromAid)
                    {
                        ReadDataFromAid();
                    }
                }
                return m_ReceiverPercentGood;
            }
        }

        public int OmniMicPercentGood
        {
            get
            {
                if (!m_useSessionData)
                {
                    if (m_needToReadFromAid)
                    {
                        ReadDataFromAid();
                    }
                }
                return m_OmniMicPercentGood;
            }
        }

        public int DirMicPercentGood
        {
            get
            {
                if (!m_useSessionData)
                {
                    if (m_needToReadFromAid)
                    {
                        ReadDataFromAid();
                    }
                }
                return m_DirMicPercentGood;
            }
        }
        public int NumberOfUserRuns
        {
            get
            {
                if (!m_useSessionData)
                {
                    if (m_needToReadFromAid)
                    {
                        ReadDataFromAid();
                    }
                }
                return m_NumberOfUserRuns;
            }
        }

        /// <summary>
        /// Pure accessor with no device read, so it reports whether the last load came from the
        /// device.
        /// </summary>
        public bool DataReadFromLiveAid
        {
            get
            {
                return m_DataReadFromLiveAid;
            }
        }

        // This flag is set to true when the data is serialized from the session aid.  
        public bool UseSessionFlag
        {
            get
            {
                return m_useSessionData;
            }
            // Setting false switches all getters to the device-backed paths; setting true freezes
            // them on cached values.
            set
            {
                m_useSessionData = value;
            }
        }

        // This flag is set to true to force the reading of self-diagnostic data from the aid.  This would have been used
        // by AudLib in pre-Coyote PC-Based fitting to choose which chamber volume was needed in RESAT mode. The coyote RESAT process
        // does not use Audlib to determine the chamber, the firmware does the work.
        public bool UseAidDataFlag
        {
            get
            {
                return m_needToReadFromAid;
            }
            set
            {
                // While a baseline task runs, requests to change the pending-read flag are
                // dropped, so a later getter cannot start a full device read in the middle of the
                // task.
                if (m_runningBaselineTask == false)
                {
                    m_needToReadFromAid = value;
                }
                else
                {
                    // The value is discarded. With session mode off, this getter still re-reads
                    // the attempted parameter, or does a full load if a read was already pending;
                    // in session mode it does nothing.
                    bool ignore = BaselineAttempted;
                }
            }
        }
        // This flag is used to prevent read/write to aid when performing RESAT or Baseline Test (reading causes diagnostics to be marked as complete in AudLib
        // Uses must explicitly use the command button on the Diagnostics form to read data after a baseline diagnostic test is performed.
        public bool RunningBaselineTaskFlag
        {
            get
            {
                return m_runningBaselineTask;
            }
            set
            {
                // Any assignment, true or false, demotes a BaselineCompleted state to
                // BaselineNotCompleted. Other states are left as they are.
                m_runningBaselineTask = value;
                if (m_DiagnosticsCompletedState == Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState.BaselineCompleted)
                {
                    m_DiagnosticsCompletedState = Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState.BaselineNotCompleted;
                }
            }
        }
        #endregion

        #region Aid Data and String Serialization

        [global::System.Reflection.Obfuscation(Exclude = true)]
        void ReadDataFromAid()
        {
            // If the firmware busy flag is set, the flags are cleared, session data is
            // selected and no parameters are read from the device.
            if (m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmBusyFlag) != 0)
            {
                // In the busy case the failure reason, run count and percentages keep their
                // previous values. Because session mode is turned on, later getters do not retry
                // the device until UseSessionFlag is set false again.
                m_needToReadFromAid = false;
                m_useSessionData = true;
                m_BaselineAttempted = false;
                m_BaselineCaptured = false;
                m_DiagnosticsCompletedState = Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState.NotCompleted;
                m_DiagnosticsPassed = false;
                return;
            }
            // Attempted is read first because the captured result is gated on it. For example,
            // attempted 0 with captured 1 still gives captured false.
            m_BaselineAttempted = (m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmBaselineAttempted) != 0);
            m_BaselineCaptured = false;
            if (m_BaselineAttempted && (m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmBaselineCaptured) != 0))
            {
                m_BaselineCaptured = true;
            }
            m_BaselineFailureReason = (int)m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmBaselineFailureReason);
            // A nonzero parameter gives BaselineCompleted and zero gives Unknown, not
            // NotCompleted, so a successful read of an incomplete test is told apart from the
            // constructor default.
            m_DiagnosticsCompletedState = m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmDiagnosticsCompleted) != 0
                ? Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState.BaselineCompleted
                : Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState.Unknown;
            m_NumberOfUserRuns = (int)m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmDiagnosticsRunCount);
			
			// Diagnostics Passed if it has Captured a Baseline and we have run the diagnostics
			m_DiagnosticsPassed = false;
            // Everything is zeroed before the gate. Unless a baseline was captured and diagnostics
            // completed, the result is passed false with all percentages at 0, and none of these
            // parameters is read.
            m_CircuitPercentGood = 0;
			m_ReceiverPercentGood = 0;
			m_OmniMicPercentGood = 0;
			m_DirMicPercentGood = 0;
			if (m_BaselineCaptured && (m_DiagnosticsCompletedState == Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState.BaselineCompleted))
			{
				m_DiagnosticsPassed = (m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmDiagnosticsPerformedSinceLastPower) != 0);
                
                // Circuit result is pass/fail only: any nonzero value maps to 100 and zero to 0,
                // while the other three percentages are passed through as read.
                m_CircuitPercentGood = (m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmCircuitPassFail) != 0)
                    ? 100 : 0; //Should return 0/100

                m_ReceiverPercentGood = (int)m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmReceiverPercentGood);
				m_OmniMicPercentGood = (int)m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmMicPercentGood);
				m_DirMicPercentGood = (int)m_ParentEngineeringInstrument.GetParamValue(S.Memory.MemoryTypeID.ControlMemory, S.ParamIdentifier.cmDirMicPercentGood);
			}
			// Clearing the pending flag makes later getters return this cache instead of reloading
			// the full set.
			m_needToReadFromAid = false;
            m_DataReadFromLiveAid = true;
        }

        /// <summary>
        /// Writes the version, then eleven values in field-number order, each followed by a comma.
        /// The values come through the public getters, so with session mode off this can trigger a
        /// device read.
        /// </summary>
        public string Serialize()
        {
            // Version 2 writes DiagnosticsCompletedState as the enum's integer. Version 1 strings
            // held a boolean there, which DeserializeInto still accepts.
            int version = 2;
            List<string> serialVars = new List<string>(20);

            // Version
            serialVars.Add(version.ToString(System.Globalization.CultureInfo.InvariantCulture));

            //	These are only available if m_useAidData is false, otherwise, they JIT read
            serialVars.Add(BaselineAttempted.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Comes after BaselineAttempted so that its gate uses the freshly read attempted
            // value.
            serialVars.Add(BaselineCaptured.ToString(System.Globalization.CultureInfo.InvariantCulture));
            serialVars.Add(BaselineFailureReason.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // The enum is written as its integer value, which DeserializeInto casts straight back.
            serialVars.Add(((int)DiagnosticsCompletedState).ToString(System.Globalization.CultureInfo.InvariantCulture));
            serialVars.Add(DiagnosticsPassed.ToString(System.Globalization.CultureInfo.InvariantCulture));
            serialVars.Add(CircuitPercentGood.ToString(System.Globalization.CultureInfo.InvariantCulture));
            serialVars.Add(ReceiverPercentGood.ToString(System.Globalization.CultureInfo.InvariantCulture));
            serialVars.Add(OmniMicPercentGood.ToString(System.Globalization.CultureInfo.InvariantCulture));
            serialVars.Add(DirMicPercentGood.ToString(System.Globalization.CultureInfo.InvariantCulture));
            serialVars.Add(NumberOfUserRuns.ToString(System.Globalization.CultureInfo.InvariantCulture));
            serialVars.Add(DataReadFromLiveAid.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // Concatenating onto null yields just the right-hand string, so no leading separator
            // appears. Every value gets a trailing comma, giving for example
            // "2,True,True,0,...,False," with an empty element after the last comma when split.
            string retString = null;
            foreach (string serialVar in serialVars)
            {
                retString += serialVar + ",";
            }

            return retString;
        }

        /// <summary>
        /// Parses a string from Serialize back into the fields, picking the layout from element 0.
        /// Booleans go through Convert.ToBoolean, which accepts the "True"/"False" text that
        /// bool.ToString produces.
        /// </summary>
        public void DeserializeInto(string serializedData)
        {
            // Because of the trailing comma, the array has one more element than there are values,
            // and the last element is an empty string.
            string[] vars = serializedData.Split(new char[] { ',' });
            string versionStr = vars[0];
            // Only the exact text "1" selects the old layout; any other version string, including
            // "2", is parsed as version 2.
            if (versionStr == "1")
            {
                // V1
                m_BaselineAttempted = Convert.ToBoolean(vars[BaselineAttemptedField], System.Globalization.CultureInfo.InvariantCulture);
                m_BaselineCaptured = Convert.ToBoolean(vars[BaselineCapturedField], System.Globalization.CultureInfo.InvariantCulture);
                m_BaselineFailureReason = Convert.ToInt32(vars[BaselineFailureReasonField], System.Globalization.CultureInfo.InvariantCulture);
                // Version 1 stored completion as a boolean: true becomes BaselineCompleted, false
                // becomes NotCompleted.
                m_DiagnosticsCompletedState = Convert.ToBoolean(vars[DiagnosticsCompletedStateField], System.Globalization.CultureInfo.InvariantCulture)
                    ? Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState.BaselineCompleted
                    : Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState.NotCompleted;
                m_DiagnosticsPassed = Convert.ToBoolean(vars[DiagnosticsPassedField], System.Globalization.CultureInfo.InvariantCulture);
                m_CircuitPercentGood = Convert.ToInt32(vars[CircuitPercentGoodField], System.Globalization.CultureInfo.InvariantCulture);
                m_ReceiverPercentGood = Convert.ToInt32(vars[ReceiverPercentGoodField], System.Globalization.CultureInfo.InvariantCulture);
                m_OmniMicPercentGood = Convert.ToInt32(vars[OmniMicPercentGoodField], System.Globalization.CultureInfo.InvariantCulture);
                m_DirMicPercentGood = Convert.ToInt32(vars[DirMicPercentGoodField], System.Globalization.CultureInfo.InvariantCulture);
                m_NumberOfUserRuns = Convert.ToInt32(vars[NumberOfUserRunsField], System.Globalization.CultureInfo.InvariantCulture);
                // A version 1 string may lack the live-aid value. With ten values plus the version
                // and trailing comma, the split gives 12 elements and element 11 is empty, so the
                // flag defaults to false; a string with no trailing comma and only 11 elements
                // fails the length test.
                if (vars.Length >= 12 && 
                    (vars[DataReadFromLiveAidField] != null) && 
                    (vars[DataReadFromLiveAidField] != String.Empty))
                {
                    m_DataReadFromLiveAid = Convert.ToBoolean(vars[DataReadFromLiveAidField], System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    m_DataReadFromLiveAid = false;
                }
            }
            else
            {
                //V2 - DiagnosticsCompletedState updated from a bool to a enum type that allows 
                //     the reporting of when a baseline diagnostic test was completed.

                m_BaselineAttempted = Convert.ToBoolean(vars[BaselineAttemptedField], System.Globalization.CultureInfo.InvariantCulture);
                m_BaselineCaptured = Convert.ToBoolean(vars[BaselineCapturedField], System.Globalization.CultureInfo.InvariantCulture);
                m_BaselineFailureReason = Convert.ToInt32(vars[BaselineFailureReasonField], System.Globalization.CultureInfo.InvariantCulture);
                // The integer is cast directly to the enum, so a stored number with no named
                // member is kept as is.
                m_DiagnosticsCompletedState = (Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState)Convert.ToInt32(vars[DiagnosticsCompletedStateField], System.Globalization.CultureInfo.InvariantCulture);
                m_DiagnosticsPassed = Convert.ToBoolean(vars[DiagnosticsPassedField], System.Globalization.CultureInfo.InvariantCulture);
                m_CircuitPercentGood = Convert.ToInt32(vars[CircuitPercentGoodField], System.Globalization.CultureInfo.InvariantCulture);
                m_ReceiverPercentGood = Convert.ToInt32(vars[ReceiverPercentGoodField], System.Globalization.CultureInfo.InvariantCulture);
                m_OmniMicPercentGood = Convert.ToInt32(vars[OmniMicPercentGoodField], System.Globalization.CultureInfo.InvariantCulture);
                m_DirMicPercentGood = Convert.ToInt32(vars[DirMicPercentGoodField], System.Globalization.CultureInfo.InvariantCulture);
                m_NumberOfUserRuns = Convert.ToInt32(vars[NumberOfUserRunsField], System.Globalization.CultureInfo.InvariantCulture);
                // Version 2 requires element 11. A shorter string makes this indexing throw
                // IndexOutOfRangeException, and an empty element makes Convert.ToBoolean throw
                // FormatException.
                m_DataReadFromLiveAid = Convert.ToBoolean(vars[DataReadFromLiveAidField], System.Globalization.CultureInfo.InvariantCulture);

            }
            // These are only available from session aid
            m_useSessionData = true;
        }
        #endregion

        #region IGpbSerializable Members

        /// <summary>
        /// Hands DeserializeField to the stream as a per-field callback. EndDeserialize then turns
        /// session mode on.
        /// </summary>
        public void BeginDeserialize(CodedInputStream stream)
        {
            stream.BeginDeserialize(DeserializeField);
        }

        /// <summary>
        /// Sums the encoded size of the same eleven fields, read through the same getters as
        /// Serialize(CodedOutputStream), so the size matches what is written when the values do not
        /// change between the two calls.
        /// </summary>
        public int ComputeSize()
        {
            int size = 0;

            size += CodedOutputStream.ComputeBoolSize(BaselineAttemptedField, BaselineAttempted);
            size += CodedOutputStream.ComputeBoolSize(BaselineCapturedField, BaselineCaptured);
            size += CodedOutputStream.ComputeInt32Size(BaselineFailureReasonField, BaselineFailureReason);
            size += CodedOutputStream.ComputeInt32Size(DiagnosticsCompletedStateField, (int)DiagnosticsCompletedState);
            size += CodedOutputStream.ComputeBoolSize(DiagnosticsPassedField, DiagnosticsPassed);
            size += CodedOutputStream.ComputeInt32Size(CircuitPercentGoodField, CircuitPercentGood);
            size += CodedOutputStream.ComputeInt32Size(ReceiverPercentGoodField, ReceiverPercentGood);
            size += CodedOutputStream.ComputeInt32Size(OmniMicPercentGoodField, OmniMicPercentGood);
            size += CodedOutputStream.ComputeInt32Size(DirMicPercentGoodField, DirMicPercentGood);
            size += CodedOutputStream.ComputeInt32Size(NumberOfUserRunsField, NumberOfUserRuns);
            size += CodedOutputStream.ComputeBoolSize(DataReadFromLiveAidField, DataReadFromLiveAid);

            return size;
        }

        /// <summary>
        /// Sets one field per tag. A tag with no case is not read here, and fields missing from the
        /// stream keep their current values.
        /// </summary>
        public void DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            switch (fieldNumber)
            {
                case BaselineAttemptedField:
                    {
                        m_BaselineAttempted = stream.ReadBool();
                        break;
                    }
                case BaselineCapturedField:
                    {
                        m_BaselineCaptured = stream.ReadBool();
                        break;
                    }
                case BaselineFailureReasonField:
                    {
                        m_BaselineFailureReason = stream.ReadInt32();
                        break;
                    }
                case DiagnosticsCompletedStateField:
                    {
                        // Stored integer cast straight to the enum, as in the version 2 string
                        // layout.
                        m_DiagnosticsCompletedState = (Zenrovio.Dormerex.Audiology.Instrument.DiagnosticsCompletedState)stream.ReadInt32();
                        break;
                    }
                case DiagnosticsPassedField:
                    {
                        m_DiagnosticsPassed = stream.ReadBool();
                        break;
                    }
                case CircuitPercentGoodField:
                    {
                        m_CircuitPercentGood = stream.ReadInt32();
                        break;
                    }
                case ReceiverPercentGoodField:
                    {
                        m_ReceiverPercentGood = stream.ReadInt32();
                        break;
                    }
                case OmniMicPercentGoodField:
                    {
                        m_OmniMicPercentGood = stream.ReadInt32();
                        break;
                    }
                case DirMicPercentGoodField:
                    {
                        m_DirMicPercentGood = stream.ReadInt32();
                        break;
                    }
                case NumberOfUserRunsField:
                    {
                        m_NumberOfUserRuns = stream.ReadInt32();
                        break;
                    }
                case DataReadFromLiveAidField:
                    {
                        m_DataReadFromLiveAid = stream.ReadBool();
                        break;
                    }
            }

        }

        /// <summary>
        /// After stream loading, getters serve the loaded values rather than device memory.
        /// </summary>
        public void EndDeserialize()
        {
            m_useSessionData = true;
        }


        /// <summary>
        /// Writes every field in tag order through the public getters, so with session mode off and
        /// a pending read, the first call loads the full set from the device before anything is
        /// written.
        /// </summary>
        public void Serialize(CodedOutputStream stream)
        {
            stream.WriteBool(BaselineAttemptedField, BaselineAttempted);
            stream.WriteBool(BaselineCapturedField, BaselineCaptured);
            stream.WriteInt32(BaselineFailureReasonField, BaselineFailureReason);
            stream.WriteInt32(DiagnosticsCompletedStateField, (int)DiagnosticsCompletedState);
            stream.WriteBool(DiagnosticsPassedField, DiagnosticsPassed);
            stream.WriteInt32(CircuitPercentGoodField, CircuitPercentGood);
            stream.WriteInt32(ReceiverPercentGoodField, ReceiverPercentGood);
            stream.WriteInt32(OmniMicPercentGoodField, OmniMicPercentGood);
            stream.WriteInt32(DirMicPercentGoodField, DirMicPercentGood);
            stream.WriteInt32(NumberOfUserRunsField, NumberOfUserRuns);
            stream.WriteBool(DataReadFromLiveAidField, DataReadFromLiveAid);
        }

        #endregion

    }
}

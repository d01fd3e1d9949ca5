using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Self-diagnostics results and flags; serialized as a string or through IGpbSerializable.
    /// </summary>
    public interface ISelfDiagnostics : IGpbSerializable
    {
        /// <summary>
        /// Specifies whether the baseline was attempted for the instrument
        /// </summary>
        bool BaselineAttempted { get; }

        /// <summary>
        /// Specifies whether the baseline was captured in the instrument
        /// </summary>
        bool BaselineCaptured { get; }

        /// <summary>
        /// Specifies the reason for the failure of baseline
        /// </summary>
        int BaselineFailureReason { get; }

        /// <summary>
        /// How much to update: neither (0), parameter display (1), or parameters and contralateral display (2)?
        /// </summary>
        DiagnosticsCompletedState DiagnosticsCompletedState { get; set; }

        /// <summary>
        /// Specifies whether the latest self diagnostics has passed or not.
        /// </summary>
        bool DiagnosticsPassed { get; }

        /// <summary>
        /// Specifies the percent passed for the circuit
        /// </summary>
        int CircuitPercentGood { get; }

        /// <summary>
        /// Specifies the percent passed for the receiver
        /// </summary>
        int ReceiverPercentGood { get; }

        /// <summary>
        /// Specifies the percent passed for the omni mic
        /// </summary>
        int OmniMicPercentGood { get; }

        /// <summary>
        /// Specifies the percent passed for the dir mic.
        /// </summary>
        int DirMicPercentGood { get; }

        /// <summary>
        /// Specifies the number of self diagnostics attempts by the user
        /// </summary>
        int NumberOfUserRuns { get; }

        /// <summary>
        /// Readonly property to indicate if the SelfDiagnostics data is read from Aid
        /// </summary>
        bool DataReadFromLiveAid { get; }

        /// <summary>
        /// Indicates whether we can use session variable (if any) or not in order to determine whether or not to show the when self diagnostics has passed 
        /// during a session. This property is relevant when we are dealing with live aid and offline session.
        /// </summary>
        bool UseSessionFlag { get; set; }

        /// <summary>
        /// Indicates whether we can use the diagnostics data which is read from Aid or not. This value is relevant when we read the self diagnostics 
        /// data from Aid only.
        /// </summary>
        bool UseAidDataFlag { get; set; }

        /// <summary>
        /// When baseline task is not empty, true, otherwise, false.
        /// </summary>
        bool RunningBaselineTaskFlag { get; set; }

        #region Serialization methods
        /// <summary>
        /// Serialize stores the state as a string; DeserializeInto loads it back into this object.
        /// </summary>
        string Serialize();
        void DeserializeInto(string serializedData);
        #endregion
    }
}

namespace Zenrovio.Dormerex.Audiology.Definition
{
    using System;

    /// <summary>
    /// Every member except None is a distinct power of two, so several calibrations can be combined
    /// with bitwise OR. For example, InputStage | OutputStage gives 3. A new member must use the
    /// next unused power of two, which is 128.
    /// </summary>
    [Flags]
    public enum CalibrationType
    {
        /// <summary>
        /// Initial value until specific calibration is selected
        /// </summary>
        None = 0,

        /// <summary>
        /// Input stage calibration based on computed RTSGain in processed MAP
        /// </summary>
        InputStage = 1,

        /// <summary>
        /// Output stage calibration based on computed RTSGain in processed MAP
        /// </summary>
        OutputStage = 2,

        /// <summary>
        /// Directional compensation calibration based on computed RTSGain in processed MAP and calculations from M = Delta V - Delta Peak
        /// in Directional Settings Form.
        /// </summary>
        DirectionalCompensation = 4,

        /// <summary>
        /// Artifact Cancellation calibration based on computed values in Directional Settings Form
        /// </summary>
        ArtifactCancelationCalibration = 8,


        /// <summary>
        /// Manual calibration determined by user based on analyzer readings
        /// </summary>
        ManualCalibration = 16,

        /// <summary>
        /// Dual Omni Channel Shift Applied To Aid
        /// </summary>
        DualOmniMismatch = 32,

        /// <summary>
        /// The MAP has been adjusted to match CTE-2 measurements of sound pressure level in the output.
        /// </summary>
        RealEarMeasurmentCalibrated = 64,
        InputStageCalibration = InputStage,
        OutputStageCalibration = OutputStage,
        ArtifactCancellation = ArtifactCancelationCalibration,
        DualOmniCalibration = DualOmniMismatch,
        RealEarMeasurement = RealEarMeasurmentCalibrated,

        /// <summary>
        /// Calibrations the Tatra instrument reads from its calibration parameters (bits clear of those above).
        /// </summary>
        Engineering = 1048576,
        Receiver = 2097152,
        Transducer = 4194304,
        RIC = 8388608,
        Debug = 16777216,
        PRISM = 33554432,
        PinnaCompensation = 67108864,
    }
}

using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Microphone mode of a memory; Unknown is the first and default value.
    /// </summary>
    public enum MicMode
    {
        Unknown,
        Omni,
        Directional,
        Binaural,
        // The modes the HIA memories and adjustments read and set; Undefined is Unknown.
        Normal,
        Monomic,
        Telecoil,
        TelecoilMicMuted,
        TinnitusMicMuted,
        ConsolidatedPhoneStreaming,
        DAIOnly,
        StaticMicMute,
        StaticMicUnmute,
        WIDZ,
        Undefined = Unknown
    }

    /// <summary>
    /// A maximum output adjustment interface
    /// </summary>
    public interface IMaxOutputAdjustment : IChannelAdjustment, IAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        /// <summary>
        /// Returns whether if position is in OCL+ or Peak Clipping region per OCL+ and ultimate MPO parameters
        /// </summary>
        bool IsInPeakClippingZone { get; }

        /// <summary>
        /// Returns whether position is in OCLP-only region per OCL+ (not peak clipping!)
        /// </summary>
        bool IsInOCLPlusZone { get; }

        /// <summary>
        /// The max position of OCL+ -- you'll only get an OCLP position above this position for static fast acting compression secondary attack.
        /// </summary>
        int MaxOCLPlusPosition { get; }

        /// <summary>
        /// The max position of OCL (without OCLP) -- you'll only get an OCLP position above this position for static fast acting compression secondary attack.
        /// </summary>
        int MaxOCLPosition { get; }

        /// <summary>
        /// Call if the instrument's ultimate OCLP or MPO value changes (against the MDA).
        /// </summary>
        void RefreshForOCLPlusChange();
    }
}

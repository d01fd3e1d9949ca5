using System;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface to internal indicator adjustment
    /// </summary>
    public interface IIndicator : IUpDownAdjustment, IToolTipAdjustment
    {
        /// <summary>
        /// The Changed events let the UI refresh availability, sound files, level text and the
        /// voice state.
        /// </summary>
        event EventHandler IndicatorAvailableChanged;
        event EventHandler WaveFileStringChanged;
        event EventHandler LevelPerformanceStringChanged;
        event EventHandler IsVoiceChanged;

        /// <summary>
        /// Sub-adjustments that control the indicator's enable, level, frequency and alert.
        /// </summary>
        IAdjustment Enable { get; }
        IAdjustment Level { get; }
        IAdjustment Frequency { get; }
        IAdjustment Alert { get; }

        /// <summary>
        /// Level performance text; changes raise LevelPerformanceStringChanged.
        /// </summary>
        string LevelPerformanceString { get; }

        bool IsSpeechAvailable { get; }

        /// <summary>
        /// Read-only property that is evaluated at runtime to determine if indicator should be visible. 
        /// This property assumes that the indicator is in a visible state (not hidden). However, because of issues with 
        /// end use features such as tele-programming, the indicator may need to hidden explictly.
        /// Its location is only made VISIBLE in the user form. Please use the interface IPresentation to correctly outline UI visibility which piggies 
        /// off this property
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Identity and group used to look up this indicator.
        /// </summary>
        IndicatorID ID { get; }

        IndicatorGroupType Group { get; }

        /// <summary>
        /// Voice and chimes flags describe how the indicator is played.
        /// </summary>
        bool IsVoice { get; }

        bool IsChimes { get; set; }

        /// <summary>
        /// Result of CalculateAvailableStateAndEnabledPosition; changes raise
        /// IndicatorAvailableChanged.
        /// </summary>
        bool IsIndicatorAvailable { get; }

        /// <summary>
        /// When true, the position should not be changed by hand.
        /// </summary>
        bool PreventManualChanges { get; }

        /// <summary>
        /// DHA: 2914 Refactored indicators
        /// Return an array of chimes, speech or phrase filenames
        /// </summary>
        string WaveFileString { get; }

        /// <summary>
        /// DHA: 2914 Refactored indicators
        /// Return an array of chimes, speech or phrase filenames
        /// </summary>
        string WaveFileKey { get; }

        /// <summary>
        /// Read only property for whether or not an alert should be played before the indicator. If an alert entry is not defined in the JSON, then this value will be false
        /// </summary>
        bool PlayAnAlertBeforeIndicator { get; }

        /// <summary>
        /// Read only property for whether or not an alert should be played after the indicator. If an alert entry it not defined in the JSON, then this value will be false
        /// </summary>
        bool PlayAnAlertAfterIndicator { get; }

        /// <summary>
        /// Alert sound file before the indicator -  meant to be played before indicator is played
        /// </summary>
        string PreAlertCueFileKey { get; }

        /// <summary>
        /// Alert sound file after the indicator - meant to be played after indicator is played
        /// </summary>
        string PostAlertCueFileKey { get; }

        /// <summary>
        /// Write-only; must be set before code relies on instrument context.
        /// </summary>
        IAudiologyInstrument AudiologyInstrument { set; }

        /// <summary>
        /// Resets the IndicatorAdjustment to default values
        /// </summary>
        void Reset();

        /// <summary>
        /// Recalculate the indicator available state. If true, then the indicator is in an enabled state, else it is not.
        /// This accounts for a change in the Indicator State Filter to expose and limit indicator availability to better
        /// suit situations for a client.
        /// </summary>
        /// <param name="setEnabledPositionAlso">set the enabled position too</param>
        void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup);
    }
}

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Contract for an external user control; the Is...Enabled flags report which functions the
    /// control currently performs, while CouldTinnitusLevelControlBeEnabled reports whether
    /// tinnitus could be assigned.
    /// </summary>
    public interface IExternalUserControl : IUserControlEnabledAdjustment, IAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        #region Properties

        bool IsTinnitusLevelControlEnabled { get; }
        bool IsBalanceControlEnabled { get; }
        bool IsMuteToggleEnabled { get; }
        bool CouldTinnitusLevelControlBeEnabled { get; }

        /// <summary>
        /// Indicates that this external user control triggers the user-visisble volume indicators (audible when changed).
        /// </summary>
        bool TriggersVolumeIndicators { get; }

        #endregion // Properties
    }
}

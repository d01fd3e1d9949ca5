/*
 * Fixed adjustment named TruLinkEnabled with a single-point taper at 0.0 and the single
 * performance string "On". It reports itself as a user control that enables volume and memory
 * control but no ear-level, tinnitus, balance, mute or volume-indicator features. Every position,
 * enable, taper and sync hook is overridden with an empty body, so nothing passing through those
 * paths reaches parameters or the enabled state.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIATruLinkEnabled : HIAInstrumentAdjustmentBase, IUserControlEnabledAdjustment, IExternalUserControl
    {
        public HIATruLinkEnabled()
        {
            m_name = "TruLinkEnabled";
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Discrete; }
        }

        public override string[] PerformanceStringList
        {
            // A new one-element array is returned on each read, so changes a caller makes to it
            // are not kept.
            get { return new string[] { "On" }; }
        }

        #region IUserControlEnabledAdjustment Members


        public virtual bool IsVolumeControlEnabled
        {
            get { return true; }
        }

        public virtual bool IsMemoryEnabled
        {          
            get { return true; }
        }

        public virtual bool IsEarLevelControl
        {
            get { return false; }
        }

        public virtual bool IsTinnitusLevelControlEnabled
        {
            get { return false; }
        }

        public virtual bool IsBalanceControlEnabled
        {
            get { return false; }
        }

        public virtual bool IsMuteToggleEnabled
        {
            get { return false; }
        }


        #endregion

        #region IExternalUserControl Members

        public virtual bool CouldTinnitusLevelControlBeEnabled
        {
            get { return false; }
        }

        public bool TriggersVolumeIndicators
        {
            get { return false; }
        }

        #endregion


        protected override void OnParentSet()
        {
            // With only one taper point, index 0 is the sole valid position and maps to 0.0.
            m_taper = new Taper(new double[] { 0.0 });
            m_performanceString = PerformanceStringList[0];
        }
        protected override void OnPositionChangeAttempted(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }


        /// <summary>
        /// Left empty, so the base enabled state is never changed through this override.
        /// </summary>
        protected override void SetEnabled(bool isEnabled)
        {
        }

        protected override void OnTaperChanged(EventArgs e)
        {
        }

        protected override void OnIsMinChanged(EventArgs e)
        {
        }

        protected override void OnRecalculateIsMax()
        {
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        { 
        }
	}
}

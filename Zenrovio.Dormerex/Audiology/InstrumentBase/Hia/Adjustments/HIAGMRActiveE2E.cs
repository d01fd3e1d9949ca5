using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Memory-control activity toggle across both ears. It can only be on when the memory toggle is
    /// shared and some memory uses an automatic environment.
    /// </summary>
    public class HIAGMRActiveE2E : HIAInstrumentAdjustmentBase, ISetEnablePropertyExternally
    {
        public HIAGMRActiveE2E()
        {
            m_name = "GMRActiveE2E";
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Discrete; }
        }

        private bool OnSync;

        public virtual void SetPositionBasedOnOtherAdjustments()
        {
            var userControlManager = ParentInstrument.UserControlManager;

            // The position is only recomputed when memory change is enabled. The enabled state is
            // refreshed either way.
            if (userControlManager.IsMemoryChangeEnabled)
            {
                var userControlToggles = userControlManager.IsE2EMemoryEnabled;
                var memoryHasAutoEnv = ParentInstrument.Memories.Any(memory => memory.MemoryEnvironment.IsAutomaticMemoryEnvironment());

                //GMR Active is set to Off if the Memory group toggle is On, and not in an Auto Environment mem
                Position = (userControlToggles && memoryHasAutoEnv) ? 1 : 0;
            }

            UpdateEnabledState();
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)ParentInstrument).TaperLookup.GetAdjustmentTaper(Name);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            try
            {
                OnSync = true;

                double value = Value;
                double engVal = ((HIAInstrument)ParentInstrument).GetParamValue(MemoryTypeID.USER_MASK_DISABLE, ParamIdentifier.MaskDisableSwitch);
                int audPos = Position;
                int engPos = Taper.FindPositionForValue(engVal);

                //GMR Active should always be off if pos = 0 (tapers would never be aligned in this case). This is because it can only be set on if the Memory group is toggled on.
                // If the memory group isn't on, then current pos must then be 0.
                // For CS tests, there should be a case where certain memories are set to MusicEnv, so the position must take this into account and be set off

                if (engPos == 1)
                {
                    // A firmware value of on is treated as off when no memory has an automatic
                    // environment, so audPos and engPos can differ here.
                    var memoryHasAutoEnv = ParentInstrument.Memories.Any(memory => memory.MemoryEnvironment.IsAutomaticMemoryEnvironment());
                    if (!memoryHasAutoEnv)
                    {
                        engPos = 0;
                    }                   
                }

                if (audPos == engPos)
                {
                    if (!trusted && value != engVal)
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(audPos, engPos, engPos));
                }
                else
                {
                    if (trusted)
                    {
                        SetPositionInternallyWithoutParameterChanges(engPos);
                    }
                    else
                        SetPositionInternally(engPos);
                }

                // The enabled state is refreshed inside the sync window, so the pair-address check
                // does not disable it.
                UpdateEnabledState();

                CalculateAndSetPerformanceString(engPos);
            }
            finally
            {
                OnSync = false;
            }
           
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (!OnSync && !ParentInstrument.IsE2EPairAddressValid() && e.NewPosition == 1)
            {
                e.NewPosition = e.OldPosition;
                this.SetEnabled(false);
                return;
            }

            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (!OnSync && !ParentInstrument.IsE2EPairAddressValid() && e.NewPosition == 1)
            {
                e.NewPosition = e.OldPosition;
                this.SetEnabled(false);
                return;
            }

            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // A user switching from off to on is refused when no memory has an automatic
            // environment. The position reverts to 0 and nothing is written.
            if (!OnSync && e.NewPosition == 1 && e.OldPosition == 0)
            {
                var memoryHasAutoEnv = ParentInstrument.Memories.Any(memory => memory.MemoryEnvironment.IsAutomaticMemoryEnvironment());
                if (!memoryHasAutoEnv)
                {
                    e.NewPosition = 0;
                    return;
                }
            }          

            double newValue = Taper[e.NewPosition];

            //you can actually get onto here now, so long as memory usage changes
            //everything happens OK, so long as you are in memory mode group
            //this is a little overkill it might want simplifying
            
            bool isMemoryToggleOn = ParentInstrument.UserControlManager.IsE2EMemoryEnabled;
            
            // Zero is not written while the shared memory toggle is on. Any nonzero value is
            // always written.
            if (newValue != 0 || isMemoryToggleOn != true)
                ((HIAInstrument)ParentInstrument).SetParamValue(MemoryTypeID.USER_MASK_DISABLE, ParamIdentifier.MaskDisableSwitch, newValue);

            UpdateEnabledState();
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            //GMR check box needs to change if the memory box is clicked, does not need to happen the other way around
            if (e.NewPosition == 1)
            {
                foreach (IGestureE2EAdjustment gestureE2E in ParentInstrument.UserControlManager.GestureAdjustments
                    .Where(gesture => gesture.PositionAsUserControlFunction.IsMemoryChange() && gesture.E2EAdjustment != null)
                    .Select(gesture => gesture.E2EAdjustment))
                {
                    gestureE2E.Position = e.NewPosition;
                }
            }
        }

        protected virtual void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }

        protected override void SetEnabled(bool isEnabled)
        {
            if (!OnSync && !ParentInstrument.IsE2EPairAddressValid())
            {
                base.SetEnabled(false);
                return;
            }

            base.SetEnabled(isEnabled);
        }

        public virtual void UpdateEnabledState()
        {
            var memoryWithAutoEnv = ParentInstrument.Memories.Any(memory => memory.MemoryEnvironment.IsAutomaticMemoryEnvironment());
            // The control stays enabled while it is on, so the user can always turn it off.
            this.SetEnabled(Position == 1 | memoryWithAutoEnv);
        }

        public void Enable(bool enable)
        {
            this.SetEnabled(enable);
        }
    }
}

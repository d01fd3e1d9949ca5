/*
 * Maps one firmware parameter of the parent memory onto a taper of positions, the parameter being
 * chosen through ParamIdentifier. The taper is fetched by adjustment name when the parent is set.
 * Syncing reads the parameter back and moves to the nearest taper position. Position changes write
 * the taper value to the parameter, refresh the performance string and notify the memory's
 * FrequencyTranslation. Subclasses assign ParamIdentifier and may override the two ChangeThings
 * hooks.
 */
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAFrequencyTranslationBase : HIAMemoryAdjustmentBase
    {
        #region Constructors
        protected HIAFrequencyTranslationBase()
        {
            // Stays InvalidParameter unless a subclass assigns the real parameter before any read
            // or write.
            ParamIdentifier = ParamIdentifier.InvalidParameter;
        }
        #endregion

        #region NamedProperties

        protected ParamIdentifier ParamIdentifier { get; set; }

        #region IAdjustment Members

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.ReadWrite; }
        }

        #endregion

        #endregion

        #region Adjustment Members - Called from base class



        protected override void OnParentSet()
        {
            // The taper is looked up by m_name, so the name must already be set when the parent is
            // attached.
            this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)this.ParentMemory.ParentInstrument;
            // Get the parameter of additional frequency adaptation that is 
            // responsible for this adjustment
            MemoryTypeID hiaMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
            // Value is captured before any change so it can be compared with the firmware value
            // below.
            double currentValue = Value;
            double instrumentParameter = hiaInstrument.GetParamValue(hiaMemory, ParamIdentifier);
            int currentPosition = this.Position;
            int newNearestPosition = this.Taper.FindNearestPositionForValue(instrumentParameter);
            if (currentPosition != newNearestPosition)
            {
                // An untrusted sync goes through SetPositionInternally, which leads to the
                // parameter being rewritten. A trusted sync only moves the position and refreshes
                // the displayed string.
                if (!trusted)
                {
                    SetPositionInternally(newNearestPosition);
                }
                else
                {
                    SetPositionInternallyWithoutParameterChanges(newNearestPosition);
                    CalculateAndSetPerformanceString(newNearestPosition);
                }
            }
            else if (!trusted && currentValue != instrumentParameter)
            {
                // The position already matches but the stored value differs from the taper value,
                // for example a value between taper points. Rewriting the value at the same
                // position snaps the firmware back onto the taper.
                OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, newNearestPosition, newNearestPosition));
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
            // The position is stored after this adjustment's own parameter is written and before
            // other adjustments are updated, so the hook for other adjustments sees the new
            // position.
            base.m_position = e.NewPosition;
            this.ChangeThingsThatAffectOtherAdjustments(e);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Writes m_taper[e.NewPosition] to ParamIdentifier in the memory's firmware memory. It
        /// then updates the performance string and notifies frequency translation, in that order.
        /// </summary>
        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {

            HIAInstrument instrument = (HIAInstrument)this.ParentMemory.ParentInstrument;
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
            double keyValue = this.m_taper[e.NewPosition];
            instrument.SetParamValue(firmwareMemory, this.ParamIdentifier, keyValue);

            CalculateAndSetPerformanceString(e.NewPosition);

            this.OnFrequencyTranslationChanged();
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            // The string list is built once per instance from the taper and then indexed by
            // position, so every position must have an entry.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)this.m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.m_taper);
                m_performanceListFilled = true;
            }
            base.SetPerformanceString(m_performanceStringList[position]);

        }

        /// <summary>
        /// This hook is empty by default and runs only for external position changes.
        /// </summary>
        protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }


        protected void OnFrequencyTranslationChanged()
        {
            // Both nulls are skipped. A non-null FrequencyTranslation must be the concrete
            // FrequencyTranslation type or the cast throws.
            if (ParentMemory != null && ParentMemory.FrequencyTranslation != null)
            {
                ((FrequencyTranslation)ParentMemory.FrequencyTranslation).OnFrequencyTranslationChanged();
            }
        }

        #endregion
    }
}

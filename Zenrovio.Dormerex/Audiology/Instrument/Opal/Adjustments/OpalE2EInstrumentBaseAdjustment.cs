/*
 * Moves an ear-to-ear adjustment between instrument parameter values and positions through a taper
 * that maps each position to a value. Derived constructors choose ParameterType, ParamIdentifier
 * and, optionally, ChildAdjustmentName. System adjustments read and write one
 * FactoryThenUserMemory parameter. MemorySpecific adjustments read from the first non-telephone
 * memory and write to every memory. While it applies a value read from the instrument, a sync sets
 * m_syncingAdjustment so that ChangeThingsThatAffectMyself skips its pairing-address veto. Each
 * applied position also refreshes the performance string from a list that is filled once and
 * indexed by position.
 */
using System;
using FirmwareEnums = Zenrovio.Dormerex.Engineering.FirmwareEnums;
using DORMEREXInstrument = Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrument;
using DORMEREXInstrumentAdjustmentBase = Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.HIAInstrumentAdjustmentBase;
using DORMEREXAdjustmentBase = Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.HIAAdjustmentBase;
using Params = Zenrovio.Dormerex.Engineering.Firmware;
using Memory = Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    public abstract class OpalE2EInstrumentBaseAdjustment : DORMEREXInstrumentAdjustmentBase, IEarToEar
    {
        /// <summary>
        /// True only while a sync from parameters is applying a position. During that time
        /// ChangeThingsThatAffectMyself skips the pairing-address check, so values read back from
        /// the instrument are not refused.
        /// </summary>
        protected bool m_syncingAdjustment;
        private bool m_SupressChildAdjustmentChanges;
        protected ParameterType ParameterType
        {
            get;
            set;
        }

        protected Params.ParamIdentifier ParamIdentifier
        {
            get;
            set;
        }

        protected string ChildAdjustmentName
        {
            get;
            set;
        }

        public bool SupressChildAdjustmentChanges
        {
            get { return m_SupressChildAdjustmentChanges; }
            set { m_SupressChildAdjustmentChanges = value; }
        }

        /// <summary>
        /// Indexed by IMemory.MemoryIndex, so memory 0 uses AverageMemoryNormalUserMemory and
        /// memory 4 uses TelephoneUserMemory. Memory indexes must stay below the six entries.
        /// </summary>
        private Memory.MemoryTypeID[] _memorySpecificMemoryTypes = new Memory.MemoryTypeID[] {
                Memory.MemoryTypeID.AverageMemoryNormalUserMemory,
                Memory.MemoryTypeID.AverageMemoryRecoveryUserMemory,
                Memory.MemoryTypeID.AverageMemoryEmergencyUserMemory,
                Memory.MemoryTypeID.FactoryLowGainUserMemory,
                Memory.MemoryTypeID.TelephoneUserMemory,
                Memory.MemoryTypeID.FactoryLowGainUserMemoryMemories1Through4
        };

        #region AdjustmentBase Members

        public override Zenrovio.Dormerex.Audiology.AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.InstrumentAdjustmentType; }
        }

        /// <summary>
        /// The taper is looked up by m_name, which the derived constructors set, so the name must
        /// be assigned before the parent is set.
        /// </summary>
        protected override void OnParentSet() {
            m_taper = ((DORMEREXInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var opal = (DORMEREXInstrument)ParentInstrument;
            var workingValue = Value;
            var parameterValueOrWhatever = 0.0; // this is getting the parameter value of the first wireless-enabled memory. If there is no memory with wireless enabled, our button shouldn't even be present.
            int newPosition, oldPosition;
            switch (ParameterType)
            {
                case ParameterType.System:
                    newPosition = GetAdjustmentPositionFromParameters();
                    break;
                case ParameterType.MemorySpecific:
                    // Memory environments come from the fitting MDA. The first memory that is not
                    // Telephone1 becomes the source of the position.
                    int indexOfFirstMemoryWithAuthorityToChangeMemories = -1;
                    foreach (IMemory memory in base.ParentInstrument.GetAllMemories())
                    {
                        // find the first memory outside the telephone environment
                        if (((IFittingMdaV1)base.ParentInstrument.FittingMDA).GetMemoryEnvironment(memory.MemoryIndex) != MemoryEnvironment.Telephone1)
                        {
                            indexOfFirstMemoryWithAuthorityToChangeMemories = memory.MemoryIndex;
                            break;
                        }
                    }
                    if (indexOfFirstMemoryWithAuthorityToChangeMemories == -1)
                    {
                        throw new ApplicationException("Couldn't find a memory that had wireless enabled for sync purposes");
                    }
                    parameterValueOrWhatever = opal.GetParamValue(_memorySpecificMemoryTypes[indexOfFirstMemoryWithAuthorityToChangeMemories], ParamIdentifier);
                    // The nearest taper position absorbs stored values that do not sit exactly on
                    // the taper.
                    newPosition = Taper.FindNearestPositionForValue(parameterValueOrWhatever);
                    break;
                default:
                    throw new ApplicationException("Unhandled parameter type " + ParameterType + " passed to onSync");
            }

            oldPosition = Position;
            // When the position is unchanged, a trusted sync stops here. An untrusted sync
            // re-applies the position only when Value differs from the value read. For System that
            // comparison is made against 0.0, because only the MemorySpecific branch assigns the
            // read value.
            if (oldPosition == newPosition)
            {
                if (!trusted)
                {
                    if (workingValue != parameterValueOrWhatever)
                    {
                        // The flag is set before OnSetPositionInternally so the pairing veto is
                        // bypassed. The finally block clears it even if writing the parameters
                        // throws.
                        m_syncingAdjustment = true;
                        try
                        {
                            OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                        }
                        finally
                        {
                            m_syncingAdjustment = false;
                        }
                    }
                }

                return; //If nothing changed, return out.
            }

            if (trusted)
            {
                // A trusted sync only moves the position and refreshes the performance string. It
                // writes no parameters back.
                base.SetPositionInternallyWithoutParameterChanges(newPosition);
                CalculateAndSetPerformanceString(newPosition);
            }
            else
            {
                // An untrusted sync routes the new position through SetPositionInternally under
                // the same flag, so the pairing veto is skipped.
                m_syncingAdjustment = true;

                try
                {
                    SetPositionInternally(newPosition);
                }
                finally
                {
                    m_syncingAdjustment = false;
                }
            }
        }

        /// <summary>
        /// Internal changes update only this adjustment's own parameters. External changes also run
        /// the hook for other adjustments.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            // This runs after the self update, so overrides see e.NewPosition as the pairing veto
            // left it.
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        #endregion

        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var opal = (DORMEREXInstrument)ParentInstrument;
            var identity = opal.IdentityMDA;
            System.Version firmwareVersion = ParentInstrument.GetFirmwareVersion();
            //NPE check to prevent crashes on pmr
            bool isFirmwareVersionnullOrMajorZero=false;
            // A missing firmware version, or a major version of 0, turns off the veto below. Such
            // instruments accept changes without a valid pair address.
            if (firmwareVersion == null || firmwareVersion.Major == 0)
            {
                isFirmwareVersionnullOrMajorZero=true;
            }
            // Outside a sync, with a real firmware version and no valid ear-to-ear pair address,
            // the change is refused by restoring the old position. For example, a move from 0 to 1
            // stays at 0.
            if (!m_syncingAdjustment && !opal.IsE2EPairAddressValid()&&!isFirmwareVersionnullOrMajorZero)
            {
                e.NewPosition = e.OldPosition;
                return;
            }

            // Reaching position 1 enables the adjustment. No position disables it here.
            if (e.NewPosition == 1)
            {
                SetEnabled(true);
            }

            double newValue = m_taper[e.NewPosition];
            switch (ParameterType)
            {

                case ParameterType.MemorySpecific:
                    // Every memory is written. At position 1, non-telephone memories get
                    // m_taper[1] and Telephone1 memories get m_taper[0]. At any other position,
                    // all memories get m_taper[0].
                    foreach (IMemory memory in opal.GetAllMemories())
                    {
                        if (e.NewPosition == 1 && memory.MemoryEnvironment != Zenrovio.Dormerex.Audiology.MemoryEnvironment.Telephone1)
                        {
                            newValue = m_taper[1];
                        }
                        else
                        {
                            newValue = m_taper[0];
                        }

                        opal.SetParamValue(_memorySpecificMemoryTypes[memory.MemoryIndex], ParamIdentifier, newValue);
                    }
                    break;
                case ParameterType.System:
                    SetParametersBasedOnPosition(e.NewPosition);
                    break;
                default:
                    throw new ApplicationException("Unhandled parameter type " + ParameterType + " passed to ChangeThings");
            }
            // Runs on every accepted change, after the parameters have been written.
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected virtual int GetAdjustmentPositionFromParameters()
        {
            // Reads the single system-wide value. SetParametersBasedOnPosition writes to the same
            // memory type, so a value round-trips through the taper.
            double adjustmentValue = ((DORMEREXInstrument)ParentInstrument).GetParamValue(Memory.MemoryTypeID.FactoryThenUserMemory, ParamIdentifier);
            var position = Taper.FindNearestPositionForValue(adjustmentValue);
            return position;
        }

        protected virtual void SetParametersBasedOnPosition(int position)
        {
            var parameters = (DORMEREXInstrument)ParentInstrument;
            double parameterValue = m_taper[position];
            parameters.SetParamValue(Memory.MemoryTypeID.FactoryThenUserMemory, ParamIdentifier, parameterValue);
        }

        protected virtual void CalculateAndSetPerformanceString(int position)
        {
            // The list is built from the taper once and then reused. Positions index it directly,
            // so it must cover every taper position.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((DORMEREXInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }

       /// <summary>
       /// Empty here. Overrides add effects on other adjustments, and these run only for external
       /// changes.
       /// </summary>
       protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
       {
       }

       /// <summary>
       /// Returns -1 when there is no child name, or when the named adjustment is missing or not a
       /// DORMEREXAdjustmentBase.
       /// </summary>
       public int ChildAdjustmentPosition()
       {
           if (!string.IsNullOrEmpty(ChildAdjustmentName))
           {
               var childAdjustment = ParentInstrument.Adjustments[ChildAdjustmentName] as DORMEREXAdjustmentBase;
               if (childAdjustment != null)
               {
                   return childAdjustment.EarToEarPsuedoChildAdjustmentPosition();
               }
           }
           return -1;
       }

       /// <summary>
       /// Uses the same lookup as ChildAdjustmentPosition. Returns false when no child name is set
       /// or the adjustment found is not a DORMEREXAdjustmentBase.
       /// </summary>
       public bool ChildAdjustmentEnabled()
       {
           if (!string.IsNullOrEmpty(ChildAdjustmentName))
           {
               var childAdjustment = ParentInstrument.Adjustments[ChildAdjustmentName] as DORMEREXAdjustmentBase;
               if (childAdjustment != null)
               {
                   return childAdjustment.Enabled;
               }
           }
           return false;
       }

       /// <summary>
       /// Disable and Enable only toggle the enabled state. They change no parameter and no
       /// position.
       /// </summary>
       public void Disable()
       {
           SetEnabled(false);
       }

       public void Enable()
       {
           SetEnabled(true);
       }
    }
}

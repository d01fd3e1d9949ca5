namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using System;
    using Zenrovio.Dormerex.Audiology;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;
    using Zenrovio.Dormerex.Engineering.Instrument;

    /// <summary>
    /// Follow-up reminder interval. Its position comes from the fitting MDA's ReminderDateInterval,
    /// and it is stored on the device as a usage-hour target: average daily hours times interval
    /// days.
    /// </summary>
    public class TatraReminderDateIntervalAdjustment : HIAReminderDateIntervalAdjustment
    {
        #region Constructors

        public TatraReminderDateIntervalAdjustment()
            : base()
        { }

        #endregion Constructors

        #region Properties

        public DateTime ReminderDate
        {
            get { return m_reminderIntervalDate; }
            set { m_reminderIntervalDate = value; }
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.UpDown; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// when syncronizing from the firmware. in default case it will
        /// take the current value and place it if we are not trusted
        /// otherwise we will move and lock the value into place without notifying anyone
        /// about the change.
        /// </summary>
        /// <param name="trusted"></param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument inst = (HIAInstrument)this.ParentInstrument;
            FittingMdaBase fittingMda = (FittingMdaBase)this.ParentInstrument.FittingMDA;

            int presentPosition = Position;
            double parameterValue = inst.GetParamValue(MemoryTypeID.MTID_SOC, ParamIdentifier.INDUCTIVE_CONTROL_TIMEOUT_TARGET);
            
            // Firmware stores 65535 to mean no reminder. It is mapped to 0 here, so it is not
            // compared as a real target.
            if (parameterValue == PARAMETER_VALUE_FOR_NO_REMINDER)
            {
                // This usage value is stored in firmware when the maximum duration selected
                // and it bypass % listening time to remind
                parameterValue = 0;
            }
            
            // get the position from the fitting MDA.
            int reminderPosition = fittingMda.ReminderDateInterval;

            double positionValueInFirmwareUnits = LookUpTaperValueFromPosition(reminderPosition);

            // Example: 12 h/day average times 14 days (position 2) gives a target of 168.
            double calcParameterValue = (this.CalculateAverageDailyUsageInHoursPerDay()
                                         * positionValueInFirmwareUnits);

            // this must be zero and not max value
            if (calcParameterValue == 0)
            {
                // A computed target of zero stays zero. This keeps the comparison with the
                // firmware value, whose no-reminder value is mapped to 0 above, in the same units.
                calcParameterValue = 0;
            }

            if (presentPosition == reminderPosition)
            {
                // if we are pushing the values down then we need to throw the event as though the value has been changed.
                if (false == trusted
                    &&
                    parameterValue != calcParameterValue)
                {
                    // we need to say that the Firmware value has changed.
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(
                        presentPosition,
                        reminderPosition,
                        reminderPosition));
                }
            }
            else if (trusted)
            {
                SetPositionInternallyWithoutParameterChanges(reminderPosition);

                // A trusted sync moves to the MDA position, so the cumulative usage counters are
                // restarted from their firmware defaults.
                ResetFollowUpTimeDataParameters(inst);

                CalculateAndSetPerformanceString(reminderPosition);
            }
            else
            {
                // otherwise use standard position set.
                SetPositionInternally(reminderPosition);
            }
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        /// <summary>
        /// Static lookup method which converts the value stored in the fitting MDA as ReminderDateInterval
        /// to a value which can be used to set the IntelliVent ON Cumulative Time Target parameter in the
        /// firmware.
        /// </summary>
        /// <param name="currentPosition">
        /// Current position of the ReminderDateInterval.  The ReminderDateInterval of ReminderDateInterval
        /// is obtainable via the fitting MDA interface.
        /// </param>
        /// <returns>
        /// The firmware unit based value which corresponds to the currently displayed ReminderDateInteval.
        /// </returns>
        private static int LookUpTaperValueFromPosition(int currentPosition)
        {
            // Positions 4 to 9 are month counts and the rest are day counts. Positions outside 0
            // to 10 throw IndexOutOfRangeException.
            int[] reminderCumulativeHoursTaper = 
                {
                    0,      // position 0, days
                    7,      // position 1, days
                    14,     // position 2, days
                    21,     // position 3, days
                    1,      // position 4, months
                    2,      // position 5, months
                    3,      // position 6, months
                    4,      // position 7, months
                    6,      // position 8, months
                    11,     // position 9, months
                    365     // position 10, days
                };

            // Month positions are converted to days from today's date, so the result varies with
            // the calendar. For example, 1 month from 31 January gives 28 or 29 days.
            if (currentPosition == 4 || currentPosition == 5 || currentPosition == 6 || currentPosition == 7 || currentPosition == 8 || currentPosition == 9)
            {
                // lets get today's date
                DateTime today = DateTime.Now;
                
                // now lets get the reminder date for the applicable position
                DateTime reminderDateForSelectedMonth = today.AddMonths(reminderCumulativeHoursTaper[currentPosition]);

                // now lets subtract today date from reminder date so that the remainder remains as per Audiologist's selection
                TimeSpan monthsNumberOfDays = reminderDateForSelectedMonth.Subtract(today);

                return monthsNumberOfDays.Days;
            }
            else 
            {
                return reminderCumulativeHoursTaper[currentPosition];
            }
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument inst = (HIAInstrument)this.ParentInstrument;

            int currentSelectedPositionInMDA = e.NewPosition;
            // Zero days means the reminder is off.
            int currentSelectedDaysInMDA = LookUpTaperValueFromPosition(currentSelectedPositionInMDA);

            // set the value on the firmware

            double daysInFirmwareUnits = (this.CalculateAverageDailyUsageInHoursPerDay()
                             * currentSelectedDaysInMDA);

            // this is a special case
            if (daysInFirmwareUnits == 0)
            {
                // A zero target is written to firmware as 65535, the no-reminder value.
                daysInFirmwareUnits = PARAMETER_VALUE_FOR_NO_REMINDER;
            }

            inst.SetParamValue(MemoryTypeID.MTID_SOC, ParamIdentifier.INDUCTIVE_CONTROL_TIMEOUT_TARGET, daysInFirmwareUnits);

            // Ensure the reset follow up time data parameters get reset
            // If we are off we need to reset the cumulative data
            ResetFollowUpTimeDataParameters(inst);

            // MinValue clears the reminder date. Passing zero days would also clear it, so off is
            // set to MinValue explicitly.
            if (currentSelectedDaysInMDA > 0)
            {
                (this.m_parentInstrument as HIAInstrument).SetReminderDate(DateTime.Now.AddDays(currentSelectedDaysInMDA));
            }
            else
            {   // Datalog Notifications - Reminder Date keeps getting cleared
                // Only way to clear the Reminder Date is to set it to DateTime.MinValue.
                // By setting it to TimeSpan.FromDays(0) we will also cause the Reminder Date to get cleared!
                (this.m_parentInstrument as HIAInstrument).SetReminderDate(DateTime.MinValue);
            }

            FittingMdaBase fittingMda = (FittingMdaBase)this.ParentInstrument.FittingMDA;

            ReminderDateInterval tmpreminderInterval = (ReminderDateInterval)(currentSelectedPositionInMDA);
            // The position is round-tripped through the ReminderDateInterval enum before being
            // stored back in the MDA.
            fittingMda.ReminderDateInterval = (int)tmpreminderInterval;

            // Set the performance string
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Reset the follow up time /cumulative various time data parameters.
        /// </summary>
        /// <param name="hiaInstrument"> Instrument on which these parameters are to be reset.</param>
        private static void ResetFollowUpTimeDataParameters(HIAInstrument hiaInstrument)
        {
            // The default values come from the firmware data. They are written into RTC memory,
            // which returns each counter to its starting value.
            EngineeringInstrument engInst = (EngineeringInstrument)hiaInstrument;
            double dethrButtonCumulative = engInst.FirmwareData.GetDefaultValue(ParamSetType.ALL, ParamIdentifier.DETHRBUTTON_CUMULATIVE, 0);
            double memoryDetectionCumulative = engInst.FirmwareData.GetDefaultValue(ParamSetType.ALL, ParamIdentifier.MEMORY_DETECTION_CUMULATIVE, 0);
            double inductionCycleCumulative = engInst.FirmwareData.GetDefaultValue(ParamSetType.ALL, ParamIdentifier.INDUCTION_CYCLE_CUMULATIVE, 0);
            double lastAvgClassCumulativeNoise = engInst.FirmwareData.GetDefaultValue(ParamSetType.ALL, ParamIdentifier.LAST_AVG_CLASS_CUMULATIVE_NOISE, 0);
            double lastAvgClassCumulativeSpeech = engInst.FirmwareData.GetDefaultValue(ParamSetType.ALL, ParamIdentifier.LAST_AVG_CLASS_CUMULATIVE_SPEECH, 0);

            hiaInstrument.SetParamValue(MemoryTypeID.MTID_RTC_MEMORY, ParamIdentifier.DETHRBUTTON_CUMULATIVE, dethrButtonCumulative);
            hiaInstrument.SetParamValue(MemoryTypeID.MTID_RTC_MEMORY, ParamIdentifier.MEMORY_DETECTION_CUMULATIVE, memoryDetectionCumulative);
            hiaInstrument.SetParamValue(MemoryTypeID.MTID_RTC_MEMORY, ParamIdentifier.INDUCTION_CYCLE_CUMULATIVE, inductionCycleCumulative);
            hiaInstrument.SetParamValue(MemoryTypeID.MTID_RTC_MEMORY, ParamIdentifier.LAST_AVG_CLASS_CUMULATIVE_NOISE, lastAvgClassCumulativeNoise);
            hiaInstrument.SetParamValue(MemoryTypeID.MTID_RTC_MEMORY, ParamIdentifier.LAST_AVG_CLASS_CUMULATIVE_SPEECH, lastAvgClassCumulativeSpeech);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (this.ParentInstrument.Adjustments.ContainsKey("ReminderBeepTonesEnabled"))
            {
                // Reminder beep tones follow the interval: on for any nonzero position, off at
                // position 0.
                if (e.NewPosition != 0)
                {
                    this.ParentInstrument.Adjustments["ReminderBeepTonesEnabled"].Position = 1;
                }
                else
                {
                    this.ParentInstrument.Adjustments["ReminderBeepTonesEnabled"].Position = 0;
                }
            }

            if (this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Indicator_ReminderDateInterval))
            {   // Date reminder indicator shows green but should ignore pediatric setting.
                // We are also getting this bug fixed in more ways then one to ensure we handle all 
                // the places this can cause a problem.
                (this.ParentInstrument.IndicatorMgr.Indicators[IndicatorID.Reminder] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(
                    (this.ParentInstrument.FittingMDA as IFittingMdaV1).PediatricGroup);
            }
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            // Set the performance string
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// Average daily usage in whole hours, with a default of 12. The datalog value is used only
        /// when the log spans more than 24 hours, covers more than 20 hours, and reports a positive
        /// average.
        /// </summary>
        private int CalculateAverageDailyUsageInHoursPerDay()
        {
            const int HOURS_PER_DAY = 12;

            const int MINIMUM_HOURS_REQUIRED = 20;

            int avg = HOURS_PER_DAY;

            // We should ask the instrument for a datalog not the firmware datalogging system.
            IDataLogV1 datalog = this.ParentInstrument.ConstructDataLog(false) as IDataLogV1;

            if (datalog != null)
            {
                TimeSpan totalCaluclationDuration = datalog.EndDate.Subtract(datalog.StartDate);

                if (totalCaluclationDuration.TotalHours > 24)
                {
                    if (datalog.TimeSpan.TotalHours > MINIMUM_HOURS_REQUIRED)
                    {
                        if (datalog.AverageDailyUsageInHoursPerDay.TotalHours > 0)
                        {
                            // Convert.ToInt32 rounds half to even, so 2.5 h becomes 2.
                            avg = Convert.ToInt32(datalog.AverageDailyUsageInHoursPerDay.TotalHours);
                        }
                    }
                }
            }

            return avg;
        }
        #endregion Methods

        #region Fields

        /// <summary>
        /// Date of the reminder interval.
        /// </summary>
        protected DateTime m_reminderIntervalDate = DateTime.MinValue;

        private const int DEFAULT_HOURS_PER_DAY = 12;
        private const int MINIMUM_HOURS_REQUIRED = 20;
        private const double PARAMETER_VALUE_FOR_NO_REMINDER = 65535;

        #endregion Fields

    }
}

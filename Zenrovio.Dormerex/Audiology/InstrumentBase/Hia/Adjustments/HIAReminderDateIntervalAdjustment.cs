namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using System;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    /// <summary>
    /// Provide the functionality for the Reminder Date Interval adjustment screen item for Hia instruments
    /// </summary>
    public class HIAReminderDateIntervalAdjustment : HIAInstrumentAdjustmentBase
    {
        #region member vars

        /// <summary>
        /// The default number of hours of use per day upon which the usage is based is 12
        /// </summary>
        private const int DEFAULT_HOURS_PER_DAY = 12;

        /// <summary>
        /// The minimum hours required to calculate the usage reminder date
        /// </summary>
        private const int MINIMUM_HOURS_REQUIRED = 20;

        /// <summary>
        /// in the firmware the value for the follow-up time set to 0 viz. no reminder results in a parameter value of 65535seconds
        /// </summary>
        private const double PARAMETER_VALUE_FOR_NO_REMINDER = 65535;

        protected DateTime m_reminderIntervalDate = DateTime.MinValue;

        #endregion member vars

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="HIAReminderDateIntervalAdjustment"/> class.
        /// </summary>
        public HIAReminderDateIntervalAdjustment()
        {
            this.m_name = "ReminderDateInterval";
            this.m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HIAReminderDateInterval);
            this.m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HIAReminderDateInterval);
            this.m_undoTextType = UndoTextType.Position;
        }

        #endregion ctor

        /// <summary>
        /// Gets or sets the reminder date.
        /// </summary>
        /// <value>The reminder date.</value>
        public DateTime ReminderDate
        {
            get
            {
                return this.m_reminderIntervalDate;
            }

            set
            {
                this.m_reminderIntervalDate = value;
            }
        }

        /// <summary>
        /// Gets the adjustment type.
        /// </summary>
        /// <value>The type of the adjustment.</value>
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Global; }
        }

        /// <summary>
        /// Called when [sync position with parameters].
        /// </summary>
        /// <param name="trusted">if set to <c>true</c> [trusted].</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = (HIAInstrument)this.ParentInstrument;
            FittingMdaBase fittingMda = this.ParentInstrument.FittingMDA as FittingMdaBase;

            // Firmware is 65535 for OFF reminder date
            int currentPosition = this.Position;
            // The firmware stores 65535 to mean "no reminder", the value a computed follow-up time
            // of 0 is mapped to below, so the two are compared as they are.
            double reminderDateIntervalParameter = instrument.GetParamValue(MemoryTypeID.FollowUpTime, ParamIdentifier.FollowUpTime);

            int fittingMdaPosition = fittingMda.ReminderDateInterval;

            // Despite the variable name, the looked-up value is a number of days; positions 4 to 9
            // are months converted to days from today, so the result can vary by a day or so with
            // the current date.
            double fittingMdaPositionInHours = LookUpTaperValueFromPosition(fittingMdaPosition);
            // Follow-up time is days multiplied by average daily hours of use, e.g. 14 days at the
            // default 12 hours per day gives 168 hours.
            double fittingMdaFollowUpTime = this.CalculateAverageDailyUsageInHoursPerDay() * fittingMdaPositionInHours;

            // A zero product only arises from the Off position, since the daily usage is always
            // positive, and it is written to firmware as the 65535 sentinel.
            if (fittingMdaFollowUpTime == 0)
            {
                fittingMdaFollowUpTime = PARAMETER_VALUE_FOR_NO_REMINDER;
            }

            // Same position but a different firmware value means the usage average or month length
            // changed, so untrusted syncs rewrite the parameters for the unchanged position.
            if (currentPosition == fittingMdaPosition)
            {
                if (!trusted && reminderDateIntervalParameter != fittingMdaFollowUpTime)
                {
                    this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, fittingMdaPosition, fittingMdaPosition));
                }
            }
            else
            {
                // Trusted syncs take the fitting MDA position as is and write only the follow-up
                // data parameters, not the FollowUpTime parameter itself.
                if (trusted)
                {
                    this.SetPositionInternallyWithoutParameterChanges(fittingMdaPosition);
                    HIAReminderDateIntervalAdjustment.SetFollowUpTimeDataParameters(instrument, fittingMdaFollowUpTime);
                    this.CalculateAndSetPerformanceString(fittingMdaPosition);
                }
                else
                {
                    this.SetPositionInternally(fittingMdaPosition);
                }
            }
        }

        /// <summary>
        /// Writes the parameters.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeEventArgs" /> instance containing the event data.</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
            this.ChangeThingsThatAffectOtherAdjustments(e);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Called when [parent set].
        /// </summary>
        protected override void OnParentSet()
        {
            this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
        }

        /// <summary>
        /// Look up the taper value for the given position without changing the taper to improve memory performance
        /// </summary>
        /// <param name="currentPosition">The current position.</param>
        /// <returns>The look up taper value</returns>
        private static int LookUpTaperValueFromPosition(int currentPosition)
        {
            // Indices 0 to 3 are days, 4 to 9 are months and 10 is days; a position outside 0 to
            // 10 throws IndexOutOfRangeException.
            int[] tw = new int[] { 0, 7, 14, 21, // 0 - off, 7 - weekly, 14 - every 2 weeks, 21 - every 3 weeks
                                    1, 2, 3, 4, 6, 11, 365 }; // months, then 365 days
            if (currentPosition == 4 || currentPosition == 5 || currentPosition == 6 || currentPosition == 7 || currentPosition == 8 || currentPosition == 9)
            {
                // Month lengths differ, so the number of days is measured from now, e.g. one month
                // from 31 January gives 28 or 29 days.
                DateTime reminderDate = DateTime.Now.AddMonths(tw[currentPosition]);

                TimeSpan dttdiff = reminderDate.Subtract(DateTime.Now);
                return dttdiff.Days;
            }
            else
            {
                return tw[currentPosition];
            }
        }

        /// <summary>
        /// Changes the things that effect the reminder date setting.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = (HIAInstrument)this.ParentInstrument;

            int currentPosition = e.NewPosition;
            int hoursToAdd = LookUpTaperValueFromPosition(currentPosition);

            // Same calculation as in the sync path; both must stay alike or every sync would see a
            // mismatch and rewrite the parameters.
            double followUpTime = this.CalculateAverageDailyUsageInHoursPerDay() * hoursToAdd;
            if (followUpTime == 0)
            {
                followUpTime = PARAMETER_VALUE_FOR_NO_REMINDER;
            }

            instrument.SetParamValue(MemoryTypeID.FollowUpTime, ParamIdentifier.FollowUpTime, followUpTime);
            HIAReminderDateIntervalAdjustment.SetFollowUpTimeDataParameters(instrument, followUpTime);

            // reminder date was changed, so set it in HIAInstrument
            if (hoursToAdd > 0)
            {
                (this.m_parentInstrument as HIAInstrument).SetReminderDate(DateTime.Now.AddDays(hoursToAdd));
            }
            else
            {
                (this.m_parentInstrument as HIAInstrument).SetReminderDate(DateTime.MinValue);
            }

            // Write the Reminder Date Interval to Fitting MDA
            FittingMdaBase fittingMda = (FittingMdaBase)this.ParentInstrument.FittingMDA;
            // The position is stored in the fitting MDA through the ReminderDateInterval enum, so
            // the enum values must follow the taper index order.
            fittingMda.ReminderDateInterval = (int)((ReminderDateInterval)currentPosition);

            // update performance string
            this.CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Sets the follow up time data parameters.
        /// </summary>
        /// <param name="hiaInstrument">The hia instrument.</param>
        /// <param name="hoursFromNow">The hours from now.</param>
        private static void SetFollowUpTimeDataParameters(HIAInstrument hiaInstrument, double hoursFromNow)
        {
            // The follow-up time is written as the seconds timeout value while the ds timeout and
            // recur counters are reset to zero.
            hiaInstrument.SetParamValue(MemoryTypeID.FollowUpTimeData, ParamIdentifier.FollowUpTimeSecondTimeOuts, hoursFromNow);
            hiaInstrument.SetParamValue(MemoryTypeID.FollowUpTimeData, ParamIdentifier.FollowUpTimeTimeOutds, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.FollowUpTimeData, ParamIdentifier.FollowUpTimeRecur, 0);
        }

        /// <summary>
        /// Changes the things that affect reminder beep tones and the universal feature to display usage duration.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs" /> instance containing the event data.</param>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Force the beeps to on if the reminder date is turned on in the fitting
            if (this.ParentInstrument.Adjustments.ContainsKey("ReminderBeepTonesEnabled") && e.NewPosition != (int)ReminderDateInterval.Off)
            {
                this.ParentInstrument.Adjustments["ReminderBeepTonesEnabled"].Position = (int)ReminderDateIntervalBeeps.On;
            }

            // The usage duration indicator depends on the reminder setting, so its available state
            // is recalculated whenever the position changes externally.
            if (this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ReminderDateDisplaysUsageDuration) && this.ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.UsageDuration))
            {
                ((IndicatorBase)this.ParentInstrument.IndicatorMgr.Indicators[IndicatorID.UsageDuration]).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)this.ParentInstrument.FittingMDA).PediatricGroup);
            }
        }

        /// <summary>
        /// Calculates and sets the performance string.
        /// </summary>
        /// <param name="position">The position.</param>
        private void CalculateAndSetPerformanceString(int position)
        {
            // The performance list is built once from the taper and cached; later calls index into
            // it by position.
            if (!this.m_performanceListFilled)
            {
                this.m_performanceStringList = ((HIAInstrument)this.m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                this.m_performanceListFilled = true;
            }

            this.SetPerformanceString(this.m_performanceStringList[position]);
        }

        /// <summary>
        /// Calculates the average daily usage in hours per day.
        /// </summary>
        /// <returns>The Calculated Average Daily usage</returns>
        private int CalculateAverageDailyUsageInHoursPerDay()
        {
            const int defaultHoursPerDay = DEFAULT_HOURS_PER_DAY;
            int usageMinimum = MINIMUM_HOURS_REQUIRED;

            IDataLogV1 dataLog = this.ParentInstrument.ConstructDataLog(false) as IDataLogV1;
            if (dataLog != null)
            {
                TimeSpan allDayTimeRecorded = dataLog.EndDate.Subtract(dataLog.StartDate);
                // The data log must span more than a day and record more than 20 hours of use
                // before its average replaces the default of 12 hours per day.
                if (allDayTimeRecorded.TotalHours > 24)
                {
                    if (dataLog.TimeSpan.TotalHours > usageMinimum)
                    {
                        if (dataLog.AverageDailyUsageInHoursPerDay.TotalHours > 0)
                        {
                            // Rounded to whole hours; an average below half an hour rounds to 0,
                            // which makes the follow-up time 0 and is then treated as no reminder.
                            return Convert.ToInt32(dataLog.AverageDailyUsageInHoursPerDay.TotalHours);
                        }
                    }
                }
            }

            return defaultHoursPerDay;
        }
    }
}

/*
 * Maps the two current-image digital volume control gains (Cs1 and Cs2) onto a range position, and
 * writes DSP and range parameters back when the position changes. The taper is chosen from the
 * instrument's features and from whether the aid is active or in test mode, in the same order in
 * LoadTapers and CalculateAndSetPerformanceString. OnSyncPositionWithParameters re-picks it for
 * two of those cases. Performance strings are cached behind m_performanceListFilled, so each taper
 * switch clears the flag before the strings are rebuilt. StartFunctioningLikeDRUC and
 * StopFunctioningLikeDRUC swap the taper, reposition and raise a taper-changed event.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Class that calculates the new setting for the Shorter Digital VC
    /// Range Adjustment when the value changes.
    /// </summary>
    public class HIADigitalVCRange : HIAInstrumentAdjustmentBase, IFunctionLikeDRUC
    {
        /// <summary>
        /// Digital volume control taper loaded in LoadTapers; OnSyncPositionWithParameters indexes
        /// it with the raw Cs1 and Cs2 gains, so it has to be loaded before any sync.
        /// </summary>
        private Taper _digitalVCTaper;

        //---------------------------------------------------------------------
        /// <summary>
        /// Constructor for HIADigitalVCRange - it should only be used
        /// from the factory
        /// </summary>
        //---------------------------------------------------------------------
        public HIADigitalVCRange()
        {
            // m_name is also the taper key in the fallback branch of LoadTapers and in the active
            // or test-mode branch of OnSyncPositionWithParameters.
            m_name = "DigitalVCRange";
            m_undoTextType = UndoTextType.ColonDelineated;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HT_DigitalVCRange);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.UT_DigitalVCRange);
        }

        // ---------------------------------------------------------------
        /// <summary>
        /// What type of adjustment is this
        /// </summary>
        // ---------------------------------------------------------------
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Control; }
        }

        // ---------------------------------------------------------------
        /// <summary>
        /// Override to calculate the value
        /// </summary>
        // ---------------------------------------------------------------
        protected override void OnParentSet()
        {
            // Tapers are loaded first because the performance string list is built against the
            // taper selected here.
            LoadTapers();
            CalculateAndSetPerformanceString( m_position );
        }

        private void LoadTapers()
        {
            // The parent must be an HIAInstrument; any other type makes these casts throw
            // InvalidCastException.
            HIAInstrument hiaParentInstrument = (HIAInstrument)ParentInstrument;
            _digitalVCTaper = CommonAdjustmentFunctions.GetDigitalVolumeControlTaper( hiaParentInstrument );

            IAudiologyIdentityMdaV1 identityMda = (IAudiologyIdentityMdaV1)hiaParentInstrument.IdentityMDA;
            IFittingMdaV1 fittingMda = (IFittingMdaV1)hiaParentInstrument.FittingMDA;
            // An active aid or test mode counts as the programming screen; in that state all the
            // feature-specific tapers are skipped and the adjustment's own name is used.
            bool isInProgrammingScreen =
                identityMda.AidState == AidStateEnum.ActiveAid ||
                fittingMda.AidInTestMode;

            // Branches are tried in order: shorter range, cap switch FW1_2, cap switch circuit,
            // then the default. The first match wins, so an instrument with both the shorter range
            // and FW1_2 gets the shorter range taper.
            if ( SupportsShorterDigitalVCRange && !isInProgrammingScreen )
            {
                m_taper = ((HIAInstrument) m_parentInstrument).TaperLookup.GetAdjustmentTaper( "ShorterDigitalVCRange" );
            }
            else if ( ((HIAInstrument) m_parentInstrument).Definition.SupportsAudiologyFeature( AudiologyFeature.CapSwitchVcRangeFW1_2 ) &&
                !isInProgrammingScreen )
            {
                m_taper = ((HIAInstrument) m_parentInstrument).TaperLookup.GetAdjustmentTaper(
                        "CapSwitchVCRangeFW1_2" );
            }
            else if ( ((HIAInstrument) m_parentInstrument).Definition.SupportsCircuitFeature( CircuitFeatures.CapSwitchVolumeControl ) &&
                !isInProgrammingScreen )
            {
                m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("CapSwitchVCRange");
            }
            else
            {
                m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            }
        }

        #region IFunctionLikeDRUC Members

        /// <summary>
        /// Switches to the ShorterDigitalVCRange taper even in the programming screen, unlike
        /// LoadTapers. It then moves to newPosition and publishes the rebuilt strings as the
        /// tooltip list.
        /// </summary>
        public void StartFunctioningLikeDRUC( int newPosition )
        {
            m_taper = ((HIAInstrument) m_parentInstrument).TaperLookup.GetAdjustmentTaper(
                    "ShorterDigitalVCRange" );
            SetPositionInternally( newPosition );
            // Clearing the flag after the position is set makes the next call rebuild the strings
            // from the new taper instead of reusing the list cached for the old one.
            m_performanceListFilled = false;
            CalculateAndSetPerformanceString( m_position );
            m_ToolTipList = m_performanceStringList;
            // Raised only after the taper, position, performance strings and tooltip list have all
            // been updated.
            OnTaperChanged( EventArgs.Empty );
        }

        public void StopFunctioningLikeDRUC( int newPosition )
        {
            // Restores the taper that LoadTapers picks for the current features and aid state,
            // then repeats the same steps as StartFunctioningLikeDRUC.
            LoadTapers();
            SetPositionInternally( newPosition );
            m_performanceListFilled = false;
            CalculateAndSetPerformanceString( m_position );
            m_ToolTipList = m_performanceStringList;
            OnTaperChanged( EventArgs.Empty );
        }

        #endregion

        //---------------------------------------------------------------------
        /// <summary>
        /// Override to handle changing our adjustment value
        /// </summary>
        /// <param name="trusted">
        /// Not used.
        /// </param>
        //---------------------------------------------------------------------
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaParentInstrument = (HIAInstrument)ParentInstrument;
            bool supportsCapSwitchFw1_2 = ((HIAInstrument) m_parentInstrument).Definition.SupportsAudiologyFeature(
                    AudiologyFeature.CapSwitchVcRangeFW1_2 );
            IAudiologyIdentityMdaV1 identityMda = (IAudiologyIdentityMdaV1)hiaParentInstrument.IdentityMDA;
            IFittingMdaV1 fittingMda = (IFittingMdaV1)hiaParentInstrument.FittingMDA;
            // Only the shorter-range and FW1_2 cases re-pick the taper here; in the active or
            // test-mode state they use the name key or the ForMfgSuite key. For any other
            // instrument m_taper stays as LoadTapers left it, and the cached strings are kept.
            if ( SupportsShorterDigitalVCRange )
            {
                if ( identityMda.AidState == AidStateEnum.ActiveAid || fittingMda.AidInTestMode )
                {
                    m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper( m_name );
                }
                else
                {
                    m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper( "ShorterDigitalVCRange" );
                }

                // This needs to be forced to recalculate compressed and linear ranges if the primary linearity changes.
                m_performanceListFilled = false;
            }
            else if ( supportsCapSwitchFw1_2 )
            {
                if ( identityMda.AidState == AidStateEnum.ActiveAid || fittingMda.AidInTestMode )
                {
                    m_taper = ( (HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(
                            "CapSwitchVCRangeFW1_2ForMfgSuite" );
                }
                else
                {
                    m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(
                            "CapSwitchVCRangeFW1_2" );
                }

                // This needs to be forced to recalculate compressed and linear ranges if the primary linearity changes.
                m_performanceListFilled = false;
            }

            // Gains are read as doubles and cast to int when used as taper indexes, so a value of
            // 3.7 selects entry 3.
            double firstDigitalVCGain = hiaParentInstrument.GetParamValue(
                    MemoryTypeID.CurrentImage,
                    ParamIdentifier.Cs1DigitalVolumeControl );
            double secondDigitalVCGain = hiaParentInstrument.GetParamValue(
                    MemoryTypeID.CurrentImage,
                    ParamIdentifier.Cs2DigitalVolumeControl );

            double range = m_taper[0];

            // The branches below treat a null lookup as the adjustment being absent.
            HIADigitalVolumeControlAdjustment digitalVCAdjustment = (HIADigitalVolumeControlAdjustment)hiaParentInstrument.Adjustments[ "DigitalVolumeControl" ];
            HIACapSwitchVolumeControlAdjustment capSwitchVCAdjustment = (HIACapSwitchVolumeControlAdjustment)hiaParentInstrument.Adjustments[ "CapSwitchVolumeControl" ];

            // Calculate rotary/DRUC VC range.
            double volumeControlTaperFirstValue = ( (List<double>)_digitalVCTaper )[(int)firstDigitalVCGain];
            // Both gains index _digitalVCTaper before any branch is chosen, so each must be a
            // valid index into that taper. Only the last branch clamps, and only against the
            // firmware table.
            double volumeControlTaperSecondValue = ( (List<double>)_digitalVCTaper )[(int)secondDigitalVCGain];
            // Because && binds tighter than ||, this branch runs when a digital VC adjustment
            // exists without SmallDspSupport, or whenever CapSwitchVcRangeFW1_2_ND is supported.
            // Example: taper values 10 and -6 give a range of 16.
            if ( digitalVCAdjustment != null && !ParentInstrument.Definition.SupportsAudiologyFeature( AudiologyFeature.SmallDspSupport ) ||
                    ParentInstrument.Definition.SupportsAudiologyFeature( AudiologyFeature.CapSwitchVcRangeFW1_2_ND ) )
            {
                range = volumeControlTaperFirstValue - volumeControlTaperSecondValue;
            }
            else if ( digitalVCAdjustment != null || capSwitchVCAdjustment != null || supportsCapSwitchFw1_2 )
            {
                // Range is twice the larger distance from the gain adjustment to either taper
                // value. Example: values 10 and -6 with a gain adjustment of 4 give max(6, 10) * 2
                // = 20.
                double gainAdjustment = ParentInstrument.VolumeControlManager.GainAdjustment.Value;
                range = Math.Max( volumeControlTaperFirstValue - gainAdjustment, gainAdjustment - volumeControlTaperSecondValue ) * 2;
            }
            else
            {
                // Force the user to use a valid number.
                if ( firstDigitalVCGain >= CommonAdjustmentFunctions.firmwareVolumeControlTaper.Count )
                {
                    // Clamps the first index to the firmware table.
                    firstDigitalVCGain = CommonAdjustmentFunctions.firmwareVolumeControlTaper.Count - 1;
                }
                // Example: with a 32-entry firmware table, an index of 40 becomes 31.
                if ( secondDigitalVCGain >= CommonAdjustmentFunctions.firmwareVolumeControlTaper.Count )
                {
                    secondDigitalVCGain = CommonAdjustmentFunctions.firmwareVolumeControlTaper.Count - 1;
                }
                // The clamped indexes are looked up in the firmware table, replacing the
                // _digitalVCTaper values computed above.
                volumeControlTaperFirstValue = ( (List<double>)CommonAdjustmentFunctions.firmwareVolumeControlTaper )[(int)firstDigitalVCGain];
                volumeControlTaperSecondValue = ( (List<double>)CommonAdjustmentFunctions.firmwareVolumeControlTaper )[(int)secondDigitalVCGain];
                range = volumeControlTaperFirstValue - volumeControlTaperSecondValue;
            }

            // Since we've overridden the processing, we need to call them ourselve.
            int oldPosition = Position;
            // Range is mapped onto a position of the adjustment's taper, which is why the taper is
            // re-picked above before this lookup.
            int newPosition = Taper.FindNearestPositionForValue( range );
            // When the position is unchanged, OnSetPositionInternally is called directly so
            // ChangeThingsThatAffectMyself still rewrites the DSP and range parameters for that
            // position.
            if ( oldPosition == newPosition )
            {
                OnSetPositionInternally( new AdjustmentPositionChangeAttemptedEventArgs( oldPosition, newPosition, newPosition ) );
            }
            else
            {
                SetPositionInternally( newPosition );
            }

            // Runs after either path; if the list was cleared above, it is rebuilt here for
            // m_position.
            CalculateAndSetPerformanceString( m_position );
        }

        /// <summary>
        /// Internal changes update only this adjustment's own parameters; OnSetPositionExternally
        /// adds the indicator recalculation.
        /// </summary>
        protected override void OnSetPositionInternally( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            ChangeThingsThatAffectMyself( e );
        }

        protected override void OnSetPositionExternally( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            ChangeThingsThatAffectMyself( e );
            ChangeThingsThatAffectOtherAdjustments();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// The think that if we changed we need to change as well
        /// </summary>
        /// <param name="e">
        /// Holds the New Adjustment Position
        /// </param>
        //---------------------------------------------------------------------
        protected virtual void ChangeThingsThatAffectMyself( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            // The flag stays false unless the fitting MDA implements IFittingMdaV2.
            bool functionsLikeDigitalRotaryVC = false;
            if ( m_parentInstrument.FittingMDA is IFittingMdaV2 )
            {
                functionsLikeDigitalRotaryVC = ((IFittingMdaV2) m_parentInstrument.FittingMDA).FunctionsLikeDigitalRotaryVC;
            }

            if ( ((HIAInstrument) m_parentInstrument).Definition.SupportsAudiologyFeature( AudiologyFeature.CapSwitchVcRangeFW1_2 ) &&
                    !functionsLikeDigitalRotaryVC )
            {
                HIAInstrument hiaParentInstrument = (HIAInstrument)ParentInstrument;
                IAudiologyIdentityMdaV1 identityMda = (IAudiologyIdentityMdaV1)hiaParentInstrument.IdentityMDA;
                IFittingMdaV1 fittingMda = (IFittingMdaV1)hiaParentInstrument.FittingMDA;
                // DSP values in this block are only rewritten outside the programming screen.
                if ( identityMda.AidState != AidStateEnum.ActiveAid &&
                        !fittingMda.AidInTestMode )
                {
                    // Positions 0 and 1 write 2 and positions 2 and 3 write 4 to both
                    // Cs1DspDigitalVolumeControl entries. e.NewPosition must be 0 to 3, or the
                    // array lookup throws IndexOutOfRangeException.
                    if ( hiaParentInstrument.Adjustments[ "CapSwitchVolumeControl" ] is HIACapSwitchVolumeControlAdjustment ||
                        ((HIAInstrument)m_parentInstrument).Definition.SupportsAudiologyFeature( AudiologyFeature.CapSwitchVcRangeFW1_2 ) )
                    {
                        // DSP will be 2, 2, 4, 4 depending on the position
                        double[] newDSPPositions = { 2, 2, 4, 4 };

                        // Recalculate the DSP.
                        hiaParentInstrument.SetParamValue( MemoryTypeID.CurrentImage,
                                ParamIdentifier.Cs1DspDigitalVolumeControl, 0, newDSPPositions[ e.NewPosition ],
                                false );
                        hiaParentInstrument.SetParamValue( MemoryTypeID.CurrentImage,
                                ParamIdentifier.Cs1DspDigitalVolumeControl, 1, newDSPPositions[ e.NewPosition ],
                                false );
                    }
                }
            }
            // In rotary VC mode both DSP entries are fixed at 2 whatever the position; the block
            // above is excluded by the same flag, so the two never both run.
            if ( functionsLikeDigitalRotaryVC )
            {
                HIAInstrument hiaInstrument = (HIAInstrument) ParentInstrument;
                hiaInstrument.SetParamValue( MemoryTypeID.CurrentImage, ParamIdentifier.Cs1DspDigitalVolumeControl, 0, 2, false );
                hiaInstrument.SetParamValue( MemoryTypeID.CurrentImage, ParamIdentifier.Cs1DspDigitalVolumeControl, 1, 2, false );
            }
            // Runs for every position change, whichever of the branches above applied.
            CommonAdjustmentFunctions.SetDigitalVCRangeFromPosition((HIAInstrument)ParentInstrument, this, e);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// The things another Adjustment Do based on a change in this Adjustment
        /// </summary>
        //---------------------------------------------------------------------
        private void ChangeThingsThatAffectOtherAdjustments()
        {
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators( ParentInstrument );
        }

        /// <summary>
        /// True when the instrument has the VcRange16Db circuit feature and passes the firmware
        /// version check in HIAInstrumentBuilder, or when the V2 fitting MDA reports
        /// FunctionsLikeDigitalRotaryVC.
        /// </summary>
        private bool SupportsShorterDigitalVCRange
        {
            get
            {
                return ( ((HIAInstrument) m_parentInstrument).Definition.SupportsCircuitFeature( CircuitFeatures.VcRange16Db ) &&
                        HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher( m_parentInstrument ) )
                    || ( m_parentInstrument.FittingMDA is IFittingMdaV2 &&
                         ( (IFittingMdaV2)m_parentInstrument.FittingMDA ).FunctionsLikeDigitalRotaryVC );
            }
        }

        /// <summary>
        /// Calculates the performance string that is displayed for this adjustment
        /// </summary>
        /// <param name="position"> the position to calculate the string from </param>
        protected void CalculateAndSetPerformanceString(int position)
        {
            HIAInstrument hiaParentInstrument = (HIAInstrument)ParentInstrument;
            IAudiologyIdentityMdaV1 identityMda = (IAudiologyIdentityMdaV1)hiaParentInstrument.IdentityMDA;
            IFittingMdaV1 fittingMda = (IFittingMdaV1)hiaParentInstrument.FittingMDA;
            bool isInProgrammingScreen =
                identityMda.AidState == AidStateEnum.ActiveAid ||
                fittingMda.AidInTestMode;

            // Strings are built only when the cache flag is clear, using the same taper key order
            // as LoadTapers. position must fall within the resulting list.
            if ( !m_performanceListFilled )
            {
                if ( SupportsShorterDigitalVCRange && !isInProgrammingScreen )
                {
                    m_performanceStringList = ((HIAInstrument) m_parentInstrument).TaperLookup.FillPerformanceStringList(
                                "ShorterDigitalVCRange", Taper );
                }
                else if ( ((HIAInstrument) m_parentInstrument).Definition.SupportsAudiologyFeature( AudiologyFeature.CapSwitchVcRangeFW1_2 ) &&
                    !isInProgrammingScreen )
                {
                    m_performanceStringList = ((HIAInstrument) m_parentInstrument).TaperLookup.FillPerformanceStringList(
                                "CapSwitchVCRangeFW1_2", Taper );
                }
                else if ((((HIAInstrument)m_parentInstrument).Definition.SupportsCircuitFeature( CircuitFeatures.CapSwitchVolumeControl ) &&
                    !isInProgrammingScreen))
                {
                    m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList("CapSwitchVCRange", Taper );
                }
                else
                {
                    m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                }
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}

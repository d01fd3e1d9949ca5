using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Per-memory natural-ear switch. Its firmware effect goes through the directionality manager,
    /// and its enabled state follows directionality and memory environment.
    /// </summary>
    public class HIANaturalEarEnabledAdjustment : HIAMemoryAdjustmentBase, IMemorySyncronizeAdjustment
    {
        private bool _memoryChangeEventHandlerInitialized;

        public HIANaturalEarEnabledAdjustment()
        {
            m_name = "NaturalEarEnabled";
            m_ToolTipTextBase = AudiologyTranslator.GetString( AudiologyStringKeys.NaturalEarToolTipString );
            m_undoTextType = UndoTextType.Adjustment;
            m_undoText = AudiologyTranslator.GetString( AudiologyStringKeys.NaturalEarToolTipString );
        }


        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Feature; }
        }


        protected override void OnParentSet()
        {
            m_taper = ( (HIAInstrument)m_parentInstrument ).TaperLookup.GetAdjustmentTaper( m_name );
        }


        protected override void OnSetPositionInternally( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            ChangeThingsThatAffectMyself( e );
        }


        protected override void OnSetPositionExternally( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            ChangeThingsThatAffectMyself( e );
            ChangeThingsThatAffectOtherAdjustments( e );
        }


        /// <summary>
        /// Sync only refreshes the text. The position is never read back from the device here,
        /// because the directionality manager owns the parameters.
        /// </summary>
        protected override void OnSyncPositionWithParameters( bool trusted )
        {
            CalculateAndSetPerformanceString( m_position );
        }


        private void ChangeThingsThatAffectMyself( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            var instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory( ParentMemory.MemoryIndex );

            // The adjustment may be enabled based on feature level.
            if( !instrument.Definition.SupportsAudiologyFeature( AudiologyFeature.NaturalEar ) )
            {
                // Without the NaturalEar feature the position is forced to 0 before the manager
                // applies parameters.
                m_position = 0;
                e.NewPosition = 0;
            }

            // Update Directionality Manager. Parameters will be set by the manager if Natural Ear Mode is the current mode.
            ParentMemory.DirectionalityManager.SetParametersForCurrentAdjustmentPositions();
            
			// Refresh thresholds
			CommonAdjustmentFunctions.UpdateAHLThresholdOffsets( ParentMemory );
            
			CalculateAndSetPerformanceString( e.NewPosition );
        }


        private void ChangeThingsThatAffectOtherAdjustments( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            // Nothing is affected at this point.
        }


        protected void CalculateAndSetPerformanceString( int position )
        {
            if( !m_performanceListFilled )
            {
                m_performanceStringList =
                    ( (HIAInstrument)m_parentInstrument ).TaperLookup.FillPerformanceStringList( Name, Taper );
                m_performanceListFilled = true;
            }
            SetPerformanceString( m_performanceStringList[position] );
        }


        /// <summary>
        ///     Determines the enabled state of the adjustment based on the DirectionalityMode and memory environment.
        /// </summary>
        public void RefreshEnabledState()
        {
			// The directionality setting must be checked against the current memory environment being synchronized.
			var dirMode = (DirectionalityMode)( ( (IPositionAdjustment)ParentMemory.Adjustments["Directionality"] )?.Position ?? 0 );
            
			bool dirModeState = IsEnabledForDirectionalityMode( dirMode );
            bool memoryState = IsEnabledForMemoryEnvironment( ParentMemory.MemoryEnvironment );

            // Both conditions must hold; any telephone environment disables the control regardless
            // of mode.
            bool enabled = dirModeState && memoryState;

            SetEnabled( enabled );
        }


        /// <summary>
        ///     Is Adjustment enabled for the memory environment.
        /// </summary>
        private bool IsEnabledForMemoryEnvironment( MemoryEnvironment memoryEnvironment )
        {
            return !memoryEnvironment.IsAnyTypeOfTelephone();
        }


        /// <summary>
        ///     Is Natural Ear enabled for Directionality mode.
        /// </summary>
        public bool IsEnabledForDirectionalityMode( DirectionalityMode dirMode )
        {
            // White-tier families allow only normal hearing mode, while others allow any mode
            // except Microphone.
            if( ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.White )
                return dirMode == DirectionalityMode.NormalHearingMode;
            return dirMode != DirectionalityMode.Microphone;
        }


        /// <summary>
        ///     Sync the memories: add event handler to monitor changes to memory environment.
        /// </summary>
        public void ProcessMemoriesSynchronized()
        {
            // Only the parent memory is watched, unlike the volume control, which subscribes to
            // every memory. The flag prevents duplicate subscription.
            if( !_memoryChangeEventHandlerInitialized )
            {
                ParentMemory.MemoryEnvironmentChanged += MemoryEnvironmentChangedEventHandler;
                _memoryChangeEventHandlerInitialized = true;
            }

            RefreshEnabledState();
        }


        /// <summary>
        ///     Desync the memories: remove event handler that monitors changes to memory environment.
        /// </summary>
        public void DesynchronizeMemories()
        {
            if( _memoryChangeEventHandlerInitialized )
            {
                ParentMemory.MemoryEnvironmentChanged -= MemoryEnvironmentChangedEventHandler;
                _memoryChangeEventHandlerInitialized = false;
            }
        }


        /// <summary>
        ///     Update enabled state when memory environment changes.
        /// </summary>
        private void MemoryEnvironmentChangedEventHandler( IMemory memory, MemoryEnvironment newenvironment,
            MemoryEnvironment oldenvironment )
        {
            // Any environment change re-evaluates the state, not only telephone transitions.
            RefreshEnabledState();
        }
    }
}

using System;
using System.Text;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Volume control range adjustment: the taper value is an offset added to the global VC
    /// governor parameter, and the per-channel max compressor levels are rebuilt from it.
    /// </summary>
    public class HIADynamicVolumeControl : HIAInstrumentAdjustmentBase, IMemorySyncronizeAdjustment
    {
        private int _defaultVCMaxIndex;
        private int _defaultVCMaxValue;
        private const int DB_PER_BAND_ADJUSTMENT_POSITION = 2;
        private bool _memoryChangeEventHandlerInitialized;


        public HIADynamicVolumeControl()
        {
            m_name = "DynamicVolumeControl";
            m_ToolTipTextBase = AudiologyTranslator.GetString( AudiologyStringKeys.DynamicVolumeControlToolTipString );
            m_undoText = AudiologyTranslator.GetString( AudiologyStringKeys.DynamicVolumeControlToolTipString );
            m_undoTextType = UndoTextType.Adjustment;
        }


        /// <summary>
        /// Taper lookups need the parent instrument, so they run here rather than in the
        /// constructor. The default maximum is taken from the last entry of the digital VC taper,
        /// so that taper must not be empty.
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ( (HIAInstrument)m_parentInstrument ).TaperLookup.GetAdjustmentTaper( m_name );
            var govTaper = CommonAdjustmentFunctions.GetDigitalVolumeControlTaper( m_parentInstrument );
            _defaultVCMaxIndex = govTaper.Count - 1;
            _defaultVCMaxValue = (int)govTaper[_defaultVCMaxIndex];
        }


        protected override void OnSetPositionInternally( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            ChangeThingsThatAffectMyself( e );
        }


        protected override void OnSetPositionExternally( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            // VC GOV is now adjusted by the desired amount up or down from
            //  the calculated default maximum.
            ChangeThingsThatAffectMyself( e );
            ChangeThingsThatAffectOtherAdjustments( e );
        }


        protected override void OnSyncPositionWithParameters( bool trusted )
        {
            double vcGovernorValFromFirmware = ( (HIAInstrument)ParentInstrument )
                .GetParamValue( MemoryTypeID.GLOBAL, ParamIdentifier.GENERIC_GLOBAL_PARAM_VOLUME_CONTROL_GOV_PARAMETER );
            // Firmware holds the absolute governor value, so the base is subtracted to get back
            // the taper offset. This reverses ChangeThingsThatAffectMyself, which adds the same
            // base.
            double newVcGovernorValFromSync = vcGovernorValFromFirmware - _defaultVCMaxIndex;//Icon Airaudlog read write issue
            int oldPosition = Position;
            double curDelta = (double)Value;
            int newTaperPosition = Taper.FindNearestPositionForValue( newVcGovernorValFromSync );            
            // Same position but a different value means the device drifted within one taper step.
            // An untrusted sync rewrites the parameters to match the taper.
            if( oldPosition == newTaperPosition )
            {
                // Icon Airaudlog read write issue.
                if( !trusted && curDelta != newVcGovernorValFromSync )
                {
                    var e = new AdjustmentPositionChangeAttemptedEventArgs( oldPosition,
                        newTaperPosition, newTaperPosition );
                    OnSetPositionInternally( e );
                }
            }
            else if( trusted ) // Called with external parameters valid
            {
                // A trusted sync takes the device value as correct, so only the position and its
                // display text move and nothing is written back.
                SetPositionInternallyWithoutParameterChanges( newTaperPosition );
                CalculateAndSetPerformanceString( newTaperPosition );
            }
            else
            {
                SetPositionInternally( newTaperPosition );
            }
        }


        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Feature; }
        }


        private void ChangeThingsThatAffectMyself( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            // Calculate value from taper
            var instrument = (HIAInstrument)ParentInstrument;

            double tapperValueAtIndex = m_taper[e.NewPosition];
            // The offset is added to the max index, not to the max value, and the sync above
            // subtracts the index to match. Changing one side without the other breaks read-back.
            double value = _defaultVCMaxIndex + tapperValueAtIndex;
            instrument.SetParamValue( MemoryTypeID.GLOBAL,
                ParamIdentifier.GENERIC_GLOBAL_PARAM_VOLUME_CONTROL_GOV_PARAMETER, value );

            // Must follow the governor write, because the table depends on Value, which is the
            // taper value at the new position.
            RefreshMaxVCDBTable();
            CalculateAndSetPerformanceString( e.NewPosition );
        }


        private void ChangeThingsThatAffectOtherAdjustments( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            // To make PerMemory Volume Indicators show in HA mode
            // NOTE: This is different for flex memory because Volume Indicators where already displayed in that case by doing a VolumeChange.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForVolumeIndicators( ParentInstrument, true, false );
        }


        /// <summary>
        /// Determines the maximum volume control dB level allowed for each channel.
        /// </summary>
        private void RefreshMaxVCDBTable()
        {
            // A positive offset gives per-band limits (telecoil memories keep the default max);
            // zero or a negative offset puts every channel back to the default max.
            if( Value > 0 )
            {
                CalculateAndSetMaxVCDBTable();
            }
            else
            {
                ResetMaxVCDBTable();
            }
        }


        /// <summary>
        /// Sets the max vc dB table to its max values.
        /// </summary>
        protected virtual void ResetMaxVCDBTable()
        {
            // Iterates Memories, whereas CalculateAndSetMaxVCDBTable iterates GetAllMemories().
            // Disabled memories are skipped in both.
            foreach( IMemory memory in m_parentInstrument.Memories )
            {
                if( memory.Enabled )
                {
                    ResetMaxVCDBTableForOneMemory( memory );
                }
            }
        }


        private void ResetMaxVCDBTableForOneMemory( IMemory memory )
        {
            var instrument = (HIAInstrument)ParentInstrument;
            MemoryTypeID memIndex = CommonAdjustmentFunctions.GetFirmwareMemory( memory.MemoryIndex );

            foreach( HIAChannel channel in memory.Channels )
            {
                foreach( HIAChannelFrequency chFreq in channel.DSPChannels )
                {
                    instrument.SetParamValue( memIndex,
                        ParamIdentifier.MEMORY_MAX_COMPRESSOR_LEVEL, chFreq.ChannelIndex, _defaultVCMaxValue, false );
                }
            }
        }


        /// <summary>
        /// Determines the maximum volume control dB level allowed for each channel. 
        /// The calculation is done base on global max VC and taking account
        /// a per-band offset.
        /// </summary>
        protected virtual void CalculateAndSetMaxVCDBTable()
        {
            foreach( IMemory memory in m_parentInstrument.GetAllMemories() )
            {
                if( memory.Enabled )
                {
                    // Telecoil memories keep the default max, as the environment change handler
                    // gives them.
                    if( memory.MemoryEnvironment == MemoryEnvironment.MEMORY_ENVIRONMENT_TELECOIL )
                    {
                        ResetMaxVCDBTableForOneMemory( memory );
                    }
                    else
                    {
                        CalculateAndSetMaxVCDBTableForOneMemory( memory );
                    }
                }
            }
        }


        private void CalculateAndSetMaxVCDBTableForOneMemory( IMemory memory )
        {
            foreach( HIAChannel channel in memory.Channels )
            {
                CalculateAndSetMaxVCDBTableForOneChannel( channel );
            }
        }


        public void CalculateAndSetMaxVCDBTableForOneChannel( IChannel channel )
        {
            var instrument = (HIAInstrument)ParentInstrument;
            IMemory memory = channel.ParentMemory;
            var hiaChannel = (HIAChannel)channel;

            // Determine the firmware memory
            MemoryTypeID fwMemory = CommonAdjustmentFunctions.GetFirmwareMemory( memory.MemoryIndex );

            // Determine maximum VC dB per band
            Band band = memory.Bands[channel.ChannelIndex];
            IPositionAdjustment adjustment = band.Adjustment;

            // The max position of the adjustment is equal to (gain limit in dB) / dB per band adjustment position.
            int maxLimitdBPerBand = adjustment.Position * DB_PER_BAND_ADJUSTMENT_POSITION;

            // The band limit caps the VC offset. Example: default 20, Value 10, band limit 6 gives
            // 26.
            double max = _defaultVCMaxValue + Math.Min( Value, maxLimitdBPerBand );

            // Sets the max compressor level for each channel based on dB per band (BP11).
            foreach( HIAChannelFrequency chFreq in hiaChannel.DSPChannels )
            {
                instrument.SetParamValue( fwMemory,
                        ParamIdentifier.MEMORY_MAX_COMPRESSOR_LEVEL, chFreq.ChannelIndex, max, false );
            }
        }


        protected void CalculateAndSetPerformanceString( int position )
        {
            if( !m_performanceListFilled )
            {
                m_performanceStringList = ( (HIAInstrument)m_parentInstrument ).TaperLookup.FillPerformanceStringList( Name, Taper );
                m_performanceListFilled = true;
            }
            // The performance list is built once from the taper, so position must be a valid index
            // into that taper.
            SetPerformanceString( m_performanceStringList[position] );
        }


        public void ProcessMemoriesSynchronized()
        {
            // The guard flag stops handlers from being attached twice across repeated syncs.
            // DesynchronizeMemories clears it again.
            if( !_memoryChangeEventHandlerInitialized )
            {
                foreach( IMemory memory in m_parentInstrument.GetAllMemories() )
                {
                    memory.MemoryEnvironmentChanged += MemoryEnvironmentChangedEventHandler;
                }

                _memoryChangeEventHandlerInitialized = true;
            }

            RefreshMaxVCDBTable();
        }


        public void DesynchronizeMemories()
        {
            if( _memoryChangeEventHandlerInitialized )
            {
                foreach( IMemory memory in m_parentInstrument.GetAllMemories() )
                {
                    memory.MemoryEnvironmentChanged -= MemoryEnvironmentChangedEventHandler;
                }

                _memoryChangeEventHandlerInitialized = false;
            }
        }


        private void MemoryEnvironmentChangedEventHandler( IMemory memory, MemoryEnvironment newEnvironment, MemoryEnvironment oldEnvironment )
        {
            bool isOldEnvironmentTelephone = oldEnvironment == MemoryEnvironment.MEMORY_ENVIRONMENT_TELECOIL;
            bool isNewEnvironmentTelephone = newEnvironment == MemoryEnvironment.MEMORY_ENVIRONMENT_TELECOIL;

            // Only a telecoil entry or exit matters. Telecoil memories get the default max, and
            // leaving telecoil brings back the per-band limits.
            if( isOldEnvironmentTelephone != isNewEnvironmentTelephone )
            {
                if( isNewEnvironmentTelephone )
                {
                    ResetMaxVCDBTableForOneMemory( memory );
                }
                else
                {
                    CalculateAndSetMaxVCDBTableForOneMemory( memory );
                }
            }
        }
    }
}

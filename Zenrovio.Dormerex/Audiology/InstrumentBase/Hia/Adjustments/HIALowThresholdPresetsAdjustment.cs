/*
 * Drives the LowThreshold adjustment of every channel in the parent memory from four preset
 * positions, with preset 0, 1, 2, 3 giving channel position 6, 4, 2, 0. An external set pushes the
 * mapped value to each channel through SetPositionInternallyPlusGainAdjustments and sets the
 * companion LowThresholdPresetsActive adjustment to 1. An internal set changes nothing else. Sync
 * works the other way: if all channels share one of the even positions 0 to 6, it derives the
 * preset from it and sets Active to 1. Otherwise it sets Active to 0 and leaves the preset
 * untouched.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIALowThresholdPresetsAdjustment : HIAMemoryAdjustmentBase
    {
        public HIALowThresholdPresetsAdjustment()
        {
            m_name = "LowThresholdPresets";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.LowThresholdPresetsAdjustment_ToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.LowThresholdPresetsAdjustment_UndoText);
            m_reverseUndoSuffix = true;
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(Name);
            LoadToolTipList();
        }

        void LoadToolTipList()
        {
            // One tooltip per preset position, in position order 0 to 3.
            var ToolTipList = new List<string>
            {
                AudiologyTranslator.GetString(AudiologyStringKeys.Global_SoftME),
                AudiologyTranslator.GetString(AudiologyStringKeys.Global_Medium),
                AudiologyTranslator.GetString(AudiologyStringKeys.Global_Loud),
                AudiologyTranslator.GetString(AudiologyStringKeys.Global_VeryLoud)
            };

            m_ToolTipList = ToolTipList.ToArray();
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectLowThresholdAdjustments(e);
            ChangeThingsThatAffectLowThresholdPresetsActive(e);
        }

        /// <summary>
        /// Has no body, so an internal set of the preset writes nothing to the channels or to the
        /// Active flag.
        /// </summary>
        void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            IMemory memory = ParentMemory;
            var instrument = (HIAInstrument)(memory).ParentInstrument;

            bool isTheSame = true;
            // Starts true, so a memory with no channels never enters the loop and ends with the
            // Active flag at 0.
            bool hasNonPresetPosition = true;
            // -1 marks that no channel has been seen yet.
            double LowThresholdAdjustmentPosition = -1;

            foreach (var channel in memory.Channels)
            {
                var LowThresholdPosition = channel.Adjustments["LowThreshold"].Position;
                // Only the even positions 0, 2, 4 and 6 match a preset. The first channel with any
                // other position ends the scan as non-preset.
                if (LowThresholdPosition == 0 || LowThresholdPosition == 2 || LowThresholdPosition == 4 || LowThresholdPosition == 6)
                {
                    hasNonPresetPosition = false;
                }
                else
                {
                    hasNonPresetPosition = true;
                    break;
                }
                if (LowThresholdAdjustmentPosition == -1)
                {
                    LowThresholdAdjustmentPosition = LowThresholdPosition;
                }
               
                // Every channel must share the first channel's position. For example, channels at
                // 2, 2, 4 end the scan with isTheSame false.
                if (LowThresholdPosition != LowThresholdAdjustmentPosition)
                {
                    isTheSame = false;
                    break;
                }
            }

            // A mixed or non-preset set of channels only clears the Active flag, and the preset's
            // own position is left as it was.
            if (isTheSame == false || hasNonPresetPosition)
            {
                ((HIAAdjustmentBase)((HIAMemory)ParentMemory).Adjustments["LowThresholdPresetsActive"]).SetPositionInternally(0);
            }
            else
            {
                if (isTheSame)
                {
                    var LowThresholdPresetsPos = 0;
                    // Reverse of the push mapping: channel position 0 gives preset 3, 2 gives 2, 4
                    // gives 1 and 6 gives 0.
                    switch ((int)LowThresholdAdjustmentPosition)
                    {
                        case 0:
                            LowThresholdPresetsPos = 3;
                            break;
                        case 2:
                            LowThresholdPresetsPos = 2;
                            break;
                        case 4:
                            LowThresholdPresetsPos = 1;
                            break;
                        case 6:
                            LowThresholdPresetsPos = 0;
                            break;
                    }

                    // The internal set only stores the preset, because OnSetPositionInternally
                    // adds nothing here, so the channels are not rewritten during sync.
                    SetPositionInternally(LowThresholdPresetsPos);
                    ((HIAAdjustmentBase)((HIAMemory)ParentMemory).Adjustments["LowThresholdPresetsActive"]).SetPositionInternally(1);
                }
            }
        }

        public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.Cut; }
		}

        /// <summary>
        /// Called by the Active adjustment. It pushes to the channels even when newPosition equals
        /// the current position.
        /// </summary>
        internal void SetPositionInternallyPlusLowThresholdAdjustments(int newPosition)
        {
            AdjustmentPositionChangeAttemptedEventArgs e = new
                AdjustmentPositionChangeAttemptedEventArgs(m_position, newPosition, newPosition);
            SetPositionInternally(newPosition);
            ChangeThingsThatAffectLowThresholdAdjustments(e);
        }

        void ChangeThingsThatAffectLowThresholdAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var memory = ParentMemory;
            var adjPos = 0;
            var pos = e.NewPosition;
            // Preset 0 to 3 maps to channel LowThreshold 6, 4, 2, 0, and a position outside 0 to 3
            // leaves adjPos at 0.
            switch (pos)
            {
                case 0:
                    adjPos = 6;
                    break;
                case 1:
                    adjPos = 4;
                    break;
                case 2:
                    adjPos = 2;
                    break;
                case 3:
                    adjPos = 0;
                    break;
            }
            foreach (var channel in memory.Channels)
            {
                // Each channel must hold a HIALowThresholdAdjustment under this key. It is set
                // through the call that also carries its gain changes along.
                var LowThreshold = channel.Adjustments["LowThreshold"] as HIALowThresholdAdjustment;
                LowThreshold.SetPositionInternallyPlusGainAdjustments(adjPos);
            }
        }

        /// <summary>
        /// Any external set of the preset marks the presets as active again.
        /// </summary>
        void ChangeThingsThatAffectLowThresholdPresetsActive(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ((HIAAdjustmentBase)((HIAMemory)ParentMemory).Adjustments["LowThresholdPresetsActive"]).SetPositionInternally(1);
        }
    }
}

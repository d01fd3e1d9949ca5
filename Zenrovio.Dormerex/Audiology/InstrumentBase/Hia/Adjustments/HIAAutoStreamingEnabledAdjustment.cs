/*
 * Drives the instrument's auto-streaming on/off switch. It writes the switch's taper value to the
 * AutoStreamingEnabled parameter in every memory and keeps related state in line. A position
 * change first passes through ChangeThingsThatAffectMyself, which forces position 0 unless a
 * microphone streamer is on, or a TV streamer is on with streaming available on some memory.
 * External changes then move the auto-streaming memory between the Quiet and Streaming
 * environments. Other streamer adjustments call SyncAutoStreamerEnabled, which flips the switch
 * when their streamer is the only one on. CheckAutoStreamingState then matches the enabled state
 * and the auto-streaming memory's override adjustment to the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIAAutoStreamingEnabledAdjustment : HIAInstrumentAdjustmentBase
	{
		/// <summary>
		/// Identifies the streamer adjustment that calls SyncAutoStreamerEnabled, so IsOnlyStreamer
		/// can skip that streamer's own adjustment when it checks the others.
		/// </summary>
		public enum AudioStreamers
		{
			TVStreamer,
			CPED,
			RemoteMic,
			MiniMobile
		}

		public HIAAutoStreamingEnabledAdjustment()
		{
			m_name = "AutoStreamingEnabled";
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsTaperAutoStreamingEnabledTooltip);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsTaperAutoStreamingEnabledUndoText);
			m_undoTextType = UndoTextType.IncludesSetting;
		}

		protected override void OnParentSet()
		{
			m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
		}

		/// <summary>
		/// Block read during sync; a subclass can override it to read AutoStreamingEnabled from
		/// another block, while writes still go to every memory through
		/// SetAutoStreamingParameterValues.
		/// </summary>
		protected virtual MemoryTypeID MemBlockToUseDuringOnSync => MemoryTypeID.MemBlockSettings;

		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
		}

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
			// Only external changes touch the auto-streaming memory's environment; internal
			// changes stop after writing the parameters and the performance string.
			ChangeThingsThatAffectOtherAdjustments(e);
		}

		/// <summary>
		/// Reconciles the position with the firmware value. When trusted, a differing position is
		/// adopted without writing parameters. When untrusted, it goes through
		/// SetPositionWithoutCheckingDevicesOrMemoryValues, which rewrites every memory but skips
		/// the streamer check.
		/// </summary>
		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			HIAInstrument ai = (HIAInstrument)ParentInstrument;
			double paramValueAsTaperValue = Value;
			double firmwarePos = ai.GetParamValue(MemBlockToUseDuringOnSync, ParamIdentifier.AutoStreamingEnabled);
			int curPosition = Position;
			int newPosition = Taper.FindNearestPositionForValue(firmwarePos);

			if (curPosition != newPosition)
			{
				if (trusted)
				{
					SetPositionInternallyWithoutParameterChanges(newPosition);
					CalculateAndSetPerformanceString(newPosition);
				}
				else
				{
					SetPositionWithoutCheckingDevicesOrMemoryValues(newPosition);
				}
				
			}
			else
			{
				if (!trusted)
				{
					// If the position is unchanged but the sync is untrusted, a mismatch between
					// Value and the raw firmware value re-applies the current position so the
					// parameters are rewritten from the taper. This path still runs the streamer
					// check, so it may write the position-0 value.
					if (paramValueAsTaperValue != firmwarePos)
					{
						OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(curPosition, newPosition, newPosition));
					}
				}
			}
		}

		public override AdjustmentType AdjustmentType => AdjustmentType.UserControl;

		#region Private Performance Calculations

		private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e, false);
		}

		private void SetPositionWithoutCheckingDevicesOrMemoryValues(int newPosition)
		{
			// The requested position is kept alongside the one EnsureValidNewPosition returns, so
			// the event args carry both.
			int originalNewPosition = newPosition;
			newPosition = EnsureValidNewPosition(newPosition);
			AdjustmentPositionChangeAttemptedEventArgs e =
				new AdjustmentPositionChangeAttemptedEventArgs(m_position, originalNewPosition, newPosition);
			// m_position is written directly and the streamer check is skipped, so the firmware's
			// setting is accepted even when no streamer would allow it. IsMax and IsMin are
			// recalculated because the position changed without going through Position.
			m_position = newPosition;
			ChangeThingsThatAffectMyself(e, true);
			OnRecalculateIsMax();
			OnRecalculateIsMin();
		}

		/// <summary>
		/// Unless ignoreAccessoriesAndMemories is set, the requested position is overridden to 0
		/// when neither a microphone streamer is on nor a TV streamer is on together with streaming
		/// on some memory. Because e.NewPosition is changed in place, callers reading e afterwards
		/// see the forced value.
		/// </summary>
		private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e, bool ignoreAccessoriesAndMemories)
		{
			HIAInstrument ai = (HIAInstrument)ParentInstrument;
			if (!ignoreAccessoriesAndMemories)
			{
				if (!CommonAdjustmentFunctions.IsAMicrophoneStreamerEnabled(ai) && (!IsTVStreamerEnabled(ai) || !IsStreamingEnabledOnAnyMemory(ai)))
						{
							e.NewPosition = 0;
						}
			}

			if (e.NewPosition == 1)
			{
				// Turn the adjustment on if necessary so the audio streaming environment will trigger correctly
				SetEnabled(true);
			}
			
			// The value comes from the possibly forced position, so a refused turn-on writes the
			// position-0 value to every memory.
			double value = Taper[e.NewPosition];
			SetAutoStreamingParameterValues(ParentInstrument, value);
			CalculateAndSetPerformanceString(e.NewPosition);
		}

		/// <summary>
		/// Writes the same value to the AutoStreamingEnabled parameter of each memory from
		/// GetAllMemories, converting each memory index to its firmware memory.
		/// </summary>
		protected virtual void SetAutoStreamingParameterValues(IAudiologyInstrument ai, double value)
		{
			HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
			foreach (IMemory memory in hiaInstrument.GetAllMemories())
			{
				hiaInstrument.SetParamValue(memory.MemoryIndex.GetFirmwareMemory(), ParamIdentifier.AutoStreamingEnabled, value);
			}
		}

		private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			HIAInstrument ai = (HIAInstrument)ParentInstrument;
			// Acts only when the position really changed and the instrument lacks the CleanAndDry
			// feature. Only the first memory flagged as auto-streaming is updated; nothing happens
			// if there is none.
			if (e.OldPosition != e.NewPosition && !ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AudiologyFeatureCleanAndDry))
			{
				IMemory autoStreamingMemory = ParentInstrument.Memories.FirstOrDefault(m => m.IsAutoStreamingMemory);
				if (autoStreamingMemory != null)
				{
					// Position 0 maps to Quiet and any other position maps to Streaming.
					MemoryEnvironment autoStreamingMemoryEnvironment = (e.NewPosition == 0) ? MemoryEnvironment.Quiet : MemoryEnvironment.Streaming;

					// Returning early when the environment already matches leaves memory links
					// untouched.
					if (autoStreamingMemory.MemoryEnvironment == autoStreamingMemoryEnvironment) return;
					// A linked auto-streaming memory is unlinked before its environment changes.
					// In a BiCROS setup, the memory at the same index on the other side is also
					// removed from that side's linked set.
					if (ParentInstrument.Memories.LinkedMemories.Contains(autoStreamingMemory))
					{
						ParentInstrument.Memories.LinkedMemories.Remove(autoStreamingMemory);
						if (autoStreamingMemory.ParentInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Bicros)
						{
							IAudiologyInstrument secondInstrument = autoStreamingMemory.ParentInstrument.GetOtherSideInstrument();
							secondInstrument.Memories.LinkedMemories.Remove(secondInstrument.GetMemory(autoStreamingMemory.MemoryIndex));
						}
					}

					autoStreamingMemory.MemoryEnvironment = autoStreamingMemoryEnvironment;

				}
			}
		}

		/// <summary>
		/// The per-position strings are built once per instance on first use, so position must be a
		/// valid index into that list.
		/// </summary>
		protected void CalculateAndSetPerformanceString(int position)
		{
			if (!m_performanceListFilled)
			{
				m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
				m_performanceListFilled = true;
			}

			SetPerformanceString(m_performanceStringList[position]);
		}

		#endregion

		/// <summary>
		/// Determines if a TV streamer is enabled
		/// </summary>
		private static bool IsTVStreamerEnabled(HIAInstrument hiaInstrument)
		{
			// A missing AudioStreamingEnabled adjustment counts as no TV streamer; any non-zero
			// position counts as enabled.
			var audioStreamingEnabled = hiaInstrument.Adjustments["AudioStreamingEnabled"];
			if (audioStreamingEnabled != null && audioStreamingEnabled.Position != 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true at the first match, checked in this order: the AudioStreaming feature
		/// together with decoupled streamer support or both cell streamer features; then an enabled
		/// microphone streamer; otherwise a scan of the memories.
		/// </summary>
		private static bool IsStreamingEnabledOnAnyMemory(HIAInstrument hiaInstrument)
		{
			if (hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AudioStreaming))
			{
				if (hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DecoupledStreamerSupport)
					|| (hiaInstrument.Has(AudiologyFeature.CellStreamerProgram) && hiaInstrument.Has(AudiologyFeature.CellStreamerControl)))
				{
					return true;
				}
			}

			if (CommonAdjustmentFunctions.IsAMicrophoneStreamerEnabled(hiaInstrument))
			{
				return true;
			}

			return IsTVStreamingEnabledOnAnyMemory(hiaInstrument);
		}

		/// <summary>
		/// Returns true for the first memory that is not the auto-streaming memory, has a
		/// Streaming-type environment, and either lacks an AudioStreamingOverrideEnabled adjustment
		/// or has it at 0. With no such memory, including no memories at all, it returns false.
		/// </summary>
		private static bool IsTVStreamingEnabledOnAnyMemory(HIAInstrument hiaInstrument)
		{
			foreach (IMemory mem in hiaInstrument.Memories)
			{
				if (!mem.IsAutoStreamingMemory && mem.MemoryEnvironment.GetMemoryEnvironmentType() == MemoryEnvironmentType.Streaming)
				{
					IMemoryAdjustment audioStreamingOverrideEnabled = mem.Adjustments["AudioStreamingOverrideEnabled"];
					if (audioStreamingOverrideEnabled == null || audioStreamingOverrideEnabled.Position == 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// This method will Sync Auto Streaming Environments to Other Audio Streamers on the instrument
		/// </summary>
		public void SyncAutoStreamerEnabled(HIAInstrument hiaInstrument, AudioStreamers streamer, bool turnOn)
		{
			// Turning on requires the switch at 0, and turning off requires it at 1, each only
			// when no other streamer is on. CheckAutoStreamingState runs in both cases and can
			// still disable the switch and reset it to 0.
			if (turnOn)
			{
				if (Position == 0 && IsOnlyStreamer(hiaInstrument, streamer))
				{
					// No other streamers are on, turn auto streamer on
					Position = 1;
				}
			}
			else
			{
				if (Position == 1 && IsOnlyStreamer(hiaInstrument, streamer))
				{
					// Found no other streamers that are on, turn auto streamer off
					Position = 0;
				}
			}
			CheckAutoStreamingState();
		}

		/// <summary>
		/// Determines if a specific streamer is the only audio streamer
		/// </summary>
		private bool IsOnlyStreamer(HIAInstrument hiaInstrument, AudioStreamers streamer)
		{
			// Another streamer makes the answer false only if its adjustment exists and sits at
			// position 1; the caller's own streamer is skipped. For example, with streamer
			// RemoteMic and MiniMobileEnabled at 1, the second check fails and the result is
			// false.
			IInstrumentAdjustment tvStreamerAdjustment = hiaInstrument.Adjustments["AudioStreamingEnabled"];
			IInstrumentAdjustment remoteMicAdjustment = hiaInstrument.Adjustments["RemoteMicEnabled"];
			IInstrumentAdjustment miniMobileAdjustment = hiaInstrument.Adjustments["MiniMobileEnabled"];
			IInstrumentAdjustment cpedAdjustment = hiaInstrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"];
			if (streamer == AudioStreamers.RemoteMic || (remoteMicAdjustment == null || remoteMicAdjustment.Position != 1))
			{
				if (streamer == AudioStreamers.MiniMobile || (miniMobileAdjustment == null || miniMobileAdjustment.Position != 1))
				{
					if (streamer == AudioStreamers.TVStreamer || (tvStreamerAdjustment == null || tvStreamerAdjustment.Position != 1))
					{
						// CPED is checked last, so when the caller is CPED itself the answer is
						// already true at this point.
						if (streamer != AudioStreamers.CPED)
						{
							return cpedAdjustment == null || cpedAdjustment.Position != 1;
						}
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Passing allowPositionChanges as false limits this to enabled states and leaves both this
		/// switch's position and the override's position as they are.
		/// </summary>
		public void CheckAutoStreamingState(bool allowPositionChanges = true)
		{
			// Check to see if we need to enable this adjustment
			HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
			// Mirrors the condition ChangeThingsThatAffectMyself uses, so the switch is enabled
			// exactly when a turn-on would not be forced back to 0.
			if (CommonAdjustmentFunctions.IsAMicrophoneStreamerEnabled(hiaInstrument) ||
				(IsTVStreamerEnabled(hiaInstrument) && IsStreamingEnabledOnAnyMemory(hiaInstrument)))
			{
				SetEnabled(true);
			} else
			{
				SetEnabled(false);
				if (allowPositionChanges && Position != 0)
				{
					Position = 0;
				}
			}
			// Check to see if the Audio Streaming override needs to be enabled
			HIAAudioStreamingOverrideEnabled asoe = hiaInstrument.Memories.FirstOrDefault(x => x.IsAutoStreamingMemory)?.Adjustments["AudioStreamingOverrideEnabled"] as HIAAudioStreamingOverrideEnabled;
			if (asoe != null)
			{
				// With auto streaming on and a TV streamer on, but no other memory streaming TV,
				// the override is forced to 1 and disabled.
				if (Position == 1 && IsTVStreamerEnabled(hiaInstrument) && !IsTVStreamingEnabledOnAnyMemory(hiaInstrument))
				{
					if (allowPositionChanges)
					{
						asoe.Position = 1;
					}
					asoe.Enable(false);
				} else if (Position == 1 && IsTVStreamingEnabledOnAnyMemory(hiaInstrument) && asoe.Position == 1)
				{
					if (allowPositionChanges)
					{
						asoe.Position = 0;
					}
					asoe.Enable(false);
				}
			}
		}
	}
}

/*
 * Builds Tatra-family hearing instrument objects on top of the HIA builder by overriding factory
 * hooks that choose which channel, memory and adjustment classes to create. Many of those choices
 * switch on definition features such as DualCompressionCrossover or on firmware checks, and some
 * hooks return null instead of an adjustment. After the base class adds adjustments, a feature
 * builder is attached to the TatraInstrument, and the two Reflect overrides later use that
 * builder's notification centers to broadcast adjustment syncs. Beep-tone indicators are
 * registered by IndicatorID, and channels get a frequency range group from their model center
 * frequency. Instruments can be rebuilt either from an XML string, by pulling out named section
 * elements, or from a byte buffer.
 */
using System;
using System.Xml;
using Zenrovio.Framework;
using Zenrovio.Framework.IO;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.FeatureNotification;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Feature;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Serialization;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
	/// <summary>
	/// Abstract, so concrete builders derive from it; the indicator helpers and
	/// CreateFeatureBuilder are virtual so subclasses can change indicator registration and the
	/// feature builder type.
	/// </summary>
	public abstract class TatraInstrumentBuilder : HIAInstrumentBuilder
	{
		/// <summary>
		/// Order matters: the base adds its adjustments first, and only then is the feature builder
		/// created and its long-running features composed, so the builder is created against an
		/// instrument that already holds the base adjustments.
		/// </summary>
		protected override void AddFeatureAdjustments(IAudiologyInstrument audInst)
		{
			base.AddFeatureAdjustments(audInst);
			InitializeFeatureBuilder(audInst);
		}

		/// <summary>
		/// Registers beep-tone indicators after the base ones, and nothing here is added unless the
		/// definition supports TonesMemoryChange. Each indicator is added only when its Enabled
		/// adjustment exists, with a null from the indexer meaning absent. The Level, Frequency and
		/// Alert adjustments passed alongside are not checked and may be null. Indicators without
		/// an alert pass null as the fourth argument.
		/// </summary>
		protected override void AddIndicatorManagers(HIAInstrument audInst)
		{
			base.AddIndicatorManagers(audInst);
		  
			if (audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.TonesMemoryChange))
			{
				AddLowBatteryIndicatorToIndicatorManager(audInst);
				AddPowerOnIndicatorToIndicatorManager(audInst);
				// The memory-change indicator and the stream-boost indicator nested below share
				// this presence check, so an instrument without MemoryChangeBeepTonesEnabled gets
				// neither of them.
				if (audInst.Adjustments["MemoryChangeBeepTonesEnabled"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(IndicatorID.MemChange, new MemChangeIndicator(
						audInst.Adjustments["MemoryChangeBeepTonesEnabled"],
						audInst.Adjustments["MemoryChangeBeepTonesLevel"],
						audInst.Adjustments["MemoryChangeBeepTonesFrequency"],
						audInst.Adjustments["MemoryChangeBeepTonesAlert"]));

					if (audInst.Adjustments["TruLinkStreamBoostMemoryChangeBeepToneEnabled"] != null)
					{
						IIndicator streamingAdjustBoostIndicator = new TruLinkStreamBoostMemoryChangeIndicator(
							audInst.Adjustments["TruLinkStreamBoostMemoryChangeBeepToneEnabled"],
							audInst.Adjustments["TruLinkStreamBoostMemoryChangeBeepToneLevel"],
							audInst.Adjustments["TruLinkStreamBoostMemoryChangeBeepToneFrequency"],
							null);

						audInst.IndicatorMgr.Indicators.Add(IndicatorID.TruLinkStreamBoostMemoryChangeBeepTone, streamingAdjustBoostIndicator);

						// Both indicators are added to Indicators before the ForceValue dependency
						// from MemChange to the stream-boost indicator is declared. The dependency
						// exists only when the stream-boost indicator reports
						// PreventManualChanges.
						if (streamingAdjustBoostIndicator.PreventManualChanges)
						{
							audInst.IndicatorMgr.AddDependency(
								IndicatorID.MemChange,
								IndicatorID.TruLinkStreamBoostMemoryChangeBeepTone,
								IndicatorDependencyType.ForceValue);
						}
					}
				}
				
				if (audInst.Adjustments["TelephoneBeepTonesEnabled"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(IndicatorID.Phone, new TelephoneIndicator(
						audInst.Adjustments["TelephoneBeepTonesEnabled"],
						audInst.Adjustments["TelephoneBeepTonesLevel"],
						audInst.Adjustments["TelephoneBeepTonesFrequency"],
						null));
				}

				// The four volume-control helpers are virtual and run in this order: max, home
				// (registered as VCProgrammed), step (plus and minus), min.
				AddVCMaxIndicatorToIndicatorManager(audInst);
				
				AddVCHomeIndicatorToIndicatorManager(audInst);

				AddVCStepIndicatorToIndicatorManager(audInst);

				AddVCMinIndicatorToIndicatorManager(audInst);

				if (audInst.Adjustments["StandbyBeepTonesEnabled"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(IndicatorID.Standby, new StandbyIndicator(
						audInst.Adjustments["StandbyBeepTonesEnabled"],
						audInst.Adjustments["StandbyBeepTonesLevel"],
						audInst.Adjustments["StandbyBeepTonesFrequency"],
						null));
				}

				// The self-check indicators depend on SelfDiagEnable rather than on their own
				// Enabled adjustments. The pass indicator is built from the SelfDiagPass
				// adjustments whenever SelfDiagEnable exists.
				if (audInst.Adjustments["SelfDiagEnable"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(
						IndicatorID.SelfDiagPass,
						new SelfCheckIndicator(
						IndicatorID.SelfDiagPass,
						audInst.Adjustments["SelfDiagPassBeepTonesEnabled"],
						audInst.Adjustments["SelfDiagPassBeepToneLevel"],
						audInst.Adjustments["SelfDiagPassBeepToneFrequency"],
						audInst.Adjustments["SelfDiagPassBeepToneAlert"]));

					// Both fail-and-reminder branches register under
					// IndicatorID.SelfDiagFailAndReminder and use the SelfDiagFail enabled and
					// level adjustments. They differ in which frequency adjustment name is
					// present, and only the second branch passes an alert adjustment.
					if (audInst.Adjustments["SelfDiagFailAndReminderBeepToneFrequency"] != null)
					{
						audInst.IndicatorMgr.Indicators.Add(
						IndicatorID.SelfDiagFailAndReminder,
						new SelfCheckIndicator(
						IndicatorID.SelfDiagFailAndReminder,
						audInst.Adjustments["SelfDiagFailBeepTonesEnabled"],
						audInst.Adjustments["SelfDiagFailBeepToneLevel"],
						audInst.Adjustments["SelfDiagFailAndReminderBeepToneFrequency"],
						null));
					}

					if (audInst.Adjustments["SelfDiagFailBeepToneFrequency"] != null)
					{
						audInst.IndicatorMgr.Indicators.Add(
						IndicatorID.SelfDiagFailAndReminder,
						new SelfCheckIndicator(
						IndicatorID.SelfDiagFailAndReminder,
						audInst.Adjustments["SelfDiagFailBeepTonesEnabled"],
						audInst.Adjustments["SelfDiagFailBeepToneLevel"],
						audInst.Adjustments["SelfDiagFailBeepToneFrequency"],
						audInst.Adjustments["SelfDiagFailBeepToneAlert"]));
					}
				}
				

				
				if (audInst.Adjustments["ReminderBeepTonesEnabled"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(
						IndicatorID.Reminder,
						new ReminderIndicator(
						audInst.Adjustments["ReminderBeepTonesEnabled"],
						audInst.Adjustments["ReminderBeepTonesLevel"],
						audInst.Adjustments["ReminderBeepToneFrequency"],
						audInst.Adjustments["ReminderBeepToneAlert"]));
				}

				if (audInst.Adjustments["DTMFUnlockBeepToneEnabled"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(IndicatorID.T2Wake, new T2WakeIndicator(
						audInst.Adjustments["DTMFUnlockBeepToneEnabled"],
						audInst.Adjustments["DTMFUnlockBeepToneLevel"],
						audInst.Adjustments["DTMFUnlockBeepToneFrequency"],
						null));
				}

				if (audInst.Adjustments["ANCSBeepToneEnabled"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(IndicatorID.AncsAlert, new ANCSAlertIndicator(
						audInst.Adjustments["ANCSBeepToneEnabled"],
						audInst.Adjustments["ANCSBeepToneLevel"],
						audInst.Adjustments["ANCSBeepToneFrequency"],
						null));
				}

				if (audInst.Adjustments["SpecialFeatureBeepToneEnabled"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(IndicatorID.SpecialFeature, new SpecialFeatureIndicator(
						audInst.Adjustments["SpecialFeatureBeepToneEnabled"],
						audInst.Adjustments["SpecialFeatureBeepToneLevel"],
						audInst.Adjustments["SpecialFeatureBeepToneFrequency"],
						null));
				}

				if (audInst.Adjustments["NoiseControlBeepToneEnabled"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(IndicatorID.NoiseControlMode, new NoiseControlIndicator(
						audInst.Adjustments["NoiseControlBeepToneEnabled"],
						audInst.Adjustments["NoiseControlBeepToneLevel"],
						audInst.Adjustments["NoiseControlBeepToneFrequency"],
						null));
				}

				if (audInst.Adjustments["PhoneAlertIndicatorToneEnabled"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(IndicatorID.PhoneAlert, new PhoneAlertIndicator(
						audInst.Adjustments["PhoneAlertIndicatorToneEnabled"],
						audInst.Adjustments["PhoneAlertIndicatorToneLevel"],
						audInst.Adjustments["PhoneAlertIndicatorToneFrequency"],
						null));
				}

				// Only these indicators receive an Alert adjustment: GenericFail, MemChange,
				// SelfDiagPass, the second SelfDiagFailAndReminder branch, Reminder and
				// LowBattery. All the others pass null.
				if (audInst.Adjustments["GenericFailBeepToneEnabled"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(IndicatorID.GenericFail, new GenericFailIndicator(
						audInst.Adjustments["GenericFailBeepToneEnabled"],
						audInst.Adjustments["GenericFailBeepToneLevel"],
						audInst.Adjustments["GenericFailBeepToneFrequency"],
						audInst.Adjustments["GenericFailBeepToneAlert"]));
				}

				if (audInst.Adjustments["CrosStreamStartBeepTonesEnabled"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(IndicatorID.CrosStreamStart, new CrosStreamStartIndicator(
						audInst.Adjustments["CrosStreamStartBeepTonesEnabled"],
						audInst.Adjustments["CrosStreamStartBeepTonesLevel"],
						audInst.Adjustments["CrosStreamStartBeepTonesFrequency"],
						null));
				}

				if (audInst.Adjustments["CrosStreamStopBeepTonesEnabled"] != null)
				{
					audInst.IndicatorMgr.Indicators.Add(IndicatorID.CrosStreamStop, new CrosStreamStopIndicator(
						audInst.Adjustments["CrosStreamStopBeepTonesEnabled"],
						audInst.Adjustments["CrosStreamStopBeepTonesLevel"],
						audInst.Adjustments["CrosStreamStopBeepTonesFrequency"],
						null));
				}
			}
		}		

		/// <summary>
		/// Virtual so a subclass can replace it. AddIndicatorManagers calls it right after the
		/// low-battery indicator.
		/// </summary>
		protected virtual void AddPowerOnIndicatorToIndicatorManager(IAudiologyInstrument audInst)
		{
			if (audInst.Adjustments["PowerOnBeepTonesEnabled"] != null)
			{
				audInst.IndicatorMgr.Indicators.Add(IndicatorID.PowerOn, new PowerOnIndicator(
					audInst.Adjustments["PowerOnBeepTonesEnabled"],
					audInst.Adjustments["PowerOnBeepTonesLevel"],
					audInst.Adjustments["PowerOnBeepTonesFrequency"],
					null));
				// The chime flag is set after Add by looking the indicator up again by its ID.
				// PowerOn is the only indicator this class marks as chimes.
				audInst.IndicatorMgr.Indicators[IndicatorID.PowerOn].IsChimes = true;
			}
		}

		/// <summary>
		/// Registered only when LowBatteryBeepTonesEnabled exists. Unlike most tone indicators, it
		/// passes the Alert adjustment.
		/// </summary>
		protected virtual void AddLowBatteryIndicatorToIndicatorManager(IAudiologyInstrument audInst)
		{
			if (audInst.Adjustments["LowBatteryBeepTonesEnabled"] != null)
			{
				audInst.IndicatorMgr.Indicators.Add(IndicatorID.LowBattery, new LowBatteryIndicator(
					audInst.Adjustments["LowBatteryBeepTonesEnabled"],
					audInst.Adjustments["LowBatteryBeepTonesLevel"],
					audInst.Adjustments["LowBatteryBeepTonesFrequency"],
					audInst.Adjustments["LowBatteryBeepTonesAlert"]));
			}
		}

		/// <summary>
		/// The home-position volume tone is registered under IndicatorID.VCProgrammed and is built
		/// from the generic VolumeControlBeepTones adjustments, not from VC-specific names.
		/// </summary>
		protected virtual void AddVCHomeIndicatorToIndicatorManager(IAudiologyInstrument ai)
		{
			
			if (ai.Adjustments["VolumeControlBeepTonesEnabled"] != null)
			{
				ai.IndicatorMgr.Indicators.Add(IndicatorID.VCProgrammed, new VolumeControlProgrammedIndicator(
					ai.Adjustments["VolumeControlBeepTonesEnabled"],
					ai.Adjustments["VolumeControlBeepTonesLevel"],
					ai.Adjustments["VolumeControlBeepTonesFrequency"],
					null));
			}
		}

		protected virtual void AddVCMaxIndicatorToIndicatorManager(IAudiologyInstrument ai)
		{
			if (ai.Adjustments["VCMaxBeepTonesEnabled"] != null)
			{
				ai.IndicatorMgr.Indicators.Add(IndicatorID.VCMax, new VolumeControlMaxIndicator(
					ai.Adjustments["VCMaxBeepTonesEnabled"],
					ai.Adjustments["VCMaxBeepTonesLevel"],
					ai.Adjustments["VCMaxBeepTonesFrequency"],
					null));
			}
		}

		protected virtual void AddVCMinIndicatorToIndicatorManager(IAudiologyInstrument ai)
		{
			if (ai.Adjustments["VCMinBeepTonesEnabled"] != null)
			{
				ai.IndicatorMgr.Indicators.Add(IndicatorID.VCMin, new VolumeControlMinIndicator(
					ai.Adjustments["VCMinBeepTonesEnabled"],
					ai.Adjustments["VCMinBeepTonesLevel"],
					ai.Adjustments["VCMinBeepTonesFrequency"],
					null));
			}
		}

		/// <summary>
		/// Handles VC plus and VC minus independently. When the instrument has its own VCIncrease
		/// or VCDecrease adjustments, the indicator is built from them, saved through
		/// SaveVcIncreaseAndDecreaseIndicators and registered in IndicatorMgr. Otherwise it is
		/// built from IncreasePlusDecreaseVCIndicatorAdjustments and only saved, so in that case
		/// IndicatorMgr holds no VCPlus or VCMinus entry.
		/// </summary>
		protected virtual void AddVCStepIndicatorToIndicatorManager(IAudiologyInstrument ai)
		{
			if (ai.Adjustments["VCIncreaseBeepTonesEnabled"] != null)
			{
				HIAIndicator increasedVolumeControlIndicator = new VolumeControlIncreaseIndicator(
					ai.Adjustments["VCIncreaseBeepTonesEnabled"],
					ai.Adjustments["VCIncreaseBeepTonesLevel"],
					ai.Adjustments["VCIncreaseBeepTonesFrequency"],
					null);
				SaveVcIncreaseAndDecreaseIndicators(ai, IndicatorID.VCPlus, increasedVolumeControlIndicator);

				ai.IndicatorMgr.Indicators.Add(IndicatorID.VCPlus, increasedVolumeControlIndicator);
			}
			else
			{
				// Fallback path: it uses the same adjustment names, looked up in the separate
				// IncreasePlusDecreaseVCIndicatorAdjustments collection.
				HIAIndicator increasedVolumeControlIndicator = new VolumeControlIncreaseIndicator(
					ai.IncreasePlusDecreaseVCIndicatorAdjustments["VCIncreaseBeepTonesEnabled"],
					ai.IncreasePlusDecreaseVCIndicatorAdjustments["VCIncreaseBeepTonesLevel"],
					ai.IncreasePlusDecreaseVCIndicatorAdjustments["VCIncreaseBeepTonesFrequency"],
					null);
				SaveVcIncreaseAndDecreaseIndicators(ai, IndicatorID.VCPlus, increasedVolumeControlIndicator);
			}

			if (ai.Adjustments["VCDecreaseBeepTonesEnabled"] != null)
			{
				HIAIndicator decreasedVolumeControlIndicator = new VolumeControlDecreaseIndicator(
					ai.Adjustments["VCDecreaseBeepTonesEnabled"],
					ai.Adjustments["VCDecreaseBeepTonesLevel"],
					ai.Adjustments["VCDecreaseBeepTonesFrequency"],
					null);
				SaveVcIncreaseAndDecreaseIndicators(ai, IndicatorID.VCMinus, decreasedVolumeControlIndicator);

				ai.IndicatorMgr.Indicators.Add(IndicatorID.VCMinus, decreasedVolumeControlIndicator);
			}
			else
			{
				HIAIndicator decreasedVolumeControlIndicator = new VolumeControlDecreaseIndicator(
					ai.IncreasePlusDecreaseVCIndicatorAdjustments["VCDecreaseBeepTonesEnabled"],
					ai.IncreasePlusDecreaseVCIndicatorAdjustments["VCDecreaseBeepTonesLevel"],
					ai.IncreasePlusDecreaseVCIndicatorAdjustments["VCDecreaseBeepTonesFrequency"],
					null);
				SaveVcIncreaseAndDecreaseIndicators(ai, IndicatorID.VCMinus, decreasedVolumeControlIndicator);
			}
		}

		/// <summary>
		/// Relies on the instrument being a TatraInstrument, which CreateInstrumentObject produces.
		/// With any other type the as-cast yields null and the property access throws a
		/// NullReferenceException. Both Reflect overrides read FeatureBuilder without a null check,
		/// so they depend on this having run for the instrument.
		/// </summary>
		private void InitializeFeatureBuilder(IAudiologyInstrument instrument)
		{
			(instrument as TatraInstrument).FeatureBuilder = CreateFeatureBuilder(instrument);
			(instrument as TatraInstrument).FeatureBuilder.ComposeLongRunningFeatures();
		}

		/// <summary>
		/// After the base reflection, this notifies features subscribed to memory-adjustment syncs,
		/// passing the memory index and the trusted flag. When no notification center of that type
		/// is returned, nothing is broadcast. The reflectEnvironmentAlso and isTestMode flags reach
		/// only the base call.
		/// </summary>
		protected override void ReflectMemoryAdjustmentsForFeatures(IMemory memory, bool trusted, bool reflectEnvironmentAlso, bool isTestMode)
		{
			base.ReflectMemoryAdjustmentsForFeatures(memory, trusted, reflectEnvironmentAlso, isTestMode);

			var syncMemoryAdjustmentsNotificationCenter = (memory.ParentInstrument as TatraInstrument).
				FeatureBuilder.GetFeatureNotificationCenter<ISyncMemoryAdjustmentsNotification>();

			if (syncMemoryAdjustmentsNotificationCenter != null)
			{
				syncMemoryAdjustmentsNotificationCenter.
					BroadcastSyncMemoryAdjustmentsNotification(memory.MemoryIndex, trusted);
			}
		}

		/// <summary>
		/// Same pattern at instrument level: the base runs first, then the trusted flag alone is
		/// broadcast if an ISyncInstrumentAdjustmentsNotification center exists.
		/// </summary>
		protected override void ReflectInstrumentAdjustmentsForFeatures(IAudiologyInstrument audInst, bool trusted)
		{
			base.ReflectInstrumentAdjustmentsForFeatures(audInst, trusted);

			var syncInstrumentAdjustmentsNotificationCenter = (audInst as TatraInstrument).
				FeatureBuilder.GetFeatureNotificationCenter<ISyncInstrumentAdjustmentsNotification>();
			if (syncInstrumentAdjustmentsNotificationCenter != null)
			{
				syncInstrumentAdjustmentsNotificationCenter.
					BroadcastSyncInstrumentAdjustmentsNotification(trusted);
			}
		}

		/// <summary>
		/// Virtual factory called by InitializeFeatureBuilder, so a subclass can return a different
		/// ITatraFeatureBuilder. The default passes the instrument cast to TatraInstrument, along
		/// with an empty string.
		/// </summary>
		protected virtual ITatraFeatureBuilder CreateFeatureBuilder(IAudiologyInstrument instrument)
		{
			return new TatraInstrumentFeatureBuilder<TatraInstrument>(instrument as TatraInstrument, string.Empty);
		}

		/// <summary>
		/// Hands the same product-catalog array to the GSoft, GAverage and GLoud adjustments of
		/// every channel, skipping any of the three a channel lacks. Every adjustment receives the
		/// same array reference, not a copy made here.
		/// </summary>
		protected override void FillAllMaxGainAdjustmentsWithGainAtCompThresholdValues(IMemory memory, double[] defaultGainAtCompThresholdValuesFromProductCatalog)
		{
			foreach (HIAChannel ch in memory.Channels)
			{
				if (ch.Adjustments["GSoft"] != null)
				{
					(ch.Adjustments["GSoft"] as HIAGSoftAdjustment).SetMaxGainValuesPerChannel(defaultGainAtCompThresholdValuesFromProductCatalog);
				}

				if (ch.Adjustments["GAverage"] != null)
				{
					((HIAGAverageAdjustment)ch.Adjustments["GAverage"]).SetMaxGainValuesPerChannel(defaultGainAtCompThresholdValuesFromProductCatalog);
				}
				
				if (ch.Adjustments["GLoud"] != null)
				{
					(ch.Adjustments["GLoud"] as HIAGLoudAdjustment).SetMaxGainValuesPerChannel(defaultGainAtCompThresholdValuesFromProductCatalog);
				}
			}
		}

		/// <summary>
		/// Lets the base create and fill the channel, then tags it with a frequency range group.
		/// The cast assumes CreateChannel produced a TatraChannel. For a product family outside the
		/// Topaz-based sets, DetermineFrequencyRangeGroup throws an ArgumentException before the
		/// channel is returned.
		/// </summary>
		protected override IChannel CreateChannelAndFill(AudiologyInstrumentConfig audiologyInstrumentConfig,
																									 IMemory parentMemory,
																									 int channelIndex)
		{
			var channel = base.CreateChannelAndFill(audiologyInstrumentConfig, parentMemory, channelIndex) as TatraChannel;

			channel.SetFrequencyRangeGroupType(DetermineFrequencyRangeGroup(audiologyInstrumentConfig.ProductFamily, channel));

			return channel;
		}
		
		/// <summary>
		/// Topaz-based 16, 12 and 8 families use a three-group split, and Topaz-based 6 and 4
		/// families use a two-group split. Any other family throws, so a new family has to be added
		/// here to be built.
		/// </summary>
		private FrequencyRangeGroupType DetermineFrequencyRangeGroup(ProductFamily productFamily, TatraChannel channel)
		{
			if (productFamily.IsTopazBased16Instrument() ||
				productFamily.IsTopazBased12Instrument() ||
				productFamily.IsTopazBased8Instrument())
			{
				return DetermineLowMidHighFrequencyRangeGroup(channel);
			}

			if (productFamily.IsTopazBased6Instrument() ||
				productFamily.IsTopazBased4Instrument())
			{
				return DetermineLowHighFrequencyRangeGroup(channel);

			}

			throw new ArgumentException("Unknown Tatra-based Product Family: " + productFamily);
		}

		/// <summary>
		/// Two groups split at 1750, the upper edge of the band with third argument 3 in
		/// CrossoverFrequencies. Example: a center of 1500 gives LowGroup, and a center of exactly
		/// 1750 or 2000 gives HighGroup.
		/// </summary>
		private FrequencyRangeGroupType DetermineLowHighFrequencyRangeGroup(
			TatraChannel channel)
		{
			if (channel.ModelCenterFrequency >= 1750)
			{
				return FrequencyRangeGroupType.HighGroup;
			}

			return FrequencyRangeGroupType.LowGroup;
		}

		/// <summary>
		/// Three groups split at 1750 and 3750, matching the band edges after the entries with
		/// third argument 3 and 7. Example: 1500 is LowGroup, 1750 and 3000 are MidGroup, and 3750
		/// and 6000 are HighGroup.
		/// </summary>
		private FrequencyRangeGroupType DetermineLowMidHighFrequencyRangeGroup(
			TatraChannel channel)
		{
			if (channel.ModelCenterFrequency < 1750)
			{
				return FrequencyRangeGroupType.LowGroup;
			}

			if (channel.ModelCenterFrequency < 3750)
			{
				return FrequencyRangeGroupType.MidGroup;
			}

			return FrequencyRangeGroupType.HighGroup;
		}

		/// <summary>
		/// Sixteen contiguous bands from 100 to 7750. The first spans 100 to 250, the second 250 to
		/// 750, and each later band is 500 wide, starting where the previous one ends, with the
		/// third argument running 0 to 15 in order. A new array of new objects is built on every
		/// get, so changing one result does not affect later reads.
		/// </summary>
		protected override HIAChannelFrequency[] CrossoverFrequencies
		{
			get 
			{
				return new HIAChannelFrequency[]
					{
					new HIAChannelFrequency(100, 250, 0),
					new HIAChannelFrequency(250, 750, 1),
					new HIAChannelFrequency(750, 1250, 2),
					new HIAChannelFrequency(1250, 1750, 3),
					new HIAChannelFrequency(1750, 2250, 4),
					new HIAChannelFrequency(2250, 2750, 5),
					new HIAChannelFrequency(2750, 3250, 6),
					new HIAChannelFrequency(3250, 3750, 7),
					new HIAChannelFrequency(3750, 4250, 8),
					new HIAChannelFrequency(4250, 4750, 9),
					new HIAChannelFrequency(4750, 5250, 10),
					new HIAChannelFrequency(5250, 5750, 11),
					new HIAChannelFrequency(5750, 6250, 12),
					new HIAChannelFrequency(6250, 6750, 13),
					new HIAChannelFrequency(6750, 7250, 14),
					new HIAChannelFrequency(7250, 7750, 15)
					};
			}
		}

		/// <summary>
		/// Producing a TatraInstrument here is what the TatraInstrument casts elsewhere in this
		/// class rely on.
		/// </summary>
		protected override HIAInstrument CreateInstrumentObject(AudiologyInstrumentDefinition definition)
		{
			return new TatraInstrument(definition);
		}

		/// <summary>
		/// Returns a new adaptor on every call.
		/// </summary>
		public override HIAModelAdapter GetModelAdaptor(HIAInstrument ai)
		{
			return new TatraModelAdaptor(ai);
		}

		/// <summary>
		/// Decides the ear-hook build per shell code. xTW is true except for StyleID 13 or 17, xFT
		/// is always true, xRT is true only in the Zambezi product family group, and every other
		/// shell code is false.
		/// </summary>
		protected internal override bool BuildWithOccludedThinTubeEarHook(AudiologyInstrumentConfig config)
		{
			switch (config.ShellCode)
			{
				case ShellCode.xTW:
					if (config.StyleID == 13 || config.StyleID == 17)
					{
						return false;
					}
					return true;
				case ShellCode.xFT:
					return true;
				case ShellCode.xRT:
					if (config.ProductFamilyGroup == ProductFamilyGroup.Zambezi)
					{
						return true;
					}
					return false;
				default:
					return false;
			}
		}

		/// <summary>
		/// DualCompressionCrossover drives a set of related choices: this channel type, the memory
		/// type, the GSoft, band, GLoud and GAverage adjustments, and the three low-threshold
		/// adjustments, which are null when the feature is supported.
		/// </summary>
		protected override HIAChannel CreateChannel(IAudiologyInstrument ai)
		{
			if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionCrossover))
			{
				return new TatraDualCompressionChannel(ai.Definition);
			}
			return new TatraChannel(ai.Definition);
		}

		protected override HIAMemory CreateMemory(IAudiologyInstrument ai)
		{
			if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionCrossover))
			{
				return new Tatra3GainControlMemory();
			}
			return new TatraMemory();
		}

		protected override HIAGSoftAdjustment CreateGSoftAdjustment(AudiologyInstrumentDefinition definition)
		{
			if (definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionCrossover))
			{
				return new TatraDualCompRatioGSoftAdjustment();
			}
			return new TatraGSoftAdjustment();
		}

		/// <summary>
		/// Without dual compression, band adjustments come from the base class rather than from a
		/// Tatra class.
		/// </summary>
		protected override HIABandAdjustment CreateBandAdjustment(int bandNumber, AudiologyInstrumentDefinition definition)
		{
			if (definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionCrossover))
			{
				return new TatraDualCompRatioBandAdjustment(bandNumber);
			}
			return base.CreateBandAdjustment(bandNumber, definition);
		}

		protected override HIAGLoudAdjustment CreateGLoudAdjustment(AudiologyInstrumentDefinition definition)
		{
			if (definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionCrossover))
			{
				return new TatraDualCompRatioGLoudAdjustment();
			}
			return new TatraGLoudAdjustment();
		}

		/// <summary>
		/// Returns null when DualCompressionCrossover is not supported, unlike GSoft and GLoud,
		/// which fall back to Tatra-specific classes.
		/// </summary>
		protected override HIAGAverageAdjustment CreateGAverageAdjustment(AudiologyInstrumentDefinition definition)
		{
			if (definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionCrossover))
			{
				return new TatraDualCompRatioGAverageAdjustment();
			}

			return null;
		}

		/// <summary>
		/// This and the following tone frequency, level and enabled factories each return a fresh
		/// Tatra-specific adjustment, ignoring the instrument argument.
		/// </summary>
		protected override HIAShutdownToneFrequency CreateShutdownToneFrequency(HIAInstrument instrument)
		{
			return new TatraShutdownToneFrequency();
		}

		protected override HIALowBatteryBeepTonesFrequency CreateLowBatteryBeepTonesFrequency(IAudiologyInstrument ai)
		{
			return new TatraLowBatteryBeepTonesFrequency();
		}

		protected override HIAMemoryChangeBeepTonesFrequency CreateMemoryChangeBeepTonesFrequency(IAudiologyInstrument ai)
		{
			return new TatraMemoryChangeBeepTonesFrequency();
		}

		protected override HIASelfDiagPassBeepToneFrequency CreateSelfDiagPassBeepToneFrequency()
		{
			return new TatraSelfDiagPassBeepToneFrequency();
		}

		protected override HIASelfDiagFailAndReminderBeepToneFrequency CreateSelfDiagFailAndReminderBeepToneFrequency()
		{
			return new TatraSelfDiagFailAndReminderBeepToneFrequency();
		}

		protected override HIAStandbyBeepTonesFrequencyAdjustment CreateHIAStandbyBeepTonesFrequencyAdjustment(IAudiologyInstrument ai)
		{
			return new TatraStandbyBeepTonesFrequencyAdjustment();
		}

		protected override HIAVolumeControlBeepTonesFrequencyAdjustment CreateVCBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
		{
			return new TatraVolumeControlBeepTonesFrequencyAdjustment();
		}

		protected override HIAVolumeControlBeepTonesEnabledAdjustment CreateVCBeepToneEnabledAdjustment(IAudiologyInstrument ai)
		{
			return new TatraVolumeControlBeepTonesEnabledAdjustment();
		}

		protected override HIAVolumeControlBeepTonesLevelAdjustment CreateVCBeepToneLevelAdjustment(IAudiologyInstrument ai)
		{
			return new TatraVolumeControlBeepTonesLevelAdjustment();
		}

		protected override HIAMemoryChangeBeepTonesLevel CreateMemoryChangeBeepTonesLevel(IAudiologyInstrument ai)
		{
			return new TatraMemoryChangeBeepTonesLevel();
		}

		protected override HIATelephoneBeepTonesLevelAdjustment CreateHIATelephoneBeepTonesLevelAdjustment(IAudiologyInstrument ai)
		{
			return new TatraTelephoneBeepTonesLevelAdjustment();
		}

		protected override HIAInstrumentAdjustmentBase CreateHIATelephoneBeepTonesEnabledAdjustment(IAudiologyInstrument ai)
		{
			return new TatraTelephoneBeepTonesEnabledAdjustment();
		}

		protected override HIAInstrumentAdjustmentBase CreateMultiMemBeepToneEnabledAdjustment(IAudiologyInstrument ai)
		{
			return new TatraMemoryChangeBeepTonesEnabled();
		}	

		protected override MultiAdjustmentBase CreateHighFreqGainMultiAdjustment(IMemory parentMemory)
		{
			return new TatraHighFrequencyGainMultiAdjustment(parentMemory);
		}

		protected override MultiAdjustmentBase CreateLowFreqGainMultiAdjustment(IMemory parentMemory)
		{
			return new TatraLowFrequencyGainMultiAdjustment(parentMemory);
		}

		protected override MultiAdjustmentBase CreateOverallGainMultiAdjustment(IMemory parentMemory)
		{
			return new TatraOverallGainMultiAdjustment(parentMemory);
		}

		protected override HIAThresholdHighFrequencyFlat CreateThresholdHighFrequencyFlatAdjustment()
		{
			return null;
		}

		protected override HIAThresholdLowFrequencyFlat CreateThresholdLowFrequencyFlatAdjustment()
		{
			return null;
		}

		protected override HIAThresholdSpectrumType CreateThresholdSpectrumTypeAdjustment()
		{
			return null;
		}

		protected override MultiAdjustmentBase CreateUltraLowFreqGainMultiAdjustment(IMemory parentMemory)
		{
			return new TatraUltraLowFrequencyGainMultiAdjustment(parentMemory);
		}

		protected override HIAWindNoiseAttackReleaseAdjustment CreateHIAWindNoiseAttackReleaseAdjustment(IAudiologyInstrument ai)
		{
			return new TatraWindNoiseAttackReleaseAdjustment();
		}

		protected override HIAMachineNoiseAttackRelease CreateHIAMachineNoiseAttackRelease(IAudiologyInstrument ai)
		{
			return new TatraMachineNoiseAttackRelease();
		}
		
		/// <summary>
		/// Instruments on Evanston firmware or higher, as judged by HIAInstrumentBuilder, get no
		/// expansion attack/release adjustment. Older firmware gets the Tatra transition
		/// adjustment.
		/// </summary>
		protected override HIACompressionExpansionTransition CreateHIAExpansionAttackRelease(IAudiologyInstrument ai)
		{
			if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(ai))
				return null;

			return new TatraCompressionExpansionTransition();
		}

		/// <summary>
		/// Dynamic-directional switching thresholds are created only when the firmware is not
		/// Florence and the configuration is not Hawk. CreateHIADynDirTransitionStep applies the
		/// same test but returns the base HIA class.
		/// </summary>
		protected override HIADynDirSwitchingThresholds 
			CreateDynDirSwitchingThresholdsAdjustment(IAudiologyInstrument ai)
		{
			if (!IsFlorenceFirmwareVersion(ai) &&
				!ai.Definition.AudiologyInstrumentConfig.IsHawk())
			{
				return new TatraDynDirSwitchingThresholds();
			}
			
			return null;
		}

		protected override HIADynDirTransitionStep 
			CreateHIADynDirTransitionStep(IAudiologyInstrument ai)
		{
			if (!IsFlorenceFirmwareVersion(ai) &&
				!ai.Definition.AudiologyInstrumentConfig.IsHawk())
			{
				return new HIADynDirTransitionStep();
			}

			return null;
		}

		protected override HIAOtherSpeechAttackReleaseAdjustment CreateHIAOtherSpeechAttackReleaseAdjustment(IAudiologyInstrument ai)
		{
			return new TatraSpeechInNoiseAttackRelease();
		}

		/// <summary>
		/// AdaptiveNoiseManagement splits noise handling. Without it, the Tatra noise-only and
		/// speech-in-noise gain reductions are created. With it, both are null and
		/// CreateHIASingleMicNoiseReductionAdjustment builds the single-mic adjustment instead.
		/// </summary>
		protected override HIANoiseOnlyGainReduction CreateNoiseOnlyGainReduction(AudiologyInstrumentDefinition definition)
		{
			if (!definition.SupportsAudiologyFeature(AudiologyFeature.AdaptiveNoiseManagement))
			{
				return new TatraNoiseGainReductionAdjustment();
			}
			return null;
		}

		protected override HIANoiseManagementAdjustment CreateNoiseMgmtAdjustment()
		{
			return null;
		}

		protected override HIAOtherSpeechGainReductionAdjustment CreateOtherSpeechGainReduction(AudiologyInstrumentDefinition definition)
		{
			if (!definition.SupportsAudiologyFeature(AudiologyFeature.AdaptiveNoiseManagement))
			{
				return new TatraSpeechInNoiseGainReductionAdjustment();
			}

			return null;
		}

		protected override HIANoiseOnlyAttackRelease CreateHIANoiseOnlyAttackRelease(IAudiologyInstrument ai)
		{
			return new TatraNoiseAttackRelease();
		}

		protected override HIAOwnSpeechAttackReleaseAdjustment CreateHIAOwnSpeechAttackReleaseAdjustment()
		{
			return null;
		}

		protected override HIAFastOCL CreateFastOCLAdjustment(AudiologyInstrumentConfig config)
		{
			return null;
		}

		protected override HIAVoiceLanguageAdjustment CreateVoiceLanguageAdjustment()
		{
			return new HIAVoiceLanguageAdjustment();
		}

		protected override HIAVirtualVolumeControlAdjustment CreateVirtualVolumeControlAdjustment(Style style)
		{
			return null;
		}

		protected override HIAPhysicalVolumeControlEnabledAdjustment 
			CreatePhysicalVolumeControlAdjustmentEnable()
		{
			return null;
		}

		protected override HIALowThresholdAdjustment CreateLowThreshholdAdjustment(IAudiologyInstrument ai)
		{
			if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionCrossover))
			{
				return null;
			}
			return new TatraLowThresholdAdjustment();
		}

		protected override HIALowThresholdPresetsAdjustment CreateLowThreshholdPresetAdjustment(AudiologyInstrumentDefinition definition)
		{
			if (definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionCrossover))
			{
				return null;
			}
			return new HIALowThresholdPresetsAdjustment();
		}

		protected override HIALowThresholdPresetsActiveAdjustment CreateLowThreshholdPresetsActiveAdjustment(AudiologyInstrumentDefinition definition)
		{
			if (definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionCrossover))
			{
				return null;
			}
			return new HIALowThresholdPresetsActiveAdjustment();
		}

		/// <summary>
		/// This factory and those down to the DAI ones return the plain HIA adjustment only when
		/// their definition feature is supported. The three DTMF remote-programming adjustments
		/// share DtmfRemoteProgrammingEnable, and both DAI adjustments share DAIAdvanced.
		/// </summary>
		protected override HIAWhoopManagementEnabled CreateWhoopManagementEnabledAdjustment(IAudiologyInstrument ai)
		{
			if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.WhoopManagement))
			{
				return new HIAWhoopManagementEnabled();
			}
			return null;
		}

		protected override HIADTMFRemoteProgrammingEnable CreateDTMFRemoteProgrammingEnableAdjustment(IAudiologyInstrument ai)
		{
			if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.DtmfRemoteProgrammingEnable))
			{
				return new HIADTMFRemoteProgrammingEnable();
			}
			return null;
		}

		protected override HIADTMFRemoteProgrammingStartSessionFirstKey 
					CreateDTMFRemoteProgrammingStartSessionFirstKeyAdjustment(IAudiologyInstrument ai)
		{
			if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.DtmfRemoteProgrammingEnable))
			{
				return new HIADTMFRemoteProgrammingStartSessionFirstKey();
			}
			return null;
		}

		protected override HIADTMFRemoteProgrammingStartSessionSecondKey 
					CreateDTMFRemoteProgrammingStartSessionSecondKeyAdjustment(IAudiologyInstrument ai)
		{
			if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.DtmfRemoteProgrammingEnable))
			{
				return new HIADTMFRemoteProgrammingStartSessionSecondKey();
			}
			return null;
		}

		protected override HIADirectAudioInputAdvanced CreateDirectAudioInputAdvancedAdjustment(AudiologyInstrumentDefinition definition)
		{
			if (definition.SupportsAudiologyFeature(AudiologyFeature.DAIAdvanced))
			{
				return new HIADirectAudioInputAdvanced();
			}
			return null;
		}

		protected override HIADynamicAdvantageForDAIAdvancedAdjustment 
				CreateDynamicAdvantageForDAIAdvAdjustment(AudiologyInstrumentDefinition definition)
		{
			if (definition.SupportsAudiologyFeature(AudiologyFeature.DAIAdvanced))
			{
				return new HIADynamicAdvantageForDAIAdvancedAdjustment();
			}
			return null;
		}

		protected override HIAMaxOutputAdjustment CreateMaxOutputAdjustment()
		{
			return new TatraMaxOutputAdjustment();
		}

		protected override HIAAutomaticBeepTonesLevelChangeEnabledAdjustment 
			CreateHIAAutomaticBeepTonesLevelChangeEnabledAdjustment(IAudiologyInstrument ai)
		{
			return new TatraAutomaticBeepTonesLevelChangeEnabledAdjustment();
		}

		
		protected override HIAReminderDateIntervalAdjustment CreateReminderDateIntervalAdjustment()
		{
			return new TatraReminderDateIntervalAdjustment();
		}

		/// <summary>
		/// Unlike most adjustments here, this one receives the instrument in its constructor.
		/// </summary>
		protected override HIASingleMicNoiseReductionAdjustment 
					CreateHIASingleMicNoiseReductionAdjustment(IAudiologyInstrument ai)
		{
			if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.AdaptiveNoiseManagement))
			{
				return new HIASingleMicNoiseReductionAdjustment(ai);
			}
			return null;
		}

		protected override HIAMachineNoiseGainReductionAdjustment CreateHIAMachineNoiseGainReductionAdjustment(IAudiologyInstrument ai)
		{
			return new TatraMachineNoiseGainReductionAdjustment();
		}

		protected override HIAGestureCapacativeSweep CreateGestureCapacativeSweep(IAudiologyInstrument ai)
		{
			return new TatraGestureCapacativeSweep();
		}

		protected override HIAPushAndHoldSwitchPowerOnOffEnabled CreatePushAndHoldSwitchPowerOnOffEnabledAdjustment(IAudiologyInstrument ai)
		{
			return null;
		}

		protected override HIADigitalVolumeControlEnabledAdjustment 
			CreateDigitalVolumeControlAdjustmentEnable(IAudiologyInstrument ai)
		{
			return null;
		}

		protected override HIAExperienceManagerLevelAdjustment CreateExperienceManagerLevel(IAudiologyInstrument ai)
		{

			return new TatraExperienceManagerLevelAdjustment();
		}

		/// <summary>
		/// Checks circuit features in priority order and stops at the first match, so a definition
		/// with both RockerSwitch and Multifunction gets the rocker variant. The result can be
		/// null. For example, a Multifunction definition gets null when its firmware is neither
		/// Florence-or-higher with NewCapacativeMclApi nor Evanston, and a push-button definition
		/// gets null when its family matches none of the listed tests.
		/// </summary>
		protected override HIAGestureShortPress CreateShortPressAdjustment(IAudiologyInstrument ai)
		{
			HIAGestureShortPress toReturn = null;

			var productFamily = ai.Definition.AudiologyInstrumentConfig.ProductFamily;

			if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.RockerSwitchAndRelatedAdjustments))
			{
				toReturn = new TatraGestureRockerShortPress();
			}
			else if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.Multifunction) ||
					 ai.Definition.SupportsCircuitFeature(CircuitFeatures.GestureCapacativeMjolnir))
			{
				// Florence-or-higher firmware with the new capacitive API is checked before
				// Evanston. Evanston alone gets the plain capacitive touch.
				if (HIAInstrumentBuilder.IsFlorenceFirmwareVersionOrHigher(ai) &&
					ai.Definition.SupportsAudiologyFeature(AudiologyFeature.NewCapacativeMclApi))
				{
					toReturn = new TatraGestureCapacativeTouchWithPushButtonParameters();
				}
				else if (HIAInstrumentBuilder.IsEvanstonFirmwareVersion(ai))
				{
					toReturn = new TatraGestureCapacativeTouch();
				}
			}
			else if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.GestureCapacativeMjolnir20))
			{
				toReturn = new TatraGestureCapacativeTouch();
			}
			else if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.GestureCapacativeMjolnirClick))
			{
                // Topaz three and four/Hawk families get the variant that carries capacitive
                // parameters. Other Mjolnir-click families get the plain short press.
                if (productFamily.IsTopazThreeProductFamily() ||
					productFamily.IsTopazFourOrHawkProductFamily())
				{
					toReturn = new TatraGestureShortPressWithCapacativeParameters();
				}
				else
				{
                    toReturn = new TatraGestureShortPress();                    
                }
			}
			else if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.PushButtonPrimaryAndSecondaryParameters) &&
					ai.Definition.SupportsCircuitFeature(CircuitFeatures.PushButtonSimple))
			{
				// The memory-only short press needs both push-button features plus one of these:
				// Topaz two, three or four/Hawk; the Jupiter group without NewCapacativeMclApi; or
				// Topaz one when IsTatraFirmwareVersionOnInstrumentHigherThan1_1 holds.
				if (productFamily.IsTopazTwoProductFamily() ||
				   (productFamily.IsTopazThreeProductFamily()) ||
				   (productFamily.IsTopazFourOrHawkProductFamily()) ||
                   (ProductFamilyGroupExtensions.GetProductFamilyGroup(productFamily) == ProductFamilyGroup.Jupiter && 
					!ai.Definition.SupportsAudiologyFeature(AudiologyFeature.NewCapacativeMclApi)) ||
                   (productFamily.IsTopazOneProductFamily() && IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai)))
				{
					toReturn = new TatraGestureShortPressMemoryOnly();
				}
			}
			else if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.PushButtonPrimaryAndSecondaryParameters) &&
					IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai))
			{
				// Reached only when PushButtonSimple is absent, because a definition with both
				// push-button features takes the previous branch even when none of its family
				// tests match. Here only the firmware check decides.
				toReturn = new TatraGestureShortPressMemoryOnly();
			}

			return toReturn;
		}

		/// <summary>
		/// Created only for Ecosystem definitions that already hold a GestureShortPress adjustment,
		/// so the plain short press must be in ai.Adjustments before this hook runs. The extended,
		/// long and rotate E2E factories follow the same rule with their own keys.
		/// </summary>
		protected override HIAGestureShortPressE2E CreateShortPressE2EAdjustment(IAudiologyInstrument ai)
		{
			HIAGestureShortPressE2E toReturn = null;

            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Ecosystem) &&
                ai.Adjustments.ContainsKey("GestureShortPress"))
			{
				toReturn = new TatraGestureShortPressE2E();
			}

			return toReturn;
		}

		/// <summary>
		/// Uses the same priority order as the short press. A rocker definition always gets an
		/// extended press. Multifunction or Mjolnir capacitive needs Florence-or-higher firmware
		/// and NewCapacativeMclApi. Mjolnir click gets one only outside the Topaz three and
		/// four/Hawk families and with NewCapacativeMclApi. Every other case returns null.
		/// </summary>
		protected override HIAGestureExtendedPress CreateExtendedPressAdjustment(IAudiologyInstrument ai)
		{
			HIAGestureExtendedPress toReturn = null;

			if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.RockerSwitchAndRelatedAdjustments))
			{
				toReturn = new TatraGestureRockerExtendedPress();
			}
			else if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.Multifunction) ||
				ai.Definition.SupportsCircuitFeature(CircuitFeatures.GestureCapacativeMjolnir))
			{
				if (HIAInstrumentBuilder.IsFlorenceFirmwareVersionOrHigher(ai) &&
					ai.Definition.SupportsAudiologyFeature(AudiologyFeature.NewCapacativeMclApi))
				{
					toReturn = new TatraGestureCapacativeExtendedPress();
				}
			}
			else if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.GestureCapacativeMjolnirClick))
			{
				ProductFamily productFamily = ai.Definition.AudiologyInstrumentConfig.ProductFamily;
				if (!productFamily.IsTopazThreeProductFamily() &&
					!productFamily.IsTopazFourOrHawkProductFamily()	&&
					ai.Definition.SupportsAudiologyFeature(AudiologyFeature.NewCapacativeMclApi))
				{
					toReturn = new TatraGestureExtendedPress();
				}
			}

			return toReturn;
		}

		protected override HIAGestureExtendedPressE2E CreateExtendedPressE2EAdjustment(IAudiologyInstrument ai)
		{
			HIAGestureExtendedPressE2E toReturn = null;

            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Ecosystem) &&
                ai.Adjustments.ContainsKey("GestureExtendedPress"))
			{
				toReturn = new TatraGestureExtendedPressE2E();
			}

			return toReturn;
		}

		/// <summary>
		/// A long press exists only for definitions with primary/secondary push-button parameters.
		/// The family must not be one of the listed Gecko, Hawk and Ogre families, must not be any
		/// Gecko or Jaguar family, and must not make isHA15Or37 true.
		/// </summary>
		protected override HIAGestureLongPress CreateLongPressAdjustment(IAudiologyInstrument ai)
		{
			var productFamily = ai.Definition.AudiologyInstrumentConfig.ProductFamily;

			// True only when the family test and ProductType.Hearing_Aid both hold, so other
			// product types in those families are not excluded by this flag.
			bool isHA15Or37 = productFamily.IsTopazFourOrHawkProductFamily() &&
				ai.Definition.AudiologyInstrumentConfig.ProductType == ProductType.Hearing_Aid;
				
			if (((HIAInstrument)ai).Definition.SupportsCircuitFeature(CircuitFeatures.PushButtonPrimaryAndSecondaryParameters) &&
				productFamily != ProductFamily.Gecko_890_HP_93_DA &&
				productFamily != ProductFamily.Gecko_891_HP_101_DA &&
				productFamily != ProductFamily.Gecko_892_HP_89_DA &&
				productFamily != ProductFamily.Gecko_893_HP_86_DA &&
				productFamily != ProductFamily.Gecko_894_HP_78_DA &&
				productFamily != ProductFamily.Gecko_895_93_MVDA &&
				productFamily != ProductFamily.Gecko_896_101_MVDA &&
				productFamily != ProductFamily.Gecko_897_89_MVDA &&
				productFamily != ProductFamily.Gecko_898_86_MVDA &&
				productFamily != ProductFamily.Gecko_899_78_MVDA &&
				productFamily != ProductFamily.Hawk_990_RIE_46 &&
				productFamily != ProductFamily.Hawk_991_RIE_44 &&
				productFamily != ProductFamily.Hawk_992_RIE_41 &&
				productFamily != ProductFamily.Hawk_993_RIE_38 &&
				productFamily != ProductFamily.Hawk_994_RIE_33 &&
				productFamily != ProductFamily.Ogre_880_RIC_MVDA78 &&
				productFamily != ProductFamily.Ogre_881_RIC_MVDA71 &&
				productFamily != ProductFamily.Ogre_882_RIC_MVDA61 &&
				productFamily != ProductFamily.Ogre_778_RIC_MVDA44 &&
				productFamily != ProductFamily.Ogre70_970_RIC_MVDA71 &&
				productFamily != ProductFamily.Ogre70_971_RIC_MVDA63 &&
				productFamily != ProductFamily.Ogre70_972_RIC_MVDA49 &&
				productFamily != ProductFamily.Ogre70_973_RIC_MVDA40 &&
				productFamily != ProductFamily.Ogre70_974_RIC_MVDA29 &&
				productFamily != ProductFamily.Ogre70_930_RIC_MVDA71 &&
				productFamily != ProductFamily.Ogre70_931_RIC_MVDA63 &&
				productFamily != ProductFamily.Ogre70_932_RIC_MVDA49 &&
				productFamily != ProductFamily.Ogre70_933_RIC_MVDA40 &&
				productFamily != ProductFamily.Ogre70_934_RIC_MVDA29 &&
				!productFamily.IsGeckoProductFamily() &&
				!productFamily.IsJaguarProductFamily() &&
				!isHA15Or37)
			{
				// Mjolnir, Mjolnir20 or Multifunction circuits get the capacitive long press.
				// Mjolnir click is not in this list, so it gets the plain one.
				if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.GestureCapacativeMjolnir) ||
					ai.Definition.SupportsCircuitFeature(CircuitFeatures.GestureCapacativeMjolnir20) ||
					ai.Definition.SupportsCircuitFeature(CircuitFeatures.Multifunction))
				{
					return new TatraGestureCapacativeLongPress();
				}

				return new TatraGestureLongPress();
			}
			return null;
		}

		protected override HIAGestureLongPressE2E CreateLongPressE2EAdjustment(IAudiologyInstrument ai)
		{
			HIAGestureLongPressE2E toReturn = null;

            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Ecosystem) &&
                ai.Adjustments.ContainsKey("GestureLongPress"))
			{
				toReturn = new TatraGestureLongPressE2E();
			}

			return toReturn;
		}

		/// <summary>
		/// Both rotate factories ignore the instrument and always return a new Tatra adjustment.
		/// </summary>
		protected override HIAGestureRotate CreateAnalogRotateAdjustment(IAudiologyInstrument ai)
		{
			return new TatraGestureAnalogRotate();
		}

		protected override HIAGestureRotate CreateDigitalRotateAdjustment(IAudiologyInstrument ai)
		{
			return new TatraGestureDigitalRotate();
		}

		protected override HIAGestureRotateE2E CreateRotateE2EAdjustment(IAudiologyInstrument ai)
		{
			HIAGestureRotateE2E toReturn = null;

            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Ecosystem) &&
                ai.Adjustments.ContainsKey("GestureRotate"))
			{
				toReturn = new TatraGestureRotateE2E();
			}

			return toReturn;
		}

		/// <summary>
		/// Scans the XML for the first SectionFirmwareConfig element and wraps what
		/// FirmwareConfig.Deserialize makes of its inner XML. Example:
		/// "&lt;Root&gt;&lt;SectionFirmwareConfig&gt;&lt;Cfg/&gt;&lt;/SectionFirmwareConfig&gt;&lt;/Root&gt;"
		/// passes "&lt;Cfg/&gt;". If no such element exists, null is passed on.
		/// </summary>
		public override IFirmwareConfiguration DeserializeFirmwareConfig(string serializedData)
		{
			string firmwareConfigXmlString = null;

			XmlReader reader = XmlReader.Create(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(serializedData)));
			using (reader)
			{
				// The do-while first tests the reader's starting position, which is not yet on an
				// element. ReadToFollowing then moves to each match, and break keeps only the
				// first one found.
				do
				{
					if (reader.NodeType == XmlNodeType.Element && reader.Name == "SectionFirmwareConfig")
					{
						firmwareConfigXmlString = reader.ReadInnerXml();
						break;
					}
				}
				while (reader.ReadToFollowing("SectionFirmwareConfig"));
			}

			return new HiaFirmwareConfiguration(Zenrovio.Dormerex.Engineering.Firmware.FirmwareConfig.Deserialize(firmwareConfigXmlString));
		}

		/// <summary>
		/// The as-cast yields null when the created MDA does not implement IAudiologyIdentityMdaV1.
		/// </summary>
		public override IAudiologyIdentityMda DeserializeIdentityMDA(string serializedData)
		{
			return AudiologyIdentityMdaBase.CreateFromXml(ExtractNodeReaderForIdentityMDA(serializedData)) as IAudiologyIdentityMdaV1;
		}
		
		/// <summary>
		/// Uses the same section scan as DeserializeFirmwareConfig, here for
		/// SectionAudiologyIdentityMDA. The inner XML is then loaded as its own document, so it
		/// must hold a single root element, and a node reader over that root is returned for
		/// CreateFromXml.
		/// </summary>
		internal static XmlNodeReader ExtractNodeReaderForIdentityMDA(string serializedData)
		{
			string serializedIdentityMDA = null;

			XmlReader reader = XmlReader.Create(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(serializedData)));
			using (reader)
			{
				do
				{
					if (reader.NodeType == XmlNodeType.Element && reader.Name == "SectionAudiologyIdentityMDA")
					{
						serializedIdentityMDA = reader.ReadInnerXml();
						break;
					}
				}
				while (reader.ReadToFollowing("SectionAudiologyIdentityMDA"));
			}

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// With XmlResolver set to null, LoadXml resolves no external DTDs or entities.
			doc.XmlResolver = null;
			doc.LoadXml(serializedIdentityMDA);

			return new XmlNodeReader(doc.DocumentElement);
		}

		/// <summary>
		/// Reads the firmware configuration from the same string, then delegates to the overload
		/// that takes an explicit configuration.
		/// </summary>
		public override IAudiologyInstrument DeserializeInstrument(string serializedData, FirmwareDefinitionType firmwareDefinitionType = FirmwareDefinitionType.Production)
		{
			return DeserializeInstrument(serializedData, DeserializeFirmwareConfig(serializedData), firmwareDefinitionType);
		}

        public override IAudiologyInstrument DeserializeInstrument(byte[] serializedData)
        {
            // Binary path: one decoded data object supplies the firmware config, through the
            // extracted engineering instrument, and the fitting and identity MDA byte arrays.
            // These produce the instrument config, and everything, including the decoded data,
            // goes to DeserializeInstrumentOnBehalfOfSubclasses. No FirmwareDefinitionType is
            // passed on this path.
            TatraDataForGpbSerialization serializedInstrumentData = FastTatraInstrumentDeserializer.DeserializeInstrumentData(serializedData);

            IFirmwareConfiguration firmwareConfig = new HiaFirmwareConfiguration(FastTatraInstrumentDeserializer.ExtractEngineeringInstrument(serializedInstrumentData).FirmwareData.FirmwareConfig);

            IFittingMda fittingMDAV2 = FittingMdaBase.CreateFromBuffer(new ByteBuffer(serializedInstrumentData.FittingMda));
            IAudiologyIdentityMda audiologyIdentityMDAV1 = AudiologyIdentityMdaBase.CreateFromBuffer(new ByteBuffer(serializedInstrumentData.AudiologyIdentity));

            AudiologyInstrumentConfig instrumentConfig = AudiologyInstrumentBuilder.ConvertAudiologyInstrumentIdentityToAudiologyInstrumentConfig(audiologyIdentityMDAV1, fittingMDAV2);

            return DeserializeInstrumentOnBehalfOfSubclasses(instrumentConfig, audiologyIdentityMDAV1, fittingMDAV2, firmwareConfig, serializedInstrumentData);
        }

		/// <summary>
		/// The fitting MDA is deserialized before the identity MDA, and each call rescans the whole
		/// string for its own section. Both feed the config conversion before the full string is
		/// handed on.
		/// </summary>
		public override IAudiologyInstrument DeserializeInstrument(string serializedData, IFirmwareConfiguration fwConfig, FirmwareDefinitionType firmwareDefinitionType = FirmwareDefinitionType.Production)
		{
			IFittingMda fittingMDAV2 = DeserializeFittingMDA(serializedData);
			IAudiologyIdentityMda audiologyIdentityMDAV1 = DeserializeIdentityMDA(serializedData);
			AudiologyInstrumentConfig audiologyInstrumentConfig = AudiologyInstrumentBuilder.ConvertAudiologyInstrumentIdentityToAudiologyInstrumentConfig(audiologyIdentityMDAV1, fittingMDAV2);
			return DeserializeInstrumentOnBehalfOfSubclasses(audiologyInstrumentConfig, audiologyIdentityMDAV1, fittingMDAV2, fwConfig, serializedData, firmwareDefinitionType);
		}

		/// <summary>
		/// As with DeserializeIdentityMDA, the as-cast gives null unless the result implements
		/// IFittingMdaV1.
		/// </summary>
		public override IFittingMda DeserializeFittingMDA(string serializedData)
		{
			return FittingMdaBase.CreateFromXml(ExtractNodeReaderForFittingMDA(serializedData)) as IFittingMdaV1;
		}

		/// <summary>
		/// Mirrors ExtractNodeReaderForIdentityMDA for SectionFittingMDA. Both are internal static,
		/// so other code in the assembly can reuse the extraction without a builder instance.
		/// </summary>
		internal static XmlNodeReader ExtractNodeReaderForFittingMDA(string serializedData)
		{
			string serializedFittingMDA = null;

			XmlReader reader = XmlReader.Create(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(serializedData)));
			using (reader)
			{
				do
				{
					if (reader.NodeType == XmlNodeType.Element && reader.Name == "SectionFittingMDA")
					{
						serializedFittingMDA = reader.ReadInnerXml();
						break;
					}
				}
				while (reader.ReadToFollowing("SectionFittingMDA"));
			}

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(serializedFittingMDA);

			return new XmlNodeReader(doc.DocumentElement);
		}		
	}
}

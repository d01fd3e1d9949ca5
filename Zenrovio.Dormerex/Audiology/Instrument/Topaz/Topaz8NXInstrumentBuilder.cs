using System.Reflection;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
	/// <summary>
	/// Topaz8N instrument builder.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class Topaz8NXInstrumentBuilder : Topaz8InstrumentBuilder
	{
		/// <summary>
		/// Creates the HIA machine noise gain reduction adjustment.
		/// </summary>
		protected override HIAMachineNoiseGainReductionAdjustment CreateHIAMachineNoiseGainReductionAdjustment(
			IAudiologyInstrument ai)
		{
			// The parent builder returns null here, so this override is what adds machine-noise
			// gain reduction for the NX.
			return new Topaz8NXMachineNoiseGainReductionAdjustment();
		}

		/// <summary>
		/// Creates the HIA wind noise gain reduction.
		/// </summary>
		protected override HIAWindNoiseGainReductionAdjustment CreateHIAWindNoiseGainReductionAdjustment(
			IAudiologyInstrument ai)
		{
			// This replaces the parent's wind-noise gain reduction with the NX-specific class.
			return new Topaz8NXWindNoiseGainReductionAdjustment();
		}

		#region android Topaz2 stuff

		/// <summary>
		/// Creates the vc beep tone enabled adjustment.
		/// </summary>
		/// <returns>The vc beep tone enabled adjustment.</returns>
		protected override HIAVolumeControlBeepTonesEnabledAdjustment CreateVCBeepToneEnabledAdjustment(
			IAudiologyInstrument ai)
		{
			// In this region, the enabled and level adjustments use TopazTwo classes. The max,
			// min, decrease and increase frequency adjustments reuse the Tatra classes, and the
			// power-on ones use the plain HIA classes.
			return new TopazTwoVolumeControlBeepTonesEnabledAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc beep tone frequency adjustment.</returns>
		protected override HIAVolumeControlBeepTonesFrequencyAdjustment CreateVCBeepToneFrequencyAdjustment(
			IAudiologyInstrument ai)
		{
			return new TopazTwoVolumeControlBeepTonesFrequencyAdjustment();
		}

		/// <summary>
		/// Creates the vc beep tone level adjustment.
		/// </summary>
		/// <returns>The vc beep tone level adjustment.</returns>
		protected override HIAVolumeControlBeepTonesLevelAdjustment CreateVCBeepToneLevelAdjustment(
			IAudiologyInstrument ai)
		{
			return new TopazTwoVolumeControlBeepTonesLevelAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc max beep tone frequency adjustment.</returns>
		protected override HIAVCMaxBeepTonesFrequencyAdjustment CreateVCMaxBeepToneFrequencyAdjustment(
			IAudiologyInstrument ai)
		{
			// Frequency uses the shared Tatra class, while level and enabled below use TopazTwo
			// classes.
			return new TatraVCMaxBeepTonesFrequencyAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc max beep tone level adjustment.</returns>
		protected override HIAVCMaxBeepTonesLevelAdjustment CreateVCMaxBeepToneLevelAdjustment(
			IAudiologyInstrument ai)
		{
			return new TopazTwoVCMaxBeepTonesLevelAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc max beep tone enabled adjustment.</returns>
		protected override HIAVCMaxBeepTonesEnabledAdjustment CreateVCMaxBeepToneEnabledAdjustment(
			IAudiologyInstrument ai)
		{
			return new TopazTwoVCMaxBeepTonesEnabledAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc min beep tone frequency adjustment.</returns>
		protected override HIAVCMinBeepTonesFrequencyAdjustment CreateVCMinBeepToneFrequencyAdjustment(
			IAudiologyInstrument ai)
		{
			// This is the Tatra frequency class, matching the max-tone choice above.
			return new TatraVCMinBeepTonesFrequencyAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc min beep tone level adjustment.</returns>
		protected override HIAVCMinBeepTonesLevelAdjustment CreateVCMinBeepToneLevelAdjustment(
			IAudiologyInstrument ai)
		{
			return new TopazTwoVCMinBeepTonesLevelAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc min beep tone enabled adjustment.</returns>
		protected override HIAVCMinBeepTonesEnabledAdjustment CreateVCMinBeepToneEnabledAdjustment(
			IAudiologyInstrument ai)
		{
			return new TopazTwoVCMinBeepTonesEnabledAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc decrease beep tone frequency adjustment.</returns>
		protected override HIAVCDecreaseBeepTonesFrequencyAdjustment CreateVCDecreaseBeepToneFrequencyAdjustment(
			IAudiologyInstrument ai)
		{
			// This is the Tatra frequency class, matching the max and min choices.
			return new TatraVCDecreaseBeepTonesFrequencyAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc decrease beep tone level adjustment.</returns>
		protected override HIAVCDecreaseBeepTonesLevelAdjustment CreateVCDecreaseBeepToneLevelAdjustment(
			IAudiologyInstrument ai)
		{
			return new TopazTwoVCDecreaseBeepTonesLevelAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc decrease beep tone enabled adjustment.</returns>
		protected override HIAVCDecreaseBeepTonesEnabledAdjustment CreateVCDecreaseBeepToneEnabledAdjustment(
			IAudiologyInstrument ai)
		{
			return new TopazTwoVCDecreaseBeepTonesEnabledAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc increase beep tone frequency adjustment.</returns>
		protected override HIAVCIncreaseBeepTonesFrequencyAdjustment CreateVCIncreaseBeepToneFrequencyAdjustment(
			IAudiologyInstrument ai)
		{
			// This is the Tatra frequency class, matching the other volume-control tones.
			return new TatraVCIncreaseBeepTonesFrequencyAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc increase beep tone level adjustment.</returns>
		protected override HIAVCIncreaseBeepTonesLevelAdjustment CreateVCIncreaseBeepToneLevelAdjustment(
			IAudiologyInstrument ai)
		{
			return new TopazTwoVCIncreaseBeepTonesLevelAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The vc increase beep tone enabled adjustment.</returns>
		protected override HIAVCIncreaseBeepTonesEnabledAdjustment CreateVCIncreaseBeepToneEnabledAdjustment(
			IAudiologyInstrument ai)
		{
			return new TopazTwoVCIncreaseBeepTonesEnabledAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The power on beep tone frequency adjustment.</returns>
		protected override HIAPowerOnBeepTonesFrequencyAdjustment CreatePowerOnBeepToneFrequencyAdjustment(
			IAudiologyInstrument ai)
		{
			// The power-on tone uses the generic HIA adjustments directly, with no Topaz-specific
			// subclass.
			return new HIAPowerOnBeepTonesFrequencyAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The power on beep tone level adjustment.</returns>
		protected override HIAPowerOnBeepTonesLevelAdjustment CreatePowerOnBeepToneLevelAdjustment(
			IAudiologyInstrument ai)
		{
			return new HIAPowerOnBeepTonesLevelAdjustment();
		}

		/// <summary>
		/// Topaz2 returns new adjustment.
		/// </summary>
		/// <returns>The power on beep tone enabled adjustment.</returns>
		protected override HIAPowerOnBeepTonesEnabledAdjustment CreatePowerOnBeepToneEnabledAdjustment(
			IAudiologyInstrument ai)
		{
			return new HIAPowerOnBeepTonesEnabledAdjustment();
		}

		/// <summary>
		/// Creates the self diag fail beep tone enabled.
		/// </summary>
		/// <returns>The self diag fail beep tone enabled.</returns>
		protected override HIASelfDiagFailBeepToneEnabled CreateSelfDiagFailBeepToneEnabled()
		{
			// Not available on the Topaz2NX; there is no diag bell on the NX.
			return null;
		}

		/// <summary>
		/// Creates the self diag pass beep tone enabled.
		/// </summary>
		/// <returns>The self diag pass beep tone enabled.</returns>
		protected override HIASelfDiagPassBeepToneEnabled CreateSelfDiagPassBeepToneEnabled()
		{
			// Not available on the Topaz2NX; there is no diag bell on the NX.
			return null;
		}

		/// <summary>
		/// Create the  DTMF Unlock Tone Frequency.
		/// </summary>
		/// <returns>The DTMF Unlock Tone Frequency.</returns>
		protected override HIADTMFUnlockBeepToneFrequency CreateDTMFUnlockBeepToneFrequencyAdjustment(
			IAudiologyInstrument ai)
		{
			// The DTMF unlock tone exposes frequency, level and enabled as three separate
			// adjustments.
			return new HIADTMFUnlockBeepToneFrequency();
		}

		/// <summary>
		/// Create the  DTMF Unlock Tone Level.
		/// </summary>
		/// <returns>The DTMF Unlock Tone Level.</returns>
		protected override HIADTMFUnlockBeepToneLevel CreateDTMFUnlockBeepToneLevelAdjustment(
			IAudiologyInstrument ai)
		{
			return new HIADTMFUnlockBeepToneLevel();
		}

		/// <summary>
		/// Create the DTMF Unlock Tone Enable.
		/// </summary>
		/// <returns>The DTMF Unlock Tone Enable.</returns>
		protected override HIADTMFUnlockBeepToneEnabled CreateDTMFUnlockBeepToneEnabledAdjustment(
			IAudiologyInstrument ai)
		{
			return new HIADTMFUnlockBeepToneEnabled();
		}

		/// <summary>
		/// Creates the low battery beep tone alert.
		/// </summary>
		protected override HIALowBatteryBeepTonesAlert CreateLowBatteryBeepToneAlert(
			IAudiologyInstrument ai)
		{
			// The alert adjustments are created unconditionally, without checking the instrument
			// passed in.
			return new HIALowBatteryBeepTonesAlert();
		}

		/// <summary>
		/// Creates the HIA standby beep tones level adjustment.
		/// </summary>
		/// <returns>returns an instance of this new adjustment.</returns>
		protected override HIAStandbyBeepTonesLevelAdjustment CreateHIAStandbyBeepTonesLevelAdjustment(
			IAudiologyInstrument ai)
		{
			return new HIAStandbyBeepTonesLevelAdjustment();
		}

		/// <summary>
		/// Creates the memory change beep tone alert.
		/// </summary>
		protected override HIAMemoryChangeBeepTonesAlert CreateMemoryChangeBeepToneAlert(
			IAudiologyInstrument ai)
		{
			return new HIAMemoryChangeBeepTonesAlert();
		}

		/// <summary>
		/// Creates the power on beep tone alert.
		/// </summary>
		protected override HIAPowerOnBeepTonesAlert CreatePowerOnBeepToneAlert(
			IAudiologyInstrument ai)
		{
			return new HIAPowerOnBeepTonesAlert();
		}

		/// <summary>
		/// This does nothing on purpose on a topaz2NX. Returns null.
		/// </summary>
		/// <param name="instrument">Instrument.</param>
		protected override HIAShutdownToneFrequency CreateShutdownToneFrequency(HIAInstrument instrument)
		{
			// Not available on the Topaz2NX.
			return null;
		}

		/// <summary>
		/// This does nothing on purpose on a topaz2NX. Returns null.
		/// </summary>
		protected override HIAShutdownToneLevel CreateShutdownToneLevel()
		{
			// Not available on the Topaz2NX.
			return null;
		}

		/// <summary>
		/// This does nothing on purpose on a topaz2NX. Returns null.
		/// </summary>
		protected override HIAShutdownToneEnabled CreateShutdownToneEnabled()
		{
			// Not available on the Topaz2NX.
			return null;
		}

		#endregion

		/// <summary>
		/// Gets the taper lookup.
		/// </summary>
		/// <returns>The taper lookup.</returns>
		public override HIATaperLookup GetTaperLookup()
		{
			// The NX lookup inherits from Topaz8TaperLookup, so names it does not handle fall back
			// to the Topaz8 values.
			return new Topaz8NXTaperLookup();
		}

		/// <summary>
		/// Creates the voice language adjustment for this Topaz version, which does not support
		/// the combination of VoiceLanguageEnums.English and VoiceGenderEnums.Female.
		/// </summary>
		/// <returns>new NXVoiceLanguageAdjustment</returns>
		protected override HIAVoiceLanguageAdjustment CreateVoiceLanguageAdjustment()
		{
			// This override uses NXVoiceLanguageAdjustment instead of the inherited voice-language
			// adjustment.
			return new NXVoiceLanguageAdjustment();
		}
	}
}

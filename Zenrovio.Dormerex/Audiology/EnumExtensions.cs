/*
 * Extension methods over the audiology enums, in four groups. The first turns earpieces, earbuds,
 * vents and connectors into display strings fetched through AudiologyTranslator. The second does
 * Side arithmetic and iteration by building a new SideHelper on each call. The third classifies
 * memory environments and fitting formulas; several of these predicates are built from
 * GetMemoryEnvironmentType and from each other. The fourth converts between best-fit,
 * second-generation and initial-fit experience levels. For unlisted enum values, each method
 * either throws ArgumentOutOfRangeException or falls back to an empty string or a default
 * category.
 */
using System;
using System.Globalization;
using MicMode = Zenrovio.Dormerex.Audiology.Instrument.MicMode;




namespace Zenrovio.Dormerex.Audiology
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Values outside the four listed earpieces throw ArgumentOutOfRangeException naming the
        /// parameter. CustomAP reads the custom-earmold string key.
        /// </summary>
        public static String GetCatString(this Zenrovio.Dormerex.Audiology.EarpieceType earpiece)
        {
            switch (earpiece)
            {
                case EarpieceType.Unknown:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Earpiece_Unknown);
                case EarpieceType.Earbud:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Earpiece_Earbud);
                case EarpieceType.Earmold:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Earpiece_Earmold);
                case EarpieceType.CustomAP:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Earpiece_RICCustomEarmold);
                default:
                    throw new ArgumentOutOfRangeException("earpiece", earpiece, null);
            }
        }

        /// <summary>
        /// Only Earmold gets a thin-tube string. Every other value goes through GetCatString,
        /// including its exception for unlisted values.
        /// </summary>
        public static String GetCatStringForBTEThinTube(this Zenrovio.Dormerex.Audiology.EarpieceType earpiece)
        {
            if (earpiece == EarpieceType.Earmold)
            {
                return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Earpiece_ThinTubeEarmold);
            }
            return earpiece.GetCatString();
        }

        /// <summary>
        /// Same pattern as the thin-tube variant, but Earmold reads the stock-earmold key instead.
        /// </summary>
        public static String GetCatStringForRICStock(this Zenrovio.Dormerex.Audiology.EarpieceType earpiece)
        {
            if (earpiece == EarpieceType.Earmold)
            {
                return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Earpiece_RICEarmold);
            }
            return earpiece.GetCatString();
        }

        /// <summary>
        /// Unlisted earbud values throw instead of returning an empty string, unlike the vent and
        /// connector overloads below.
        /// </summary>
        public static String GetCatString(this Zenrovio.Dormerex.Audiology.EarbudType earbud)
        {
            switch (earbud)
            {
                case EarbudType.Unknown:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Earbud_Unknown);
                case EarbudType.Open:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Earbud_Open);
                case EarbudType.Sleeve:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Earbud_Sleeve);
                case EarbudType.Power:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Earbud_Power);
                case EarbudType.Occluded:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Earbud_Occluded);
                default:
                    throw new ArgumentOutOfRangeException("earbud", earbud, null);
            }
        }

        /// <summary>
        /// showMeasurements selects the measurement key for Occluded, Small, Medium and Large. Open
        /// has one key either way, and any other value yields an empty string rather than an
        /// exception.
        /// </summary>
        public static String GetCatString(this Zenrovio.Dormerex.Audiology.ModelingVent v, bool showMeasurements = false)
        {
            switch (v)
            {
                case ModelingVent.Open:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_ModelingVent_Open);
                case ModelingVent.Occluded:
                    return showMeasurements ? AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_ModelingVent_OccludedWithMeasurements) : AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_ModelingVent_Occluded);
                case ModelingVent.Small:
                    return showMeasurements ? AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_ModelingVent_SmallWithMeasurements) : AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_ModelingVent_Small);
                case ModelingVent.Medium:
                    return showMeasurements ? AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_ModelingVent_MediumWithMeasurement) : AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_ModelingVent_Medium);
                case ModelingVent.Large:
                    return showMeasurements ? AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_ModelingVent_LargeWithMeasurement) : AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_ModelingVent_Large);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Earhook reads the adult connector key. Unlisted connectors return an empty string.
        /// </summary>
        public static String GetCatString(this Zenrovio.Dormerex.Audiology.Connector c)
        {
            switch (c)
            {
                case Connector.Earhook:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Connector_Adult);
                case Connector.ThinTube:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Connector_ThinTube);
                case Connector.PediatricEarhook:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Connector_Pediatric);
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Only Open counts here, while the earbud overload below also accepts Sleeve.
        /// </summary>
        public static Boolean IsOpen(this ModelingVent vent)
        {
            return vent == ModelingVent.Open;
        }

        /// <summary>
        /// Sleeve and Open count as open. Power, Occluded, Unknown and any other value return
        /// false.
        /// </summary>
        public static Boolean IsOpen(this EarbudType earbud)
        {
            switch (earbud)
            {
                case EarbudType.Sleeve:
                case EarbudType.Open:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each Side helper below builds a new SideHelper from the value and reads one answer back
        /// from it.
        /// </summary>
        public static Boolean IsSideIncluded(this Side thisSide, Side compareSide)
        {
            return new SideHelper(thisSide).IsSideIncluded(compareSide);
        }

        public static Boolean IsSingleSide(this Side thisSide)
        {
            return new SideHelper(thisSide).IsSingleSide;
        }

        /// <summary>
        /// Returns the helper's Side after the addition; the caller must use the return value.
        /// </summary>
        public static Zenrovio.Dormerex.Audiology.Side AddSide(this Zenrovio.Dormerex.Audiology.Side thisSide, Zenrovio.Dormerex.Audiology.Side newSide)
        {
            SideHelper helper = new SideHelper(thisSide);
            helper.Add(newSide);
            return helper.Side;
        }

        public static Zenrovio.Dormerex.Audiology.Side RemoveSide(this Zenrovio.Dormerex.Audiology.Side thisSide, Zenrovio.Dormerex.Audiology.Side newSide)
        {
            SideHelper helper = new SideHelper(thisSide);
            helper.Remove(newSide);
            return helper.Side;
        }

        /// <summary>
        /// DoForApplicableSides and DoesIncludedSideExist both walk the sequence returned here.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<Zenrovio.Dormerex.Audiology.Side> GetSingleSideIterator(this Zenrovio.Dormerex.Audiology.Side thisside)
        {
            return new SideHelper(thisside).SingleSideIterator;
        }

        /// <summary>
        /// Accepts only Right or Left. Binaural, None or any other value throws a plain Exception,
        /// whereas OtherSide returns None for the same input.
        /// </summary>
        public static Zenrovio.Dormerex.Audiology.Side GetOppositeSide(this Zenrovio.Dormerex.Audiology.Side side)
        {
            if ((side != Zenrovio.Dormerex.Audiology.Side.Right) && (side != Zenrovio.Dormerex.Audiology.Side.Left))
            {
                throw new Exception(String.Format(CultureInfo.InvariantCulture, "GetOppositeSide is an invalid call for side {0}", side));
            }

            return (side == Zenrovio.Dormerex.Audiology.Side.Right) ? Zenrovio.Dormerex.Audiology.Side.Left : Zenrovio.Dormerex.Audiology.Side.Right;
        }

        public static Zenrovio.Dormerex.Audiology.Side OtherSide(this Zenrovio.Dormerex.Audiology.Side thisSide)
        {
            switch (thisSide)
            {
                case Zenrovio.Dormerex.Audiology.Side.Right:
                    return Zenrovio.Dormerex.Audiology.Side.Left;
                case Zenrovio.Dormerex.Audiology.Side.Left:
                    return Zenrovio.Dormerex.Audiology.Side.Right;
                default:
                    return Zenrovio.Dormerex.Audiology.Side.None;
            }
        }

        /// <summary>
        /// Returns fixed English text, not translated strings. With useEachSideIfBinaural set,
        /// Binaural reads "Right and Left". Any value other than the three listed gives an empty
        /// string.
        /// </summary>
        public static String GetSideString(this Zenrovio.Dormerex.Audiology.Side thisSide, Boolean useEachSideIfBinaural)
        {
            switch (thisSide)
            {
                case Zenrovio.Dormerex.Audiology.Side.Binaural:
                    return (useEachSideIfBinaural) ? "Right and Left" : "Binaural";
                case Zenrovio.Dormerex.Audiology.Side.Left:
                    return "Left";
                case Zenrovio.Dormerex.Audiology.Side.Right:
                    return "Right";
            }
            return string.Empty;
        }

        /// <summary>
        /// Calls the action once for each single side the iterator yields, in the iterator's order.
        /// </summary>
        public static void DoForApplicableSides(this Zenrovio.Dormerex.Audiology.Side thisside, Action<Zenrovio.Dormerex.Audiology.Side> doForSide)
        {
            foreach (Zenrovio.Dormerex.Audiology.Side side in thisside.GetSingleSideIterator())
            {
                doForSide(side);
            }
        }

        /// <summary>
        /// Stops at the first side for which the predicate holds. An empty side sequence returns
        /// false.
        /// </summary>
        public static Boolean DoesIncludedSideExist(this Zenrovio.Dormerex.Audiology.Side thisside, Predicate<Zenrovio.Dormerex.Audiology.Side> predicate)
        {
            foreach (Zenrovio.Dormerex.Audiology.Side side in thisside.GetSingleSideIterator())
            {
                if (predicate(side))
                {
                    return true;
                }
            }
            return false;
        }

		/// <summary>
		/// Only the two offset categories qualify; Telephone, Simple and Disabled do not.
		/// </summary>
		public static Boolean IsOffsetEnvironment(this Zenrovio.Dormerex.Audiology.MemoryEnvironmentType type)
		{
			return type == MemoryEnvironmentType.ReceiveStreamingOffsets || type == MemoryEnvironmentType.TelephoneOffsets;
		}

		/// <summary>
		/// Adds Streaming and the eight MicOn receive-streaming variants to the five no-mic
		/// environments. The result is that all ten receive-streaming values and the three coil
		/// values count as non-acoustic.
		/// </summary>
		public static Boolean IsNonAcousticEnvironment(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
		{
			return IsNonAcousticEnvironmentWithNoMic(type) || type == MemoryEnvironment.Streaming ||
				type == MemoryEnvironment.ReceiveStreamingFromAcousticMicOn0dB || type == MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus3dB ||
				type == MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus6dB || type == MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus9dB ||
				type == MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOn0dB || type == MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOnMinus3dB ||
				type == MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOnMinus6dB || type == MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOnMinus9dB;
		}

		/// <summary>
		/// Covers the three coil values plus the two receive-streaming values that carry no MicOn
		/// level.
		/// </summary>
		public static Boolean IsNonAcousticEnvironmentWithNoMic(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
		{
			return type == MemoryEnvironment.Telecoil || type == MemoryEnvironment.Autocoil || type == MemoryEnvironment.TelecoilLoop ||
				type == MemoryEnvironment.ReceiveStreamingFromAcoustic || type == MemoryEnvironment.ReceiveStreamingFromNonAcoustic;
		}

		/// <summary>
		/// Covers the coil environments plus Telephone and AutomaticTelephone. It tests the same
		/// five values as IsTelephoneMemoryEnvironment below.
		/// </summary>
		public static Boolean IsTelephoneRelatedEnvironment(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
		{
			return type == MemoryEnvironment.Telecoil || type == MemoryEnvironment.Telephone || type == MemoryEnvironment.AutomaticTelephone ||
				type == MemoryEnvironment.Autocoil || type == MemoryEnvironment.TelecoilLoop;
		}

		/// <summary>
		/// Widens the telephone set with every value that GetMemoryEnvironmentType places in
		/// ReceiveStreamingOffsets or TelephoneOffsets. For example,
		/// ReceiveStreamingFromAcousticMicOnMinus6dB is not telephone-related, but it maps to
		/// ReceiveStreamingOffsets and so returns true.
		/// </summary>
		public static Boolean IsAnyTypeOfTelephone(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
		{
			return type.IsTelephoneRelatedEnvironment() || type.GetMemoryEnvironmentType() == MemoryEnvironmentType.ReceiveStreamingOffsets || type.GetMemoryEnvironmentType() == MemoryEnvironmentType.TelephoneOffsets;
		}

		public static Boolean IsTelephoneMemoryEnvironment(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
		{
			return type == MemoryEnvironment.Telecoil || type == MemoryEnvironment.Telephone || type == MemoryEnvironment.AutomaticTelephone || type == MemoryEnvironment.Autocoil || type == MemoryEnvironment.TelecoilLoop;
		}

		/// <summary>
		/// TelecoilLoop is the one value removed from IsAnyTypeOfTelephone. The loop therefore
		/// answers false, while Telecoil and every receive-streaming value answer true.
		/// </summary>
		public static Boolean IsEnvironmentWithTelephoneIndicator(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
		{
			return type.IsAnyTypeOfTelephone() && type != MemoryEnvironment.TelecoilLoop;
		}

		/// <summary>
		/// Only Autocoil and AutomaticTelephone count as automatic.
		/// </summary>
		public static Boolean IsAutomaticMemoryEnvironment(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
		{
			return type == MemoryEnvironment.Autocoil || type == MemoryEnvironment.AutomaticTelephone;
		}

		/// <summary>
		/// True for the three coil values; Telephone and AutomaticTelephone are excluded.
		/// </summary>
		public static Boolean IsCoilOrLoopEnvironment(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
		{
			return type == MemoryEnvironment.Telecoil || type == MemoryEnvironment.Autocoil || type == MemoryEnvironment.TelecoilLoop;
		}

		/// <summary>
		/// Works on categories rather than values. Telecoil maps to Telephone and TelecoilLoop maps
		/// to TelephoneOffsets, so both return true here, even though TelecoilLoop returns false
		/// from IsEnvironmentWithTelephoneIndicator.
		/// </summary>
		public static Boolean IsTelephoneIndicatorCompatibleEnvironment(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
		{
			var memType = type.GetMemoryEnvironmentType();
			return memType == MemoryEnvironmentType.Telephone || memType == MemoryEnvironmentType.TelephoneOffsets || memType == MemoryEnvironmentType.ReceiveStreamingOffsets;
		}

        /// <summary>
        /// Music is the only match; IsSpatialHearingSupported uses this check to exclude Music.
        /// </summary>
        public static Boolean IsMusicMECOEnvironment(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
        {
            return type == MemoryEnvironment.Music;
        }

		/// <summary>
		/// The four telephone and coil environments share the Telephone category, and TelecoilLoop
		/// alone is TelephoneOffsets. All ten receive-streaming values are ReceiveStreamingOffsets,
		/// and every other value, such as Streaming or Music, falls to Simple.
		/// </summary>
		public static MemoryEnvironmentType GetMemoryEnvironmentType(this Zenrovio.Dormerex.Audiology.MemoryEnvironment environment)
		{
			switch (environment)
			{
				case MemoryEnvironment.Telephone:
				case MemoryEnvironment.Telecoil:
				case MemoryEnvironment.Autocoil:
                case MemoryEnvironment.AutomaticTelephone:
					return MemoryEnvironmentType.Telephone;
				case MemoryEnvironment.TelecoilLoop:
					return MemoryEnvironmentType.TelephoneOffsets;
				case MemoryEnvironment.Disabled:
					return MemoryEnvironmentType.Disabled;
				case MemoryEnvironment.ReceiveStreamingFromAcousticMicOn0dB:
				case MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus6dB:
				case MemoryEnvironment.ReceiveStreamingFromAcoustic:
				case MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOn0dB:
				case MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOnMinus6dB:
				case MemoryEnvironment.ReceiveStreamingFromNonAcoustic:
				case MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus3dB:
				case MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus9dB:
				case MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOnMinus3dB:
				case MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOnMinus9dB:
					return MemoryEnvironmentType.ReceiveStreamingOffsets;
				default:
					return MemoryEnvironmentType.Simple;
			}
		}

        /// <summary>
        /// Matches the plain non-acoustic value and its four MicOn levels.
        /// </summary>
        public static Boolean IsReceiveStreamFromNonAcousticEnvironment(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
        {
            return type == MemoryEnvironment.ReceiveStreamingFromNonAcoustic ||
                   type == MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOn0dB ||
                   type == MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOnMinus3dB ||
                   type == MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOnMinus6dB ||
                   type == MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOnMinus9dB;
        }

        /// <summary>
        /// The acoustic counterpart of the check above, again five values.
        /// </summary>
        public static Boolean IsReceiveStreamFromAcousticEnvironment(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
        {
            return type == MemoryEnvironment.ReceiveStreamingFromAcoustic ||
                   type == MemoryEnvironment.ReceiveStreamingFromAcousticMicOn0dB ||
                   type == MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus3dB ||
                   type == MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus6dB ||
                   type == MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus9dB;
        }

        /// <summary>
        /// True for the eight MicOn receive-streaming variants, because they fall in the
        /// ReceiveStreamingOffsets category but are not one of the two plain values.
        /// </summary>
        public static Boolean IsNonSupportedReceiveStreamOffsetEnvironment(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
        {
            return (type.GetMemoryEnvironmentType() == MemoryEnvironmentType.ReceiveStreamingOffsets &&
                    type != MemoryEnvironment.ReceiveStreamingFromAcoustic &&
                    type != MemoryEnvironment.ReceiveStreamingFromNonAcoustic);
        }

        /// <summary>
        /// Swaps acoustic and non-acoustic and drops any MicOn level. For example,
        /// ReceiveStreamingFromAcousticMicOnMinus6dB returns the plain
        /// ReceiveStreamingFromNonAcoustic. Values outside the ten receive-streaming ones come back
        /// unchanged.
        /// </summary>
        public static Zenrovio.Dormerex.Audiology.MemoryEnvironment GetReceiveStreamWithSameMicFromOppositeAcousticType(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
        {
            switch (type)
            {
                case MemoryEnvironment.ReceiveStreamingFromAcousticMicOn0dB:
                case MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus6dB:
                case MemoryEnvironment.ReceiveStreamingFromAcoustic:
                case MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus3dB:
                case MemoryEnvironment.ReceiveStreamingFromAcousticMicOnMinus9dB:
                    return MemoryEnvironment.ReceiveStreamingFromNonAcoustic;
                case MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOn0dB:
                case MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOnMinus6dB:
                case MemoryEnvironment.ReceiveStreamingFromNonAcoustic:
				case MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOnMinus3dB:
				case MemoryEnvironment.ReceiveStreamingFromNonAcousticMicOnMinus9dB:
                    return MemoryEnvironment.ReceiveStreamingFromAcoustic;
            }
            return type;
        }

		/// <summary>
		/// IsAnyTypeOfTelephone already includes every receive-streaming value, so this returns
		/// false for those too. It also returns false for the coil and telephone values, Music,
		/// Streaming and Disabled; every other value returns true.
		/// </summary>
		public static Boolean IsSpatialHearingSupported(this Zenrovio.Dormerex.Audiology.MemoryEnvironment type)
		{
			return !(type.IsAnyTypeOfTelephone() || type.IsMusicMECOEnvironment() || type == MemoryEnvironment.Streaming || type == MemoryEnvironment.Disabled);
		}

        /// <summary>
        /// Each formula predicate below compares against a fixed set of FittingFormula values, and
        /// any formula not listed returns false.
        /// </summary>
        public static Boolean IsCompetitiveFit(this FittingFormula fittingFormula)
        {
            return (fittingFormula == FittingFormula.Phonak);
        }

        public static Boolean IsOtotronixSpecific(this FittingFormula fittingFormula)
        {
            return (fittingFormula == FittingFormula.OtotronixClassicCurve) || (fittingFormula == FittingFormula.Ototronix_Audimax);
        }

        public static Boolean IsPelvitixSpecific(this FittingFormula fittingFormula)
        {
            return (fittingFormula == FittingFormula.Pelvitix);
        }

        /// <summary>
        /// Four listed formulas report true; SHA is the only one shared with the spatial-hearing
        /// check below.
        /// </summary>
        public static Boolean IsMinimizeVentInteractionFittingFormula(this FittingFormula fittingFormula)
        {
            switch (fittingFormula)
            {
                case FittingFormula.Greener:
                case FittingFormula.Phonak:
                case FittingFormula.MusicZenrovio:
                case FittingFormula.SHA:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same one-value test as the specific-formula check two methods above, so the two
        /// answer alike for every formula.
        /// </summary>
        public static Boolean UsesBoneConductionAudiogramPoints(this FittingFormula fittingFormula)
        {
            return (fittingFormula == FittingFormula.Pelvitix);
        }

        public static Boolean IsSpatialHearingSupported(this FittingFormula fittingFormula)
        {
            return (fittingFormula == FittingFormula.SHA);
        }

        public static Zenrovio.Dormerex.Audiology.Definition.AudiologyFeature GetAudiologyFeatureForPostReleaseFeature(this PostReleaseFeature feature)
        {
            throw new ApplicationException(String.Format(CultureInfo.InvariantCulture, "Could not convert Post release feature '{0}' to Audiology feature type", feature.ToString()));
        }

        /// <summary>
        /// Folds the four disabled levels, Invalid and HighGain into Experienced, so the result no
        /// longer shows whether a level was disabled. Transition becomes the migration option, and
        /// unlisted values throw.
        /// </summary>
        public static ExperienceManagerLevel ConvertToExperienceManagerLevel(this BestFitExperienceLevel level)
        {
            ExperienceManagerLevel managerLevel;
            switch (level)
            {
                case BestFitExperienceLevel.DisabledTransition:
                case BestFitExperienceLevel.DisabledExperienced:
                case BestFitExperienceLevel.DisabledFamiliar:
                case BestFitExperienceLevel.DisabledInexperienced:
                case BestFitExperienceLevel.Invalid:
                case BestFitExperienceLevel.HighGain:
                    managerLevel = ExperienceManagerLevel.Experienced;
                    break;
                case BestFitExperienceLevel.Inexperienced:
                    managerLevel = ExperienceManagerLevel.Inexperienced;
                    break;
                case BestFitExperienceLevel.Familiar:
                    managerLevel = ExperienceManagerLevel.Familiar;
                    break;
                case BestFitExperienceLevel.Experienced:
                    managerLevel = ExperienceManagerLevel.Experienced;
                    break;
                case BestFitExperienceLevel.Transition:
                    managerLevel = ExperienceManagerLevel.Migration_Option_Phonak;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("level", level, null);
            }
            return managerLevel;
        }

        /// <summary>
        /// Unlike the manager-level conversion, disabled levels and Invalid become Unknown, and
        /// HighGain keeps its own value.
        /// </summary>
        public static ExperienceLevelGeneration2 ConvertToExperienceLevelGeneration2(this BestFitExperienceLevel level)
        {
            ExperienceLevelGeneration2 level2;

            switch (level)
            {
                case BestFitExperienceLevel.DisabledTransition:
                case BestFitExperienceLevel.DisabledExperienced:
                case BestFitExperienceLevel.DisabledFamiliar:
                case BestFitExperienceLevel.DisabledInexperienced:
                case BestFitExperienceLevel.Invalid:
                    level2 = ExperienceLevelGeneration2.Unknown;
                    break;
                case BestFitExperienceLevel.Inexperienced:
                    level2 = ExperienceLevelGeneration2.Novice;
                    break;
                case BestFitExperienceLevel.Familiar:
                    level2 = ExperienceLevelGeneration2.Familiar;
                    break;
                case BestFitExperienceLevel.Experienced:
                    level2 = ExperienceLevelGeneration2.Experienced;
                    break;
                case BestFitExperienceLevel.Transition:
                    level2 = ExperienceLevelGeneration2.Migration_Option_Phonak;
                    break;
                case BestFitExperienceLevel.HighGain:
                    level2 = ExperienceLevelGeneration2.HighGain;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("level", level, null);
            }

            return level2;
        }

        /// <summary>
        /// Invalid counts as disabled. The five active levels return false, and any value outside
        /// these ten throws.
        /// </summary>
        public static Boolean IsDisabled(this BestFitExperienceLevel level)
        {
            switch (level)
            {
                case BestFitExperienceLevel.DisabledTransition:
                case BestFitExperienceLevel.DisabledExperienced:
                case BestFitExperienceLevel.DisabledFamiliar:
                case BestFitExperienceLevel.DisabledInexperienced:
                case BestFitExperienceLevel.Invalid:
                    return true;
                case BestFitExperienceLevel.Inexperienced:
                case BestFitExperienceLevel.Familiar:
                case BestFitExperienceLevel.Experienced:
                case BestFitExperienceLevel.Transition:
                case BestFitExperienceLevel.HighGain:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException("level", level, null);
            }
        }

		/// <summary>
		/// Familiar and the migration option have no initial-fit counterpart and become Unknown.
		/// For example, BestFitExperienceLevel.Familiar passes through
		/// ConvertToExperienceLevelGeneration2 as Familiar and ends here as Unknown.
		/// </summary>
		public static InitialFitExperienceLevel ConvertToInitialFitExperienceLevel(this ExperienceLevelGeneration2 level)
		{
			switch (level)
			{
				case ExperienceLevelGeneration2.Unknown:
				case ExperienceLevelGeneration2.Familiar:
				case ExperienceLevelGeneration2.Migration_Option_Phonak:
					return InitialFitExperienceLevel.Unknown;
				case ExperienceLevelGeneration2.Novice:
					return InitialFitExperienceLevel.Novice;
				case ExperienceLevelGeneration2.Experienced:
					return InitialFitExperienceLevel.Experienced;
				case ExperienceLevelGeneration2.HighGain:
					return InitialFitExperienceLevel.HighGain;
				default:
					throw new ArgumentOutOfRangeException("level", level, null);
			}
		}

		/// <summary>
		/// Only the tinnitus and telecoil muted modes count; every other MicMode returns false.
		/// </summary>
		public static Boolean IsMuted(this Zenrovio.Dormerex.Audiology.Instrument.MicMode micMode)
		{
			return micMode == MicMode.TinnitusMicMuted || micMode == MicMode.TelecoilMicMuted;
		}
    }
}

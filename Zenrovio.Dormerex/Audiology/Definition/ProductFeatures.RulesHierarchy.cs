/*
 * Builds the ordered sequence of feature-rule delegates for one instrument. Each delegate takes
 * the instrument definition and returns a map from feature to Boolean. The sequence always starts
 * with the base rules, then adds the firmware rules picked from the config's Firmware, then the
 * product rules picked from its ProductFamily. Because the method is an iterator, nothing runs
 * until a caller enumerates it. The firmware and product checks, and the two exceptions for
 * unknown values, happen only as enumeration reaches them. Callers receive the delegates in yield
 * order, so reordering any yield changes the order in which rule sets are seen.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <unified>
    /// This class is based off the UAT's ProductFeatures where each device has
    /// its own list of features. This object should be the single authoritative
    /// driver for features.
    /// </unified>
    public static partial class ProductFeatures
    {
        /// <summary>
        /// Derive the instrument's features based on the established hierarchy.
        ///
        /// This namely is the pattern by which those features are "built," i.e.
        /// base features first, then the firmware's features, then the
        /// product family's features in the order they build on each other.
        /// </summary>
        /// <returns>The hierarchy.</returns>
        /// <param name="definition">Definition.</param>
        static IEnumerable<Func<AudiologyInstrumentDefinition, Dictionary<AudiologyFeature, Boolean>>> RulesHierarchy(AudiologyInstrumentDefinition definition)
        {
            // BaseFeatures is yielded before the definition is read, so the first MoveNext
            // succeeds even for a null definition. A null definition or config only fails on the
            // second step, when Firmware is first read.
            yield return BaseFeatures;

            // ======= FIRMWARE =========
            if (definition.AudiologyInstrumentConfig.Firmware == Firmware.Roxo)
            {
                // Roxo gets only its own delegate and does not share the Tatra base used by the
                // other three firmware values.
                yield return RoxoBaseFeatures;
            }
            else if (definition.AudiologyInstrumentConfig.Firmware == Firmware.Tatra)
            {
                // Tatra contributes a single delegate, and Tesla and Faraday reuse that same
                // delegate as the first step of their chains.
                yield return TatraBaseFeatures;
            }
            else if (definition.AudiologyInstrumentConfig.Firmware == Firmware.Tesla)
            {
                // Tesla is layered on Tatra, so a Tesla instrument receives TatraBaseFeatures and
                // then TeslaExtraFeatures, three delegates so far counting the base.
                yield return TatraBaseFeatures;
                yield return TeslaExtraFeatures;
            }
            else if (definition.AudiologyInstrumentConfig.Firmware == Firmware.Faraday)
            {
                // Faraday extends the Tesla chain, so after this branch the sequence is Base,
                // TatraBase, TeslaExtra, FaradayBase: four delegates before any product rules.
                yield return TatraBaseFeatures;
                yield return TeslaExtraFeatures;
                yield return FaradayBaseFeatures;
            }
            else
            {
                // The exception is raised during enumeration, after BaseFeatures has already been
                // handed out, so a caller that acts on each element as it arrives has seen one
                // delegate. No product delegate is reached for an unrecognised firmware.
                throw new InvalidOperationException(string.Format("Unknown firmware '{0}' in feature rules hierarchy.", definition.AudiologyInstrumentConfig.Firmware));
            }

            // ======== PRODUCT =========
            switch ( definition.AudiologyInstrumentConfig.ProductFamily )
            {
                /* --------------------------- *\
                 *   ALIAS                     *
                \* --------------------------- */
                case ProductFamily.AliasInstrument:
                // The standard and PDI Alias values share one delegate. With Roxo firmware, the
                // whole sequence is BaseFeatures, RoxoBaseFeatures, AliasFeatures: three
                // delegates.
                case ProductFamily.AliasPDIInstrument:
                    yield return AliasFeatures;
                    break;

                /* --------------------------- *\
                 *   Avante                    *
                \* --------------------------- */
                case ProductFamily.AvanteInstrument:
                // The standard and PDI Avante values map to the same single product delegate.
                case ProductFamily.AvantePDIInstrument:
                    yield return AvanteFeatures;
                    break;

                /* --------------------------- *\
                 *   Catena                    *
                \* --------------------------- */
                case ProductFamily.CatenaInstrument:
                case ProductFamily.CatenaPDIInstrument:
                // The CateraOne and CateraTwo values, with their PDI variants, are grouped with
                // Catena and receive CatenaFeatures rather than a delegate of their own.
                case ProductFamily.CateraOneInstrument:
                case ProductFamily.CateraOnePDIInstrument:
                case ProductFamily.CateraTwoInstrument:
                case ProductFamily.CateraTwoPDIInstrument:
                    yield return CatenaFeatures;
                    break;

                /* --------------------------- *\
                 *   Destiny 1600              *
                \* --------------------------- */
                case ProductFamily.Destiny1600Instrument:
                // The standard and PDI Destiny 1600 values share one product delegate.
                case ProductFamily.Destiny1600PDIInstrument:
                    yield return Destiny1600Features;
                    break;

                /* --------------------------- *\
                 * Destiny 200 economy and non-economy *
                \* --------------------------- */
                case ProductFamily.Destiny200Instrument:
                case ProductFamily.Destiny200PDIInstrument:

                // The economy D8, D4 and D200 values fall through to the same Destiny200Features
                // delegate as the Destiny 200 values above them.
                case ProductFamily.D8EconomyPDIInstrument:
                case ProductFamily.D8EconomyInstrument:
                case ProductFamily.D4EconomyInstrument:
                case ProductFamily.D4EconomyPDIInstrument:
                case ProductFamily.D200EconomyInstrument:
                    yield return Destiny200Features;
                    break;

                /* --------------------------- *\
                 *  Reno                       *
                \* --------------------------- */
                case ProductFamily.RenoRIC1600PDIInstrument:
                // Only these four PDI Reno values are matched here. Any other ProductFamily value
                // goes to the default branch and must satisfy one of its predicates, or the method
                // throws.
                case ProductFamily.RenoRIC800PDIInstrument:
                case ProductFamily.RenoRIC400PDIInstrument:
                case ProductFamily.RenoRIC200PDIInstrument:
                    yield return RenoRICFeatures;
                    break;

                // Each family not named in a case is tested against the predicates below, top to
                // bottom. The first predicate that returns true picks the chain, so if a family
                // satisfied more than one, only the earliest branch would run. A family matching
                // none reaches the final else and throws.
                default:
                    /* ======================================== *\
                     *       T A T R A   P R O D U C T S        *
                    \* ======================================== */
                    if (ProductFamilyExtensions.IsTopazOneProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        // The Topaz one chain is just the shared Topaz base. Every later chain in
                        // this block starts from the same delegate, except Humpback.
                        yield return TopazBaseFeatures;
                    }
                    else if (ProductFamilyExtensions.IsTopazTwoProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        // The Topaz two chain adds its own delegate on top of the Topaz base.
                        yield return TopazTwoFeatures;
                    }
                    else if (ProductFamilyExtensions.IsTopazFourMandarinProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        // This branch is tested before the Topaz three and Topaz four-or-Hawk
                        // checks, so its five-delegate chain wins wherever those predicates might
                        // also hold. The chain is the Topaz four chain with
                        // TopazFourMandarinFeatures appended.
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return TopazFourFeatures;
                        yield return TopazFourMandarinFeatures;
                    }
                    else if (ProductFamilyExtensions.IsTopazThreeProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        // TopazBase, TopazTwo, TopazThree is the common three-step prefix shared
                        // by most chains below.
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                    }
                    else if (ProductFamilyExtensions.IsTopazFourOrHawkProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        // The Topaz four chain is four delegates: the Topaz three prefix plus
                        // TopazFourFeatures.
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return TopazFourFeatures;
                    }
                    /* ======================================== *\
                     *  H A W K    P R O D U C T S              *
                    \* ======================================== */
                    else if (ProductFamilyExtensions.IsOpalOneProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        // Opal one builds on the Topaz three prefix but not on TopazFourFeatures,
                        // giving four product delegates.
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                    }
                    else if (ProductFamilyExtensions.IsOpalTwoProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        // Opal two extends Opal one. This five-delegate chain is the prefix for
                        // Gorilla, Impala, Velradex and everything built on Impala.
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                    }
                    else if (ProductFamilyExtensions.IsGeckoProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        // Gecko sits directly on the Topaz three prefix with no Opal delegates.
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return GeckoFeatures;
                    }
                    else if (ProductFamilyExtensions.IsGorillaProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        // Gorilla is the Opal two chain plus GorillaFeatures, six product
                        // delegates.
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return GorillaFeatures;
                    }
                    else if (ProductFamilyExtensions.IsHydraProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        // Hydra skips TopazTwo and TopazThree and layers directly on TopazBase.
                        // The Jaguar, Lion, PelvitixMedBone, NightHawk and Pig chains all start
                        // from this short Topaz+Hydra root.
                        yield return TopazBaseFeatures;
                        yield return HydraFeatures;
                    }
                    else if (ProductFamilyExtensions.IsHumpbackProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        // This is the only predicate branch that does not begin with
                        // TopazBaseFeatures. A Humpback instrument gets only the base, the
                        // firmware delegates and HumpbackFeatures.
                        yield return HumpbackFeatures;
                    }
                    else if (ProductFamilyExtensions.IsImpalaProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        // Impala is the Opal two chain plus ImpalaFeatures, six delegates. It is
                        // the prefix for the Ibex, Indri, Inchworm and Lemur chains.
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return ImpalaFeatures;
                    }
                    else if (ProductFamilyExtensions.IsIbexProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return ImpalaFeatures;
                        // Ibex appends its own delegate to the Impala chain, giving seven product
                        // delegates.
                        yield return IbexFeatures;
                    }
                    else if (ProductFamilyExtensions.IsIbexMandarinProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return ImpalaFeatures;
                        yield return IbexFeatures;
                        // The Ibex Mandarin chain is the full Ibex chain plus one more delegate,
                        // eight in all.
                        yield return IbexMandarinFeatures;
                    }
                    else if (ProductFamilyExtensions.IsIndriProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return ImpalaFeatures;
                        // Indri appends to Impala. Koala, Kudu, Narwhal, Newt and Otter all extend
                        // this seven-delegate chain.
                        yield return IndriFeatures;
                    }
                    else if (ProductFamilyExtensions.IsVelradexProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        // Velradex branches off after OpalTwo and does not include ImpalaFeatures,
                        // unlike its Impala-based siblings.
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        // The last delegate here is OtotronixFeatures, not one named after this
                        // family, following the Opal two chain.
                        yield return OtotronixFeatures;
                    }
                    else if (ProductFamilyExtensions.IsInchwormProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return ImpalaFeatures;
                        // Inchworm appends to the Impala chain, and Leech is built on top of it.
                        yield return InchwormFeatures;
                    }
                    else if (ProductFamilyExtensions.IsLeechProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return ImpalaFeatures;
                        yield return InchwormFeatures;
                        // Leech is the Inchworm chain plus LeechFeatures, eight product delegates.
                        yield return LeechFeatures;
                    }
                    else if (ProductFamilyExtensions.IsJaguarProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return HydraFeatures;
                        // Jaguar extends the short Topaz-plus-Hydra root. Lion, PelvitixMedBone,
                        // NightHawk and Pig extend Jaguar in turn.
                        yield return JaguarFeatures;
                    }
                    else if (ProductFamilyExtensions.IsKoalaProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return ImpalaFeatures;
                        yield return IndriFeatures;
                        // Koala appends to the Indri chain, giving eight product delegates.
                        yield return KoalaFeatures;
                    }
                    else if (ProductFamilyExtensions.IsKuduProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return ImpalaFeatures;
                        yield return IndriFeatures;
                        yield return KoalaFeatures;
                        // For example, Faraday firmware with a Kudu family yields Base, TatraBase,
                        // TeslaExtra, FaradayBase, then TopazBase, TopazTwo, TopazThree, OpalOne,
                        // OpalTwo, Impala, Indri, Koala, Kudu: thirteen delegates in that order.
                        yield return KuduFeatures;
                    }
                    else if (ProductFamilyExtensions.IsLionProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return HydraFeatures;
                        yield return JaguarFeatures;
                        // Lion is the Jaguar chain plus LionFeatures, four product delegates.
                        yield return LionFeatures;
                    }
                    else if (ProductFamilyExtensions.IsLynxProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        // Lynx follows the Topaz three prefix directly and includes no Opal or
                        // Impala delegates.
                        yield return LynxFeatures;
                    }
                    else if (ProductFamilyExtensions.IsLemurProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return ImpalaFeatures;
                        // Lemur appends to the Impala chain, seven product delegates.
                        yield return LemurFeatures;
                    }
                    else if (ProductFamilyExtensions.IsPelvitixMedBoneProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return HydraFeatures;
                        yield return JaguarFeatures;
                        yield return LionFeatures;
                        // PelvitixMedBone extends the Lion chain, five product delegates.
                        yield return PelvitixMedBoneFeatures;
                    }
                    else if (ProductFamilyExtensions.IsNarwhalProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return ImpalaFeatures;
                        yield return IndriFeatures;
                        yield return KoalaFeatures;
                        // Narwhal extends Koala rather than Kudu, so it does not include
                        // KuduFeatures.
                        yield return NarwhalFeatures;
                    }
                    else if (ProductFamilyExtensions.IsNewtProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return ImpalaFeatures;
                        yield return IndriFeatures;
                        yield return KoalaFeatures;
                        yield return KuduFeatures;
                        // Newt extends Kudu. Its ten product delegates tie with Otter for the
                        // longest chain, so with Faraday firmware the whole sequence is fourteen
                        // delegates.
                        yield return NewtFeatures;
                    }
                    else if (ProductFamilyExtensions.IsNightHawkProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return HydraFeatures;
                        yield return JaguarFeatures;
                        yield return LionFeatures;
                        // NightHawk extends the Lion chain and is the prefix for Pig.
                        yield return NightHawkFeatures;
                    }
                    else if (ProductFamilyExtensions.IsOtterProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return TopazTwoFeatures;
                        yield return TopazThreeFeatures;
                        yield return OpalOneFeatures;
                        yield return OpalTwoFeatures;
                        yield return ImpalaFeatures;
                        yield return IndriFeatures;
                        yield return KoalaFeatures;
                        yield return NarwhalFeatures;
                        // Otter extends the Narwhal chain and so includes Koala but not Kudu, ten
                        // product delegates in all.
                        yield return OtterFeatures;
                    }
                    else if (ProductFamilyExtensions.IsPigProductFamily(definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        yield return TopazBaseFeatures;
                        yield return HydraFeatures;
                        yield return JaguarFeatures;
                        yield return LionFeatures;
                        yield return NightHawkFeatures;
                        // Pig is the NightHawk chain plus PigFeatures, six product delegates built
                        // from the Topaz-plus-Hydra root.
                        yield return PigFeatures;
                    }
                    else
                    {
                        // By the time this throws, the base delegate and every firmware delegate
                        // have already been yielded, but no product delegate has.
                        throw new InvalidOperationException(string.Format("Unknown product in ProductFeatures population: {0}", definition.AudiologyInstrumentConfig.ProductFamily));
                    }
                    // This break is reached only after one of the predicate branches has yielded
                    // its chain, because the final else throws instead.
                    break;
            }
        }
    }
}

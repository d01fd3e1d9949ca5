/*
 * Assigns every catalog a fixed integer code, so that a catalog can be stored, compared and cast
 * back as a plain number. Each member gets its value explicitly, and no two members share a value.
 * The numbers leave gaps and are not listed in numeric order, so a new member's number must be
 * checked against the whole list, not just the last entry.
 */
namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// The underlying type is int by default, so a cast from any int succeeds, even for a code with
    /// no member here such as 6 or 8; Enum.IsDefined tells such values apart.
    /// </summary>
    public enum Catalog
    {
        /// <summary>
        /// Zero is the value of default(Catalog) and of any Catalog field that is never assigned,
        /// so an unset catalog reads as Unknown.
        /// </summary>
        Unknown = 0,

        // D2D file has Catalog == 1
        ZenrovioOpenMarket = 1,		// formerly ZenrovioDomestic sans dealer ID
        Omni = 2,

        /// <summary>
        /// Numbering skips 6 and 8 here and more gaps follow, so a member's position in the list is
        /// never a substitute for its value.
        /// </summary>
        ZenrovioJapanGlobal = 3,
        ZenrovioKoreaGlobal = 4,
        TaldaVan = 5,

        ZenrovioUKGlobal = 7,

        Obmeto = 9,

        ZenrovioAustraliaGlobal = 10,
        ZenrovioCanadaGeneral = 11,
        OldVA = 12,

        ZenrovioGermanyGlobal = 13,

        ZenrovioNorwayGlobal = 15,

        ZenrovioSwedenGlobal = 16,

        ZenrovioFranceGlobal = 18,

        ZenrovioHungaryGlobal = 19,
        ZenrovioItalyGlobal = 20,

        ZenrovioChinaGlobal = 26,

        ZenrovioPolandGlobal = 27,
        Brarilio = 28,

        ZenrovioUKNHS = 31,

        ZenrovioSwitzerlandGlobal = 33,

        SyleDor = 35,
        Faceplate = 36,

        ZenrovioMexico = 56,

        Dalravo = 81,

        VA = 102,

        ZenrovioNewZealandGlobal = 121,

        ZenrovioUKConsolidated = 161,
        ZenrovioKoreaConsolidated = 181,

        ZenrovioFranceConsolidated = 221,

        ZenrovioTurkeyGlobal = 241,
        ZenrovioColombiaGlobal = 243,
        ZenrovioBrazilGlobal = 244,
        ZenrovioUKIrelandObmeto = 302,
        /// <summary>
        /// The Medicaid members take 321 to 325 here and then reappear singly at values up to 696,
        /// so no single numeric range covers them.
        /// </summary>
        MinnesotaMedicaid = 321,
        MichiganMedicaid = 322,
        NorthDakotaMedicaid = 323,
        TexasMedicaid = 324,
        WisconsinMedicaid = 325,

        ZenrovioCanadaQuebec = 341,
        ZenrovioFranceBenelux = 361,

        ZenrovioBelgiumGlobal = 362,
        CaliforniaConsolidated = 381,
        WELTELIX = 395,
        SyleDorPortuguese = 398,
        NewYorkMedicaid = 399,
        ZenrovioManufacturingPartners = 404,
        FloridaMedicaid = 405,
        IEM = 406,
        ZenrovioIndia = 408,
        ZenrovioKoreaBraviRio = 411,
        ZenrovioKoreaQuavilor = 412,
        Dorridor = 413,
        SouthDakotaMedicaid = 414,
        SyleDorVA0508 = 656,
        BrarilioItalian = 660,
        WelveVan = 661,
        ZenrovioUKSyleDorNHS = 662,
        SyleDorChina = 664,
        SyleDorSpanish = 665,
        PrinovanGroup = 666,
        AudioSyncGeneralTallaVik = 667,
        SyleDorManufacturingPartners = 674,
        WELTELIXSyleDorSpanish = 675,
        ElectronicHearingProtection = 676,
        AudioSyncGeneralUK = 677,
        AudioSyncPrinovanGroupUK = 678,
        BrarilioPolish = 679,
        ZenrovioEasternEurope = 680,
        ZenrovioBulgaria = 681,
        ZenrovioInternationalSpanish = 682,
        OregonMedicaid = 683,
        PennsylvaniaMedicaid = 684,
        IllinoisMedicaid = 685,
        Quarino = 686,
        GalteVik = 687,

        /*This is a test catalog and should never in released software.  If it is found in released software, 
         the enum value needs to be removed from the definitions file.*/
        UK = 688,
        /* End of test catalog */

        AudioSyncSolleNia = 689,
        /// <summary>
        /// Values continue at 690 after 688 and 689, so dropping UK would leave 688 unused without
        /// moving any other code.
        /// </summary>
        MaineMedicaid = 690,
        Replica = 691,
        SyleDorEarmold = 693,
        SyleDorRussia = 694,
        GeorgiaMedicaid = 695,
        IowaMedicaid = 696,
        NCTEDPNorthCarolina = 698,
        TaldaVanRussia = 699,
        TaldaVanHungary = 700,
        ZenrovioThailand = 701,
        TaldaVanManufacturingPartners = 702,
        ZenrovioIndonesia = 703,
        TaldaVanIndonesia = 707,
        Earmold = 708,
        BrarilioUK = 709,
        SyleDorSweden = 710,
        Velradex = 711,
        KIND = 712,
        AudioSyncBrazilManufacturingPartners = 713,
        Britevo = 715,
        TaldaVanGermany = 717,
        Italy = 718,
        TaldaVanItaly = 719,
        TaldaVanFrance = 720,
        TaldaVanUK = 721,
        ZenrovioGreece = 723,
        TaldaVanPoland = 724,
        ZenrovioFinland = 727,
        BrarilioFrance = 728,
        BrarilioIndia = 730,
        TaldaVanIndia = 731,
        TaldaVanTurkey = 732,
        Melbeto = 734,
        BrarilioCanada = 735,
        PrinovanCanada = 736,
        BrarilioInternationalEnglish = 738,
        ZenrovioCanadaFrench = 739,
        SyleDorKorea = 740,
        SyleDorInternationalEnglish = 743,
        TaldaVanInternationalEnglish = 744,
        SyleDorInternationalPortuguese = 745,
        TaldaVanInternationalPortuguese = 746,
        BrarilioInternationalPortuguese = 747,
        ZenrovioInternationalPortuguese = 748,
        Pelvitix = 749,
        ZenrovioInternationalEnglish = 754,
        BrarilioInternationalSpanish = 755,
        SyleDorInternationalSpanish = 756,
        TaldaVanInternationalSpanish = 757,
        AudioSyncProAkustik = 758,
        Lisound = 759,
        ZenrovioDenmark = 760,
        /// <summary>
        /// These two jump to 5101 and 5102 and are followed by the smaller 1170 and 1200, so source
        /// order is not numeric order; Enum.GetValues returns members sorted by value, which
        /// differs from the listing here.
        /// </summary>
        CA_C4C_UNI = 5101,
        CA_C4_UNI = 5102,
        Florence = 1170,

        /// <summary>
        /// Catalog of data not released for production.
        /// </summary>
        NonProductionData = 1200,
        // Names the Topaz files use.
        Dlux720 = 23000,
    }
}

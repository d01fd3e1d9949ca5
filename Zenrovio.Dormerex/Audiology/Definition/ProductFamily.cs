/*
 * Declares two int-backed enumerations with no behaviour. ProductFamily numbers the product and
 * instrument families, and ProductFamilyGroup gives the coarser groups. Every member has an
 * explicit value or aliases another member, so reordering lines never changes a number, and
 * several names often share one value. A shared value is a single enum value: Enum.ToString,
 * logging or serialising by name can give any of its names, and a switch cannot hold case labels
 * for two names with the same value. The two enums number independently, so converting one to the
 * other through int keeps only the number, not the meaning.
 */
using System;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// Values mostly run in blocks of five consecutive numbers per family, ordered Flagship,
    /// HighEnd, MidLevel, LowEnd, EntryLevel; for example, NightHawk takes 625 to 629. Numbers
    /// between blocks, such as 726 or 727, are undeclared. Casting them still compiles, but
    /// Enum.IsDefined returns false for the result.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum ProductFamily
    {
        /// <summary>
        /// Pelvitix Bone Conduction Device
        /// </summary>
        PelvitixMedBone = 602,
        /// <summary>
        /// The partner product a target is built for when no instrument gives the family.
        /// </summary>
        FireflyTwo = PelvitixMedBone,

        ///<summary>
        /// MedTech Instrument
        /// </summary>
        NightHawkFlagship = 625,
        NightHawkHighEnd = 626,
        NightHawkMidLevel = 627,
        NightHawkLowEnd = 628,
        NightHawkEntryLevel = 629,

        /// <summary>
        /// Newt (630 to 634) and Narwhal (635 to 639) continue the same five-tier step directly
        /// after NightHawk; the S series fills 640 to 649 further down.
        /// </summary>
        NewtFlagship = 630,
        NewtHighEnd = 631,
        NewtMidLevel = 632,
        NewtLowEnd = 633,
        NewtEntryLevel = 634,

        NarwhalFlagship = 635,
        NarwhalHighEnd = 636,
        NarwhalMidLevel = 637,
        NarwhalLowEnd = 638,
        NarwhalEntryLevel = 639,

           ///<summary>
        /// Realize 2 instrument
        /// </summary>
        AliasInstrument = 703,
        /// <summary>
        /// Numbers fall as the lines go on: Alias 703, Avante 702, Catena 701. Each PDI member
        /// below is its instrument plus 20, for example Catena 701 and CatenaPDI 721.
        /// </summary>
        AvanteInstrument = 702,
        CatenaInstrument = 701,

        /// <summary>
        /// Realize 2 PDI products
        /// </summary>
        AliasPDIInstrument = 723,
        AvantePDIInstrument = 722,
        CatenaPDIInstrument = 721,

        /// <summary>
        /// Realize 3 instruments.
        /// </summary>
        Destiny200Instrument = 724,
        /// <summary>
        /// Each Destiny PDI member is its instrument plus one: 724 and 725 here, 728 and 729 below.
        /// </summary>
        Destiny200PDIInstrument = 725,

        Destiny1600Instrument = 728,
        Destiny1600PDIInstrument = 729,
      
        /// <summary>
        /// Realize 3 Reno RIC Models
        /// </summary>
        RenoRIC1600PDIInstrument = 733,
        /// <summary>
        /// RenoRIC has PDI members only, at 733, 737, 739 and 741; no member of this enum takes the
        /// other numbers from 734 to 740.
        /// </summary>
        RenoRIC800PDIInstrument = 737,
        RenoRIC400PDIInstrument = 739,
        RenoRIC200PDIInstrument = 741, 

        /// <summary>
        /// Realize 3 D-Economy Models
        /// </summary>
        D8EconomyPDIInstrument = 743,
        /// <summary>
        /// PDI and plain members do not alternate one way. D8 has its PDI at 743, below its
        /// instrument at 744. D4 has its PDI at 746, above its instrument at 745. D200 has no PDI
        /// member, and 747 is unused.
        /// </summary>
        D8EconomyInstrument = 744,
        D4EconomyInstrument = 745,
        D4EconomyPDIInstrument = 746,
        D200EconomyInstrument = 748,    


        /// <summary>
        /// Realize Signature instruments
        /// </summary>
        Topaz16Instrument = 750,
        /// <summary>
        /// Each Topaz size has its instrument at an even number and its PDI at the next odd one,
        /// for example Topaz12 at 752 and 753, though some pairs are written PDI first. Topaz16NX,
        /// Opal, OpalTwo, TopazFour and TopazThree keep the same even-odd pairing.
        /// </summary>
        Topaz16PDIInstrument = 751,
        Topaz12PDIInstrument = 753,
        Topaz12Instrument = 752,
        Topaz8PDIInstrument = 755,
        Topaz8Instrument = 754,
        Topaz6PDIInstrument = 757,
        Topaz6Instrument = 756,
        Topaz4PDIInstrument = 759,
        Topaz4Instrument = 758,


        /// <summary>
        /// Magnum EAR 2
        /// </summary>
        MagnumEar2Platinum = 762,
        /// <summary>
        /// The MagnumEar2 tiers run 762 to 764, and IndustrialHearingProtection takes the next
        /// number, 765, in the same block.
        /// </summary>
        MagnumEar2Gold = 763,
        MagnumEar2Silver = 764,
        IndustrialHearingProtection = 765,

        
        /// <summary>
        /// Realize MaxumII instruments
        /// </summary>
        MaxumFlagshipInstrument = 778,
        /// <summary>
        /// LeechHighEnd at 780 sits two above MaxumFlagshipInstrument at 778; 779 is not declared.
        /// </summary>
        LeechHighEnd = 780,


        /// <summary>
        /// Realize Signature Three instruments
        /// </summary>
        IbexFlagshipInstrument = 785,
        IbexHighEndInstrument = 786,
        IbexMidLevelInstrument = 787,
        IbexLowEndInstrument = 788,
        IbexEntryLevelInstrument = 789,

        /// <summary>
        /// Opal16 at 790 is the lowest Opal number although it is written last; Opal pairs run 790
        /// to 799.
        /// </summary>
        Opal8PDIInstrument = 795,
        Opal8Instrument = 794,
        Opal6PDIInstrument = 797,
        Opal6Instrument = 796,
        Opal4PDIInstrument = 799,
        Opal4Instrument = 798,
        Opal16Instrument = 790,
        Opal16PDIInstrument = 791,
        Opal12PDIInstrument = 793,
        Opal12Instrument = 792,


        /// <summary>
        /// Realize Signature Four (Lynx) instruments
        /// </summary>
        LynxFlagship = 815,
        LynxHighEnd = 816,
        LynxMidLevel = 817,
        LynxLowEnd = 818,
        LynxEntryLevel = 819,


        /// <summary>
        /// Realize Signature Five (Lemur) instruments
        /// </summary>
        LemurFlagship = 835,
        LemurHighEnd = 836,
        LemurMidLevel = 837,
        LemurLowEnd = 838,
        LemurEntryLevel = 839,

        /// <summary>
        /// Topaz16NX covers only sizes 16, 12 and 8, at 850 to 855, so there is no NX member for 6
        /// or 4.
        /// </summary>
        Topaz16NXInstrument = 850,
        Topaz16NXPDIInstrument = 851,
        Topaz12NXPDIInstrument = 853,
        Topaz12NXInstrument = 852,
        Topaz8NXPDIInstrument = 855,
        Topaz8NXInstrument = 854,


        
        /// <summary>
        /// Hydra High PowerProducts
        /// </summary>
        HydraFlagshipPDIInstrument = 870,
        /// <summary>
        /// Hydra has three PDI tiers only, 870 to 872, with no LowEnd or EntryLevel member.
        /// </summary>
        HydraHighEndPDIInstrument = 871,
        HydraMidLevelPDIInstrument = 872,

        

        /// <summary>
        /// Realize Signature Six (Otter) instruments
        /// </summary>
        OtterFlagship = 875,
        OtterHighEnd = 876,
        OtterMidLevel = 877,
        OtterLowEnd = 878,
        OtterEntryLevel = 879,

        /// <summary>
        /// Realize Signature Seven (Impala) instruments
        /// </summary>
        ImpalaFlagshipInstrument = 880,
        ImpalaHighEndInstrument = 881,
        ImpalaMidLevelInstrument = 882,
        ImpalaLowEndInstrument = 883,
        ImpalaEntryLevelInstrument = 884,

        /// <summary>
        /// Realize Signature Half Shell Models
        /// </summary>
        OpalTwo16Instrument = 890,
        OpalTwo16PDIInstrument = 891,
        OpalTwo12Instrument = 892,
        OpalTwo12PDIInstrument = 893,
        OpalTwo8Instrument = 894,
        OpalTwo8PDIInstrument = 895,
        OpalTwo6Instrument = 896,
        OpalTwo6PDIInstrument = 897,
        OpalTwo4Instrument = 898,
        OpalTwo4PDIInstrument = 899,

        /// <summary>
        /// Realize Signature Eight (Lion) instruments
        /// </summary>
        LionFlagship = 900,
        LionHighEnd = 901,
        LionMidLevel = 902,
        LionLowEnd = 903,
        LionEntryLevel = 904,

        /// <summary>
        /// Realize 4 and TopazPlus Models
        /// </summary>
        TopazFour4EcoPDIInstrument = 909,
        /// <summary>
        /// TopazFour4EcoPDIInstrument at 909 is written first and sits just below
        /// TopazFour16Instrument at 910, outside the 910 to 919 pairs.
        /// </summary>
        TopazFour16Instrument = 910,
        TopazFour16PDIInstrument = 911,
        TopazFour12Instrument = 912,
        TopazFour12PDIInstrument = 913,
        TopazFour8Instrument = 914,
        TopazFour8PDIInstrument = 915,
        TopazFour6Instrument = 916,
        TopazFour6PDIInstrument = 917,
        TopazFour4Instrument = 918,
        TopazFour4PDIInstrument = 919,

        /// <summary>
        /// Realize Signature Nine (Ibex Mandarin) instruments
        /// </summary>
        IbexMandarinFlagshipInstrument = 920,
        IbexMandarinHighEndInstrument = 921,
        IbexMandarinMidLevelInstrument = 922,
        IbexMandarinLowEndInstrument = 923,
        IbexMandarinEntryLevelInstrument = 924,

        /// <summary>
        /// Realize 4 and TopazPlus Mandarin Models
        /// </summary>
        TopazFourMandarin16Instrument = 935,
        /// <summary>
        /// The Mandarin pairing is shifted by one: the instrument is odd and its PDI is the next
        /// even number, for example 935 and 936, unlike TopazFour's 910 and 911.
        /// </summary>
        TopazFourMandarin16PDIInstrument = 936,
        TopazFourMandarin12Instrument = 937,
        TopazFourMandarin12PDIInstrument = 938,
        TopazFourMandarin8Instrument = 939,
        TopazFourMandarin8PDIInstrument = 940,
        TopazFourMandarin6Instrument = 941,
        TopazFourMandarin6PDIInstrument = 942,
        TopazFourMandarin4Instrument = 943,
        TopazFourMandarin4PDIInstrument = 944,

        /// <summary>
        /// Realize 3 and TopazPlus3 Models
        /// </summary>
        TopazThree16Instrument = 950,
        TopazThree16PDIInstrument = 951,
        TopazThree12Instrument = 952,
        TopazThree12PDIInstrument = 953,
        TopazThree8Instrument = 954,
        TopazThree8PDIInstrument = 955,
        TopazThree6Instrument = 956,
        TopazThree6PDIInstrument = 957,
        TopazThree4Instrument = 958,
        TopazThree4PDIInstrument = 959,

        /// <summary>
        /// Realize Signature Ten (Pig) instruments
        /// </summary>
        PigFlagship = 960,
        PigHighEnd = 961,
        PigMidLevel = 962,
        PigLowEnd = 963,
        PigEntryLevel = 964,

        /// <summary>
        ///  Realize Saipan instruments
        /// </summary>
        GeckoFlagshipPDIInstrument = 856,
        /// <summary>
        /// Gecko at 856 to 860 fills the gap between Topaz16NX (850 to 855) and Hydra (870),
        /// although its lines come after Pig at 960.
        /// </summary>
        GeckoHighEndPDIInstrument = 857,
        GeckoMidLevelPDIInstrument = 858,
        GeckoLowEndPDIInstrument = 859,
        GeckoEntryLevelPDIInstrument = 860,

        
        
        /// <summary>
        /// Realize Signature Eleven (Indri) instruments
        /// </summary>
        IndriFlagshipInstrument = 970,
        IndriHighEndInstrument = 971,
        IndriMidLevelInstrument = 972,
        IndriLowEndInstrument = 973,
        IndriEntryLevelInstrument = 974,


        /// <summary>
        /// Realize Signature Seven Products
        /// </summary>
        InchwormFlagshipInstrument = 930,
        /// <summary>
        /// Inchworm at 930 to 934 lies between IbexMandarin (920 to 924) and TopazFourMandarin
        /// (935), so line order does not follow the numbers here either.
        /// </summary>
        InchwormHighEndInstrument = 931,
        InchwormMidLevelInstrument = 932,
        InchwormLowEndInstrument = 933,
        InchwormEntryLevelInstrument = 934,

        /// <summary>
        /// Realize Signature Twelve (Jaguar) instruments
        /// </summary>
        JaguarFlagship = 980,
        JaguarHighEnd = 981,
        JaguarMidLevel = 982,
        JaguarLowEnd = 983,
        JaguarEntryLevel = 984,

        /// <summary>
        /// Realize Signature Thirteen (Gorilla) instruments
        /// </summary>
        GorillaFlagshipPDIInstrument = 990,
        GorillaHighEndPDIInstrument = 991,
        GorillaMidLevelPDIInstrument = 992,
        GorillaLowEndPDIInstrument = 993,
        GorillaEntryLevelPDIInstrument = 994,

        /// <summary>
        /// Realize Signature Fourteen (Kudu) instruments
        /// </summary>
        KuduFlagship = 995,
        KuduHighEnd = 996,
        KuduMidLevel = 997,
        KuduLowEnd = 998,
        KuduEntryLevel = 999,

        /// <summary>
        /// Signature Five - Koala
        /// </summary>
        KoalaFlagship = 1000,
        KoalaHighEnd = 1001,
        KoalaMidLevel = 1002,
        KoalaLowEnd = 1003,
        KoalaEntryLevel = 1004,

        /// <summary>
        /// Realize: Humpback
        /// </summary>
        HumpbackFlagship = 1015,
        /// <summary>
        /// Humpback starts at 1015; 1005 to 1014 are not declared after Koala ends at 1004.
        /// </summary>
        HumpbackHighEnd = 1016,
        HumpbackMidLevel = 1017,
        HumpbackLowEnd = 1018,
        HumpbackEntryLevel = 1019,

        /// <summary>
        /// S series, Roxo firmware.
        /// </summary>
        SFlagship = 640,
        /// <summary>
        /// The S series puts five plain tiers first and then five PDI tiers, each offset by five,
        /// for example SFlagship 640 and SFlagshipPDI 645. TopazOne uses the same layout at 800 to
        /// 809.
        /// </summary>
        SHighEnd = 641,
        SMidLevel = 642,
        SLowEnd = 643,
        SEntryLevel = 644,
        SFlagshipPDI = 645,
        SHighEndPDI = 646,
        SMidLevelPDI = 647,
        SLowEndPDI = 648,
        SEntryLevelPDI = 649,

        /// <summary>
        /// Ignite takes 650 to 653 and Tour takes 655 to 658, leaving 654 unused.
        /// </summary>
        IgniteWireless1Instrument = 650,
        IgniteWireless2Instrument = 651,
        IgniteWireless3Instrument = 652,
        IgniteWireless4Instrument = 653,

        TourWireless4SingleQuest = 655,
        TourWireless4Quest = 656,
        TourWireless6Explore = 657,
        TourWireless6Quest = 658,

        /// <summary>
        /// Catera One and Two take the Catena feature set.
        /// </summary>
        CateraOneInstrument = 704,
        /// <summary>
        /// Catera fills 704 to 707 directly after Alias at 703, with each PDI one above its
        /// instrument.
        /// </summary>
        CateraOnePDIInstrument = 705,
        CateraTwoInstrument = 706,
        CateraTwoPDIInstrument = 707,

        TopazOneFlagshipInstrument = 800,

        /// <summary>
        /// The Topaz One family a target is built for when no instrument gives the family, and the
        /// family new target inputs start with.
        /// </summary>
        TopazParadise = TopazOneFlagshipInstrument,
        /// <summary>
        /// TopazParadise and INDOWS both equal TopazOneFlagshipInstrument, so a value of 800 can
        /// print as any of the three names.
        /// </summary>
        INDOWS = TopazOneFlagshipInstrument,
        TopazOneHighEndInstrument = 801,
        TopazOneMidLevelInstrument = 802,
        TopazOneLowEndInstrument = 803,
        TopazOneEntryLevelInstrument = 804,
        TopazOneFlagshipPDIInstrument = 805,
        TopazOneHighEndPDIInstrument = 806,
        TopazOneMidLevelPDIInstrument = 807,
        TopazOneLowEndPDIInstrument = 808,
        TopazOneEntryLevelPDIInstrument = 809,

        /// <summary>
        /// Topaz Two has a PDI member at the Flagship tier only.
        /// </summary>
        TopazTwoFlagshipInstrument = 820,
        TopazTwoHighEndInstrument = 821,
        TopazTwoMidLevelInstrument = 822,
        TopazTwoLowEndInstrument = 823,
        TopazTwoEntryLevelInstrument = 824,
        /// <summary>
        /// TopazTwoFlagshipPDIInstrument is the Flagship 820 plus five, the same offset TopazOne
        /// uses.
        /// </summary>
        TopazTwoFlagshipPDIInstrument = 825,
        /// <summary>
        /// Each FamilyNNN member is a second name for the number in its name. Family602 equals
        /// PelvitixMedBone and FireflyTwo, and Family630 equals NewtFlagship. These names cover
        /// only part of the numbers above; for example, there is no Family724 for
        /// Destiny200Instrument.
        /// </summary>
        Family602 = 602,
        Family625 = 625,
        Family626 = 626,
        Family627 = 627,
        Family628 = 628,
        Family629 = 629,
        Family630 = 630,
        Family631 = 631,
        Family632 = 632,
        Family633 = 633,
        Family634 = 634,
        Family635 = 635,
        Family636 = 636,
        Family637 = 637,
        Family638 = 638,
        Family639 = 639,
        Family701 = 701,
        Family702 = 702,
        Family703 = 703,
        Family721 = 721,
        Family722 = 722,
        Family723 = 723,
        Family728 = 728,
        Family729 = 729,
        Family750 = 750,
        Family751 = 751,
        Family752 = 752,
        Family753 = 753,
        Family754 = 754,
        Family755 = 755,
        Family756 = 756,
        Family757 = 757,
        Family778 = 778,
        Family780 = 780,
        Family785 = 785,
        Family786 = 786,
        Family787 = 787,
        Family790 = 790,
        Family791 = 791,
        Family792 = 792,
        Family793 = 793,
        Family794 = 794,
        Family795 = 795,
        Family796 = 796,
        Family797 = 797,
        Family798 = 798,
        Family799 = 799,
        /// <summary>
        /// Family837 is the only FamilyNNN name in the Lemur range and matches LemurMidLevel alone;
        /// 835, 836, 838 and 839 have none.
        /// </summary>
        Family837 = 837,
        Family850 = 850,
        Family851 = 851,
        Family852 = 852,
        Family853 = 853,
        Family854 = 854,
        Family855 = 855,
        Family856 = 856,
        Family857 = 857,
        Family858 = 858,
        Family859 = 859,
        Family860 = 860,
        Family870 = 870,
        Family871 = 871,
        Family872 = 872,
        Family875 = 875,
        Family876 = 876,
        Family877 = 877,
        Family878 = 878,
        Family879 = 879,
        Family880 = 880,
        Family881 = 881,
        Family882 = 882,
        Family883 = 883,
        Family884 = 884,
        Family890 = 890,
        Family891 = 891,
        Family892 = 892,
        Family893 = 893,
        Family894 = 894,
        Family895 = 895,
        Family896 = 896,
        Family897 = 897,
        Family898 = 898,
        Family899 = 899,
        Family900 = 900,
        Family901 = 901,
        Family902 = 902,
        Family903 = 903,
        Family904 = 904,
        /// <summary>
        /// Family910 to Family915 cover TopazFour sizes 16, 12 and 8 only; 909 and 916 to 919 have
        /// no FamilyNNN name.
        /// </summary>
        Family910 = 910,
        Family911 = 911,
        Family912 = 912,
        Family913 = 913,
        Family914 = 914,
        Family915 = 915,
        /// <summary>
        /// Family920 to Family922 cover three of the five IbexMandarin tiers; 923 and 924 have no
        /// FamilyNNN name.
        /// </summary>
        Family920 = 920,
        Family921 = 921,
        Family922 = 922,
        Family930 = 930,
        Family931 = 931,
        Family932 = 932,
        Family933 = 933,
        Family934 = 934,
        Family935 = 935,
        Family936 = 936,
        Family937 = 937,
        Family938 = 938,
        Family939 = 939,
        Family940 = 940,
        Family950 = 950,
        Family951 = 951,
        Family952 = 952,
        Family953 = 953,
        Family954 = 954,
        Family955 = 955,
        Family956 = 956,
        Family957 = 957,
        Family960 = 960,
        Family961 = 961,
        Family962 = 962,
        Family963 = 963,
        Family964 = 964,
        Family970 = 970,
        Family971 = 971,
        Family972 = 972,
        Family973 = 973,
        Family974 = 974,
        Family980 = 980,
        Family981 = 981,
        Family982 = 982,
        Family983 = 983,
        Family984 = 984,
        Family990 = 990,
        Family991 = 991,
        Family992 = 992,
        Family993 = 993,
        Family994 = 994,
        Family995 = 995,
        Family996 = 996,
        Family997 = 997,
        Family998 = 998,
        Family999 = 999,
        Family1000 = 1000,
        Family1001 = 1001,
        Family1002 = 1002,
        Family1003 = 1003,
        Family1004 = 1004,
        /// <summary>
        /// From here the members are distinct values rather than aliases. Topaz here is 1028,
        /// unrelated to ProductFamilyGroup.Topaz, which is 3, and to the Topaz instrument numbers.
        /// </summary>
        Fusion2Kep = 1020,
        Image = 1021,
        InSaga = 1022,
        PureCa = 1023,
        PureInterCa = 1024,
        PureRic = 1025,
        RIC = 1026,
        Sonic = 1027,
        Topaz = 1028,
        TopazNx = 1029,

        /// <summary>
        /// Families whose circuit packages convert between Dual PSP and Opus Direct.
        /// </summary>
        Maracas = 1030,
        Cobra = 1031,
        /// <summary>
        /// EarFlex1 to XPhoneRechargeable run without gaps from 5101 to 5159. The same numbers
        /// appear in ProductFamilyGroup (Argentum 5101 onward) with no tie between the two.
        /// </summary>
        EarFlex1 = 5101,
        EarFlex2 = 5102,
        EarHuggerGen1 = 5103,
        EarHuggerGen2 = 5104,
        EarProtection = 5105,
        Flow = 5106,
        HawkClickA = 5107,
        HawkClickB = 5108,
        HawkClickC = 5109,
        HawkClickEoolsA = 5110,
        HawkClickEoolsB = 5111,
        HawkClickEoolsC = 5112,
        HawkClickEoolsCopyA = 5113,
        HawkClickEoolsCopyB = 5114,
        HawkClickEoolsCopyC = 5115,
        HawkClickEoolsCopyM = 5116,
        HawkClickEoolsCopyME = 5117,
        HawkClickEoolsM = 5118,
        HawkClickEoolsME = 5119,
        HawkClickM = 5120,
        HawkClickME = 5121,
        Liberty = 5122,
        Serenity = 5123,
        Summit = 5124,
        TESLASpringWave = 5125,
        TESLASpringWaveRitePlus = 5126,
        TESLASpringWaveTws = 5127,
        Tesla = 5128,
        TeslaRitePlus = 5129,
        TeslaTws = 5130,
        TesoroRte = 5131,
        Topaz9 = 5132,
        Topaz9Rite = 5133,
        TopazClickA = 5134,
        TopazClickB = 5135,
        TopazClickBR = 5136,
        TopazClickC = 5137,
        TopazClickD = 5138,
        TopazClickE = 5139,
        TopazClickEools = 5140,
        TopazClickEoolsCopy = 5141,
        TopazClickF = 5142,
        TopazClickFF = 5143,
        TopazClickF_JPN = 5144,
        TopazClickG = 5145,
        TopazClickH = 5146,
        TopazClickI = 5147,
        TopazClickR = 5148,
        TopazClick_TS = 5149,
        TopazDeltaEools = 5150,
        TopazDeltaEoolsCopy = 5151,
        TopazRite = 5152,
        TopazRitePlus = 5153,
        XMini = 5154,
        XMiniPlus = 5155,
        XMiniRechargeable = 5156,
        XPhone = 5157,
        XPhonePlus = 5158,
        XPhoneRechargeable = 5159,
        /// <summary>
        /// Florence (1170), FlorenceWave2ProAkustikSeries (1171) and Camille1 (4401) share their
        /// numbers with the ProductFamilyGroup members AICO, EVANSTON and Aero, but only the
        /// numbers match.
        /// </summary>
        Florence = 1170,
        FlorenceWave2ProAkustikSeries = 1171,
        Camille1 = 4401,

        /// <summary>
        /// Families the Tatra builder excludes from long press.
        /// </summary>
        Gecko_890_HP_93_DA = 12000,
        /// <summary>
        /// The digits in these names are not their values. Gecko_891_HP_101_DA is 12001, while 891
        /// in this enum is OpalTwo16PDIInstrument. The block runs consecutively from 12000 to
        /// 12028.
        /// </summary>
        Gecko_891_HP_101_DA = 12001,
        Gecko_892_HP_89_DA = 12002,
        Gecko_893_HP_86_DA = 12003,
        Gecko_894_HP_78_DA = 12004,
        Gecko_895_93_MVDA = 12005,
        Gecko_896_101_MVDA = 12006,
        Gecko_897_89_MVDA = 12007,
        Gecko_898_86_MVDA = 12008,
        Gecko_899_78_MVDA = 12009,
        Hawk_990_RIE_46 = 12010,
        Hawk_991_RIE_44 = 12011,
        Hawk_992_RIE_41 = 12012,
        Hawk_993_RIE_38 = 12013,
        Hawk_994_RIE_33 = 12014,
        /// <summary>
        /// Likewise, Ogre70_930_RIC_MVDA71 is 12015, not 930, which is InchwormFlagshipInstrument
        /// and Family930.
        /// </summary>
        Ogre70_930_RIC_MVDA71 = 12015,
        Ogre70_931_RIC_MVDA63 = 12016,
        Ogre70_932_RIC_MVDA49 = 12017,
        Ogre70_933_RIC_MVDA40 = 12018,
        Ogre70_934_RIC_MVDA29 = 12019,
        Ogre70_970_RIC_MVDA71 = 12020,
        Ogre70_971_RIC_MVDA63 = 12021,
        Ogre70_972_RIC_MVDA49 = 12022,
        Ogre70_973_RIC_MVDA40 = 12023,
        Ogre70_974_RIC_MVDA29 = 12024,
        Ogre_778_RIC_MVDA44 = 12025,
        Ogre_880_RIC_MVDA78 = 12026,
        Ogre_881_RIC_MVDA71 = 12027,
        Ogre_882_RIC_MVDA61 = 12028,
        // Names the Opal files use.
        Tatra100 = 22000,
    }

    /// <summary>
    /// Product Family Groups are used for looking up rules and display information.
    /// For example:
    ///   Destiny 200 and Destiny 1600 use the 'Destiny' settings and display information. 
    ///   RenoRIC 200, 400, 800, and 1600 use the 'RenoRIC' settings and display information.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum ProductFamilyGroup : int
    {
        /// <summary>
        /// Only 0, 1, 3 and 4 are declared among the low group numbers; 2 is not. Opal (4) is
        /// written before Topaz (3), which changes no value.
        /// </summary>
        Destiny = 0,
        RenoRIC = 1,
        Opal = 4,
        Topaz = 3,
        /// <summary>
        /// The groups under the names the transformations and target generation use: the Roxo
        /// firmware groups (ATC, Siria, Firmware_Roxo) and the Tatra ones (Cello, Invent).
        /// </summary>
        ATC = Destiny,
        /// <summary>
        /// ATC and Firmware_Roxo both equal Destiny (0), and Siria equals RenoRIC (1). These are
        /// the same values, not separate groups.
        /// </summary>
        Siria = RenoRIC,
        Firmware_Roxo = Destiny,
        /// <summary>
        /// Cello, Group3 and Tatra all equal Topaz (3), and Invent and Group4 equal Opal (4). A
        /// value of 3 can print as any of four names.
        /// </summary>
        Cello = Topaz,
        Invent = Opal,
        /// <summary>
        /// The linear instruments of other product lines; no catalog family is in it.
        /// </summary>
        Linear = 1001,
        Group3 = 3,
        Group4 = 4,
        /// <summary>
        /// Linear is 1001 and Pure starts at 1003, so 1002 is undeclared. Pure to Primary then run
        /// consecutively to 1010.
        /// </summary>
        Pure = 1003,
        PureCic = 1004,
        PureSpecialized = 1005,
        Spirit = 1006,
        Iros2 = 1007,
        Iros3 = 1008,
        TrueFit = 1009,
        Primary = 1010,
        Tatra = Topaz,
        /// <summary>
        /// Argentum to Orion (5101 to 5106) share numbers with ProductFamily's EarFlex1 to Flow,
        /// but only the numbers match.
        /// </summary>
        Argentum = 5101,
        Cruz = 5102,
        EvanstonCosmo = 5103,
        Hydra = 5104,
        NightTime = 5105,
        Orion = 5106,
        AICO = 1170,
        EVANSTON = 1171,
        Enzo = 1172,
        Lucerne = 1173,
        MIC_CUSTOM = 1174,
        Plateau = 1175,
        Yoda = 1176,
        /// <summary>
        /// Aero to Z_Series_PilotV2 run 4401 to 4405, and AICO to Yoda run 1170 to 1176.
        /// </summary>
        Aero = 4401,
        Axent = 4402,
        Axon = 4403,
        TruLinkHearingControlApp = 4404,
        Z_Series_PilotV2 = 4405,

        /// <summary>
        /// Family groups the Tatra builder checks.
        /// </summary>
        Jupiter = 1200,
        /// <summary>
        /// Jupiter and Zambezi take 1200 and 1201, next to no other group number.
        /// </summary>
        Zambezi = 1201,
    }
}

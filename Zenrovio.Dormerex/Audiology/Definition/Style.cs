using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    [Obfuscation(Exclude = true)]
    public enum Style
    {
        /// <summary>
        /// Undefined and Unknown are no catalog style; StyleToShellCode rejects them.
        /// </summary>
        Undefined = -1,
        Unknown = 0,
        /// <summary>
        /// The codes have gaps: 6, 9 to 12, and 19 to 32 are unused.
        /// </summary>
        ITE = 1, 
        ITC = 2, 
        MiniITC = 3, 
        CIC = 4, 
        LowProfile = 5, 
        HalfShell = 7, 
        IIC = 8, 
        /// <summary>
        /// The style numbers are separate from the ShellCode values, so the two must not be cast to
        /// each other.
        /// </summary>
        BTE675 = 13, 
        BTE312 = 14,
        BTE13 = 15, 
        OTE10 = 16, 
        Davinci675 = 17, 
        Davinci13 = 18, 
        OTE312 = 33,
        RIC10 = 34,
        RIC312 = 35,
        RIC13 = 36,
        /// <summary>
        /// Styles with no shell code; StyleToShellCode rejects them.
        /// </summary>
        TwinRetro = 37,
        Kiss = 38,
        Petite = 39,
        Petite12 = 40,
        /// <summary>
        /// The same styles under the names the target generation uses.
        /// </summary>
        BTE_312 = BTE312,
        BTE_13 = BTE13,
        /// <summary>
        /// Styles of other product lines and of the reserve gain grid, which no catalog
        /// instrument has; StyleToShellCode gives them RIC.
        /// </summary>
        BTE = 1001,
        ThreeP = 1002,
        CROS = 1003,
        RI = 1004,
        NonStd = 1005,
        FlexTip = 1006,
        HS_BTE = 1007,
        HS_CIC = 1008,
        HS_Custom = 1009,
        HS_FullShell = 1010,
        HS_ITC = 1011,
        HS_Millie = 1012,
        WF_Bullet = 1013,
        WF_FilterCan = 1014,
        WF_StrawTip = 1015,
        BE_UP_BTE = 1016,
        BE_UP_Mini_BTE = 1017,
        RITE = 1018,
        Resound_SE38_Micro_CIC = 1019,
        TDemo = 1020,
        IEC = 1021,
        ZenrovioON = 1022,
        RICZenrovioITERIC = 1023,
        ENEXXShellED = 1028,
        ENReAuxMono = 1029,
        ENReAuxPc = 1030,
        ENReAuxRic = 1031,
        InsertPhone = 1032,
        RIC = 1033,
        RICRD = 1034,
        RIT = 1035,
        RicOpen = 1040,
        FullCosmeticsBTE = 1041,
        ThinTube = 1042,
        MiniCanal = 1043,
        Ric = RIC,
        AcBte = 5101,
        BTEcSSt = 5102,
        Earhook = 5103,
        HS = 5104,
        ITEFilled = 5105,
        Receiver = 5106,
        SuperPowerBTE = 5107,
        UssBte = 5108,
        Solo = 1170,
        SoloPlus = 1171,
        CIC_1 = 4401,
        ITE_1 = 4402,
        MCIC = 4403,
        ML_1 = 4404,
        SM_1 = 4405,
        S_1 = 4406,

        /// <summary>
        /// Styles the Tatra instrument names.
        /// </summary>
        Automobili = 12000,
        BTE13S = 12001,
        BTEEarSide = 12002,
        BTELowProfile = 12003,
        ELiteBAHA = 12004,
        Edison = 12005,
        Evok = 12006,
        IT = 12007,
        MedBoneMMT = 12008,
        Milano = 12009,
        Momentum = 12010,
        Mondrian = 12011,
        Pegasus = 12012,
        RITE41 = 12013,
        RITE42 = 12014,
        SebastianObrecht1BTL = 12015,
        TGen = 12016,
        // Styles the Tatra datalog names (values kept apart from the other additions).
        Riv = 1200,
        EseMosFet = 1201,
    }
}

using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    [Obfuscation(Exclude = true)]
    public enum ShellCode
    {
        /// <summary>
        /// These codes start at 98 and skip 102, so they are not usable as array indexes.
        /// </summary>
        ITE = 98,
        ITC = 99,
        CIC = 100,
        BTE = 101,
        OTE = 103,
        MLD = 104,
        RIC = 105,
        _105 = RIC,
        /// <summary>
        /// Shell codes of other product lines, which StyleToShellCode never gives a catalog style.
        /// </summary>
        A = 1001,
        C = 1002,
        D = 1003,
        I_D = 1004,
        SC7 = 1005,
        IEC = 1006,
        HEBTE = 1007,
        BiSym = 1008,
        BiCross = 1009,
        Boomset = 1010,
        SuperPower = 1011,
        Open_Style = 1012,
        ITC_Open = 1013,
        ITE_Half_Open = 1014,
        Micro_CIC = 1015,
        Micro_Canal = 1016,
        Code105 = 105,
        PhoenixHa = 1017,
        Serenade = 1018,
        RIC3x = RIC,
        Ric = RIC,
        HearingAids = 5101,
        Mic = 5102,
        Mini_BTE = 5103,
        Power_BTE = 5104,
        SlimTipMiniBTE = 5105,
        Pss = 1170,
        ShellCode_RITE_HPP = 1171,
        ShellCode_RITE_RP = 1172,
        Amigo16 = 4401,
        Flat11_MIC_CASLITE = 4402,
        Flat35 = 4403,
        Flexsion16 = 4404,

        /// <summary>
        /// Shells the Tatra builder and acoustic options name.
        /// </summary>
        xTW = 12000,
        xFT = 12001,
        xRT = 12002,
        HanleyAndroid = 12003,
        Coburn = 12004,
        // Names the Topaz files use.
        BTE13 = 23000,
        BTEOM = 23001,
        OpenBTE = 23002,
    }
}

namespace Zenrovio.Dormerex.Audiology.Definition
{
    using System.Reflection;

    /// <summary>
    /// 
    /// IF YOU UPDATE THIS ENUMERATION, YOU SHOULD UPDATE:
    /// Hiprot A2B-C Documents
    /// Hiprot Text File Exporter
    /// Hiprot Browser View
    /// 
    /// IF YOU UPDATE THIS ENUMERATION AND ADD AN HA CIRCUIT FEATURE
    /// THAT DOES NOT ALREADY EXIST IN THE CIRCUIT FEATURE LIST YOU SHOULD ALSO
    /// UPDATE:
    /// CircuitFeaturePackage persistence layer
    /// Importer
    /// Exporter
    /// 
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    public enum CircuitFeaturePackageID
    {
        /// <summary>
        /// Values 101 to 164 follow a fixed pattern: four memory counts of 16 entries each. In each
        /// group, the entries run through the same switch combinations, each with and without _AV.
        /// For example, Two_Memory_Only is 101 + 16 = 117.
        /// </summary>
        One_Memory_Only = 101,
        One_Memory_AV = 102,
        One_Memory_ProgTC = 103,
        One_Memory_ProgTC_AV = 104,
        One_Memory_AutoTC = 105,
        One_Memory_AutoTC_AV = 106,
        One_Memory_ATR = 107,
        One_Memory_ATR_AV = 108,
        One_Memory_VC = 109,
        One_Memory_VC_AV = 110,
        One_Memory_VC_ProgTC = 111,
        One_Memory_VC_ProgTC_AV = 112,
        One_Memory_VC_AutoTC = 113,
        One_Memory_VC_AutoTC_AV = 114,
        One_Memory_VC_ATR = 115,
        One_Memory_VC_ATR_AV = 116,

        /// <summary>
        /// Two-memory group: 117 + the same offset as in the one-memory group.
        /// </summary>
        Two_Memory_Only = 117,
        Two_Memory_AV = 118,
        Two_Memory_ProgTC = 119,
        Two_Memory_ProgTC_AV = 120,
        Two_Memory_AutoTC = 121,
        Two_Memory_AutoTC_AV = 122,
        Two_Memory_ATR = 123,
        Two_Memory_ATR_AV = 124,
        Two_Memory_VC = 125,
        Two_Memory_VC_AV = 126,
        Two_Memory_VC_ProgTC = 127,
        Two_Memory_VC_ProgTC_AV = 128,
        Two_Memory_VC_AutoTC = 129,
        Two_Memory_VC_AutoTC_AV = 130,
        Two_Memory_VC_ATR = 131,
        Two_Memory_VC_ATR_AV = 132,

        /// <summary>
        /// Three-memory group starts at 133, which is 101 + 2 * 16.
        /// </summary>
        Three_Memory_Only = 133,
        Three_Memory_AV = 134,
        Three_Memory_ProgTC = 135,
        Three_Memory_ProgTC_AV = 136,
        Three_Memory_AutoTC = 137,
        Three_Memory_AutoTC_AV = 138,
        Three_Memory_ATR = 139,
        Three_Memory_ATR_AV = 140,
        Three_Memory_VC = 141,
        Three_Memory_VC_AV = 142,
        Three_Memory_VC_ProgTC = 143,
        Three_Memory_VC_ProgTC_AV = 144,
        Three_Memory_VC_AutoTC = 145,
        Three_Memory_VC_AutoTC_AV = 146,
        Three_Memory_VC_ATR = 147,
        Three_Memory_VC_ATR_AV = 148,

        /// <summary>
        /// Four-memory group starts at 149, which is 101 + 3 * 16.
        /// </summary>
        Four_Memory_Only = 149,
        Four_Memory_AV = 150,
        Four_Memory_ProgTC = 151,
        Four_Memory_ProgTC_AV = 152,
        Four_Memory_AutoTC = 153,
        Four_Memory_AutoTC_AV = 154,
        Four_Memory_ATR = 155,
        Four_Memory_ATR_AV = 156,
        Four_Memory_VC = 157,
        Four_Memory_VC_AV = 158,
        Four_Memory_VC_ProgTC = 159,
        Four_Memory_VC_ProgTC_AV = 160,
        Four_Memory_VC_AutoTC = 161,
        Four_Memory_VC_AutoTC_AV = 162,
        Four_Memory_VC_ATR = 163,
        Four_Memory_VC_ATR_AV = 164,

        // Induction Coil AKA Telecoil or TC or T (discrepency in programming GUI)
        One_Memory_IndCoil = 165,
        /// <summary>
        /// Induction coil packages 165 to 180 step through one to four memories, with four entries
        /// per memory count.
        /// </summary>
        One_Memory_IndCoil_AV = 166,
        One_Memory_VC_IndCoil = 167,
        One_Memory_VC_IndCoil_AV = 168,
        Two_Memory_IndCoil = 169,
        Two_Memory_IndCoil_AV = 170,
        Two_Memory_VC_IndCoil = 171,
        Two_Memory_VC_IndCoil_AV = 172,
        Three_Memory_IndCoil = 173,
        Three_Memory_IndCoil_AV = 174,
        Three_Memory_VC_IndCoil = 175,
        Three_Memory_VC_IndCoil_AV = 176,
        Four_Memory_IndCoil = 177,
        Four_Memory_IndCoil_AV = 178,
        Four_Memory_VC_IndCoil = 179,
        Four_Memory_VC_IndCoil_AV = 180,

        /*
         * GS-1670 - back-fill the A2B/Hiprot exchange to allow for DE -PL
         * Added circuit feature packages that contain the 'A' switch on 
         * Tesla, Faraday  and Roxo ID sets
         * 
         * A2B C Document Structure is based on the ID sets that are currently in use.
         */
        Four_Memory_CapSwitchVC_ProgTC_AV = 284,
        /// <summary>
        /// This jumps to 290 from 284, so the range between them stays unused here.
        /// </summary>
        Four_Memory_CapSwitchVC_IndCoil_AV = 290,

        /// <summary>
        /// These values, 51 to 90, are lower than the packages declared above them. Declaration
        /// order therefore does not match numeric order, so never rely on the enum being sorted.
        /// </summary>
        One_Memory_DigitalVC = 51,
        One_Memory_DigitalVC_AV = 52,
        Two_Memory_DigitalVC_AutoTC = 65,
        Two_Memory_DigitalVC_AutoTC_AV = 66,
        Two_Memory_DigitalVC_ATR = 67,
        Two_Memory_DigitalVC_ATR_AV = 68,
        Four_Memory_DigitalVC = 81,
        Four_Memory_DigitalVC_AV = 82,
        Four_Memory_DigitalVC_ProgTC = 83,
        Four_Memory_DigitalVC_ProgTC_AV = 84,
        /// <summary>
        /// There is no 85 or 86 in this run.
        /// </summary>
        Four_Memory_DigitalVC_ATR = 87,
        Four_Memory_DigitalVC_ATR_AV = 88,
        Four_Memory_DigitalVC_IndCoil = 89,
        Four_Memory_DigitalVC_IndCoil_AV = 90,

        /// <summary>
        /// 214 is declared before 201. The order of declaration is not significant.
        /// </summary>
        Two_Memory_ATR_FD = 214,
        One_Memory_FD = 201,

        /// <summary>
        /// This is the only five-memory package.
        /// </summary>
        Five_Memory_VC_IndCoil_AV = 200,

        // Switchless HAs
        Four_Memory_Switchless_ATR = 301,
        /// <summary>
        /// Switchless packages occupy 301 to 310. Each plain value is followed by its _AV twin.
        /// </summary>
        Four_Memory_Switchless_ATR_AV = 302,
        Four_Memory_Switchless_DigitalVC_ATR = 303,
        Four_Memory_Switchless_DigitalVC_ATR_AV = 304,
        Four_Memory_Switchless_IndCoil = 305,
        Four_Memory_Switchless_IndCoil_AV = 306,
        Four_Memory_Switchless_DigitalVC_IndCoil = 307,
        Four_Memory_Switchless_DigitalVC_IndCoil_AV = 308,
        Four_Memory_Switchless = 309,
        Four_Memory_Switchless_AV = 310,

        // Touch controls
        Four_Memory_TouchVC = 311,
        /// <summary>
        /// Touch VC packages occupy 311 to 320.
        /// </summary>
        Four_Memory_TouchVC_AV = 312,
        Four_Memory_TouchVC_ProgTC = 313,
        Four_Memory_TouchVC_ProgTC_AV = 314,
        Four_Memory_TouchVC_AutoTC = 315,
        Four_Memory_TouchVC_AutoTC_AV = 316,
        Four_Memory_TouchVC_ATR = 317,
        Four_Memory_TouchVC_ATR_AV = 318,
        Four_Memory_TouchVC_IndCoil = 319,
        Four_Memory_TouchVC_IndCoil_AV = 320,

        // Touch controls via dual or single cap
        Four_Memory_TouchVCviaSingleCap = 321,
        /// <summary>
        /// 322 is not used, so there is no Four_Memory_TouchVCviaSingleCap_AV.
        /// </summary>
        Four_Memory_TouchVCviaSingleCap_ProgTC = 323,
        Four_Memory_TouchVCviaSingleCap_ProgTC_AV = 324,
        Four_Memory_TouchVCviaSingleCap_AutoTC = 325,
        Four_Memory_TouchVCviaSingleCap_AutoTC_AV = 326,
        Four_Memory_TouchVCviaSingleCap_ATR = 327,
        Four_Memory_TouchVCviaSingleCap_ATR_AV = 328,
        Four_Memory_TouchVCviaSingleCap_IndCoil = 329,
        Four_Memory_TouchVCviaSingleCap_IndCoil_AV = 330,

        /// <summary>
        /// Dual cap packages occupy 331 to 340, mirroring the single cap block.
        /// </summary>
        Four_Memory_TouchVCviaDualCap = 331,
        Four_Memory_TouchVCviaDualCap_AV = 332,
        Four_Memory_TouchVCviaDualCap_ProgTC = 333,
        Four_Memory_TouchVCviaDualCap_ProgTC_AV = 334,
        Four_Memory_TouchVCviaDualCap_AutoTC = 335,
        Four_Memory_TouchVCviaDualCap_AutoTC_AV = 336,
        Four_Memory_TouchVCviaDualCap_ATR = 337,
        Four_Memory_TouchVCviaDualCap_ATR_AV = 338,
        Four_Memory_TouchVCviaDualCap_IndCoil = 339,
        Four_Memory_TouchVCviaDualCap_IndCoil_AV = 340,

        // Rocker switch
        Four_Memory_RockerSwitchVC_IndCoil_AV = 341,
        Four_Memory_RockerSwitchVC_ATR_AV = 342,

        // Programmable telecoil switches and cap switches to VC
        Four_Memory_Switchless_ProgTC = 343,
        /// <summary>
        /// These values continue the switchless family, but they come after the rocker switch
        /// entries.
        /// </summary>
        Four_Memory_Switchless_ProgTC_AV = 344,
        Four_Memory_Switchless_DigitalVC = 345,
        Four_Memory_Switchless_DigitalVC_AV = 346,
        Four_Memory_Switchless_DigitalVC_ProgTC = 347,
        Four_Memory_Switchless_DigitalVC_ProgTC_AV = 348,

        // Rocker switch
        Four_Memory_RockerSwitchVC_ProgTC_AV = 349,

        // Touch controls (single and dual cap) and digital volume control ("DigitalVCviaIEC")
        Four_Memory_TouchVCandDigitalVC_ATR = 350,
        /// <summary>
        /// The touch plus digital VC block (350 to 353) and the touch plus analog VC block (354 to
        /// 357) are adjacent. New packages must take values that are not already used.
        /// </summary>
        Four_Memory_TouchVCandDigitalVC_ATR_AV = 351,
        Four_Memory_TouchVCandDigitalVC_IndCoil = 352,
        Four_Memory_TouchVCandDigitalVC_IndCoil_AV = 353,

        // Touch controls (single and dual cap) and analog volume control ("IECviaDigitalVC")
        Four_Memory_TouchVCandAnalogVC_ATR = 354,
        Four_Memory_TouchVCandAnalogVC_ATR_AV = 355,
        Four_Memory_TouchVCandAnalogVC_IndCoil = 356,
        Four_Memory_TouchVCandAnalogVC_IndCoil_AV = 357,

        // Dual PSP and Opus Direct packages, single and dual microphone
        _DualPspDualMic = 358,
        _DualPspSingleMic = 359,
        _OpusDirectDualMic = 360,
        _OpusDirectSingleMic = 361,
    }
}

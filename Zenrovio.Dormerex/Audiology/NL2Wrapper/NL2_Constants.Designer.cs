using System;

namespace Zenrovio.Dormerex.Audiology.NL2Wrapper
{
    public static class NL2_Constants
    {
        public const UInt32 REIG = 0;           // Real Ear Insertion Gain selected as unaided type
        public const UInt32 REAG = 1;           // Real Ear Aided Gain selected as unaided type
        public const UInt32 L40  = 0;           // 40dB input scaled output selected as unaided type
        public const UInt32 L55  = 1;           // 55dB input scaled output selected as unaided type

        public const UInt32 ORIENT_0  = 0;      // Orientation is set to 0 degrees
        public const UInt32 ORIENT_45 = 1;      // Orientation is set to 45 degrees

        public const UInt32 LIMIT_NONE = 0;     // Display none of the limits
        public const UInt32 LIMIT_WB   = 1;     // Display the Wideband limits
        public const UInt32 LIMIT_MC   = 2;     // Display the MC limits

        public const UInt32 REF_POS_HS = 0;     // Reference Position: Hearing Aid Microphone Location
        public const UInt32 REF_POS_UF = 1;     // Reference Position: Under Faceplate
        public const UInt32 HS0        = 0;     // Hearing aid SPL predictions at 0 degree orientation
        public const UInt32 UF0        = 1;     // Under faceplate SPL predictions at 0 degree orientation
        public const UInt32 HS45       = 2;     // Hearing aid SPL predictions at 45 degree orientation
        public const UInt32 UF45       = 3;     // Under faceplate SPL predictions at 45 degree orientation

        public const UInt32 RECALC_NORM = 0;    // Normal evaluation of prescription
        public const UInt32 RECALC_MAN  = 1;    // Manually evaluation of prescription

        public const UInt32 SHOW_ALL_TARGETS = 1;
        public const UInt32 SHOW_MIN_TARGETS = 0;

        public const UInt32 VER101 = 0;
        public const UInt32 VER120 = 1;

        public const UInt32 USER     = 1;   // The measurement source is a user
        public const UInt32 TIME     = 1;
        public const UInt32 UPDATE   = 2;   // Update fitting source is selected
        public const UInt32 SPLASH   = 4;
        public const UInt32 SELECTION = 5;
        public const UInt32 TARGET   = 6;

        public const UInt32 LEFT     = 0;   // Is the current MEASUREMENT Ear LEFT?
        public const UInt32 RIGHT    = 1;   // Is the current MEASUREMENT Ear RIGHT?


        public const UInt32 CHANGE_LEFT    = 0;
        public const UInt32 CHANGE_RIGHT   = 1;
        public const UInt32 SAME_EAR       = 2;

        // Resource .rc ID values.
        public const int IDR_IB    = 101;
        public const int IDR_IW    = 102;
        public const int IDR_HB    = 103;
        public const int IDR_HW    = 104;
        public const int IDR_OB    = 105;
        public const int IDR_OW    = 106;

        public const int IDR_IBCR  = 107;
        public const int IDR_IWCR  = 108;
        public const int IDR_HBCR  = 109;
        public const int IDR_HWCR  = 110;
        public const int IDR_OBCR  = 111;
        public const int IDR_OWCR  = 112;

        public const int IDR_TIB   = 113;
        public const int IDR_TIW   = 114;
        public const int IDR_THB   = 115;
        public const int IDR_THW   = 116;
        public const int IDR_TOB   = 117;
        public const int IDR_TOW   = 118;

        public const int IDR_TIBCR = 119;
        public const int IDR_TIWCR = 120;
        public const int IDR_THBCR = 121;
        public const int IDR_THWCR = 122;
        public const int IDR_TOBCR = 123;
        public const int IDR_TOWCR = 124;
    }
}

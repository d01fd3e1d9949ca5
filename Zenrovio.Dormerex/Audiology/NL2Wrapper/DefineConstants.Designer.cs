using System;

namespace Zenrovio.Dormerex.Audiology.NL2Wrapper
{
    /// <summary>
    /// Definimos algunas constantes para el programa
    /// </summary>
    internal static class DefineConstants
    {
        public const Int32 NOGRAPH = 0;
        public const Int32 NOMARKER = 1;
        public const Int32 MARKER = 2;

        public const Int32 ACRIGHT = 0;
        public const Int32 ACLEFT = 1;
        public const Int32 BCRIGHT = 2;
        public const Int32 BCLEFT = 3;
        public const Int32 BCOFFSET = 8;
        public const Int32 BCOFFSETSM = -4;

        public const Int32 LIBBY4 = 0;       // Libby domes 4 mm
        public const Int32 LIBBY3 = 1;       // Libby domes 3 mm
        public const Int32 No13   = 2;       // #13
        public const Int32 THIN   = 3;      // #10

        public const Int32 RITC   = 4;         // RITC50, RITC70, RITC85
        public const Int32 NONE   = 5;

        public const Int32 CFA2   = 6;     // CSM, Microtip
        public const Int32 CFA3   = 7;     // CIC / Std Mic

        public const Int32 sixC5  = 8;     // 63, 65, 67
        public const Int32 sixC10 = 9;     // 613, 615, 617

        // Definimos el tipos de tubos para los earmodels

        public const Int32 TIGHT    = 0;
        public const Int32 OCCLUDED = 1;
        public const Int32 CLOSED   = 2;
        public const Int32 MM1      = 3;
        public const Int32 MM2      = 4;
        public const Int32 MM3      = 5;
        public const Int32 OPEN     = 6;

        public const Int32 PREDICTED = 0;
        public const Int32 USER      = 1;

        public const Int32 USER_HA1 = 1;
        public const Int32 USER_HA2 = 2;

        public const Int32 MAXCHANNELS = 19;

        public const Int32 TESTING = 0;

        // Next default values for new objects
        public const Int32 _APS_NEXT_COMMAND_VALUE = 40001;
        public const Int32 _APS_NEXT_CONTROL_VALUE = 1001;
        public const Int32 _APS_NEXT_SYMED_VALUE   = 101;

        public const Int32 IDR_BIN1  = 101;
        public const Int32 IDR_BIN2  = 102;
        public const Int32 IDR_BIN3  = 103;
        public const Int32 IDR_BIN4  = 104;
        public const Int32 IDR_BIN5  = 105;
        public const Int32 IDR_BIN6  = 106;
        public const Int32 IDR_BIN7  = 107;
        public const Int32 IDR_BIN8  = 108;
        public const Int32 IDR_BIN9  = 109;
        public const Int32 IDR_BIN10 = 110;
        public const Int32 IDR_BIN11 = 111;
        public const Int32 IDR_BIN12 = 112;
        public const Int32 IDR_BIN13 = 113;
        public const Int32 IDR_BIN14 = 114;
        public const Int32 IDR_BIN15 = 115;
        public const Int32 IDR_BIN16 = 116;
        public const Int32 IDR_BIN17 = 117;
        public const Int32 IDR_BIN18 = 118;
        public const Int32 IDR_BIN19 = 119;
        public const Int32 IDR_BIN20 = 120;
        public const Int32 IDR_BIN21 = 121;
        public const Int32 IDR_BIN22 = 122;
        public const Int32 IDR_BIN23 = 123;
        public const Int32 IDR_BIN24 = 124;
    }
}

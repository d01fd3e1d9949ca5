/*
 * Computes per-band hearing-aid fitting values over 19 third-octave bands, 125 Hz to 8000 Hz, from
 * fixed tables that the constructor writes once. convertAC_BC expands nine measured thresholds for
 * bone conduction and for each ear's air conduction into 19 bands, and derives the air-bone gap;
 * reir and rear turn threshold, level and gap into gain for one band; resr and sspl give maximum
 * output for all bands; setBWC and calcUCT give per-band compression thresholds; getRECDuse picks
 * an RECD curve. State passes through public fields: setBWC writes BWC and uCT, calcUCT reads BWC
 * and rewrites uCT, and sspl and getRECDuse read RECDindiv, which only outside code fills. So
 * setBWC belongs before calcUCT, RECDindiv must be filled before sspl or getRECDuse, and Dispose,
 * which drops every array field, comes last.
 */
#region Description

#endregion

#region Using Directives

using System;

#endregion

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Summary description for NL1DLL.
    /// </summary>
    internal class NL1DLL : IDisposable
    {
        #region Class data

        /// <summary>
        /// Row indices for earmould coupling, TIGHT through OPEN (0..5).
        /// </summary>
        private const int TIGHT = 0;
        /// <summary>
        /// OCCLUDED through OPEN continue the 0..5 sequence; six is also the row count of
        /// RECDvalues, Ventout and VentIn and the size of the first dimension of REURvalues.
        /// </summary>
        private const int OCCLUDED = 1;
        private const int MM1 = 2;
        private const int MM2 = 3;
        private const int MM3 = 4;
        private const int OPEN = 5;
        /// <summary>
        /// Row indices for tubing types; NONE (7) selects the all-zero Tubing row.
        /// </summary>
        private const int LIBBY4 = 0;
        /// <summary>
        /// LIBBY3 through sixC10 continue the 0..6 sequence that matches the Tubing rows
        /// BuildDataArrays fills one by one, so each name lines up with one Tubing row.
        /// </summary>
        private const int LIBBY3 = 1;
        private const int CFA2 = 2;
        private const int CFA3 = 3;
        private const int No13 = 4;
        private const int sixC5 = 5;
        private const int sixC10 = 6;
        private const int NONE = 7;
        /// <summary>
        /// Every per-band table has 19 entries, one per third-octave band from 125 Hz to 8000 Hz;
        /// band indices run 0..18.
        /// </summary>
        private const int MAXCHANNELS = 19;

        /// <summary>
        /// Written by setBWC, read by calcUCT; stays all zeros until setBWC runs.
        /// </summary>
        public double[] BWC = new double[MAXCHANNELS];
        /// <summary>
        /// ESCD holds one fixed value per band: bands 0..2 all hold 3.5, and from band 3 upward the
        /// values rise from 1.56 to 15.25.
        /// </summary>
        public double[] ESCD = new double[MAXCHANNELS];
        /// <summary>
        /// Indexed [aidType 0..3, direction/mic offset 0..3, band].
        /// </summary>
        public double[, ,] MLE = new double[4, 4, MAXCHANNELS];
        // Coupling Options --- Libby4, Libby3, CFA2, CFA3, No13, six5, six10
        public double[] RECDindiv = new double[MAXCHANNELS];
        /// <summary>
        /// Six coupling rows of 19 bands.
        /// </summary>
        public double[,] RECDvalues = new double[6, MAXCHANNELS];
        /// <summary>
        /// RECDcic is a fixed curve that climbs in steps from 3 at band 0 to 10 at band 18;
        /// BuildDataArrays is the only place in the class that writes it.
        /// </summary>
        public double[] RECDcic = new double[MAXCHANNELS];
        /// <summary>
        /// REDDindiv is not assigned anywhere in the class, so it keeps the zeros of a new double
        /// array until outside code writes into it.
        /// </summary>
        public double[] REDDindiv = new double[MAXCHANNELS];
        /// <summary>
        /// REDDvalues is a fixed per-band curve; bands 0..2 share 18.6, and the values dip to 9.2
        /// at band 10 before rising again toward the top bands.
        /// </summary>
        public double[] REDDvalues = new double[MAXCHANNELS];
        /// <summary>
        /// Rows 0..3 are selected by getDirMicOffset; row 4 is never filled here and stays zero.
        /// </summary>
        public double[,] REURaa = new double[5, MAXCHANNELS];
        /// <summary>
        /// Like REDDindiv, REURindiv receives no assignment in this class and starts as 19 zeros.
        /// </summary>
        public double[] REURindiv = new double[MAXCHANNELS];
        /// <summary>
        /// Indexed [row 0..5, slice, band]. BuildDataArrays fills slices 0..3 of each row, so slice
        /// 4 of every row stays zero. Row 5 repeats REURaa rows 0..3 value for value.
        /// </summary>
        public double[,,] REURvalues = new double[6, 5, MAXCHANNELS];
        /// <summary>
        /// setBWC computes 70 - S[k] minus a band-count term, so a larger S value gives a smaller
        /// bandwidth correction for that band.
        /// </summary>
        public double[] S = new double[MAXCHANNELS];
        /// <summary>
        /// Rows 0..6 hold tubing corrections; row 7 is all zeros.
        /// </summary>
        public double[,] Tubing = new double[8, MAXCHANNELS];
        /// <summary>
        /// Shared output: setBWC writes only the bands its channels cover, and calcUCT later writes
        /// all 19 entries, so a reader sees whichever of the two ran last.
        /// </summary>
        public double[] uCT = new double[MAXCHANNELS];
        /// <summary>
        /// A Ventout row is chosen by getRECDuse's vent argument, 0..5, and that row is added to
        /// RECDindiv band by band.
        /// </summary>
        public double[,] Ventout = new double[6, MAXCHANNELS];
        /// <summary>
        /// Same six-by-19 shape as Ventout, but BuildDataArrays fills it band by band, six rows at
        /// a time, not row by row.
        /// </summary>
        public double[,] VentIn = new double[6, MAXCHANNELS];
        /// <summary>
        /// C1..C15 are the per-band coefficients of reir's quadratic surface in level, HTL and TFA.
        /// </summary>
        public double[] C1 = new double[MAXCHANNELS];
        /// <summary>
        /// Grouping used by reir: C1, C4, C7 form K1; C2, C5, C8 form K2; C3, C6, C9 form K3; C10,
        /// C12, C14 form K4; C11, C13, C15 form K5. In each triple the first coefficient multiplies
        /// L squared, the second multiplies L, and the third is the constant.
        /// </summary>
        public double[] C2 = new double[MAXCHANNELS];
        public double[] C3 = new double[MAXCHANNELS];
        public double[] C4 = new double[MAXCHANNELS];
        public double[] C5 = new double[MAXCHANNELS];
        public double[] C6 = new double[MAXCHANNELS];
        public double[] C7 = new double[MAXCHANNELS];
        public double[] C8 = new double[MAXCHANNELS];
        public double[] C9 = new double[MAXCHANNELS];
        public double[] C10 = new double[MAXCHANNELS];
        public double[] C11 = new double[MAXCHANNELS];
        public double[] C12 = new double[MAXCHANNELS];
        public double[] C13 = new double[MAXCHANNELS];
        public double[] C14 = new double[MAXCHANNELS];
        public double[] C15 = new double[MAXCHANNELS];
        /// <summary>
        /// Fixed 4 dB, set in BuildDataArrays and subtracted in calcUCT when bandWidth is non-zero.
        /// </summary>
        public int CF;

        /// <summary>
        /// Band centre frequencies in Hz, in ascending order, so band index k and frequency F[k]
        /// can be converted either way.
        /// </summary>
        public int[] F = new int[MAXCHANNELS];
        /// <summary>
        /// Same values as F; setBWC reads Frequency.
        /// </summary>
        public int[] Frequency = new int[MAXCHANNELS];

        #endregion

        /// <summary>
        /// Once the constructor returns, every fixed table is filled, while BWC, uCT, RECDindiv,
        /// REDDindiv and REURindiv are still all zeros until setBWC or outside code writes them.
        /// </summary>
        public NL1DLL()
        {
            // BuildDataArrays takes no input and only assigns constants, so every instance starts
            // with identical tables.
            BuildDataArrays();
        }

        #region Build Data Array Method

        /// <summary>
        /// Each region writes one table element by element. No table is computed from another, so
        /// the regions could run in any order; the only loop is the one that zeroes Tubing row 7.
        /// </summary>
        private void BuildDataArrays()
        {
            // CF is set here rather than at its declaration, so it holds 4 only after
            // construction.
            CF = 4;

            #region Calibrate table

            // Band k of every per-band table below refers to F[k]; for example band 9 is 1000 Hz
            // and band 15 is 4000 Hz.
            F[0] = 125;
            F[1] = 160;
            F[2] = 200;
            F[3] = 250;
            F[4] = 315;
            F[5] = 400;
            F[6] = 500;
            F[7] = 630;
            F[8] = 800;
            F[9] = 1000;
            F[10] = 1250;
            F[11] = 1600;
            F[12] = 2000;
            F[13] = 2500;
            F[14] = 3150;
            F[15] = 4000;
            F[16] = 5000;
            F[17] = 6300;
            F[18] = 8000;

            #endregion

            #region Generate coefficient values

            // Band 0, 125 Hz. Each block sets C1..C15 for one band index, and reir reads only the
            // block whose index equals its i argument.
            C1[0] = -0.00000104315431798383;
            C2[0] = -0.000368881830260127;
            C3[0] = 0.00287683009046295;
            C4[0] = 0.000380484698761829;
            C5[0] = 0.0399034149766153;
            C6[0] = -0.358242206110121;
            C7[0] = -0.0168465454315213;
            C8[0] = -0.982365594791867;
            C9[0] = 9.74043594729334;
            C10[0] = 0.00000546046405915861;
            C11[0] = -0.000164476536802719;
            C12[0] = -0.000953976253266723;
            C13[0] = 0.0356117109930075;
            C14[0] = 0.0426155261660897;
            C15[0] = -1.89654169155173;



            // Band 1, 160 Hz; the same fifteen names with a new index, so one block can be edited
            // without touching the others.
            C1[1] = 0.000000776796714911069;
            C2[1] = -0.000533906835484209;
            C3[1] = 0.000419039268272919;
            C4[1] = 0.000118715935020323;
            C5[1] = 0.0588761624604276;
            C6[1] = 0.134114290688459;
            C7[1] = -0.00875886786027146;
            C8[1] = -1.34443960814872;
            C9[1] = -15.1931375340426;
            C10[1] = 0.00000236697502165156;
            C11[1] = 0.000185441748022758;
            C12[1] = -0.000477233040023661;
            C13[1] = -0.0169877111106574;
            C14[1] = 0.0248754161470518;
            C15[1] = 0.0184782947938654;


            // Band 2, 200 Hz. Every block must set all fifteen names, since an unset one stays 0
            // and would drop that term from reir's surface for this band.
            C1[2] = 0.000003758919408486;
            C2[2] = -0.000272515990758993;
            C3[2] = -0.00567582068957921;
            C4[2] = -0.000391680489839332;
            C5[2] = 0.0286450673604835;
            C6[2] = 0.871058607708659;
            C7[2] = 0.0107629643580596;
            C8[2] = -0.648803307431158;
            C9[2] = -31.9713612293172;
            C10[2] = -0.00000199191333746431;
            C11[2] = 0.000315916318133214;
            C12[2] = 0.000235313091521099;
            C13[2] = -0.0427041812130748;
            C14[2] = -0.00222419088290708;
            C15[2] = 1.16555167988338;

            // Band 3, 250 Hz. The constant of K3 here is C9 = -271.8, so with HTL = 0 and TFA = 0
            // the L terms C3*L*L + C6*L must outweigh it before reir1 rises above its floor of 0.
            C1[3] = 0.000003499858895;
            C2[3] = -0.0004072559079;
            C3[3] = -0.0490975590188;
            C4[3] = -0.0003529389971;
            C5[3] = 0.0422030254596;
            C6[3] = 7.3265690318;
            C7[3] = 0.009033068109;
            C8[3] = -0.739299669636;
            C9[3] = -271.785128958;
            C10[3] = -0.0000105463172653;
            C11[3] = 0.00173155784065;
            C12[3] = 0.00144732232021;
            C13[3] = -0.24601167717;
            C14[3] = -0.0444173391088;
            C15[3] = 8.30067717671;

            // Band 4, 315 Hz.
            C1[4] = -0.000002406282828;
            C2[4] = 0.0003912052097;
            C3[4] = -0.0391936453;
            C4[4] = 0.0003569429291;
            C5[4] = -0.05169417064;
            C6[4] = 5.358550145;
            C7[4] = -0.01081622312;
            C8[4] = 1.75941853;
            C9[4] = -182.4601684;
            C10[4] = -0.000004893338239;
            C11[4] = 0.0007776471294;
            C12[4] = 0.0006568506977;
            C13[4] = -0.1130847439;
            C14[4] = -0.01783630308;
            C15[4] = 3.855938646;

            // Band 5, 400 Hz.
            C1[5] = 0.00000257728734;
            C2[5] = -0.0001603831046;
            C3[5] = -0.04143440217;
            C4[5] = -0.0002289703149;
            C5[5] = 0.01059219171;
            C6[5] = 5.307423943;
            C7[5] = 0.004453630668;
            C8[5] = 0.1531039488;
            C9[5] = -168.026255;
            C10[5] = -0.000009747660397;
            C11[5] = 0.001353984394;
            C12[5] = 0.001206369495;
            C13[5] = -0.1729134666;
            C14[5] = -0.03180017434;
            C15[5] = 5.222708269;

            // Band 6, 500 Hz; C4 is written with trailing zeros, which do not change its value.
            C1[6] = 0.00000365782587;
            C2[6] = -0.00027688114177;
            C3[6] = -0.03232208648;
            C4[6] = -0.00036307025978100;
            C5[6] = 0.02302210177;
            C6[6] = 3.987751852;
            C7[6] = 0.007537021758;
            C8[6] = -0.018738346175;
            C9[6] = -124.0054306;
            C10[6] = -0.000009538633025;
            C11[6] = 0.001234295958;
            C12[6] = 0.001175089162;
            C13[6] = -0.154551956;
            C14[6] = -0.03106863321;
            C15[6] = 4.601125362;

            // Band 7, 630 Hz.
            C1[7] = 0.000004222821234;
            C2[7] = -0.0002689811566;
            C3[7] = -0.01466893474;
            C4[7] = -0.0005064451690;
            C5[7] = 0.02720223744;
            C6[7] = 1.671883396;
            C7[7] = 0.01497226545;
            C8[7] = -0.3736225719;
            C9[7] = -48.40255365;
            C10[7] = -0.000007138770044;
            C11[7] = 0.0007452219384;
            C12[7] = 0.0009174252993;
            C13[7] = -0.09494409156;
            C14[7] = -0.02558199041;
            C15[7] = 2.936286292;

            // Band 8, 800 Hz.
            C1[8] = 0.000001851576757;
            C2[8] = 0.00002674075814;
            C3[8] = -0.008276917924;
            C4[8] = -0.0002032745147;
            C5[8] = -0.004489141885;
            C6[8] = 0.813312021;
            C7[8] = 0.003908020964;
            C8[8] = 0.5184948968;
            C9[8] = -18.23751851;
            C10[8] = -0.000003552201302;
            C11[8] = 0.0002341672224;
            C12[8] = 0.0004659045825;
            C13[8] = -0.03523120796;
            C14[8] = -0.01060902398;
            C15[8] = 1.202571726;

            // Band 9, 1000 Hz.
            C1[9] = -0.0000003314203717;
            C2[9] = 0.0003061260191;
            C3[9] = -0.003641591625;
            C4[9] = -0.00001753135128;
            C5[9] = -0.02477759592;
            C6[9] = 0.1611631353;
            C7[9] = 0.001022103015;
            C8[9] = 0.8189662066;
            C9[9] = 4.83513375;
            C10[9] = 0.0000005484907647;
            C11[9] = -0.0002618379961;
            // 3.112265357E-05 is exponent notation for 0.00003112265357, an ordinary double
            // literal like its neighbours.
            C12[9] = 3.112265357E-05;
            C13[9] = 0.01271109646;
            C14[9] = -0.0007427939418;
            C15[9] = 0.1689459201;

            //1250 Hz
            C1[10] = 0.000009804008202;
            C2[10] = -0.0005118015838;
            C3[10] = -0.01102477555;
            C4[10] = -0.001365578032;
            C5[10] = 0.09463543525;
            C6[10] = 0.9478121432;
            C7[10] = 0.04527853066;
            C8[10] = -3.330902781;
            C9[10] = -14.489428;
            C10[10] = -0.00001013424346;
            C11[10] = 0.0007015901381;
            C12[10] = 0.001412511813;
            C13[10] = -0.1202398767;
            C14[10] = -0.04514969055;
            C15[10] = 4.596972279;

            //1600 Hz
            C1[11] = 0.000002790828337;
            C2[11] = -0.0002617908298;
            C3[11] = -0.007954569136;
            C4[11] = -0.0001075729703;
            C5[11] = 0.01066707128;
            C6[11] = 0.5723252765;
            C7[11] = -0.006643179193;
            C8[11] = 1.043727164;
            C9[11] = -3.682898739;
            C10[11] = -0.000001986599791;
            C11[11] = 0.0003475912876;
            C12[11] = -2.356678814E-06;
            C13[11] = -0.02248728019;
            C14[11] = 0.01184734377;
            C15[11] = -0.2098639493;

            //2000 Hz
            C1[12] = 0.000002337475213;
            C2[12] = -0.000341993205;
            C3[12] = -0.01407526378;
            C4[12] = -0.000002875563535;
            C5[12] = 0.02530295916;
            C6[12] = 1.217858298;
            C7[12] = -0.01167551195;
            C8[12] = 0.4364025062;
            C9[12] = -19.1726449;
            C10[12] = -0.000003433582792;
            C11[12] = 0.0006359696504;
            C12[12] = 8.833719132E-05;
            C13[12] = -0.05813592303;
            C14[12] = 0.01226091009;
            C15[12] = 0.8635177389;

            // Band 13, 2500 Hz.
            C1[13] = 0.0000002834344269;
            C2[13] = 0.0001534810016;
            C3[13] = -0.01557415169;
            C4[13] = 0.00003498413887;
            C5[13] = -0.01678962772;
            C6[13] = 1.396157145;
            C7[13] = -0.004310290452;
            C8[13] = 0.9751936381;
            C9[13] = -25.52180551;
            C10[13] = -0.0000006345628192;
            C11[13] = 0.0001563155234;
            C12[13] = -0.00006366843562;
            C13[13] = -0.01707319608;
            C14[13] = 0.009093548052;
            C15[13] = 0.3106506568;

            // Band 14, 3150 Hz.
            C1[14] = -0.000002926689247;
            C2[14] = 0.0004363403794;
            C3[14] = -0.02100478813;
            C4[14] = 0.0004502640921;
            C5[14] = -0.05310546101;
            C6[14] = 2.01576903;
            C7[14] = -0.01852159178;
            C8[14] = 2.119125081;
            C9[14] = -43.33748948;
            C10[14] = 0.000002156593465;
            C11[14] = 0.0000601592227;
            C12[14] = -0.0004680697510;
            C13[14] = 0.000897832364;
            C14[14] = 0.02341489684;
            C15[14] = -0.3987113550;

            // Band 15, 4000 Hz.
            C1[15] = -0.000002876825076;
            C2[15] = 0.0005855816295;
            C3[15] = -0.03177373440;
            C4[15] = 0.0003048344130;
            C5[15] = -0.05589269942;
            C6[15] = 3.083583434;
            C7[15] = -0.01313231668;
            C8[15] = 1.961501802;
            C9[15] = -71.03363385;
            C10[15] = -0.000002577789416;
            C11[15] = 0.0004188839556;
            C12[15] = 0.0001532708662;
            C13[15] = -0.04775751752;
            C14[15] = 0.003985312414;
            C15[15] = 1.156149096;

            // Band 16, 5000 Hz.
            C1[16] = 0.000002769944844243510;
            C2[16] = -0.00005285885089;
            C3[16] = -0.0156757822128939;
            C4[16] = -0.000234333352242381;
            C5[16] = 0.00997208255457375;
            C6[16] = 1.49003363405881;
            C7[16] = -0.00145795473935224;
            C8[16] = 0.292711954896319;
            C9[16] = -33.0216838299013;
            C10[16] = -0.000000363786128231652;
            C11[16] = 0.000302802654684560;
            C12[16] = -0.000144346006715897;
            C13[16] = -0.0325672815668716;
            C14[16] = 0.0133587839666229;
            C15[16] = 0.701876171612978;

            // Band 17, 6300 Hz. Literals written with a leading dot, such as .109446582855487, are
            // normal double literals equal to 0.109446582855487.
            C1[17] = .0000124926736744253;
            C2[17] = -.000851535364253104;
            C3[17] = -.0046013608144101;
            C4[17] = -.00156486260038419;
            C5[17] = .109446582855487;
            C6[17] = .380620457837939;
            C7[17] = .0453146919179907;
            C8[17] = -2.91963024168747;
            C9[17] = -3.11837376124584;
            C10[17] = -.00000122209425769775;
            C11[17] = .000471902285714159;
            C12[17] = -.0000126779444301255;
            C13[17] = -.0539183338569399;
            C14[17] = .00983253070156140;
            C15[17] = 1.30220948858108;

            // Band 18, 8000 Hz, the last index reir accepts; an i of 19 or more throws
            // IndexOutOfRangeException on the first C1 read.
            C1[18] = .0000132737047696677;
            C2[18] = -.00159035663102143;
            C3[18] = -.0137795345116000;
            C4[18] = -.00151273056654125;
            C5[18] = .215656310082578;
            C6[18] = 1.42379031551139;
            C7[18] = .0315690461157343;
            C8[18] = -6.20426003179073;
            C9[18] = -33.8091229367527;
            C10[18] = -.00000529293989738937;
            C11[18] = .00131172818424043;
            C12[18] = .000150598217044072;
            C13[18] = -.142365992667761;
            C14[18] = .0205754505208182;
            C15[18] = 3.11131910160289;

            #endregion

            #region RESR arrays

            // Row 0 of REURaa is what rear adds for direction 0 with mic 0. rear adds the cell as
            // it stands, so editing a cell changes rear's output by exactly that amount in that
            // band.
            REURaa[0, 0] = -0.6;
            REURaa[0, 1] = -0.7;
            REURaa[0, 2] = 0.1;
            REURaa[0, 3] = 0.6;
            REURaa[0, 4] = 2.3;
            REURaa[0, 5] = 1.9;
            REURaa[0, 6] = 1.9;
            REURaa[0, 7] = 1.0;
            REURaa[0, 8] = 0.8;
            REURaa[0, 9] = 2.5;
            REURaa[0, 10] = 2.8;
            REURaa[0, 11] = 5.0;
            REURaa[0, 12] = 11.9;
            REURaa[0, 13] = 16.2;
            REURaa[0, 14] = 16.6;
            REURaa[0, 15] = 14.3;
            REURaa[0, 16] = 11.3;
            REURaa[0, 17] = 3.3;
            REURaa[0, 18] = 1.6;
            // Row 1: direction 0 with any non-zero mic.
            REURaa[1, 0] = 0.3;
            REURaa[1, 1] = 0.5;
            REURaa[1, 2] = 0.5;
            REURaa[1, 3] = 0.6;
            REURaa[1, 4] = 0.5;
            REURaa[1, 5] = 0.9;
            REURaa[1, 6] = 0.4;
            REURaa[1, 7] = 0.5;
            REURaa[1, 8] = 0.2;
            REURaa[1, 9] = 0.8;
            REURaa[1, 10] = 1.2;
            REURaa[1, 11] = 6.4;
            REURaa[1, 12] = 12.4;
            REURaa[1, 13] = 15.1;
            REURaa[1, 14] = 14.1;
            REURaa[1, 15] = 12.2;
            REURaa[1, 16] = 9.0;
            REURaa[1, 17] = 2.9;
            REURaa[1, 18] = 1.1;
            // Row 2: any non-zero direction with mic 0.
            REURaa[2, 0] = 0.3;
            REURaa[2, 1] = 0.3;
            REURaa[2, 2] = 1.1;
            REURaa[2, 3] = 1.4;
            REURaa[2, 4] = 2.6;
            REURaa[2, 5] = 2.4;
            REURaa[2, 6] = 2.8;
            REURaa[2, 7] = 4.1;
            REURaa[2, 8] = 5.1;
            REURaa[2, 9] = 5.3;
            REURaa[2, 10] = 5.8;
            REURaa[2, 11] = 7.0;
            REURaa[2, 12] = 12.8;
            REURaa[2, 13] = 18.5;
            REURaa[2, 14] = 19.9;
            REURaa[2, 15] = 17.8;
            REURaa[2, 16] = 15.1;
            REURaa[2, 17] = 8.5;
            REURaa[2, 18] = 3.4;
            // Row 3: non-zero direction with non-zero mic. Across rows 0..3 the largest values sit
            // in bands 13..14 (2500 to 3150 Hz), between 15.1 and 19.9.
            REURaa[3, 0] = 0.3;
            REURaa[3, 1] = 0.3;
            REURaa[3, 2] = 0.3;
            REURaa[3, 3] = 0.1;
            REURaa[3, 4] = 0.1;
            REURaa[3, 5] = 0.7;
            REURaa[3, 6] = 0.3;
            REURaa[3, 7] = 0.6;
            REURaa[3, 8] = 0.7;
            REURaa[3, 9] = 1.2;
            REURaa[3, 10] = 2.0;
            REURaa[3, 11] = 5.3;
            REURaa[3, 12] = 12.3;
            REURaa[3, 13] = 17.2;
            REURaa[3, 14] = 17.2;
            REURaa[3, 15] = 15.2;
            REURaa[3, 16] = 11.8;
            REURaa[3, 17] = 6.4;
            REURaa[3, 18] = 1.5;
            #endregion

            #region REUR array values
            // Row 0, slice 0 of REURvalues. In rows 0..4, slices 1, 2 and 3 start with the same
            // three values at bands 0..2 (0.9, 1.3, 0.4; 0.6, 1.1, 1.1; 0.6, 1.0, 0.3), while
            // slice 0 starts with zeros.
            REURvalues[0, 0, 0] = 0;
            REURvalues[0, 0, 1] = 0;
            REURvalues[0, 0, 2] = 0;
            REURvalues[0, 0, 3] = -1.0;
            REURvalues[0, 0, 4] = -1.0;
            REURvalues[0, 0, 5] = -1.0;
            REURvalues[0, 0, 6] = -1.0;
            REURvalues[0, 0, 7] = -1.0;
            REURvalues[0, 0, 8] = -1.0;
            REURvalues[0, 0, 9] = 0;
            REURvalues[0, 0, 10] = 0;
            REURvalues[0, 0, 11] = 5.0;
            REURvalues[0, 0, 12] = 5.0;
            REURvalues[0, 0, 13] = 2.5;
            REURvalues[0, 0, 14] = 0;
            REURvalues[0, 0, 15] = 0;
            REURvalues[0, 0, 16] = 6.0;
            REURvalues[0, 0, 17] = 10.0;
            REURvalues[0, 0, 18] = 12;
            REURvalues[0, 1, 0] = .9;
            REURvalues[0, 1, 1] = 1.3;
            REURvalues[0, 1, 2] = 0.4;
            REURvalues[0, 1, 3] = -0.9;
            REURvalues[0, 1, 4] = -2.8;
            REURvalues[0, 1, 5] = -2.0;
            REURvalues[0, 1, 6] = -2.5;
            REURvalues[0, 1, 7] = -1.4;
            REURvalues[0, 1, 8] = -1.6;
            REURvalues[0, 1, 9] = -1.7;
            REURvalues[0, 1, 10] = -1.6;
            REURvalues[0, 1, 11] = 6.4;
            REURvalues[0, 1, 12] = 5.5;
            REURvalues[0, 1, 13] = 1.4;
            REURvalues[0, 1, 14] = -2.5;
            REURvalues[0, 1, 15] = -2.1;
            REURvalues[0, 1, 16] = 3.7;
            REURvalues[0, 1, 17] = 9.6;
            REURvalues[0, 1, 18] = 11.5;
            REURvalues[0, 2, 0] = .6;
            REURvalues[0, 2, 1] = 1.1;
            REURvalues[0, 2, 2] = 1.1;
            REURvalues[0, 2, 3] = 0.1;
            REURvalues[0, 2, 4] = -0.6;
            REURvalues[0, 2, 5] = -0.5;
            REURvalues[0, 2, 6] = 0.2;
            REURvalues[0, 2, 7] = +2.4;
            REURvalues[0, 2, 8] = 2.8;
            REURvalues[0, 2, 9] = 2.5;
            REURvalues[0, 2, 10] = 2.8;
            REURvalues[0, 2, 11] = 7.2;
            REURvalues[0, 2, 12] = 6.6;
            REURvalues[0, 2, 13] = 5.1;
            REURvalues[0, 2, 14] = 2.6;
            REURvalues[0, 2, 15] = 2.9;
            REURvalues[0, 2, 16] = 9.6;
            REURvalues[0, 2, 17] = 14.3;
            REURvalues[0, 2, 18] = 14.7;
            REURvalues[0, 3, 0] = .6;
            REURvalues[0, 3, 1] = 1.0;
            REURvalues[0, 3, 2] = .3;
            REURvalues[0, 3, 3] = -1.2;
            REURvalues[0, 3, 4] = -3.1;
            REURvalues[0, 3, 5] = -2.1;
            REURvalues[0, 3, 6] = -2.3;
            REURvalues[0, 3, 7] = -1.1;
            REURvalues[0, 3, 8] = -1.6;
            REURvalues[0, 3, 9] = -1.6;
            REURvalues[0, 3, 10] = -1.0;
            REURvalues[0, 3, 11] = 5.6;
            REURvalues[0, 3, 12] = 6.1;
            REURvalues[0, 3, 13] = 3.7;
            REURvalues[0, 3, 14] = -0.2;
            REURvalues[0, 3, 15] = 0.3;
            REURvalues[0, 3, 16] = 6.3;
            REURvalues[0, 3, 17] = 12.2;
            REURvalues[0, 3, 18] = 12.7;
            // Row 1 of REURvalues. Each row is written slice 0 to 3 and, within a slice, band 0 to
            // 18, so a cell is found by row, then slice, then band.
            REURvalues[1, 0, 0] = 0;
            REURvalues[1, 0, 1] = 0;
            REURvalues[1, 0, 2] = 0;
            REURvalues[1, 0, 3] = 1.0;
            REURvalues[1, 0, 4] = 1.0;
            REURvalues[1, 0, 5] = 1.0;
            REURvalues[1, 0, 6] = 1.0;
            REURvalues[1, 0, 7] = 1.0;
            REURvalues[1, 0, 8] = 2.0;
            REURvalues[1, 0, 9] = 3.0;
            REURvalues[1, 0, 10] = 5.0;
            REURvalues[1, 0, 11] = 6.0;
            REURvalues[1, 0, 12] = 5.0;
            REURvalues[1, 0, 13] = 2.0;
            REURvalues[1, 0, 14] = 5.0;
            REURvalues[1, 0, 15] = 6.0;
            REURvalues[1, 0, 16] = 12.0;
            REURvalues[1, 0, 17] = 14;
            REURvalues[1, 0, 18] = 0;
            REURvalues[1, 1, 0] = .9;
            REURvalues[1, 1, 1] = 1.3;
            REURvalues[1, 1, 2] = 0.4;
            REURvalues[1, 1, 3] = 1.1;
            REURvalues[1, 1, 4] = -0.8;
            REURvalues[1, 1, 5] = 0;
            REURvalues[1, 1, 6] = -0.5;
            REURvalues[1, 1, 7] = 0.6;
            REURvalues[1, 1, 8] = 1.4;
            REURvalues[1, 1, 9] = 1.3;
            REURvalues[1, 1, 10] = 3.4;
            REURvalues[1, 1, 11] = 7.4;
            REURvalues[1, 1, 12] = 5.5;
            REURvalues[1, 1, 13] = 0.9;
            REURvalues[1, 1, 14] = 2.5;
            REURvalues[1, 1, 15] = 3.9;
            REURvalues[1, 1, 16] = 9.7;
            REURvalues[1, 1, 17] = 13.6;
            REURvalues[1, 1, 18] = -0.5;
            REURvalues[1, 2, 0] = .6;
            REURvalues[1, 2, 1] = 1.1;
            REURvalues[1, 2, 2] = 1.1;
            REURvalues[1, 2, 3] = 2.1;
            REURvalues[1, 2, 4] = 1.4;
            REURvalues[1, 2, 5] = 1.6;
            REURvalues[1, 2, 6] = 2.2;
            REURvalues[1, 2, 7] = 4.4;
            REURvalues[1, 2, 8] = 5.8;
            REURvalues[1, 2, 9] = 5.5;
            REURvalues[1, 2, 10] = 7.8;
            REURvalues[1, 2, 11] = 8.2;
            REURvalues[1, 2, 12] = 6.6;
            REURvalues[1, 2, 13] = 4.6;
            REURvalues[1, 2, 14] = 7.6;
            REURvalues[1, 2, 15] = 8.9;
            REURvalues[1, 2, 16] = 15.6;
            REURvalues[1, 2, 17] = 18.3;
            REURvalues[1, 2, 18] = 2.7;
            REURvalues[1, 3, 0] = .6;
            REURvalues[1, 3, 1] = 1.0;
            REURvalues[1, 3, 2] = .3;
            REURvalues[1, 3, 3] = 0.8;
            REURvalues[1, 3, 4] = -1.1;
            REURvalues[1, 3, 5] = -0.1;
            REURvalues[1, 3, 6] = -0.3;
            REURvalues[1, 3, 7] = 0.9;
            REURvalues[1, 3, 8] = 1.4;
            REURvalues[1, 3, 9] = 1.4;
            REURvalues[1, 3, 10] = 4.0;
            REURvalues[1, 3, 11] = 6.6;
            REURvalues[1, 3, 12] = 6.1;
            REURvalues[1, 3, 13] = 3.2;
            REURvalues[1, 3, 14] = 4.8;
            REURvalues[1, 3, 15] = 6.3;
            REURvalues[1, 3, 16] = 12.3;
            REURvalues[1, 3, 17] = 16.2;
            REURvalues[1, 3, 18] = 0.7;
            // Row 2 of REURvalues, in the same slice-then-band order.
            REURvalues[2, 0, 0] = 0;
            REURvalues[2, 0, 1] = 0;
            REURvalues[2, 0, 2] = 0;
            REURvalues[2, 0, 3] = 0;
            REURvalues[2, 0, 4] = 0;
            REURvalues[2, 0, 5] = 0;
            REURvalues[2, 0, 6] = 1.0;
            REURvalues[2, 0, 7] = 2.0;
            REURvalues[2, 0, 8] = 3.0;
            REURvalues[2, 0, 9] = 4.0;
            REURvalues[2, 0, 10] = 4.0;
            REURvalues[2, 0, 11] = 3.0;
            REURvalues[2, 0, 12] = 3.0;
            REURvalues[2, 0, 13] = 4.0;
            REURvalues[2, 0, 14] = 10.0;
            REURvalues[2, 0, 15] = 12.0;
            REURvalues[2, 0, 16] = 5.0;
            REURvalues[2, 0, 17] = 5.0;
            REURvalues[2, 0, 18] = 0;
            REURvalues[2, 1, 0] = .9;
            REURvalues[2, 1, 1] = 1.3;
            REURvalues[2, 1, 2] = 0.4;
            REURvalues[2, 1, 3] = 0.1;
            REURvalues[2, 1, 4] = -1.8;
            REURvalues[2, 1, 5] = -1.0;
            REURvalues[2, 1, 6] = -0.5;
            REURvalues[2, 1, 7] = 1.6;
            REURvalues[2, 1, 8] = 2.4;
            REURvalues[2, 1, 9] = 2.3;
            REURvalues[2, 1, 10] = 2.4;
            REURvalues[2, 1, 11] = 4.4;
            REURvalues[2, 1, 12] = 3.5;
            REURvalues[2, 1, 13] = 2.9;
            REURvalues[2, 1, 14] = 7.5;
            REURvalues[2, 1, 15] = 9.9;
            REURvalues[2, 1, 16] = 2.7;
            REURvalues[2, 1, 17] = 4.6;
            REURvalues[2, 1, 18] = -0.5;
            REURvalues[2, 2, 0] = .6;
            REURvalues[2, 2, 1] = 1.1;
            REURvalues[2, 2, 2] = 1.1;
            REURvalues[2, 2, 3] = 1.1;
            REURvalues[2, 2, 4] = 0.4;
            REURvalues[2, 2, 5] = 0.5;
            REURvalues[2, 2, 6] = 2.2;
            REURvalues[2, 2, 7] = 5.4;
            REURvalues[2, 2, 8] = 6.8;
            REURvalues[2, 2, 9] = 6.5;
            REURvalues[2, 2, 10] = 6.8;
            REURvalues[2, 2, 11] = 5.2;
            REURvalues[2, 2, 12] = 4.6;
            REURvalues[2, 2, 13] = 6.6;
            REURvalues[2, 2, 14] = 12.6;
            REURvalues[2, 2, 15] = 14.9;
            REURvalues[2, 2, 16] = 8.6;
            REURvalues[2, 2, 17] = 9.3;
            REURvalues[2, 2, 18] = 2.7;
            REURvalues[2, 3, 0] = .6;
            REURvalues[2, 3, 1] = 1.0;
            REURvalues[2, 3, 2] = .3;
            REURvalues[2, 3, 3] = -0.2;
            REURvalues[2, 3, 4] = -2.1;
            REURvalues[2, 3, 5] = -1.1;
            REURvalues[2, 3, 6] = -0.3;
            REURvalues[2, 3, 7] = 1.9;
            REURvalues[2, 3, 8] = 2.4;
            REURvalues[2, 3, 9] = 2.4;
            REURvalues[2, 3, 10] = 3.0;
            REURvalues[2, 3, 11] = 3.6;
            REURvalues[2, 3, 12] = 4.1;
            REURvalues[2, 3, 13] = 5.2;
            REURvalues[2, 3, 14] = 9.8;
            REURvalues[2, 3, 15] = 12.3;
            REURvalues[2, 3, 16] = 5.3;
            REURvalues[2, 3, 17] = 7.2;
            REURvalues[2, 3, 18] = 0.7;
            // Row 3 of REURvalues, in the same slice-then-band order.
            REURvalues[3, 0, 0] = 0;
            REURvalues[3, 0, 1] = 0;
            REURvalues[3, 0, 2] = 0;
            REURvalues[3, 0, 3] = 0;
            REURvalues[3, 0, 4] = 0;
            REURvalues[3, 0, 5] = 1.0;
            REURvalues[3, 0, 6] = 1.0;
            REURvalues[3, 0, 7] = 2.0;
            REURvalues[3, 0, 8] = 3.0;
            REURvalues[3, 0, 9] = 4.0;
            REURvalues[3, 0, 10] = 4.0;
            REURvalues[3, 0, 11] = 4.0;
            REURvalues[3, 0, 12] = 6.0;
            REURvalues[3, 0, 13] = 11.0;
            REURvalues[3, 0, 14] = 18.0;
            REURvalues[3, 0, 15] = 17.0;
            REURvalues[3, 0, 16] = 13.0;
            REURvalues[3, 0, 17] = 12.0;
            REURvalues[3, 0, 18] = 5.0;
            REURvalues[3, 1, 0] = .9;
            REURvalues[3, 1, 1] = 1.3;
            REURvalues[3, 1, 2] = 0.4;
            REURvalues[3, 1, 3] = 0.1;
            REURvalues[3, 1, 4] = -1.8;
            REURvalues[3, 1, 5] = 0;
            REURvalues[3, 1, 6] = -0.5;
            REURvalues[3, 1, 7] = 1.6;
            REURvalues[3, 1, 8] = 2.4;
            REURvalues[3, 1, 9] = 2.3;
            REURvalues[3, 1, 10] = 2.4;
            REURvalues[3, 1, 11] = 5.4;
            REURvalues[3, 1, 12] = 6.5;
            REURvalues[3, 1, 13] = 9.9;
            REURvalues[3, 1, 14] = 15.5;
            REURvalues[3, 1, 15] = 14.9;
            REURvalues[3, 1, 16] = 10.7;
            REURvalues[3, 1, 17] = 11.6;
            REURvalues[3, 1, 18] = 4.5;
            REURvalues[3, 2, 0] = .6;
            REURvalues[3, 2, 1] = 1.1;
            REURvalues[3, 2, 2] = 1.1;
            REURvalues[3, 2, 3] = 1.1;
            REURvalues[3, 2, 4] = 0.4;
            REURvalues[3, 2, 5] = 1.6;
            REURvalues[3, 2, 6] = 2.2;
            REURvalues[3, 2, 7] = 5.4;
            REURvalues[3, 2, 8] = 6.8;
            REURvalues[3, 2, 9] = 6.5;
            REURvalues[3, 2, 10] = 6.8;
            REURvalues[3, 2, 11] = 6.2;
            REURvalues[3, 2, 12] = 7.6;
            REURvalues[3, 2, 13] = 13.6;
            REURvalues[3, 2, 14] = 20.6;
            REURvalues[3, 2, 15] = 19.9;
            REURvalues[3, 2, 16] = 16.6;
            REURvalues[3, 2, 17] = 16.3;
            REURvalues[3, 2, 18] = 7.7;
            REURvalues[3, 3, 0] = .6;
            REURvalues[3, 3, 1] = 1.0;
            REURvalues[3, 3, 2] = .3;
            REURvalues[3, 3, 3] = -0.2;
            REURvalues[3, 3, 4] = -2.1;
            REURvalues[3, 3, 5] = -0.1;
            REURvalues[3, 3, 6] = -0.3;
            REURvalues[3, 3, 7] = 1.9;
            REURvalues[3, 3, 8] = 2.4;
            REURvalues[3, 3, 9] = 2.4;
            REURvalues[3, 3, 10] = 3.0;
            REURvalues[3, 3, 11] = 4.6;
            REURvalues[3, 3, 12] = 7.1;
            REURvalues[3, 3, 13] = 12.2;
            REURvalues[3, 3, 14] = 17.8;
            REURvalues[3, 3, 15] = 17.3;
            REURvalues[3, 3, 16] = 13.3;
            REURvalues[3, 3, 17] = 14.2;
            REURvalues[3, 3, 18] = 5.7;

            //Ear Canal Occluded CNE Open CNE Normal
            REURvalues[4, 0, 0] = 0;
            REURvalues[4, 0, 1] = 0;
            REURvalues[4, 0, 2] = 0;
            REURvalues[4, 0, 3] = 0;
            REURvalues[4, 0, 4] = 0.5;
            REURvalues[4, 0, 5] = 1.0;
            REURvalues[4, 0, 6] = 2.0;
            REURvalues[4, 0, 7] = 3.0;
            REURvalues[4, 0, 8] = 4.0;
            REURvalues[4, 0, 9] = 4.5;
            REURvalues[4, 0, 10] = 5.0;
            REURvalues[4, 0, 11] = 6.0;
            REURvalues[4, 0, 12] = 9.0;
            REURvalues[4, 0, 13] = 16.0;
            REURvalues[4, 0, 14] = 16.0;
            REURvalues[4, 0, 15] = 9.0;
            REURvalues[4, 0, 16] = 2.0;
            REURvalues[4, 0, 17] = 0;
            REURvalues[4, 0, 18] = 0;
            REURvalues[4, 1, 0] = .9;
            REURvalues[4, 1, 1] = 1.3;
            REURvalues[4, 1, 2] = 0.4;
            REURvalues[4, 1, 3] = 0.1;
            REURvalues[4, 1, 4] = -1.3;
            REURvalues[4, 1, 5] = 0;
            REURvalues[4, 1, 6] = 0.5;
            REURvalues[4, 1, 7] = 2.6;
            REURvalues[4, 1, 8] = 3.4;
            REURvalues[4, 1, 9] = 2.8;
            REURvalues[4, 1, 10] = 3.4;
            REURvalues[4, 1, 11] = 7.4;
            REURvalues[4, 1, 12] = 9.5;
            REURvalues[4, 1, 13] = 14.9;
            REURvalues[4, 1, 14] = 13.5;
            REURvalues[4, 1, 15] = 6.9;
            REURvalues[4, 1, 16] = -0.3;
            REURvalues[4, 1, 17] = -0.4;
            REURvalues[4, 1, 18] = -0.5;
            REURvalues[4, 2, 0] = .6;
            REURvalues[4, 2, 1] = 1.1;
            REURvalues[4, 2, 2] = 1.1;
            REURvalues[4, 2, 3] = 1.1;
            REURvalues[4, 2, 4] = 0.9;
            REURvalues[4, 2, 5] = 1.6;
            REURvalues[4, 2, 6] = 3.2;
            REURvalues[4, 2, 7] = 6.4;
            REURvalues[4, 2, 8] = 7.8;
            REURvalues[4, 2, 9] = 7.0;
            REURvalues[4, 2, 10] = 7.8;
            REURvalues[4, 2, 11] = 8.2;
            REURvalues[4, 2, 12] = 10.6;
            REURvalues[4, 2, 13] = 18.6;
            REURvalues[4, 2, 14] = 18.6;
            REURvalues[4, 2, 15] = 11.9;
            REURvalues[4, 2, 16] = 5.6;
            REURvalues[4, 2, 17] = 4.3;
            REURvalues[4, 2, 18] = 2.7;
            REURvalues[4, 3, 0] = .6;
            REURvalues[4, 3, 1] = 1.0;
            REURvalues[4, 3, 2] = .3;
            REURvalues[4, 3, 3] = -0.2;
            REURvalues[4, 3, 4] = -1.6;
            REURvalues[4, 3, 5] = -0.1;
            REURvalues[4, 3, 6] = 0.7;
            REURvalues[4, 3, 7] = 2.9;
            REURvalues[4, 3, 8] = 3.4;
            REURvalues[4, 3, 9] = 2.9;
            REURvalues[4, 3, 10] = 4.0;
            REURvalues[4, 3, 11] = 6.6;
            REURvalues[4, 3, 12] = 10.1;
            REURvalues[4, 3, 13] = 17.2;
            REURvalues[4, 3, 14] = 15.8;
            REURvalues[4, 3, 15] = 9.3;
            REURvalues[4, 3, 16] = 2.3;
            REURvalues[4, 3, 17] = 2.2;
            REURvalues[4, 3, 18] = 0.7;

            //HA2 Open
            REURvalues[5, 0, 0] = -0.6;
            REURvalues[5, 0, 1] = -0.7;
            REURvalues[5, 0, 2] = 0.1;
            REURvalues[5, 0, 3] = 0.6;
            REURvalues[5, 0, 4] = 2.3;
            REURvalues[5, 0, 5] = 1.9;
            REURvalues[5, 0, 6] = 1.9;
            REURvalues[5, 0, 7] = 1.0;
            REURvalues[5, 0, 8] = 0.8;
            REURvalues[5, 0, 9] = 2.5;
            REURvalues[5, 0, 10] = 2.8;
            REURvalues[5, 0, 11] = 5.0;
            REURvalues[5, 0, 12] = 11.9;
            REURvalues[5, 0, 13] = 16.2;
            REURvalues[5, 0, 14] = 16.6;
            REURvalues[5, 0, 15] = 14.3;
            REURvalues[5, 0, 16] = 11.3;
            REURvalues[5, 0, 17] = 3.3;
            REURvalues[5, 0, 18] = 1.6;
            REURvalues[5, 1, 0] = 0.3;
            REURvalues[5, 1, 1] = 0.5;
            REURvalues[5, 1, 2] = 0.5;
            REURvalues[5, 1, 3] = 0.6;
            REURvalues[5, 1, 4] = 0.5;
            REURvalues[5, 1, 5] = 0.9;
            REURvalues[5, 1, 6] = 0.4;
            REURvalues[5, 1, 7] = 0.5;
            REURvalues[5, 1, 8] = 0.2;
            REURvalues[5, 1, 9] = 0.8;
            REURvalues[5, 1, 10] = 1.2;
            REURvalues[5, 1, 11] = 6.4;
            REURvalues[5, 1, 12] = 12.4;
            REURvalues[5, 1, 13] = 15.1;
            REURvalues[5, 1, 14] = 14.1;
            REURvalues[5, 1, 15] = 12.2;
            REURvalues[5, 1, 16] = 9.0;
            REURvalues[5, 1, 17] = 2.9;
            REURvalues[5, 1, 18] = 1.1;
            REURvalues[5, 2, 0] = 0.3;
            REURvalues[5, 2, 1] = 0.3;
            REURvalues[5, 2, 2] = 1.1;
            REURvalues[5, 2, 3] = 1.4;
            REURvalues[5, 2, 4] = 2.6;
            REURvalues[5, 2, 5] = 2.4;
            REURvalues[5, 2, 6] = 2.8;
            REURvalues[5, 2, 7] = 4.1;
            REURvalues[5, 2, 8] = 5.1;
            REURvalues[5, 2, 9] = 5.3;
            REURvalues[5, 2, 10] = 5.8;
            REURvalues[5, 2, 11] = 7.0;
            REURvalues[5, 2, 12] = 12.8;
            REURvalues[5, 2, 13] = 18.5;
            REURvalues[5, 2, 14] = 19.9;
            REURvalues[5, 2, 15] = 17.8;
            REURvalues[5, 2, 16] = 15.1;
            REURvalues[5, 2, 17] = 8.5;
            REURvalues[5, 2, 18] = 3.4;
            REURvalues[5, 3, 0] = 0.3;
            REURvalues[5, 3, 1] = 0.3;
            REURvalues[5, 3, 2] = 0.3;
            REURvalues[5, 3, 3] = 0.1;
            REURvalues[5, 3, 4] = 0.1;
            REURvalues[5, 3, 5] = 0.7;
            REURvalues[5, 3, 6] = 0.3;
            REURvalues[5, 3, 7] = 0.6;
            REURvalues[5, 3, 8] = 0.7;
            REURvalues[5, 3, 9] = 1.2;
            REURvalues[5, 3, 10] = 2.0;
            REURvalues[5, 3, 11] = 5.3;
            REURvalues[5, 3, 12] = 12.3;
            REURvalues[5, 3, 13] = 17.2;
            REURvalues[5, 3, 14] = 17.2;
            REURvalues[5, 3, 15] = 15.2;
            REURvalues[5, 3, 16] = 11.8;
            REURvalues[5, 3, 17] = 6.4;
            REURvalues[5, 3, 18] = 1.5;
            #endregion

            #region Tubing array values

            //Potential correction for connectors!
            Tubing[0, 0] = -1.0;
            // Tubing row 0, chosen by tubing index 0 (LIBBY4); getRECDuse adds a Tubing row only
            // when aidType is 3.
            Tubing[0, 1] = -1.0;
            Tubing[0, 2] = -1.0;
            Tubing[0, 3] = -1.0;
            Tubing[0, 4] = -1.0;
            Tubing[0, 5] = -1.0;
            Tubing[0, 6] = -1.0;
            Tubing[0, 7] = -1.0;
            Tubing[0, 8] = -2.0;
            Tubing[0, 9] = -2.0;
            Tubing[0, 10] = -1.0;
            Tubing[0, 11] = -1.0;
            Tubing[0, 12] = -2.0;
            Tubing[0, 13] = -1.0;
            Tubing[0, 14] = 4.0;
            Tubing[0, 15] = 5.0;
            Tubing[0, 16] = 2.0;
            Tubing[0, 17] = -1.0;
            Tubing[0, 18] = 2.0;
            // Row 1 (LIBBY3).
            Tubing[1, 0] = -1.0;
            Tubing[1, 1] = -1.0;
            Tubing[1, 2] = -1.0;
            Tubing[1, 3] = -1.0;
            Tubing[1, 4] = -1.0;
            Tubing[1, 5] = 0;
            Tubing[1, 6] = 0;
            Tubing[1, 7] = -1.0;
            Tubing[1, 8] = -1.0;
            Tubing[1, 9] = -1.0;
            Tubing[1, 10] = 0;
            Tubing[1, 11] = 1.0;
            Tubing[1, 12] = 1.0;
            Tubing[1, 13] = 3.0;
            Tubing[1, 14] = 3.0;
            Tubing[1, 15] = 0;
            Tubing[1, 16] = -3.0;

            Tubing[1, 17] = -5.0;
            Tubing[1, 18] = 2.0;
            // Row 2 (CFA2).
            Tubing[2, 0] = 0;
            Tubing[2, 1] = 0;
            Tubing[2, 2] = 0;
            Tubing[2, 3] = -1.0;
            Tubing[2, 4] = -1.0;
            Tubing[2, 5] = 1.0;
            Tubing[2, 6] = 1.0;
            Tubing[2, 7] = 1.0;
            Tubing[2, 8] = 1.0;
            Tubing[2, 9] = 0;
            Tubing[2, 10] = 0;
            Tubing[2, 11] = -1.0;
            Tubing[2, 12] = -2.0;
            Tubing[2, 13] = -2.0;
            Tubing[2, 14] = -1.0;
            Tubing[2, 15] = -3.0;
            Tubing[2, 16] = -2.0;
            Tubing[2, 17] = -2.0;
            Tubing[2, 18] = -1.0;
            // Row 3 (CFA3).
            Tubing[3, 0] = 0;
            Tubing[3, 1] = 0;
            Tubing[3, 2] = -1.0;
            Tubing[3, 3] = -1.0;
            Tubing[3, 4] = -1.0;
            Tubing[3, 5] = 1.0;
            Tubing[3, 6] = 1.0;
            Tubing[3, 7] = 1.0;
            Tubing[3, 8] = 0;
            Tubing[3, 9] = 0;
            Tubing[3, 10] = 0;
            Tubing[3, 11] = -2.0;
            Tubing[3, 12] = -2.0;
            Tubing[3, 13] = -3.0;
            Tubing[3, 14] = -2.0;
            Tubing[3, 15] = -3.0;
            Tubing[3, 16] = -3.0;
            Tubing[3, 17] = -3.0;
            Tubing[3, 18] = 1.0;
            // Row 4 (No13); its values fall to -12 at band 17, the deepest cut anywhere in rows
            // 0..4.
            Tubing[4, 0] = 0;
            Tubing[4, 1] = 0;
            Tubing[4, 2] = 0;
            Tubing[4, 3] = 0;
            Tubing[4, 4] = 0;
            Tubing[4, 5] = 1.0;
            Tubing[4, 6] = 1.0;
            Tubing[4, 7] = 1.0;
            Tubing[4, 8] = 1.0;
            Tubing[4, 9] = 1.0;
            Tubing[4, 10] = 1.0;
            Tubing[4, 11] = 0;
            Tubing[4, 12] = 0;
            Tubing[4, 13] = -1.0;
            Tubing[4, 14] = -2.0;
            Tubing[4, 15] = -6.0;
            Tubing[4, 16] = -9.0;

            Tubing[4, 17] = -12.0;
            Tubing[4, 18] = -9.0;
            // Row 5 (sixC5).
            Tubing[5, 0] = 0;
            Tubing[5, 1] = 0;
            Tubing[5, 2] = 0;
            Tubing[5, 3] = 0;
            Tubing[5, 4] = 0;
            Tubing[5, 5] = 2.0;
            Tubing[5, 6] = 2.0;
            Tubing[5, 7] = 2.0;
            Tubing[5, 8] = 1.0;
            Tubing[5, 9] = 1.0;
            Tubing[5, 10] = 1.0;
            Tubing[5, 11] = 0;
            Tubing[5, 12] = 0;
            Tubing[5, 13] = -3.0;
            Tubing[5, 14] = -6.0;
            Tubing[5, 15] = -11.0;
            Tubing[5, 16] = -14.0;

            Tubing[5, 17] = -18.0;
            Tubing[5, 18] = -2.0;
            // Row 6 (sixC10); its cut reaches -24 at band 17 and returns to -2 at band 18, so band
            // 18 gets far less correction than its neighbour.
            Tubing[6, 0] = 0;
            Tubing[6, 1] = 0;
            Tubing[6, 2] = 0;
            Tubing[6, 3] = 0;
            Tubing[6, 4] = 1.0;
            Tubing[6, 5] = 2.0;
            Tubing[6, 6] = 3.0;
            Tubing[6, 7] = 2.0;
            Tubing[6, 8] = 1.0;
            Tubing[6, 9] = -1.0;
            Tubing[6, 10] = -1.0;
            Tubing[6, 11] = -1.0;
            Tubing[6, 12] = -5.0;
            Tubing[6, 13] = -8.0;
            Tubing[6, 14] = -12.0;
            Tubing[6, 15] = -17.0;

            Tubing[6, 16] = -20.0;
            Tubing[6, 17] = -24.0;
            Tubing[6, 18] = -2.0;
            // Row 7 must be zero so that tubing index 7 adds no correction in getRECDuse.
            for (int i = 0; i < MAXCHANNELS; i++)
                Tubing[7, i] = 0;
            #endregion

            #region Vent out array values

            //Open
            //Coupling, Dome, Tulip, venting all actually modeled in receiver
            Ventout[0, 0] = 0;
            Ventout[0, 1] = 0;
            Ventout[0, 2] = 0;
            Ventout[0, 3] = 0;
            Ventout[0, 4] = 0;
            Ventout[0, 5] = 0;
            Ventout[0, 6] = 0;
            Ventout[0, 7] = 0;
            Ventout[0, 8] = 0;
            Ventout[0, 9] = 0;
            Ventout[0, 10] = 0;
            Ventout[0, 11] = 0;
            Ventout[0, 12] = 0;
            Ventout[0, 13] = 0;
            Ventout[0, 14] = 0;
            Ventout[0, 15] = 0;
            Ventout[0, 16] = 0;
            Ventout[0, 17] = 0;
            Ventout[0, 18] = 0;

            //Small
            Ventout[1, 0] = -6;
            // Rows 1..5 cut the low bands harder as the index grows: band 0 gets -6, -8, -17, -24
            // and -36 for rows 1 to 5, while bands 12..18 of every row stay between 0 and 3.
            Ventout[1, 1] = -5;
            Ventout[1, 2] = -5;
            Ventout[1, 3] = -4;
            Ventout[1, 4] = -4;
            Ventout[1, 5] = -3;
            Ventout[1, 6] = -2;
            Ventout[1, 7] = -2;
            Ventout[1, 8] = -1;
            Ventout[1, 9] = -1;
            Ventout[1, 10] = 0;
            Ventout[1, 11] = 1;
            Ventout[1, 12] = 0;
            Ventout[1, 13] = 0;
            Ventout[1, 14] = 0;
            Ventout[1, 15] = 0;
            Ventout[1, 16] = 0;
            Ventout[1, 17] = 0;
            Ventout[1, 18] = 0;

            //Medium
            Ventout[2, 0] = -8;
            // The medium row differs from the small row only below band 4, where it is lower, and
            // from band 15 up, where it adds 1 instead of 0.
            Ventout[2, 1] = -7;
            Ventout[2, 2] = -6;
            Ventout[2, 3] = -5;
            Ventout[2, 4] = -4;
            Ventout[2, 5] = -3;
            Ventout[2, 6] = -2;
            Ventout[2, 7] = -2;
            Ventout[2, 8] = -1;
            Ventout[2, 9] = -1;
            Ventout[2, 10] = 0;
            Ventout[2, 11] = 1;
            Ventout[2, 12] = 0;
            Ventout[2, 13] = 0;
            Ventout[2, 14] = 0;
            Ventout[2, 15] = 1;
            Ventout[2, 16] = 1;
            Ventout[2, 17] = 1;
            Ventout[2, 18] = 1;

            //Large
            Ventout[3, 0] = -17;
            Ventout[3, 1] = -15;
            Ventout[3, 2] = -13;
            Ventout[3, 3] = -11;
            Ventout[3, 4] = -8;
            Ventout[3, 5] = -5;
            Ventout[3, 6] = -3;
            Ventout[3, 7] = -2;
            Ventout[3, 8] = -1;
            Ventout[3, 9] = -1;
            Ventout[3, 10] = 0;
            Ventout[3, 11] = 1;
            Ventout[3, 12] = 1;
            Ventout[3, 13] = 1;
            Ventout[3, 14] = 1;
            Ventout[3, 15] = 1;
            Ventout[3, 16] = 1;
            Ventout[3, 17] = 2;
            Ventout[3, 18] = 2;
            //Super large
            Ventout[4, 0] = -24;
            Ventout[4, 1] = -22;
            Ventout[4, 2] = -20;
            Ventout[4, 3] = -18;
            Ventout[4, 4] = -15;
            Ventout[4, 5] = -13;
            Ventout[4, 6] = -11;
            Ventout[4, 7] = -8;
            Ventout[4, 8] = -5;
            Ventout[4, 9] = -3;
            Ventout[4, 10] = -1;
            Ventout[4, 11] = 1;
            Ventout[4, 12] = 3;
            Ventout[4, 13] = 2;
            Ventout[4, 14] = 2;
            Ventout[4, 15] = 0;
            Ventout[4, 16] = 0;
            Ventout[4, 17] = 0;
            Ventout[4, 18] = 0;
            //Supersuper large
            Ventout[5, 0] = -36;
            // Row 5 is the only row still negative through band 11 (1600 Hz), at -7, so a vent
            // index of 5 lowers RECD over a much wider range than row 4.
            Ventout[5, 1] = -34;
            Ventout[5, 2] = -32;
            Ventout[5, 3] = -30;
            Ventout[5, 4] = -27;
            Ventout[5, 5] = -24;
            Ventout[5, 6] = -22;
            Ventout[5, 7] = -18;
            Ventout[5, 8] = -15;
            Ventout[5, 9] = -13;
            Ventout[5, 10] = -10;
            Ventout[5, 11] = -7;
            Ventout[5, 12] = 0.0;
            Ventout[5, 13] = 1;
            Ventout[5, 14] = 2;
            Ventout[5, 15] = 0;
            Ventout[5, 16] = 0;
            Ventout[5, 17] = 0;
            Ventout[5, 18] = 0;
            #endregion

            #region Vent in values (used in CROS situations)

            // VentIn is written per band: for each band index the six rows are set before moving
            // to the next band.
            VentIn[0, 0] = -5.0;
            VentIn[1, 0] = -3.0;
            VentIn[2, 0] = 0.0;
            VentIn[3, 0] = 0.0;
            VentIn[4, 0] = 0.0;
            VentIn[5, 0] = 0.0;
            VentIn[0, 1] = -5.0;
            VentIn[1, 1] = -3.0;
            VentIn[2, 1] = 0.0;
            VentIn[3, 1] = 0.0;
            VentIn[4, 1] = 0.0;
            VentIn[5, 1] = 0.0;
            VentIn[0, 2] = -5.0;
            VentIn[1, 2] = -3.0;
            VentIn[2, 2] = 0.0;
            VentIn[3, 2] = 0.0;
            VentIn[4, 1] = 0.0;
            VentIn[5, 2] = 0.0;
            VentIn[0, 3] = -5.0;
            VentIn[1, 3] = -3.0;
            VentIn[2, 3] = 0.0;
            VentIn[3, 3] = 0.0;
            VentIn[4, 1] = 0.0;
            VentIn[5, 3] = 0.0;
            VentIn[0, 4] = -5.0;
            VentIn[1, 4] = -4.0;
            VentIn[2, 4] = -1.0;
            VentIn[3, 4] = 0.0;
            VentIn[4, 1] = 0.0;
            VentIn[5, 4] = 0.0;
            VentIn[0, 5] = -4.0;
            VentIn[1, 5] = -5.0;
            VentIn[2, 5] = -1.0;
            VentIn[3, 5] = 0.0;
            VentIn[4, 1] = 0.0;
            VentIn[5, 5] = 0.0;
            VentIn[0, 6] = -4.0;
            VentIn[1, 6] = -6.0;
            VentIn[2, 6] = -2.0;
            VentIn[3, 6] = 0.0;
            VentIn[4, 1] = 0.0;
            VentIn[5, 6] = 0.0;
            VentIn[0, 7] = -3.0;
            VentIn[1, 7] = -8.0;
            VentIn[2, 7] = -4.0;
            VentIn[3, 7] = -2.0;
            VentIn[4, 1] = 0.0;
            VentIn[5, 7] = 0.0;
            VentIn[0, 8] = -2.0;
            VentIn[1, 8] = -9.0;
            VentIn[2, 8] = -6.0;
            VentIn[3, 8] = -3.0;
            VentIn[4, 1] = 0.0;
            VentIn[5, 8] = 0.0;
            VentIn[0, 9] = 0.0;
            VentIn[1, 9] = -10.0;
            VentIn[2, 9] = -8.0;
            VentIn[3, 9] = -4.0;
            VentIn[4, 1] = 0.0;
            VentIn[5, 9] = 0.0;
            VentIn[0, 10] = 0.0;
            VentIn[1, 10] = -13.0;
            VentIn[2, 10] = -10.0;
            VentIn[3, 10] = -7.0;
            VentIn[4, 1] = -1.0;
            VentIn[5, 10] = -1.0;
            VentIn[0, 11] = 0.0;
            VentIn[1, 11] = -17.0;
            VentIn[2, 11] = -14.0;
            VentIn[3, 11] = -11.0;
            VentIn[4, 1] = -3.0;
            VentIn[5, 11] = -2.0;
            VentIn[0, 12] = 0.0;
            VentIn[1, 12] = -24.0;
            VentIn[2, 12] = -21.0;
            VentIn[3, 12] = -16.0;
            VentIn[4, 1] = -9.0;
            VentIn[5, 12] = -4.0;
            VentIn[0, 13] = 0.0;
            VentIn[1, 13] = -25.0;
            VentIn[2, 13] = -22.0;
            VentIn[3, 13] = -18.0;
            VentIn[4, 1] = -11.0;
            VentIn[5, 13] = -4.0;
            VentIn[0, 14] = 0.0;
            VentIn[1, 14] = -25.0;
            VentIn[2, 14] = -23.0;
            VentIn[3, 14] = -20.0;
            VentIn[4, 1] = -13.0;
            VentIn[5, 14] = -5.0;
            VentIn[0, 15] = 0.0;
            VentIn[1, 15] = -27.0;
            VentIn[2, 15] = -26.0;
            VentIn[3, 15] = -23.0;
            VentIn[4, 1] = -18.0;
            VentIn[5, 15] = -9.0;
            VentIn[0, 16] = 0.0;
            VentIn[1, 16] = -29.0;
            VentIn[2, 16] = -28.0;
            VentIn[3, 16] = -25.0;
            VentIn[4, 1] = -19.0;
            VentIn[5, 16] = -11.0;
            VentIn[0, 17] = 0.0;
            VentIn[1, 17] = -31.0;
            VentIn[2, 17] = -29.0;
            VentIn[3, 17] = -26.0;
            VentIn[4, 1] = -20.0;
            VentIn[5, 17] = -12.0;
            VentIn[0, 18] = 0.0;
            VentIn[1, 18] = -31.0;
            VentIn[2, 18] = -29.0;
            VentIn[3, 18] = -26.0;
            VentIn[4, 1] = -20.0;
            VentIn[5, 18] = -12.0;
            #endregion

            #region MLE

            // aidType 0, slice 0. For selections 2 and 3 calcUCT subtracts this cell, so at band
            // 15 with aidType 0, direction 0 and mic 0 a CT of 50 becomes 50 - BWC - 10, or 50 -
            // 10 - 4 = 36 when bandWidth is non-zero.
            MLE[0, 0, 0] = -1.0;
            MLE[0, 0, 1] = -1.0;
            MLE[0, 0, 2] = 0.0;
            MLE[0, 0, 3] = 1.0;
            MLE[0, 0, 4] = 2.0;
            MLE[0, 0, 5] = 1.0;
            MLE[0, 0, 6] = 2.0;
            MLE[0, 0, 7] = 0.0;
            MLE[0, 0, 8] = 0.0;
            MLE[0, 0, 9] = 1.0;
            MLE[0, 0, 10] = 0.0;
            MLE[0, 0, 11] = 1.0;
            MLE[0, 0, 12] = 5.0;
            MLE[0, 0, 13] = 7.0;
            MLE[0, 0, 14] = 8.0;
            MLE[0, 0, 15] = 10.0;
            MLE[0, 0, 16] = 9.0;
            MLE[0, 0, 17] = 2.0;
            MLE[0, 0, 18] = -2.0;
            // aidType 0, slice 1: direction 0 with a non-zero mic.
            MLE[0, 1, 0] = 0.0;
            MLE[0, 1, 1] = 1.0;
            MLE[0, 1, 2] = 1.0;
            MLE[0, 1, 3] = 1.0;
            MLE[0, 1, 4] = 1.0;
            MLE[0, 1, 5] = 0.0;
            MLE[0, 1, 6] = 0.0;
            MLE[0, 1, 7] = 0.0;
            MLE[0, 1, 8] = 0.0;
            MLE[0, 1, 9] = 0.0;
            MLE[0, 1, 10] = -1.0;
            MLE[0, 1, 11] = 3.0;
            MLE[0, 1, 12] = 6.0;
            MLE[0, 1, 13] = 6.0;
            MLE[0, 1, 14] = 6.0;
            MLE[0, 1, 15] = 8.0;
            MLE[0, 1, 16] = 6.0;
            MLE[0, 1, 17] = 2.0;
            MLE[0, 1, 18] = -2.0;
            // aidType 0, slice 2; this slice has the largest entries of aidType 0, reaching 14 at
            // band 15.
            MLE[0, 2, 0] = 0.0;
            MLE[0, 2, 1] = 0.0;
            MLE[0, 2, 2] = 1.0;
            MLE[0, 2, 3] = 2.0;
            MLE[0, 2, 4] = 3.0;
            MLE[0, 2, 5] = 2.0;
            MLE[0, 2, 6] = 3.0;
            MLE[0, 2, 7] = 4.0;
            MLE[0, 2, 8] = 4.0;
            MLE[0, 2, 9] = 4.0;
            MLE[0, 2, 10] = 4.0;
            MLE[0, 2, 11] = 3.0;
            MLE[0, 2, 12] = 6.0;
            MLE[0, 2, 13] = 9.0;
            MLE[0, 2, 14] = 11.0;
            MLE[0, 2, 15] = 14.0;
            MLE[0, 2, 16] = 13.0;
            MLE[0, 2, 17] = 7.0;
            MLE[0, 2, 18] = 2.0;
            // aidType 0, slice 3 is zero through band 10 (1250 Hz), so for those bands calcUCT's
            // MLE term changes nothing.
            MLE[0, 3, 0] = 0.0;
            MLE[0, 3, 1] = 0.0;
            MLE[0, 3, 2] = 0.0;
            MLE[0, 3, 3] = 0.0;
            MLE[0, 3, 4] = 0.0;
            MLE[0, 3, 5] = 0.0;
            MLE[0, 3, 6] = 0.0;
            MLE[0, 3, 7] = 0.0;
            MLE[0, 3, 8] = 0.0;
            MLE[0, 3, 9] = 0.0;
            MLE[0, 3, 10] = 0.0;
            MLE[0, 3, 11] = 2.0;
            MLE[0, 3, 12] = 6.0;
            MLE[0, 3, 13] = 8.0;
            MLE[0, 3, 14] = 8.0;
            MLE[0, 3, 15] = 11.0;
            MLE[0, 3, 16] = 9.0;
            MLE[0, 3, 17] = 5.0;
            MLE[0, 3, 18] = 0.0;
            // aidType 1 begins; its slices again follow the 0..3 order that getDirMicOffset
            // returns.
            MLE[1, 0, 0] = 0.0;
            MLE[1, 0, 1] = -1.0;
            MLE[1, 0, 2] = 0.0;
            MLE[1, 0, 3] = 1.0;
            MLE[1, 0, 4] = 2.0;
            MLE[1, 0, 5] = 1.0;
            MLE[1, 0, 6] = 2.0;
            MLE[1, 0, 7] = 0.0;
            MLE[1, 0, 8] = 0.0;
            MLE[1, 0, 9] = 1.0;
            MLE[1, 0, 10] = 0.0;
            MLE[1, 0, 11] = 0.0;
            MLE[1, 0, 12] = 5.0;
            MLE[1, 0, 13] = 7.0;
            MLE[1, 0, 14] = 8.0;
            MLE[1, 0, 15] = 10.0;
            MLE[1, 0, 16] = 9.0;
            MLE[1, 0, 17] = 2.0;
            MLE[1, 0, 18] = -2.0;
            MLE[1, 1, 0] = 0.0;
            MLE[1, 1, 1] = 1.0;
            MLE[1, 1, 2] = 0.0;
            MLE[1, 1, 3] = 1.0;
            MLE[1, 1, 4] = 0.0;
            MLE[1, 1, 5] = 0.0;
            MLE[1, 1, 6] = 0.0;
            MLE[1, 1, 7] = -1.0;
            MLE[1, 1, 8] = -1.0;
            MLE[1, 1, 9] = -1.0;
            MLE[1, 1, 10] = -1.0;
            MLE[1, 1, 11] = 2.0;
            MLE[1, 1, 12] = 5.0;
            MLE[1, 1, 13] = 5.0;
            MLE[1, 1, 14] = 5.0;
            MLE[1, 1, 15] = 8.0;
            MLE[1, 1, 16] = 7.0;
            MLE[1, 1, 17] = 2.0;
            MLE[1, 1, 18] = -3.0;
            MLE[1, 2, 0] = 0.0;
            MLE[1, 2, 1] = 0.0;
            MLE[1, 2, 2] = 1.0;
            MLE[1, 2, 3] = 2.0;
            MLE[1, 2, 4] = 3.0;
            MLE[1, 2, 5] = 2.0;
            MLE[1, 2, 6] = 3.0;
            MLE[1, 2, 7] = 3.0;
            MLE[1, 2, 8] = 3.0;
            MLE[1, 2, 9] = 3.0;
            MLE[1, 2, 10] = 3.0;
            MLE[1, 2, 11] = 2.0;
            MLE[1, 2, 12] = 6.0;
            MLE[1, 2, 13] = 9.0;
            MLE[1, 2, 14] = 10.0;
            MLE[1, 2, 15] = 13.0;
            MLE[1, 2, 16] = 12.0;
            MLE[1, 2, 17] = 7.0;
            MLE[1, 2, 18] = 1.0;
            MLE[1, 3, 0] = 0.0;
            MLE[1, 3, 1] = 0.0;
            MLE[1, 3, 2] = 0.0;
            MLE[1, 3, 3] = 0.0;
            MLE[1, 3, 4] = 0.0;
            MLE[1, 3, 5] = 0.0;
            MLE[1, 3, 6] = 0.0;
            MLE[1, 3, 7] = 0.0;
            MLE[1, 3, 8] = -1.0;
            MLE[1, 3, 9] = -1.0;
            MLE[1, 3, 10] = -1.0;
            MLE[1, 3, 11] = 1.0;
            MLE[1, 3, 12] = 5.0;
            MLE[1, 3, 13] = 7.0;
            MLE[1, 3, 14] = 7.0;
            MLE[1, 3, 15] = 10.0;
            MLE[1, 3, 16] = 9.0;
            MLE[1, 3, 17] = 5.0;
            MLE[1, 3, 18] = -1.0;
            // aidType 2 begins, in the same slice order.
            MLE[2, 0, 0] = -1.0;
            MLE[2, 0, 1] = -1.0;
            MLE[2, 0, 2] = 0.0;
            MLE[2, 0, 3] = 0.0;
            MLE[2, 0, 4] = 2.0;
            MLE[2, 0, 5] = 1.0;
            MLE[2, 0, 6] = 2.0;
            MLE[2, 0, 7] = 0.0;
            MLE[2, 0, 8] = 0.0;
            MLE[2, 0, 9] = 1.0;
            MLE[2, 0, 10] = 0.0;
            MLE[2, 0, 11] = 0.0;
            MLE[2, 0, 12] = 3.0;
            MLE[2, 0, 13] = 5.0;
            MLE[2, 0, 14] = 5.0;
            MLE[2, 0, 15] = 7.0;
            MLE[2, 0, 16] = 6.0;
            MLE[2, 0, 17] = 3.0;
            MLE[2, 0, 18] = 2.0;
            MLE[2, 1, 0] = 0.0;
            MLE[2, 1, 1] = 1.0;
            MLE[2, 1, 2] = 0.0;
            MLE[2, 1, 3] = 1.0;
            MLE[2, 1, 4] = 1.0;
            MLE[2, 1, 5] = 0.0;
            MLE[2, 1, 6] = 0.0;
            MLE[2, 1, 7] = -1.0;
            MLE[2, 1, 8] = -1.0;
            MLE[2, 1, 9] = -1.0;
            MLE[2, 1, 10] = -2.0;
            MLE[2, 1, 11] = 1.0;
            MLE[2, 1, 12] = 4.0;
            MLE[2, 1, 13] = 3.0;
            MLE[2, 1, 14] = 3.0;
            MLE[2, 1, 15] = 5.0;
            MLE[2, 1, 16] = 3.0;
            MLE[2, 1, 17] = 2.0;
            MLE[2, 1, 18] = 2.0;
            MLE[2, 2, 0] = 0.0;
            MLE[2, 2, 1] = 1.0;
            MLE[2, 2, 2] = 1.0;
            MLE[2, 2, 3] = 2.0;
            MLE[2, 2, 4] = 3.0;
            MLE[2, 2, 5] = 2.0;
            MLE[2, 2, 6] = 3.0;
            MLE[2, 2, 7] = 3.0;
            MLE[2, 2, 8] = 3.0;
            MLE[2, 2, 9] = 3.0;
            MLE[2, 2, 10] = 3.0;
            MLE[2, 2, 11] = 2.0;
            MLE[2, 2, 12] = 5.0;
            MLE[2, 2, 13] = 7.0;
            MLE[2, 2, 14] = 8.0;
            MLE[2, 2, 15] = 9.0;
            MLE[2, 2, 16] = 9.0;
            MLE[2, 2, 17] = 7.0;
            MLE[2, 2, 18] = 5.0;
            MLE[2, 3, 0] = 0.0;
            MLE[2, 3, 1] = 0.0;
            MLE[2, 3, 2] = 0.0;
            MLE[2, 3, 3] = 0.0;
            MLE[2, 3, 4] = 0.0;
            MLE[2, 3, 5] = 0.0;
            MLE[2, 3, 6] = 0.0;
            MLE[2, 3, 7] = 0.0;
            MLE[2, 3, 8] = -1.0;
            MLE[2, 3, 9] = -1.0;
            MLE[2, 3, 10] = -1.0;
            MLE[2, 3, 11] = 1.0;
            MLE[2, 3, 12] = 5.0;
            MLE[2, 3, 13] = 6.0;
            MLE[2, 3, 14] = 5.0;
            MLE[2, 3, 15] = 7.0;
            MLE[2, 3, 16] = 6.0;
            MLE[2, 3, 17] = 5.0;
            MLE[2, 3, 18] = 3.0;

            //** ear level q
            MLE[3, 0, 0] = -1.0;
            MLE[3, 0, 1] = -1.0;
            MLE[3, 0, 2] = -1.0;
            MLE[3, 0, 3] = 0.0;
            MLE[3, 0, 4] = 2.0;
            MLE[3, 0, 5] = 0.0;
            MLE[3, 0, 6] = 0.0;
            MLE[3, 0, 7] = -2.0;
            MLE[3, 0, 8] = -2.0;
            MLE[3, 0, 9] = -1.0;
            MLE[3, 0, 10] = -2.0;
            MLE[3, 0, 11] = 0.0;
            MLE[3, 0, 12] = 3.0;
            MLE[3, 0, 13] = 2.0;
            MLE[3, 0, 14] = 2.0;
            MLE[3, 0, 15] = 1.0;
            MLE[3, 0, 16] = 0.0;
            MLE[3, 0, 17] = 1.0;
            MLE[3, 0, 18] = 2.0;
            // aidType 3, slice 1. calcUCT subtracts MLE, so the negative entries here raise uCT;
            // for example -3 at band 10 adds 3.
            MLE[3, 1, 0] = 0.0;
            MLE[3, 1, 1] = 0.0;
            MLE[3, 1, 2] = 0.0;
            MLE[3, 1, 3] = 0.0;
            MLE[3, 1, 4] = 0.0;
            MLE[3, 1, 5] = -1.0;
            MLE[3, 1, 6] = -2.0;
            MLE[3, 1, 7] = -2.0;
            MLE[3, 1, 8] = -2.0;
            MLE[3, 1, 9] = -2.0;
            MLE[3, 1, 10] = -3.0;
            MLE[3, 1, 11] = 1.0;
            MLE[3, 1, 12] = 3.0;
            MLE[3, 1, 13] = 1.0;
            MLE[3, 1, 14] = -1.0;
            MLE[3, 1, 15] = -1.0;
            MLE[3, 1, 16] = -2.0;
            MLE[3, 1, 17] = 1.0;
            MLE[3, 1, 18] = 1.0;
            MLE[3, 2, 0] = 0.0;
            MLE[3, 2, 1] = 0.0;
            MLE[3, 2, 2] = 1.0;
            MLE[3, 2, 3] = 1.0;
            MLE[3, 2, 4] = 2.0;
            MLE[3, 2, 5] = 1.0;
            MLE[3, 2, 6] = 1.0;
            MLE[3, 2, 7] = 2.0;
            MLE[3, 2, 8] = 3.0;
            MLE[3, 2, 9] = 2.0;
            MLE[3, 2, 10] = 2.0;
            MLE[3, 2, 11] = 2.0;
            MLE[3, 2, 12] = 5.0;
            MLE[3, 2, 13] = 5.0;
            MLE[3, 2, 14] = 5.0;
            MLE[3, 2, 15] = 4.0;
            MLE[3, 2, 16] = 3.0;
            MLE[3, 2, 17] = 5.0;
            MLE[3, 2, 18] = 3.0;
            MLE[3, 3, 0] = 0.0;
            MLE[3, 3, 1] = 0.0;
            MLE[3, 3, 2] = 0.0;
            MLE[3, 3, 3] = -1.0;
            MLE[3, 3, 4] = -1.0;
            MLE[3, 3, 5] = -1.0;
            MLE[3, 3, 6] = -1.0;
            MLE[3, 3, 7] = -1.0;
            MLE[3, 3, 8] = -2.0;
            MLE[3, 3, 9] = -2.0;
            MLE[3, 3, 10] = -2.0;
            MLE[3, 3, 11] = 1.0;
            MLE[3, 3, 12] = 4.0;
            MLE[3, 3, 13] = 4.0;
            MLE[3, 3, 14] = 2.0;
            MLE[3, 3, 15] = 1.0;
            MLE[3, 3, 16] = 0.0;
            MLE[3, 3, 17] = 2.0;
            MLE[3, 3, 18] = 1.0;
            #endregion

            #region RECD values

            //** coupler positioned 2mm from tympanic membrane, ie. located in Concha of patient ear
            //** seat number is 5 for two channel, 10 for four channel if there is an extra cable used
            RECDvalues[0, 0] = 5;
            //'*** AirTight earmould in Flat dome coupler in closed coupler
            RECDvalues[0, 1] = 6;
            // Row 0 rises from 5 at band 0 to 25 at band 18; the rows that follow use the same
            // band order and end lower, at 20, 17, 15, 12 and 10.
            RECDvalues[0, 2] = 8;
            RECDvalues[0, 3] = 9;
            RECDvalues[0, 4] = 11;
            RECDvalues[0, 5] = 11;
            RECDvalues[0, 6] = 12;
            RECDvalues[0, 7] = 14;
            RECDvalues[0, 8] = 14;
            RECDvalues[0, 9] = 16;
            RECDvalues[0, 10] = 18;
            RECDvalues[0, 11] = 18;
            RECDvalues[0, 12] = 20;
            RECDvalues[0, 13] = 19;
            RECDvalues[0, 14] = 19;
            RECDvalues[0, 15] = 22;
            RECDvalues[0, 16] = 24;
            RECDvalues[0, 17] = 24;
            RECDvalues[0, 18] = 25;
            //'*** MM1 - mold marginally open (High frequency trough) - Correction 
            RECDvalues[1, 0] = 6;
            RECDvalues[1, 1] = 7;
            RECDvalues[1, 2] = 8;
            RECDvalues[1, 3] = 9;
            RECDvalues[1, 4] = 11;
            RECDvalues[1, 5] = 10;
            RECDvalues[1, 6] = 11;
            RECDvalues[1, 7] = 13;
            RECDvalues[1, 8] = 13;
            RECDvalues[1, 9] = 15;
            RECDvalues[1, 10] = 16;
            RECDvalues[1, 11] = 16;
            RECDvalues[1, 12] = 17;
            RECDvalues[1, 13] = 16;
            RECDvalues[1, 14] = 16;
            RECDvalues[1, 15] = 19;
            RECDvalues[1, 16] = 20;
            RECDvalues[1, 17] = 20;
            RECDvalues[1, 18] = 20;
            //'*** MM2 - mold  open (Low frequency trough)
            RECDvalues[2, 0] = 6;
            RECDvalues[2, 1] = 6;
            RECDvalues[2, 2] = 8;
            RECDvalues[2, 3] = 9;
            RECDvalues[2, 4] = 10;
            RECDvalues[2, 5] = 10;
            RECDvalues[2, 6] = 10;
            RECDvalues[2, 7] = 12;
            RECDvalues[2, 8] = 12;
            RECDvalues[2, 9] = 13;
            RECDvalues[2, 10] = 14;
            RECDvalues[2, 11] = 14;
            RECDvalues[2, 12] = 15;
            RECDvalues[2, 13] = 14;
            RECDvalues[2, 14] = 13;
            RECDvalues[2, 15] = 17;
            RECDvalues[2, 16] = 17;
            RECDvalues[2, 17] = 17;
            RECDvalues[2, 18] = 17;
            //'*** MM3 - mold extremely open (High frequency trough ++)
            RECDvalues[3, 0] = 6;
            RECDvalues[3, 1] = 6;
            RECDvalues[3, 2] = 7;
            RECDvalues[3, 3] = 8;
            RECDvalues[3, 4] = 9;
            RECDvalues[3, 5] = 9;
            RECDvalues[3, 6] = 9;
            RECDvalues[3, 7] = 10;
            RECDvalues[3, 8] = 11;
            RECDvalues[3, 9] = 12;
            RECDvalues[3, 10] = 13;
            RECDvalues[3, 11] = 13;
            RECDvalues[3, 12] = 14;
            RECDvalues[3, 13] = 12;
            RECDvalues[3, 14] = 11;
            RECDvalues[3, 15] = 14;
            RECDvalues[3, 16] = 15;
            RECDvalues[3, 17] = 15;
            RECDvalues[3, 18] = 15;
            //'*** Small Bore tubing
            RECDvalues[4, 0] = 4;
            RECDvalues[4, 1] = 5;
            RECDvalues[4, 2] = 6;
            RECDvalues[4, 3] = 7;
            RECDvalues[4, 4] = 8;
            RECDvalues[4, 5] = 8;
            RECDvalues[4, 6] = 8;
            RECDvalues[4, 7] = 9;
            RECDvalues[4, 8] = 9;
            RECDvalues[4, 9] = 10;
            RECDvalues[4, 10] = 11;
            RECDvalues[4, 11] = 11;
            RECDvalues[4, 12] = 12;
            RECDvalues[4, 13] = 11;
            RECDvalues[4, 14] = 9;
            RECDvalues[4, 15] = 12;
            RECDvalues[4, 16] = 13;
            RECDvalues[4, 17] = 12;
            RECDvalues[4, 18] = 12;
            //'*** No. 13 tubing 
            RECDvalues[5, 0] = 2;
            RECDvalues[5, 1] = 3;
            RECDvalues[5, 2] = 4;
            RECDvalues[5, 3] = 5;
            RECDvalues[5, 4] = 6;
            RECDvalues[5, 5] = 5;
            RECDvalues[5, 6] = 6;
            RECDvalues[5, 7] = 7;
            RECDvalues[5, 8] = 7;
            RECDvalues[5, 9] = 8;
            RECDvalues[5, 10] = 9;
            RECDvalues[5, 11] = 9;
            RECDvalues[5, 12] = 10;
            RECDvalues[5, 13] = 8;
            RECDvalues[5, 14] = 7;
            RECDvalues[5, 15] = 10;
            RECDvalues[5, 16] = 11;
            RECDvalues[5, 17] = 10;
            RECDvalues[5, 18] = 10;
            #endregion

            #region RECD cic

            // Neighbouring bands differ by at most 1, from 3 at band 0 to 10 at band 18.
            RECDcic[0] = 3;
            RECDcic[1] = 3;
            RECDcic[2] = 3;
            RECDcic[3] = 3;
            RECDcic[4] = 3;
            RECDcic[5] = 4;
            RECDcic[6] = 4;
            RECDcic[7] = 4;
            RECDcic[8] = 5;
            RECDcic[9] = 5;
            RECDcic[10] = 6;
            RECDcic[11] = 6;
            RECDcic[12] = 7;
            RECDcic[13] = 8;
            RECDcic[14] = 9;
            RECDcic[15] = 9;
            RECDcic[16] = 9;
            RECDcic[17] = 9;
            RECDcic[18] = 10;
            #endregion

            // The first three bands share 3.5 while band 3 drops to 1.56, so this table is not
            // monotonic at the low end even though it rises steadily from band 3 on.
            ESCD[0] = 3.5;
            ESCD[1] = 3.5;
            ESCD[2] = 3.5;
            ESCD[3] = 1.56;
            ESCD[4] = 2.05;
            ESCD[5] = 2.56;
            ESCD[6] = 2.98;
            ESCD[7] = 3.41;
            ESCD[8] = 3.64;
            ESCD[9] = 4.11;
            ESCD[10] = 5.31;
            ESCD[11] = 6.93;
            ESCD[12] = 7.54;
            ESCD[13] = 8.25;
            ESCD[14] = 9.67;
            ESCD[15] = 10.7;
            ESCD[16] = 11.06;
            ESCD[17] = 13.9;
            ESCD[18] = 15.25;

            // setBWC uses S through 70 - S[k]. For a channel holding one band the log term is 0,
            // so BWC ranges from 70 - 62.1 = 7.9 at bands 5 and 6 to 70 - 43.7 = 26.3 at band 18.
            S[0] = 57.7;
            S[1] = 56.8;
            S[2] = 60.2;
            S[3] = 60.3;
            S[4] = 59.0;
            S[5] = 62.1;
            S[6] = 62.1;
            S[7] = 60.5;
            S[8] = 56.8;
            S[9] = 53.7;
            S[10] = 53.0;
            S[11] = 52.0;
            S[12] = 48.7;
            S[13] = 48.1;
            S[14] = 46.8;
            S[15] = 45.6;
            S[16] = 44.5;
            S[17] = 44.3;
            S[18] = 43.7;

            // Bands 0..2 repeat 18.6, the same equal-first-three pattern as ESCD.
            REDDvalues[0] = 18.6;
            REDDvalues[1] = 18.6;
            REDDvalues[2] = 18.6;
            REDDvalues[3] = 16.2;
            REDDvalues[4] = 14.5;
            REDDvalues[5] = 13.6;
            REDDvalues[6] = 11.7;
            REDDvalues[7] = 10.7;
            REDDvalues[8] = 9.9;
            REDDvalues[9] = 9.5;
            REDDvalues[10] = 9.2;
            REDDvalues[11] = 11.2;
            REDDvalues[12] = 15.9;
            REDDvalues[13] = 17.7;
            REDDvalues[14] = 15.1;
            REDDvalues[15] = 13.4;
            REDDvalues[16] = 12.9;
            REDDvalues[17] = 16.9;
            REDDvalues[18] = 16.9;

            // setBWC compares these values against the channel edges, so changing one here moves
            // that band into a different channel.
            Frequency[0] = 125;
            Frequency[1] = 160;
            Frequency[2] = 200;
            Frequency[3] = 250;
            Frequency[4] = 315;
            Frequency[5] = 400;
            Frequency[6] = 500;
            Frequency[7] = 630;
            Frequency[8] = 800;
            Frequency[9] = 1000;
            Frequency[10] = 1250;
            Frequency[11] = 1600;
            Frequency[12] = 2000;
            Frequency[13] = 2500;
            Frequency[14] = 3150;
            Frequency[15] = 4000;
            Frequency[16] = 5000;
            Frequency[17] = 6300;
            Frequency[18] = 8000;
        }

        #endregion

        #region The reir function 

        /// <summary>
        /// Binaural-loss correction for one band. The level factor is L/15 + 1 clamped to 3..7, and
        /// the asymmetry factor is (50 - |AC - ACother|)/50 clamped to 0..1; the result is half
        /// their product. For example, L = 65 and ACdiff = 20 give 5.33 * 0.6 / 2 = 1.6. With
        /// noOfAids == 0 the value is returned positive. Otherwise it is returned negative and
        /// capped at reir, so adding it to a non-negative gain can never push that gain below zero.
        /// </summary>
        private static double T(int noOfAids, int AC, int ACother, double L, double reir)
        {
            // Taking the absolute value makes the result the same whichever ear is passed as AC
            // and which as ACother.
            int ACdiff = System.Math.Abs(AC - ACother);
            // L/15 + 1 lies inside 3..7 only for L from 30 to 90; below 30 the factor stays 3 and
            // above 90 it stays 7.
            double DEBOR1 = (L / 15.0) + 1;
            DEBOR1 = System.Math.Max(DEBOR1, 3.0);
            DEBOR1 = System.Math.Min(DEBOR1, 7.0);
            // The 50.0 literal forces floating-point division. With integer division every ACdiff
            // from 1 to 50 would truncate the factor to 0.
            double DEACFC = ((50 - ACdiff) / 50.0);
            // ACdiff of 50 or more gives 0, so ears that far apart get no binaural term; ACdiff 0
            // gives the full factor 1.
            DEACFC = System.Math.Max(DEACFC, 0.0);
            DEACFC = System.Math.Min(DEACFC, 1.0);
            // The largest possible value is 7 * 1 / 2 = 3.5 and the smallest is 0.
            double DE2 = DEBOR1 * DEACFC / 2.0;
            // For noOfAids == 0 the reir cap is skipped and the value is returned positive.
            if (noOfAids == 0)
                return DE2;
            // Example: with reir = 1.0 and a raw value of 1.6 the method returns -1.0; with reir =
            // 4.0 it returns -1.6.
            DE2 = System.Math.Min(reir, DEBOR1 * DEACFC / 2.0);
            return -DE2;
        }
        /// <summary>
        /// Insertion gain for band i (0..18, indexes the C1..C15 tables). The same quadratic
        /// surface is evaluated twice, once at level L and once at linL, and the smaller gain is
        /// returned. Each evaluation is floored at 0, raised by 75 % of the air-bone gap AB, then
        /// corrected by T.
        /// </summary>
        public double reir(int i,
                           int HTL,
                           double TFA,
                           double L,
                           double linL,
                           int AB,
                           int AC,
                           int ACother,
                           int noOfAids
            )
        {
            // Each K term is a quadratic in input level L built from three of the fifteen per-band
            // coefficients. K1..K3 shape the dependence on HTL and K4..K5 the dependence on TFA.
            double K1 = C1[i] * System.Math.Pow(L, 2) + C4[i] * L + C7[i];
            // All five K terms depend only on L and band i; K2 later multiplies HTL and K3 is the
            // part of the result that does not depend on HTL or TFA.
            double K2 = C2[i] * System.Math.Pow(L, 2) + C5[i] * L + C8[i];
            double K3 = C3[i] * System.Math.Pow(L, 2) + C6[i] * L + C9[i];
            double K4 = C10[i] * System.Math.Pow(L, 2) + C12[i] * L + C14[i];
            double K5 = C11[i] * System.Math.Pow(L, 2) + C13[i] * L + C15[i];

            // Math.Pow takes double arguments, so HTL squared is computed in double and cannot
            // overflow int.
            double reir1 = K1 * System.Math.Pow(HTL, 2) + K2 * HTL + K3 + K4 * System.Math.Pow(TFA, 2) + K5 * TFA;
            // Negative fitted gain is floored at 0 before the conductive and binaural terms are
            // added. T's cap depends on this value being non-negative.
            reir1 = System.Math.Max(0.0f, reir1);
            // Conductive part of the loss: 0.75 dB of gain per dB of gap, so AB = 20 adds 15 dB.
            reir1 = reir1 + .75 * AB;
            // T's cap uses reir1 after the AB term, so with noOfAids non-zero the binaural
            // reduction can also take back part of the conductive addition, but never more than
            // the running total.
            reir1 = reir1 + T(noOfAids, AC, ACother, L, reir1);
            // From here the same formula is re-evaluated at linL, and that level is also what T
            // receives. The caller's L is not affected because the parameter is passed by value.
            L = linL;
            // K1..K5 are reused, so the first pass's values are overwritten here; reir1 must be
            // complete before this point.
            K1 = C1[i] * System.Math.Pow(L, 2) + C4[i] * L + C7[i];
            K2 = C2[i] * System.Math.Pow(L, 2) + C5[i] * L + C8[i];
            K3 = C3[i] * System.Math.Pow(L, 2) + C6[i] * L + C9[i];
            K4 = C10[i] * System.Math.Pow(L, 2) + C12[i] * L + C14[i];
            K5 = C11[i] * System.Math.Pow(L, 2) + C13[i] * L + C15[i];
            // reir2 uses the same HTL, TFA and AB as reir1; only the level differs.
            double reir2 = K1 * System.Math.Pow(HTL, 2) + K2 * HTL + K3 + K4 * System.Math.Pow(TFA, 2) + K5 * TFA;
            // Floored at 0 like reir1, which keeps T's cap meaningful for the second pass as well.
            reir2 = System.Math.Max(0.0, reir2);
            reir2 = reir2 + .75 * AB;
            // T here sees linL, so its level factor may differ from the first pass: L = 30 gives 3
            // while linL = 75 gives 6.
            reir2 = reir2 + T(noOfAids, AC, ACother, L, reir2);

            // Taking the minimum means whichever of the two levels asks for less gain decides the
            // result.
            return System.Math.Min(reir1, reir2);
        }
        #endregion

        #region The rear function
        /// <summary>
        /// Real-ear aided gain: insertion gain from reir plus the open-ear response row for the
        /// direction/microphone combination. getDirMicOffset only yields rows 0..3 of REURaa.
        /// </summary>
        public double rear(int i,
                           int HTL,
                           double TFA,
                           double L,
                           double linL,
                           int AB,
                           int direction,
                           int mic,
                           int AC,
                           int ACother,
                           int noOfAids)
        {
            // The offset is 0 or 1 for direction 0 and 2 or 3 otherwise; the microphone value
            // chooses within the pair.
            int DirMicOff = getDirMicOffset(direction, mic);
            // The two parts are simply added, with no floor afterwards, so a negative table entry
            // such as -0.7 at band 1 of row 0 can take a reir result of 0 below zero. An i outside
            // 0..18 fails inside reir before REURaa is read.
            double rearResult = reir(i, HTL, TFA, L, linL, AB, AC, ACother, noOfAids) + REURaa[DirMicOff, i];
            return rearResult;
        }
        #endregion

        #region RESR and SSPL messages

        /// <summary>
        /// Fills RESR (maximum output per band) for all 19 bands. limiting == 0 writes 999 as a "no
        /// limit" marker and returns before any table is read. H and AB must each hold at least 19
        /// entries.
        /// </summary>
        public void resr(ref double[] RESR, ref int[] H, ref int[] AB, int channels, int limiting)
        {
            int i = 0;
            // Being locals, these four arrays are not shared between calls; RESR, H and AB are the
            // caller's arrays and are read or written in place.
            double[] pa = new double[MAXCHANNELS];
            double[] pb = new double[MAXCHANNELS];
            double[] qa = new double[MAXCHANNELS];
            double[] qb = new double[MAXCHANNELS];
            // The check comes before RESRconstants and before H or AB are read, so with limiting 0
            // those two arrays are never touched.
            if (limiting == 0)
            {
                for (i = 0; i < MAXCHANNELS; i++)
                    RESR[i] = 999;
                return;
            }
            // The four constant arrays are refilled on every call; they are local and not kept
            // between calls.
            RESRconstants(ref pa, ref pb, ref qa, ref qb);
            // RESGDmm stays 0 for a single channel or limiting == 1; any other value lowers every
            // band by the same amount.
            double RESGDmm = 0;
            // The multichannel reduction applies only when there is more than one channel and
            // limiting is not 1. For 4 channels it is 0.5 * (4 + 23 * log10 4) = 0.5 * (4 + 13.85)
            // = 8.92 dB.
            if (channels == 1 || limiting == 1)
            {
                // 0.0f widens to the double 0 on assignment.
                RESGDmm = 0.0f;
            }
            else
            {
                // For 2 channels this is 0.5 * (4 + 23 * 0.301) = 5.46. A channels value of 0 also
                // reaches this branch; Log10 then returns negative infinity, so every RESR entry
                // becomes positive infinity.
                RESGDmm = (0.5f) * (4.0f + 23.0f * System.Math.Log10(channels));
            }
            // MPO is equal to the maximum of either the level of patient noise driving compression or the value necessary to achieve equal loudness when all bands are limiting.
            for (i = 0; i < MAXCHANNELS; i++)
            {
                // The larger of two straight lines in H, plus 0.875 dB per dB of air-bone gap,
                // less the multichannel reduction. Example at 1000 Hz with H = 60 and AB = 0:
                // max(94.8 + 17.7, 81.2 + 31.5) = 112.7.
                RESR[i] = System.Math.Max(pa[i] + qa[i] * H[i], pb[i] + qb[i] * H[i]) + .875 * AB[i] - RESGDmm;
            }
        }
        /// <summary>
        /// Coupler maximum output: RESR minus the individual RECD. Like resr, limiting == 0 yields
        /// 999 everywhere, and 999 is returned without subtracting RECD.
        /// </summary>
        public void sspl(ref double[] SSPL, ref int[] H, ref int[] AB, int channels, int limiting)
        {
            // This early return repeats resr's own check so that the 999 marker reaches SSPL
            // unchanged; without it SSPL would end as 999 minus RECDindiv.
            if (limiting == 0)
            {
                for (int i = 0; i < MAXCHANNELS; i++)
                    SSPL[i] = 999;
                return;
            }
            // resr writes straight into SSPL, which is then converted in place. RECDindiv is never
            // assigned in this class, so the caller must fill it; otherwise zeros are subtracted.
            resr(ref SSPL, ref H, ref AB, channels, limiting);
            //*** Convert RESR to SSPL. For output and storing only. ***
            for (int i56 = 0; i56 < MAXCHANNELS; i56++)
                SSPL[i56] = SSPL[i56] - RECDindiv[i56];

        }

        /// <summary>
        /// Per-band constants for resr. pa/qa give the intercept and slope of one line in H, and
        /// pb/qb those of the other. Bands 0..3 share values, and so do bands 15..18.
        /// </summary>
        public void RESRconstants(ref double[] pa, ref double[] pb, ref double[] qa, ref double[] qb)
        {
            // Every call writes the same values. The method writes by index and never allocates,
            // so each of the four arrays must already hold at least 19 entries.
            pa[0] = 88.9;
            pb[0] = 61.3;
            qa[0] = 0.25;
            qb[0] = 0.71;
            pa[1] = 88.9;
            pb[1] = 61.3;
            qa[1] = 0.25;
            qb[1] = 0.71;
            pa[2] = 88.9;
            pb[2] = 61.3;
            qa[2] = 0.25;
            qb[2] = 0.71;
            pa[3] = 88.9;
            pb[3] = 61.3;
            qa[3] = 0.25;
            qb[3] = 0.71;
            // Bands 4..6 step pa up by about 1.63 per band, from 88.9 to 93.8, and pb by about
            // 2.97, from 61.3 to 70.2.
            pa[4] = 90.53;
            pb[4] = 64.27;
            qa[4] = 0.258;
            qb[4] = 0.697;
            pa[5] = 92.17;
            pb[5] = 67.23;
            qa[5] = 0.267;
            qb[5] = 0.683;
            pa[6] = 93.8;
            pb[6] = 70.2;
            qa[6] = 0.275;
            qb[6] = 0.67;
            pa[7] = 94.07;
            pb[7] = 73.2;
            qa[7] = 0.28;
            qb[7] = 0.63;
            pa[8] = 94.41;
            pb[8] = 76.87;
            qa[8] = 0.287;
            qb[8] = 0.582;
            // At band 9 (1000 Hz) the two lines meet at H = (94.8 - 81.2) / (0.525 - 0.295) =
            // 59.1; below that the pa/qa line gives the larger value in resr, above it the pb/qb
            // line.
            pa[9] = 94.8;
            pb[9] = 81.2;
            qa[9] = 0.295;
            qb[9] = 0.525;
            //1250 Hz
            pa[10] = 95.75;
            pb[10] = 81.91;
            qa[10] = 0.288;
            qb[10] = 0.522;
            //1600 Hz
            pa[11] = 96.98;
            pb[11] = 82.84;
            qa[11] = 0.28;
            qb[11] = 0.519;
            //2000 Hz
            pa[12] = 98.4;
            pb[12] = 83.9;
            qa[12] = 0.27;
            qb[12] = 0.515;
            pa[13] = 98.72;
            pb[13] = 83.93;
            qa[13] = 0.262;
            qb[13] = 0.512;
            pa[14] = 99.1;
            pb[14] = 83.95;
            qa[14] = 0.26;
            qb[14] = 0.51;

            // Bands 15..18 all use 99.6, 84, 0.24 and 0.505, but each band has its own slot, so
            // changing one band does not change the others.
            pa[15] = 99.6;
            pb[15] = 84;
            qa[15] = 0.24;
            qb[15] = 0.505;

            pa[16] = 99.6;
            pb[16] = 84;
            qa[16] = 0.24;
            qb[16] = 0.505;
            pa[17] = 99.6;
            pb[17] = 84;
            qa[17] = 0.24;
            qb[17] = 0.505;
            pa[18] = 99.6;
            pb[18] = 84;
            qa[18] = 0.24;
            qb[18] = 0.505;

        }

        #endregion

        #region Age Index Method

        /// <summary>
        /// Maps age onto one of six consecutive ranges, indexed 0..5, with boundaries at 300, 600,
        /// 10000, 20000 and 50000. A negative age returns -1, which is not a valid index into any
        /// table here.
        /// </summary>
        public int ageIndex(long age)
        {
            // The ranges are inclusive at both ends and leave no gaps, so each non-negative age
            // maps to exactly one index; for example 450 gives 1 and 20000 gives 3.
            if (age >= 0 && age <= 300)
                return 0;
            else if (age >= 301 && age <= 600)
                return 1;
            else if (age >= 601 && age <= 10000)
                return 2;
            else if (age >= 10001 && age <= 20000)
                return 3;
            else if (age >= 20001 && age <= 50000)
                return 4;
            else if (age >= 50001)
                return 5;
            else
                return -1;
        }

        #endregion

        #region RECD Time
        /// <summary>
        /// Row index for REURaa and the MLE middle dimension: 0 or 1 for direction 0 and 2 or 3
        /// otherwise. mic == 0 picks the even row and any other mic value the odd one.
        /// </summary>
        public int getDirMicOffset(int direction, int mic)
        {
            int DirMicOff;
            // direction is compared only with 0, so 1, 2 or -1 all take the else branch.
            if (direction == 0) //* 1 front
            {
                // mic is likewise compared only with 0.
                if (mic == 0) //*omnidirectional
                    DirMicOff = 0;
                else
                    DirMicOff = 1;
            }
            else
            {
                if (mic == 0)
                    DirMicOff = 2;
                else
                    DirMicOff = 3;
            }
            // The result is always 0..3, a valid first index for REURaa and a valid second index
            // for MLE.
            return DirMicOff;
        }
        /// <summary>
        /// Mean over bands 3..17 (250 Hz to 6300 Hz), divided by the fixed count 15; a 999 marker
        /// in any of these bands is averaged in as is. min and max are seeded from AC[3] and then
        /// scanned over 4..17, so bands 0..2 and 18 never take part. The return value is always 0.
        /// </summary>
        public int meanMaxMin(ref double mean, ref int max, ref int min, ref int[] AC)
        {
            // mean is reset here, so whatever the caller's variable held before is discarded.
            mean = 0;
            // Seeding both from AC[3] lets the min and max loops start at 4 without leaving band 3
            // out.
            max = min = AC[3];
            // AC must hold at least 18 entries. The int values are added to the double mean, so
            // the division below is not integer division.
            for (int i56 = 3; i56 < 18; i56++)
                mean = mean + AC[i56];
            // 15 is the count of bands 3..17, so changing the loop bounds means changing this
            // divisor too. Example: AC[3..17] all 40 gives 600 / 15 = 40.
            mean = mean / 15;
            for (int i56 = 4; i56 < 18; i56++)
            {
                // The int overloads of Min and Max are used, so min and max stay integers.
                min = System.Math.Min(min, AC[i56]);
            }
            for (int i56 = 4; i56 < 18; i56++)
            {
                max = System.Math.Max(max, AC[i56]);
            }
            return 0;
        }
        /// <summary>
        /// Exchange sort ascending over list[1]..list[size-1]; list[0] is not compared or moved. A
        /// size of 2 or less leaves the list unchanged.
        /// </summary>
        public void sort(ref double[] list, int size)
        {
            int i, j;
            double temp;

            // Each outer pass i leaves the smallest remaining value at list[i]. With size 5 and
            // list {9, 4, 1, 3, 2} the result is {9, 1, 2, 3, 4}.
            for (i = 1; i < (size - 1); i++)
            {
                for (j = i + 1; j < size; j++)
                {
                    // The strict greater-than means equal values are never swapped.
                    if (list[i] > list[j])
                    {
                        // temp holds list[j] while the two slots exchange values.
                        temp = list[j];
                        list[j] = list[i];
                        list[i] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Per-band compression threshold written to uCT. A band flagged in calc takes the wideband
        /// WBCT minus its bandwidth correction. Otherwise the band's own CT is reduced by BWC when
        /// bandWidth == 0, or by the fixed CF (4) when it is not. Selections 2 and 3 also subtract
        /// the MLE row for aidType (0..3) and the direction/microphone offset.
        /// </summary>
        public void calcUCT(ref bool[] calc, ref double[] CT, int WBCT, int bandWidth, int selection, int aidType, int mic, int direction)
        {
            int i;

            // Computed once before the loop, since direction and mic are the same for every band.
            int DirMicOff = getDirMicOffset(direction, mic);
            // calc[i] is tested first, so a flagged band ignores bandWidth, selection and MLE
            // altogether.
            for (i = 0; i < MAXCHANNELS; i++)
            {
                // calc, CT and BWC must each have 19 entries. setBWC must run first, or BWC is
                // still all zeros.
                if (calc[i])
                {
                    // Example: WBCT 50 and BWC 11.53 give 38.47.
                    uCT[i] = WBCT - BWC[i];
                }
                else if (bandWidth == 0)
                {
                    // selection values other than 2 and 3 leave the MLE term out entirely.
                    if (selection == 2 || selection == 3)
                    {
                        uCT[i] = CT[i] - BWC[i] - MLE[aidType, DirMicOff, i];
                    }
                    else
                    {
                        uCT[i] = CT[i] - BWC[i];
                    }
                }
                else
                {
                    if (selection == 2 || selection == 3)
                    {
                        // Example: CT 55, MLE 5 and CF 4 give 46.
                        uCT[i] = CT[i] - MLE[aidType, DirMicOff, i] - CF;
                    }
                    else
                    {
                        // The int CF is subtracted as 4 from every band, whatever the band's own
                        // width.
                        uCT[i] = CT[i] - CF;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the bandwidth correction per band from the channel crossover frequencies.
        /// FC[1]..FC[channels-1] are the inner edges, f[0] is fixed at 0, and the top edge becomes
        /// 10000 Hz. A band k belongs to channel i when f[i-1] &lt;= Frequency[k] &lt; f[i].
        /// </summary>
        public void setBWC(int channels, ref double[] FC)
        {
            // f has MAXCHANNELS + 1 slots so that f[channels] exists even for 19 channels.
            double[] f = new double[MAXCHANNELS + 1];
            int i, k, l;
            f[0] = 0;
            // With one channel no inner edge is copied, so the single channel spans 0 to 10000 Hz
            // and covers all 19 bands; l becomes 19, and band 9 gets 70 - 53.7 - 12.79 = 3.51.
            if (channels != 1)
            {
                for (i = 1; i < channels; i++)
                {
                    // FC[0] is never read, so FC needs at least channels entries and slot 0 may
                    // hold anything.
                    f[i] = FC[i];
                }

            }
            // The 10000 Hz top edge is written for up to MAXCHANNELS channels, so the last
            // channel always closes above the highest band.
            if (channels <= MAXCHANNELS)
            {
                f[channels] = 10000;
            }
            // Edges are half-open ranges, so a band whose frequency equals an edge goes to the
            // upper channel. With 2 channels and FC[1] = 1000, channel 1 takes bands 0..8 (l = 9)
            // and channel 2 bands 9..18 (l = 10), so band 9 gets 70 - 53.7 - 10 = 6.3.
            for (i = 1; i <= channels; i++)
            {
                // The first pass counts the bands in the channel. The count sets the 10*log10(l)
                // term, so it must be complete before any BWC value is written.
                l = 0;
                // l counts matches with the same test the write loop uses, so l is at least 1
                // whenever a BWC value is written, and Log10(0) never reaches BWC.
                for (k = 0; k < MAXCHANNELS; k++)
                {
                    if ((f[i - 1] <= Frequency[k]) && (f[i] > Frequency[k]))
                    {
                        l++;
                    }
                }
                // The second pass revisits all 19 bands and writes only those inside the current
                // channel's range.
                for (k = 0; k < MAXCHANNELS; k++)
                {
                    if ((f[i - 1] <= Frequency[k]) && (f[i] > Frequency[k]))
                    {
                        // Example: band 9 (S = 53.7) sharing a channel with two other bands gives
                        // 70 - 53.7 - 10*log10(3) = 70 - 53.7 - 4.77 = 11.53. uCT then becomes 52
                        // - 11.53 = 40.47. A band no channel covers keeps its previous BWC and
                        // uCT.
                        BWC[k] = 70 - S[k] - (10.0f * System.Math.Log10(l));
                        // The 52 here is fixed; a later calcUCT call overwrites every uCT entry
                        // with its own result.
                        uCT[k] = 52 - BWC[k];
                    }
                }

            }
        }
        /// <summary>
        /// Expands nine measured thresholds into 19 third-octave bands, for bone conduction (H),
        /// this ear's air conduction (ACall) and the other ear's (ACotherAll). It then derives the
        /// air-bone gap AB. Index 0 fills bands 0..3, 1 band 6, 2 band 9, 4 band 12, 6 band 15, 7
        /// band 17 and 8 band 18. Indices 3 and 5 are optional intermediate points, and 999 marks a
        /// value that was not measured.
        /// </summary>
        public void convertAC_BC(ref int[] H, ref int[] AB, ref int[] ACall, ref int[] ACotherAll, ref int[] AC, ref int[] BC, ref int[] ACother)
        {
            // BC, AC and ACother hold nine entries, index 0..8; H, AB, ACall and ACotherAll need
            // 19.
            if (BC[0] == 999)
                H[0] = H[1] = H[2] = H[3] = 999;
            else
                H[0] = H[1] = H[2] = H[3] = BC[0];

            // BC[1] maps straight to band 6 (500 Hz), the upper end of the first interpolation
            // span.
            H[6] = BC[1];
            // Bands 4 and 5 are interpolated only when BC[0] was measured; otherwise they take 999
            // like bands 0..3 instead of blending with it.
            if (BC[0] != 999)
            {
                // The gap bands take one-third steps with integer division, which truncates. For
                // example, H[3] = 30 and H[6] = 50 give H[4] = 110/3 = 36 and H[5] = 130/3 = 43.
                H[4] = (2 * H[3] + H[6]) / 3;
                H[5] = (H[3] + 2 * H[6]) / 3;
            }
            else
                H[4] = H[5] = 999;
            // BC[2] goes to band 9 (1000 Hz).
            H[9] = BC[2];
            // Bands 7 and 8 are always thirds between bands 6 and 9, with no optional point
            // between them. Example: H[6] = 40 and H[9] = 55 give 135 / 3 = 45 and 150 / 3 = 50.
            H[7] = (2 * H[6] + H[9]) / 3;
            H[8] = (H[6] + 2 * H[9]) / 3;
            // BC[4] goes to band 12 (2000 Hz). BC[3] never gets a band of its own; it is only
            // blended into bands 10 and 11.
            H[12] = BC[4];
            // BC[3] equal to 999 means no intermediate point, and the thirds rule is used as for
            // bands 7 and 8.
            if (BC[3] == 999)
            {
                H[10] = (2 * H[9] + H[12]) / 3;
                H[11] = (H[9] + 2 * H[12]) / 3;
            }
            else
            {
                // When the intermediate point exists, the two neighbours are weighted 0.47/0.53
                // and 0.83/0.17 instead of in thirds. The cast truncates toward zero, so 0.47*40 +
                // 0.53*50 = 45.3 becomes 45.
                H[10] = (int)(0.47 * H[9] + 0.53 * BC[3]);
                // Example: BC[3] = 50 and H[12] = 60 give 41.5 + 10.2 = 51.7, truncated to 51.
                H[11] = (int)(0.83 * BC[3] + 0.17 * H[12]);
            }
            // BC[6] goes to band 15 (4000 Hz).
            H[15] = BC[6];			 // fill in 4th and 3rd octave bands
            // The same pattern as bands 10 and 11, now between bands 12 and 15, with BC[5] as the
            // optional point.
            if (BC[5] == 999)
            {
                H[13] = (2 * H[12] + H[15]) / 3;  //for gain at 3kHz
                H[14] = (H[12] + 2 * H[15]) / 3;   // for gain at 4kHz
            }
            else
            {
                H[13] = (int)(0.47 * H[12] + 0.53 * BC[5]);           // for gain 3kHz
                H[14] = (int)(0.83 * BC[5] + 0.17 * H[15]);       //  for gain at 4kHz
            }
            // For the top bands, if neither of the two highest values was measured, all three
            // bands become 999. If only index 7 exists, band 17 takes it, band 16 is blended from
            // bands 15 and 17, and band 18 stays 999.
            if (BC[8] == 999)
            {
                // Without BC[8] band 18 has no value; whether band 17 gets one depends on BC[7].
                if (BC[7] == 999)
                { 	// if only one bc measured for high frequency
                    H[16] = H[17] = H[18] = 999;
                }
                else
                {				// if second bc measured for high frequency
                    // BC[7] lands on band 17 (6300 Hz) only in this branch; when BC[8] exists it
                    // is blended into bands 16 and 17 instead.
                    H[17] = BC[7];
                    // H[17] equals BC[7] here. Example: H[15] = 50 and H[17] = 60 give 23.5 + 31.8
                    // = 55.3, stored as 55.
                    H[16] = (int)(0.47 * H[15] + 0.53 * H[17]);
                    H[18] = 999;
                }
            }
            else
            {
                // BC[8] goes to band 18 (8000 Hz).
                H[18] = BC[8];
                if (BC[7] == 999)
                {
                    // Without BC[7], bands 16 and 17 are thirds between bands 15 and 18.
                    H[16] = (2 * H[15] + H[18]) / 3;
                    H[17] = (H[15] + 2 * H[18]) / 3;
                }
                else
                {
                    // With both values present, band 16 blends band 15 with BC[7] and band 17
                    // blends BC[7] with band 18.
                    H[16] = (int)(0.47 * H[15] + 0.53 * BC[7]);
                    H[17] = (int)(0.83 * BC[7] + 0.17 * H[18]);
                }
            }
            // ACall is expanded by the same rules, step for step, and ACotherAll below again, so a
            // change to any band rule has to be made in all three copies to keep them consistent.
            if (AC[0] == 999)
                ACall[0] = ACall[1] = ACall[2] = ACall[3] = 999;
            else
                ACall[0] = ACall[1] = ACall[2] = ACall[3] = AC[0];

            // AC[1] goes to band 6 exactly as BC[1] does for H.
            ACall[6] = AC[1];
            //The condition 'H[i] == 999 && ACall[i] != 999'
            //can actually happen if the user move the BC slider from -10 to 125dBHL
            //before any AC slider as been moved.
            if (AC[0] != 999)
            {
                ACall[4] = (2 * ACall[3] + ACall[6]) / 3;
                ACall[5] = (ACall[3] + 2 * ACall[6]) / 3;
            }
            else
                ACall[4] = ACall[5] = 999;
            ACall[9] = AC[2];
            ACall[7] = (2 * ACall[6] + ACall[9]) / 3;
            ACall[8] = (ACall[6] + 2 * ACall[9]) / 3;
            ACall[12] = AC[4];
            if (AC[3] == 999)
            {
                ACall[10] = (2 * ACall[9] + ACall[12]) / 3;
                ACall[11] = (ACall[9] + 2 * ACall[12]) / 3;
            }
            else
            {
                ACall[10] = (int)(0.47 * ACall[9] + 0.53 * AC[3]);
                ACall[11] = (int)(0.83 * AC[3] + 0.17 * ACall[12]);
            }
            ACall[15] = AC[6];			 // fill in 4th octave bands
            if (AC[5] == 999)
            {
                ACall[13] = (2 * ACall[12] + ACall[15]) / 3;  //for gain at 3kHz
                ACall[14] = (ACall[12] + 2 * ACall[15]) / 3;   // for gain at 4kHz
            }
            else
            {
                ACall[13] = (int)(0.47 * ACall[12] + 0.53 * AC[5]);           // for gain 3kHz
                ACall[14] = (int)(0.83 * AC[5] + 0.17 * ACall[15]);       //  for gain at 4kHz
            }
            // The top bands follow the BC rules: with neither AC[7] nor AC[8], all three become
            // 999, and the gap loop below then sets AB to 0 there.
            if (AC[8] == 999)
            {
                if (AC[7] == 999)
                {
                    ACall[16] = ACall[17] = ACall[18] = 999;
                }
                else
                {
                    ACall[17] = AC[7];
                    ACall[16] = (int)(0.47 * ACall[15] + 0.53 * ACall[17]);
                    ACall[18] = 999;
                }
            }
            else
            {
                ACall[18] = AC[8];
                if (AC[7] == 999)
                {
                    ACall[16] = (2 * ACall[15] + ACall[18]) / 3;
                    ACall[17] = (ACall[15] + 2 * ACall[18]) / 3;
                }
                else
                {
                    ACall[16] = (int)(0.47 * ACall[15] + 0.53 * AC[7]);
                    ACall[17] = (int)(0.83 * AC[7] + 0.17 * ACall[18]);
                }
            }
            // Set the airbone gap data for compression systems like NL1 based systems.
            for (int i56 = 0; i56 < MAXCHANNELS; i56++)
            {
                // A band with either threshold missing gets a gap of 0, so 999 never reaches the
                // gain or output formulas through AB.
                if ((H[i56] == 999) || (ACall[i56] == 999))
                    AB[i56] = 0;
                else
                    AB[i56] = ACall[i56] - H[i56];
            }

            // Idem for the other ear
            if (ACother[0] == 999)
                ACotherAll[0] = ACotherAll[1] = ACotherAll[2] = ACotherAll[3] = 999;
            else
                ACotherAll[0] = ACotherAll[1] = ACotherAll[2] = ACotherAll[3] = ACother[0];

            // ACotherAll gets the same expansion, but no gap is derived from it; only this ear's
            // AB is computed.
            ACotherAll[6] = ACother[1];
            if (ACother[0] != 999)
            {
                ACotherAll[4] = (2 * ACotherAll[3] + ACotherAll[6]) / 3;
                ACotherAll[5] = (ACotherAll[3] + 2 * ACotherAll[6]) / 3;
            }
            else
                ACotherAll[4] = ACotherAll[5] = 999;
            ACotherAll[9] = ACother[2];
            ACotherAll[7] = (2 * ACotherAll[6] + ACotherAll[9]) / 3;
            ACotherAll[8] = (ACotherAll[6] + 2 * ACotherAll[9]) / 3;
            ACotherAll[12] = ACother[4];
            if (ACother[3] == 999)
            {
                ACotherAll[10] = (2 * ACotherAll[9] + ACotherAll[12]) / 3;
                ACotherAll[11] = (ACotherAll[9] + 2 * ACotherAll[12]) / 3;
            }
            else
            {
                ACotherAll[10] = (int)(0.47 * ACotherAll[9] + 0.53 * ACother[3]);
                ACotherAll[11] = (int)(0.83 * ACother[3] + 0.17 * ACotherAll[12]);
            }
            ACotherAll[15] = ACother[6];			 // fill in 4th octave bands
            if (ACother[5] == 999)
            {
                ACotherAll[13] = (2 * ACotherAll[12] + ACotherAll[15]) / 3;  //for gain at 3kHz
                ACotherAll[14] = (ACotherAll[12] + 2 * ACotherAll[15]) / 3;   // for gain at 4kHz
            }
            else
            {
                ACotherAll[13] = (int)(0.47 * ACotherAll[12] + 0.53 * ACother[5]);           // for gain 3kHz
                ACotherAll[14] = (int)(0.83 * ACother[5] + 0.17 * ACotherAll[15]);       //  for gain at 4kHz
            }
            if (ACother[8] == 999)
            {
                if (ACother[7] == 999)
                {
                    ACotherAll[16] = ACotherAll[17] = ACotherAll[18] = 999;
                }
                else
                {
                    ACotherAll[17] = ACother[7];
                    ACotherAll[16] = (int)(0.47 * ACotherAll[15] + 0.53 * ACotherAll[17]);
                    ACotherAll[18] = 999;
                }
            }
            else
            {
                ACotherAll[18] = ACother[8];
                if (ACother[7] == 999)
                {
                    ACotherAll[16] = (2 * ACotherAll[15] + ACotherAll[18]) / 3;
                    ACotherAll[17] = (ACotherAll[15] + 2 * ACotherAll[18]) / 3;
                }
                else
                {
                    ACotherAll[16] = (int)(0.47 * ACotherAll[15] + 0.53 * ACother[7]);
                    ACotherAll[17] = (int)(0.83 * ACother[7] + 0.17 * ACotherAll[18]);
                }
            }
        }
        /// <summary>
        /// Chooses the RECD applied to targets. measType 2 takes the individual RECD as is. Any
        /// other value adds the vent row (vent 0..5, row 0 adds nothing), and aidType 3 also adds
        /// the tubing row (tubing 0..7, row 7 adds nothing).
        /// </summary>
        public void getRECDuse(ref double[] RECD, int measType, int aidType, int vent, int tubing)
        {
            // measType 2 ignores vent, tubing and aidType, so they need not be valid indices in
            // that case.
            if (measType == 2)
            {
                // A plain copy, so the result is all zeros if RECDindiv has not been filled.
                for (int i = 0; i < MAXCHANNELS; i++)
                {
                    RECD[i] = RECDindiv[i];
                }
            }
            else
            {
                for (int i = 0; i < MAXCHANNELS; i++)
                {
                    // The aidType test sits inside the loop but its value does not change, so
                    // every band takes the same branch.
                    if (aidType != 3)
                    {
                        // vent outside 0..5 throws IndexOutOfRangeException. Example: RECDindiv[0]
                        // = 10 with vent 3 gives 10 - 17 = -7.
                        RECD[i] = RECDindiv[i] + Ventout[vent, i];
                    }
                    else
                    {
                        // Example: RECDindiv[17] = 10 with vent 0 and tubing 6 gives 10 + 0 - 24 =
                        // -14.
                        RECD[i] = RECDindiv[i] + Ventout[vent, i] + Tubing[tubing, i];
                    }
                }
            }
        }
        #endregion
        #region Dispose Method

        /******************************************************************/
        public void Dispose()
        {
            // After Dispose every table is null, so any further call on this instance throws
            // NullReferenceException.
            BWC = null;
            // Setting a field to null does not alter the array itself, so an array a caller
            // already holds, such as uCT read earlier, keeps its contents.
            ESCD = null;
            MLE = null;
            RECDindiv = null;
            RECDvalues = null;
            RECDcic = null;
            REDDindiv = null;
            REDDvalues = null;
            REURaa = null;
            REURindiv = null;
            REURvalues = null;
            S = null;
            Tubing = null;
            uCT = null;
            Ventout = null;
            VentIn = null;
            C1 = null;
            C2 = null;
            C3 = null;
            C4 = null;
            C5 = null;
            C6 = null;
            C7 = null;
            C8 = null;
            C9 = null;
            C10 = null;
            C11 = null;
            C12 = null;
            C13 = null;
            C14 = null;
            C15 = null;
            // CF and the constants keep their values, since only array fields are set to null;
            // calling Dispose a second time just assigns null again.
            F = null;
            Frequency = null;
        }

        #endregion
    }
}

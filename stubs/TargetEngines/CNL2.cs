// Stand-in for the NAL-NL2 engine (the third-party NAL-NL2 library, CNL2), which is not among the
// parts; the SDK's NL2 wrapper (NalNonLinear2) calls it. Without the NL2 network weights and NL2-only
// tables, it works on the SDK's managed NAL-NL1 engine (NL1DLL): its NL2 answers are the NL1
// formula's (see the class remarks).
using System;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Zenrovio.Dormerex.Audiology.NL2Wrapper
{
	/// <summary>
	/// The NAL-NL2 engine state and per-band routines behind NalNonLinear2. Every array is indexed
	/// by the 19 third-octave bands (125 Hz = 0 ... 8000 Hz = 18) unless it is a 9-point array,
	/// which uses the NAL audiogram points 250, 500, 1000, 1500, 2000, 3000, 4000, 6000 and
	/// 8000 Hz. 999 in any point marks a threshold that was not measured.
	/// </summary>
	/// <remarks>
	/// The NL2 network weights and the NL2-only correction tables are not shipped with this
	/// program. The engine is therefore joined to the managed NAL-NL1 engine
	/// (TargetGeneration.NL1DLL): the tables both formulas share (band frequencies, speech
	/// spectrum, bandwidth and compression threshold corrections, microphone location effects,
	/// REUR, REDD, vent and tubing rows, age RECD) are the NL1 tables, the insertion gain is the
	/// NL1 gain formula, and the output limits are the NL1 limits. The NL2 rows that have no NL1
	/// counterpart (thin tube and RITC tubing, closed vent) take the nearest row, and the
	/// HA1-to-HA2 and mould-to-foam differences, for which no data is shipped, are zero.
	/// </remarks>
	public class CNL2
	{
		private const int MAXCHANNELS = 19;

		/// <summary>
		/// Date of birth that marks a baby, whose RECD is the youngest age row.
		/// </summary>
		private const int BABY_DATE_OF_BIRTH = 99990101;

		/// <summary>
		/// Input level (dB SPL) at which the linear insertion gain is taken.
		/// </summary>
		private const double LINEAR_INPUT_LEVEL = 65.0;

		/// <summary>
		/// Level (dB SPL) of the speech spectrum S, and the levels of the speech table rows.
		/// </summary>
		private const double SPEECH_SPECTRUM_LEVEL = 70.0;
		private const double FIRST_SPEECH_LEVEL = 40.0;
		private const double SPEECH_LEVEL_STEP = 10.0;
		private const int SPEECH_LEVELS = 7;

		/// <summary>
		/// NL2 tubing row -> NL1 tubing row. NL2 orders the rows LIBBY4, LIBBY3, No13, THIN, RITC,
		/// NONE, CFA2, CFA3, sixC5, sixC10; NL1 orders them LIBBY4, LIBBY3, CFA2, CFA3, No13,
		/// sixC5, sixC10, NONE. THIN and RITC have no NL1 row and take the NONE row.
		/// </summary>
		private static readonly int[] TubingRowInNL1 = { 0, 1, 4, 7, 7, 7, 2, 3, 5, 6 };

		/// <summary>
		/// NL2 vent row -> NL1 vent row. NL2 orders the rows TIGHT, OCCLUDED, CLOSED, MM1, MM2,
		/// MM3, OPEN; NL1 has no CLOSED row, which takes the OCCLUDED row.
		/// </summary>
		private static readonly int[] VentRowInNL1 = { 0, 1, 1, 2, 3, 4, 5 };

		/// <summary>
		/// One-third-octave band importance of the speech intelligibility index (ANSI S3.5-1997,
		/// 160 Hz to 8 kHz); the 125 Hz band carries none.
		/// </summary>
		private static readonly double[] BandImportance =
		{
			0.0, 0.0083, 0.0095, 0.0150, 0.0289, 0.0440, 0.0578, 0.0653, 0.0711, 0.0818,
			0.0844, 0.0882, 0.0898, 0.0868, 0.0844, 0.0771, 0.0527, 0.0364, 0.0185
		};

		private readonly TargetGeneration.NL1DLL nl1 = new TargetGeneration.NL1DLL();

		public CNL2()
		{
			Tubing = new double[TubingRowInNL1.Length, MAXCHANNELS];
			for (int row = 0; row < TubingRowInNL1.Length; row++)
				for (int m = 0; m < MAXCHANNELS; m++)
					Tubing[row, m] = nl1.Tubing[TubingRowInNL1[row], m];

			VentOut = new double[VentRowInNL1.Length, MAXCHANNELS];
			VentIn = new double[VentRowInNL1.Length, MAXCHANNELS];
			for (int row = 0; row < VentRowInNL1.Length; row++)
			{
				for (int m = 0; m < MAXCHANNELS; m++)
				{
					VentOut[row, m] = nl1.Ventout[VentRowInNL1[row], m];
					VentIn[row, m] = nl1.VentIn[VentRowInNL1[row], m];
				}
			}

			// The minimum audible field is the default REDD less the front, omnidirectional
			// open-ear response.
			MAF = new double[MAXCHANNELS];
			for (int m = 0; m < MAXCHANNELS; m++)
				MAF[m] = nl1.REDDvalues[m] - nl1.REURaa[0, m];

			// Row s holds the speech spectrum at FIRST_SPEECH_LEVEL + s * SPEECH_LEVEL_STEP dB.
			speech = new double[SPEECH_LEVELS, MAXCHANNELS];
			for (int s = 0; s < SPEECH_LEVELS; s++)
				for (int m = 0; m < MAXCHANNELS; m++)
					speech[s, m] = nl1.S[m] + FIRST_SPEECH_LEVEL + s * SPEECH_LEVEL_STEP - SPEECH_SPECTRUM_LEVEL;

			I = (double[])BandImportance.Clone();
		}

		#region Tables

		public int[] Frequency { get { return nl1.Frequency; } }
		public int CF { get { return nl1.CF; } }
		public double[] BWC { get { return nl1.BWC; } }
		public double[] uCT { get { return nl1.uCT; } }
		public double[] S { get { return nl1.S; } }
		public double[] ESCD { get { return nl1.ESCD; } }
		public double[] REDDvalues { get { return nl1.REDDvalues; } }
		public double[, ,] MLE { get { return nl1.MLE; } }
		public double[, ,] REURvalues { get { return nl1.REURvalues; } }

		public double[,] Tubing;
		public double[,] VentOut;
		public double[,] VentIn;
		public double[] MAF;
		public double[,] speech;
		public double[] I;

		/// <summary>
		/// Coupler difference between the HA1 and HA2 couplers, and RECD difference between an
		/// ear mould and a foam tip; no data is shipped for either.
		/// </summary>
		public double[] HA1_HA2 = new double[MAXCHANNELS];
		public double[] MoldFoam = new double[MAXCHANNELS];

		/// <summary>
		/// Individual ear data set through the wrapper; zero until set.
		/// </summary>
		public double[] RECDh_indiv = new double[MAXCHANNELS];
		public double[] RECDt_indiv = new double[MAXCHANNELS];
		public double[] REDDindiv = new double[MAXCHANNELS];
		public double[] REURindiv = new double[MAXCHANNELS];

		#endregion

		#region Client settings

		public int nAdultChild;
		public int nExperience;
		public int nCompSpeed;
		public int nTonal;
		public int nGender;
		public bool calcOnly;

		#endregion

		#region Network data

		public double[] inputBias, hiddenBias, outputBias;
		public double[] inputWeights, hiddenWeights, outputWeights;
		public double[] inputBiasCR, hiddenBiasCR, outputBiasCR;
		public double[] inputWeightsCR, hiddenWeightsCR, outputWeightsCR;
		public double iB_Rows, hB_Rows, oB_Rows;
		public double iW_Rows, iW_Cols, hW_Rows, hW_Cols, oW_Rows, oW_Cols;
		public double iB_RowsCR, hB_RowsCR, oB_RowsCR;
		public double iW_RowsCR, iW_ColsCR, hW_RowsCR, hW_ColsCR, oW_RowsCR, oW_ColsCR;

		/// <summary>
		/// Reads a bias vector from the embedded resource NL2.{id}.bin: its row count, then the
		/// values, as little-endian doubles. The resources are not part of this program, so a
		/// missing one throws MissingManifestResourceException.
		/// </summary>
		public void ExtractBinResource(int id, double[] data, ref double rows)
		{
			using (BinaryReader reader = OpenBinResource(id))
			{
				rows = reader.ReadDouble();
				for (int i = 0; i < (int)rows; i++)
					data[i] = reader.ReadDouble();
			}
		}

		/// <summary>
		/// Reads a weight matrix from the embedded resource NL2.{id}.bin: its row and column
		/// counts, then the values column after column, as little-endian doubles.
		/// </summary>
		public void ExtractBinResource2(int id, double[] data, ref double rows, ref double cols)
		{
			using (BinaryReader reader = OpenBinResource(id))
			{
				rows = reader.ReadDouble();
				cols = reader.ReadDouble();
				for (int i = 0; i < (int)rows * (int)cols; i++)
					data[i] = reader.ReadDouble();
			}
		}

		private static BinaryReader OpenBinResource(int id)
		{
			string name = "NL2." + id + ".bin";
			Assembly assembly = typeof(CNL2).Assembly;
			foreach (string resource in assembly.GetManifestResourceNames())
			{
				if (resource.EndsWith(name, StringComparison.Ordinal))
					return new BinaryReader(assembly.GetManifestResourceStream(resource));
			}
			throw new MissingManifestResourceException("The NAL-NL2 network resource " + name + " is not part of this program.");
		}

		/// <summary>
		/// Hyperbolic tangent sigmoid transfer function: 2 / (1 + e^(-2n)) - 1.
		/// </summary>
		public double tansigLocal(double n)
		{
			return 2.0 / (1.0 + Math.Exp(-2.0 * n)) - 1.0;
		}

		#endregion

		#region Dates and ages

		/// <summary>
		/// Fills date with today's day, month and year, in that order.
		/// </summary>
		public void getCurrentDate(int[] date)
		{
			DateTime today = DateTime.Today;
			date[0] = today.Day;
			date[1] = today.Month;
			date[2] = today.Year;
		}

		public int daysInMonth(int month, int year)
		{
			switch (month)
			{
				case 2:
					return DateTime.IsLeapYear(year) ? 29 : 28;
				case 4:
				case 6:
				case 9:
				case 11:
					return 30;
				default:
					return 31;
			}
		}

		/// <summary>
		/// Age band (0..5) of the tables for a date and a date of birth, both packed as yyyymmdd;
		/// the band is found from their difference.
		/// </summary>
		public int ageIndex(int date, int dateOfBirth)
		{
			return nl1.ageIndex((long)date - dateOfBirth);
		}

		/// <summary>
		/// 0 for a child (under 18 years at date), 1 for an adult.
		/// </summary>
		public int ageIndex2(int date, int dateOfBirth)
		{
			return ageMonths(date, dateOfBirth) < 18 * 12 ? 0 : 1;
		}

		/// <summary>
		/// Whole months from dateOfBirth to date, both packed as yyyymmdd.
		/// </summary>
		public int ageMonths(int date, int dateOfBirth)
		{
			int months = (date / 10000 - dateOfBirth / 10000) * 12 + ((date / 100) % 100 - (dateOfBirth / 100) % 100);
			if (date % 100 < dateOfBirth % 100)
				months--;
			return months;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Rounds to the nearest whole number, halves away from zero.
		/// </summary>
		public int round(double d)
		{
			return (int)Math.Round(d, MidpointRounding.AwayFromZero);
		}

		public int getDirMicOffset(int direction, int mic)
		{
			return nl1.getDirMicOffset(direction, mic);
		}

		/// <summary>
		/// Sorts list[1]..list[size-1] ascending; list[0] stays where it is.
		/// </summary>
		public void sort(double[] list, int size)
		{
			nl1.sort(ref list, size);
		}

		/// <summary>
		/// Mean of bands 3..17 (250 Hz to 6300 Hz) over the fixed count 15, and the smallest and
		/// largest of bands 3..17.
		/// </summary>
		public void meanMaxMin(ref double mean, ref double max, ref double min, double[] AC)
		{
			mean = 0.0;
			max = min = AC[3];
			for (int i = 3; i < 18; i++)
				mean = mean + AC[i];
			mean = mean / 15.0;
			for (int i = 4; i < 18; i++)
			{
				min = Math.Min(min, AC[i]);
				max = Math.Max(max, AC[i]);
			}
		}

		/// <summary>
		/// Binaural correction: half the product of a level factor (L / 15 + 1, kept within 3 and
		/// 7) and an asymmetry factor ((50 - |AC - ACother|) / 50, kept within 0 and 1). It is a
		/// reduction (negative) when the client wears aids, as in the NL1 formula.
		/// </summary>
		public double T(int noOfAids, double AC, double ACother, double L)
		{
			double levelFactor = Math.Min(Math.Max(L / 15.0 + 1.0, 3.0), 7.0);
			double asymmetryFactor = Math.Min(Math.Max((50.0 - Math.Abs(AC - ACother)) / 50.0, 0.0), 1.0);
			double correction = levelFactor * asymmetryFactor / 2.0;
			return noOfAids == 0 ? correction : -correction;
		}

		#endregion

		#region Frequency conversions

		/// <summary>
		/// Brings a 9-point array to the points the engine works at. The engine works at the NAL
		/// audiogram points themselves, so the values are copied.
		/// </summary>
		public void convertToNL2Freqs(double[] dIn, double[] dOut)
		{
			Array.Copy(dIn, dOut, 9);
		}

		/// <summary>
		/// Expands 9 points to the 19 third-octave bands as the NL1 engine expands thresholds:
		/// 250 Hz fills bands 0..3, 500, 1000, 2000, 4000, 6000 and 8000 Hz fill bands 6, 9, 12,
		/// 15, 17 and 18, and the bands between take thirds of their neighbours, or fixed
		/// weights of 1500 and 3000 Hz when those points exist. 999 (not measured) is kept.
		/// </summary>
		public void convertToTOF(double[] dIn, double[] dOut)
		{
			dOut[0] = dOut[1] = dOut[2] = dOut[3] = dIn[0];
			dOut[6] = dIn[1];
			if (dIn[0] != 999.0)
			{
				dOut[4] = (2.0 * dOut[3] + dOut[6]) / 3.0;
				dOut[5] = (dOut[3] + 2.0 * dOut[6]) / 3.0;
			}
			else
				dOut[4] = dOut[5] = 999.0;
			dOut[9] = dIn[2];
			dOut[7] = (2.0 * dOut[6] + dOut[9]) / 3.0;
			dOut[8] = (dOut[6] + 2.0 * dOut[9]) / 3.0;
			dOut[12] = dIn[4];
			if (dIn[3] == 999.0)
			{
				dOut[10] = (2.0 * dOut[9] + dOut[12]) / 3.0;
				dOut[11] = (dOut[9] + 2.0 * dOut[12]) / 3.0;
			}
			else
			{
				dOut[10] = 0.47 * dOut[9] + 0.53 * dIn[3];
				dOut[11] = 0.83 * dIn[3] + 0.17 * dOut[12];
			}
			dOut[15] = dIn[6];
			if (dIn[5] == 999.0)
			{
				dOut[13] = (2.0 * dOut[12] + dOut[15]) / 3.0;
				dOut[14] = (dOut[12] + 2.0 * dOut[15]) / 3.0;
			}
			else
			{
				dOut[13] = 0.47 * dOut[12] + 0.53 * dIn[5];
				dOut[14] = 0.83 * dIn[5] + 0.17 * dOut[15];
			}
			if (dIn[8] == 999.0)
			{
				if (dIn[7] == 999.0)
				{
					dOut[16] = dOut[17] = dOut[18] = 999.0;
				}
				else
				{
					dOut[17] = dIn[7];
					dOut[16] = 0.47 * dOut[15] + 0.53 * dOut[17];
					dOut[18] = 999.0;
				}
			}
			else
			{
				dOut[18] = dIn[8];
				if (dIn[7] == 999.0)
				{
					dOut[16] = (2.0 * dOut[15] + dOut[18]) / 3.0;
					dOut[17] = (dOut[15] + 2.0 * dOut[18]) / 3.0;
				}
				else
				{
					dOut[16] = 0.47 * dOut[15] + 0.53 * dIn[7];
					dOut[17] = 0.83 * dIn[7] + 0.17 * dOut[18];
				}
			}
		}

		/// <summary>
		/// Air-bone gap at the 9 points: air less bone conduction, or 0 where either was not
		/// measured.
		/// </summary>
		public void GetAB(double[] AB, double[] AC, double[] BC)
		{
			double[] ac = new double[9];
			double[] bc = new double[9];
			convertToNL2Freqs(AC, ac);
			convertToNL2Freqs(BC, bc);
			for (int m = 0; m < 9; m++)
			{
				if ((ac[m] == 999.0) || (bc[m] == 999.0))
					AB[m] = 0.0;
				else
					AB[m] = ac[m] - bc[m];
			}
		}

		#endregion

		#region Bandwidth and compression thresholds

		public void setBWC(int channels, double[] FC)
		{
			nl1.setBWC(channels, ref FC);
		}

		public void calcUCT(bool[] calc, double[] CT, int WBCT, int bandWidth, int selection, int aidType, int mic, int direction)
		{
			nl1.calcUCT(ref calc, ref CT, WBCT, bandWidth, selection, aidType, mic, direction);
		}

		#endregion

		#region Output limits

		/// <summary>
		/// Real-ear saturation response per band from the 19-band sensorineural thresholds H and
		/// air-bone gaps AB; limiting 0 gives 999 (no limit) everywhere.
		/// </summary>
		public void resr(double[] RESR, double[] H, double[] AB, int channels, int limiting)
		{
			int[] h = ToWholeDecibels(H);
			int[] ab = ToWholeDecibels(AB);
			nl1.resr(ref RESR, ref h, ref ab, channels, limiting);
		}

		/// <summary>
		/// Coupler saturation: the real-ear limit less the individual RECD; limiting 0 gives 999.
		/// </summary>
		public void sspl(double[] SSPL, double[] H, double[] AB, int channels, int limiting)
		{
			resr(SSPL, H, AB, channels, limiting);
			if (limiting == 0)
				return;
			for (int m = 0; m < MAXCHANNELS; m++)
				SSPL[m] = SSPL[m] - RECDh_indiv[m];
		}

		private int[] ToWholeDecibels(double[] values)
		{
			int[] result = new int[values.Length];
			for (int m = 0; m < values.Length; m++)
				result[m] = round(values[m]);
			return result;
		}

		#endregion

		#region Gains

		/// <summary>
		/// Insertion gain per band at input level dbSPL for the 9-point sensorineural thresholds
		/// HTL, the other ear's thresholds and the air-bone gaps, with the compression speed
		/// given. A band whose threshold was not measured gets 999.
		/// </summary>
		public void reig_calc(double[] outputHat, double[] HTL, double dbSPL, double[] ACother, double[] ABG, int noOfAids, int compSpeed)
		{
			double[] h = new double[MAXCHANNELS];
			double[] ab = new double[MAXCHANNELS];
			double[] acOther = new double[MAXCHANNELS];
			convertToTOF(HTL, h);
			convertToTOF(ABG, ab);
			convertToTOF(ACother, acOther);

			// Three-frequency average of the thresholds at 500, 1000 and 2000 Hz.
			double tfa = (h[6] + h[9] + h[12]) / 3.0;
			for (int m = 0; m < MAXCHANNELS; m++)
			{
				if (h[m] == 999.0)
				{
					outputHat[m] = 999.0;
					continue;
				}
				outputHat[m] = nl1.reir(m, round(h[m]), tfa, dbSPL, uCT[m] + BWC[m], round(ab[m]),
					round(h[m] + ab[m]), round(acOther[m]), noOfAids);
			}
		}

		/// <summary>
		/// Insertion gain per band at input level dbSPL, with the client's compression speed.
		/// </summary>
		public void reig(double[] outputHat, double[] HTL, double dbSPL, double[] AC, double[] ACother, double[] AB, int noOfAids)
		{
			reig_calc(outputHat, HTL, dbSPL, ACother, AB, noOfAids, nCompSpeed);
		}

		/// <summary>
		/// Insertion gain per band for linear amplification: the gain at the average speech level.
		/// </summary>
		public void RealEarInsertionGain_linear(double[] REIGlin, double[] H, double[] AC, double[] ACother, double[] AB, int noOfAids)
		{
			reig(REIGlin, H, LINEAR_INPUT_LEVEL, AC, ACother, AB, noOfAids);
		}

		/// <summary>
		/// Real-ear aided gain: the insertion gain at L plus the average open-ear response, capped
		/// by the real-ear saturation response and floored at 0. With useLevel the cap is applied
		/// around level instead of L.
		/// </summary>
		public void RealEarAidedGain_NL2_Internal(double[] REAG, double[] AC, double[] BC, double L, int limiting, int channels,
			int direction, int mic, double[] ACother, int noOfAids, bool useLevel, double level)
		{
			double[] acHtl = new double[9];
			double[] acOther = new double[9];
			double[] abg = new double[9];
			double[] sensorineural = new double[9];
			double[] H = new double[MAXCHANNELS];
			double[] AB = new double[MAXCHANNELS];
			double[] RESR = new double[MAXCHANNELS];
			double[] REIG = new double[MAXCHANNELS];

			convertToNL2Freqs(AC, acHtl);
			convertToNL2Freqs(ACother, acOther);
			for (int m = 0; m < 9; m++)
			{
				if (BC[m] != 999.0)
				{
					GetAB(abg, AC, BC);
					break;
				}
			}
			for (int m = 0; m < 9; m++)
				sensorineural[m] = Math.Max(0.0, acHtl[m] - abg[m]);

			convertToTOF(abg, AB);
			convertToTOF(sensorineural, H);
			resr(RESR, H, AB, channels, limiting);

			int dirmic = getDirMicOffset(direction, mic);
			reig(REIG, sensorineural, L, acHtl, acOther, abg, noOfAids);

			double capLevel = useLevel ? level : L;
			for (int m = 0; m < MAXCHANNELS; m++)
			{
				if (REIG[m] == 999.0)
				{
					REAG[m] = 999.0;
					continue;
				}
				REAG[m] = Math.Max(0.0, Math.Min(REIG[m] + REURvalues[5, dirmic, m] + capLevel, RESR[m]) - capLevel);
			}
		}

		#endregion

		#region RECD

		/// <summary>
		/// Average adult RECD of band m.
		/// </summary>
		public double GetRECDaa(int m)
		{
			return nl1.RECDvalues[5, m];
		}

		/// <summary>
		/// RECD of band m for the youngest age band.
		/// </summary>
		public double GetRECDbaby(int m)
		{
			return nl1.RECDvalues[0, m];
		}

		public double GetRECD_MoldFoam(int m)
		{
			return MoldFoam[m];
		}

		public double GetRECD_HA1_HA2(int m)
		{
			return HA1_HA2[m];
		}

		/// <summary>
		/// Predicted RECD for the client's age (the baby row for the baby date of birth), with the
		/// deep-fitting correction for a fitting depth other than 0, and less the mould-to-foam
		/// difference for a foam tip.
		/// </summary>
		public void GetRECDpred(double[] RECD, int dateOfBirth, int fittingDepth, bool foamTip)
		{
			int[] d = new int[3];
			getCurrentDate(d);
			int row = dateOfBirth == BABY_DATE_OF_BIRTH ? 0 : ageIndex(d[2] * 10000 + d[1] * 100 + d[0], dateOfBirth);
			for (int m = 0; m < MAXCHANNELS; m++)
			{
				RECD[m] = nl1.RECDvalues[row, m];
				if (fittingDepth != 0)
					RECD[m] += nl1.RECDcic[m];
				if (foamTip)
					RECD[m] -= GetRECD_MoldFoam(m);
			}
		}

		#endregion
	}
}

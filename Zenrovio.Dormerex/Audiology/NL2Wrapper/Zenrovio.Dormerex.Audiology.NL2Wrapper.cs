using System;


namespace Zenrovio.Dormerex.Audiology.NL2Wrapper
{


	public static class NalNonLinear2
	{

		/// <summary>
		/// A single shared instance holds every stored correction and setting. All static methods
		/// read and write it, so a later setter changes the results of every following calculation.
		/// </summary>
		public static CNL2 nl2 = new CNL2();

		public static int dateDifferenceInDays(int d1, int d2)
		{
			// Always returns 0. The arguments are ignored.
			return (0);
		} // end of int dateDifferenceInDays(int d1, int d2)


		public static int dllVersion(ref int major, ref int minor)
		{

			major = 2;
			minor = 13;

			return (0);
		} // end of int dllVersion(int &major, int &minor)

		public static int GetRECDh_indiv_NL2(double[] RECDh, int RECDmeasType, int dateOfBirth, int UnnamedParameter1, int tubing, int vent, int coupler, int fittingDepth)
		{
			// get base RECD value (header)

			// prediction for standard RECD values
			if (RECDmeasType == 0)
				nl2.GetRECDpred(RECDh, dateOfBirth, fittingDepth, false);
			else
			{
				for (int m = 0; m < 19; m++)
					RECDh[m] = nl2.RECDh_indiv[m];
			}

			for (int m = 0; m < 19; m++)
			{
				if (RECDmeasType == 0)
				{
					// Predicted values get the tubing, the outward vent correction and the HA1_HA2
					// difference. Measured values get only HA1_HA2, and only when coupler is 1.
					RECDh[m] += nl2.Tubing[tubing, m] + nl2.VentOut[vent, m] + nl2.HA1_HA2[m];
				}
				else
				{
					if (coupler == 1)
						RECDh[m] += nl2.HA1_HA2[m];
				}
			}
			return (0);
		} // end of int GetRECDh_indiv_NL2(double RECDh[], int RECDmeasType, int dateOfBirth, int, int tubing, int vent, int coupler, int fittingDepth)

		// as previous functions but uses the ABC frequency values, convert 19 freq range to 9 ABC freq range
		public static int GetRECDh_indiv9_NL2(double[] RECDh, int RECDmeasType, int dateOfBirth, int aidType, int tubing, int vent, int coupler, int fittingDepth)
		{
			double[] RECD = new double[19];
			int retval = GetRECDh_indiv_NL2(RECD, RECDmeasType, dateOfBirth, aidType, tubing, vent, coupler, fittingDepth);


			RECDh[(int)ASSESSMENT.FI500] = RECD[(int)ASSESSMENT.F500];
			RECDh[(int)ASSESSMENT.FI750] = RECD[(int)ASSESSMENT.F750];
			RECDh[(int)ASSESSMENT.FI1000] = RECD[(int)ASSESSMENT.F1000];
			// The 9-point value at 1500 Hz is interpolated from the 1500 and 1600 Hz points. For
			// example, 10 and 14 dB give 2.85 + 10.01 = 12.86 dB.
			RECDh[(int)ASSESSMENT.FI1500] = 0.285 * RECD[(int)ASSESSMENT.F1500] + 0.715 * RECD[(int)ASSESSMENT.F1600];

			RECDh[(int)ASSESSMENT.FI2000] = RECD[(int)ASSESSMENT.F2000];
			// The 3000 Hz point uses 23% of the 2500 Hz value and 77% of the 3000 Hz value. The
			// 6000 Hz point below weights 5000 and 6000 Hz the same way.
			RECDh[(int)ASSESSMENT.FI3000] = 0.23 * RECD[(int)ASSESSMENT.F2500] + 0.77 * RECD[(int)ASSESSMENT.F3000];
			RECDh[(int)ASSESSMENT.FI4000] = RECD[(int)ASSESSMENT.F4000];
			RECDh[(int)ASSESSMENT.FI6000] = 0.23 * RECD[(int)ASSESSMENT.F5000] + 0.77 * RECD[(int)ASSESSMENT.F6000];

			RECDh[(int)ASSESSMENT.FI8000] = RECD[(int)ASSESSMENT.F8000];

			return (retval);
		} // end of  int GetRECDh_indiv9_NL2(double RECD[], int RECDmeasType, int dateOfBirth, int aidType, int tubing, int vent, int coupler, int fittingDepth)


		public static int GetRECDt_indiv_NL2(double[] RECDt, int RECDmeasType, int dateOfBirth, int UnnamedParameter1, int tubing, int vent, int earpiece, int coupler, int fittingDepth)
		{
			// baby RECD?
			if (dateOfBirth == 99990101)
			{
				if (RECDmeasType == 0)
				{
					// prediction
					nl2.GetRECDpred(RECDt, dateOfBirth, fittingDepth, false);

					for (int m = 0; m < 19; m++)
					{
						if (earpiece == 0)
						{
							RECDt[m] = (RECDt[m] - nl2.GetRECD_MoldFoam(m)) + nl2.HA1_HA2[m];
						}
						else
							RECDt[m] = RECDt[m] + nl2.HA1_HA2[m];
					}
				}
				else
				{
					// measurement
					for (int m = 0; m < 19; m++)
					{
						if (earpiece == 0)
						{
							RECDt[m] = nl2.RECDt_indiv[m] - nl2.GetRECD_MoldFoam(m) + nl2.HA1_HA2[m];
						}
						else
							RECDt[m] = nl2.RECDt_indiv[m] + nl2.HA1_HA2[m];
					}
				}
			}
			else
			{
				// prediction
				if (RECDmeasType == 0)
				{
					// Without the special date, earpiece 0 asks the prediction for the foam-tip
					// variant.
					if (earpiece == 0)
						nl2.GetRECDpred(RECDt, dateOfBirth, fittingDepth, true);
					else
						nl2.GetRECDpred(RECDt, dateOfBirth, fittingDepth, false);
				}
				else
				{ // measurement
					for (int m = 0; m < 19; m++)
						RECDt[m] = nl2.RECDt_indiv[m];
				}
				for (int m = 0; m < 19; m++)
				{
					if (RECDmeasType == 0)
					{
						if (earpiece == 1)
							RECDt[m] += nl2.Tubing[tubing, m] + nl2.VentOut[vent, m];

						RECDt[m] += nl2.HA1_HA2[m];
					}
					else
					{
						// With a measured RECD and coupler 0, the stored measurement is used
						// unchanged.
						if (coupler == 0)
							RECDt[m] = nl2.RECDt_indiv[m];
						else
						{
							RECDt[m] += nl2.HA1_HA2[m];
						}
					}
				}
			}
			return (0);
		} // end of int GetRECDt_indiv_NL2(double RECDt[], int RECDmeasType, int dateOfBirth, int, int tubing, int vent, int earpiece, int coupler, int fittingDepth)

		// as previous function but ABC 9 frequency version

		public static int GetRECDt_indiv9_NL2(double[] RECDt, int RECDmeasType, int dateOfBirth, int aidType, int tubing, int vent, int earpiece, int coupler, int fittingDepth)
		{
			double[] RECD = new double[19];
			int retval = GetRECDt_indiv_NL2(RECD, RECDmeasType, dateOfBirth, aidType, tubing, vent, earpiece, coupler, fittingDepth);


			RECDt[(int)ASSESSMENT.FI500] = RECD[(int)ASSESSMENT.F500];
			RECDt[(int)ASSESSMENT.FI750] = RECD[(int)ASSESSMENT.F750];
			RECDt[(int)ASSESSMENT.FI1000] = RECD[(int)ASSESSMENT.F1000];
			RECDt[(int)ASSESSMENT.FI1500] = 0.285 * RECD[(int)ASSESSMENT.F1500] + 0.715 * RECD[(int)ASSESSMENT.F1600];

			RECDt[(int)ASSESSMENT.FI2000] = RECD[(int)ASSESSMENT.F2000];
			RECDt[(int)ASSESSMENT.FI3000] = 0.23 * RECD[(int)ASSESSMENT.F2500] + 0.77 * RECD[(int)ASSESSMENT.F3000];
			RECDt[(int)ASSESSMENT.FI4000] = RECD[(int)ASSESSMENT.F4000];
			RECDt[(int)ASSESSMENT.FI6000] = 0.23 * RECD[(int)ASSESSMENT.F5000] + 0.77 * RECD[(int)ASSESSMENT.F6000];

			RECDt[(int)ASSESSMENT.FI8000] = RECD[(int)ASSESSMENT.F8000];

			return (retval);
		} // end of  int GetRECDt_indiv9_NL2


		public static int SetRECDh_indiv_NL2(double[] RECDh)
		{
			for (int m = 0; m < 19; m++)
				nl2.RECDh_indiv[m] = RECDh[m];

			return (0);
		} // end of int SetRECDh_indiv_NL2(double RECDh[])

		// as previous, but uses 9-point ABC frequencies
		public static int SetRECDh_indiv9_NL2(double[] RECDh)
		{
			double[] outfrq = new double[9];
			try
			{
				nl2.convertToNL2Freqs(RECDh, outfrq);
				// The 9 points are mapped to NL2 frequencies and then expanded to the 19-point
				// table held in nl2.
				nl2.convertToTOF(outfrq, nl2.RECDh_indiv);
				return 0;
			}
			catch
			{
				// Any exception returns 1. The stored values may then be partly updated.
				return 1;
			}


		} // end of int SetRECDh_indiv9_NL2(double RECDh[])

		public static int SetRECDt_indiv_NL2(double[] RECDt)
		{
			for (int m = 0; m < 19; m++)
				nl2.RECDt_indiv[m] = RECDt[m];

			return (0);
		} // end of int SetRECDt_indiv_NL2(double RECDt[])

		// as previous, but uses 9-point ABC frequencies
		public static int SetRECDt_indiv9_NL2(double[] RECDt)
		{
			double[] outRECDt = new double[9];
			nl2.convertToNL2Freqs(RECDt, outRECDt);
			nl2.convertToTOF(outRECDt, nl2.RECDt_indiv);
			return 0;

		} // end of int SetRECDt_indiv9_NL2(double RECDt[])



		public static int GetREDDindiv(double[] REDD, int defValues)
		{
			int m;

			if (defValues == 0)
			{
				for (m = 0; m < 19; m++)
					REDD[m] = nl2.REDDvalues[m];
			}
			else
			{
				for (m = 0; m < 19; m++)
					REDD[m] = nl2.REDDindiv[m];
			}
			return (0);
		} // end of GetREDDindiv(double REDD[], int defValues)

		public static int GetREDDindiv9(double[] REDD, int defValues)
		{
			double[] outREDD = new double[19];
			GetREDDindiv(outREDD, defValues);
			REDD[(int)ASSESSMENT.FI500] = outREDD[(int)ASSESSMENT.F500];
			REDD[(int)ASSESSMENT.FI750] = outREDD[(int)ASSESSMENT.F750];
			REDD[(int)ASSESSMENT.FI1000] = outREDD[(int)ASSESSMENT.F1000];
			REDD[(int)ASSESSMENT.FI1500] = 0.285 * outREDD[(int)ASSESSMENT.F1500] + 0.715 * outREDD[(int)ASSESSMENT.F1600];

			REDD[(int)ASSESSMENT.FI2000] = outREDD[(int)ASSESSMENT.F2000];
			REDD[(int)ASSESSMENT.FI3000] = 0.23 * outREDD[(int)ASSESSMENT.F2500] + 0.77 * outREDD[(int)ASSESSMENT.F3000];
			REDD[(int)ASSESSMENT.FI4000] = outREDD[(int)ASSESSMENT.F4000];
			REDD[(int)ASSESSMENT.FI6000] = 0.23 * outREDD[(int)ASSESSMENT.F5000] + 0.77 * outREDD[(int)ASSESSMENT.F6000];

			REDD[(int)ASSESSMENT.FI8000] = outREDD[(int)ASSESSMENT.F8000];
			return (0);
		} // end of GetREDDindiv9(double REDD[], int defValues)


		public static int GetREURindiv(double[] REUR, int defValues, int dateOfBirth, int direction, int mic)
		{

			int m, date, offset, index, day, month, year;
			// date for formatting the array
			int[] d = new int[3];

			try
			{
				if (defValues == 0)
				{
					// read in the defValues
					nl2.getCurrentDate(d);
					day = d[0];
					month = d[1];
					year = d[2];
					// The date is packed as yyyymmdd. For example, day 5 of month 3 of year Y
					// gives Y * 10000 + 305. The age index and the microphone offset select the
					// default REUR row.
					date = year * 10000 + month * 100 + day;

					index = nl2.ageIndex(date, dateOfBirth);

					offset = nl2.getDirMicOffset(direction, mic);

					for (m = 0; m < 19; m++)
						REUR[m] = nl2.REURvalues[index, offset, m];
				}
				else
				{
					for (m = 0; m < 19; m++)
						REUR[m] = nl2.REURindiv[m];
				}
				return (0);
			}
			catch
			{
				return 1;
			}
		} // end of int GetREURindiv(double REUR[], int defValues, int dateOfBirth, int direction, int mic)

		public static int GetREURindiv9(double[] REUR, int defValues, int dateOfBirth, int direction, int mic)
		{
			double[] outREUR = new double[19];
			GetREURindiv(outREUR, defValues, dateOfBirth, direction, mic);
			REUR[(int)ASSESSMENT.FI500] = outREUR[(int)ASSESSMENT.F500];
			REUR[(int)ASSESSMENT.FI750] = outREUR[(int)ASSESSMENT.F750];
			REUR[(int)ASSESSMENT.FI1000] = outREUR[(int)ASSESSMENT.F1000];
			REUR[(int)ASSESSMENT.FI1500] = 0.285 * outREUR[(int)ASSESSMENT.F1500] + 0.715 * outREUR[(int)ASSESSMENT.F1600];

			REUR[(int)ASSESSMENT.FI2000] = outREUR[(int)ASSESSMENT.F2000];
			REUR[(int)ASSESSMENT.FI3000] = 0.23 * outREUR[(int)ASSESSMENT.F2500] + 0.77 * outREUR[(int)ASSESSMENT.F3000];
			REUR[(int)ASSESSMENT.FI4000] = outREUR[(int)ASSESSMENT.F4000];
			REUR[(int)ASSESSMENT.FI6000] = 0.23 * outREUR[(int)ASSESSMENT.F5000] + 0.77 * outREUR[(int)ASSESSMENT.F6000];

			REUR[(int)ASSESSMENT.FI8000] = outREUR[(int)ASSESSMENT.F8000];
			return (0);
		} // end of GetREURindiv9(double REUR[], int defValues, int dateOfBirth, int direction, int mic)

		// set 19-point RECD

		public static int SetRECDindiv(double[] RECD)
		{
			for (int m = 0; m < 19; m++)
				nl2.RECDh_indiv[m] = RECD[m];
			return (0);
		} // end of int SetRECDindiv(double RECD[])

		// set 9-point RECD as above

		public static int SetRECDindiv9(double[] RECD)
		{
			double[] outfrq = new double[9];
			nl2.convertToNL2Freqs(RECD, outfrq);
			nl2.convertToTOF(outfrq, nl2.RECDh_indiv);
			return 0;
		} // end of int SetRECDindiv9(double RECD[])



		public static int SetREDDindiv(double[] REDD, int defValues)
		{
			int m;

			// default REDD corrected by the individual RECD
			if (defValues == 0)
			{
				for (m = 0; m < 19; m++)
					nl2.REDDindiv[m] = nl2.REDDvalues[m] + nl2.RECDt_indiv[m] - nl2.GetRECDaa(m);
			}
			else
			{
				for (m = 0; m < 19; m++)
					nl2.REDDindiv[m] = REDD[m];
			}
			return (0);
		} // end of int SetREDDindiv(double REDD[], int defValues)

		public static int SetREDDindiv9(double[] REDD, int defValues)
		{
			int m;

			// default REDD corrected by the individual RECD
			if (defValues == 0)
			{
				for (m = 0; m < 19; m++)
					nl2.REDDindiv[m] = nl2.REDDvalues[m] + nl2.RECDt_indiv[m] - nl2.GetRECDaa(m);
			}
			else
			{
				double[] outREDD = new double[9];
				nl2.convertToNL2Freqs(REDD, outREDD);
				nl2.convertToTOF(outREDD, nl2.REDDindiv);
			}
			return (0);
		} // end of int SetREDDindiv9(double REDD[], int defValues)

		public static int SetREURindiv(double[] REUR, int defValues, int dateOfBirth, int direction, int mic)
		{

			int m;
			int index;
			int date;
			int day, month, year;
			int offset;
			// date for formatting the array
			int[] d = new int[3];

			if (defValues == 0)
			{
				// read in the defValues
				nl2.getCurrentDate(d);
				day = d[0];
				month = d[1];
				year = d[2];
				date = year * 10000 + month * 100 + day;

				index = nl2.ageIndex(date, dateOfBirth);

				offset = nl2.getDirMicOffset(direction, mic);

				for (m = 0; m < 19; m++)
					nl2.REURindiv[m] = nl2.REURvalues[index, offset, m];
			}
			else
			{
				for (m = 0; m < 19; m++)
					nl2.REURindiv[m] = REUR[m];
			}
			return (0);
		} // end of int SetREURindiv(double REUR[], int defValues, int dateOfBirth, int direction, int mic)

		public static int SetREURindiv9(double[] REUR, int defValues, int dateOfBirth, int direction, int mic)
		{
			int m;
			int index;
			int date;
			int day, month, year;
			int offset;
			// date for formatting the array
			int[] d = new int[3];

			if (defValues == 0)
			{
				// read in the defValues
				nl2.getCurrentDate(d);
				day = d[0];
				month = d[1];
				year = d[2];
				date = year * 10000 + month * 100 + day;

				index = nl2.ageIndex(date, dateOfBirth);

				offset = nl2.getDirMicOffset(direction, mic);

				for (m = 0; m < 19; m++)
					nl2.REURindiv[m] = nl2.REURvalues[index, offset, m];
			}
			else
			{
				double[] outREUR = new double[9];
				nl2.convertToNL2Freqs(REUR, outREUR);
				nl2.convertToTOF(outREUR, nl2.REURindiv);
			}
			return (0);
		} // end of int SetREURindiv9(double REUR[], int defValues, int dateOfBirth, int direction, int mic)
		public static int RealEarInsertionGain_NL2(double[] REIG, double[] AC, double[] BC, double L, int limiting, int channels,
		int direction, int mic, double[] ACother, int noOfAids)
		{
			int m;

			double[] AC_sl = new double[9];
			double[] BC_sl = new double[9];
			double[] ABG = new double[9];
			double[] AC_slothr = new double[9];
			double[] AC_slHTL = new double[9];
			double[] H = new double[19];
			double[] AB = new double[19];
			double[] RESR = new double[19];
			int dirmic;

			// convert AC and ACother to NL2 frequencies

			nl2.convertToNL2Freqs(AC, AC_slHTL);
			nl2.convertToNL2Freqs(ACother, AC_slothr);

			// if BC exists, calculate ABG otherwise set it to zero
			for (m = 0; m < 9; m++)
			{
				// A 999 entry means bone conduction was not measured. If any frequency has a
				// value, the air-bone gap is computed from the whole audiogram and the loop stops.
				// If every entry is 999, the gap stays zero.
				if (BC[m] != 999.0)
				{
					nl2.GetAB(ABG, AC, BC);
					break;
				}
				else
					for (int i = 0; i < 9; i++)
						ABG[i] = 0.0;
			}

			// AC with the ABG removed
			for (m = 0; m < 9; m++)
			{
				// The air-bone gap is removed so that only the sensorineural part drives the gain.
				// The gap itself goes to the limit calculation through AB.
				AC_sl[m] = (AC_slHTL[m] - ABG[m]);
			}

			// zero any negative values
			for (m = 0; m < 9; m++)
			{
				// A negative remainder, where the gap exceeds the air threshold, is treated as 0
				// dB hearing loss.
				BC_sl[m] = Math.Max(0.0, AC_sl[m]);
			}

			// convert to 19 point frequencies
			nl2.convertToTOF(ABG, AB);
			nl2.convertToTOF(BC_sl, H);

			//set up RESR
			nl2.resr(RESR, H, AB, channels, limiting);

			// obtain directional microphone offsets
			dirmic = nl2.getDirMicOffset(direction, mic);

			// The directional offset is only applied after this call, when the limit is checked.
			nl2.reig(REIG, BC_sl, L, AC_slHTL, AC_slothr, ABG, noOfAids);


			for (m = 0; m < 19; m++)
			{
				// The gain is added to the input level L and the average REUR (row 5) to give an
				// output level. That output is capped at RESR and converted back to a gain, and
				// the gain is never below 0. For example, with REIG 30, L 65, REUR 2 and RESR 90,
				// the output 97 is capped to 90, giving a gain of 23.
				REIG[m] = Math.Max(0.0, Math.Min(REIG[m] + L + nl2.REURvalues[5, dirmic, m], RESR[m])
					- L - nl2.REURvalues[5, dirmic, m]);
			}
			return (0);
		} // end of int RealEarInsertionGain_NL2(double REIG[], int AC[], int BC[], int L, int limiting, int channels, int direction, int mic)


		// Return a real ear aided gain
		public static int RealEarAidedGain_NL2(double[] REAG, double[] AC, double[] BC, double L, int limiting, int channels,
		   int direction, int mic, double[] ACother, int noOfAids)
		{
			bool useLevel = false;
			int level = 0;
			nl2.RealEarAidedGain_NL2_Internal(REAG, AC, BC, L, limiting, channels, direction, mic, ACother, noOfAids, useLevel, level);
			return (0);
		} // end of int RealEarAidedGain_NL2(double REAG[], int AC[], int BC[], int L, int limiting, int channels

		public static double GainAt_NL2_Internal(int freqRequired, int targetType, double[] AC, double[] BC, double L, int limiting, int channels, int direction, int mic, double[] ACother, int noOfAids)
		{
			double[] output = new double[19];
			switch (targetType)
			{
				case 0: RealEarInsertionGain_NL2(output, AC, BC, L, limiting, channels, direction, mic, ACother, noOfAids); break;
				case 1: RealEarAidedGain_NL2(output, AC, BC, L, limiting, channels, direction, mic, ACother, noOfAids); break;
			}
			// A targetType other than 0 or 1 leaves the array at zero, so 0 is returned.
			return (output[freqRequired]);
		}




		// TCC coupler gain
		public static int TccCouplerGain_NL2_Internal(double[] TccCG, double[] AC, double[] BC, double L, int limiting, int channels,
			int direction, int mic, int target, int aidType, double[] ACother, int noOfAids, bool useLevel, double level, int tubing, int vent, int UnnamedParameter1, int[] lineType)
		{

			int m, dirmic;
			double[] AC_sl = new double[9];
			double[] BC_sl = new double[9];
			double[] ABG = new double[9];
			double[] AC_slothr = new double[9];
			double[] AC_slHTL = new double[9];
			double[] H = new double[19];
			double[] AB = new double[19];
			double[] SSPL = new double[19];
			double[] REIG = new double[19];
			double[] reig = new double[19];

			// convert AC and ACother to NL2 frequencies
			nl2.convertToNL2Freqs(AC, AC_slHTL);
			nl2.convertToNL2Freqs(ACother, AC_slothr);


			// if there is BC set to ABG otherwise set ABG to zero
			for (m = 0; m < 9; m++)
			{
				if (BC[m] != 999.0)
				{
					nl2.GetAB(ABG, AC, BC);
					break;
				}
				else
					for (int i = 0; i < 9; i++)
						ABG[i] = 0.0;
			}

			// AC with the ABG removed
			for (m = 0; m < 9; m++)
			{
				AC_sl[m] = (AC_slHTL[m] - ABG[m]);
			}

			// zero any negative values

			for (m = 0; m < 9; m++)
			{
				BC_sl[m] = Math.Max(0.0, AC_sl[m]);
			}

			// convert to 19 point frequencies
			nl2.convertToTOF(ABG, AB);
			nl2.convertToTOF(BC_sl, H);

			//set up SSPL
			nl2.sspl(SSPL, H, AB, channels, limiting);

			// obtain directional microphone offsets
			dirmic = nl2.getDirMicOffset(direction, mic);


			// frequency specific insertion gain
			for (m = 0; m < 19; m++)
			{
				// The input level is reduced by the microphone location effect for this aid type
				// and truncated to a whole dB before the insertion gain is computed, so the
				// coupler gain starts from the level at the microphone.
				REIG[m] = GainAt_NL2_Internal(m, 0, AC, BC, (int)(L - nl2.MLE[aidType, dirmic, m]), limiting, channels, direction, mic, ACother, noOfAids);
			}

			if (target == 0) // neutral processing
			{
				for (m = 0; m < 19; m++)
				{
					if (useLevel)
						TccCG[m] = Math.Min(REIG[m] + nl2.REURindiv[m] - nl2.MLE[aidType, dirmic, m] - nl2.RECDh_indiv[m] + level, SSPL[m]) - level;
					else
						TccCG[m] = Math.Min(REIG[m] + nl2.REURindiv[m] - nl2.MLE[aidType, dirmic, m] - nl2.RECDh_indiv[m] + L, SSPL[m]) - L;
				}
			}
			else
			{
				for (m = 0; m < 19; m++)
				{
					// For targets other than neutral, the average REUR (row 5) replaces the
					// individual REUR used in the neutral branch.
					reig[m] = REIG[m] + nl2.REURvalues[5, dirmic, m];
				}
				for (m = 0; m < 19; m++)
				{
					if (useLevel)
					{
						TccCG[m] = Math.Min(reig[m] - nl2.MLE[aidType, dirmic, m] - nl2.RECDh_indiv[m] + level, SSPL[m]) - level;
					}
					else
					{
						TccCG[m] = Math.Min(reig[m] - nl2.MLE[aidType, dirmic, m] - nl2.RECDh_indiv[m] + L, SSPL[m]) - L;
					}
				}
			}

			for (m = 0; m < 19; m++)
			{
				// The HA1_HA2 coupler difference is added only for aid type 3, and only when the
				// tubing index is not 3 or 4.
				if ((aidType == 3) && (tubing != 3) && (tubing != 4))
					TccCG[m] = TccCG[m] + nl2.HA1_HA2[m];

				TccCG[m] = Math.Max(0.0, TccCG[m]);
			}

			// output an array that advises if Line Assessment can be calculated.
			for (m = 0; m < 19; m++)
			{
				// A point is flagged 1 when the insertion gain is under 2 dB and the vent's inward
				// correction is above -2 dB at that frequency. Otherwise it is flagged 0.
				if ((REIG[m] < 2.0) && (nl2.VentIn[vent, m] > -2.0))
					lineType[m] = 1;
				else
					lineType[m] = 0;
			}
			return (0);
		}

		public static int TccCouplerGain_NL2(double[] TccCG, double[] AC, double[] BC, double L, int limiting, int channels,
			int direction, int mic, int target, int aidType, double[] ACother, int noOfAids, int tubing, int vent, int RECDmeasType, int[] lineType)
		{
			try
			{
				bool useLevel = false;
				double level = 0;
				TccCouplerGain_NL2_Internal(TccCG, AC, BC, L, limiting, channels, direction, mic, target, aidType, ACother, noOfAids, useLevel, level,
				tubing, vent, RECDmeasType, lineType);

				return (0);
			}
			catch
			{
				return (1);
			}
		} // end of int TccCouplerGain_NL2(double TccCG[], int AC[], int BC[], int L, int limiting, int channels, int direction, int mic, int target, int aidType)





		public static int EarSimulatorGain_NL2(double[] ESG, double[] AC, double[] BC, double L, int direction, int mic, int limiting, int channels,
			   int target, int aidType, double[] ACother, int noOfAids, int UnnamedParameter1, int vent, int UnnamedParameter2, int[] lineType)
		{
			int m, dirmic;

			double[] AC_sl = new double[9];
			double[] BC_sl = new double[9];
			double[] ABG = new double[9];
			double[] AC_slothr = new double[9];
			double[] AC_slHTL = new double[9];
			double[] H = new double[19];
			double[] AB = new double[19];
			double[] SSPL = new double[19];
			double[] REIG = new double[19];
			double[] reig = new double[19];

			try
			{
				// convert AC and ACother to NL2 frequencies
				nl2.convertToNL2Freqs(AC, AC_slHTL);
				nl2.convertToNL2Freqs(ACother, AC_slothr);

				// if there is BC than ABG is set to ABG otherwise set ABG to zero
				for (m = 0; m < 9; m++)
				{
					if (BC[m] != 999.0)
					{
						nl2.GetAB(ABG, AC, BC);
						break;
					}
					else
						for (int i = 0; i < 9; i++)
							ABG[i] = 0.0;
				}

				// AC with the ABG removed
				for (m = 0; m < 9; m++)
				{
					AC_sl[m] = (AC_slHTL[m] - ABG[m]);
				}

				// zero any negative values

				for (m = 0; m < 9; m++)
				{
					BC_sl[m] = Math.Max(0.0, AC_sl[m]);
				}

				// convert to 19 point frequencies
				nl2.convertToTOF(ABG, AB);
				nl2.convertToTOF(BC_sl, H);

				//set up SSPL
				nl2.sspl(SSPL, H, AB, channels, limiting);

				// ear simulator correction
				for (int i = 0; i < 19; i++)
					SSPL[i] = SSPL[i] + nl2.ESCD[i];
				// obtain directional microphone offsets
				dirmic = nl2.getDirMicOffset(direction, mic);

				// frequency specific insertion gain
				for (m = 0; m < 19; m++)
				{
					REIG[m] = GainAt_NL2_Internal(m, 0, AC, BC, (int)(L - nl2.MLE[aidType, dirmic, m]), limiting, channels, direction, mic, ACother, noOfAids);
				}

				if (target == 0) // neutral processing
				{
					for (m = 0; m < 19; m++)
					{
						// A 999 threshold marker is passed through unchanged. It survives the
						// clamp to 0 below.
						if (H[m] == 999.0)
							ESG[m] = 999.0;
						else
							ESG[m] = Math.Min(REIG[m] + nl2.REURindiv[m] - nl2.MLE[aidType, dirmic, m] - nl2.RECDh_indiv[m] + L, SSPL[m])
							- L + nl2.ESCD[m];
					}
				}
				else
				{
					for (m = 0; m < 19; m++)
					{
						reig[m] = REIG[m] + nl2.REURvalues[5, dirmic, m];
					}
					for (m = 0; m < 19; m++)
					{
						if (H[m] == 999.0)
							ESG[m] = 999.0;
						else
							ESG[m] = Math.Min(reig[m] - nl2.MLE[aidType, dirmic, m]
							- nl2.RECDh_indiv[m] + L, SSPL[m]) - L + nl2.ESCD[m];
					}
				}

				for (m = 0; m < 19; m++)
				{
					// Prevent numeric results less than zero
					ESG[m] = Math.Max(0.0, ESG[m]);
				}

				// output an array that advises if Line Assessment can be calculated.
				for (m = 0; m < 19; m++)
				{
					if ((REIG[m] < 2.0) && (nl2.VentIn[vent, m] > -2.0))
						lineType[m] = 1;
					else
						lineType[m] = 0;
				}
				return (0);
			}
			catch
			{
				return (1);
			}
		} // end of int EarSimulatorGain_NL2(double ESG[], int AC[], int BC[], int L, int limiting, int channels, int direction, int mic, int target, int aidType)





		// Method to return aided gains at a given frequency and level as a double.
		public static double GainAt_NL2(int freqRequired, int targetType, double[] AC, double[] BC, double L, int limiting, int channels, int direction, int mic, double[] ACother, int noOfAids, int bandWidth, int target, int aidType, int tubing, int vent, int RECDmeasType)
		{
			int[] lineType = new int[19];
			double[] output = new double[19];
			double tempIn = L;

			try
			{
				if (bandWidth == 0)
					L = tempIn;
				else
					L = (int)(tempIn + nl2.BWC[freqRequired] - nl2.CF);

				switch (targetType)
				{
					case 0: RealEarInsertionGain_NL2(output, AC, BC, L, limiting, channels, direction, mic, ACother, noOfAids);
						break;
					case 1: RealEarAidedGain_NL2(output, AC, BC, L, limiting, channels, direction, mic, ACother, noOfAids);
						break;
					// Coupler targets use the unshifted input tempIn for limiting, while the gain
					// itself is computed at the shifted level L.
					case 2: TccCouplerGain_NL2_Internal(output, AC, BC, L, limiting, channels, direction, mic, target, aidType, ACother, noOfAids, true, tempIn, tubing, vent, RECDmeasType, lineType);
						break;
					case 3:
						TccCouplerGain_NL2_Internal(output, AC, BC, L, limiting, channels, direction, mic, target, aidType, ACother, noOfAids, true, tempIn, tubing, vent, RECDmeasType, lineType);
						// Case 3 is the coupler gain plus the ear simulator correction, and only
						// at the requested frequency. A targetType outside 0 to 3 returns 0.
						output[freqRequired] = output[freqRequired] + nl2.ESCD[freqRequired];
						break;
				}
				return (output[freqRequired]);
			}
			catch
			{
				// Any exception returns a gain of 1.
				return (1);
			}
		} // end of double GainAt_NL2




		public static int RealEarInputOutputCurve_NL2(double[] REIO, double[] REIOunl, double[] AC, double[] BC, int graphFreq, int startLevel, int finishLevel,
			int limiting, int channels, int direction, int mic, int target, double[] ACother, int noOfAids)
		{
			int m;
			double[] AC_sl = new double[9];
			double[] BC_sl = new double[9];

			double[] ABG = new double[9];
			double[] AC_slothr = new double[9];
			double[] AC_slHTL = new double[9];
			double[] H = new double[19];
			double[] AB = new double[19];

			double[] RESR = new double[19];

			double currLevel;


			try
			{
				// convert AC and ACother to NL2 frequencies
				nl2.convertToNL2Freqs(AC, AC_slHTL);
				nl2.convertToNL2Freqs(ACother, AC_slothr);

				// if there is BC than ABG is set to ABG otherwise set ABG to zero
				for (m = 0; m < 9; m++)
				{
					if (BC[m] != 999.0)
					{
						nl2.GetAB(ABG, AC, BC);
						break;
					}
					else
						for (int i = 0; i < 9; i++)
							ABG[i] = 0.0;
				}

				// AC with the ABG removed
				for (m = 0; m < 9; m++)
				{
					AC_sl[m] = (AC_slHTL[m] - ABG[m]);
				}

				// zero any negative values

				for (m = 0; m < 9; m++)
				{
					BC_sl[m] = Math.Max(0.0, AC_sl[m]);
				}

				// convert to 19 point frequencies
				nl2.convertToTOF(ABG, AB);
				nl2.convertToTOF(BC_sl, H);

				//set up RESR
				nl2.resr(RESR, H, AB, channels, limiting);

				currLevel = startLevel;
				// The curve has one point per dB from startLevel to finishLevel inclusive, so the
				// output arrays need finishLevel - startLevel + 1 entries.
				for (m = 0; m < finishLevel + 1 - startLevel; m++)
				{
					if (target == 0) // neutral processing
						REIOunl[m] = GainAt_NL2_Internal(graphFreq, 0, AC, BC, currLevel + nl2.BWC[graphFreq] - nl2.CF, 0, channels, direction, mic, ACother, noOfAids) + nl2.REURindiv[graphFreq] + currLevel;
					else
						REIOunl[m] = GainAt_NL2_Internal(graphFreq, 1, AC, BC, currLevel + nl2.BWC[graphFreq] - nl2.CF, 0, channels, direction, mic, ACother, noOfAids) + currLevel;
					REIO[m] = Math.Min(REIOunl[m], RESR[graphFreq]);

					currLevel = currLevel + 1;
				}

				for (int i = 0; i < finishLevel + 1 - startLevel; i++)
				{
					// Prevent minus numbers.
					REIO[i] = Math.Max(0.0, REIO[i]);
					REIOunl[i] = Math.Max(0.0, REIOunl[i]);
				}
				return (0);
			}
			catch
			{
				return (1);
			}
		} // end of int RealEarInputOutputCurve_NL2(double REIO[], int AC[], int BC[], int graphFreq, int startLevel,

		public static int TccInputOutputCurve_NL2(double[] TccIO, double[] TccIOunl, double[] AC, double[] BC, int graphFreq, int startLevel, int finishLevel,
			int limiting, int channels, int direction, int mic, int target, int aidType, double[] ACother, int noOfAids, int UnnamedParameter1, int vent, int UnnamedParameter2, int[] lineType)
		{
			int m, dirmic;
			double[] AC_sl = new double[9];
			double[] BC_sl = new double[9];

			double[] ABG = new double[9];
			double[] AC_slothr = new double[9];
			double[] AC_slHTL = new double[9];
			double[] H = new double[19];
			double[] AB = new double[19];
			double[] SSPL = new double[19];

			double currLevel;

			// This buffer holds 100 levels, so a range wider than 100 dB throws and the method
			// returns 1.
			double[] reig = new double[100];


			try
			{
				// convert AC and ACother to NL2 frequencies
				nl2.convertToNL2Freqs(AC, AC_slHTL);
				nl2.convertToNL2Freqs(ACother, AC_slothr);

				// if there is BC than ABG is set to ABG otherwise set ABG to zero
				for (m = 0; m < 9; m++)
				{
					if (BC[m] != 999.0)
					{
						nl2.GetAB(ABG, AC, BC);
						break;
					}
					else
						for (int i = 0; i < 9; i++)
							ABG[i] = 0.0;
				}

				// AC with the ABG removed
				for (m = 0; m < 9; m++)
				{
					AC_sl[m] = (AC_slHTL[m] - ABG[m]);
				}

				// zero any negative values
				for (m = 0; m < 9; m++)
				{
					BC_sl[m] = Math.Max(0.0, AC_sl[m]);
				}

				// convert to 19 point frequencies
				nl2.convertToTOF(ABG, AB);
				nl2.convertToTOF(BC_sl, H);

				//set up SSPL
				nl2.sspl(SSPL, H, AB, channels, limiting);

				// obtain directional microphone offsets
				dirmic = nl2.getDirMicOffset(direction, mic);

				currLevel = startLevel;
				for (m = 0; m < finishLevel + 1 - startLevel; m++)
				{
					// The level at the microphone is the input plus band correction minus CF, then
					// minus the microphone location effect.
					reig[m] = GainAt_NL2_Internal(graphFreq, 0, AC, BC, currLevel + nl2.BWC[graphFreq] - nl2.CF - nl2.MLE[aidType, dirmic, graphFreq], 0, channels, direction, mic, ACother, noOfAids);
					if (target == 0) // neutral processing
						TccIOunl[m] = reig[m] + nl2.REURindiv[graphFreq] + currLevel - nl2.MLE[aidType, dirmic, graphFreq] - nl2.RECDh_indiv[graphFreq];
					else
						TccIOunl[m] = reig[m] + currLevel - nl2.MLE[aidType, dirmic, graphFreq] - nl2.RECDh_indiv[graphFreq];
					if (H[graphFreq] == 999.0)
						TccIO[m] = 999.0;
					else
						TccIO[m] = Math.Min(TccIOunl[m], SSPL[graphFreq]);
					currLevel = currLevel + 1;
				}
				for (int i = 0; i < finishLevel + 1 - startLevel; i++)
				{
					// Prevent minus numbers.
					TccIO[i] = Math.Max(0.0, TccIO[i]);
					TccIOunl[i] = Math.Max(0.0, TccIOunl[i]);
				}
				// output an array that advises if Line Assessment can be calculated.
				for (int i = 0; i < finishLevel + 1 - startLevel; i++)
				{
					if ((reig[i] < 2.0) && (nl2.VentIn[vent, graphFreq] > -2.0))
						lineType[i] = 1;
					else
						lineType[i] = 0;
				}
				return (0);
			}
			catch
			{
				return (1);
			}
		} // end of int TccInputOutputCurve_NL2(int TccIO[], int AC[], int BC[], int graphFreq, int startLevel,

		public static int EarSimulatorInputOutputCurve_NL2(double[] ESIO, double[] ESIOunl, double[] AC, double[] BC, int graphFreq, int startLevel, int finishLevel,
			int limiting, int channels, int direction, int mic, int target, int aidType, double[] ACother, int noOfAids, int UnnamedParameter1, int vent, int UnnamedParameter2, int[] lineType)
		{
			int m, dirmic;
			double[] AC_sl = new double[9];
			double[] BC_sl = new double[9];

			double[] ABG = new double[9];
			double[] AC_slothr = new double[9];
			double[] AC_slHTL = new double[9];
			double[] H = new double[19];
			double[] AB = new double[19];
			double[] SSPL = new double[19];
			double currLevel;

			double[] reig = new double[100];
			double[] MPO = new double[100];
			double[] tccio = new double[100];

			try
			{

				// convert AC and ACother to NL2 frequencies
				nl2.convertToNL2Freqs(AC, AC_slHTL);
				nl2.convertToNL2Freqs(ACother, AC_slothr);

				// if there is BC than ABG is set to ABG otherwise set ABG to zero
				for (m = 0; m < 9; m++)
				{
					if (BC[m] != 999.0)
					{
						nl2.GetAB(ABG, AC, BC);
						break;
					}
					else
						for (int i = 0; i < 9; i++)
							ABG[i] = 0.0;
				}

				// AC with the ABG removed
				for (m = 0; m < 9; m++)
				{
					AC_sl[m] = (AC_slHTL[m] - ABG[m]);
				}

				// zero any negative values

				for (m = 0; m < 9; m++)
				{
					BC_sl[m] = Math.Max(0.0, AC_sl[m]);
				}

				// convert to 19 point frequencies
				nl2.convertToTOF(ABG, AB);
				nl2.convertToTOF(BC_sl, H);

				//set up SSPL
				nl2.sspl(SSPL, H, AB, channels, limiting);

				// ear simulator correction
				for (int i = 0; i < 19; i++)
					SSPL[i] = SSPL[i] + nl2.ESCD[i];

				// obtain directional microphone offsets
				dirmic = nl2.getDirMicOffset(direction, mic);

				currLevel = startLevel;
				for (m = 0; m < finishLevel + 1 - startLevel; m++)
				{
					reig[m] = GainAt_NL2_Internal(graphFreq, 0, AC, BC, currLevel + nl2.BWC[graphFreq] - nl2.CF - nl2.MLE[aidType, dirmic, graphFreq], 0, channels, direction, mic, ACother, noOfAids);
					if (target == 0) // neutral processing
						tccio[m] = reig[m] + nl2.REURindiv[graphFreq] + currLevel - nl2.MLE[aidType, dirmic, graphFreq] - nl2.RECDh_indiv[graphFreq];
					else
						tccio[m] = reig[m] + currLevel - nl2.MLE[aidType, dirmic, graphFreq] - nl2.RECDh_indiv[graphFreq];

					MPO[m] = Math.Min(tccio[m], SSPL[graphFreq]);
					// The ear simulator output is the coupler output capped at SSPL, plus the ear
					// simulator correction. The unlimited curve adds the same correction without
					// the cap.
					ESIO[m] = MPO[m] + nl2.ESCD[graphFreq];
					ESIOunl[m] = tccio[m] + nl2.ESCD[graphFreq];

					currLevel = currLevel + 1;
				}
				for (int i = 0; i < finishLevel + 1 - startLevel; i++)
				{
					// Prevent minus numbers.
					ESIO[i] = Math.Max(0.0, ESIO[i]);
					ESIOunl[i] = Math.Max(0.0, ESIOunl[i]);
				}
				// output an array that advises if Line Assessment can be calculated.
				for (int i = 0; i < finishLevel + 1 - startLevel; i++)
				{
					if ((reig[i] < 2.0) && (nl2.VentIn[vent, graphFreq] > -2.0))
						lineType[i] = 1;
					else
						lineType[i] = 0;
				}

				return (0);

			}
			catch
			{
				return (1);
			}
		} // end of int EarSimulatorInputOutputCurve_NL2(int ESIO[], int AC[], int BC[], int graphFreq, int startLevel,

		public static int Speech_o_Gram_NL2(double[] Speech_rms, double[] Speech_max, double[] Speech_min,
			double[] Speech_thresh, double[] AC, double[] BC, double L, int limiting, int channels,
			int direction, int mic, double[] ACother, int noOfAids)
		{
			int m;
			double x;
			double[] AC_sl = new double[9];
			double[] BC_sl = new double[9];

			double[] ABG = new double[9];
			double[] AC_slothr = new double[9];
			double[] AC_slHTL = new double[9];
			double[] H = new double[19];

			double[] rmsRAAG = new double[19];
			double[] maxRAAG = new double[19];
			double[] minRAAG = new double[19];

			try
			{
				// convert AC and ACother to NL2 frequencies
				nl2.convertToNL2Freqs(AC, AC_slHTL);
				nl2.convertToNL2Freqs(ACother, AC_slothr);

				// if there is BC than ABG is set to ABG otherwise set ABG to zero
				for (m = 0; m < 9; m++)
				{
					if (BC[m] != 999.0)
					{
						nl2.GetAB(ABG, AC, BC);
						break;
					}
					else
						for (int i = 0; i < 9; i++)
							ABG[i] = 0.0;
				}

				// AC with the ABG removed
				for (m = 0; m < 9; m++)
				{
					AC_sl[m] = (AC_slHTL[m] - ABG[m]);
				}

				// zero any negative values
				for (m = 0; m < 9; m++)
				{
					BC_sl[m] = Math.Max(0.0, AC_sl[m]);
				}

				// convert the thresholds to 19 point frequencies
				nl2.convertToTOF(AC_slHTL, H);

				for (int i = 0; i < 19; i++)
				{
					// speech range depends on the compression speed
					switch (nl2.nCompSpeed)
					{
						case 0:
							// The half-width of the speech range is 0 dB for compression speed 0,
							// 15 dB for speed 1, and 7.5 dB for any other value. The aided gain is
							// taken at L + x and L - x.
							x = 0.0;
							break;
						case 1:
							x = 15.0;
							break;
						default:
							x = 7.5;
							break;
					}

					RealEarAidedGain_NL2(rmsRAAG, AC, BC, L, limiting, channels, direction, mic, ACother, noOfAids);
					RealEarAidedGain_NL2(maxRAAG, AC, BC, L + x, limiting, channels, direction, mic, ACother, noOfAids);
					RealEarAidedGain_NL2(minRAAG, AC, BC, L - x, limiting, channels, direction, mic, ACother, noOfAids);

					// The threshold line is the unmodified air-conduction threshold plus the
					// default REDD, so the conductive part is not removed here.
					Speech_thresh[i] = H[i] + nl2.REDDvalues[i];
					// The speech spectrum S is held for a 70 dB level and shifted by L - 70. The
					// maximum and minimum lie 15 dB above and below the rms level, each using the
					// gain at its own level.
					Speech_rms[i] = nl2.S[i] + rmsRAAG[i] + L - 70.0;
					Speech_max[i] = maxRAAG[i] + nl2.S[i] + L - 70.0 + 15.0;
					Speech_min[i] = minRAAG[i] + nl2.S[i] + L - 70.0 - 15.0;
				}

				// Prevent minus numbers.
				for (int i = 0; i < 19; i++)
				{
					Speech_rms[i] = Math.Max(0.0, Speech_rms[i]);
					Speech_max[i] = Math.Max(0.0, Speech_max[i]);
					Speech_min[i] = Math.Max(0.0, Speech_min[i]);
					Speech_thresh[i] = Math.Max(0.0, Speech_thresh[i]);
				}

				return (0);
			}

			catch
			{
				return (1);
			}
		} // end of int Speech_o_Gram_NL2(double &Speech_rms,...)

		public static int AidedThreshold_NL2(double[] AT, double[] AC, double[] BC, double[] CT, int dbOption,
			double[] ACother, int noOfAids, int limiting, int channels, int direction, int mic)
		{
			int m;

			double[] AC_sl = new double[9];
			double[] BC_sl = new double[9];

			double[] ABG = new double[9];
			double[] AC_slothr = new double[9];
			double[] AC_slHTL = new double[9];
			double[] H = new double[19];
			double[] K = new double[19];
			double[] REIG = new double[19];

			int dirmic;

			double[] thrChecker = new double[19];

			try
			{
				// convert AC and ACother to NL2 frequencies
				nl2.convertToNL2Freqs(AC, AC_slHTL);
				nl2.convertToNL2Freqs(ACother, AC_slothr);

				// if there is BC than ABG is set to ABG otherwise set ABG to zero
				for (m = 0; m < 9; m++)
				{
					if (BC[m] != 999.0)
					{
						nl2.GetAB(ABG, AC, BC);
						break;
					}
					else
						for (int i = 0; i < 9; i++)
							ABG[i] = 0.0;
				}

				// AC with the ABG removed
				for (m = 0; m < 9; m++)
				{
					AC_sl[m] = (AC_slHTL[m] - ABG[m]);
				}

				// zero any negative values

				for (m = 0; m < 9; m++)
				{
					BC_sl[m] = Math.Max(0.0, AC_sl[m]);
				}

				// convert the thresholds to 19 point frequencies
				nl2.convertToTOF(AC_slHTL, H);

				// obtain directional microphone offsets
				dirmic = nl2.getDirMicOffset(direction, mic);

				// input levels at the compression threshold
				for (m = 0; m < 19; m++)
				{
					// The first estimate uses the compression threshold input level at each
					// frequency, including the band correction.
					thrChecker[m] = nl2.uCT[m] + nl2.BWC[m];
				}

				for (m = 0; m < 19; m++)
				{
					if (dbOption == 1)
					{
						// With dbOption 1, K adds the MAF and replaces the individual REUR with
						// the average one (row 5).
						K[m] = nl2.MAF[m] - nl2.REURindiv[m] + nl2.REURvalues[5, dirmic, m];
					}
					else
					{
						K[m] = 0.0;
					}
				}

				for (int i = 0; i < 19; i++)
				{
					AT[i] = 0.0;

					RealEarInsertionGain_NL2(REIG, AC, BC, thrChecker[i], limiting, channels, direction, mic, ACother, noOfAids);

					AT[i] = (H[i] + K[i] - REIG[i]);

					// raise the level until the threshold is reached
					if (AT[i] > CT[i] + nl2.CF)
					{
						RealEarInsertionGain_NL2(REIG, AC, BC, (double)(AT[i] + nl2.BWC[i] - nl2.CF), limiting, channels, direction, mic,
						   ACother, noOfAids);

						while (AT[i] < (H[i] + K[i] - REIG[i]))
						{
							AT[i] = AT[i] + 1.0;
							RealEarInsertionGain_NL2(REIG, AC, BC, (AT[i] + nl2.BWC[i] - nl2.CF), limiting, channels, direction, mic, ACother, noOfAids);
						}
					}
				}

				for (int i = 0; i < 19; i++)
				{
					AT[i] = Math.Max(0.0, AT[i]);
				}

				return (0);
			}
			catch
			{
				return 1;
			}

		} // end of int AidedThreshold_NL2

		// crossover frequencies between the channels, derived from the audiogram
		public static int CrossOverFrequencies_NL2(double[] CFArray, int channels, double[] AC, double[] UnnamedParameter1, int[] FreqInCh)
		{
			double[] crossOver = new double[19];
			double mean = 0.0;
			double max = 0.0;
			double min = 0.0;
			double pos, lastPos, ratio, minRatio, octaves;
			int found;
			double[] H = new double[19];
			double[] AC_slHTL = new double[9];
			int i, ch;

			try
			{
				nl2.convertToNL2Freqs(AC, AC_slHTL);
				nl2.convertToTOF(AC_slHTL, H);

				// Entry 0 stays 0 Hz, so after sorting the lowest channel starts at 0. Entries the
				// search never sets also stay 0.
				for (i = 0; i < channels; i++)
					CFArray[i] = crossOver[i] = 0.0;

				if (channels <= 4)
				{
					// threshold levels at which the channels split
					if (channels != 1)
					{
						// The split levels are spread between the audiogram mean, min and max. For
						// example, with mean 40, min 20 and max 70 and three channels, the levels
						// are (80 + 20) / 3 = 33.3 and (80 + 70) / 3 = 50 dB.
						nl2.meanMaxMin(ref mean, ref max, ref min, H);
						if (channels == 2)
						{
							CFArray[1] = mean;
						}
						if (channels == 3)
						{
							CFArray[1] = (2.0 * mean + min) / 3.0;
							CFArray[2] = (2.0 * mean + max) / 3.0;
						}
						if (channels == 4)
						{
							CFArray[1] = (mean + min) / 2.0;
							CFArray[2] = mean;
							CFArray[3] = (mean + max) / 2.0;
						}
					}

					// frequencies where the audiogram crosses those levels
					for (ch = 1; ch < channels; ch++)
					{
						found = 0;
						lastPos = 0.0;
						// Only segments from index 3 to 17 are searched. The loop stops at 17 so
						// that H[i + 1] reaches the last of the 19 points at most.
						for (i = 3; i < 18; i++)
						{
							// Points marked 999 are not measured and are skipped. From index 15
							// upward the next point must also be measured, because the
							// interpolation reads H[i + 1].
							if ((H[i] != 999.0) && ((i < 15) || (H[i + 1] != 999.0)))
							{
								if (((H[i] <= CFArray[ch]) && (H[i + 1] > CFArray[ch])) || ((H[i] >= CFArray[ch]) && (H[i + 1] < CFArray[ch])))
								{
									// A flat segment, or a missing next point (999), would give a
									// zero or meaningless divisor, so the crossing is put halfway
									// between the two points.
									if ((H[i + 1] == H[i]) || (H[i + 1] == 999.0))
										pos = i + 0.5;
									else
										pos = (CFArray[ch] - H[i] + i * (H[i + 1] - H[i])) / (H[i + 1] - H[i]);

									if (found == 0)
										crossOver[ch] = 125.0 * Math.Pow(2.0, pos / 3.0);
									else
										crossOver[ch] = 125.0 * Math.Pow(2.0, (pos + lastPos) / 6.0);
									lastPos = pos;
									found = 1;
								}
							}
						}
					}

					// Crossings are found per level, not per frequency, so they are sorted into
					// ascending order before the per-channel limits are applied.
					nl2.sort(crossOver, channels);

					if (channels == 2)
					{
						crossOver[1] = Math.Max(crossOver[1], 700.0);
						crossOver[1] = Math.Min(crossOver[1], 2000.0);
						CFArray[1] = crossOver[1];
					}
					if (channels == 3)
					{
						crossOver[1] = Math.Max(crossOver[1], 500.0);
						crossOver[1] = Math.Min(crossOver[1], 1500.0);
						crossOver[2] = Math.Max(crossOver[2], 1000.0);
						crossOver[2] = Math.Min(crossOver[2], 3000.0);
						minRatio = 2.0;
						ratio = crossOver[2] / crossOver[1];
						if (ratio < minRatio)
						{
							// Both edges are moved by the same factor sqrt(minRatio / ratio) in
							// opposite directions, so their ratio becomes exactly minRatio and
							// their geometric centre is kept. For example, 1000 and 1500 Hz (ratio
							// 1.5) become about 866 and 1732 Hz (ratio 2).
							crossOver[1] = crossOver[1] / Math.Pow(minRatio / ratio, 0.5);
							crossOver[2] = crossOver[2] * Math.Pow(minRatio / ratio, 0.5);
						}
						CFArray[1] = crossOver[1];
						CFArray[2] = crossOver[2];
					}
					if (channels == 4)
					{
						crossOver[1] = Math.Max(crossOver[1], 500.0);
						crossOver[1] = Math.Min(crossOver[1], 1000.0);
						crossOver[2] = Math.Max(crossOver[2], 1000.0);
						crossOver[2] = Math.Min(crossOver[2], 2000.0);
						crossOver[3] = Math.Max(crossOver[3], 2000.0);
						crossOver[3] = Math.Min(crossOver[3], 4000.0);
						octaves = 2.0 / 3.0;
						// The minimum spacing between neighbouring crossovers is 2/3 octave, so
						// minRatio = 2^(2/3), about 1.587.
						minRatio = Math.Pow(2.0, octaves);
						ratio = crossOver[2] / crossOver[1];
						if (ratio < minRatio)
						{
							crossOver[1] = crossOver[1] / Math.Pow(minRatio / ratio, 0.5);
							crossOver[2] = crossOver[2] * Math.Pow(minRatio / ratio, 0.5);
						}
						ratio = crossOver[3] / crossOver[2];
						if (ratio < minRatio)
						{
							crossOver[2] = crossOver[2] / Math.Pow(minRatio / ratio, 0.5);
							crossOver[3] = crossOver[3] * Math.Pow(minRatio / ratio, 0.5);
						}
						ratio = crossOver[3] / crossOver[1];
						// The outer two crossovers must span at least 4/3 octave. If they do not,
						// they are pushed apart around their geometric centre and the middle one
						// is re-centred between them. This step runs after the pairwise checks, so
						// it can override them.
						if (ratio < Math.Pow(minRatio, 2.0))
						{
							crossOver[1] = crossOver[1] / (minRatio / Math.Pow(ratio, 0.5));
							crossOver[3] = crossOver[3] * (minRatio / Math.Pow(ratio, 0.5));
							crossOver[2] = Math.Pow(crossOver[1] * crossOver[3], 0.5);
						}
						CFArray[1] = crossOver[1];
						CFArray[2] = crossOver[2];
						CFArray[3] = crossOver[3];
					}

					// assign each frequency to its channel
					crossOver[channels] = 10000.0;
					for (ch = 1; ch <= channels; ch++)
					{
						for (i = 0; i < 19; i++)
						{
							if ((nl2.Frequency[i] >= crossOver[ch - 1]) && (nl2.Frequency[i] < crossOver[ch]))
								FreqInCh[i] = ch;
						}
					}
				}
				else
				{
					// many channels: equally spaced on a log scale
					double lowEdge = Math.Sqrt(20000.0);
					// With more than four channels the audiogram is ignored. The edges from about
					// 141 Hz (sqrt 20000) to about 8944 Hz (sqrt 8e7) are split into equal log
					// steps. For example, with 8 channels the ratio is 63.25^(1/8), about 1.68 per
					// channel. FreqInCh is not filled in this branch.
					double step = Math.Pow(Math.Sqrt(8e+07) / lowEdge, 1.0 / channels);
					for (ch = 1; ch < channels; ch++)
					{
						CFArray[ch] = lowEdge * Math.Pow(step, ch);
					}
				}
				return (0);
			}
			catch
			{
				return (1);
			}
		} // end of int CrossOverFrequencies_NL2

		// centre frequency index of each channel from the crossover frequencies
		public static int CenterFrequencies(int[] centerF, double[] CFArray, int channels)
		{
			try
			{
				if (channels == 1)
				{
					// A single channel is centred on index 11. Entry 0 of centerF is never
					// written, because channels are numbered from 1.
					centerF[1] = 11;
				}
				else
				{
					int ch;
					double lowEdge = Math.Sqrt(20000.0);
					double highEdge = Math.Sqrt(8e+07);
					// The centre index is 3 * log2(f / 125), where 3.321928 converts log10 to
					// log2, and f is the geometric mean of the channel's edges. For example, f =
					// 1000 Hz gives 3 * 3 = index 9. The lowest channel uses the 141 Hz edge as
					// its lower bound.
					centerF[1] = nl2.round(3.0 * (3.321928 * Math.Log10(Math.Sqrt(lowEdge * CFArray[1]) / 125.0)));
					for (ch = 2; ch < channels; ch++)
					{
						centerF[ch] = nl2.round(3.0 * (3.321928 * Math.Log10(Math.Sqrt(CFArray[ch - 1] * CFArray[ch]) / 125.0)));
					}
					// After the loop, ch equals channels, so this sets the top channel, whose
					// upper edge is about 8944 Hz.
					centerF[ch] = nl2.round(3.0 * (3.321928 * Math.Log10(Math.Sqrt(CFArray[ch - 1] * highEdge) / 125.0)));
				}
				return (0);
			}
			catch
			{
				return (1);
			}
		} // end of int CenterFrequencies

		public static int CompressionThreshold_NL2(double[] CT, int bandWidth, int selection, int WBCT, int aidType, int direction, int mic, int[] calcCh)
		{
			bool[] calc = new bool[19];
			try
			{
				// obtain directional microphone offsets
				int dirmic = nl2.getDirMicOffset(direction, mic);

				for (int i = 0; i < 19; i++)
				{
					// Only channels flagged 1 are recalculated. Any other value is treated as not
					// selected.
					if (calcCh[i] == 1)
						calc[i] = true;
					else
						calc[i] = false;
				}

				nl2.calcUCT(calc, CT, WBCT, bandWidth, selection, aidType, mic, direction);

				for (int m = 0; m < 19; m++)
				{
					if (bandWidth == 0)
					{
						// Selections 2 and 3 are coupler-based, so the microphone location effect
						// is added. Without a bandwidth setting the band correction is included.
						// With one, CF is used instead.
						if ((selection == 2) || (selection == 3))
							CT[m] = nl2.uCT[m] + nl2.BWC[m] + nl2.MLE[aidType, dirmic, m];
						else
							CT[m] = nl2.uCT[m] + nl2.BWC[m];
					}
					else
					{
						if ((selection == 2) || (selection == 3))
							CT[m] = nl2.uCT[m] + nl2.MLE[aidType, dirmic, m] + nl2.CF;
						else
							CT[m] = nl2.uCT[m] + nl2.CF;
					}
					// Results within half a dB of zero are stored as exactly 0.
					if ((CT[m] > -0.5) && (CT[m] < 0.5))
						CT[m] = 0.0;
				}
				return (0);
			}
			catch
			{
				return (1);
			}
		} // end of int CompressionThreshold_NL2

		// compression ratio per channel, from a line fitted to the aided input/output curve
		public static int CompressionRatio_NL2(double[] CR, int channels, int[] centreFreq, double[] AC, double[] BC, int direction, int mic, int limiting, double[] ACother, int noOfAids)
		{
			double[] AC_sl = new double[9];
			double[] BC_sl = new double[9];
			double[] ABG = new double[9];
			double[] AC_slothr = new double[9];
			double[] AC_slHTL = new double[9];
			double[] H = new double[19];
			double[] AB = new double[19];
			double[] RESR = new double[19];
			double[] REAG = new double[19];
			double output, slope;
			double[] inputs = new double[1000];
			double[] outputs = new double[1000];
			double sumIn, sumOut, sumInOut, sumInSq;
			int count, freq, ch, level;

			// convert AC and ACother to NL2 frequencies
			nl2.convertToNL2Freqs(AC, AC_slHTL);
			nl2.convertToNL2Freqs(ACother, AC_slothr);

			// if there is BC than ABG is set to ABG otherwise set ABG to zero
			for (int m = 0; m < 9; m++)
			{
				if (BC[m] != 999.0)
				{
					nl2.GetAB(ABG, AC, BC);
					break;
				}
				else
					for (int i = 0; i < 9; i++)
						ABG[i] = 0.0;
			}

			// AC with the ABG removed
			for (int m = 0; m < 9; m++)
			{
				AC_sl[m] = (AC_slHTL[m] - ABG[m]);
			}

			// zero any negative values
			for (int m = 0; m < 9; m++)
			{
				BC_sl[m] = Math.Max(0.0, AC_sl[m]);
			}

			// convert to 19 point frequencies
			nl2.convertToTOF(ABG, AB);
			nl2.convertToTOF(BC_sl, H);

			//set up RESR
			nl2.resr(RESR, H, AB, channels, limiting);

			// Channels are numbered from 1, so centreFreq and CR must have at least channels + 1
			// entries.
			for (ch = 1; ch <= channels; ch++)
			{
				freq = centreFreq[ch];

				// start at the compression threshold, but not below 50 dB
				level = (int)nl2.uCT[freq] + nl2.CF;
				// The fit starts at the channel's compression threshold. If the
				// bandwidth-corrected level of that threshold is below 50 dB, the start is raised
				// in 1 dB steps until it reaches 50.
				while (level + nl2.BWC[freq] < 50.0)
					level++;

				count = 0;
				RealEarAidedGain_NL2(REAG, AC, BC, level + nl2.BWC[freq] - nl2.CF, 0, channels, direction, mic, ACother, noOfAids);
				output = REAG[freq] + level;
				// Points are collected in 1 dB steps until the output reaches the RESR limit or
				// the bandwidth-corrected input reaches 81 dB. This keeps limiting out of the fit
				// and caps the number of points well below the 1000 slots.
				while ((output < RESR[freq]) && (level + nl2.BWC[freq] < 81.0))
				{
					outputs[count] = output;
					inputs[count] = level;
					level++;
					count++;
					RealEarAidedGain_NL2(REAG, AC, BC, level + nl2.BWC[freq] - nl2.CF, 0, channels, direction, mic, ACother, noOfAids);
					output = REAG[freq] + level;
				}

				// Fewer than two points cannot define a slope, so 999 marks the channel as having
				// no ratio.
				if (count < 2)
				{
					CR[ch] = 999.0;
				}
				else
				{
					sumIn = 0.0;
					sumOut = 0.0;
					sumInOut = 0.0;
					sumInSq = 0.0;
					for (int i = 0; i < count; i++)
					{
						sumIn += inputs[i];
						sumInSq += Math.Pow(inputs[i], 2.0);
						sumOut += outputs[i];
						sumInOut += inputs[i] * outputs[i];
					}
					// This is the least-squares slope of output against input over the collected
					// points. The compression ratio is its reciprocal, so a slope of 0.5 dB per dB
					// gives CR = 2.
					slope = (sumIn * sumOut - count * sumInOut) / (Math.Pow(sumIn, 2.0) - count * sumInSq);
					CR[ch] = 1.0 / slope;
				}
			}
			return (0);
		} // end of int CompressionRatio_NL2

		public static int setBWC(int channels, double[] crossOver)
		{
			nl2.setBWC(channels, crossOver);
			return (0);
		} // end of int setBWC

		// This function will return the MPO output
		public static int getMPO_NL2(double[] MPO, int type, double[] AC, double[] BC, int channels, int limiting)
		{
			double[] AC_sl = new double[9];
			double[] BC_sl = new double[9];
			double[] ABG = new double[9];
			double[] AC_frq = new double[9];
			double[] AB = new double[19];
			double[] H = new double[19];

			int m;

			nl2.convertToNL2Freqs(AC, AC_frq);

			// if there is BC than ABG is set to ABG otherwise set ABG to zero
			for (m = 0; m < 9; m++)
			{
				if (BC[m] != 999.0)
				{
					nl2.GetAB(ABG, AC, BC);
					break;
				}
				else
					for (int i = 0; i < 9; i++)
						ABG[i] = 0.0;
			}


			// AC with the ABG removed
			for (m = 0; m < 9; m++)
			{
				AC_sl[m] = (AC_frq[m] - ABG[m]);
			}


			// zero any negative values
			for (m = 0; m < 9; m++)
			{
				BC_sl[m] = Math.Max(0.0, AC_sl[m]);
			}

			// convert to 19 point frequencies
			nl2.convertToTOF(ABG, AB);
			nl2.convertToTOF(BC_sl, H);

			if (type == 0)
				nl2.resr(MPO, H, AB, channels, limiting);
			else
				nl2.sspl(MPO, H, AB, channels, limiting);

			return (0);
		} // end of int getMPO_NL2(double MPO[]


		// Speech Intelligibility Index
		public static double Get_SI_NL2(int s, double[] REAG, double[] Limit)
		{
			double sum = 0.0;
			double siggivenFlatTX = 0;

			for (int m = 0; m < 19; m++)
			{
				// The per-frequency speech levels above Limit are summed as energies (10^(dB/10))
				// and converted back to dB, with 8 dB added to the total. For example, two bands
				// at 0 dB give 10 * log10(2) + 8, about 11 dB.
				sum = sum + Math.Pow(10.0, ((nl2.speech[s + 1, m] + REAG[m]) - (Limit[m])) / 10.0);
			}
			siggivenFlatTX = 10.0 * System.Math.Log10(sum) + 8.0;
			return (siggivenFlatTX);
		} // end of double Get_SI_NL2(int s, double REAG[])


		public static double Get_SII(int nCompSpeed, double[] Speech_thresh, int s, double[] REAG, double[] REAGp, double[] REAGm, double[] REUR)
		{
			double A;
			double[] SIQ = new double[19];
			double SII = 0;

			for (int i = 0; i < 19; i++)
			{
				// The level factor is capped at 1. It falls linearly by 1/160 for each dB that the
				// aided speech exceeds S + 3 dB plus the REUR.
				SIQ[i] = Math.Min(1.0,
						   1.0 - ((nl2.speech[s, i] + REAG[i] - nl2.S[i] - 3.0 - REUR[i])) / 160.0);
			}


			switch (nCompSpeed)
			{
				case 0:
					A = 30.0;
					for (int i = 0; i < 19; i++)
					{
						if (Speech_thresh[i] != 999.0)
						{
							// Each band's audibility is the part of the speech range above
							// threshold, clipped to 0 and A and scaled by the importance I. The
							// speech range is taken as 15 dB above the level using the REAGp gain.
							// Thresholds marked 999 add nothing.
							SII = SII + Math.Max(0.0, Math.Min((nl2.speech[s, i] + REAGp[i] + 15.0 - Speech_thresh[i]), A))
								* nl2.I[i] / A;
						}
					}
					break;
				case 1:
					for (int i = 0; i < 19; i++)
					{
						// With compression, the range A widens by the gain difference between the
						// louder and quieter input levels. Any nCompSpeed other than 0 to 2
						// returns 0.
						A = 30.0 + REAGp[i] - REAGm[i];
						if (Speech_thresh[i] != 999.0)
						{
							SII = SII + Math.Max(0.0, Math.Min((nl2.speech[s, i] + REAGp[i] + 15.0 - Speech_thresh[i]), A))
								* nl2.I[i] / A;
						}
					}
					break;
				case 2:
					for (int i = 0; i < 19; i++)
					{
						A = 30.0 + REAGp[i] - REAGm[i];
						if (Speech_thresh[i] != 999.0)
						{
							SII = SII + Math.Max(0.0, Math.Min((nl2.speech[s, i] + REAGp[i] + 15.0 - Speech_thresh[i]), A))
								* nl2.I[i] / A;
						}
					}
					break;
			}
			return (SII);
		} // end of Get_SII

		public static int GetMLE(double[] MLE, int aidType, int direction, int mic)
		{
			// get index for selected dir / mic
			int dirmic = nl2.getDirMicOffset(direction, mic);

			for (int i = 0; i < 19; i++)
			{
				MLE[i] = nl2.MLE[aidType, dirmic, i];
			}
			return (0);
		} // end of GetMLE

		// returns the 19-point MAF, BWC and ESCD
		public static int ReturnValues_NL2(double[] MAF, double[] BWC, double[] ESCD)
		{
			for (int i = 0; i < 19; i++)
			{
				MAF[i] = nl2.MAF[i];
				BWC[i] = nl2.BWC[i];
				ESCD[i] = nl2.ESCD[i];
			}
			return 0;
		} // end of int ReturnValues_NL2(double MAF[], double BWC[], double ESCD[])

		public static int GetTubing_NL2(double[] Tubing, int tubing)
		{
			for (int i = 0; i < 19; i++)
			{
				Tubing[i] = nl2.Tubing[tubing, i];
			}
			return 0;
		} // end of  int GetTubing_NL2(double Tubing[])

		// return tubing correction based on ABC frequencies not double octaves
		public static int GetTubing9_NL2(double[] Tubing, int tubing)
		{
			Tubing[(int)ASSESSMENT.FI500] = nl2.Tubing[tubing, (int)ASSESSMENT.F500];
			Tubing[(int)ASSESSMENT.FI750] = nl2.Tubing[tubing, (int)ASSESSMENT.F750];
			Tubing[(int)ASSESSMENT.FI1000] = nl2.Tubing[tubing, (int)ASSESSMENT.F1000];
			Tubing[(int)ASSESSMENT.FI1500] = 0.285 * nl2.Tubing[tubing, (int)ASSESSMENT.F1500] + 0.715 * nl2.Tubing[tubing, (int)ASSESSMENT.F1600];

			Tubing[(int)ASSESSMENT.FI2000] = nl2.Tubing[tubing, (int)ASSESSMENT.F2000];
			Tubing[(int)ASSESSMENT.FI3000] = 0.23 * nl2.Tubing[tubing, (int)ASSESSMENT.F2500] + 0.77 * nl2.Tubing[tubing, (int)ASSESSMENT.F3000];
			Tubing[(int)ASSESSMENT.FI4000] = nl2.Tubing[tubing, (int)ASSESSMENT.F4000];
			Tubing[(int)ASSESSMENT.FI6000] = 0.23 * nl2.Tubing[tubing, (int)ASSESSMENT.F5000] + 0.77 * nl2.Tubing[tubing, (int)ASSESSMENT.F6000];

			Tubing[(int)ASSESSMENT.FI8000] = nl2.Tubing[tubing, (int)ASSESSMENT.F8000];

			return (0);

		} // end of int GetTubing9_NL2(double Tubing[], int tubing)

		// return 19-point vent correction
		public static int GetVentOut_NL2(double[] Ventout, int vent)
		{
			for (int i = 0; i < 19; i++)
			{
				Ventout[i] = nl2.VentOut[vent, i];
			}
			return 0;
		} // end of int GetVentOut_NL2(double Ventout[], int vent)

		// return vent correction based on ABC frequencies not double octaves
		public static int GetVentOut9_NL2(double[] Ventout, int vent)
		{
			Ventout[(int)ASSESSMENT.FI500] = nl2.VentOut[vent, (int)ASSESSMENT.F500];
			Ventout[(int)ASSESSMENT.FI750] = nl2.VentOut[vent, (int)ASSESSMENT.F750];
			Ventout[(int)ASSESSMENT.FI1000] = nl2.VentOut[vent, (int)ASSESSMENT.F1000];
			Ventout[(int)ASSESSMENT.FI1500] = 0.285 * nl2.VentOut[vent, (int)ASSESSMENT.F1500] + 0.715 * nl2.VentOut[vent, (int)ASSESSMENT.F1600];

			Ventout[(int)ASSESSMENT.FI2000] = nl2.VentOut[vent, (int)ASSESSMENT.F2000];
			Ventout[(int)ASSESSMENT.FI3000] = 0.23 * nl2.VentOut[vent, (int)ASSESSMENT.F2500] + 0.77 * nl2.VentOut[vent, (int)ASSESSMENT.F3000];
			Ventout[(int)ASSESSMENT.FI4000] = nl2.VentOut[vent, (int)ASSESSMENT.F4000];
			Ventout[(int)ASSESSMENT.FI6000] = 0.23 * nl2.VentOut[vent, (int)ASSESSMENT.F5000] + 0.77 * nl2.VentOut[vent, (int)ASSESSMENT.F6000];

			Ventout[(int)ASSESSMENT.FI8000] = nl2.VentOut[vent, (int)ASSESSMENT.F8000];

			return (0);

		} // end of int GetVentOut9_NL2(double Ventout[], int vent)


		// setters
		public static void SetAdultChild(int adultChild, int dateOfBirth)
		{

			int date; // year month day format
			int day, month, year;
			int[] d = new int[3];

			if (adultChild == 2)
			{
				// automatic: decide from the age
				nl2.getCurrentDate(d);
				day = d[0];
				month = d[1];
				year = d[2];
				date = year * 10000 + month * 100 + day;
				// In automatic mode, an age index of 0 selects child (1). Any other index selects
				// adult (0).
				if (nl2.ageIndex2(date, dateOfBirth) == 0)
					nl2.nAdultChild = 1;
				else
					nl2.nAdultChild = 0;

			}
			else
				nl2.nAdultChild = adultChild;
		} // end of void SetAdultChild(int adultChild, int dateOfBirth)

		public static void SetExperience(int experience)
		{
			nl2.nExperience = experience;
		} // end of void SetExperience(int experience)

		public static void SetCompSpeed(int compSpeed)
		{
			nl2.nCompSpeed = compSpeed;
		} // end of SetCompSpeed(int compSpeed)

		public static void SetTonalLanguage(int tonal)
		{
			nl2.nTonal = tonal;
		} // end of void SetTonalLanguage(int tonal)

		public static void SetGender(int gender)
		{
			nl2.nGender = gender;
		} //  end of SetGender(int gender)

		// correct the old tubing list to NL2
		public static int correctTubing(int tubing)
		{
			// Maps the older GUI tubing index to the NL2 table index. An index outside 0 to 7 maps
			// to 0.
			int correctedTubing = 0;
			switch (tubing)
			{
				case 0:
					correctedTubing = 0;
					break;
				case 1:
					correctedTubing = 1;
					break;
				case 2:
					correctedTubing = 6;
					break;
				case 3:
					correctedTubing = 7;
					break;
				case 4:
					correctedTubing = 2;
					break;
				case 5:
					correctedTubing = 8;
					break;
				case 6:
					correctedTubing = 9;
					break;
				case 7:
					correctedTubing = 5;
					break;
			}
			return correctedTubing;
		} //  end of  int correctTubing(int tubing)

		// correct the old vent list to NL2
		public static int correctVent(int vent)
		{
			// Maps the older GUI vent index to the NL2 table index. An index outside 0 to 5 maps
			// to 0.
			int correctedVent = 0;
			switch (vent)
			{
				case 0:
					correctedVent = 0;
					break;
				case 1:
					correctedVent = 1;
					break;
				case 2:
					correctedVent = 3;
					break;
				case 3:
					correctedVent = 4;
					break;
				case 4:
					correctedVent = 5;
					break;
				case 5:
					correctedVent = 6;
					break;
			}
			return correctedVent;
		} //  end of  int correctVent(int vent)


		public static int GetRECDindiv(double[] RECD, int RECDmeasType, int dateOfBirth, int UnnamedParameter1, int tubing, int vent)
		{
			try
			{
				// GUI only caters for old tubing and vent indexes
				tubing = correctTubing(tubing);
				vent = correctVent(vent);
				
				if (RECDmeasType == 0)
				{
					// These wrappers take the GUI tubing and vent indexes and translate them
					// first, while the _NL2 methods expect NL2 indexes directly.
					nl2.GetRECDpred(RECD, dateOfBirth, 0, false);
					for (int i = 0; i < 19; i++)
						RECD[i] += nl2.Tubing[tubing, i] + nl2.VentOut[vent, i];
				}
				else
				{
					for (int i = 0; i < 19; i++)
					{
						RECD[i] = nl2.RECDh_indiv[i];
						// HA1_HA2 is added to the stored RECD only for measurement type 2.
						if (RECDmeasType == 2)
							RECD[i] += nl2.HA1_HA2[i];
					}
				}
				return (0);
			}
			catch
			{
				return (1);
			}

		} // end of int GetRECDindiv(double RECD[]...

		// as previous one but return 9-point ABC frequencies instead of 19-point frequencies
		public static int GetRECDindiv9(double[] RECD, int RECDmeasType, int dateOfBirth, int UnnamedParameter1, int tubing, int vent)
		{
			// GUI only caters for old tubing and vent indexes
			tubing = correctTubing(tubing);
			vent = correctVent(vent);
	
			double[] outRECD = new double[19];
			
			if (RECDmeasType == 0)
			{
				nl2.GetRECDpred(outRECD, dateOfBirth, 0, false);
				for (int i = 0; i < 19; i++)
					outRECD[i] += nl2.Tubing[tubing, i] + nl2.VentOut[vent, i];
			}
			else
			{
				for (int i = 0; i < 19; i++)
				{
					outRECD[i] = nl2.RECDh_indiv[i];
					if (RECDmeasType == 2)
						outRECD[i] += nl2.HA1_HA2[i];
				}
			}

			RECD[(int)ASSESSMENT.FI500] = outRECD[(int)ASSESSMENT.F500];
			RECD[(int)ASSESSMENT.FI750] = outRECD[(int)ASSESSMENT.F750];
			RECD[(int)ASSESSMENT.FI1000] = outRECD[(int)ASSESSMENT.F1000];
			RECD[(int)ASSESSMENT.FI1500] = 0.285 * outRECD[(int)ASSESSMENT.F1500] + 0.715 * outRECD[(int)ASSESSMENT.F1600];

			RECD[(int)ASSESSMENT.FI2000] = outRECD[(int)ASSESSMENT.F2000];
			RECD[(int)ASSESSMENT.FI3000] = 0.23 * outRECD[(int)ASSESSMENT.F2500] + 0.77 * outRECD[(int)ASSESSMENT.F3000];
			RECD[(int)ASSESSMENT.FI4000] = outRECD[(int)ASSESSMENT.F4000];
			RECD[(int)ASSESSMENT.FI6000] = 0.23 * outRECD[(int)ASSESSMENT.F5000] + 0.77 * outRECD[(int)ASSESSMENT.F6000];

			RECD[(int)ASSESSMENT.FI8000] = outRECD[(int)ASSESSMENT.F8000];

			return (0);
		} // end of int GetRECDindiv9(double RECD[], int RECDmeasType, int dateOfBirth, int UnnamedParameter1, int tubing, int vent)


		public static int RealEarInsertionGain(double[] REIG, int[] AC, int[] BC, int L, int limiting, int channels,
			int direction, int mic, int[] ACother, int noOfAids)
		{
			double[] newAC = new double[9];
			double[] newBC = new double[9];
			double[] newACother = new double[9];

			for (int m = 0; m < 9; m++)
			{
				newAC[m] = AC[m];
				newBC[m] = BC[m];
				newACother[m] = ACother[m];
			}

			RealEarInsertionGain_NL2(REIG, newAC, newBC, L, limiting, channels, direction, mic, newACother, noOfAids);

			return (0);
		} // end of int RealEarInsertionGain(double REIG[], int AC[], int BC[], int L, int limiting, int channels,

		public static int RealEarAidedGain(double[] REAG, int[] AC, int[] BC, int L, int direction, int mic, int limiting,
			int channels, int[] ACother, int noOfAids, bool UnnamedParameter1, int UnnamedParameter2)  // last two parameters not used but are in GUI version
		{
			double[] newAC = new double[9];
			double[] newBC = new double[9];
			double[] newACother = new double[9];

			for (int m = 0; m < 9; m++)
			{
				newAC[m] = AC[m];
				newBC[m] = BC[m];
				newACother[m] = ACother[m];
			}

			RealEarAidedGain_NL2(REAG, newAC, newBC, L, limiting, channels, direction, mic, newACother, noOfAids);

			return (0);
		} // end of int RealEarAidedGain(double REAG[], int AC[], int BC[], int L, int limiting, int channels...

		public static int TccCouplerGain(double[] TccCG, int[] AC, int[] BC, int L, int direction, int mic, int limiting, int channels,
			int target, int aidType, int[] ACother, int noOfAids, bool UnnamedParameter1, int UnnamedParameter2, int tubing, int vent, int RECDmeasType, int[] lineType)
		{
			double[] newAC = new double[9];
			double[] newBC = new double[9];
			double[] newACother = new double[9];

			// GUI only caters for old tubing and vent indexes
			tubing = correctTubing(tubing);
			vent = correctVent(vent);

			for (int m = 0; m < 9; m++)
			{
				newAC[m] = AC[m];
				newBC[m] = BC[m];
				newACother[m] = ACother[m];
			}

			TccCouplerGain_NL2(TccCG, newAC, newBC, L, limiting, channels, direction, mic, target, aidType, newACother, noOfAids,
				tubing, vent, RECDmeasType, lineType);


			return (0);
		} // end of int TccCouplerGain(double TccCG[], int AC[], int BC[], int L, int direction, int mic, int limiting, 


		public static int EarSimulatorGain(double[] ESG, int[] AC, int[] BC, int L, int direction, int mic, int limiting, int channels,
			int target, int aidType, int[] ACother, int noOfAids, int tubing, int vent, int RECDmeasType, int[] lineType)
		{
			double[] newAC = new double[9];
			double[] newBC = new double[9];
			double[] newACother = new double[9];

			// GUI only caters for old tubing and vent indexes
			tubing = correctTubing(tubing);
			vent = correctVent(vent);

			for (int m = 0; m < 9; m++)
			{
				newAC[m] = AC[m];
				newBC[m] = BC[m];
				newACother[m] = ACother[m];
			}


			EarSimulatorGain_NL2(ESG, newAC, newBC, L, direction, mic, limiting, channels, target, aidType, newACother, noOfAids,
				tubing, vent, RECDmeasType, lineType);


			return (0);
		} // end of int EarSimulatorGain(double ESG[], int AC[], int BC[], int L, int limiting, int channels,...


		public static int RealEarInputOutputCurve(double[] REIO, double[] REIOunl, int[] AC, int[] BC, int graphFreq, int startLevel, int finishLevel,
			int direction, int mic, int limiting, int channels, int target, int[] ACother, int noOfAids)
		{
			double[] newAC = new double[9];
			double[] newBC = new double[9];
			double[] newACother = new double[9];

			for (int m = 0; m < 9; m++)
			{
				newAC[m] = AC[m];
				newBC[m] = BC[m];
				newACother[m] = ACother[m];
			}

			RealEarInputOutputCurve_NL2(REIO, REIOunl, newAC, newBC, graphFreq, startLevel, finishLevel,
				limiting, channels, direction, mic, target, newACother, noOfAids);

			return (0);
		} // end of int RealEarInputOutputCurve(double REIO[], int AC[], int BC[], int graphFreq, int startLevel, int finishLevel,

		public static int TccInputOutputCurve(double[] TccIO, double[] TccIOunl, int[] AC, int[] BC, int graphFreq, int startLevel,
			int finishLevel, int direction, int mic, int limiting, int channels, int target, int aidType, int[] ACother, int noOfAids, int tubing, int vent, int RECDmeasType, int[] lineType)
		{
			double[] newAC = new double[9];
			double[] newBC = new double[9];
			double[] newACother = new double[9];

			// GUI only caters for old tubing and vent indexes
			tubing = correctTubing(tubing);
			vent = correctVent(vent);

			for (int m = 0; m < 9; m++)
			{
				newAC[m] = AC[m];
				newBC[m] = BC[m];
				newACother[m] = ACother[m];
			}

			TccInputOutputCurve_NL2(TccIO, TccIOunl, newAC, newBC, graphFreq, startLevel, finishLevel,
				limiting, channels, direction, mic, target, aidType, newACother, noOfAids, tubing, vent, RECDmeasType, lineType);

			return (0);
		} // end of int TccInputOutputCurve(double TccIO[], int AC[], int BC[], int graphFreq, int startLevel, int finishLevel,


		public static int EarSimulatorInputOutputCurve(double[] ESIO, double[] ESIOunl, int[] AC, int[] BC, int graphFreq, int startLevel,
			int finishLevel, int direction, int mic, int limiting, int channels, int target, int aidType, int[] ACother, int noOfAids, int tubing, int vent, int RECDmeasType, int[] lineType)
		{
			double[] newAC = new double[9];
			double[] newBC = new double[9];
			double[] newACother = new double[9];

			// GUI only caters for old tubing and vent indexes
			tubing = correctTubing(tubing);
			vent = correctVent(vent);

			for (int m = 0; m < 9; m++)
			{
				newAC[m] = AC[m];
				newBC[m] = BC[m];
				newACother[m] = ACother[m];
			}

			EarSimulatorInputOutputCurve_NL2(ESIO, ESIOunl, newAC, newBC, graphFreq, startLevel, finishLevel,
				limiting, channels, direction, mic, target, aidType, newACother, noOfAids, tubing, vent, RECDmeasType, lineType);

			return (0);
		} // end of int EarSimulatorInputOutputCurve(double ESIO[], int AC[], int BC[], int graphFreq, int startLevel, int finishLevel,

		public static int CompressionRatio(double[] CR, int channels, double[] UnnamedParameter1, int[] centreFreq, int[] AC, int[] BC,
			int direction, int mic, int limiting, int[] ACother, int noOfAids)
		{
			double[] newAC = new double[9];
			double[] newBC = new double[9];
			double[] newACother = new double[9];

			for (int m = 0; m < 9; m++)
			{
				newAC[m] = AC[m];
				newBC[m] = BC[m];
				newACother[m] = ACother[m];
			}

			CompressionRatio_NL2(CR, channels, centreFreq, newAC, newBC, direction, mic, limiting, newACother, noOfAids);

			return (0);
		} // end of int CompressionRatio

		public static int getMPO(double[] MPO, int type, int[] AC, int[] BC, int channels, int limiting)
		{
			double[] newAC = new double[9];
			double[] newBC = new double[9];

			for (int m = 0; m < 9; m++)
			{
				newAC[m] = AC[m];
				newBC[m] = BC[m];
			}

			getMPO_NL2(MPO, type, newAC, newBC, channels, limiting);

			return (0);
		} // end of int getMPO

		public static int CompressionThreshold(double[] CT, int bandWidth, int selection, int WBCT, int aidType, int direction, int mic, bool[] calcCh)
		{
			int[] calc = new int[19];

			for (int m = 0; m < 19; m++)
			{
				if (calcCh[m])
					calc[m] = 1;
				else
					calc[m] = 0;
			}

			CompressionThreshold_NL2(CT, bandWidth, selection, WBCT, aidType, direction, mic, calc);

			return (0);
		} // end of int CompressionThreshold

		public static int ReturnValues(double[] MAF, double[] BWC, double[] ESCD, int UnnamedParameter1, int UnnamedParameter2)
		{
			ReturnValues_NL2(MAF, BWC, ESCD);
			return (0);
		} // end of int ReturnValues

		public static int CrossOverFrequencies(double[] CFArray, int channels, int[] AC, int[] BC, int[] FreqInCh)
		{
			double[] newAC = new double[9];
			double[] newBC = new double[9];

			for (int m = 0; m < 9; m++)
			{
				newAC[m] = AC[m];
				newBC[m] = BC[m];
			}

			CrossOverFrequencies_NL2(CFArray, channels, newAC, newBC, FreqInCh);

			return (0);
		} // end of int CrossOverFrequencies

		public static int Speech_o_Gram(double[] Speech_rms, double[] Speech_max, double[] Speech_min, double[] Speech_thresh,
			int[] AC, int[] BC, double L, int direction, int mic, int[] ACother, int noOfAids)
		{
			double[] newAC = new double[9];
			double[] newBC = new double[9];
			double[] newACother = new double[9];

			for (int m = 0; m < 9; m++)
			{
				newAC[m] = AC[m];
				newBC[m] = BC[m];
				newACother[m] = ACother[m];
			}

			// Limiting is fixed at 0 and channels at 1 for this wrapper.
			Speech_o_Gram_NL2(Speech_rms, Speech_max, Speech_min, Speech_thresh, newAC, newBC, L, 0, 1, direction, mic, newACother, noOfAids);

			return (0);
		} // end of int Speech_o_Gram

		public static int AidedThreshold(double[] AT, int[] AC, int[] BC, double[] CT, int dbOption, int[] ACother, int noOfAids,
			int direction, int mic)
		{
			double[] newAC = new double[9];
			double[] newBC = new double[9];
			double[] newACother = new double[9];

			for (int m = 0; m < 9; m++)
			{
				newAC[m] = AC[m];
				newBC[m] = BC[m];
				newACother[m] = ACother[m];
			}

			AidedThreshold_NL2(AT, newAC, newBC, CT, dbOption, newACother, noOfAids, 0, 1, direction, mic);

			return (0);
		} // end of int AidedThreshold

		public static double Get_SI(double[] UnnamedParameter1, int s, double[] REAG, double[] Limit)
		{
			return (Get_SI_NL2(s, REAG, Limit));
		} // end of double Get_SI

		public static int Discrim(int UnnamedParameter1, int[] UnnamedParameter2, int[] UnnamedParameter3, int[] result)
		{
			// Every one of the 19 entries is set to 1, whatever the inputs.
			for (int m = 0; m < 19; m++)
				result[m] = 1;
			return (0);
		} // end of int Discrim

		// return the Gain at a level for each channel centre frequency
		public static int GainAt(double[] Gain, int level, int channels, int bandWidth, int selection, int[] centreFreq,
			int[] AC, int[] BC, int direction, int mic, int limiting, int target, int aidType, int[] ACother, int noOfAids, int tubing, int vent, int RECDmeasType)
		{
			int centreFreqIndex;

			int tempIn;
			double[] tempArr = new double[19];
			double[] dbl_AC = new double[9];
			double[] dbl_BC = new double[9];
			double[] dbl_ACother = new double[9];
			double[] ACsl = new double[9];
			double[] BCsl = new double[9];

			double[] ABG = new double[9];
			double[] AC_frq = new double[9];
			double[] AB = new double[19];
			double[] AC_slothr = new double[9];

			double[] H = new double[19];
			double[] RESR = new double[19];

			int[] lineType = new int[19];

			// GUI only caters for old tubing and vent indexes
			tubing = correctTubing(tubing);
			vent = correctVent(vent);

			for (int i = 0; i < 9; i++)
			{
				dbl_AC[i] = AC[i];
				dbl_BC[i] = BC[i];
				dbl_ACother[i] = ACother[i];
			}

			// convert AC and ACother to NL2 frequencies
			nl2.convertToNL2Freqs(dbl_AC, AC_frq);
			nl2.convertToNL2Freqs(dbl_ACother, AC_slothr);


			// if there is BC than ABG is set to ABG otherwise set ABG to zero
			for (int i = 0; i < 9; i++)
			{
				if (dbl_BC[i] != 999.0)
				{
					nl2.GetAB(ABG, dbl_AC, dbl_BC);
					break;
				}
				else
					for (int j = 0; j < 9; j++)
						ABG[j] = 0.0;
			}

			// AC with the ABG removed
			for (int i = 0; i < 9; i++)
			{
				ACsl[i] = (AC_frq[i] - ABG[i]);
			}

			// zero any negative values
			for (int i = 0; i < 9; i++)
			{
				BCsl[i] = Math.Max(0.0, ACsl[i]);
			}

			// convert to 19 point frequencies
			nl2.convertToTOF(ABG, AB);
			nl2.convertToTOF(BCsl, H);

			// obtain directional microphone offsets
			int dirmic = nl2.getDirMicOffset(direction, mic);

			//set up RESR
			nl2.resr(RESR, H, AB, channels, limiting);

			for (int j = 1; j <= channels; j++)
			{
				centreFreqIndex = centreFreq[j];

				// Without a bandwidth setting, the level is used as given. Otherwise it is shifted
				// to the channel centre band and truncated.
				if (bandWidth == 0)
					tempIn = level;
				else
					tempIn = (int)(level + nl2.BWC[centreFreqIndex] - nl2.CF);



				if (selection == 0)
				{
					nl2.RealEarAidedGain_NL2_Internal(tempArr, dbl_AC, dbl_BC, tempIn, limiting, channels, direction, mic, dbl_ACother, noOfAids, true, level);
					// Selection 0 caps the aided output at RESR, then removes the input level and
					// the average REUR, which yields an insertion gain.
					Gain[j] = Math.Min(tempArr[centreFreqIndex] + tempIn, RESR[centreFreqIndex]) - tempIn - nl2.REURvalues[5, dirmic, centreFreqIndex];
				}

				if (selection == 1)
				{
					nl2.RealEarAidedGain_NL2_Internal(tempArr, dbl_AC, dbl_BC, tempIn, limiting, channels, direction, mic, dbl_ACother, noOfAids, true, level);
					Gain[j] = tempArr[centreFreqIndex];
				}

				if ((selection == 2) || (selection == 3))
				{
					TccCouplerGain_NL2_Internal(tempArr, dbl_AC, dbl_BC, tempIn, limiting, channels, direction, mic, target, aidType,
					  dbl_ACother, noOfAids, true, level, tubing, vent, RECDmeasType, lineType);
					Gain[j] = tempArr[centreFreqIndex];

					// ear simulator correction
					if (selection == 3)
						Gain[j] = Gain[j] + nl2.ESCD[centreFreqIndex];
				}
			}
			return (0);
		} // end of int GainAt(double Gain[]...


		// return tubing as array
		public static int GetTubing(double[] Tubing, int tubing)
		{
			// GUI only caters for old tubing indexes
			tubing = correctTubing(tubing);

			for (int i = 0; i < 19; i++)
			{
				Tubing[i] = nl2.Tubing[tubing, i];
			}
			return 0;
		} // end of int GetTubing(double Tubing[], int tubing)

		// return tubing correction based on ABC frequencies not double octaves
		public static int GetTubing9(double[] Tubing, int tubing)
		{
			// GUI only caters for old tubing indexes
			tubing = correctTubing(tubing);

			Tubing[(int)ASSESSMENT.FI500] = nl2.Tubing[tubing, (int)ASSESSMENT.F500];
			Tubing[(int)ASSESSMENT.FI750] = nl2.Tubing[tubing, (int)ASSESSMENT.F750];
			Tubing[(int)ASSESSMENT.FI1000] = nl2.Tubing[tubing, (int)ASSESSMENT.F1000];
			Tubing[(int)ASSESSMENT.FI1500] = 0.285 * nl2.Tubing[tubing, (int)ASSESSMENT.F1500] + 0.715 * nl2.Tubing[tubing, (int)ASSESSMENT.F1600];

			Tubing[(int)ASSESSMENT.FI2000] = nl2.Tubing[tubing, (int)ASSESSMENT.F2000];
			Tubing[(int)ASSESSMENT.FI3000] = 0.23 * nl2.Tubing[tubing, (int)ASSESSMENT.F2500] + 0.77 * nl2.Tubing[tubing, (int)ASSESSMENT.F3000];
			Tubing[(int)ASSESSMENT.FI4000] = nl2.Tubing[tubing, (int)ASSESSMENT.F4000];
			Tubing[(int)ASSESSMENT.FI6000] = 0.23 * nl2.Tubing[tubing, (int)ASSESSMENT.F5000] + 0.77 * nl2.Tubing[tubing, (int)ASSESSMENT.F6000];

			Tubing[(int)ASSESSMENT.FI8000] = nl2.Tubing[tubing, (int)ASSESSMENT.F8000];

			return (0);

		} // end of int GetTubing9(double Tubing[], int tubing)

		// return 19-point vent correction
		public static int GetVentOut(double[] Ventout, int vent)
		{
			// GUI only caters for old vent indexes
			vent = correctVent(vent);

			for (int i = 0; i < 19; i++)
			{
				Ventout[i] = nl2.VentOut[vent, i];
			}
			return 0;
		} // end of int GetVentOut(double Ventout[], int vent)

		// return vent correction based on ABC frequencies not double octaves
		public static int GetVentOut9(double[] Ventout, int vent)
		{
			// GUI only caters for old vent indexes
			vent = correctVent(vent);

			Ventout[(int)ASSESSMENT.FI500] = nl2.VentOut[vent, (int)ASSESSMENT.F500];
			Ventout[(int)ASSESSMENT.FI750] = nl2.VentOut[vent, (int)ASSESSMENT.F750];
			Ventout[(int)ASSESSMENT.FI1000] = nl2.VentOut[vent, (int)ASSESSMENT.F1000];
			Ventout[(int)ASSESSMENT.FI1500] = 0.285 * nl2.VentOut[vent, (int)ASSESSMENT.F1500] + 0.715 * nl2.VentOut[vent, (int)ASSESSMENT.F1600];

			Ventout[(int)ASSESSMENT.FI2000] = nl2.VentOut[vent, (int)ASSESSMENT.F2000];
			Ventout[(int)ASSESSMENT.FI3000] = 0.23 * nl2.VentOut[vent, (int)ASSESSMENT.F2500] + 0.77 * nl2.VentOut[vent, (int)ASSESSMENT.F3000];
			Ventout[(int)ASSESSMENT.FI4000] = nl2.VentOut[vent, (int)ASSESSMENT.F4000];
			Ventout[(int)ASSESSMENT.FI6000] = 0.23 * nl2.VentOut[vent, (int)ASSESSMENT.F5000] + 0.77 * nl2.VentOut[vent, (int)ASSESSMENT.F6000];

			Ventout[(int)ASSESSMENT.FI8000] = nl2.VentOut[vent, (int)ASSESSMENT.F8000];

			return (0);

		} // end of int GetVentOut9(double Ventout[], int vent)

		// test function
		public static double test_tansigLocal(double input)
		{
			return (nl2.tansigLocal(input));
		} // end of  double test_tansigLocal(double input)

		// test function
		public static int test_ageIndex(int d1, int d2) { return (nl2.ageIndex(d1, d2)); } // end of test_ageIndex

		// test function
		public static int test_ageIndex2(int d1, int d2) { return (nl2.ageIndex2(d1, d2)); } // end of test_ageIndex2

		// test function
		public static int test_ageMonths(int d1, int d2) { return (nl2.ageMonths(d1, d2)); } // end of test_agemonths

		// test function
		public static int test_round(double d) { return (nl2.round(d)); } // end of test_round

		// test function
		public static double test_T(int noOfAids, double AC, double ACother, double L) { return (nl2.T(noOfAids, AC, ACother, L)); } // end of test_T

		// test function
		public static int test_daysInMonth(int month, int year) { return (nl2.daysInMonth(month, year)); } // end of test_daysInMonth

		// test function
		public static int test_getDirMicOffset(int direction, int mic) { return (nl2.getDirMicOffset(direction, mic)); } // end of test_getDirMicOffSet

		public static void test_meanMaxMin(ref double mean, ref double max, ref double min, double[] AC) { nl2.meanMaxMin(ref mean, ref max, ref min, AC); } // end of test_meanMaxMin

		public static void test_reig_calc(double[] outputHat, double[] HTL, double dbSPL, double[] ACother, double[] ABG,
			int noOfAids, int compSpeed) { nl2.reig_calc(outputHat, HTL, dbSPL, ACother, ABG, noOfAids, compSpeed); }

		// test function for bin datapoints returns double array based off type number request
		public static void test_ExtractBinResource(int UnnamedParameter1, double[] DataPts, ref double rows,
			int type)
		{
			switch (type)
			{
				case 0:
					nl2.ExtractBinResource(IDR_IB, nl2.inputBias, ref nl2.iB_Rows);
					for (int i = 0; i < 20; i++)
					{
						DataPts[i] = (nl2.inputBias[i]);
					}
					rows = nl2.iB_Rows;
					break;
				case 1:
					nl2.ExtractBinResource(IDR_HB, nl2.hiddenBias, ref nl2.hB_Rows);
					for (int i = 0; i < 20; i++)
					{
						DataPts[i] = (nl2.hiddenBias[i]);
					}
					rows = nl2.hB_Rows;
					break;
				case 2:
					nl2.ExtractBinResource(IDR_OB, nl2.outputBias, ref nl2.oB_Rows);
					for (int i = 0; i < 20; i++)
					{
						DataPts[i] = (nl2.outputBias[i]);
					}
					rows = nl2.oB_Rows;
					break;
				case 3:
					nl2.ExtractBinResource(IDR_IBCR, nl2.inputBiasCR, ref nl2.iB_RowsCR);
					for (int i = 0; i < 20; i++)
					{
						DataPts[i] = (nl2.inputBiasCR[i]);
					}
					rows = nl2.iB_RowsCR;
					break;
				case 4:
					nl2.ExtractBinResource(IDR_HBCR, nl2.hiddenBiasCR, ref nl2.hB_RowsCR);
					for (int i = 0; i < 20; i++)
					{
						DataPts[i] = (nl2.hiddenBiasCR[i]);
					}
					rows = nl2.hB_RowsCR;
					break;
				case 5:
					nl2.ExtractBinResource(IDR_OBCR, nl2.outputBiasCR, ref nl2.oB_RowsCR);
					for (int i = 0; i < 20; i++)
					{
						DataPts[i] = (nl2.outputBiasCR[i]);
					}
					rows = nl2.oB_RowsCR;
					break;
			} // end of switch(type)
		} // end of test_ExtractBinResource(..

		// test function for bin data points  returns a two column array and requires cols
		public static void test_ExtractBinResource2(int UnnamedParameter1, double[,] DataPts, ref double rows,
			ref double cols, int type)
		{
			switch (type)
			{
				case 0:
					nl2.ExtractBinResource2(IDR_IW, nl2.inputWeights, ref nl2.iW_Rows, ref nl2.iW_Cols);
					for (int i = 0; i < 20; i++)
					{
						for (int j = 0; j < 20; j++)
						{
							// The weights are stored in one flat array, read with the column index
							// multiplied by the stored column count.
							DataPts[i, j] = (nl2.inputWeights[i + j * (int)(nl2.iW_ColsCR)]);
						}
					}
					rows = (nl2.iW_Rows);
					cols = (nl2.iW_Cols);
					break;
				case 1:
					nl2.ExtractBinResource2(IDR_HW, nl2.hiddenWeights, ref nl2.hW_Rows, ref nl2.hW_Cols);
					for (int i = 0; i < 20; i++)
					{
						for (int j = 0; j < 20; j++)
						{
							DataPts[i, j] = (nl2.hiddenWeights[i + j * (int)(nl2.hW_ColsCR)]);
						}
					}
					rows = (nl2.hW_Rows);
					cols = (nl2.hW_Cols);
					break;
				case 2:
					nl2.ExtractBinResource2(IDR_OW, nl2.outputWeights, ref nl2.oW_Rows, ref nl2.oW_Cols);
					for (int i = 0; i < 20; i++)
					{
						for (int j = 0; j < 20; j++)
						{
							DataPts[i, j] = (nl2.outputWeights[i + j * (int)(nl2.oW_ColsCR)]);
						}
					}
					rows = (nl2.oW_Rows);
					cols = (nl2.oW_Cols);
					break;
				case 3:
					nl2.ExtractBinResource2(IDR_IWCR, nl2.inputWeightsCR, ref nl2.iW_RowsCR, ref nl2.iW_ColsCR);
					for (int i = 0; i < 20; i++)
					{
						for (int j = 0; j < 20; j++)
						{
							DataPts[i, j] = (nl2.inputWeightsCR[i + j * (int)(nl2.iW_ColsCR)]);
						}
					}
					rows = (nl2.iW_RowsCR);
					cols = (nl2.iW_ColsCR);
					break;
				case 4:
					nl2.ExtractBinResource2(IDR_HWCR, nl2.hiddenWeightsCR, ref nl2.hW_RowsCR, ref nl2.hW_ColsCR);
					for (int i = 0; i < 20; i++)
					{
						for (int j = 0; j < 20; j++)
						{
							DataPts[i, j] = (nl2.hiddenWeightsCR[i + j * (int)(nl2.hW_ColsCR)]);
						}
					}
					rows = (nl2.hW_RowsCR);
					cols = (nl2.hW_ColsCR);
					break;
				case 5:
					nl2.ExtractBinResource2(IDR_OWCR, nl2.outputWeightsCR, ref nl2.oW_RowsCR, ref nl2.oW_ColsCR);
					for (int i = 0; i < 20; i++)
					{
						for (int j = 0; j < 20; j++)
						{
							DataPts[i, j] = (nl2.outputWeightsCR[i + j * (int)(nl2.oW_ColsCR)]);
						}
					}
					rows = (nl2.oW_RowsCR);
					cols = (nl2.oW_ColsCR);
					break;
			} // switch
		} // end of test_ExtractBinResource2(...


		// test function
		public static void test_reig(double[] outputHat, double[] HTL, double dbSPL, double[] AC, double[] ACother,
			double[] AB, int noOfAids)
		{ nl2.reig(outputHat, HTL, dbSPL, AC, ACother, AB, noOfAids); }

		public static void test_RealEarInsertionGain_linear(double[] REIGlin, double[] H, double[] AC, double[] ACother,
			double[] AB, int noOfAids)
		{ nl2.RealEarInsertionGain_linear(REIGlin, H, AC, ACother, AB, noOfAids); }

		// test function
		public static void test_RealEarAidedGain_NL2_Internal(double[] REAG, double[] AC, double[] BC, double L,
			int limiting, int channels, int direction, int mic, double[] ACother, int noOfAids, bool useLevel, double level)
		{
			nl2.RealEarAidedGain_NL2_Internal(REAG, AC, BC, L, limiting, channels, direction, mic, ACother, noOfAids, useLevel, level);
		} // end of void test_RealEarAidedGain_NL2_Internal

		// test function
		public static void test_calcUCT(bool[] calc, double[] CT, int WBCT, int bandWidth, int selection,
			int aidType, int mic, int direction)
		{
			nl2.calcUCT(calc, CT, WBCT, bandWidth, selection, aidType, mic, direction);
		} // end of void test_calcUCT

		// test function
		public static void test_GetAB(double[] AB, double[] AC, double[] BC) { nl2.GetAB(AB, AC, BC); } // end of test_GetAB

		// test function
		public static void test_convertToNL2Freqs(double[] dIn, double[] dOut) { nl2.convertToNL2Freqs(dIn, dOut); } // end of test_Convert

		// test function
		public static void test_convertToTOF(double[] dIn, double[] dOut) { nl2.convertToTOF(dIn, dOut); } // end of test_...

		// test function
		public static void test_resr(double[] RESR, double[] H, double[] AB, int channels, int limiting)
		{ nl2.resr(RESR, H, AB, channels, limiting); } // end of test

		// test function
		public static void test_setBWC(int channels, double[] FC) { nl2.setBWC(channels, FC); } // end of  test

		// test function
		public static void test_sort(double[] list, int size) { nl2.sort(list, size); } // end of  test

		// test function
		public static void test_sspl(double[] SSPL, double[] H, double[] AB, int channels, int limiting)
		{ nl2.sspl(SSPL, H, AB, channels, limiting); } // end of test

		// test function
		public static void test_getCurrentDate(int[] date) { nl2.getCurrentDate(date); } // end of test_getCurrentDate

		// test function
		public static double test_GetRECDaa(int m) { return (nl2.GetRECDaa(m)); } // end of test_GetRECDaa

		// test function
		public static double test_GetRECDbaby(int m) { return (nl2.GetRECDbaby(m)); } // end of test_GetRECDbaby

		// test function
		public static void test_GetRECDpred(double[] RECD, int dateOfBirth, int fittingDepth, bool foamTip)
		{ nl2.GetRECDpred(RECD, dateOfBirth, fittingDepth, foamTip); } // end of test_GetRECDpred

		// test function
		public static double test_GetRECD_MoldFoam(int m) { return (nl2.GetRECD_MoldFoam(m)); } // end of test_GetRECD_MoldFoam

		// test function
		public static double test_GetRECD_HA1_HA2(int m) { return (nl2.GetRECD_HA1_HA2(m)); } // end of test_GetRECD_HA1_HA2

		// test function
		public static void test_Set_calcOnly(bool calcOnly) { nl2.calcOnly = calcOnly; } // end of Set_calcOnly

		// test function
		public static void test_get_uCT(double[] uct)
		{
			for (int m = 0; m < 19; m++)
				uct[m] = nl2.uCT[m];
		} // end of test_get_uCT

		// test function
		public static void test_get_BWC(double[] bwc)
		{
			for (int m = 0; m < 19; m++)
				bwc[m] = nl2.BWC[m];
		} // end of test_get_BWC

		public const uint REIG = 0; //!< Real Ear Insertion Gain paradigm flag
		public const uint REAG = 1; //!< Real Ear Aided Gain paradigm flag

		public const uint L40 = 0; //!< Live level 0 (40)
		public const uint L55 = 1; //!< Live level 1  (55)

		public const uint ORIENT_0 = 0;//!< orientation 0 degree flag
		public const uint ORIENT_45 = 1;//!< orientation 45 degree flag

		public const uint LIMIT_NONE = 0; //!< Off limiting
		public const uint LIMIT_WB = 1; //!< Wide Band limiting
		public const uint LIMIT_MC = 2; //!< Multi Channel limiting

		public const uint REF_POS_HS = 0; //!< head shadow
		public const uint REF_POS_UF = 1; //!< Unoccluded free field

		public const uint HS0 = 0; //!< head shadow 0 degree
		public const uint UF0 = 1; //!< Unoccluded free field 0 degree
		public const uint HS45 = 2; //!< head shadow 45 degrees
		public const uint UF45 = 3; //!< Unoccluded free field 45 degrees

		public const uint RECALC_NORM = 0; //!< normal Fit Info recalculation
		public const uint RECALC_MAN = 1; //!< manual Fit Info recalculation, user changes

		public const uint SHOW_ALL_TARGETS = 1; //!< show all TCC targets for plotting in the Echogram
		public const uint SHOW_MIN_TARGETS = 0; //!< show minimum TCC targets for plotting in the Echogram

		public const uint VER101 = 0; //! Version 1.01 of the IEEE754 floating point library
		public const uint VER120 = 1; //! Version 1.20 of the IEEE754 floating point library

		public const uint USER = 1; //!< User input, used by claculateFittingInfo
		public const uint TIME = 1; //!< Time input, used by claculateFittingInfo
		public const uint UPDATE = 2; //!< Update, used by calculateFittingInfo
		public const uint SPLASH = 4; //!< Splash, used by calculateFittingInfo
		public const uint SELECTION = 5; //!< Selection, used by calculateFittingInfo
		public const uint TARGET = 6; //!< Target, used by calculateFittingInfo

		public const uint LEFT = 0;	//!< left ear
		public const uint RIGHT = 1; //!< right ear

		public const uint CHANGE_LEFT = 0;//!< used in UpdateNALFittingTable to indicate the entered values belong to left ear
		public const uint CHANGE_RIGHT = 1;//!< used in UpdateNALFittingTable to indicate the entered values belong to right ear
		public const uint SAME_EAR = 2;//!<used in UpdateNALFittingTable to indicate TBM_CHANGE has told us the thing that changed was dropdown activity and not the ear selected.


		//below are indecies for the values in header.rc
		public const int IDR_IB = 101;//!< input bias header value
		public const int IDR_IW = 102;//!< input weight header value
		public const int IDR_HB = 103;//!< hidden bias header value
		public const int IDR_HW = 104;//!< hidden weight header value
		public const int IDR_OB = 105;//!< output bias header value
		public const int IDR_OW = 106;//!< output weight header value
		public const int IDR_IBCR = 107;//!< input bias (centre + range) header value
		public const int IDR_IWCR = 108;//!< input weight (centre + range) header value
		public const int IDR_HBCR = 109;//!< hidden bias (centre + range) header value
		public const int IDR_HWCR = 110;//!< hidden weight (centre + range) header value
		public const int IDR_OBCR = 111;//!< output bias (centre + range) header value
		public const int IDR_OWCR = 112;//!< output weight (centre + range) header value

		// resources for the modified TCC translation scaling functions
		public const int IDR_TIB = 113;//!< inputT bias header value
		public const int IDR_TIW = 114;//!< inputT weight header value
		public const int IDR_THB = 115;//!< hiddenT bias header value
		public const int IDR_THW = 116;//!< hiddenT weight header value
		public const int IDR_TOB = 117;//!< outputT bias header value
		public const int IDR_TOW = 118;//!< outputT weight header value
		public const int IDR_TIBCR = 119;//!< inputT bias (centre + range) header value
		public const int IDR_TIWCR = 120;//!< inputT weight (centre + range) header value
		public const int IDR_THBCR = 121;//!< hiddenT bias (centre + range) header value
		public const int IDR_THWCR = 122;//!< hiddenT weight (centre + range) header value
		public const int IDR_TOBCR = 123;//!< outputT bias (centre + range) header value 
		public const int IDR_TOWCR = 124;//!< outputT weight (centre + range) header value

	} // end of class NalNonLinear2

} // end of namespace Zenrovio.Dormerex.Audiology.NL2Wrapper

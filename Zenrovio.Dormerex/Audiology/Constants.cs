namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// Values shared by the audiology curves and targets.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Marks a curve point that holds no data.
		/// </summary>
		public const int UNUSED_DATA = -32767;

		/// <summary>
		/// Indices of the soft, average, loud and maximum output curves in a set of target curves.
		/// </summary>
		public const int SOFT_LEVEL_INDEX = 0;
		public const int AVERAGE_LEVEL_INDEX = 1;
		public const int LOUD_LEVEL_INDEX = 2;
		public const int MAX_LEVEL_INDEX = 3;

		/// <summary>
		/// The frequencies (Hz) of a curve by default: the third-octave bands from 100 Hz to 8 kHz
		/// with the audiometric 750, 1500, 3000 and 6000 Hz among them.
		/// </summary>
		public static readonly int[] DEFAULT_FREQUENCIES = new int[]
		{
			100, 125, 160, 200, 250, 315, 400, 500, 630, 750, 800, 1000,
			1250, 1500, 1600, 2000, 2500, 3000, 3150, 4000, 5000, 6000, 6300, 8000
		};

		/// <summary>
		/// The nine audiogram frequencies (Hz) the NAL formulas take thresholds at.
		/// </summary>
		public static readonly int[] NALFrequencies = new int[] { 250, 500, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };

		/// <summary>
		/// The 19 third-octave bands (Hz) the NAL formulas give their results at.
		/// </summary>
		public static readonly int[] NALThirdOctaveFrequencies = new int[]
		{
			125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000
		};

		/// <summary>
		/// The lowest third-octave band (Hz).
		/// </summary>
		public const int THIRDOCT_125 = 125;
		/// <summary>
		/// Marks a curve point that holds no data, as an integer and as a double.
		/// </summary>
		public const int INVALID_DATAPOINT = -32767;
		public const double INVALID_FREQUENCY_DOUBLE = -32767.0;

		/// <summary>
		/// The third-octave bands (Hz) a data table without its own frequency list is given at.
		/// </summary>
		public static readonly int[] THIRDOCTAVE_FREQUENCIES = new int[]
		{
			100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000
		};

		/// <summary>
		/// The audiometric frequencies (Hz) targets and UCLs are shown at; all are default curve
		/// frequencies.
		/// </summary>
		public static readonly int[] DISPLAY_FREQUENCIES = new int[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };

		/// <summary>
		/// The audiometric frequencies (Hz) thresholds in dB SPL are shown at.
		/// </summary>
		public static readonly int[] SPL_DISPAY_FREQUENCIES = new int[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };

		/// <summary>
		/// The audiometric frequencies (Hz) the Seewald maximum output table is given at.
		/// </summary>
		public static readonly int[] SEEWALD_FREQUENCIES = new int[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000 };

		/// <summary>
		/// The soft, average and loud input levels (dB SPL) of a music target; music is played
		/// louder than speech.
		/// </summary>
		public const int SOFT_INPUT_LEVEL_MUSIC = 55;
		public const int AVERAGE_INPUT_LEVEL_MUSIC = 75;
		public const int LOUD_INPUT_LEVEL_MUSIC = 90;
	}
}

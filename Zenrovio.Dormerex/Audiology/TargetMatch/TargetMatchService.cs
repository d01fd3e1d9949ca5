/*
 * Computes recommended per-band and per-channel gains for a multi-channel, multi-band processor
 * from three target curves (soft, average, loud) and a zero-gain response measured at 70 dB input.
 * It also fits compression lines through the three level gains and offers RMS error helpers that
 * compare response curves with target curves. CalculateRecommendedGains checks its inputs and
 * clamps the MinimumFrequency and MaximumFrequency properties. It then calls ComputeChannelAndBand
 * to lay out band boundaries and band counts per channel, TargetMatch to turn
 * target-minus-response differences into gains, and SetNegativeBandGains to shift each channel's
 * band gains into its channel gains. The clamped frequency properties are written back to the
 * instance, so they carry over to later calls.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.TargetMatch
{
   public class TargetMatchService
   {
      /// <summary>
      /// A value of -1 means unset. CalculateRecommendedGains replaces -1, or any value outside the
      /// band range it checks, and stores the replacement back in the property.
      /// </summary>
      int m_MinimumFrequency = -1, m_MaximumFrequency = -1;
      public int MinimumFrequency { get { return m_MinimumFrequency; } set { m_MinimumFrequency = value; } }
      public int MaximumFrequency { get { return m_MaximumFrequency; } set { m_MaximumFrequency = value; } }

      /// <summary>
      /// ChannelOptimization is read by CalculateTwoPointsUsingBestSlopeAndRecommendedGains, and
      /// only when the loud level is included; PeakReduction there selects a soft-to-loud chord
      /// slope instead of a least-squares slope.
      /// </summary>
      ErrorOptimization m_ErrorOptimizationBand, m_ErrorOptimizationChannel;
      public ErrorOptimization BandOptimization { get { return m_ErrorOptimizationBand; } set { m_ErrorOptimizationBand = value; } }
      public ErrorOptimization ChannelOptimization { get { return m_ErrorOptimizationChannel; } set{ m_ErrorOptimizationChannel = value; } }


      /// <summary>
      /// When true, the compression line is fitted through all three level gains; when false, it
      /// passes exactly through the soft and average points.
      /// </summary>
      bool m_IncludeLoudLevelForCompressionCalculation = true;
      public bool IncludeLoudLevelForCompressionCalculation { get { return m_IncludeLoudLevelForCompressionCalculation; } set { m_IncludeLoudLevelForCompressionCalculation = value; } }
      /// <summary>
      /// Only the average weight has an initializer. Soft and loud start at 0.0, so by default the
      /// band deltas in TargetMatch weigh only the difference at the average level.
      /// </summary>
      double m_LoudTargetCurveWeight, m_SoftTargetCurveWeight, m_AverageTargetCurveWeight = 1.0;
      public double SoftTargetCurveWeight { get { return m_SoftTargetCurveWeight; } set { m_SoftTargetCurveWeight = value; } }
      public double AverageTargetCurveWeight { get { return m_AverageTargetCurveWeight; } set { m_AverageTargetCurveWeight = value; } }
      public double LoudTargetCurveWeight { get { return m_LoudTargetCurveWeight; } set { m_LoudTargetCurveWeight = value; } }
      

      /// <summary>
      ///
      /// </summary>
      /// <param name="inputLevels"></param>
      /// <param name="targetCurves"></param>
      /// <param name="zeroGainSeventydBInputResponse"></param>
      /// <param name="xoverFrequencies"></param>
      /// <param name="bandFrequencies"></param>
      /// <param name="BandGain"></param>
      /// <param name="ChannelGainSoft"></param>
      /// <param name="ChannelGainAverage"></param>
      /// <param name="ChannelGainLoud"></param>
      public void CalculateRecommendedGains(
         int[] inputLevels, 
         Curve[] targetCurves, 
         Curve zeroGainSeventydBInputResponse, 
         int[] xoverFrequencies, 
         int[] bandFrequencies,
         out double[] BandGain, 
         out double[] ChannelGainSoft,
         out double[] ChannelGainAverage,
         out double[] ChannelGainLoud)
      {
         int numberOfFrequencies;
         int[] frequencies;

         int numberOfChannels;
         int[] numberOfBandsPerChannel;

         int numberOfBands;
         int[] bandBoundaries;
         int[] channelBoundaries;


		 // The band frequencies are copied into a list so that Contains can be used for the
		 // crossover check below.
		 List<int> band_frequencies = new List<int>(bandFrequencies);

         // Ensure cross-overs are also band boundaries - implicit in Matlab fitting software
         for( int m = 0; m < xoverFrequencies.GetLength(0)-1; m++)
         {
            // The loop runs to Length - 1, so every crossover except the last must also be a band
            // frequency; otherwise an ArgumentException is thrown.
            if ( !band_frequencies.Contains(xoverFrequencies[m]))
            {
               throw new System.ArgumentException("All crossover frequencies must also be band boundry frequencies.");
            }
         }

         // Exactly three levels and three curves are required, in soft, average, loud order,
         // matching the indexes TargetMatch reads through Constants.
         if (inputLevels.GetLength(0) != 3)
            throw new ArgumentException("Three input levels must be provided.", "inputLevels");

         if (targetCurves.GetLength(0) != 3)
            throw new ArgumentException("Three target curves must be provided.", "targetCurves");

         // The response curve's count sets the frequency count. Each target curve may have more
         // points but not fewer, and any shortfall throws.
         numberOfFrequencies = zeroGainSeventydBInputResponse.Count;
         if (targetCurves[0].Count < numberOfFrequencies)
            throw new ArgumentException("target curves must have the same number of frequencies as the analog response model.", "inputLevels");

         if (targetCurves[1].Count < numberOfFrequencies)
            throw new ArgumentException("target curves must have the same number of frequencies as the analog response model.", "inputLevels");

         if (targetCurves[2].Count < numberOfFrequencies)
            throw new ArgumentException("target curves must have the same number of frequencies as the analog response model.", "inputLevels");

         // These keys drive all later frequency work. frequencies[0] is used as the lowest
         // frequency and the last element as the highest.
         frequencies = zeroGainSeventydBInputResponse.TransferKeysOut();
         
         // Min and Max frequencies - zero dB gain at non-zero frequency values
         if(MinimumFrequency == -1 || 
            MinimumFrequency >= bandFrequencies[bandFrequencies.GetLowerBound(0)+1] || 
            MinimumFrequency < bandFrequencies[bandFrequencies.GetLowerBound(0)])
         {
            // A usable minimum lies in [bandFrequencies[0], bandFrequencies[1]). For band
            // frequencies {250, 500, ...}, 300 is kept, while 500 or -1 is replaced with the first
            // response frequency.
            MinimumFrequency = frequencies[0];
         }

         //check the max frequency and set to useable value
         if(MaximumFrequency == -1 || 
            MaximumFrequency > bandFrequencies[bandFrequencies.GetUpperBound(0)] || 
            MaximumFrequency <= bandFrequencies[bandFrequencies.GetUpperBound(0)-1])
         {
            // A usable maximum lies in (second-to-last band frequency, last band frequency].
            // Otherwise it becomes the first response frequency strictly above the last band
            // frequency. For a last band frequency of 6000 and responses ..., 6000, 6300, ...,
            // that gives 6300. If no response frequency is higher, the property keeps its current
            // value.
            int cnt = frequencies.GetLength(0);
            int est_max_freq = bandFrequencies[bandFrequencies.GetUpperBound(0)];
            for( int i = 0; i < cnt; i++)
            {
               if ( frequencies[i] > est_max_freq )
               {
                  MaximumFrequency = frequencies[i];
                  break;
               }
            }
         }

         // Produces the channel count (crossovers + 1), the band count per channel, the total band
         // count and the band boundaries trimmed to MaximumFrequency. TargetMatch needs all of
         // these.
         ComputeChannelAndBand
         (
            xoverFrequencies, 
            bandFrequencies, 
            frequencies, 
            MaximumFrequency, 
            out numberOfChannels, 
            out numberOfBandsPerChannel, 
            out numberOfBands, 
            out bandBoundaries, 
            out channelBoundaries
         );

         double[] band_delta = null, channel_gain_soft = null, channel_gain_avg= null, channel_gain_loud= null, 
            band_gain_soft= null, band_gain_avg= null, band_gain_loud = null;

         // The three weights come from the instance properties; TargetMatch itself is static and
         // reads no instance state.
         TargetMatch(
            zeroGainSeventydBInputResponse,
            targetCurves, 
            MinimumFrequency, 
            numberOfChannels, 
            numberOfBandsPerChannel, 
            numberOfBands, 
            bandBoundaries,
            SoftTargetCurveWeight,
            AverageTargetCurveWeight,
            LoudTargetCurveWeight,
            out band_delta, 
            out channel_gain_soft, 
            out channel_gain_avg, 
            out channel_gain_loud, 
            out band_gain_soft, 
            out band_gain_avg, 
            out band_gain_loud
         );
         
         // TargetMatch allocates band_delta with numberOfBands elements, so the copy fills
         // new_band_gain exactly.
         double[] new_band_gain = new double[numberOfBands];
         band_delta.CopyTo( new_band_gain, 0 );

         double[] new_channel_gain_soft = new double[numberOfChannels];
         double[] new_channel_gain_avg = new double[numberOfChannels];
         double[] new_channel_gain_loud = new double[numberOfChannels];

         // The channel gains are copied element by element. Adding or subtracting 0 leaves each
         // value unchanged.
         for (int i = 0; i < numberOfChannels; i++)
         {
            new_channel_gain_soft[i] = channel_gain_soft[i] + 0;
            new_channel_gain_avg[i] = channel_gain_avg[i];
            new_channel_gain_loud[i] = channel_gain_loud[i] - 0;
         }

         // The same variables serve as inputs and outputs. SetNegativeBandGains allocates fresh
         // output arrays, so the inputs stay intact while it reads them.
         SetNegativeBandGains(
            new_band_gain, 
            new_channel_gain_soft, 
            new_channel_gain_avg, 
            new_channel_gain_loud, 
            numberOfChannels, 
            numberOfBands, 
            numberOfBandsPerChannel, 
            out new_band_gain,  
            out new_channel_gain_soft, 
            out new_channel_gain_avg, 
            out new_channel_gain_loud);
         
         // The callers receive clones, distinct from the working arrays.
         BandGain = (double[])new_band_gain.Clone();
         ChannelGainSoft = (double[])new_channel_gain_soft.Clone();
         ChannelGainAverage = (double[])new_channel_gain_avg.Clone();
         ChannelGainLoud = (double[])new_channel_gain_loud.Clone();
      }

      public void CalculatePointOnLine(double xSoft, double xAvg, double xLoud, double ySoft, double yAvg, double yLoud, double x, out double y)
      {
         double m = double.NaN;
         double b = double.NaN;

         // The constants 140, 1600 and 420 belong to a least-squares line through three points
         // with x values 50, 70 and 90: the mean is 70 and the summed squared deviation is 800.
         // xSoft, xAvg and xLoud enter only the sum of products. For y values 30, 25 and 20 at 50,
         // 70 and 90, the sum of products is 5050 and m = (10100 - 10500) / 1600 = -0.25.
         m = 
            (2 * ((xSoft * ySoft) + 
                  (xAvg * yAvg) + 
                  (xLoud * yLoud)) - 
               140 * (ySoft + yAvg + yLoud)) / (1600);

         // The intercept is the mean of y minus 70·m. With the numbers above, b = (150 + 105) / 6
         // = 42.5, and the result at x = 70 is 25.
         b = (2 * (ySoft + yAvg + yLoud) - 420 * m) / 6;

         y = m * x + b;
      }

      /// <summary>
      /// Formula y = mx + b
      /// Formula returns 'y'
      /// </summary>
      /// <param name="slope">'m' of formula</param>
      /// <param name="yIntercept">'b' of formula</param>
      /// <param name="x">x of formula</param>
      /// <param name="y">y of formula</param>
      public void CalculatePointOnLine(double slope, double yIntercept, double x, out double y)
      {
         // Used to evaluate a fitted compression line at each channel's lower and upper audibility
         // bound.
         y = slope * x + yIntercept;
      }


      /// <summary>
      /// 
      /// </summary>
      /// <param name="softGain"></param>
      /// <param name="averageGain"></param>
      /// <param name="loudGain"></param>
      /// <param name="xLow"></param>
      /// <param name="xHigh"></param>
      /// <param name="yLow"></param>
      /// <param name="yHigh"></param>
      public void CalculateTwoPointsUsingBestSlopeAndRecommendedGains( double[] softGain, double[] averageGain, double[] loudGain, double[] xLow, double[] xHigh, out double[] yLow, out double[] yHigh)
      {
         int channels = softGain.GetLength(0);
         // These arrays are replaced, because the called overload assigns its own output arrays.
         yLow = new double[channels];
         yHigh = new double[channels];
         // The input levels are fixed at 50, 70 and 90 dB, the same x values the least-squares
         // constants in the other overload assume.
         CalculateTwoPointsUsingBestSlopeAndRecommendedGains( softGain, averageGain, loudGain, xLow,  xHigh, 50.0, 70.0, 90.0, out yLow, out yHigh);
      }


      /// <summary>
      /// 
      /// </summary>
      /// <param name="softGain">Gain required for the soft level</param>
      /// <param name="averageGain">Gain required for the average level</param>
      /// <param name="loudGain">Gain required for the loud level</param>
      /// <param name="xLow">Audibility Lower Boundary</param>
      /// <param name="xHigh">Audibility Upper Boundary</param>
      /// <param name="yLow">Compression Response that calculates 15 dB above the channel audibility lower limit</param>
      /// <param name="yHigh">Compression Response that calculates 15 dB below the audibility upper limit</param>
      /// <param name="inputLevelSoftGainCalc"></param>
      /// <param name="inputLevelAverageGainCalc"></param>
      /// <param name="inputLevelLoudGainCalc"></param>
      public void CalculateTwoPointsUsingBestSlopeAndRecommendedGains(
         double[] softGain, 
         double[] averageGain, 
         double[] loudGain, 
         double[] xLow, 
         double[] xHigh, 
         double inputLevelSoftGainCalc, 
         double inputLevelAverageGainCalc, 
         double inputLevelLoudGainCalc, 
         out double[] yLow, 
         out double[] yHigh)
      {
         // The channel count comes from softGain. Each of the other four arrays needs at least
         // that many elements, or indexing throws.
         int channels = softGain.GetLength(0);

         yLow = new double[channels];
         yHigh = new double[channels];

         for (int chan = 0; chan < channels; chan++)
         {
            double slope, yintercept;
            double s = softGain[chan],
                   a = averageGain[chan],
                   l = loudGain[chan];

            double isoft = inputLevelSoftGainCalc,
                   iavg = inputLevelAverageGainCalc,
                   iloud = inputLevelLoudGainCalc;

            // There are three fits per channel: a peak-reduction chord, a three-point
            // least-squares line, or a two-point line through soft and average.
            if (IncludeLoudLevelForCompressionCalculation)
            {
               if (ChannelOptimization == ErrorOptimization.PeakReduction)
               {
                  // The slope is that of the chord from the soft point to the loud point. The
                  // intercept (s + a - 120·slope) / 2 places the line midway between the soft and
                  // average points when those levels sum to 120. For example, s = 30, a = 26, l =
                  // 20 gives a slope of -0.25 and an intercept of 43, which is 30.5 at 50 and 25.5
                  // at 70.
                  slope = -1 * (s - l) / (iloud - isoft);
                  yintercept = 0.5 * (-120 * slope + s + a);
               }
               else
               {
                  // This is the least-squares formula from CalculatePointOnLine. Its constants
                  // assume input levels of 50, 70 and 90, whatever isoft, iavg and iloud hold;
                  // those values only weight the sum of products.
                  slope = (2 * ((isoft * s) + (iavg * a) + (iloud * l)) - 140 * (s + a + l)) / 1600;
                  yintercept = (2 * (s + a + l) - 420 * slope) / 6;
               }
            }
            else
            {
               // With the loud level excluded, the line goes exactly through the soft and average
               // points. For example, s = 30, a = 25 at 50 and 70 dB gives slope -0.25 and
               // intercept 42.5.
               slope = ((a - s) / (iavg - isoft));
               yintercept = s - slope * isoft;
            }

            

            // The fitted line is evaluated at the channel's lower and upper bounds to give the two
            // output points.
            CalculatePointOnLine(slope, yintercept, xLow[chan], out yLow[chan]);
            CalculatePointOnLine(slope, yintercept, xHigh[chan], out yHigh[chan]);
         }
      }

      /// <summary>
      ///
      /// current_response - arrays of channel response
      /// target_curve - array of target_curves
      /// </summary>
      /// <param name="channelCrossOvers"></param>
      /// <param name="responseCurves"></param>
      /// <param name="targetCurves"></param>
      /// <param name="channelRMS"></param>
      public static void CalculateRMSError(
         int[] channelCrossOvers,
         Curve[] responseCurves,
         Curve[] targetCurves,
         out double[] channelRMS)
      {
         // Splits the spectrum at the crossovers into Length + 1 ranges and pools the squared
         // errors of all curve pairs in each range. A range with no frequencies adds no entry, so
         // the result can be shorter and later entries shift down.
         List<double> temp_channelRMS = new List<double>( );

         int channelLowFreq = 0;
         bool fullSpectrum = false;

         // There must be at least one crossover. With an empty array, the last pass reads index -1
         // and throws.
         for ( int i = 0; i <= channelCrossOvers.Length; ++i )
         {
            int channelHighFreq;

            double errorTotal = 0;
            int totalFrequencyCount = 0; 
            int curveCount = 0;

            // The first ranges are half-open, [previous crossover, crossover). On the final pass,
            // the last crossover becomes the lower edge and frequencies strictly above it are
            // used.
            if ( i != channelCrossOvers.Length )
            {
               // get the current crossover frequency
               channelHighFreq = channelCrossOvers[i];
            }
            else
            {
               // method only calculates up to the next crossover
               channelHighFreq = channelCrossOvers[i - 1];

               // we are going to need to know that this is not the full spectrum
               fullSpectrum = true;
            }

            //interate through all of the response curves
            for( int k = 0; k < responseCurves.Length; k++)
            {
               // The count is reset for each curve, so the divisor below is the last curve's
               // in-range count times the curve count. That equals the number of summed terms when
               // all curves share the same frequencies.
               totalFrequencyCount = 0;

               Curve response_curve = responseCurves[k];
               Curve target_curve = targetCurves[k];

               //iterate through all of the frequencies located within the response curve
               foreach ( int freq in response_curve )
               {
                  if (!fullSpectrum)
                  {
                     // if the RMS is between the channel low and high crossover frequency
                     if (freq < channelHighFreq && freq >= channelLowFreq)
                     {
                        // Each response frequency is looked up in the paired target curve, so
                        // targetCurves needs at least as many entries as responseCurves and must
                        // hold those frequencies.
                        errorTotal += Math.Pow(target_curve[freq] - response_curve[freq], 2);
                        totalFrequencyCount++;
                     }
                  }
                  else
                  {
                     // otherwise the RMS is computed for the full spectrum
                     if (freq > channelHighFreq)
                     {
                        errorTotal += Math.Pow(target_curve[freq] - response_curve[freq], 2);
                        totalFrequencyCount++;
                     }
                  }
               }

               curveCount++;
            }

            // Each range's upper edge becomes the next range's lower edge.
            channelLowFreq = channelHighFreq;

            if (totalFrequencyCount > 0 && curveCount > 0)
            {
               temp_channelRMS.Add(Math.Sqrt(errorTotal / (totalFrequencyCount * curveCount)));
            }
         }
         channelRMS = temp_channelRMS.ToArray();
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="lowChannelFreq"></param>
      /// <param name="highChannelFreq"></param>
      /// <param name="responseCurves"></param>
      /// <param name="targetCurves"></param>
      /// <param name="channelRMS"></param>
      public static void CalculateRMSError(
         int lowChannelFreq,
         int highChannelFreq,
         Curve[] responseCurves,
         Curve[] targetCurves,
         out double channelRMS )
      {
      // The value stays -1 when no frequency falls in [lowChannelFreq, highChannelFreq).
      channelRMS = -1;
         double errorTotal = 0;
         int totalFrequencyCount = 0;
         int curveCount = 0;

         //interate through all of the response curves
         for (int k = 0; k < responseCurves.Length; k++)
         {
            // As in the crossover overload, only the last curve's count survives into the divisor.
            totalFrequencyCount = 0;

            Curve response_curve = responseCurves[k];
            Curve target_curve = targetCurves[k];
            //iterate through all of the frequencies located within the response curve
            foreach (int freq in response_curve)
            {
               if (freq < highChannelFreq && freq >= lowChannelFreq)
               {
                  errorTotal += Math.Pow(target_curve[freq] - response_curve[freq], 2);
                  totalFrequencyCount++;
               }
            }

            curveCount++;
         }

         if (totalFrequencyCount > 0 && curveCount > 0)
         {
            channelRMS = Math.Sqrt(errorTotal / (totalFrequencyCount * curveCount));
         }
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="responseCurves"></param>
      /// <param name="targetCurves"></param>
      /// <param name="fullSpectrumRMS"></param>
      public static void CalculateRMSError( Curve[] responseCurves, Curve[] targetCurves, out double fullSpectrumRMS, bool useOnlyAudiogramFrequencies )
      {
      // The value stays -1 when no frequency is counted, for example when the audiogram filter
      // matches nothing.
      fullSpectrumRMS = -1;

      double errorTotal = 0;
      int totalFrequencyCount = 0;
      int curveCount = 0;

      List<int> audiogramFrequencies = new List<int>();
      if( useOnlyAudiogramFrequencies ) 
      {
         // These are the only frequencies counted when the filter is on. Frequencies are compared
         // as exact integers, so 3150, for instance, is not counted.
         audiogramFrequencies.Add(250);
         audiogramFrequencies.Add(500);
         audiogramFrequencies.Add(1000);
         audiogramFrequencies.Add(1500);
         audiogramFrequencies.Add(2000);
         audiogramFrequencies.Add(3000);
         audiogramFrequencies.Add(4000); 
      }

      //interate through all of the response curves
      for (int k = 0; k < responseCurves.Length; k++)
      {
         // The count is reset per curve, so the divisor again uses the last curve's count times
         // the curve count.
         totalFrequencyCount = 0;

         Curve response_curve = responseCurves[k];
         Curve target_curve = targetCurves[k];

         //iterate through all of the frequencies located within the response curve
         foreach (int freq in response_curve)
         {
            if (useOnlyAudiogramFrequencies && !audiogramFrequencies.Contains(freq))
               continue;

            errorTotal += Math.Pow(target_curve[freq] - response_curve[freq], 2);
            totalFrequencyCount++;
         }

         curveCount++;
      }

      if (totalFrequencyCount > 0 && curveCount > 0)
      {
         fullSpectrumRMS = Math.Sqrt(errorTotal / (totalFrequencyCount * curveCount));
      }
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="lowChannelFreq"></param>
      /// <param name="highChannelFreq"></param>
      /// <param name="responseCurve"></param>
      /// <param name="targetCurve"></param>
      /// <param name="channelRMS"></param>
      public static void CalculateRMSError(
         int lowChannelFreq,
         int highChannelFreq,
         Curve responseCurve,
         Curve targetCurve,
         out double channelRMS)
      {
        // The value stays -1 when the curve has no frequency in the half-open range.
        channelRMS = -1;

        int totalFrequencyCount = 0;
        double errorTotal = 0;

        //iterate through all of the frequencies located within the response curve
        foreach (int freq in responseCurve)
        {
           if (freq < highChannelFreq && freq >= lowChannelFreq)
           {
              errorTotal += Math.Pow(targetCurve[freq] - responseCurve[freq], 2);
              totalFrequencyCount++;
           }
        }

        if (totalFrequencyCount > 0)
        {
           channelRMS = Math.Sqrt(errorTotal / totalFrequencyCount);
        }
     }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="responseCurves"></param>
    /// <param name="targetCurves"></param>
    /// <param name="fullSpectrumRMS"></param>
    public static void CalculateRMSError(Curve[] responseCurves, Curve[] targetCurves, out double[] fullSpectrumRMS)
    {
       // Computes one RMS value per curve pair over every response frequency. A response curve
       // with no points is skipped, so the output can be shorter than the input.
       List<double> temp_fullSpectrumRMS = new List<double>();

         //this is a full spectrum thing.  There is no need to do multiple iterations
         for (int k = 0; k < responseCurves.Length; k++)
         {
            int totalFrequencyCount = 0;
            double errorTotal = 0;

            Curve response_curve = responseCurves[k];
            Curve target_curve = targetCurves[k];

            //iterate through all of the frequencies located within the response curve
            // and add up the squared differences
            foreach (int freq in response_curve)
            {
               errorTotal += Math.Pow(target_curve[freq] - response_curve[freq], 2);
               totalFrequencyCount++;
            }

            // compute the RMS...
            if ( totalFrequencyCount > 0 )
            {
               temp_fullSpectrumRMS.Add( Math.Sqrt( errorTotal / totalFrequencyCount ) );
            }
         }

         fullSpectrumRMS = temp_fullSpectrumRMS.ToArray();
    }

    public static void CalculateRMSError(Curve responseCurve, Curve targetCurve, out double fullSpectrumRMS)
    {
      // The value stays -1 when no frequency qualifies.
      fullSpectrumRMS = -1;

      int totalFrequencyCount = 0;
      double errorTotal = 0;

      //iterate through all of the frequencies located within the response curve
      foreach (int freq in responseCurve)
      {
         // Only frequencies up to 6000 that both curves contain are counted, so keys missing from
         // the target are skipped instead of looked up.
         if (freq <= 6000 &&  targetCurve.ContainsKey(freq) && responseCurve.ContainsKey(freq))
         {
            errorTotal += Math.Pow(targetCurve[freq] - responseCurve[freq], 2);
            totalFrequencyCount++;
         }
      }

      if (totalFrequencyCount > 0)
      {
         fullSpectrumRMS = Math.Sqrt(errorTotal / totalFrequencyCount);
      }
      
   }

   public static void CalculateRMSError(int[] responseFreqKeys, Curve responseCurve, Curve targetCurve, out double fullSpectrumRMS)
   {
      // The value stays -1 for an empty key array. Every key must exist in both curves.
      fullSpectrumRMS = -1;

      int totalFrequencyCount = 0;
      double errorTotal = 0;

      //iterate through all of the frequencies located within the response curve
      foreach (int freq in responseFreqKeys)
      {
         errorTotal += Math.Pow(targetCurve[freq] - responseCurve[freq], 2);
         totalFrequencyCount++;
      }

      if (totalFrequencyCount > 0)
      {
         fullSpectrumRMS = Math.Sqrt(errorTotal / totalFrequencyCount);
      }

   }

      public static double CalculateRMSErrorAtFrequencies(Curve[] responseCurves, Curve[] targetCurves, int[] frequencies)
      {
         int totalFrequencyCount = 0;
         double errorTotal = 0;

         for (int i = 0; i < responseCurves.Length; i++)
         {
            // The difference curve is sampled at the requested frequencies, and the squares are
            // pooled across all curve pairs.
            double[] tmpMatrix = responseCurves[i].SubtractCurve(targetCurves[i]).GetValuesInFrequencySet(frequencies);

            foreach (double value in tmpMatrix)
            {
               errorTotal += Math.Pow(value, 2);
               totalFrequencyCount++;
            }
         }

         // This overload has no -1 sentinel. With no sampled values it computes 0.0 / 0, so it
         // returns NaN.
         return Math.Sqrt(errorTotal / totalFrequencyCount);
      }


      /// <summary>
      /// Algorithm based on tm_comp_bands_per_channel.m
      /// </summary>
      /// <param name="channelCrossOvers"></param>
      /// <param name="bandCrossOvers"></param>
      /// <param name="frequencies"></param>
      /// <param name="maxFrequency"></param>
      /// <param name="nbrChannels"></param>
      /// <param name="arrBandsPerChannel"></param>
      /// <param name="nbrBands"></param>
      /// <param name="arrBandBoundaries"></param>
      /// <param name="arrChannelBoundaries"></param>
      private static void ComputeChannelAndBand( 
         int[] channelCrossOvers, 
         int[] bandCrossOvers,
         int[] frequencies, 
         int maxFrequency,
         out int nbrChannels, 
         out int[] arrBandsPerChannel, 
         out int nbrBands, 
         out int[] arrBandBoundaries, 
         out int[] arrChannelBoundaries )
      {
         // Each crossover splits one more channel off, so there is one more channel than
         // crossovers.
         nbrChannels = channelCrossOvers.Length + 1;

         // Band counts per channel come from the band crossovers at or between the channel
         // crossovers. One is added when a channel crossover is not itself a band crossover,
         // because the channel edge then closes an extra band.
         List<int> bandsPerChannel = new List<int>(); 

         // Set Bands Per Channel first
         if (TargetMatchingOperations.FindEQ(bandCrossOvers, channelCrossOvers[0]).Length != 0)
            bandsPerChannel.Add(TargetMatchingOperations.FindLTE(bandCrossOvers, channelCrossOvers[0]).Length);
         else
            bandsPerChannel.Add(TargetMatchingOperations.FindLTE(bandCrossOvers, channelCrossOvers[0]).Length + 1);
      
         // The middle channels count the band crossovers between the neighbouring channel
         // crossovers, using the same extra-band rule.
         for (int i = 1; i < channelCrossOvers.Length; i++)
         {
            if (TargetMatchingOperations.FindEQ(bandCrossOvers, channelCrossOvers[i]).Length != 0)
            {
               bandsPerChannel.Add(TargetMatchingOperations.FindBetween(bandCrossOvers, channelCrossOvers[i-1], channelCrossOvers[i]).Length);
            }
            else
            {
               bandsPerChannel.Add(
                  TargetMatchingOperations.FindBetween(bandCrossOvers, channelCrossOvers[i - 1], channelCrossOvers[i]).Length + 1);
            }
         }

         // The last channel counts band crossovers between the last channel crossover and 8000,
         // and always adds one band for its upper edge.
         bandsPerChannel.Add(TargetMatchingOperations.FindBetween(bandCrossOvers, channelCrossOvers[channelCrossOvers.GetUpperBound(0)], 8000).Length + 1);

         arrBandsPerChannel = bandsPerChannel.ToArray();

         // The total band count is the sum of the per-channel counts. The trimming below keeps
         // this total and the last channel's count in step.
         nbrBands = TargetMatchingOperations.SumArray(arrBandsPerChannel);
         
         // The channel boundaries are the lowest response frequency, each crossover, then the
         // highest response frequency.
         List<int> channelNetwork = new List<int>();
         channelNetwork.Add(frequencies[0]);
         
         for(int i = 0; i < channelCrossOvers.Length; i++)
         {
            channelNetwork.Add(channelCrossOvers[i]);
         }

         channelNetwork.Add(frequencies[frequencies.Length-1]);

         arrChannelBoundaries = channelNetwork.ToArray();

         // The band boundaries start as the band crossovers. Channel boundaries above the last
         // band crossover are appended, so the list ends at the top response frequency.
         List<int> bandBoundary = new List<int>();
         
         for(int n = 0; n < bandCrossOvers.Length; n++)
         {
            bandBoundary.Add(bandCrossOvers[n]);
         }

         // MatLabFindGreaterThan returns positions, which are used here as indexes into
         // arrChannelBoundaries.
         foreach(int val in TargetMatchingOperations.MatLabFindGreaterThan(arrChannelBoundaries, (int)bandCrossOvers.GetValue(bandCrossOvers.GetUpperBound(0))))
         {
            bandBoundary.Add(arrChannelBoundaries[val]);
         }

         arrBandBoundaries = bandBoundary.ToArray();

         // The search covers every boundary except the last, because the count passed is the upper
         // bound.
         int keyIndex = Array.IndexOf(arrBandBoundaries, maxFrequency, 0, arrBandBoundaries.GetUpperBound(0));

         // When maxFrequency is an inner boundary, boundaries from that point on are replaced by
         // that frequency alone. For {500, 1000, 2000, 4000, 8000} with a maximum of 4000, the
         // result is {500, 1000, 2000, 4000}, and one band is removed from the last channel and
         // from the total.
         if (  keyIndex > -1 )
         {
            List<int> banddata = new List<int>();

            for (int cnt = 0; cnt < keyIndex; cnt++)
            {
               banddata.Add(arrBandBoundaries[cnt]);
            }

            // The appended value is the response frequency that MatLabFindEQ locates for
            // maxFrequency. tmp[0] requires maxFrequency to be a response frequency.
            int[] tmp = TargetMatchingOperations.MatLabFindEQ(frequencies, maxFrequency);

            banddata.Add(frequencies[tmp[0]]);
            
            // Dropped boundaries are charged entirely to the last channel.
            int diff = arrBandBoundaries.Length - banddata.Count;

            arrBandsPerChannel[arrBandsPerChannel.GetUpperBound(0)] = arrBandsPerChannel[arrBandsPerChannel.GetUpperBound(0)] - diff;
            nbrBands = nbrBands - diff;

            arrBandBoundaries = banddata.ToArray();
         }
         else if ( maxFrequency > arrBandBoundaries[arrBandBoundaries.GetUpperBound(0)-1] )
         {
            // modify the bandboundary at the upper bound of the array at the maximum
            arrBandBoundaries[arrBandBoundaries.GetUpperBound(0)] = maxFrequency;
         }
         else 
         {
            // need to delete extra bands
            int[] tmp = TargetMatchingOperations.MatLabFindLessThan(arrBandBoundaries, maxFrequency);
            // Otherwise only the boundaries below maxFrequency are kept. The number dropped is
            // taken from the last channel's band count, the total band count and the channel
            // count.
            List<int> banddata = new List<int>();
            foreach (int val in tmp)
            {
               banddata.Add(arrBandBoundaries[val]);
            }

            int diff = arrBandBoundaries.Length - banddata.Count;

            //remove extra channels
            arrBandsPerChannel[arrBandsPerChannel.Length - 1] = arrBandsPerChannel[arrBandsPerChannel.Length - 1] - diff;
            nbrBands = nbrBands - diff;
            nbrChannels = nbrChannels - diff;

            arrBandBoundaries = banddata.ToArray();
         }
      }

      private static int[] GetKeysInFrequencyRange(
         int lowFrequency, 
         int highFrequency,
         bool inbetween, 
         IEnumerable<int> frequencies)
      {
         // Collects the frequencies in a range, keeping their order. The range is [low, high] when
         // inbetween is true and (low, high] otherwise, so adjacent bands sharing a boundary do
         // not count it twice.
         List<int> keys = new List<int>(30);

         foreach(int freq in frequencies)
         {
            if ( inbetween )
            {
               if ( freq >= lowFrequency && freq <= highFrequency )
               {
                  keys.Add( freq );
               }
            }
            else
            {
               if( freq > lowFrequency && freq <= highFrequency )
               {
                  keys.Add( freq );
               }
            }
         }

         int[] arr = new int[keys.Count];
         for( int i = 0; i < keys.Count; i++ )
         {
            arr[i] = keys[i];
         }

         return arr;
      }

      /// <summary>
      /// For each channel, averages the linear amplitude ratio between target and response over
      /// each band, then converts it back to dB. Bands after a channel's first band get a weighted
      /// delta relative to that first band. The response is raised by each delta, and the channel
      /// gain is then taken from this adjusted response across the whole channel.
      /// </summary>
      private static void TargetMatch(
         Curve reponseCurveAt70, 
         Curve[] targetCurves,
         int minimumBandFrequency, 
         int totalNumberOfChannels, 
         int[] totalNumberOfBandsPerChannel, 
         int totalNumberOfBands,         
         int[] bandCrossovers,
         double w50,
         double w70,
         double w90,
         out double[] bandDelta, 
         out double[] channelGain50, 
         out double[] channelGain70, 
         out double[] channelGain90,
         out double[] bandGain50,
         out double[] bandGain70,
         out double[] bandGain90
      )
      {
         // Elements that are never written stay 0. This includes bandDelta for each channel's
         // first band, so the first band is always the reference with no delta.
         bandDelta    = new double[totalNumberOfBands];

         int[] frequencies = reponseCurveAt70.TransferKeysOut();

         channelGain50  = new double[totalNumberOfChannels];
         channelGain70  = new double[totalNumberOfChannels];
         channelGain90  = new double[totalNumberOfChannels];
      
         bandGain50     = new double[totalNumberOfBands];
         bandGain70     = new double[totalNumberOfBands];
         bandGain90     = new double[totalNumberOfBands];

         // adj_curve uses the response's keys. Its values are filled in band by band as the
         // response plus that band's delta.
         Curve adj_curve = new Curve( frequencies );

         // TargetMatch requires at least two channels, a minimum frequency that is a response
         // frequency at or above the first one, and a minimum frequency no higher than the first
         // band boundary.
         if ( totalNumberOfChannels < 2 )
            throw new ArgumentException( "totalNumberOfChannels", "reponseCurveAt70" );

         if ( minimumBandFrequency < frequencies[0] )
            throw new ArgumentOutOfRangeException("minimumBandFrequency","minimumBandFrequency is not in the first band");

         if ( !new Curve(frequencies).ContainsKey( minimumBandFrequency ) )
            throw new AudiologyException("Minimum frequency is not contained in the frequency list");

         if ( minimumBandFrequency > bandCrossovers[0] )
            throw new AudiologyException("Minimum frequency must be in the first band");
         

         // b is the running band index across all channels. It is kept equal to x1 + j inside the
         // band loop.
         int b = 0;
         Curve soft = targetCurves[Constants.SOFT_LEVEL_INDEX],
               avg  = targetCurves[Constants.AVERAGE_LEVEL_INDEX],
               loud = targetCurves[Constants.LOUD_LEVEL_INDEX];


         // For the first channel, the lower edge is the minimum frequency. Later channels start at
         // the boundary that closed the previous channel.
         int lower_freq = minimumBandFrequency; // Need to capture the lower bound on frequency of the channel
      
         for ( int chan = 0; chan < totalNumberOfChannels; chan++ )
         {
            int x1 = 0, support_freq_index = 0;
            double xLoud, xAvg, xSoft;
            xLoud = xAvg = xSoft = 0;

            // x1 is the index of this channel's first band: the sum of the band counts of all
            // earlier channels.
            for ( int i = 0; i < chan; i++ ) 
               x1 += totalNumberOfBandsPerChannel[ i ];

            // If this is not the first channel in the array of channels...
            if (chan > 0) 
            {
               ++b; 
               // The previous channel's last boundary, at index x1 - 1, becomes this channel's
               // open lower edge.
               lower_freq = bandCrossovers[x1-1]; // Select second first band as default lower bound
            }

            // In Matlab, only the 1st channel's 0th band is set with the minimumBandFrequency == true flag
            int[] response_freqs_set = GetKeysInFrequencyRange(lower_freq, bandCrossovers[x1], chan == 0, frequencies);
            // Each difference is turned into a linear amplitude ratio, 10^(dB/20), and summed.
            // Differences of 20 dB and 0 dB give ratios 10 and 1, a mean of 5.5, and 20·log10(5.5)
            // ≈ 14.8 dB.
            foreach ( int freq in response_freqs_set )
            {
               xLoud += Math.Pow(10,(loud[freq] - reponseCurveAt70[freq])/20);
               xAvg += Math.Pow(10,(avg[freq] - reponseCurveAt70[freq])/20) ;
               xSoft += Math.Pow(10,(soft[freq] - reponseCurveAt70[freq])/20) ;
            }

            // Dividing by the point count gives the mean ratio in dB. An empty band makes this
            // 0/0, so the result is NaN.
            bandGain50[x1] = 20 * Math.Log10(xSoft/response_freqs_set.GetLength(0));
            bandGain70[x1] = 20 * Math.Log10(xAvg/response_freqs_set.GetLength(0));
            bandGain90[x1] = 20 * Math.Log10(xLoud/response_freqs_set.GetLength(0));

            // The first band carries no delta, so its adjusted response equals the measured
            // response.
            foreach ( int freq in response_freqs_set )
            {
               adj_curve[ freq ] = reponseCurveAt70[ freq ];
            }

            // The first frequency of the channel's first band is kept as the lower edge of the
            // whole-channel sum. An empty first band throws here.
            support_freq_index = response_freqs_set[0];

            // j is declared outside the loop because its final value, the channel's band count,
            // selects the channel's last boundary afterwards.
            int j = 1;
            for ( ; j < totalNumberOfBandsPerChannel[chan]; j++ )
            {
               ++b;

               // Each later band spans (previous boundary, own boundary].
               response_freqs_set = GetKeysInFrequencyRange(bandCrossovers[x1 + (j - 1)], bandCrossovers[x1 + j], false, frequencies);
               
               xLoud = xAvg = xSoft = 0;

               foreach( int freq in response_freqs_set)
               {
                  xLoud += Math.Pow(10, (loud[freq] - reponseCurveAt70[freq]) / 20);
                  xAvg += Math.Pow(10, (avg[freq] - reponseCurveAt70[freq]) / 20);
                  xSoft += Math.Pow(10, (soft[freq] - reponseCurveAt70[freq]) / 20);
               }

               bandGain50[b] = 20 * Math.Log10( xSoft / response_freqs_set.GetLength( 0 ) );
               bandGain70[b] = 20 * Math.Log10( xAvg / response_freqs_set.GetLength( 0 ) );
               bandGain90[b] = 20 * Math.Log10( xLoud / response_freqs_set.GetLength( 0 ) );

               // track the delta in the band gain and use the weighted values toward the norm bands.
               bandDelta[b] = w50 * (bandGain50[b] - bandGain50[x1]) + w70 * (bandGain70[b] - bandGain70[x1]) + w90 * (bandGain90[b] - bandGain90[x1]);

               // The response in this band is raised by the band's delta. With the default
               // weights, a band whose average gain is 18 dB against 12 dB in the first band gets
               // a delta of 6 and is raised by 6 dB.
               foreach( int freq in response_freqs_set )
               {
                  adj_curve[freq] = reponseCurveAt70[freq] + bandDelta[x1 + j];
               }
            }

            // A single-band channel takes its gains directly from its only band and keeps a zero
            // delta.
            if (totalNumberOfBandsPerChannel[chan] == 1)
            {
               channelGain50[chan] = bandGain50[x1];
               channelGain70[chan] = bandGain70[x1];
               channelGain90[chan] = bandGain90[x1];
               bandDelta[x1] = 0;
            }
            else
            {
               xSoft = xAvg = xLoud = 0;
               
               // The channel gain is summed over the closed range from the first band's first
               // frequency to the channel's last boundary. It uses the adjusted response, so each
               // band's delta is already accounted for.
               response_freqs_set = GetKeysInFrequencyRange(support_freq_index, bandCrossovers[x1 + (j - 1)], true, frequencies);
               
               foreach (int freq in response_freqs_set)
               {
                  xLoud += Math.Pow(10, (loud[freq] - adj_curve[freq]) / 20);
                  xAvg += Math.Pow(10, (avg[freq] - adj_curve[freq]) / 20);
                  xSoft += Math.Pow(10, (soft[freq] - adj_curve[freq]) / 20);
               }

               // The same mean-ratio-in-dB rule is applied at each level, giving the channel gain
               // that still remains once the band deltas are applied.
               channelGain50[chan] = 20 * Math.Log10(xSoft / response_freqs_set.GetLength(0));
               channelGain70[chan] = 20 * Math.Log10(xAvg / response_freqs_set.GetLength(0));
               channelGain90[chan] = 20 * Math.Log10(xLoud / response_freqs_set.GetLength(0));
            }
         }
      }

      /// <summary>
      /// For each channel, subtracts the largest band delta from all its bands and adds it to the
      /// channel's three gains. Band gain plus channel gain is unchanged, and the largest band in
      /// every channel ends at 0 with the rest at or below 0. For deltas {0, 6, -3}, the bands
      /// become {-6, 0, -9} and each channel gain rises by 6.
      /// </summary>
      private static void SetNegativeBandGains( 
         double[] band_gain, 
         double[] channel_gain_soft, 
         double[] channel_gain_avg, 
         double[] channel_gain_loud,
         int totalNumberOfChannels,
         int totalNumberOfBands, 
         int[] totalNumberOfBandsPerChannel,
         out double[] new_band_gain, 
         out double[] new_channel_gain_soft, 
         out double[] new_channel_gain_avg,
         out double[] new_channel_gain_loud)
      {
         new_channel_gain_soft   = new double[totalNumberOfChannels];
         new_channel_gain_avg    = new double[totalNumberOfChannels];
         new_channel_gain_loud   = new double[totalNumberOfChannels];
      
         new_band_gain = new double[totalNumberOfBands];

         List<int> band_idx = new List<int>( );

         int b = 0;
      
         for ( int i = 0; i < totalNumberOfChannels; i++ )
         {
            band_idx.Clear( );

            // A channel's bands are the consecutive indexes starting at b. A channel with zero
            // bands leaves idx empty, and reading idx[0] throws.
            for ( int j = b; j < totalNumberOfBandsPerChannel[ i ] + b; j++ )
            {
               band_idx.Add( j );
            }

            b += totalNumberOfBandsPerChannel[ i ];

            int[] idx = band_idx.ToArray( );

            int lowest_idx      = idx[ idx.GetLowerBound( 0 ) ];
            int highest_idx     = idx[ idx.GetUpperBound( 0 ) ];
            // Despite the name, this holds the maximum: it starts at the lowest double and takes
            // any larger band gain.
            double min = double.MinValue;

            for ( int j = highest_idx; j >= lowest_idx; j-- )
            {
               if ( min < band_gain[ j ] ) 
                  min = band_gain[ j ];
            }

            // Subtracting the maximum leaves every band in the channel at or below zero.
            for ( int j = lowest_idx; j <= highest_idx; j++ )
               new_band_gain[ j ] = band_gain[ j ] - min;

            // The same offset goes into all three level gains, so the combined response at each
            // level is preserved.
            new_channel_gain_soft[ i ]  = channel_gain_soft[ i ] + min;
            new_channel_gain_avg[ i ]   = channel_gain_avg[ i ] + min;
            new_channel_gain_loud[ i ]  = channel_gain_loud[ i ] + min;
         }
      }
   }
}

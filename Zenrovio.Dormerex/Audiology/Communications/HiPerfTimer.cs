using System.Threading;
using Zenrovio.Dormerex;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;



namespace Zenrovio.Dormerex.Audiology.Communications
{
    ///// <summary>
    ///// High Performance Timer that uses the PC hardware
    ///// </summary>
    public class HiPerfTimer
    {
        /// <summary>
        /// Uses the QueryPerformanceCounter counter for HiPerf timing
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        /// <summary>
        /// Uses the QueryPerformanceCounter frequency for HiPerf timing
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        /// <summary>
        /// Both counts are raw ticks of the performance counter, and freq is ticks per second, so a
        /// duration is the tick difference divided by freq.
        /// </summary>
        private long startTime, stopTime;
        private long freq;

        // Constructor
        public HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;

            // A failed query leaves freq at zero, and every getter then returns 0.0 instead of
            // dividing by zero.
            if (QueryPerformanceFrequency(out freq) == false)
            {
                // high-performance counter not supported
                freq = 0;
            }
        }

        // Start the timer
        /// <summary>
        /// Starts the specific timer instance
        /// </summary>
        public void Start()
        {
            // Start and Stop only record counter readings, so reading a duration before Stop is
            // called gives stopTime minus startTime on stale values, for example a negative number
            // after a second Start.
            QueryPerformanceCounter(out startTime);
        }

        // Stop the timer
        /// <summary>
        /// Stops the specific timer instance
        /// </summary>
        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
        }

        /// <summary>
        /// Returns the duration of the timer (in seconds)
        /// </summary>
        public double DurationInSeconds
        {
            get
            {
                if (freq != 0)
                {
                    // Example: with freq 10,000,000 and a difference of 25,000,000 ticks, this
                    // gives 2.5 seconds.
                    return (double)(stopTime - startTime) / freq;
                }
                else
                {
                    return 0.0;
                }
            }
        }

        /// <summary>
        /// Returns the duration of the timer (in milliseconds)
        /// </summary>
        public double DurationInMs
        {
            get
            {
                if (freq != 0)
                {
                    // The tick difference is multiplied by 1000 in long arithmetic before the cast
                    // to double, so a very long difference could overflow before the division.
                    return 1000 * (stopTime - startTime) / (double)freq;
                }
                else
                {
                    return 0.0;
                }
            }
        }

        //returns a rounded value for durartion in seconds...
        static private long RoundToNearestInteger(double dValue)
        {
            // The cast truncates toward zero, so for negative values the fraction is negative and
            // the value is never rounded.
            long dValueInt = (long)dValue;

            // The test is strictly greater than, so an exact half rounds down: 2.5 gives 2 and
            // 2.51 gives 3.
            if ((dValue - dValueInt) > 0.5)
                dValueInt++;

            return dValueInt;
        }

        /// <summary>
        /// Will return the results of Duration in seconds rounded to nearest whole number...
        /// </summary>
        public long DurationInWholeSeconds
        {
            get
            {
                return RoundToNearestInteger(this.DurationInSeconds);
            }
        }
        /// <summary>
        /// Will return the results of Duration in MS rounded to nearest whole number...
        /// </summary>
        public long DurationInWholeMs
        {
            get
            {
                return RoundToNearestInteger(this.DurationInMs);
            }
        }

        /// <summary>
        /// Returns the current value of the counter (in seconds)
        /// </summary>
        public double SnapShotInSeconds
        {
            get
            {
                long iEnd = 0;

                if (freq != 0)
                {
                    QueryPerformanceCounter(out iEnd);

                    // This is the absolute counter reading scaled to seconds, not a time since
                    // Start, so it means something only when compared with another snapshot.
                    return (double)iEnd / freq;
                }
                else
                {
                    return 0.0;
                }
            }
        }

        /// <summary>
        /// Returns the current value of the counter (in milliseconds)
        /// </summary>
        public double SnapShotInMs
        {
            get
            {
                long iEnd = 0;

                if (freq != 0)
                {
                    QueryPerformanceCounter(out iEnd);

                    // Here 1000d forces double arithmetic before the multiply, so this line cannot
                    // overflow the way the product in DurationInMs can.
                    return 1000d * iEnd / freq;
                }
                else
                {
                    return 0.0;
                }
            }
        }

        /// <summary>
        /// Will return the results of Duration in seconds rounded to nearest whole number...
        /// </summary>
        public long SnapShotInWholeSeconds
        {
            get
            {
                return RoundToNearestInteger(this.SnapShotInSeconds);
            }
        }

        /// <summary>
        /// Will return the results of Duration in MS rounded to nearest whole number...
        /// </summary>
        public long SnapShotInWholeMs
        {
            get
            {
                return RoundToNearestInteger(this.SnapShotInMs);
            }
        }
    }
}

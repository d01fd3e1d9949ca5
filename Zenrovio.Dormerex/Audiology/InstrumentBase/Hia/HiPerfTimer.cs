/*
 * Times an interval by reading the performance counter at Start and Stop and dividing the tick
 * difference by the counter frequency, which is read once at construction.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Measures elapsed time in seconds using the system performance counter.
    /// </summary>
    internal class HiPerfTimer
    {
        private long startTime;
        private long stopTime;
        private long freq;

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        public HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;

            // If the frequency cannot be read, construction throws a Win32Exception and no timer
            // is created.
            if (!QueryPerformanceFrequency(out freq))
            {
                throw new Win32Exception();
            }
        }

        public void Start()
        {
            // Sleep(0) gives up the rest of the current time slice before the start reading is
            // taken.
            Thread.Sleep(0);
            QueryPerformanceCounter(out startTime);
        }

        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
        }

        public double Duration
        {
            get
            {
                // Ticks divided by ticks per second gives seconds, e.g. 2,500,000 ticks at
                // 10,000,000 per second is 0.25. Before Start and Stop are called, both readings
                // are 0 and the result is 0.
                return (double)(stopTime - startTime) / freq;
            }
        }
    }
}

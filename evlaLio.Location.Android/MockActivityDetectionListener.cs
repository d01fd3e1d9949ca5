/*
 * Emits a random activity reading every 5000 ms between EnableCarMemory and DisableCarMemory,
 * through the same event that CarMemoryDetection handles.
 */
using System;
using evlaLio.Common;

namespace evlaLio.Location.Android
{
    public class MockActivityDetectionListener : IActivityDetectionListener, System.IDisposable
    {
        System.Timers.Timer
            _timer;
        Random
            _random;

        public MockActivityDetectionListener()
        {
            _random = new Random();
            _timer = new System.Timers.Timer(5000);
            _timer.Elapsed += HandleElapsed;
        }

        void HandleElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Generate();
        }

        void Generate()
        {
            var next = _random.Next(10);
            Logger.Debug("Generate: "+next);

            // Folding 9 into 0 gives 0 a chance of 2 in 10, and 1 through 8 a chance of 1 in 10
            // each.
            if (next == 0 || next == 9)
            {
                next = 0;
            }
            Invoke(next);
        }

        #region IActivityDetectionListener implementation

        public event EventHandler<ActivityDetectionChangedEventArgs> ActivityUpdated;

        public void Invoke(int activity)
        {
            // Called from the timer's Elapsed handler, so subscribers run on a thread-pool thread
            // and not on the thread that called EnableCarMemory.
            ActivityUpdated(this, new ActivityDetectionChangedEventArgs
                {
                    DetectedActivity = activity
                });
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            // Stops the timer before disposing it, so no further Elapsed callbacks are started.
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }
        }

        #endregion

        public void EnableCarMemory()
        {
            _timer.Start();
        }

        public void DisableCarMemory()
        {
            _timer.Stop();
        }
    }
}

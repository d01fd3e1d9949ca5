/*
 * Gives callers the current local time through an interface, so they can read either the live
 * clock or a fixed instant. FeatureAvailablePostDate keeps one of these in a static field that can
 * be swapped.
 */
using System;

namespace Zenrovio.Dormerex.Audiology
{
    public interface ICurrentDateTimeProvider
    {
        DateTime Now { get; }
    }

    public class CurrentDateTimeProvider : ICurrentDateTimeProvider
    {
        #region ICurrentDateTimeProvider  Members

        public DateTime Now
        {
            get { return DateTime.Now; }
        }

        #endregion
    }

    public class MockCurrentDateTimeProvider : ICurrentDateTimeProvider
    {
        /// <summary>
        /// Without a constructor argument, the mock takes the time at its construction and returns
        /// that same value on every read.
        /// </summary>
        DateTime _now = DateTime.Now;
        public MockCurrentDateTimeProvider() {}
        public MockCurrentDateTimeProvider(DateTime currentTime)
        {
            _now = currentTime;
        }
        #region ICurrentDateTimeProvider  Members

        public DateTime Now
        {
            get { return _now; }
        }

        #endregion

    }
}

using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// Real-ear measurement state of one instrument. The quality starts at 0 (nothing measured);
    /// a RECD counts as available once a measured response has a positive quality. A forced
    /// quality or availability overrides these until it is released with nulls.
    /// </summary>
    public class REMDataManager : IREMDataManager
    {
        private int _responseQuality;
        private int? _forcedQuality;
        private bool? _forcedAvailability;

        public int REMResponseQuality
        {
            get { return _forcedQuality ?? _responseQuality; }
            set { _responseQuality = value; }
        }

        public bool RECDAvailable
        {
            get { return _forcedAvailability ?? (REMResponseQuality > 0); }
        }

        public void ForceResponseQualityAndAvailability(int? responseQuality, bool? availableByDefault)
        {
            _forcedQuality = responseQuality;
            _forcedAvailability = availableByDefault;
        }
    }
}

/*
 * Decides whether two hearing aids form a pair by cross-checking ids. Each side reports its own id
 * and the id it holds for its partner. Callers fill the four values through the two setters in any
 * order, then call IsAPair.
 */
using evlaLio.Common;

namespace evlaLio.Bluetooth.Android
{
    public class HearingAidIdResolver
    {
        /// <summary>
        /// Holds each side's own id, indexed by FittingSide.
        /// </summary>
        private Pair<string> _hearingAidId;
        /// <summary>
        /// Holds the partner id that each side reports, indexed by FittingSide.
        /// </summary>
        private Pair<string> _otherHearingAidId;

        public HearingAidIdResolver()
        {
            _hearingAidId = new Pair<string>();
            _otherHearingAidId = new Pair<string>();
        }

        public void SetHearingAidId(FittingSide s, string hearingAidId)
        {
            _hearingAidId[s] = hearingAidId;
        }

        public void SetOtherHearingAidId(FittingSide s, string otherHearingAidId)
        {
            _otherHearingAidId[s] = otherHearingAidId;
        }

        /// <summary>
        /// Returns true while any of the four ids is null or empty, so the aids count as a pair
        /// until everything has been read.
        /// </summary>
        public bool IsAPair()
        {
            if (!ReadyToCompare())
            {
                return true;
            }
            else
            {

                // For example, with left id A and right id B, this is true only if right reports
                // partner A and left reports partner B.
                return _hearingAidId[FittingSide.Left] == _otherHearingAidId[FittingSide.Right] &&
                   _hearingAidId[FittingSide.Right] == _otherHearingAidId[FittingSide.Left];
            }
        }

        private bool ReadyToCompare()
        {
            if (string.IsNullOrEmpty(_hearingAidId[FittingSide.Right]) ||
                string.IsNullOrEmpty(_hearingAidId[FittingSide.Left]))
            {
                // haven't read
                return false;
            }

            if (string.IsNullOrEmpty(_otherHearingAidId[FittingSide.Right]) ||
                string.IsNullOrEmpty(_otherHearingAidId[FittingSide.Left]))
            {
                // haven't read
                return false;
            }

            // everything read ... ready to compare
            return true;
        }
    }
}

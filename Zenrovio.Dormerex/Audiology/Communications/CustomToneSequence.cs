using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Describes a tone sequence to play on the device. The tone list is copied on construction and
    /// copied again on each read, so callers cannot change it.
    /// </summary>
    public class CustomToneSequence
    {
        readonly List<Int32> _tones;

        public CustomToneSequence(IEnumerable<Int32> toneFrequencies)
        {
            _tones = new List<int>(toneFrequencies);
        }

        /// <summary>
        /// A new array is returned on each read.
        /// </summary>
        public Int32[] SetupToneFrequencies
        {
            get { return _tones.ToArray(); }
        }

        public double AcousticLevel { get; set; }        // acoustic level of the tones
        public Int32 ToneIndexToPlay { get; set; }       // tone to play (based on index in TonesToPlay
        public double RepeatDelay { get; set; } // delay in seconds to pause between each unit of tone play
        public Int32 TimesToPlayTone { get; set; }       // number of times to play the tone. Only repeat when aid is not transititng
        public Boolean InfiniteRepeat { get; set; }      // ignore mTimesToPlay and RepeatDelay if true
        public Boolean WaitForAid { get; set; }          // If the aid is transmitting, wait to play until it is done
    }
}

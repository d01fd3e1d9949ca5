/*
 * Plain value type that bundles the settings and results of one NAL target calculation: stimulus
 * and target type, device options held as integer codes, thresholds as both arrays and Curves, ear
 * transforms, and output arrays for pure-tone and speech gain. Assigning it copies the struct, but
 * its arrays and Curves stay shared between the copies.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.TargetGeneration;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    public struct NalDataStructure
    {
        public InputStimulus InputStimulus { get; set; }

        public TargetType TargetType { get; set; }

        public int AidType { get; set; }

        public int Direction { get; set; }

        public int Mic { get; set; }

        public int ChannelCount { get; set; }

        public int BandWidth { get; set; }

        public int WBCT { get; set; }

        /// <summary>
        /// A default instance leaves every array and Curve property null, so each must be assigned
        /// before it is read or filled.
        /// </summary>
        public int[] Air_thresholds { get; set; }

        public int[] Bone_thresholds { get; set; }

        public int[] Other_Air_Thresholds { get; set; }

        public int RECDType { get; set; }

        public int RecdCouplerTargetType { get; set; }

        public int InputLevel { get; set; }

        public int Limiting { get; set; }

        public int Vent { get; set; }

        public int Tubing { get; set; }

        public NalStyle NalStyle { get; set; }

        public Curve Audiogram { get; set; }

        public Curve NAL_AudioGram { get; set; }

        public Curve BoneThresholds { get; set; }

        public Curve UCLThresholds { get; set; }

        public Curve RECD { get; set; }

        public Curve REUG { get; set; }

        public Curve Speech_Output { get; set; }

        public Curve Pure_Tone_Output { get; set; }

        public double[] Speech_Thresholds { get; set; }

        public double[] Pure_Tone_Gain { get; set; }

        public double[] Speech_gain { get; set; }

        public double[] Speech_Min { get; set; }

        public double[] Speech_Max { get; set; }
    }

}

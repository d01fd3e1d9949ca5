using System;

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// Fitting options passed to BestFit. The three target weights are range-checked on every set.
    /// The remaining properties are plain values with the defaults given below.
    /// </summary>
    public class BestFitPreferences
    {
        public bool TargetFit
        {
            get;
            set;
        }
        public bool TinnitusTargetFitOnly
        {
            get;
            set;
        }

        /// <summary>
        /// Starts at 0.0, so until it is set only the average target carries weight.
        /// </summary>
        private double _softTargetWeight;
        public double SoftTargetWeight
        {
            get
            {
                return _softTargetWeight;
            }
            set
            {
                // ValidateWeight throws before the assignment, so a rejected value leaves the
                // previous weight unchanged.
                _softTargetWeight = ValidateWeight(value);
            }
        }

        /// <summary>
        /// The average target is the only weight that starts at full strength, 1.0. Soft and loud
        /// start at 0.0.
        /// </summary>
        private double _averageTargetWeight = 1.0;
        public double AverageTargetWeight
        {
            get { return _averageTargetWeight; }
            set { _averageTargetWeight = ValidateWeight(value); }
        }

        /// <summary>
        /// Starts at 0.0, the same as the soft weight.
        /// </summary>
        private double _loudTargetWeight;
        public double LoudTargetWeight
        {
            get
            {
                return _loudTargetWeight;
            }
            set
            {
                _loudTargetWeight = ValidateWeight(value);
            }
        }

        /// <summary>
        /// Defaults to true, so a new preferences object includes max output unless the caller
        /// turns it off.
        /// </summary>
        public bool IncludeMaxOutput
        {
            get;
            set;
        } = true;

        /// <summary>
        /// Accepts the inclusive range 0.0 to 1.0. For example, 0.0, 0.5 and 1.0 pass, while -0.1
        /// and 1.01 throw. NaN fails both comparisons, so it also throws.
        /// </summary>
        private static double ValidateWeight(double weight)
        {
            if (weight <= 1.0 && weight >= 0.0)
            {
                return weight;
            }

            throw new AudiologyException("Target weights must be between 0.0 and 1.0", new Exception());
        }

        /// <summary>
        /// Returns BestFit to execute BestFit related logic, and then exit. It won't follow through to
        /// anything that would touch or engage the target.
        /// </summary>
        public bool ExecuteBestfitRulesOnly { get; set; }

        /// <summary>
        /// This variable gets an offset magnitude that is either a positive or negative integer.  When you
        /// call ExecuteBestFitRules this value is used to optionally alter the THRESHOLD_LTASS_RTS_OFFSET
        /// value for the hardware only.  Look up NDSU to see relative to what, but as far as your software
        /// is concerned you do nothing other than add a value to this register so it appears in the XML
        /// or send it right to hardware. 
        /// </summary>
        public int ThresholdLTASSOffset { get; set; }

        /// <summary>
        /// This is the desired reserve gain for the instrument after BestFit calculations have been performed.
        /// This value will appear in some fashion on caltables so that the memory may produce and maintain 
        /// the target. Normally this is 0 and is a value that controls how high the reserve gain is. 
        /// </summary>
        public int DesiredReserveGain { get; set; }

        /// <summary>
        /// Use Optimized Target Curves - we use this method to determine whether or not to use a freq-manufactured
        /// reference point for pediatric clients or patients that have unfinished ear structures. Not all products
        /// act differently, Summit uses optimized curves whereas Baker maps the data and never runs optimized target curves.
        /// </summary>
        public bool UseOptimizedTargetCurves { get; set; }

        /// <summary>
        /// This is a flag of bestfit types.  The overarching meaning of the expectation is that the
        /// calling method adequately pass the optimal target curves for the bestfit type, but this is
        /// used to control execution logic in the downstream methods so that for example, windows are
        /// small because molds are available, and also controlled like windows for secondary impressions
        /// etc etc.  This is not precisely the SIF that it used to be because SIF was sometimes
        /// misconfigured in tablessw.dat.  Setting this properly will aid you by optimizing resulting
        /// configs to your current needs. 
        /// </summary>
        public BestFitType BestFitType { get; set; }

        /// <summary>
        /// Experience Manager level change input - this allows the experience manager to work. Under
        /// most conditions your code will need to tell us the type of change being performed to your
        /// memories. Typically when the change is caused by the device, we want to reconsider what
        /// settings are relevant provided the new conditions. Typically in this scenario, you would
        /// take the bestfit related device info and pass it into the SetMemoryForEnvironment function
        /// for patient centric scenarios.  Eventually this will be a known device flow for manual/manual
        /// mode for 2nd gen self learning.  This was not implemented as a return flag because only particular
        /// exp levels get "rerendered", user/pit.  Others don't, so we have a chance to change how 
        /// we communicate this kind of device information. 
        ///
        /// </summary>
        public ExperienceManagerChangeType ExperienceManagerLevelChangeType { get; set; }

        /// <summary>
        /// Make sure prior to any bestfit logic that the calling procedure sets the Experience Manager Level.
        /// There are two major bits of this. One is the type of cross fade, and the second number is the amount
        /// of gain reduction to apply to the memory to give the feeling of a smooth transition. 
        /// </summary>
        public BestFitExperienceLevel ExperienceManagerLevel { get; set; } = BestFitExperienceLevel.NewUser20to40dB;

        /// <summary>
        /// This value control the end points of the volume control adjustments which are available when the AidConfigTool sends
        /// a EnvironmentSetup object to BestFit.  The number is the default dB range at either end of the memory target.
        /// </summary>
        public int DefaultDigitalVCRange { get; set; }

        /// <summary>
        /// The device pediatric group determines the kind of loudness and attack or listenting time that will be
        /// applied to memories.  For example, the Peds groups have less attack and much less loudness to push the
        /// sensation availability slowly to the pediatrics. 
        /// </summary>
        public PediatricGroup PediatricGroup { get; set; }

        /// <summary>
        /// You can choose bestfit procedures that are completely nonlinear or linear, each with its own
        /// loudness-safety-net features. 
        /// </summary>
        public BestFitFitting BestFitFitting { get; set; }

        /// <summary>
        /// Skip the target match. This is typically case if the target is already set for current input.
        /// </summary>
        public bool SkipTargetMatch { get; set; }

        /// <summary>
        /// Determines whether the TargetMatchService need to use the selected Non-AcousticTarget from Environment Set
        /// </summary>
        public bool IsNonAcousticTargetMatchFromEnvironmentSet { get; set; }

        public override string ToString()
        {
            string NewLine = Environment.NewLine;
            // One "Name: value" line per setting, in declaration order except that
            // ExecuteBestfitRulesOnly comes last. There is no trailing newline.
            return "TargetFit:" + TargetFit + NewLine +
                   "TinnitusTargetFitOnly:" + TinnitusTargetFitOnly + NewLine +
                   "SoftTargetWeight: " + SoftTargetWeight + NewLine +
                   "AverageTargetWeight: " + AverageTargetWeight + NewLine +
                   "LoudTargetWeight: " + LoudTargetWeight + NewLine +
                   "IncludeMaxOutput: " + IncludeMaxOutput + NewLine +
                   "ThresholdLTASSOffset: " + ThresholdLTASSOffset + NewLine +
                   "DesiredReserveGain: " + DesiredReserveGain + NewLine +
                   "UseOptimizedTargetCurves: " + UseOptimizedTargetCurves + NewLine +
                   "BestFitType: " + BestFitType + NewLine +
                   "ExperienceManagerLevelChangeType: " + ExperienceManagerLevelChangeType + NewLine +
                   "ExperienceManagerLevel: " + ExperienceManagerLevel + NewLine +
                   "DefaultDigitalVCRange: " + DefaultDigitalVCRange + NewLine +
                   "PediatricGroup: " + PediatricGroup + NewLine +
                   "BestFitFitting: " + BestFitFitting + NewLine +
                   "SkipTargetMatch: " + SkipTargetMatch + NewLine +
                   "IsNonAcousticTargetMatchFromEnvironmentSet: " + IsNonAcousticTargetMatchFromEnvironmentSet + NewLine +
                   "ExecuteBestfitRulesOnly:" + ExecuteBestfitRulesOnly;
        }
    }
}

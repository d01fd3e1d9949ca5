
/*
 * Holds the settings and audiogram for one ear and builds a new Target each time the Target
 * property is read. The constructor fixes the side to left or right, and callers then set the
 * audiogram, inputs, formula and transform options. Each read writes the current curves and
 * options into the stored inputs, clones them, and gives the clone to the new Target. Earlier
 * results therefore hold their own copy rather than the stored object.
 */
namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    internal class TargetSideWrapper
    {
        internal TargetSideWrapper(Side side, bool enableTargetGenerationLogging = false)
        {
            // Any other Side value throws, so m_side is always Left or Right, which the
            // opposite-side lookup in Target relies on.
            if (side != Side.Left && side != Side.Right)
            {
                throw new AudiologyException("Unable to initialize a TargetSideWrapper with a side other than left or right");
            }

            m_side = side;
            // The three Zenrovio flags start from the defaults of a fresh TargetInputs, not from
            // any inputs assigned later.
            TargetInputs targetInput = new TargetInputs();
            UseZenrovioCompressionThresholds = targetInput.UseZenrovioCompressionThresholds;
            UseZenrovioLTASS = targetInput.UseZenrovioLTASS;
            UseZenrovioRollHighAndLowFrequencyRollOff = targetInput.UseZenrovioRollHighAndLowFrequencyRollOff;
            _enableTargetGenerationLogging = enableTargetGenerationLogging;
        }

        internal Target Target
        {
            get
            {
                    // A missing audiogram, or one not valid for this side and formula, yields null
                    // instead of an exception, so callers must check the result.
                    if (Audiogram == null) return null;
                    if (!Audiogram.Valid(m_side, m_fittingFormula)) return null;
                    Side opposite = m_side == Side.Left ? Side.Right : Side.Left;
                    // TargetInputs must already be assigned, because each read writes the curves
                    // into the stored inputs object.
                    m_targetInputs.SetATLCurve(Audiogram.GetATLCurve(m_side), Audiogram.GetATLCurve(opposite));
                    AudiogramCurve boneCurve = Audiogram.GetBoneThresholdCurve(m_side);
                    // Bone curves are written only for KID or when the curve has the formula's
                    // required points. Otherwise the stored inputs keep any bone curves set by an
                    // earlier read.
                    if (m_fittingFormula == FittingFormula.KID || Audiogram.DoesCurveHaveRequiredPoints(m_fittingFormula, boneCurve))
                    {
                        m_targetInputs.SetBoneCurve(boneCurve, Audiogram.GetBoneThresholdCurve(m_side.GetOppositeSide()));
                    }
                    m_targetInputs.SetUCLInsituCurve(Audiogram.GetInSituUCLCurve(m_side));
                    m_targetInputs.SetUCLCurve(Audiogram.GetUCLCurve(m_side));
                    // The second argument is true only for DSLv5.
                    Target target = new Target(_enableTargetGenerationLogging, m_fittingFormula == FittingFormula.DSLv5);
                    m_targetInputs.AcousticTransformProcedureForRECD = m_acousticTrnFrmRECD;
                    m_targetInputs.AcousticTransformProcedureForREUG = m_acousticTrnFrmREUG;
                    // With the default eHL setting, Use_nHL is false.
                    m_targetInputs.Use_nHL = m_ABR_nHL_eHL == ABR_nHL_eHL.nHL;
                    m_targetInputs.UseZenrovioRollHighAndLowFrequencyRollOff = UseZenrovioRollHighAndLowFrequencyRollOff;
                    m_targetInputs.UseZenrovioLTASS = UseZenrovioLTASS;
                    m_targetInputs.UseZenrovioCompressionThresholds = UseZenrovioCompressionThresholds;
                    // NAL_RP replaces the input levels of this target's copy with the soft, average
                    // and loud music levels; other formulas keep whatever levels the inputs already hold.
                    TargetInputs targetInputs = m_targetInputs.Clone() as TargetInputs;
                    if (m_fittingFormula == FittingFormula.NAL_RP)
                    {
                        targetInputs.InputLevels = new[] { Zenrovio.Dormerex.Audiology.Constants.SOFT_INPUT_LEVEL_MUSIC, Zenrovio.Dormerex.Audiology.Constants.AVERAGE_INPUT_LEVEL_MUSIC, Zenrovio.Dormerex.Audiology.Constants.LOUD_INPUT_LEVEL_MUSIC };
                    }
                    target.Inputs = targetInputs;
                    target.FittingRule = m_fittingFormula;
                    return target;
            }
        }

        internal TargetInputs TargetInputs
        {
            // The setter stores a clone, so later edits to the caller's object do not reach the
            // wrapper. The getter returns the stored object, which each Target read modifies.
            set { m_targetInputs = value.Clone() as TargetInputs; }
            get { return m_targetInputs; }
        }

        internal Acoustic_Transform_Procedures AcousticTrnFormRECD
        {
            set { m_acousticTrnFrmRECD = value; }
            get { return m_acousticTrnFrmRECD; }
        }

        internal bool UseZenrovioRollHighAndLowFrequencyRollOff { get; set; }

        internal bool UseZenrovioLTASS { get; set; }

        internal bool UseZenrovioCompressionThresholds { get; set; }

        internal ABR_nHL_eHL ABR_nHL_eHL
        {
            set { m_ABR_nHL_eHL = value; }
            get { return m_ABR_nHL_eHL; }
        }

        internal bool UsingABR { get; set; }

        internal Acoustic_Transform_Procedures AcousticTrnFormREUG
        {
            set { m_acousticTrnFrmREUG = value; }
            get { return m_acousticTrnFrmREUG; }
        }

        internal FittingFormula FittingFormula
        {
            set { m_fittingFormula = value; }
            get { return m_fittingFormula; }
        }

        internal Audiogram Audiogram { get; set; }

        private readonly Side m_side;
        private TargetInputs m_targetInputs;
        /// <summary>
        /// Until set, the wrapper uses POGOII, Celmer for RECD, TDHHouseEar for REUG, and eHL.
        /// </summary>
        private FittingFormula m_fittingFormula = FittingFormula.POGOII;
        private bool _enableTargetGenerationLogging;
        
        private Acoustic_Transform_Procedures m_acousticTrnFrmRECD = Acoustic_Transform_Procedures.Celmer;
        private Acoustic_Transform_Procedures m_acousticTrnFrmREUG = Acoustic_Transform_Procedures.TDHHouseEar;
        private ABR_nHL_eHL m_ABR_nHL_eHL = ABR_nHL_eHL.eHL;
    }
}

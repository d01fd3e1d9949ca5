/*
 * Records intermediate curves and integer values from target generation while logging is on. Every
 * entry takes a number from one shared counter, so curves and values can be merged back into call
 * order; each is kept both per step and in a chronological list. Nothing is recorded until
 * StartLog is called, and ClearLog resets storage and numbering without changing the enabled flag.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    public class TargetGenerationLog
    {
        #region Constructor

        public TargetGenerationLog()
        {
            InitializeLogger();
        }

        #endregion

        #region Private variables

        private Boolean _loggingEnabled;
        private Dictionary<TargetGenerationStep, List<Tuple<int, int, Curve>>> _storedCurvesByStep;
        private Dictionary< TargetGenerationStep, List<Tuple<int, int>>> _storedValuesByStep;
        private List<Tuple<TargetGenerationStep, int, int, Curve>> _storedCurvesInOrder;
        private List<Tuple<TargetGenerationStep, int, int>> _storedValuesInOrder;

        /// <summary>
        /// Next sequence number for curves and values alike; starts at 1 and goes up by one per
        /// stored entry.
        /// </summary>
        private int _stepNumber;
       

        #endregion

        #region Public methods

        public void LogCurveForInputLevel(TargetGenerationStep step, int inputLevel, Curve curve)
        {
            // A null curve is dropped without using up a sequence number.
            if ((curve == null) || (!_loggingEnabled) )
                return;
            if (!_storedCurvesByStep.ContainsKey(step))
                _storedCurvesByStep[step] = new List<Tuple<int, int, Curve>>();
            // The one object from CloneCurve goes into both collections, so the per-step and
            // in-order entries refer to the same curve.
            Curve lCurveClone = curve.CloneCurve();
            _storedCurvesByStep[step].Add(Tuple.Create(_stepNumber,inputLevel,lCurveClone));
            _storedCurvesInOrder.Add(Tuple.Create(step,_stepNumber, inputLevel, lCurveClone));
            _stepNumber++;
        }

        public void LogValue(TargetGenerationStep step, int value)
        {
            if (!_loggingEnabled)
                return ;
            if (!_storedValuesByStep.ContainsKey(step))
                _storedValuesByStep[step] = new List<Tuple<int, int>>();
            // Example: a curve logged first gets number 1 and this value then gets 2, so the two
            // in-order lists can be interleaved by number.
            _storedValuesByStep[step].Add(Tuple.Create(_stepNumber, value));
            _storedValuesInOrder.Add(Tuple.Create(step, _stepNumber, value));
            _stepNumber++;
        }

        public void StartLog()
        {
            _loggingEnabled = true;
        }

        public void StopLog()
        {
            _loggingEnabled = false;
        }

        public void ClearLog()
        {
            // Builds new collections rather than emptying the old ones, so collections a caller
            // got earlier from the properties keep their entries.
            InitializeLogger();
        }

        #endregion

        #region Public properties

        public Dictionary<TargetGenerationStep, List<Tuple<int, int, Curve>>> StoredCurvesByStep
        {
            get { return _storedCurvesByStep; }
        }

        public List<Tuple<TargetGenerationStep, int, int, Curve>> StoredCurvesInOrder
        {
            get { return _storedCurvesInOrder; }
        }

        public Dictionary<TargetGenerationStep, List<Tuple<int, int>>> StoredValuesByStep
        {
            get { return _storedValuesByStep; }
        }

        public List<Tuple<TargetGenerationStep, int, int>> StoredValuesInorder
        {
            get { return _storedValuesInOrder; }
        }

        #endregion

        #region Private methods

        private void InitializeLogger()
        {
            _storedCurvesByStep = new Dictionary<TargetGenerationStep, List<Tuple<int, int, Curve>>>();
            _storedValuesByStep = new Dictionary<TargetGenerationStep, List<Tuple<int, int>>>();
            _storedCurvesInOrder = new List<Tuple<TargetGenerationStep, int, int, Curve>>();
            _storedValuesInOrder = new List<Tuple<TargetGenerationStep, int, int>>();
            _stepNumber = 1;
        }

        #endregion
    }

}

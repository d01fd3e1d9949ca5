/*
 * Groups Curve dictionaries by step of a modeling process. Each class holds one or more public
 * dictionaries from a string key to a Curve, created empty with the object so that entries can be
 * added right away without a null check. None of the classes has methods. The fields are not
 * readonly, so a caller can replace a whole dictionary as well as change its contents.
 */
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class AREInputStimulusCurveTrackers
    {
        public Dictionary< string, Curve > StimulusFactors = new Dictionary<string, Curve>();
    }

    /// <summary>
    /// Keeps four separate dictionaries, one for loaded responses and one each for calculated,
    /// stored and loaded error curves, so a curve recorded in one step does not overwrite another
    /// step's curve under the same key.
    /// </summary>
    public class FirstMeasureAndCalculateErrorCurveTrackers
    {
        public Dictionary< string, Curve > LoadResponses  = new Dictionary<string, Curve>();
        public Dictionary< string, Curve > CalculateError = new Dictionary<string, Curve>();
        public Dictionary< string, Curve > StoreError     = new Dictionary<string, Curve>();
        public Dictionary< string, Curve > LoadError      = new Dictionary<string, Curve>();
    }

    public class SecondMeasureCurveTrackers
    {
        public Dictionary< string, Curve > LoadResponses = new Dictionary<string, Curve>();
    }

    public class MeasureOnlyCurveTrackers
    {
        public Dictionary< string, Curve > StimulusFactors = new Dictionary<string, Curve>();
        public Dictionary< string, Curve > LoadResponses   = new Dictionary<string, Curve>();
    }

    public class LoadAREFromReadCurveTrackers
    {
        public Dictionary< string, Curve > LoadResponses = new Dictionary<string, Curve>();
        public Dictionary< string, Curve > LoadError     = new Dictionary<string, Curve>();
    }

    /// <summary>
    /// Error curves are tracked here only as stored and loaded.
    /// </summary>
    public class DeserializeErrorCurveTrackers
    {
        public Dictionary< string, Curve > StoreError = new Dictionary<string, Curve>();
        public Dictionary< string, Curve > LoadError  = new Dictionary<string, Curve>();
    }

    /// <summary>
    /// Responses are tracked here only as stored and loaded.
    /// </summary>
    public class DeserializeResponseCurveTrackers
    {
        public Dictionary< string, Curve > StoreResponses = new Dictionary<string, Curve>();
        public Dictionary< string, Curve > LoadResponses  = new Dictionary<string, Curve>();
    }

    public class ReloadAREModelErrorAfterFailureCurveTrackers
    {
        public Dictionary< string, Curve > LoadError = new Dictionary<string, Curve>();
    }
}

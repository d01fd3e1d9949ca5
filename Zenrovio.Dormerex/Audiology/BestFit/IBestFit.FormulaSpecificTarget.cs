using System;
using System.Xml.XPath;

// must be here for the [InterfaceType] attribute
using System.Runtime.InteropServices;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Audiology.TargetMatch;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    ///<summary>
    /// Implements the interface for the best fit service
    /// </summary>
    public partial interface IBestFit
    {
        /// <summary>
        /// The rules for setting a formula specific target
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>
        Target GetFormulaSpecificTarget(IAudiologyInstrument instrument, FittingFormula fittingFormula);
    }
}

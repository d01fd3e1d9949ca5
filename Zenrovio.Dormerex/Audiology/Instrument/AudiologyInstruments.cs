using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// A collection wrapper class around AudiologyInstrument for safer implementation
    /// </summary>
    public class AudiologyInstruments : Dictionary<Side, IAudiologyInstrument>
    {
        /// <summary>
        /// Replaces the stock accessor to provide "no instrument for this side" support
        /// </summary>
        /// <param name="side">Side of the new component</param>
        /// <returns>The associated device, or null if there is none</returns>
        public new IAudiologyInstrument this[Side side]
        {
            get
            {
                if (this.ContainsKey(side))
                {
                    return base[side];
                }
                return null;
            }
        }

        //!@problem We want to add an audiology instrument to the instruments collection, but the key/value method of Dictionary is awkward.
        //!@subsystem AudiologyInstruments
        //!@dependency IAudiologyInstrument
        /// <summary>
        /// Adding an audiology instrument to the collection with no specificity of the keys
        /// </summary>
        /// <param name="audiologyInstrument">Instrument to add, which has it's key on the side property</param>
        public void Add(IAudiologyInstrument audiologyInstrument)
        {
            // The side is taken from the instrument itself, so adding a second instrument for the
            // same side throws, as Dictionary.Add does.
            Add(audiologyInstrument.Side, audiologyInstrument);
        }
    }
}

using Zenrovio.Dormerex;
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Identity data stored in the instrument's manufacturer data area; the concrete layout is
    /// chosen by the V1, V2 or V3 interface.
    /// </summary>
    public interface IAudiologyIdentityMda : IManufacturerDataArea
    {
        //Setting the AccessMode to None return MdaAccessResult.InvalidAccess from the TransceiverManager.GetMda and TransceiverManager.SetMda.
        //Setting it to Full Access, read and write the MDA regardless.
        //Setting it to SafeAccess prevents the write if the hearing instrument is branded. Read is allowed regardless.
        AudiologyIdentityMdaAccessMode AccessMode
        {
            // Reads and writes through the transceiver manager obey this mode, so set it before
            // any GetMda or SetMda call.
            get;
            set;
        }

        /// <summary>
        /// Determines if the other IAudiologyIdentityMda contains matching information necessary to determine whether the other instrument 
        /// can be used as an adjustment source for this instrument.  
        /// </summary>
        /// <param name="otherInstrumentMda">The IAudiologyIdentityMda to compare with this IAudiologyIdentityMda that is attempting to provide adjustments.</param>
        /// <returns>True if the other instrument can be used as a source of adjustments, false if it cannot.</returns>
        bool IsInstrumentAdjustmentCompatible(IAudiologyIdentityMda otherInstrumentMda);

        /// <summary>
        /// Determines whether the specified MDA instrument has the same identity. This overload
        /// will exclude any identity items that represent experience on the part of the user such as 
        /// Turn Count, Battery Life and Factory Reset Status.
        /// </summary>
        /// <param name="otherInstrumentMda">The other instrument MDA.</param>
        bool IsIdentityCompatible(IAudiologyIdentityMda otherInstrumentMda);
    }
}

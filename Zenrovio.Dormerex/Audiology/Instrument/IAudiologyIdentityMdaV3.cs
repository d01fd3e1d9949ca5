/*
 * Version 3 identity layout: the version 2 field set plus the get/set flag IsBrandedBySuite. The
 * three versions each derive from IAudiologyIdentityMda rather than from one another. So a V3
 * object cannot be passed where V1 or V2 is expected, and a shared field such as SerialNumber has
 * to be read through the specific version interface.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)] 
    public interface IAudiologyIdentityMdaV3 : IAudiologyIdentityMda
    {
        bool IsBrandedBySuite
        {
            get;
            set;
        }

        int ProductFamilyId
        {
            get;
            set;
        }

        int ProductLineId
        {
            get;
            set;
        }

        int DesignGroupId
        {
            get;
            set;
        }

        int MatrixPeakOutput
        {
            get;
            set;
        }

        int MatrixGain
        {
            get;
            set;
        }

        int StyleId
        {
            get;
            set;
        }

        int FitDepthId
        {
            get;
            set;
        }

        int CircuitFeaturePackageId
        {
            get;
            set;
        }

        string SerialNumber
        {
            get;
            set;
        }

        DateTime BrandTime
        {
            get;
            set;
        }

        AidStateEnum AidState
        {
            get;
            set;
        }
    }
}

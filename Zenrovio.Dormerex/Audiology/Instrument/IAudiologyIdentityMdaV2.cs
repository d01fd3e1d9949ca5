/*
 * Version 2 identity layout: the version 1 field set without BrandingSoftwareCode, CatalogId and
 * MatrixSlope. It keeps product family, line, design group, matrix peak output and gain, style,
 * fit depth, circuit feature package, serial number, brand time and aid state, each as a get/set
 * property.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)] 
    public interface IAudiologyIdentityMdaV2 : IAudiologyIdentityMda
    {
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

/*
 * Version 1 layout of the audiology identity manufacturer data area: branding software code,
 * catalog, product family, line, design group, matrix peak output, gain and slope, style, fit
 * depth, circuit feature package, serial number, brand time and aid state. Every member is a plain
 * get/set property; access mode and the compatibility checks come from IAudiologyIdentityMda.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)] 
    public interface IAudiologyIdentityMdaV1 : IAudiologyIdentityMda
    {
        ZenrovioSoftware BrandingSoftwareCode
        {
            get;
            set;
        }
        int CatalogId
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

        /// <summary>
        /// Unlike the other matrix values, the slope is held as a string.
        /// </summary>
        string MatrixSlope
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

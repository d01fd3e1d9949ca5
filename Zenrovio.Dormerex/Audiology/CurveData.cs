using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Nl1Wrapper;
using Zenrovio.Dormerex.Audiology.NL2Wrapper;
using ITE = Zenrovio.Dormerex.Audiology.Definition.Style;


namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// CurveData allows CODs access to various transfer and other type curve data structures that were formely
    /// storing in table wrapper classes
    /// </summary>
    public class CurveData
    {
        #region Constants
        //File Names
        private const string RECD_FILE_NAME = "RECDData.xml";
        /// <summary>
        /// Each data file name below pairs with a root element name. OpenDataElement loads the file
        /// and returns only that root element, so a root element that is renamed in a file yields
        /// null.
        /// </summary>
        private const string IDC_FILE_NAME = "IDCData.xml";
        private const string VENT_OUT_FILE_NAME = "VentOutData.xml";
        private const string VENT_IN_FILE_NAME = "VentInData.xml";
        private const string VENT_OUT_DATA_NAME = "VentOutData";
        private const string VENT_IN_DATA_NAME = "VentInData";
        private const string IDC_DATA_NAME = "IDCData";
        private const string RECD_DATA_NAME = "RECDData";
        private const string REUG_FILE_NAME = "REUGData.xml";
        private const string REUG_DATA_NAME = "REUGData";
        private const string MLE_FILE_NAME = "MLEData.xml";
        private const string MLE_DATA_NAME = "MLEData";
        private const string MLE_CONSOLIDATED_FILE_NAME = "MLEConsolidatedData.xml";
        private const string MLE_CONSOLIDATED_DATA_NAME = "MLEConsolidatedData";
        private const string MLE_INSERT_TO_MOLD_FILE_NAME = "InsertToMoldData.xml";
        private const string MLE_INSERT_TO_MOLD_DATA_NAME = "InsertToMoldData";
        private const string TAF_FILE_NAME = "TubeAttenuationFactorData.xml";
        private const string TAF_DATA_NAME = "TAFData";

        private const string ESTAT_B_FILE_NAME = "ESTAT_BData.xml";
        private const string ESTAT_B_DATA_NAME = "ESTAT_BData";

        private const string ESTAT_M_FILE_NAME = "ESTAT_MData.xml";
        private const string ESTAT_M_DATA_NAME = "ESTAT_MData";

        private const string MUSIC_B_FILE_NAME = "Music_BData.xml";
        private const string MUSIC_B_DATA_NAME = "Music_BData";

        private const string MUSIC_M_FILE_NAME = "Music_MData.xml";
        private const string MUSIC_M_DATA_NAME = "Music_MData";

        private const string NAL_TUBING_FILE_NAME = "NALTubingData.xml";
        private const string NAL_TUBING_DATA_NAME = "NALTubingData";

        private const string MUSIC_INPUT_FILE_NAME = "MusicInput.xml";
        private const string MUSIC_INPUT_DATA_NAME = "MusicInputData";

        private const string OFFSET_FILE_NAME = "OffsetData.xml";
        private const string OFFSET_DATA_NAME = "OffsetData";

        private const string HIGH_FREQ_ROLL_OFF_FILE_NAME = "HighFreqRollOffData.xml";
        private const string HIGH_FREQ_ROLL_OFF_DATA_NAME = "HighFreqRollOffData";

        private const string HIGH_FREQ_ROLL_OFF_INSERTION_GAIN_FILE_NAME = "HighFreqRollOffInsertionGainData.xml";

        private const string MUSIC_OFFSET_MULTIPLIERS_FILE_NAME = "MusicOffsetMultiplierData.xml";

        private const string BEST_FIT_OCL_LIMITS_FILE_NAME = "BestFitOCLLimitsData.xml";
        private const string BEST_FIT_OCL_LIMITS_TWENTY_FOUR_CHANNEL_FILE_NAME = "BestFitOCLLimitsDataTwentyFourChannel.xml";
        private const string BEST_FIT_OCL_LIMITS_DATA_NAME = "BestFitOCLLimitsData";

        private const string DISTORTION_GAIN_LIMIT_FILE_NAME = "DistortionGainLimitsData.xml";
        private const string DISTORTION_GAIN_LIMIT_DATA_NAME = "DistortionGainLimitsData";

        private const string FREQUENCY_TRANSLATION_ON_GAIN_DISTORTION_LIMIT_FILE_NAME = "DistortionGainLimitsFreqTransData.xml";
        private const string FREQUENCY_TRANSLATION_ON_GAIN_DISTORTION_LIMIT_DATA_NAME = "DistortionGainLimitsFreqTransData";

        private const string NOISE_GAIN_LIMIT_FILE_NAME = "NoiseGainLimitsData.xml";
        private const string NOISE_GAIN_LIMIT_DATA_NAME = "NoiseGainLimitsData";

        private const string FREQUENCY_TRANSLATION_ON_NOISE_GAIN_LIMIT_FILE_NAME = "NoiseGainLimitsFreqTransData.xml";
        private const string FREQUENCY_TRANSLATION_ON_NOISE_GAIN_LIMIT_DATA_NAME = "NoiseGainLimitsFreqTransData";

        private const string CROS_GAIN_LIMIT_FILE_NAME = "CrosGainLimitsData.xml";
        private const string CROS_GAIN_LIMIT_DATA_NAME = "CrosGainLimitsData";

        private const string MODEL_MODIFICATION_OFFSET_FILE_NAME = "ModelModificationOffsetData.xml";
        private const string MODEL_MODIFICATION_OFFSET_DATA_NAME = "ModelModificationOffsetData";

        private const string CURVE_ELEMENT_NAME = "Curve";
        private const string DATA_ELEMENT_NAME = "Data";
        private const string FREQUENCIES_ELEMENT_NAME = "Freqs";
        private const string FIRMWARE_ELEMENT_NAME = "Firmware";
        private const string PRODUCT_FAMILY_GROUP_ELEMENT_NAME = "ProductFamilyGroup";
        private const string PRODUCT_FAMILY_ELEMENT_NAME = "ProductFamily";
        
        private const string NON_ACOUSTIC_INPUT_FILTER_DATA_FILE_NAME = "NonAcousticInputFilterData.xml";
        private const string NON_ACOUSTIC_INPUT_FILTER_DATA_DATA_NAME = "NonAcousticInputFilterData";

        private const string NON_ACOUSTIC_TARGET_OFFSET_DATA_FILE_NAME = "NonAcousticTargetOffsetsData.xml";
        private const string NON_ACOUSTIC_TARGET_OFFSET_DATA_DATA_NAME = "NonAcousticTargetOffsetsData";

        private const string NON_ACOUSTIC_TARGET_OFFSET_TESLA_DATA_FILE_NAME = "NonAcousticTargetOffsetsTeslaData.xml";
        private const string NON_ACOUSTIC_TARGET_OFFSET_TESLA_DATA_DATA_NAME = "NonAcousticTargetOffsetsTeslaData";

        private const string AMUSIC_FILE_NAME = "AMusicOffsets.xml";
        private const string AMUSIC_DATA_NAME = "AMusicOffsetsData";

        private const string TINNITUS_LIMITS_DATA_FILE_NAME = "TinnitusLimitsData.xml";
        private const string TINNITUS_LIMITS_DATA_NAME = "TinnitusLimitsData";

        private const string OCLPLUS_CURRENT_LIMITS_FILE_NAME = "OCLPlusCurrentLimits.xml";
        private const string OCLPLUS_CURRENT_LIMITS_DATA_NAME = "OCLPlusCurrentLimits";

        private const string SPATIAL_HEARING_OFFSETS_FILE_NAME = "SpatialHearingOffsets.xml";
        private const string SPATIAL_HEARING_OFFSETS_DATA_NAME = "SpatialHearingOffsets";

        /// <summary>
        /// These fixed arguments go to the NAL-NL2 RECD call in GetNalNonlinear2TransferData. RECD
        /// is always requested with the same aid type, tubing, vent, ear piece, coupler and fitting
        /// depth, whatever the filter holds.
        /// </summary>
        const int NL2_RECD_MEASURE_TYPE = 0;
        const int NL2_AID_TYPE = 2;
        const int NL2_TUBING = 5;
        const int NL2_VENT = 1;
        const int NL2_EAR_PIECE = 0;
        const int NL2_COUPLER = 0;
        const int NL2_FITTING_DEPTH = 0;
        #endregion

        #region Fields
        private XElement m_RECDDataElement;
        private XElement m_IDCDataElement;
        private XElement m_VentOutDataElement;
        private XElement m_VentInDataElement;
        private XElement m_REUGDataElement;
        private XElement m_MLEDataElement;
        private XElement m_insertToMoldDataElement;
        private XElement m_MLEConsolidatedDataElement;
        private XElement m_TubingDataElement;
        private XElement m_oclPlusCurrentLimitsDataElement;
        private XElement m_SpatialHearingOffsetsDataElement;
        private XElement m_MusicInputDataElement;
        private XElement m_OffsetDataElement;
        private XElement m_ModelModificationOffsetDataElement;
        private XElement m_HighFreqRollOffDataElement;
        private XElement m_BestFitOCLLimitsDataElement;
        private XElement m_BestFitOCLLimitsTwentyFourChannelDataElement;
        private XElement m_DistortionGainLimitDataElement;
        private XElement m_FrequencyTranslationOnGainDistortionLimitsDataElement;
        private XElement m_DistortionGainLimitDataElement24;
        private XElement m_FrequencyTranslationOnGainDistortionLimitsDataElement24;
        private XElement m_CrosGainLimitDataElement24;
        private XElement m_TAFDataElement;
        private XElement m_eSTAT_MDataElement;
        private XElement m_eSTAT_BDataElement;
        private XElement m_Music_MDataElement;
        private XElement m_Music_BDataElement;
        private XElement m_NonAcousticInputFilterDataElement;
        private XElement m_NonAcousticTargetOffsetDataElement;
        private XElement m_NonAcousticTargetOffsetTeslaDataElement;
        private XElement m_AMusicDataElement;
        private XElement m_TinnitusLimitsDataElement;        

        private HighFreqRollOffInsertionGainData _highFreqRollOffForInsertionGain;

        /// <summary>
        /// An empty string means no alternate directory. GetFullPathForFile checks Length &gt; 0,
        /// so this must never be null.
        /// </summary>
        private readonly string m_AlternateFileDir = string.Empty;
        /// <summary>
        /// Defaults to caching. Init overrides it only when the configuration value parses as a
        /// bool.
        /// </summary>
        private bool m_AllowCaching = true;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance that reads its data files from the configured SDK location.
        /// </summary>
        public CurveData()
        {
            // Loads files from the configured locations, because m_AlternateFileDir stays empty.
            Init();
        }

        /// <summary>
        /// Initializes a new instance that reads its data files from the given directory.
        /// </summary>
        /// <param name="directory">File name (directory) to load the files that this object model uses</param>
        public CurveData(string directory)
        {
            // A non-empty directory overrides every configured path in GetFullPathForFile, even
            // when the file is missing from it.
            m_AlternateFileDir = directory;
            Init();
        }

        /// <summary>
        /// Do the common initialization required by all constructors
        /// </summary>
        private void Init()
        {
            // A missing, empty or unparsable setting leaves caching on.
            string allowCachingStr = Framework.ConfigurationManagerProxy.GetConfigurationValue("AllowHIAXMLDataCaching");
            bool allowCachingBool;
            if ((!string.IsNullOrEmpty(allowCachingStr)) && (bool.TryParse(allowCachingStr, out allowCachingBool)))
            {
                m_AllowCaching = allowCachingBool;
            }

            // New instances start in curve mode. The limit getters switch it off only for the
            // length of one call.
            CurveBasedData = true;
        }
        #endregion
        #region Methods

        /// <summary>
        /// Drops the listed cached elements, so their next access reloads them from disk. Only
        /// fields set to null here are reloaded; other cached elements keep their loaded content.
        /// </summary>
        public void Reset()
        {
            m_RECDDataElement = null;
            m_REUGDataElement = null;
            m_MLEDataElement = null;
            m_TubingDataElement = null;
            m_OffsetDataElement = null;
            m_ModelModificationOffsetDataElement = null;
            m_HighFreqRollOffDataElement = null;
            m_BestFitOCLLimitsDataElement = null;
            m_DistortionGainLimitDataElement = null;
            m_TAFDataElement = null;
            m_NonAcousticInputFilterDataElement = null;
            m_Music_MDataElement = null;
            m_Music_BDataElement = null;
            m_eSTAT_MDataElement = null;
            m_eSTAT_BDataElement = null;
        }

        #region RECD Methods
        /// <summary>
        /// Gets the RECD Curve for a given AudiologyMetadata and a set of output curve keys
        /// </summary>
        /// <param name="filter">Audiology metadata used to determine which RECD Curve to request</param>
        /// <param name="outputCurveKeys">Keys that indicate to what frequency the returned Curve should have interpolated to</param>
        /// <returns>Curve of the requested RECD type</returns>
        public Curve GetRECDCurve(AudiologyMetadata filter, int[] outputCurveKeys)
        {
            return GetRECDCurve(filter, outputCurveKeys, true);
        }

        /// <summary>
        /// Gets the RECD Curve for a given AudiologyMetadata and a set of output curve keys
        /// </summary>
        /// <param name="filter">Audiology metadata used to determine which RECD Curve to request</param>
        /// <param name="outputCurveKeys">Keys that indicate to what frequency the returned Curve should have interpolated to</param>
        /// <param name="applyAnyCorrections">true if corrections should be applied if necessary, otherwise false</param>
        /// <returns>Curve of the requested RECD type</returns>
        public Curve GetRECDCurve(AudiologyMetadata filter, int[] outputCurveKeys, bool applyAnyCorrections)
        {
            // Open-ear fittings always use the RECD table, whatever the fitting formula.
            if (filter.OpenEar)
            {
                return CreateCurveFromXMLFile(RECDDataElement, filter, outputCurveKeys, applyAnyCorrections);
            }

            switch (filter.FittingFormula)
            {
                case FittingFormula.Dslio5Rule:
                    // A measured RECD on the filter wins only when its type suits the shell, its
                    // type is non-zero and a curve is present. Otherwise the DSLv5 library
                    // supplies the curve.
                    if ((IsCustomRECDDataUsedByDSLv5(filter)) && (filter.RecdType != 0) && (filter.RECD != null))
                    {
                        if (outputCurveKeys == null)
                        {
                            // The caller's own curve instance is returned when no keys are given,
                            // so changes by the caller affect filter.RECD.
                            return filter.RECD; // No resampling required
                        }
                        else
                        {
                            return Curve.SpectralConvert(filter.RECD, outputCurveKeys);
                        }
                    }
                    return CreateDSLv5RECDData(filter, outputCurveKeys);

                case FittingFormula.NALNonlinear:
                case FittingFormula.NAL_NL2:
                case FittingFormula.SHA:
                    // Deep or canal IEC fittings and open or thin-tube ear hooks use the table,
                    // not the NAL library.
                    if (filter.Style == ITE.IEC && filter.FitDepth != FitDepth.FullShell)
                    {
                        return CreateCurveFromXMLFile(RECDDataElement, filter, outputCurveKeys, applyAnyCorrections);
                    }
                    if (filter.EarHook != null)
                    {
                        if (filter.EarHook.IsOpen || filter.EarHook.IsThinTube)
                        {
                            return CreateCurveFromXMLFile(RECDDataElement, filter, outputCurveKeys, applyAnyCorrections);
                        }
                    }
                    return GetNalNonlinearTransferData(Transfer_Data_Type.RECD, filter, outputCurveKeys);

                case FittingFormula.NALNonlinearZenrovio:
                case FittingFormula.Greener:
                case FittingFormula.NalNonlinearNHS_NoLongerUsed:
                    if (filter.Style == ITE.IEC && filter.FitDepth != FitDepth.FullShell)
                    {
                        return CreateCurveFromXMLFile(RECDDataElement, filter, outputCurveKeys, applyAnyCorrections);
                    }
                    if (filter.EarHook != null)
                    {
                        if (filter.EarHook.IsOpen || filter.EarHook.IsThinTube)
                        {
                            return CreateCurveFromXMLFile(RECDDataElement, filter, outputCurveKeys, applyAnyCorrections);
                        }
                    }
                    // For this group, NL1 firmware also falls back to the table. Only NL2-class
                    // firmware reaches the NAL library.
                    if (filter.Firmware == Firmware.NL1)
                    {
                        return CreateCurveFromXMLFile(RECDDataElement, filter, outputCurveKeys, applyAnyCorrections);
                    }

                    // Else -- Use NL2 Firmware
                    return GetNalNonlinearTransferData(Transfer_Data_Type.RECD, filter, outputCurveKeys);

                case FittingFormula.Berger:
                case FittingFormula.NAL_R:
                case FittingFormula.Pogo2:
                case FittingFormula.Libby:
                case FittingFormula.Fig6:
                case FittingFormula.DSLio:
                case FittingFormula.WFA:
                    return CreateCurveFromXMLFile(RECDDataElement, filter, outputCurveKeys, applyAnyCorrections);

                default:
                    // Any formula not listed, including those GetREUGCurve accepts, is rejected
                    // here.
                    throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "Unknown fitting formula type {0} passed into getRECD curve", filter.FittingFormula));
            }
        }

        #endregion

        #region MLE Methods
        /// <summary>
        /// Gets the consolidated MLE curve for a given AudiologyMetadata and a set of keys. Refer to _mleConsolidated table for more details.
        /// </summary>
        /// <param name="filter">Audiology metadata.</param>
        /// <param name="curveKeys">The keys.</param>
        /// <returns>Curve</returns>
        public Curve GetConsolidatedMLECurve(AudiologyMetadata filter, int[] curveKeys)
        {
            return CreateCurveFromXMLFile(MLEConsolidatedDataElement, filter, curveKeys, false);
        }

        /// <summary>
        /// Gets the constant that is required to convert the curve from insert to mold HA coupler to insert HA coupler.Refer to _insertToMold table for more details.
        /// </summary>
        /// <param name="filter">Audiology metadata</param>
        /// <param name="curveKeys">the keys</param>
        /// <returns>Curve</returns>
        public Curve GetInsertToMoldConstantCurve(AudiologyMetadata filter, int[] curveKeys)
        {
            return CreateCurveFromXMLFile(InsertToMoldDataElement, filter, curveKeys, false);
        }

        /// <summary>
        /// Returns the curve based on the specified fitting formula and shell code.
        /// </summary>
        /// <param name="filter">Audiology Metadata</param>
        /// <param name="curveKeys">key of the curves</param>
        /// <returns></returns>
        public Curve GetRECDInsertCurve(AudiologyMetadata filter, int[] curveKeys)
        {
            // For DSLv5 with a measured RECD, the curve is converted to insert-coupler terms at
            // the RECD's own keys. It is resampled to the requested keys only at the end.
            int[] keys = curveKeys;
            if ((filter.FittingFormula == FittingFormula.Dslio5Rule) && (filter.RecdType != 0) && (filter.RECD != null))
            {
                int[] inKeys = filter.RECD.Keys.ToArray();
                Curve recdInsert = filter.RECD.CloneCurve();
                switch (filter.RecdType)
                {
                    // Mold readings subtract the insert-to-mold constant to get insert-coupler
                    // values.
                    case Recd_Type.HA1_EarMold:
                        Curve insertToMoldCurve = this.GetInsertToMoldConstantCurve(filter, inKeys);
                        recdInsert = recdInsert.SubtractCurve(insertToMoldCurve);
                        return Curve.SpectralConvert(recdInsert, keys);
                    case Recd_Type.HA2_EarMold:
                        // HA2 mold readings remove both the insert-to-mold constant and the
                        // HA1-to-HA2 difference. Subtraction order does not change the result.
                        Curve HA1ToHA2OpenCurve = this.GetHA1ToHA2Correction(filter, inKeys);
                        Curve insertToMoldCurve2 = this.GetInsertToMoldConstantCurve(filter, inKeys);
                        recdInsert = recdInsert.SubtractCurve(insertToMoldCurve2).SubtractCurve(HA1ToHA2OpenCurve);
                        return Curve.SpectralConvert(recdInsert, keys);
                    // HA2 foam-plug readings remove only the HA1-to-HA2 difference. Control then
                    // falls into the HA1 foam-plug case, which resamples without further change.
                    case Recd_Type.HA2_FoamPlug: 
                        Curve HA1ToHA2OpenCurve2 = this.GetHA1ToHA2Correction(filter, inKeys);
                        recdInsert = recdInsert.SubtractCurve(HA1ToHA2OpenCurve2);
                        goto case Recd_Type.HA1_FoamPlug;
                    case Recd_Type.HA1_FoamPlug:
                    // HA1 foam-plug and ARE readings are already in insert terms and are only
                    // resampled.
                    case Recd_Type.ARE:
                        return Curve.SpectralConvert(recdInsert, keys);
                    default:
                        throw new AudiologyException("Invalid configuration for custom RECD. Transducer " +
                                                     filter.Transducer_Type + " RECD type " + filter.RecdType);      
                }
            }

            // A cached insert RECD from the filter is preferred over computing a new one with the
            // NAL-NL2 library.
            if (filter.GetCachedInsertRECD != null)
            {
                var res = filter.GetCachedInsertRECD();
                res = Curve.SpectralConvert(res, keys);
                return res;
            }

            return GetNalNonlinear2TransferData(Transfer_Data_Type.RECD, filter, keys);
        }

        /// <summary>
        /// Gets the open HA1 to open HA2 correction.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="keys">The keys.</param>
        /// <returns></returns>
        public Curve GetHA1ToHA2Correction(AudiologyMetadata filter, int[] keys)
        {
            // A fresh metadata object is built so that only product family, style and connector
            // take part in the tube lookup. Super-power shells keep their style; all others are
            // treated as the ZenrovioON style with an ear hook.
            AudiologyMetadata metadata = new AudiologyMetadata();
            metadata.ProductFamily = filter.ProductFamily;
            metadata.Style = filter.ShellCode == ShellCode.SuperPower ? filter.Style : ITE.ZenrovioON;
            metadata.ConnectorType = Connector.Earhook; 
            
            return GetTube(metadata, keys);
        }

        /// <summary>
        /// Gets the IDC curve for a given AudiologyMetadata and a set of keys
        /// </summary>
        /// <param name="filter">Audiology metadata.</param>
        /// <param name="curveKeys">The keys.</param>
        /// <returns></returns>
        public Curve GetIDCCurve(AudiologyMetadata filter, int[] curveKeys)
        {
            int[] keys = curveKeys;
            return CreateCurveFromXMLFile(IDCDataElement, filter, keys, false);
        }

        /// <summary>
        /// Gets the ventout curve for a given AudiologyMetadata and a set of keys
        /// </summary>
        /// <param name="filter">Audiology metadata.</param>
        /// <param name="curveKeys">The keys.</param>
        /// <returns></returns>
        public Curve GetVentOutCurve(AudiologyMetadata filter, int[] curveKeys)
        {
            int[] keys = curveKeys;
            return CreateCurveFromXMLFile(VentOutDataElement, filter, keys, false);
        }

        /// <summary>
        /// Gets the ventin curve for a given AudiologyMetadata and a set of keys
        /// </summary>
        /// <param name="filter">Audiology metadata.</param>
        /// <param name="curveKeys">The keys.</param>
        /// <returns></returns>
        public Curve GetVentInCurve(AudiologyMetadata filter, int[] curveKeys)
        {
            int[] keys = curveKeys;
            return CreateCurveFromXMLFile(VentInDataElement, filter, keys, false);
        }



        /// <summary>
        /// Gets the MLE curve for a given AudiologyMetadata and a set of output curve keys
        /// </summary>
        /// <param name="filter">Audiology metadata used to determine which RECD Curve to request</param>
        /// <param name="outputCurveKeys">Keys that indicate to what frequency the returned Curve should have interpolated to</param>
        /// <returns>Curve of the requested MLE type</returns>
        public Curve GetMLECurve(AudiologyMetadata filter, int[] outputCurveKeys)
        {
            // DSLv5 always uses its library. For NAL-type formulas, deep or canal IEC fittings use
            // the table.
            switch (filter.FittingFormula)
            {
                case FittingFormula.Dslio5Rule:
                    return CreateDSLv5MLEData(filter, outputCurveKeys);
                case FittingFormula.NALNonlinear:
                case FittingFormula.NAL_NL2:
                case FittingFormula.SHA:
                    if (filter.Style == ITE.IEC && filter.FitDepth != FitDepth.FullShell)
                    {
                        return CreateCurveFromXMLFile(MLEDataElement, filter, outputCurveKeys, true);
                    }
                    return GetNalNonlinearTransferData(Transfer_Data_Type.MLE, filter, outputCurveKeys);
                case FittingFormula.NALNonlinearZenrovio:
                case FittingFormula.Greener:
                    if (filter.Style == ITE.IEC && filter.FitDepth != FitDepth.FullShell)
                    {
                        return CreateCurveFromXMLFile(MLEDataElement, filter, outputCurveKeys, true);
                    }
                    // NL1 firmware uses the MLE table. Any other firmware uses the NAL library.
                    if (filter.Firmware != Firmware.NL1)
                    {
                        return GetNalNonlinearTransferData(Transfer_Data_Type.MLE, filter, outputCurveKeys);                        
                    }
                    return CreateCurveFromXMLFile(MLEDataElement, filter, outputCurveKeys, true);
                case FittingFormula.NalNonlinearNHS_NoLongerUsed:
                    return CreateCurveFromXMLFile(MLEDataElement, filter, outputCurveKeys, true);
                case FittingFormula.Berger:
                case FittingFormula.NAL_R:
                case FittingFormula.Pogo2:
                case FittingFormula.Libby:
                case FittingFormula.Fig6:
                case FittingFormula.DSLio:
                case FittingFormula.WFA:
                    return CreateCurveFromXMLFile(MLEDataElement, filter, outputCurveKeys, true);
                default:
                    throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "Unknown fitting formula type {0} passed into getMLE curve", filter.FittingFormula));
            }
        }
        #endregion

        #region REUG Methods
        /// <summary>
        /// Gets the REUG curve for a given AudiologyMetadata and a set of output curve keys
        /// </summary>
        /// <param name="filter">Audiology metadata used to determine which RECD Curve to request</param>
        /// <param name="outputCurveKeys">Keys that indicate to what frequency the returned Curve should have interpolated to</param>
        /// <returns>Curve of the requested REUG type</returns>
        public Curve GetREUGCurve(AudiologyMetadata filter, int[] outputCurveKeys)
        {
 	        // For REUG, every formula except the table-only group prefers the NAL-NL2 library when
 	        // the firmware is not NL1.
 	        switch (filter.FittingFormula)
            {
                case FittingFormula.Dslio5Rule:
                    // A measured REUG on the filter wins when its type is non-zero and a curve is
                    // present. Unlike RECD, the shell is not checked.
                    if ((filter.ReugType != 0) && (filter.REUG != null))
                    {
                        if (outputCurveKeys == null)
                        {
                            // Returns the caller's own instance when no keys are given.
                            return filter.REUG; // No resampling required
                        }
                        else
                        {
                            return Curve.SpectralConvert(filter.REUG, outputCurveKeys);
                        }
                    }
                    
                    if(filter.Firmware != Firmware.NL1)
                    {
                        return GetNalNonlinear2TransferData(Transfer_Data_Type.REUG, filter, outputCurveKeys);
                    }
                    return CreateDSLv5REUGData(filter, outputCurveKeys);

                case FittingFormula.NALNonlinear:
                case FittingFormula.NAL_NL2:
                case FittingFormula.Phonak:
                case FittingFormula.IntelliFit:
                case FittingFormula.MaxAI:
                case FittingFormula.MusicZenrovio:
                case FittingFormula.SHA:
                    if (filter.Firmware != Firmware.NL1)
                    {
                        return GetNalNonlinear2TransferData(Transfer_Data_Type.REUG, filter, outputCurveKeys);
                    }
                    return GetNalNonlinearTransferData(Transfer_Data_Type.REUG, filter, outputCurveKeys);
                case FittingFormula.Berger:
                case FittingFormula.NAL_R:
                case FittingFormula.NALNonlinearZenrovio:
                case FittingFormula.WFA:
                case FittingFormula.Greener:
                    if (filter.Firmware != Firmware.NL1)
                    {
                        return GetNalNonlinear2TransferData(Transfer_Data_Type.REUG, filter, outputCurveKeys);
                    }
                    return CreateCurveFromXMLFile(REUGDataElement, filter, outputCurveKeys, true);
                case FittingFormula.Pogo2:
                case FittingFormula.Libby:
                case FittingFormula.Fig6:
                case FittingFormula.DSLio:
                case FittingFormula.NalNonlinearNHS_NoLongerUsed:
                    return CreateCurveFromXMLFile(REUGDataElement, filter, outputCurveKeys, true);
                // This formula always uses NAL-NL2, whatever the firmware.
                case FittingFormula.Pelvitix:
                    return GetNalNonlinear2TransferData(Transfer_Data_Type.REUG, filter, outputCurveKeys);
                default:
                    throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "Unknown fitting formula type {0} passed into getREUG curve", filter.FittingFormula));
            }
        }
        #endregion

        #region TAF Methods
        /// <summary>
        /// Gets the TAF curve for a given AudiologyMetadata and a set of output curve keys
        /// </summary>
        /// <param name="filter">Audiology metadata used to determine which TAF Curve to request</param>
        /// <returns>TAF curve</returns>
        public Curve GetTAFCurve(AudiologyMetadata filter)
        {
            // Null keys return the table values at their stored frequencies, with no resampling.
            return CreateCurveFromXMLFile(TAFDataElement, filter, null, false);
        }
        #endregion

        #region Model Modification Offset Methods
        /// <summary>
        /// Gets the model modification offset.
        /// </summary>
        /// <param name="audInstrumentConfig">The aud instrument config.</param>
        /// <param name="acousticPlumbingItem">The acoustic plumbing item.</param>
        /// <param name="outputCurveKeys">The output curve keys.</param>
        /// <returns>Curve</returns>
        public Curve GetModelModificationOffset(AudiologyInstrumentConfig audInstrumentConfig, AcousticPlumbingItem acousticPlumbingItem, int[] outputCurveKeys)
        {
            return CreateCurveFromXMLFile(ModelModificationOffsetDataElement, new AudInstConfigAcousticPlumbingItemMetadata(audInstrumentConfig, acousticPlumbingItem), outputCurveKeys, false);
        }
        #endregion

        #region Non Acoustic Input Filter Methods
        /// <summary>
        /// Gets the Non-Acoustic Input Filter.
        /// </summary>
        /// <param name="memoryEnvironment">The memory environment.</param>
        /// <param name="productType">The product type.</param>
        /// <param name="outputCurveKeys">The output curve keys.</param>
        /// <returns>Curve</returns>
        /// <exception cref="AudiologyException">If unable to read as expected.</exception>
        public Curve GetNonAcousticInputFilterData(MemoryEnvironment memoryEnvironment, ProductType productType, int[] outputCurveKeys)
        {
            MemoryEnvironmentAndProductTypeMetadata meapt = new MemoryEnvironmentAndProductTypeMetadata(memoryEnvironment, productType);
            return CreateCurveFromXMLFile(NonAcousticInputFilterDataElement, meapt, outputCurveKeys, false);
        }
        #endregion

        #region Non Acoustic Target Offset Methods
        /// <summary>
        /// Gets the Non-Acoustic Target Offset data
        /// </summary>
        /// <param name="memoryEnvironment">The memory environment.</param>
        /// <param name="outputCurveKeys">The output curve keys.</param>
        /// <returns>Curve</returns>
        public Curve GetNonAcousticTargetOffsetData(MemoryEnvironment memoryEnvironment, int[] outputCurveKeys)
        {
            MemoryEnvironmentMetadata metadata = new MemoryEnvironmentMetadata(memoryEnvironment);
            return CreateCurveFromXMLFile(NonAcousticTargetOffsetDataElement, metadata, outputCurveKeys, false);
        }

        public Curve GetNonAcousticTargetOffsetTeslaData(MemoryEnvironment memoryEnvironment, int[] outputCurveKeys)
        {
            MemoryEnvironmentMetadata metadata = new MemoryEnvironmentMetadata(memoryEnvironment);
            return CreateCurveFromXMLFile(NonAcousticTargetOffsetTeslaDataElement, metadata, outputCurveKeys, false);
        }
        #endregion

        #region BestFitOCLLimits Methods
        /// <summary>
        /// Gets the best fit OCL limit.
        /// </summary>
        /// <param name="aiConfig">The aiConfig.</param>
        /// <param name="acousticPlumbingItem">The acoustic plumbing item.</param>
        /// <returns></returns>
        public double[] GetBestFitOCLLimit(AudiologyInstrumentConfig aiConfig, AcousticPlumbingItem acousticPlumbingItem)
        {
            // The limit tables hold plain value lists rather than frequency curves. Curve mode is
            // switched off for this call and restored in finally, so that an exception cannot
            // leave the instance in list mode.
            Curve dataCurve;
            bool storedCurveBasedData = this.CurveBasedData;
            try
            {
                this.CurveBasedData = false;
                // NL2 and later firmware reads the 24-channel table. Older firmware reads the
                // standard table. Both files use the same root element name.
                if (aiConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.NL2))
                {
                    dataCurve = CreateCurveFromXMLFile(BestFitOCLLimitsTwentyFourChannelDataElement, new AudInstConfigAcousticPlumbingItemMetadata(aiConfig, acousticPlumbingItem), null, false);                    
                }
                else
                {
                    dataCurve = CreateCurveFromXMLFile(BestFitOCLLimitsDataElement, new AudInstConfigAcousticPlumbingItemMetadata(aiConfig, acousticPlumbingItem), null, false);                    
                }                
            }
            finally
            {
                this.CurveBasedData = storedCurveBasedData;
            }

            // These are the raw values in file order. In list mode their keys are only the
            // synthetic keys 100, 101, and so on.
            return dataCurve.Values.ToArray();
        }
        #endregion

        #region TinnitusLimits Methods
        /// <summary>
        /// Gets the Tinnitus Limits
        /// </summary>
        /// <param name="aiConfig">The aiConfig.</param>
        /// <param name="acousticPlumbingItem">The acoustic plumbing item.</param>
        /// <returns></returns>
        public double[] GetTinnitusLimits(AudiologyInstrumentConfig aiConfig, AcousticPlumbingItem acousticPlumbingItem)
        {
            Curve dataCurve;
            bool storedCurveBasedData = this.CurveBasedData;
            try
            {
                this.CurveBasedData = false;
                dataCurve = CreateCurveFromXMLFile(TinnitusLimitsDataElement, new AudInstConfigAcousticPlumbingItemMetadata(aiConfig, acousticPlumbingItem), null, false);                                       
            }
            finally
            {
                this.CurveBasedData = storedCurveBasedData;
            }

            return dataCurve.Values.ToArray();
        }
        #endregion

        #region Distortion Gain Position Limits Methods
        /// <summary>
        /// Gets the distortion gain position limit.
        /// </summary>
        /// <param name="aiConfig">The aiConfig.</param>
        /// <param name="acousticPlumbingItem">The acoustic plumbing item.</param>
        /// <returns></returns>
        public double[] GetDistortionGainPositionLimit(AudiologyInstrumentConfig aiConfig, AcousticPlumbingItem acousticPlumbingItem)
        {
            Curve dataCurve;
            bool storedCurveBasedData = this.CurveBasedData;
            try
            {
                this.CurveBasedData = false;
                dataCurve = CreateCurveFromXMLFile(DistortionGainLimitDataElement, new AudInstConfigAcousticPlumbingItemMetadata(aiConfig, acousticPlumbingItem), null, false);
            }
            finally
            {
                this.CurveBasedData = storedCurveBasedData;
            }

            return dataCurve.Values.ToArray();
        }
        #endregion
        /// <summary>
        /// Gets the frequency translation on gain distortion limits.
        /// </summary>
        /// <param name="audiologyInstrumentConfig">The audiology instrument configuration.</param>
        /// <param name="acousticPlumbingItem">The acoustic plumbing item.</param>
        /// <returns></returns>
        public double[] GetFrequencyTranslationOn_GainDistortionLimits(AudiologyInstrumentConfig audiologyInstrumentConfig, AcousticPlumbingItem acousticPlumbingItem)
        {
            Curve dataCurve;
            bool storedCurveBasedData = this.CurveBasedData;
            try
            {
                this.CurveBasedData = false;
                dataCurve = CreateCurveFromXMLFile(FrequencyTranslationOnGainDistortionLimitsDataElement, new AudInstConfigAcousticPlumbingItemMetadata(audiologyInstrumentConfig, acousticPlumbingItem), null, false);
            }
            finally
            {
                this.CurveBasedData = storedCurveBasedData;
            }

            return dataCurve.Values.ToArray();
        }

        /// <summary>
        /// Gets the noise gain position limit.
        /// </summary>
        /// <param name="aiConfig">The aiConfig.</param>
        /// <param name="acousticPlumbingItem">The acoustic plumbing item.</param>
        /// <returns></returns>
        public double[] GetNoiseGainPositionLimit(AudiologyInstrumentConfig aiConfig, AcousticPlumbingItem acousticPlumbingItem)
        {
            Curve dataCurve;
            bool storedCurveBasedData = this.CurveBasedData;
            try
            {
                this.CurveBasedData = false;
                dataCurve = CreateCurveFromXMLFile(NoiseGainLimitsDataElement, new AudInstConfigAcousticPlumbingItemMetadata(aiConfig, acousticPlumbingItem), null, false);
            }
            finally
            {
                this.CurveBasedData = storedCurveBasedData;
            }

            return dataCurve.Values.ToArray();
        }

        /// <summary>
        /// Gets the frequency translation on noise gain limits.
        /// </summary>
        /// <param name="audiologyInstrumentConfig">The audiology instrument configuration.</param>
        /// <param name="acousticPlumbingItem">The acoustic plumbing item.</param>
        /// <returns></returns>
        public double[] GetFrequencyTranslationOn_NoiseGainLimits(AudiologyInstrumentConfig audiologyInstrumentConfig, AcousticPlumbingItem acousticPlumbingItem)
        {
            Curve dataCurve;
            bool storedCurveBasedData = this.CurveBasedData;
            try
            {
                this.CurveBasedData = false;
                dataCurve = CreateCurveFromXMLFile(FrequencyTranslationOnNoiseGainLimitsDataElement, new AudInstConfigAcousticPlumbingItemMetadata(audiologyInstrumentConfig, acousticPlumbingItem), null, false);
            }
            finally
            {
                this.CurveBasedData = storedCurveBasedData;
            }

            return dataCurve.Values.ToArray();
        }

        /// <summary>
        /// Gets the cros gain limits.
        /// </summary>
        /// <param name="aiConfig">The aiConfig.</param>
        /// <param name="acousticPlumbingItem">The acoustic plumbing item.</param>
        /// <returns></returns>
        public double[] GetCrosGainLimits(AudiologyInstrumentConfig aiConfig, AcousticPlumbingItem acousticPlumbingItem)
        {
            Curve dataCurve;
            bool storedCurveBasedData = this.CurveBasedData;
            try
            {
                this.CurveBasedData = false;
                dataCurve = CreateCurveFromXMLFile(CrosGainLimitsDataElement, new AudInstConfigAcousticPlumbingItemMetadata(aiConfig, acousticPlumbingItem), null, false);
            }
            finally
            {
                this.CurveBasedData = storedCurveBasedData;
            }

            return dataCurve.Values.ToArray();
        }

        #region Offset Methods
        /// <summary>
        /// Gets the (Music/eStat) Offset Curve for a given AudiologyMetadata and a set of output curve keys
        /// </summary>
        /// <param name="metadata">Audiology metadata.</param>
        /// <param name="outputCurveKeys">Keys that indicate to what frequency the returned Curve should have interpolated to</param>
        /// <returns>Curve of the requested Offset type</returns>
        public Curve GetOffset(AudiologyMetadata metadata, int[] outputCurveKeys)
        {
            return CreateCurveFromXMLFile(OffsetDataElement, metadata, outputCurveKeys, false);
        }

        /// <summary>
        /// Gets the (Music/eStat) Offset Curve for a given Input Level, AudiologyMetadata and a set of output curve keys
        /// </summary>
        /// <param name="metadata">Audiology metadata.</param>
        /// <param name="inputLevel">Input Level</param>
        /// <param name="outputCurveKeys">Keys that indicate to what frequency the returned Curve should have interpolated to</param>
        /// <returns>Curve of the requested Offset type</returns>
        public Curve GetOffset(AudiologyMetadata metadata, int inputLevel, int[] outputCurveKeys)
        {
            return CreateCurveFromXMLFile(OffsetDataElement, new LevelDependantAudiologyMetadata(inputLevel, metadata), outputCurveKeys, false);
        }
        #endregion

        #region HighFrequencyRollOff Methods
        /// <summary>
        /// Applies the high frequency roll off.
        /// </summary>
        /// <param name="fittingFormula">The fitting formula.</param>
        /// <param name="audiogram400KDataValue">The audiogram4000K data value.</param>
        /// <param name="targetCurve">The target curve.</param>
        /// <exception cref="AudiologyException"></exception>
        public void ApplyHighFrequencyRollOff(FittingFormula fittingFormula,
                                              double audiogram400KDataValue,
                                              Curve targetCurve)
        {
            HighFreqRollOffMetaData metadata = new HighFreqRollOffMetaData(fittingFormula,
                                                                           this.HighFrequencyRollOffModeFromAudiogram4000Value(
                                                                               audiogram400KDataValue));
            
            Curve dataCurve = CreateCurveFromXMLFile(HighFreqRollOffDataElement, metadata, null, false);
            // The roll-off table stores offsets relative to its first frequency, so the first
            // value must be 0. The first key's target then equals the start value plus 0.
            if (dataCurve.Values[0] != 0)
            {
                throw new AudiologyException(
                    string.Format(
                        CultureInfo.InvariantCulture, 
                        "'{2}' data file is invalid.  Initial value for roll-off curve in not 0.0 {0}{1}", 
                        Environment.NewLine,
                        (metadata).ToString(),
                        HIGH_FREQ_ROLL_OFF_FILE_NAME));
            }
            // The target at the first table frequency is the base value. Every table frequency is
            // set to that base plus its offset. For example, a base of 40 and an offset of -12
            // give 28.
            double targetValueForRollOffStartFrequency = targetCurve[dataCurve.Keys[0]];
            // An invalid base leaves the target unchanged.
            if (targetValueForRollOffStartFrequency != Constants.INVALID_FREQUENCY_DOUBLE)
            {
                foreach (var key in dataCurve.Keys)
                {
                    targetCurve[key] = targetValueForRollOffStartFrequency + dataCurve[key];
                }                
            }
        }

        /// <summary>
        /// Specifically to be used by the Insertion gain method - Applies the above high frequency roll off,
        /// but uses data from another XML file so the original doesn't get blasted
        /// </summary>
        public void ApplyHighFrequencyRollOffUsingInsertionGain(FittingFormula fittingFormula,
                                                          Curve targetCurve, bool applySteepRollOff)
        {
            // The steep roll-off uses a slope of -15 per 1000 Hz from 6000 Hz. Otherwise the slope
            // and start frequency come from the entry for the fitting formula.
            double insertionGainSlope = -15;
            int rollOffStartFrequency = 6000; 
            
            if (!applySteepRollOff) 
            {
                // The formula names in the file are parsed as FittingFormula values. A name that
                // is not a member makes Enum.Parse throw.
                var hfroModel = HighFreqRollOffForInsertionGain.HighFrequencyRollOffSlopes.First(hfr => hfr.AppliesToFittingFormula.Any(ff => 
                    (FittingFormula) Enum.Parse(typeof(FittingFormula), ff.FittingFormula) == fittingFormula));

                if (hfroModel == null)
                {
                    throw new ArgumentException("The fittingFormula " + fittingFormula + " does not have a declared RollOff", fittingFormula.ToString());
                }
                insertionGainSlope = Convert.ToDouble(hfroModel.InsertionGainSlope, CultureInfo.InvariantCulture);
                rollOffStartFrequency = Convert.ToInt32(hfroModel.StartFrequency, CultureInfo.InvariantCulture);
            }

            // When the target has no point at the start frequency, one is inserted temporarily and
            // filled by log10 interpolation. It is then removed again, so the curve keeps its
            // original keys.
            bool curveContainsFrequenceTobeRolledOff = targetCurve.ContainsKey(rollOffStartFrequency);

            if (!curveContainsFrequenceTobeRolledOff)
            {
                targetCurve.Add(rollOffStartFrequency, Constants.INVALID_FREQUENCY_DOUBLE);
                targetCurve.InterpolateMissingUsingLog10();
            }
            // Keys at or above the start frequency are included. The start point itself gets zero
            // change.
            var keysTargetOctaveDown = targetCurve.Keys.Where(key => key >= rollOffStartFrequency).ToList();

            // update the target curve freq valus for frequency above and including rollOffStarFrequency
            foreach (var keyTargetOctaveDown in keysTargetOctaveDown)
            {
                // The step is measured per 1000 Hz above the start frequency. For example, with a
                // start of 6000 Hz and a slope of -15, the value at 8000 Hz becomes the 6000 Hz
                // value + 2 × -15, which is 30 below it.
                double octavesDown = (keyTargetOctaveDown - rollOffStartFrequency)/1000d;
                targetCurve[keyTargetOctaveDown] = targetCurve[rollOffStartFrequency] +
                                                   (octavesDown*insertionGainSlope);
            }
            if (!curveContainsFrequenceTobeRolledOff)
            {
                targetCurve.Remove(rollOffStartFrequency);
            }
        }

        /// <summary>
        /// Audiogram values up to 70 give Shallow, values above 70 up to 90 give Moderate, and
        /// values above 90 give Steep. Both boundaries are inclusive on the lower mode.
        /// </summary>
        private HighFrequencyRollOffMode HighFrequencyRollOffModeFromAudiogram4000Value(double audiogram400KDataValue)
        {
            if (audiogram400KDataValue <= 70)
            {
                return HighFrequencyRollOffMode.Shallow;
            }
            
            if (audiogram400KDataValue <= 90)
            {
                return HighFrequencyRollOffMode.Moderate;
            }
            
            return HighFrequencyRollOffMode.Steep;
        }

        #endregion

        #region Spatial Hearing Offsets
        /// <summary>
        /// Gets the spatial hearing offsets.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="curveKeys">The curve keys.</param>
        /// <returns>Curve</returns>
        public Curve GetSpatialHearingOffsets(AudiologyMetadata config, int[] curveKeys)
        {
            return CreateCurveFromXMLFile(SpatialHearingOffsetsDataElement, config, curveKeys, false);
        }
        #endregion

        #region Tubes Methods
        /// <summary>
        /// Gets the tube curve for a given AudiologyMetadata and a set of keys
        /// </summary>
        /// <param name="config">Audiology metadata.</param>
        /// <param name="curveKeys">The keys.</param>
        /// <returns></returns>
        public Curve GetTube(AudiologyMetadata config, int[] curveKeys)
        {
            int[] keys = curveKeys;
            NalTubing tubing = GetTubing(config);

            // These product families are excluded from the table lookup for the RIC style, so they
            // take the formula branch instead.
            bool isTazWPlusFamily = config.ProductFamily.IsTopazOneProductFamily()
                || config.ProductFamily.IsTopazTwoProductFamily()
                || config.ProductFamily.IsTopazThreeProductFamily()
                || config.ProductFamily.IsOpalOneProductFamily()
                || config.ProductFamily.IsOpalTwoProductFamily();

            // Tubing 13 on a BTE, or on this RIC style outside those families, uses the tubing
            // table. Tubing 13 on any other style is computed below. No tubing gives zeros.
            if ((tubing == NalTubing.Thirteen) && (

                ((config.Style == ITE.BTE) || ((config.Style == ITE.RICZenrovioITERIC) && (!isTazWPlusFamily)))
                ))
            {
                return CreateCurveFromXMLFile(NALTubingDataElement, config, keys, true);
            }
            else if (tubing == NalTubing.Thirteen)
            {
                double log10Of2 = Math.Log10(2);
                Curve nalTubingCurve = new Curve(keys);
                
                foreach (var key in keys)
                {
                    // Converts the key into a count of third-octave bands above THIRDOCT_125. For
                    // example, a key exactly one octave above it gives 3.
                    double octave = 3.0 * Math.Log10((double)key / Constants.THIRDOCT_125) / log10Of2;
                    // The attenuation is a Gaussian bump with a peak of 8.77 at band 15.61, since
                    // -0.5 + 9.27 = 8.77. Far from the peak it settles at -0.5.
                    double att = -.5 + 9.27 * Math.Exp(-0.204 * Math.Pow((octave - 15.61), 2));
                    // The attenuation is stored negated. The peak therefore gives -8.77, and
                    // distant bands give +0.5.
                    nalTubingCurve[key] = -att;
                }

                return nalTubingCurve;
            }
            else
            {
                // Without tubing, the correction is zero at every requested key, so adding it
                // changes nothing.
                Curve result = new Curve(keys);
                result.SetAllTo(0);
                return result;
            }
        }

        /// <summary>
        /// Gets the tubing for config.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <returns></returns>
        public static NalTubing GetTubingForConfig(AudiologyMetadata config)
        {
            // With an ear hook, super-power shells get tubing 13 unless the hook is a thin tube.
            // Without an ear hook, they get it unless the fitting is open ear. All other shells
            // get none.
            if (config.EarHook != null)
            {
                if (config.Style.StyleToShellCode() == ShellCode.SuperPower)
                {
                    if (!config.EarHook.IsThinTube)
                    {
                        return NalTubing.Thirteen;
                    }
                }
            }
            else
            {
                if (config.Style.StyleToShellCode() == ShellCode.SuperPower)
                {
                    if (!config.OpenEar)
                    {
                        return NalTubing.Thirteen;
                    }
                }
            }
            return NalTubing.None;
        }

        /// <summary>
        /// Gets the tubing.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <returns>NalTubing</returns>
        private static NalTubing GetTubing(AudiologyMetadata config)
        {
            // Here tubing depends only on the shell code and the connector, not on open ear or
            // thin tube.
            if (config.ShellCode == ShellCode.SuperPower)
            {
                if ((config.ConnectorType == Connector.Earhook) ||
                    (config.ConnectorType == Connector.PediatricEarhook))
                {
                    return NalTubing.Thirteen;
                }
                
            }
            return NalTubing.None;
        }
        #endregion

        #region MusicInput Methods
        /// <summary>
        /// Gets the music input curve for a given music input type
        /// </summary>
        /// <param name="name">Name of the music input type</param>
        /// <param name="outputCurveKeys">Keys that indicate to what frequency the returned Curve should have interpolated to</param>
        /// <returns>Music input curve</returns>
        public Curve GetMusicInput(string name, int[] outputCurveKeys)
        {
            // The name is matched against the Name element of each curve in the music input file,
            // case-insensitively.
            MusicInputMetadata metadata = new MusicInputMetadata { Name = name };

            return CreateCurveFromXMLFile(MusicInputDataElement, metadata, outputCurveKeys, false);
        }
        #endregion

        #region ESTAT Methods
        /// <summary>
        /// Gets ESTATOffset for monaural.
        /// </summary>
        /// <param name="metadata">Audiology metadata</param>
        /// <param name="inputLevel">Input level</param>
        /// <param name="outputCurveKeys">The output curve keys. Default is 3rd octave frequencies. </param>
        /// <returns></returns>
        public Curve Get_eSTATOffset_M(AudiologyMetadata metadata, int inputLevel, int[] outputCurveKeys = null)
        {
            // Null keys default to DEFAULT_FREQUENCIES, so this never returns the raw table
            // frequencies.
            int[] keys = outputCurveKeys ?? Constants.DEFAULT_FREQUENCIES;
            return CreateCurveFromXMLFile(ESTAT_MDataElement, new LevelDependantAudiologyMetadata(inputLevel, metadata), keys, false);
        }

        /// <summary>
        /// Gets ESTATOffset for binaural.
        /// </summary>
        /// <param name="metadata">Audiology metadata</param>
        /// <param name="inputLevel">Input level</param> 
        /// <param name="outputCurveKeys">The output curve keys. Default is 3rd octave frequencies. </param>
        /// <returns></returns>
        public Curve Get_eSTATOffset_B(AudiologyMetadata metadata, int inputLevel, int[] outputCurveKeys = null)
        {
            int[] keys = outputCurveKeys ?? Constants.DEFAULT_FREQUENCIES;
            return CreateCurveFromXMLFile(ESTAT_BDataElement, new LevelDependantAudiologyMetadata(inputLevel, metadata), keys, false);
        }
        #endregion

        #region Music Methods
        /// <summary>
        /// Gets Music Target Offset for monaural.
        /// </summary>
        /// <param name="metadata">Audiology metadata</param>
        /// <param name="inputLevel">Input level</param>
        /// <param name="outputCurveKeys">The output curve keys. Default is 3rd octave frequencies. </param>
        /// <returns></returns>
        public Curve Get_MusicTargetOffset_M(AudiologyMetadata metadata, int inputLevel, int[] outputCurveKeys = null)
        {
            int[] keys = outputCurveKeys ?? Constants.DEFAULT_FREQUENCIES;
            return CreateCurveFromXMLFile(Music_MDataElement, new LevelDependantAudiologyMetadata(inputLevel, metadata), keys, false);
        }

        /// <summary>
        /// Gets Music Target Offset for binaural.
        /// </summary>
        /// <param name="metadata">Audiology metadata</param>
        /// <param name="inputLevel">Input Level</param> 
        /// <param name="outputCurveKeys">The output curve keys. Default is 3rd octave frequencies. </param>
        /// <returns></returns>
        public Curve Get_MusicTargetOffset_B(AudiologyMetadata metadata, int inputLevel, int[] outputCurveKeys = null)
        {
            int[] keys = outputCurveKeys ?? Constants.DEFAULT_FREQUENCIES;
            return CreateCurveFromXMLFile(Music_BDataElement, new LevelDependantAudiologyMetadata(inputLevel, metadata), keys, false);
        }
        #endregion

        #region melAI Methods
        /// <summary>
        /// Gets Auditory Music Offset.
        /// </summary>
        /// <param name="inputLevel">Input Level</param> 
        /// <param name="outputCurveKeys">The output curve keys.</param>
        /// <returns></returns>
        public Curve Get_AMusicOffset(int inputLevel, int[] outputCurveKeys)
        {
            // The curve is matched only on InputLevel, because LevelDependant exposes no other
            // property.
            return CreateCurveFromXMLFile(AMusicDataElement, new LevelDependant(inputLevel), outputCurveKeys, false);
        }
        #endregion

        #region OCL+ Methods
        /// <summary>
        /// Gets the OCL plus current-limits for the specified config.
        /// </summary>       
        public double[] GetOCLPlusCurrentLimits(AudiologyMetadata config)
        {
            Curve dataCurve;
            bool storedCurveBasedData = this.CurveBasedData;
            try
            {
                this.CurveBasedData = false;
                dataCurve = CreateCurveFromXMLFile(OCLPLusCurrentLimitsDataElement, config, null, false);
            }
            finally
            {
                this.CurveBasedData = storedCurveBasedData;
            }

            return dataCurve.Values.ToArray();
        }
        #endregion
        #endregion
        #region private Methods
        /// <summary>
        /// Creates the DSLv5 RECD data.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="outputKeyValues">The output key values.</param>
        /// <returns></returns>
        private Curve CreateDSLv5RECDData(AudiologyMetadata config, int[] outputKeyValues)
        {
            SortedList<int, double> recdCurve = null;
            // The custom curve is fetched before validation. The else branch replaces it when it
            // is not used or not valid.
            recdCurve = config.DSLv5Wrapper.GetCustomRecdCurve();

            if (IsCustomRECDDataUsedByDSLv5(config) && CheckForValidDSL5Curve(recdCurve))
            {
                // Every default frequency is ensured present. Missing ones are added as invalid.
                // Values below -100 are also marked invalid, because the library uses extremely
                // small numbers where it has no data.
                foreach (int frequency in Constants.DEFAULT_FREQUENCIES)
                {
                    if (!recdCurve.ContainsKey(frequency))
                    {
                        recdCurve.Add(frequency, Constants.INVALID_FREQUENCY_DOUBLE);
                    }

                    if (recdCurve[frequency] < -100) //DSLv5 doesn't allow for negatives, but does allow other extremely small numbers
                    {
                        recdCurve[frequency] = Constants.INVALID_FREQUENCY_DOUBLE;
                    }
                }
            }
            else
            {
                // When there is no usable custom curve, a transform procedure is derived from the
                // RECD type and the library computes the RECD from age, style and that procedure.
                var recd = Corrections.GetAcousticTransformProcedure(config.RecdType);
                if ((recd == Acoustic_Transform_Procedures.ARE) ||
                    (recd == Acoustic_Transform_Procedures.IRE))
                {
                    // ARE and IRE are not passed to the library. HA1 tip is used in their place.
                    recd = Acoustic_Transform_Procedures.HA1_TIP; //for tatra if no REM values exist and the recd type is one of the above, we must pass a valid value to DSL
                }
                if ((config.ShellCode == ShellCode.SuperPower) && ((recd != Acoustic_Transform_Procedures.ARE) || (recd != Acoustic_Transform_Procedures.IRE)))
                {
                    recd = Acoustic_Transform_Procedures.HA2_MOLD; //for Tatra if no REM values exist, we must capture the Shell and Recd and past a valid DSL value
                }
                // The age is computed from the current date at call time, so results for the same
                // birth date change as time passes.
                recdCurve = config.DSLv5Wrapper.GetRecdCurve(
                    Corrections.GetDSLIOAge(DateTime.Now, config.BirthDate),
                    Corrections.GetDSLHearingAidStyle(config.Style),
                    (int)recd);
            }
            //If the shell is IEC then apply the additional recd accommodation
            if (config.ShellCode == ShellCode.IEC)
            {             
                // IEC shells add a calibration offset at each of its keys, skipping invalid
                // points. Every key here must exist in recdCurve or the indexer throws.
                Curve CICCalibrationValues = TatraCorrections.CICForDSL5; //Created to calculate the DSL Target Curve

                foreach (int frequency in CICCalibrationValues.Keys)
                {
                    if (recdCurve[frequency] != Constants.INVALID_FREQUENCY_DOUBLE)
                    {
                        recdCurve[frequency] += CICCalibrationValues[frequency];
                    }
                }
            }

            // NL1 firmware uses log10 interpolation. Other firmware uses the spectral converter.
            bool useSpectralConverter = (config.Firmware != Firmware.NL1);
            return ConvertDSLv5Curve(useSpectralConverter, recdCurve, outputKeyValues);
        }

        /// <summary>
        /// Determines whether [is custom recd data used by ds lv5] [the specified config].
        /// </summary>
        /// <param name="config">The config.</param>
        /// <returns></returns>
        private bool IsCustomRECDDataUsedByDSLv5(AudiologyMetadata config)
        {
            // Custom RECD readings are ignored for super-power shells with foam-plug types, and
            // for other shells with ear-mold types.
            bool usedByDSLv5 = true;

            if (config.ShellCode == ShellCode.SuperPower)
            {
                if (config.RecdType == Recd_Type.HA1_FoamPlug ||
                    config.RecdType == Recd_Type.HA2_FoamPlug)
                {
                    usedByDSLv5 = false;
                }
            }
            else
            {
                if (config.RecdType == Recd_Type.HA1_EarMold ||
                    config.RecdType == Recd_Type.HA2_EarMold)
                {
                    usedByDSLv5 = false;
                }
            }

            return usedByDSLv5;
        }

        /// <summary>
        /// Checks for valid DS l5 curve.
        /// </summary>
        /// <param name="curve">The curve.</param>
        /// <returns></returns>
        private bool CheckForValidDSL5Curve(SortedList<int, double> curve)
        {
            //The curve is valid when it contains at least one value above -100
            int validcount = 0;
            // A curve whose values are all -100 or lower, or an empty curve, counts as invalid.
            foreach (var key in curve.Keys)
            {
                if (curve[key] > -100)
                {
                    validcount++;
                }
            }
            if (validcount > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts the DS lv5 curve.
        /// </summary>
        /// <param name="useSpectralConverter">If true, use the spectral converter on the curve.</param>
        /// <param name="dslv5Curve">The DS lv5 curve.</param>
        /// <param name="outputKeyValues">The output key values.</param>
        /// <returns></returns>
        private Curve ConvertDSLv5Curve(bool useSpectralConverter, SortedList<int, double> dslv5Curve, int[] outputKeyValues)
        {
            Curve curve = null;
            if (useSpectralConverter)
            {
                // The first step resamples the library curve onto DEFAULT_FREQUENCIES and the
                // second onto the requested keys. Both steps extrapolate in log10, so keys outside
                // the library range still get values.
                double[] tmp1 = SpectralConverter.ConvertFrequencySet(dslv5Curve.Keys.ToArray(),
                                                                      dslv5Curve.Values.ToArray(),
                                                                      Constants.DEFAULT_FREQUENCIES, 
                                                                      Framework.ExtensionMethod.Log10Extrapolation,
                                                                      Framework.ExtensionMethod.Log10Extrapolation);

                double[] tmp2 = SpectralConverter.ConvertFrequencySet(Constants.DEFAULT_FREQUENCIES, tmp1, outputKeyValues, Framework.ExtensionMethod.Log10Extrapolation, Framework.ExtensionMethod.Log10Extrapolation);

                curve = new Curve(outputKeyValues, tmp2);
            }
            else
            {
                curve = new Curve(outputKeyValues);
                Curve origCurve = new Curve(dslv5Curve);
                // Copies by log10 interpolation into a curve that already holds exactly the
                // requested keys.
                curve.Copy(origCurve, InterpolationType.UseLog10Interpolation);
            }

            return curve;            
        }

        /// <summary>
        /// Creates the DS lv5 MLE data.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="outputCurveKeys">The output curve keys.</param>
        /// <returns></returns>
        private Curve CreateDSLv5MLEData(AudiologyMetadata filter, int[] outputCurveKeys)
        {
            bool useSpectralConverter = (filter.Firmware != Firmware.NL1);
            // For MLE only the style is passed to the library, so age and RECD type do not affect
            // the result.
            return ConvertDSLv5Curve(useSpectralConverter, filter.DSLv5Wrapper.GetFFtoMicCurve(Corrections.GetDSLHearingAidStyle(filter.Style)), outputCurveKeys);
        }

        /// <summary>
        /// Creates the DS lv5 REUG data.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="outputCurveKeys">The output curve keys.</param>
        /// <returns></returns>
        private Curve CreateDSLv5REUGData(AudiologyMetadata filter, int[] outputCurveKeys)
        {
            bool useSpectralConverter = true;
            if (filter.Firmware == Firmware.NL1)
            {
                useSpectralConverter = false;
            }


            // REUG always requests the HA2 tip procedure, whatever the RECD type on the filter.
            return ConvertDSLv5Curve(useSpectralConverter, filter.DSLv5Wrapper.GetReugCurve(
                Corrections.GetDSLIOAge(DateTime.Now, filter.BirthDate),
                Corrections.GetDSLHearingAidStyle(filter.Style),
                (int)Acoustic_Transform_Procedures.HA2_TIP), outputCurveKeys);
         
        }
        /// <summary>
        /// Gets the NAL nonlinear transfer data.
        /// </summary>
        /// <param name="transferDataType">Type of the transfer data.</param>
        /// <param name="metadata">The metadata.</param>
        /// <param name="outputKeys">The output keys.</param>
        /// <returns></returns>
        public static Curve GetNalNonlinearTransferData(Transfer_Data_Type transferDataType, AudiologyMetadata metadata, int[] outputKeys)
        {
            Curve curve = null;
            switch (transferDataType)
            {
                case Transfer_Data_Type.RECD:
                    // Only RECD depends on tubing here. It is chosen by GetTubingForConfig, not by
                    // GetTubing.
                    curve = Curve.ConvertFromSortedList(
                        NalNonLinear.GetRECD(Corrections.GetNALBirthDate(metadata.BirthDate),
                                             (int)Corrections.ConvertAudiologyStyleToNalStyle(metadata.Style),
                                             (int)GetTubingForConfig(metadata), 0));
                    break;
                case Transfer_Data_Type.REUG:
                    // REUG depends only on birth date. The other arguments are fixed.
                    curve = Curve.ConvertFromSortedList(NalNonLinear.GetREUG(1, 
                                                                              Corrections.GetNALBirthDate(metadata.BirthDate),
                        0, 0));
                    break;
                case Transfer_Data_Type.MLE:
                    curve = Curve.ConvertFromSortedList(NalNonLinear.GetMLE((int)Corrections.ConvertAudiologyStyleToNalStyle(metadata.Style),
                                                                            0, 0));
                    break;
                default:
                    throw new AudiologyException(
                        string.Format(CultureInfo.InvariantCulture,
                                      "Unsupported type '{0}' passed to GetNalNonlinearTransferData", transferDataType));
            }

            // The output is resampled with the spectral converter. Null keys go straight to
            // SpectralConvert.
            var mergedKeys1 = outputKeys;
            return Curve.SpectralConvert(curve, mergedKeys1);
        }

        /// <summary>
        /// Gets the nal nonlinear2 transfer data.
        /// </summary>
        /// <param name="transferDataType">Type of the transfer data.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="outputKeys">The output keys.</param>
        /// <returns></returns>
        public static Curve GetNalNonlinear2TransferData(Transfer_Data_Type transferDataType, AudiologyMetadata filter, int[] outputKeys)
        {
            // The NL2 library fills a buffer sized to its own third-octave set. The buffer is
            // wrapped with those keys before resampling.
            var keys = NL2Constants.NALThirdOctaveFrequencies;
            double[] tempData = new double[keys.Length];
            // Gender is set on every call, so the library result reflects this filter and not the
            // previous caller.
            NalNonLinear2.SetGender((int)filter.GenderType);
            switch (transferDataType)
            {
                case Transfer_Data_Type.RECD:
                    NalNonLinear2.GetRECDt_indiv_NL2(tempData, 0, Corrections.GetNALBirthDate(filter.BirthDate), NL2_AID_TYPE, NL2_TUBING, NL2_VENT, NL2_EAR_PIECE, NL2_COUPLER, NL2_FITTING_DEPTH);
                    break;
                case Transfer_Data_Type.REUG:
                    NalNonLinear2.GetREURindiv(tempData, 0, Corrections.GetNALBirthDate(filter.BirthDate), 0, 0);
                    break;
                // MLE is not supported by the NL2 path. Only RECD and REUG are.
                default:
                    throw new AudiologyException(
                        string.Format(CultureInfo.InvariantCulture,
                                      "Unsupported type '{0}' passed to GetNalNonlinearTransferData", transferDataType));
            }

            var originalCurve = new Curve(@keys, tempData);
            return Curve.SpectralConvert(originalCurve, outputKeys);
        }


        #region Helper Methods
        /// <summary>
        /// Creates the curve from XML file.
        /// </summary>
        /// <param name="topElement">The top element.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="outputCurveKeys">The output curve keys.</param>
        /// <param name="applyAnyCorrections">if set to <c>true</c> [apply any corrections].</param>
        /// <returns></returns>
        /// <exception cref="AudiologyException">
        /// </exception>
        private Curve CreateCurveFromXMLFile(XElement topElement, Object filter, int[] outputCurveKeys, bool applyAnyCorrections)
        {
            // Every Curve child is tested. Matching ones are collected, and one curve with no
            // filter criteria may act as the file's default.
            IEnumerable<XElement> curvesElements = topElement.Elements(CURVE_ELEMENT_NAME);

            string frequenciesElementValueToUseAsDefaults = string.Empty;
            string dataElementValueToUseAsDefaults = string.Empty;

            List<string> dataElementValuesToUse = new List<string>();
            List<string> frequenciesElementValuesToUse = new List<string>();

            foreach (var element in curvesElements)
            {
                DoesElementMatchObjectProperties(element, filter, dataElementValuesToUse, frequenciesElementValuesToUse, ref dataElementValueToUseAsDefaults, ref frequenciesElementValueToUseAsDefaults);
            }

            // More than one specific match is an error rather than a pick, so overlapping table
            // rows are caught.
            if (dataElementValuesToUse.Count > 1)
            {
                //If multiple specific curve definitions are found then throw an exception
                throw new AudiologyException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "'{2}' data file is invalid.  Found multiple curve matches for {0}{1}", 
                        Environment.NewLine, 
                        filter.ToString(),
                        topElement.Name.ToString()));
            }
            // With no specific match the default is used. A file with neither a match nor a
            // default throws.
            if (dataElementValuesToUse.Count == 0)
            {
                //Use either the default data element value or throw an exception
                if (dataElementValueToUseAsDefaults.Length > 0)
                {
                    //Use the default as there is no match for the given filter
                    dataElementValuesToUse.Add(dataElementValueToUseAsDefaults);
                }
                else
                {
                    throw new AudiologyException(
                        string.Format(CultureInfo.InvariantCulture,
                            "'{1}' data file is invalid.  Could not find a match or default curve for {0}",
                            filter.ToString(),
                            topElement.Name.ToString()));
                }

                // Freqs are recorded only together with a specific Data match, so Freqs without
                // any data match points to inconsistent bookkeeping.
                if (frequenciesElementValuesToUse.Count > 0)
                {
                    throw new AudiologyException("How did this happen?  We do not have a match for <Data> but a match was found for <Freqs>");
                }

                //Use the default as there is no match for the given filter
                if (frequenciesElementValueToUseAsDefaults.Length > 0)
                {
                    frequenciesElementValuesToUse.Add(frequenciesElementValueToUseAsDefaults);
                }
            }

            //Turn this into one big string and convert it to an output curve
            string dataElementValues = dataElementValuesToUse.ElementAt(0);
            string frequenciesElementValues = null;
            if (frequenciesElementValuesToUse.Count > 0)
            {
                if (frequenciesElementValuesToUse.Count > 1)
                {
                    throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "Found too many <Freqs> entries '{0}' in '{1}'",
                        frequenciesElementValuesToUse.Count, 
                        topElement.Name.ToString()));
                }
                frequenciesElementValues = frequenciesElementValuesToUse.ElementAt(0);
            }


            //do not apply Corrections for Tatra with a CEC. It is already corrected for in the recdtable. So we will check if we are dealing with TFA.
            Curve curveToApply = null;
            // Non-AudiologyMetadata filters default to NL1Plus, so their output is resampled with
            // the spectral converter, not linear copying.
            Firmware firmware = Firmware.NL1Plus;
            AudiologyMetadata metadata;
            if (filter is AudiologyMetadata)
            {
                metadata = (AudiologyMetadata)filter;
                firmware = metadata.Firmware;

                if (applyAnyCorrections)
                {
                    // Corrections need frequency keys, so they are refused in list mode.
                    if (!this.CurveBasedData)
                    {
                        throw new AudiologyException(
                            "Curve data object is invalid as a request was made for curve based and the object state is non curve based");
                    }
                    // IMPORTANT NOTE: If this  condition  is altered, update the ShellConditionMetadata.IsMetadataValid() method in ACC to reflect whether or not  this circumstance should be in place or not

                    if ((string.Compare(topElement.Name.ToString(), RECD_DATA_NAME, true, CultureInfo.InvariantCulture)
                         == 0) && ((metadata.Firmware != Firmware.NL1) && (metadata.ShellCode == ShellCode.SuperPower) &&
                                   (!metadata.OpenEar)))
                    {
                        // A 13 tube correction is added to RECD table curves for non-NL1
                        // super-power fittings that are not open ear, unless the ear hook is a
                        // thin tube. The comment above warns that this condition is mirrored
                        // elsewhere.
                        if (metadata.EarHook == null || !metadata.EarHook.IsThinTube)
                        {
                            // The correction is computed at the file frequencies, because it is
                            // added before resampling to the output keys.
                            curveToApply = GetTube(metadata, GetFileFrequencies(frequenciesElementValues));
                        }
                    }
                }
            }

            return BuildOutputCurve(firmware, outputCurveKeys, dataElementValues, frequenciesElementValues, curveToApply);
        }

        /// <summary>
        /// Gets the frequencies a file curve is keyed at: the Freqs values, or third-octave
        /// frequencies when there is no Freqs element.
        /// </summary>
        private static int[] GetFileFrequencies(string frequenciesElementValues)
        {
            if (frequenciesElementValues == null)
            {
                return Constants.THIRDOCTAVE_FREQUENCIES;
            }
            List<int> frequencies = new List<int>();
            foreach (var value in frequenciesElementValues.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int frequency;
                if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out frequency))
                {
                    frequencies.Add(frequency);
                }
            }
            return frequencies.ToArray();
        }

        /// <summary>
        /// Builds the output curve.
        /// </summary>
        /// <param name="firmware">The firmware the curve was built for.</param>
        /// <param name="outputCurveKeys">The value curve keys.</param>
        /// <param name="dataElementValues">The data element values.</param>
        /// <param name="frequenciesElementValues">The frequencies element values.</param>
        /// <param name="correctionCurveToApply">The correction curve to apply.</param>
        /// <returns></returns>
        private Curve BuildOutputCurve(Firmware firmware, int[] outputCurveKeys, string dataElementValues, string frequenciesElementValues, Curve correctionCurveToApply)
        {
            // Values may be separated by commas, spaces or both. Empty tokens from repeated
            // separators are skipped. For example, "1, 2,,3" yields 1, 2, 3.
            char[] charsToSplitOn = { ',', ' ' };
            string[] delimitedDataElementValues = dataElementValues.Split(charsToSplitOn);
            int dataElementSizeCounter = 0;

            List<double> dataValues = new List<double>();
            foreach (var delimitedDataElementValue in delimitedDataElementValues)
            {
                if (delimitedDataElementValue.Length > 0)
                {
                    double dataElementValue;
                    // Parsing is culture-invariant, so a decimal comma in a file is read as a
                    // separator and not as a decimal point.
                    if (!double.TryParse(delimitedDataElementValue,
                                         NumberStyles.Float, 
                                         CultureInfo.InvariantCulture, 
                                         out dataElementValue))
                    {
                        throw new AudiologyException(
                            string.Format(CultureInfo.InvariantCulture, "Invalid <Data> element '{0}'.{1} Could not successfully convert to double value", dataElementValues, Environment.NewLine));
                    }
                    dataValues.Add(dataElementValue);
                    dataElementSizeCounter++;
                }
            }

            // Without a Freqs element, the data must align with the third-octave frequencies.
            int frequencySize = Constants.THIRDOCTAVE_FREQUENCIES.Length;
            int[] frequenciesValues = Constants.THIRDOCTAVE_FREQUENCIES;
            if (frequenciesElementValues != null) //only if it has a value is required otherwise it defaults to Constant.THIRDOCTAVE_FREQUENCIES
            {
                // Freqs are rejected in list mode, because list mode ignores frequencies.
                if (!this.CurveBasedData)
                {
                    throw new AudiologyException("Invalid data file a request was made for non curve based data and <Freqs> element was found." + frequenciesElementValues);
                }
                frequencySize = 0;
                string[] delimitedFrequenciesElementValues = frequenciesElementValues.Split(charsToSplitOn);
                List<int> intCurvesValue = new List<int>();
                foreach (var delimitedFrequenciesElementValue in delimitedFrequenciesElementValues)
                {
                    if (delimitedFrequenciesElementValue.Length > 0)
                    {
                        int frequenciesElementValue;
                        if (!int.TryParse(delimitedFrequenciesElementValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out frequenciesElementValue))
                        {
                            throw new AudiologyException(
                                string.Format(CultureInfo.InvariantCulture, "Invalid <Freqs> element '{0}'.{1} Could not successfully convert to integer value", frequenciesElementValues, Environment.NewLine));
                        }
                        intCurvesValue.Add(frequenciesElementValue);
                        frequencySize++;
                    }
                }
                frequenciesValues = intCurvesValue.ToArray();
            }

            if (this.CurveBasedData)
            {
                // In curve mode, the value count must equal the frequency count exactly.
                if (dataElementSizeCounter != frequencySize)
                {
                    string exceptionString =
                        string.Format(CultureInfo.InvariantCulture,
                                      "Invalid Curve found.  Data found that does not conform to third octave or user specified frequency set.{0}Found {1} values, expected {2} values.{0}Data is: '{3}'",
                                      Environment.NewLine, dataElementSizeCounter, frequencySize, dataElementValues);
                    if ((frequenciesElementValues != null) && (frequenciesElementValues.Length > 0))
                    {
                        exceptionString += string.Format(CultureInfo.InvariantCulture, "{0}Freqs is '{1}'", Environment.NewLine, frequenciesElementValues);
                    }
                    throw new AudiologyException(exceptionString);
                }
            }
            else
            {
                // List mode cannot resample. Its curves use synthetic keys 100, 101, ... in file
                // order; for example, three values get keys 100, 101 and 102.
                if (outputCurveKeys != null)
                {
                    throw new AudiologyException("Invalid condition detected.  Cannot convert non curve based data to specified output keys." + Environment.NewLine + outputCurveKeys.ToString());
                }

                List<int> nonStandardIntegerList = new List<int>(dataElementSizeCounter);
                int indexValue = 100;
                for (int dataElementSizeCounterIndex = 0; dataElementSizeCounterIndex < dataElementSizeCounter; dataElementSizeCounterIndex++)
                {
                    nonStandardIntegerList.Add(indexValue);
                    indexValue++;
                }

                return new Curve(nonStandardIntegerList.ToArray(), dataValues.ToArray());
            }

            // The correction is added at the file frequencies before resampling. Its keys must
            // therefore match the file curve.
            Curve curveToReturn = new Curve(frequenciesValues, dataValues.ToArray());

            if (correctionCurveToApply != null)
            {
                curveToReturn.AddCurve(correctionCurveToApply);
            }

            var output = curveToReturn;
            if (outputCurveKeys != null)
            {
                // NL1 uses linear interpolation onto the output keys. Other firmware uses the
                // spectral converter with no extrapolation beyond the file frequencies.
                if (firmware == Firmware.NL1)
                {
                    // Careful of roll-off frequencies.
                    output = new Curve(outputCurveKeys);
                    output.Copy(curveToReturn, InterpolationType.UseLinearInterpolation);
                }
                else
                {
                    output = new Curve(outputCurveKeys, SpectralConverter.ConvertFrequencySet(
                        curveToReturn.Keys.ToArray(),
                        curveToReturn.Values.ToArray(),
                        outputCurveKeys,
                        ExtensionMethod.NoExtrapolation,
                        ExtensionMethod.NoExtrapolation));
                }
            }
            // With null keys, the curve keeps the file or third-octave frequencies.
            return output;
        }

        /// <summary>
        /// Determines whether [is matching element] [the specified element].
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="dataElementValueList">The data element value list.  This is a list of data curves that were found to match the properties in the values.  When length is 0 a default value is used, else a specific set of criteria value is used.  If the size is greater than one, an exception is thrown</param>
        /// <param name="frequencyElementValueList">The frequency element value list. If this is set to the application using this data, we interpret the data element list values as the actual data points in non-standard intervals and use the values in this list as the frequencies</param>
        /// <param name="defaultElementDataValue">The default element data value. CCA If a default curve is found this contains the value that should be used.</param>
        /// <param name="defaultElementFrequencyValue">The default element frequency value.  If the frequencies values is specified then this value is used.</param>
        /// <exception cref="AudiologyException">
        /// More than one default curve found in '{0}' file
        /// or
        /// </exception>
        private bool DoesElementMatchObjectProperties(XElement element, Object filter, List<string> dataElementValueList, List<string> frequencyElementValueList, ref string defaultElementDataValue, ref string defaultElementFrequencyValue)
        {
            bool doesElementMatch = false;
            string dataElementValue = string.Empty;
            string frequenciesElementValue = string.Empty;
            string lastElementName = string.Empty;
            // Only top-level Curve elements feed the result lists. Nested property elements reuse
            // this method just for the match result.
            bool elementIsDataCurveNotSpecificCurve = (string.Compare(element.Name.ToString(), CURVE_ELEMENT_NAME, true, CultureInfo.InvariantCulture) == 0);

            // Children are sorted by name so that elements of one name sit together. Each such
            // group is an OR of alternatives, and different groups must all match.
            IEnumerable<XElement> curveElements = element.Elements().OrderBy<XElement, string>(curveElement => curveElement.Name.ToString()).AsEnumerable<XElement>();
            int metaDataMatchesFilterSearchCriteriaCount = 0;  //We have to ensure we do not have more matches in the directed properties that we actually hunted against, If so we will want to skip that one and use the default value
            foreach (var curveElement in curveElements)
            {
                string curveElementName = curveElement.Name.ToString();
                // Once one alternative in a group matches, the rest of that group is skipped.
                if (curveElementName == lastElementName)
                {
                    if (doesElementMatch) //an element of the same name already matched, so skip the remaining ones
                    {
                        continue;
                    }
                }
                else
                {
                    // When a new name starts and the previous group matched nothing, the curve is
                    // rejected and the remaining groups are not read.
                    if (lastElementName.Length > 0)
                    {
                        if (!doesElementMatch)
                        {
                            //Not a match break out of processing the rest of the elements
                            break;
                        }
                    }

                    doesElementMatch = false;
                }

                //Process the match
                if (string.Compare(curveElementName, DATA_ELEMENT_NAME, true, CultureInfo.InvariantCulture) == 0)
                {
                    dataElementValue = curveElement.Value.ToString();
                    doesElementMatch = true;
                }
                else if (string.Compare(curveElementName, FREQUENCIES_ELEMENT_NAME, true, CultureInfo.InvariantCulture) == 0)
                {
                    frequenciesElementValue = curveElement.Value.ToString();
                    doesElementMatch = true;
                }
                else
                {
                    doesElementMatch = IsMatchingPropertyFoundForElement(filter, curveElement);
                    if (doesElementMatch)
                    {
                        // Matches on Firmware, ProductFamilyGroup or ProductFamily do not count as
                        // criteria. A curve keyed only by these is therefore treated as a default.
                        if ((string.Compare(curveElementName, FIRMWARE_ELEMENT_NAME, true, CultureInfo.InvariantCulture) != 0) &&
                            (string.Compare(curveElementName, PRODUCT_FAMILY_GROUP_ELEMENT_NAME, true, CultureInfo.InvariantCulture) != 0) &&
                            (string.Compare(curveElementName, PRODUCT_FAMILY_ELEMENT_NAME, true, CultureInfo.InvariantCulture) != 0))
                        {
                            // When a match is found in one of the above tag we don't want to even track a it as valid hit
                            // Since all the properties are the same and we want to use the speicically named entries below the 
                            // Firmware/ProductFamlyGroup/ProductFamily tags.  
                            metaDataMatchesFilterSearchCriteriaCount++;
                        }
                    }
                }
                lastElementName = curveElementName;
            }

            // The result reflects only the last group read. An earlier failing group ends the loop
            // while this flag is false.
            if (doesElementMatch)
            {
                if (elementIsDataCurveNotSpecificCurve)
                {
                    // A matched curve with no counted criteria is the default. A second default in
                    // the same file throws.
                    if (metaDataMatchesFilterSearchCriteriaCount == 0)
                    {
                        //Found a default value
                        if (defaultElementDataValue.Length == 0)
                        {
                            defaultElementDataValue = dataElementValue;
                        }
                        else
                        {
                            throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "More than one default curve found in '{0}' file", element.Parent.Name.ToString()));
                        }
                        // An empty default Freqs value is kept as empty, so the caller falls back
                        // to third-octave frequencies.
                        if (defaultElementFrequencyValue.Length == 0)
                        {
                            defaultElementFrequencyValue = frequenciesElementValue;
                        }
                        else
                        {
                            throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "More than one default curve found in '{0}' file", element.Parent.Name.ToString()));
                        }
                    }
                    else
                    {
                        //Found a specific match
                        if (dataElementValue.Length == 0)
                        {
                            throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "No <Data> element found for curve '{0}' in '{1}' file", element.Name.ToString(), element.Parent.Name.ToString()));
                        }

                        if (dataElementValueList != null)
                        {
                            dataElementValueList.Add(dataElementValue);
                        }
                        else
                        {
                            throw new ArgumentException("The data value list passed in is not valid");
                        }

                        if (frequenciesElementValue.Length > 0)
                        {
                            if (frequencyElementValueList != null)
                            {
                                frequencyElementValueList.Add(frequenciesElementValue);
                            }
                            else
                            {
                                throw new ArgumentException("The frequency value list passed in is not valid");
                            }
                        }
                    }
                }
            }

            return doesElementMatch;
        }

        /// <summary>
        /// Determines whether [is matching property found for element] [the specified obj].
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        private bool IsMatchingPropertyFoundForElement(Object obj, XElement element)
        {
            string elementName = element.Name.ToString();
            bool isMatch = false;
            // An enum filter matches when the element text parses to the same member. Unparsable
            // text throws with the parent element in the message.
            Type type = obj.GetType();
            if (type.IsEnum)
            {
                string value = element.Value.ToString();
                try
                {
                    if (Enum.Parse(type, value).Equals(obj))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception e)
                {
                    throw new AudiologyException(
                        string.Format(CultureInfo.InvariantCulture, "Invalid file format {0}, {1}",
                                      element.Parent,
                                      e.Message));
                }
            }
            else
            {
                //We are dealing with a class type so test it's elements
                foreach (var property in type.GetProperties())
                {
                    // Property names are matched to element names case-insensitively. Renaming a
                    // property changes which XML element it answers.
                    if (string.Compare(property.Name, elementName, true, CultureInfo.InvariantCulture) == 0)
                    {
                        Type propertyType = property.PropertyType;
                        // Value types and strings compare their ToString text case-insensitively
                        // with the element text.
                        if ((propertyType.IsClass == false) || (propertyType == typeof(string))) //if it is a class it is an object so we will need to reverse engineer each properties in ItemProperties
                        {
                            string elementValue = element.Value;
                            if (string.Compare(property.GetValue(obj, null).ToString(), elementValue, true, CultureInfo.InvariantCulture) == 0)
                            {
                                isMatch = true;
                            }
                        }
                        else
                        {
                            object subProperty = property.GetValue(obj, null);
                            // A null sub-object matches only an element whose text is "null".
                            if (subProperty == null)
                            {
                                string elementValue = element.Value;
                                if (string.Compare("null", elementValue, true, CultureInfo.InvariantCulture) == 0)
                                {
                                    isMatch = true;
                                }
                            }
                            else
                            {
                                string recurseElementValueToUseAsDefaults = string.Empty;
                                string recurseElementFrequencyValueToUseAsDefaults = string.Empty;
                                // A nested object is matched by recursion against the element's
                                // children. The lists are passed as null and are touched only if
                                // that element is itself named Curve.
                                isMatch = DoesElementMatchObjectProperties(element, subProperty, null, null, ref recurseElementValueToUseAsDefaults, ref recurseElementFrequencyValueToUseAsDefaults);
                            }
                        }
                        // Only the first property with a matching name is tested.
                        break;
                    }
                }
                return isMatch;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// CurveBasedData set to true means that this model knows how to return curves based upon curve keys,
        /// otherwise it does not, we will return the raw data which is dependent on a 3rd party lib internally
        /// such as Pogo, DSL, NAL, SHA
        /// </summary>
        private Boolean CurveBasedData { get; set; }

        /// <summary>
        /// Gets the RECD data element.
        /// </summary>
        /// <value>
        /// The RECD data element.
        /// </value>
        private XElement RECDDataElement
        {
            get
            {
                // With caching off, the file is read again on every access. With caching on, it is
                // read once and kept until Reset clears the field.
                if ((!AllowCaching) || (AllowCaching && (m_RECDDataElement == null)))
                {
                    m_RECDDataElement = OpenDataElement(RECD_FILE_NAME, RECD_DATA_NAME);    
                }
                return m_RECDDataElement;
            }
        }

        /// <summary>
        /// Gets the IDC data element.
        /// </summary>
        /// <value>
        /// The IDC data element.
        /// </value>
        private XElement IDCDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_IDCDataElement == null)))
                {
                    m_IDCDataElement = OpenDataElement(IDC_FILE_NAME, IDC_DATA_NAME);
                }
                return m_IDCDataElement;
            }
        }

        /// <summary>
        /// Gets the ventout data element.
        /// </summary>
        /// <value>
        /// The ventout data element.
        /// </value>
        private XElement VentOutDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_VentOutDataElement == null)))
                {
                    m_VentOutDataElement = OpenDataElement(VENT_OUT_FILE_NAME, VENT_OUT_DATA_NAME);
                }
                return m_VentOutDataElement;
            }
        }

        /// <summary>
        /// Gets the ventin data element.
        /// </summary>
        /// <value>
        /// The ventin data element.
        /// </value>
        private XElement VentInDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_VentInDataElement == null)))
                {
                    m_VentInDataElement = OpenDataElement(VENT_IN_FILE_NAME, VENT_IN_DATA_NAME);
                }
                return m_VentInDataElement;
            }
        }

        /// <summary>
        /// Gets the REU g_ data element.
        /// </summary>
        /// <value>
        /// The REU g_ data element.
        /// </value>
        private XElement REUGDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_REUGDataElement == null)))
                {
                    m_REUGDataElement = OpenDataElement(REUG_FILE_NAME, REUG_DATA_NAME);
                }
                return m_REUGDataElement;
            }
        }

        /// <summary>
        /// Gets the MLE data element.
        /// </summary>
        /// <value>
        /// The MLE data element.
        /// </value>
        private XElement MLEDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_MLEDataElement == null)))
                {
                    m_MLEDataElement = OpenDataElement(MLE_FILE_NAME, MLE_DATA_NAME);
                }
                return m_MLEDataElement;
            }
        }

        /// <summary>
        /// Gets the InsertToMold data element.
        /// </summary>
        /// <value>
        /// The InsertToMold data element.
        /// </value>
        private XElement InsertToMoldDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_insertToMoldDataElement == null)))
                {
                    m_insertToMoldDataElement = OpenDataElement(MLE_INSERT_TO_MOLD_FILE_NAME, MLE_INSERT_TO_MOLD_DATA_NAME);
                }
                return m_insertToMoldDataElement;
            }
        }

        /// <summary>
        /// Gets the consolidated MLE data element.
        /// </summary>
        /// <value>
        /// The MLE data element.
        /// </value>
        private XElement MLEConsolidatedDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_MLEConsolidatedDataElement == null)))
                {
                    m_MLEConsolidatedDataElement = OpenDataElement(MLE_CONSOLIDATED_FILE_NAME, MLE_CONSOLIDATED_DATA_NAME);
                }
                return m_MLEConsolidatedDataElement;
            }
        }

        /// <summary>
        /// Gets the NAL tubing data element.
        /// </summary>
        /// <value>
        /// The NAL tubing data element.
        /// </value>
        private XElement NALTubingDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_TubingDataElement == null)))
                {
                    m_TubingDataElement = OpenDataElement(NAL_TUBING_FILE_NAME, NAL_TUBING_DATA_NAME);
                }
                return m_TubingDataElement;
            }
        }

        /// <summary>
        /// Gets the OCL plus current-limits data element.
        /// </summary>
        private XElement OCLPLusCurrentLimitsDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_oclPlusCurrentLimitsDataElement == null)))
                {
                    m_oclPlusCurrentLimitsDataElement = OpenDataElement(OCLPLUS_CURRENT_LIMITS_FILE_NAME,
                                                                        OCLPLUS_CURRENT_LIMITS_DATA_NAME);
                }
                return m_oclPlusCurrentLimitsDataElement;
            }
        }

        /// <summary>
        /// Gets the Spatial Hearing Offsets data element.
        /// </summary>
        /// <value>
        /// The Spatial Hearing Offsets data element.
        /// </value>
        private XElement SpatialHearingOffsetsDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_SpatialHearingOffsetsDataElement == null)))
                {
                    m_SpatialHearingOffsetsDataElement = OpenDataElement(SPATIAL_HEARING_OFFSETS_FILE_NAME, SPATIAL_HEARING_OFFSETS_DATA_NAME);
                }

                return m_SpatialHearingOffsetsDataElement;
            }
        }

        /// <summary>
        /// Gets the music input data element.
        /// </summary>
        private XElement MusicInputDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_MusicInputDataElement == null)))
                {
                    m_MusicInputDataElement = OpenDataElement(MUSIC_INPUT_FILE_NAME, MUSIC_INPUT_DATA_NAME);
                }
                return m_MusicInputDataElement;
            }
        }

        /// <summary>
        /// Gets the offset data element.
        /// </summary>
        private XElement OffsetDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_OffsetDataElement == null)))
                {
                    m_OffsetDataElement = OpenDataElement(OFFSET_FILE_NAME, OFFSET_DATA_NAME);
                }
                return m_OffsetDataElement;
            }
        }

        /// <summary>
        /// Gets the non-acoustic input filter data element.
        /// </summary>
        private XElement NonAcousticInputFilterDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_NonAcousticInputFilterDataElement == null)))
                {
                    m_NonAcousticInputFilterDataElement = OpenDataElement(NON_ACOUSTIC_INPUT_FILTER_DATA_FILE_NAME, NON_ACOUSTIC_INPUT_FILTER_DATA_DATA_NAME);
                }

                return m_NonAcousticInputFilterDataElement;
            }
        }

        /// <summary>
        /// Gets the non-acoustic target offset data element.
        /// </summary>
        private XElement NonAcousticTargetOffsetDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_NonAcousticTargetOffsetDataElement == null)))
                {
                    m_NonAcousticTargetOffsetDataElement = OpenDataElement(NON_ACOUSTIC_TARGET_OFFSET_DATA_FILE_NAME, NON_ACOUSTIC_TARGET_OFFSET_DATA_DATA_NAME);
                }

                return m_NonAcousticTargetOffsetDataElement;
            }
        }

        private XElement NonAcousticTargetOffsetTeslaDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_NonAcousticTargetOffsetTeslaDataElement == null)))
                {
                    m_NonAcousticTargetOffsetTeslaDataElement = OpenDataElement(NON_ACOUSTIC_TARGET_OFFSET_TESLA_DATA_FILE_NAME, NON_ACOUSTIC_TARGET_OFFSET_TESLA_DATA_DATA_NAME);
                }

                return m_NonAcousticTargetOffsetTeslaDataElement;
            }
        }

        /// <summary>
        /// Gets the model modification offset data element.
        /// </summary>
        private XElement ModelModificationOffsetDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_ModelModificationOffsetDataElement == null)))
                {
                    m_ModelModificationOffsetDataElement = OpenDataElement(MODEL_MODIFICATION_OFFSET_FILE_NAME, MODEL_MODIFICATION_OFFSET_DATA_NAME);
                }

                return m_ModelModificationOffsetDataElement;
            }
        }

        /// <summary>
        /// Gets the high freq roll off data element.
        /// </summary>
        private XElement HighFreqRollOffDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_HighFreqRollOffDataElement == null)))
                {
                    m_HighFreqRollOffDataElement = OpenDataElement(HIGH_FREQ_ROLL_OFF_FILE_NAME, HIGH_FREQ_ROLL_OFF_DATA_NAME);
                }
                return m_HighFreqRollOffDataElement;
            }
        }

        /// <summary>
        /// Gets the high frequency roll off with insertion gain data element.
        /// </summary>
        private HighFreqRollOffInsertionGainData HighFreqRollOffForInsertionGain
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (_highFreqRollOffForInsertionGain == null)))
                {
                    _highFreqRollOffForInsertionGain = GetHighFrequencyRollOffWithInsertionGainFromXml(HIGH_FREQ_ROLL_OFF_INSERTION_GAIN_FILE_NAME);
                }
                return _highFreqRollOffForInsertionGain;
            }
        }
            /// <summary>
        /// Gets the BestFitOCL data element.
        /// </summary>
        /// <value>
        /// The BestFitOCL data element.
        /// </value>
        private XElement BestFitOCLLimitsDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_BestFitOCLLimitsDataElement == null)))
                {
                    m_BestFitOCLLimitsDataElement = OpenDataElement(BEST_FIT_OCL_LIMITS_FILE_NAME, BEST_FIT_OCL_LIMITS_DATA_NAME);
                }
                return m_BestFitOCLLimitsDataElement;
            }
        }

        /// <summary>
        /// Gets the BestFitOCL twentyfour channel data element.
        /// </summary>
        private XElement BestFitOCLLimitsTwentyFourChannelDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_BestFitOCLLimitsTwentyFourChannelDataElement == null)))
                {
                    m_BestFitOCLLimitsTwentyFourChannelDataElement = OpenDataElement(BEST_FIT_OCL_LIMITS_TWENTY_FOUR_CHANNEL_FILE_NAME, BEST_FIT_OCL_LIMITS_DATA_NAME);
                }
                return m_BestFitOCLLimitsTwentyFourChannelDataElement;
            }
        }

        /// <summary>
        /// Gets the tinnitus limits data element.
        /// </summary>
        private XElement TinnitusLimitsDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_TinnitusLimitsDataElement == null)))
                {
                    m_TinnitusLimitsDataElement = OpenDataElement(TINNITUS_LIMITS_DATA_FILE_NAME, TINNITUS_LIMITS_DATA_NAME);
                }
                return m_TinnitusLimitsDataElement;
            }
        }

        /// <summary>
        /// Gets the distortion gain limit data element.
        /// </summary>
        /// <value>
        /// The distortion gain limit data element.
        /// </value>
        private XElement DistortionGainLimitDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_DistortionGainLimitDataElement == null)))
                {
                    m_DistortionGainLimitDataElement = OpenDataElement(DISTORTION_GAIN_LIMIT_FILE_NAME, DISTORTION_GAIN_LIMIT_DATA_NAME);
                }
                return m_DistortionGainLimitDataElement;
            }
        }

        /// <summary>
        /// Gets the frequency translation on gain distortion limits data element.
        /// </summary>
        private XElement FrequencyTranslationOnGainDistortionLimitsDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_FrequencyTranslationOnGainDistortionLimitsDataElement == null)))
                {
                    m_FrequencyTranslationOnGainDistortionLimitsDataElement = OpenDataElement(FREQUENCY_TRANSLATION_ON_GAIN_DISTORTION_LIMIT_FILE_NAME, FREQUENCY_TRANSLATION_ON_GAIN_DISTORTION_LIMIT_DATA_NAME);
                }
                return m_FrequencyTranslationOnGainDistortionLimitsDataElement;
            }
        }

        /// <summary>
        /// Gets the noise gain limits data element.
        /// </summary>
        private XElement NoiseGainLimitsDataElement
        {
            get
            {
                // The noise gain limits are cached in this field, separate from the distortion
                // gain limits field.
                if ((!AllowCaching) || (AllowCaching && (m_DistortionGainLimitDataElement24 == null)))
                {
                    m_DistortionGainLimitDataElement24 = OpenDataElement(NOISE_GAIN_LIMIT_FILE_NAME, NOISE_GAIN_LIMIT_DATA_NAME);
                }
                return m_DistortionGainLimitDataElement24;
            }
        }

        /// <summary>
        /// Gets the frequency translation on noise gain limits data element.
        /// </summary>
        private XElement FrequencyTranslationOnNoiseGainLimitsDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_FrequencyTranslationOnGainDistortionLimitsDataElement24 == null)))
                {
                    m_FrequencyTranslationOnGainDistortionLimitsDataElement24 = OpenDataElement(FREQUENCY_TRANSLATION_ON_NOISE_GAIN_LIMIT_FILE_NAME, FREQUENCY_TRANSLATION_ON_NOISE_GAIN_LIMIT_DATA_NAME);
                }
                return m_FrequencyTranslationOnGainDistortionLimitsDataElement24;
            }
        }

        /// <summary>
        /// Gets the cros gain limits data element.
        /// </summary>
        private XElement CrosGainLimitsDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_CrosGainLimitDataElement24 == null)))
                {
                    m_CrosGainLimitDataElement24 = OpenDataElement(CROS_GAIN_LIMIT_FILE_NAME, CROS_GAIN_LIMIT_DATA_NAME);
                }
                return m_CrosGainLimitDataElement24;
            }
        }

        /// <summary>
        /// Gets the TAF data element.
        /// </summary>
        /// <value>
        /// The TAF data element.
        /// </value>
        private XElement TAFDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_TAFDataElement == null)))
                {
                    m_TAFDataElement = OpenDataElement(TAF_FILE_NAME, TAF_DATA_NAME);
                }
                return m_TAFDataElement;
            }
        }

        /// <summary>
        /// Gets the Music_B data element.        
        /// </summary>
        private XElement Music_BDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_Music_BDataElement == null)))
                {
                    m_Music_BDataElement = OpenDataElement(MUSIC_B_FILE_NAME, MUSIC_B_DATA_NAME);
                }
                return m_Music_BDataElement;
            }
        }

        /// <summary>
        /// Gets the Music_M data element.        
        /// </summary>
        private XElement Music_MDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_Music_MDataElement == null)))
                {
                    m_Music_MDataElement = OpenDataElement(MUSIC_M_FILE_NAME, MUSIC_M_DATA_NAME);
                }
                return m_Music_MDataElement;
            }
        }

        /// <summary>
        /// Gets the ESTAT_B data element.        
        /// </summary>
        private XElement ESTAT_BDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_eSTAT_BDataElement == null)))
                {
                    m_eSTAT_BDataElement = OpenDataElement(ESTAT_B_FILE_NAME, ESTAT_B_DATA_NAME);
                }
                return m_eSTAT_BDataElement;
            }
        }

        /// <summary>
        /// Gets the ESTAT_M data element.        
        /// </summary>
        private XElement ESTAT_MDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_eSTAT_MDataElement == null)))
                {
                    m_eSTAT_MDataElement = OpenDataElement(ESTAT_M_FILE_NAME, ESTAT_M_DATA_NAME);
                }
                return m_eSTAT_MDataElement;
            }
        }

        /// <summary>
        /// Gets the AMUSIC data element.        
        /// </summary>
        private XElement AMusicDataElement
        {
            get
            {
                if ((!AllowCaching) || (AllowCaching && (m_AMusicDataElement == null)))
                {
                    m_AMusicDataElement = OpenDataElement(AMUSIC_FILE_NAME, AMUSIC_DATA_NAME);
                }
                return m_AMusicDataElement;
            }
        }

        /// <summary>
        /// The Parent element of xmlFileName     
        /// </summary>
        private XElement OpenDataElement(string xmlFileName, string dataElementName)
        {
          
            // Element returns null when the root name differs, and later lookups then fail on the
            // null.
            return XDocument.Load(GetFullPathForFile(xmlFileName)).Element(dataElementName);
        }

        /// <summary>
        /// Returns the full path for a file.
        /// Checks the m_AlternateFileDir which overrides all settings, next checks SDKAppSettings.ConfigurationOverridePath and SDKAppSettings.ConfigPath.
        /// The first file path which can be found is returned.
        /// If the file doesn't exist, the last location that is should have been is returned.
        /// </summary>
        /// <param name="xmlFileName"></param>
        /// <returns></returns>
        private String GetFullPathForFile(string xmlFileName)
        {
            String sdkAbsoluteLocation;
            // The alternate directory is used even if the file is missing there.
            if (m_AlternateFileDir.Length > 0)
            {
                sdkAbsoluteLocation = m_AlternateFileDir;
            }
            else if (!string.IsNullOrEmpty(SDKAppSettings.ConfigurationOverridePath))
            {
                sdkAbsoluteLocation = SDKAppSettings.ConfigurationOverridePath;
                // the directory may be overriden, but if the file doesn't exist there, use the ConfigPath
                if (!File.Exists(Path.Combine(sdkAbsoluteLocation, xmlFileName)))
                {
                    sdkAbsoluteLocation = SDKAppSettings.ConfigPath;
                }
            }
            else
            {
                sdkAbsoluteLocation = SDKAppSettings.ConfigPath;
            }
            // The path is returned whether or not the file exists, so a missing file fails when it
            // is loaded.
            return Path.Combine(sdkAbsoluteLocation, xmlFileName);
        }

        /// <summary>
        /// Returns a HighFrequencyRollOffWithInsertionGainData object from the serialized XML specified in the filename
        /// </summary>
        /// <param name="xmlFileName"></param>
        /// <returns></returns>
        private HighFreqRollOffInsertionGainData GetHighFrequencyRollOffWithInsertionGainFromXml(string xmlFileName)
        {
            // The file is opened read-only with read sharing, so other readers are not blocked.
            var reader = new FileStream(GetFullPathForFile(xmlFileName), FileMode.Open, FileAccess.Read, FileShare.Read);
            var ser = new XmlSerializer(typeof(HighFreqRollOffInsertionGainData));
            return (HighFreqRollOffInsertionGainData)ser.Deserialize(reader);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [allow caching].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow caching]; otherwise, <c>false</c>.
        /// </value>
        private bool AllowCaching
        {
            get { return m_AllowCaching; }
            set { m_AllowCaching = value; }
        }

        /// <summary>
        /// Gets the music offset multipliers from XML.
        /// </summary>
        /// <returns>The music offset multipliers.</returns>
        public MusicOffsetMultiplierData GetMusicOffsetMultipliersFromXml()
        {
            var reader = new FileStream(GetFullPathForFile(MUSIC_OFFSET_MULTIPLIERS_FILE_NAME), FileMode.Open, FileAccess.Read, FileShare.Read);
            var ser = new XmlSerializer(typeof(MusicOffsetMultiplierData));
            return (MusicOffsetMultiplierData)ser.Deserialize(reader);
        }
        #endregion
        #endregion

        #region Helper classes
        /// <summary>
        /// Used to pass audiology instrument config and acoustic plumbing item data as curve lookup metadata
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        private class AudInstConfigAcousticPlumbingItemMetadata
        {
            /// <summary>
            /// Property names in these helper classes are the XML element names that curves match
            /// on.
            /// </summary>
            private readonly ProductFamily m_ProductFamily;
            private readonly Style m_Style;
            private readonly FitDepth m_FitDepth;
            private readonly int m_PeakOutput;
            private readonly int m_Gain;
            private readonly string m_Slope;
            private readonly CircuitFeaturePackageID m_CircuitFeaturePackageID;
            private readonly AcousticPlumbingItem m_AcousticPlumbingItem;

            public AudInstConfigAcousticPlumbingItemMetadata(AudiologyInstrumentConfig aic, AcousticPlumbingItem api)
            {
                // Integer IDs are cast to enums without checks, so unknown IDs become unnamed
                // values that match no element text.
                m_ProductFamily = (ProductFamily)aic.ProductFamilyID;
                m_Style = (Style)aic.StyleID;
                m_FitDepth = (FitDepth)aic.FitDepthID;
                m_PeakOutput = aic.Matrix.Output;
                m_Gain = aic.Matrix.Gain;
                m_Slope = aic.Matrix.Slope;
                m_CircuitFeaturePackageID = (CircuitFeaturePackageID) aic.CircuitFeaturePackageID;
                m_AcousticPlumbingItem = api;
            }

            public ProductFamily ProductFamily
            {
                get { return m_ProductFamily; }
            }

            /// <summary>
            /// ProductFamilyGroup and Firmware are derived from the product family, so curves can
            /// be keyed on them without extra fields.
            /// </summary>
            public ProductFamilyGroup ProductFamilyGroup
            {
                get { return m_ProductFamily.GetProductFamilyGroup(); }
            }

            public Firmware Firmware
            {
                get { return m_ProductFamily.ToFirmware(); }
            }

            public Style Style
            {
                get { return m_Style; }
            }

            /// <summary>
            /// The shell code is derived from the style.
            /// </summary>
            public ShellCode ShellCode
            {
                get { return m_Style.StyleToShellCode(); }
            }

            public FitDepth FitDepth
            {
                get { return m_FitDepth; }
            }

            public int PeakOutput
            {
                get { return m_PeakOutput; }
            }

            public int Gain
            {
                get { return m_Gain; }
            }

            public string Slope
            {
                get { return m_Slope; }
            }

            public CircuitFeaturePackageID CircuitFeaturePackageID
            {
                get { return m_CircuitFeaturePackageID; }
            }

            public AcousticPlumbingItem AcousticPlumbingItem
            {
                get { return m_AcousticPlumbingItem; }
            }

            public override string ToString()
            {
                // The text appears in data-file error messages to show which settings failed to
                // match.
                return "ProductFamily: " + this.ProductFamily + Environment.NewLine +
                       "Style: " + this.Style + Environment.NewLine +
                       "FitDepth: " + this.FitDepth + Environment.NewLine +
                       "PeakOutput: " + this.PeakOutput + Environment.NewLine +
                       "Gain: " + this.Gain + Environment.NewLine +
                       "Slope: " + this.Slope + Environment.NewLine +
                       "CircuitFeaturePackageID: " + this.CircuitFeaturePackageID + Environment.NewLine +
                       "AcousticPlumbingItem: " + (this.AcousticPlumbingItem == null ? "null" : this.AcousticPlumbingItem.ErrorString());
            }
        }

        /// <summary>
        /// Meta data object used for requesting non-acoustic input filter data
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        private class MemoryEnvironmentAndProductTypeMetadata
        {
            private readonly MemoryEnvironment _memoryEnvironment;
            private readonly ProductType _productType;

            public MemoryEnvironmentAndProductTypeMetadata(MemoryEnvironment memEnv, ProductType productType)
            {
                _memoryEnvironment = memEnv;
                _productType = productType;
            }

            public MemoryEnvironment MemoryEnvironment
            {
                get { return _memoryEnvironment; }
            }

            public ProductType ProductType
            {
                get { return _productType; }
            }

            public override string ToString()
            {
                return
                    "Memory Environment: " + this.MemoryEnvironment + Environment.NewLine +
                    "ProductType" + ProductType;
            }
        }


        /// <summary>
        /// Meta data object used for requesting curves based only on the memory environment
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        private class MemoryEnvironmentMetadata
        {
            private MemoryEnvironment _memoryEnvironment;

            public MemoryEnvironmentMetadata(MemoryEnvironment memEnv)
            {
                _memoryEnvironment = memEnv;
            }

            public MemoryEnvironment MemoryEnvironment
            {
                get { return _memoryEnvironment; }
            }

            public override string ToString()
            {
                return
                    "Memory Environment: " + this.MemoryEnvironment;
            }
        }

        /// <summary>
        /// Helper object for passing in non-hardcoded parameters into the CreateCurveFromXMLFile
        /// method that accepts an object as a type
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        private class LevelDependantAudiologyMetadata
        {
            #region Fields
            /// <summary>
            /// The AudiologyMetadata property is a class, so it is matched by recursing into its
            /// own properties under an AudiologyMetadata element.
            /// </summary>
            private AudiologyMetadata m_AudiologyMetadata;
            private int m_InputLevel;
            #endregion
            #region Constructors
            public LevelDependantAudiologyMetadata(int inputLevel, AudiologyMetadata amd)
            {
                m_AudiologyMetadata = amd;
                m_InputLevel = inputLevel;
            }
            #endregion
            #region Properties
            public AudiologyMetadata AudiologyMetadata
            {
                get { return m_AudiologyMetadata; }
            }

            public int InputLevel
            {
                get { return m_InputLevel; }
            }

            public override string ToString()
            {
                return "Input Level: " + this.InputLevel + Environment.NewLine + this.AudiologyMetadata;
            }
            #endregion
        }

        /// <summary>
        /// Helper metadata for HighFreqRollOff
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        private class HighFreqRollOffMetaData
        {
            private readonly FittingFormula m_FittingFormula;
            private readonly HighFrequencyRollOffMode m_HighFrequencyRollOffMode;

            public HighFreqRollOffMetaData(FittingFormula fittingFormula,
                                           HighFrequencyRollOffMode highFrequencyRollOffMode)
            {
                m_FittingFormula = fittingFormula;
                m_HighFrequencyRollOffMode = highFrequencyRollOffMode;
            }

            public FittingFormula FittingFormula
            {
                get { return m_FittingFormula; }
            }

            public HighFrequencyRollOffMode HighFrequencyRollOffMode
            {
                get { return m_HighFrequencyRollOffMode; }
            }

            public override string ToString()
            {
                return
                    "Fitting Formula: " + this.FittingFormula + Environment.NewLine +
                    "High Frequency Roll Off Mode: " + this.HighFrequencyRollOffMode;
            }
        }

        /// <summary>
        /// These member names must match the text used in the roll-off data file.
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        private enum HighFrequencyRollOffMode
        {
            Shallow,
            Moderate,
            Steep
        }

        /// <summary>
        /// Helper object for passing in metadata into the CreateCurveFromXMLFile
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        private class MusicInputMetadata
        {
            /// <summary>
            /// Gets or sets the name.
            /// </summary>
            public string Name { get; set; }
        }

        /// <summary>
        /// Helper object for passing in metadata into the CreateCurveFromXMLFile
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        private class LevelDependant
        {
            private readonly int _inputLevel;

            public LevelDependant(int inputLevel)
            {
                _inputLevel = inputLevel;
            }

            public int InputLevel
            {
                get { return _inputLevel; }
            }

            public override string ToString()
            {
                return "Input Level: " + this.InputLevel;
            }
        }
        #endregion
    }
}

/*
 * Produces display strings for instruments: master product line names, style names, circuit
 * feature package descriptions and their full feature texts, plus catalog, design group, product
 * family and environment name lookups. A product line include ID flows through a DB lookup to a
 * master product line ID, then a style-based marketing redirect, then a translated base name with
 * the general circuit feature abbreviation cut off. A firmware-specific rename chosen from a
 * Version or an IFirmwareConfiguration comes last. Style names come from PC_STYLE_ translation
 * keys, with RIC suffixes picked by fixed master ID lists and the circuit feature package. Package
 * texts are built in one DB pass that fills five parallel caches keyed by package ID, and several
 * lookups nest one lock inside another.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Collections.Generic;

using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Translation;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Builds display names for product line, style and circuit feature package. All caches are
    /// static dictionaries, each guarded by its own lock object, and they live until the process
    /// ends or ClearMasterProductLineNameCache is called.
    /// </summary>
    public class Naming
    {
        #region Member Variables
        // Note: These caches are used in the DLL Wrapper for Simulation.Instrument. If they are
        // made static, they must be accounted for in IAudiologyDLL.ClearGlobalCaches()
        private static readonly StringDictionary m_productLineIncludeName = new StringDictionary();
        /// <summary>
        /// Keyed by "&lt;master ID&gt;_&lt;style&gt;" with the ID as passed in, before redirect.
        /// Holds the translated base name after the circuit feature abbreviation is cut and before
        /// any firmware rename, so one entry serves every Version and firmware configuration.
        /// </summary>
        private static readonly StringDictionary m_masterProductLineName = new StringDictionary();
        /// <summary>
        /// Keyed by "&lt;product line include ID&gt;_&lt;style&gt;" and holding the redirected
        /// master ID, or 0 when the DB had no row. No method here clears it.
        /// </summary>
        private static readonly Dictionary<string, int> m_productLineIncludeId = new Dictionary<string, int>();
        /// <summary>
        /// Keyed by the package ID in invariant culture. This cache and the four below are filled
        /// together by CacheAllStringsForCircuitFeaturePackageID, so they hold the same key set,
        /// and no method here clears any of them.
        /// </summary>
        private static readonly StringDictionary m_circuitFeaturePackageDescriptions = new StringDictionary();
        /// <summary>
        /// Full memory text per package, taken from the abbreviationFull2 variable.
        /// </summary>
        private static readonly StringDictionary m_memoryFullTextStrings = new StringDictionary();
        /// <summary>
        /// Full directional text per package, taken from abbreviationFull1.
        /// </summary>
        private static readonly StringDictionary m_directionalFullText = new StringDictionary();
        /// <summary>
        /// Full telephone coil text per package, taken from abbreviationFull3.
        /// </summary>
        private static readonly StringDictionary m_coilFullText = new StringDictionary();
        /// <summary>
        /// Full volume control text per package, taken from abbreviationFull4.
        /// </summary>
        private static readonly StringDictionary m_VCFullText = new StringDictionary();
        /// <summary>
        /// Each lock guards the cache with the matching name; the include-name lock also guards the
        /// design group and product family entries kept in that dictionary. Where two are nested,
        /// the include-name lock is taken before the master-name lock, and the description lock
        /// before any of the four full-text locks.
        /// </summary>
        private static readonly object m_productLineIncludeName_Lock = new object();
        private static readonly object m_productLineIncludeId_Lock = new object();
        private static readonly object m_masterProductLineName_Lock = new object();
        private static readonly object m_circuitFeaturePackageDescriptions_Lock = new object();
        private static readonly object m_memoryFullTextStrings_Lock = new object();
        private static readonly object m_directionalFullText_Lock = new object();
        private static readonly object m_coilFullText_Lock = new object();
        private static readonly object m_VCFullText_Lock = new object();
        #endregion


        /// <summary>
        /// RIC 312 style as far has string concerned by the DB is "RIC" and
        /// "RIC R", so use style string key to further differentiate and decide.
        /// </summary>
        public const string MICRO_RIC_312T_STYLE_KEY = "micro RIC 312t";
        public const string RIC_312T_STYLE_KEY = "RIC 312t";
        public const string MICRO_RIC_312_STYLE_KEY = "microRIC 312";
        public const string RIC_312_STYLE_KEY = "RIC 312";
        public const string RIC_312_RECHARGEABLE_STYLE_KEY = "RIC R";

        /// <summary>
        /// Clears only the two name caches. The ID cache and the circuit feature package caches are
        /// left intact.
        /// </summary>
        public static void ClearMasterProductLineNameCache()
        {
            lock (m_masterProductLineName_Lock)
            {
                // Entries are rebuilt on the next lookup, which reads the translations again.
                // Clearing only this cache would leave include-name entries built from the old
                // names, so the second clear below removes those too.
                m_masterProductLineName.Clear();
            }
            lock (m_productLineIncludeName_Lock)
            {
                m_productLineIncludeName.Clear();
            }
        }

        /// <summary>
        /// Combines the cached base name with a rename chosen from the version. The rename runs on
        /// every call and is not cached here. For example, ID 575 with version 2.1.21 selects
        /// DenverOrDuluthFirmware, and if the audience check also matches, the fixed name for
        /// 574/575 replaces the translated one.
        /// </summary>
        public static string GetMasterProductLineName(int masterProductLineIncludeID, Version versionInfo, int style)
        {
            var masterProductLineName = GetMasterProductLineName_internal(masterProductLineIncludeID, style);
            var modifiedNaming = GetModifiedNaming(versionInfo, style);
            // The rename sees the ID as passed in, not the redirected ID that the internal lookup
            // used to pick the translation key.
            return MasterProductLineName(masterProductLineIncludeID, masterProductLineName, modifiedNaming);
        }

        /// <summary>
        /// Same flow as the Version overload, but the rename is chosen from the firmware
        /// configuration. A null configuration selects ModifiedNaming.None, so the cached base name
        /// is returned unchanged.
        /// </summary>
        public static string GetMasterProductLineName(int masterProductLineIncludeID, IFirmwareConfiguration firmwareConfig, int style)
        {
            var masterProductLineName = GetMasterProductLineName_internal(masterProductLineIncludeID, style);
            var modifiedNaming = GetModifiedNaming(firmwareConfig, style);
            return MasterProductLineName(masterProductLineIncludeID, masterProductLineName, modifiedNaming);
        }

        [Obsolete("Use GetMasterProductLineName(int masterProductLineIncludeID, Version versionInfo, Style style)" +
            " passing in style", true)]
        public static string GetMasterProductLineName(int masterProductLineIncludeID, Version versionInfo)
        {
            var masterProductLineName = GetMasterProductLineName(masterProductLineIncludeID, (int) Style.Unknown);
            var modifiedNaming = GetModifiedNaming(versionInfo, (int) Style.Unknown);
            return MasterProductLineName(masterProductLineIncludeID, masterProductLineName, modifiedNaming);
        }

        /// <summary>
        /// Like the overload above, but the second rename is chosen from the firmware
        /// configuration; a null configuration leaves the name from the first step.
        /// </summary>
        [Obsolete("Use GetMasterProductLineName(int productLineIncludeID, IFirmwareConfiguration fwConfig, Style" +
            " style) passing in style", true)]
        public static string GetMasterProductLineName(int masterProductLineIncludeID, IFirmwareConfiguration firmwareConfig)
        {
            var masterProductLineName = GetMasterProductLineName(masterProductLineIncludeID, (int) Style.Unknown);
            var modifiedNaming = GetModifiedNaming(firmwareConfig, (int) Style.Unknown);
            return MasterProductLineName(masterProductLineIncludeID, masterProductLineName, modifiedNaming);
        }

        /// <summary>
        /// Applies the firmware-specific rename to a name that is already resolved.
        /// ModifiedNaming.None, and any case whose conditions fail, falls through to return the
        /// name unchanged.
        /// </summary>
        private static string MasterProductLineName(int masterProductLineIncludeID, string name,
            ModifiedNaming modifiedNaming, int catalogID = -1)
        {
            switch (modifiedNaming)
            {
                case ModifiedNaming.DenverOrDuluthFirmware:
                    // IDs come in pairs: 574/575, 576/577 and 578/579 each map to one fixed name.
                    // The rename applies only when the audience check matches.
                    if (TranslationManager.TargetAudience.Contains("Prinovan Group") &&
                        masterProductLineIncludeID >= 574 && masterProductLineIncludeID <= 579)
                    {
                        switch (masterProductLineIncludeID)
                        {
                            case 574:
                            case 575:
                                name = "AGXst 325";
                                break;
                            case 576:
                            case 577:
                                name = "AGXst 245";
                                break;
                            case 578:
                            case 579:
                                name = "AGXst 165";
                                break;
                        }
                    }
                    // Reached for DenverOrDuluthFirmware whether or not the rename applied, so an
                    // ID outside 574 to 579 keeps its name.
                    break;
                case ModifiedNaming.SoundLens1Firmware:
                case ModifiedNaming.SoundLens2Firmware:
                    // Every caller shown uses the default catalogID of -1, so this check always
                    // sees -1.
                    if (!catalogID.UseIICinProductSelectionName())
                    {
                        // SoundLens1 and SoundLens2 pick different key suffixes, but the switch
                        // below forces the SoundLens1 suffix for five listed IDs. For example, ID
                        // 609 under SoundLens2 gives "PC_MASTERPRODUCTLINE_609_SOUNDLENS", while
                        // ID 700 under SoundLens2 gives "PC_MASTERPRODUCTLINE_700_SOUNDLENS2".
                        var soundlensPCStringFormat = modifiedNaming == ModifiedNaming.SoundLens1Firmware ?
                                                          "PC_MASTERPRODUCTLINE_{0}_SOUNDLENS" :
                                                          "PC_MASTERPRODUCTLINE_{0}_SOUNDLENS2";

                        // SL1 MPL IDs.  1.6.13
                        switch (masterProductLineIncludeID)
                        {
                            case 607: //  Bluetooth Custom
                            case 609: //  Bluetooth CIC
                            case 611: //  Bluetooth In-the-Canal
                            case 613: //  Bluetooth In-the-Ear
                            case 615: //  Bluetooth Receiver-in-Canal
                                soundlensPCStringFormat = "PC_MASTERPRODUCTLINE_{0}_SOUNDLENS";
                                break;
                        }

                        // A missing translation falls back to the name passed in, so an unmapped
                        // ID keeps its catalog name.
                        return PCTranslator.GetString(string.Format(CultureInfo.InvariantCulture, 
                                   soundlensPCStringFormat,
                                   masterProductLineIncludeID.ToString(CultureInfo.InvariantCulture)))
                                   ?? name;
                    }

                    // Reached when the catalog check returns true; the name passed in is then
                    // returned without any SoundLens key lookup.
                    break;
            }
            return name;
        }

        [Obsolete("Use GetMasterProductLineName(int productLineIncludeID, IFirmwareConfiguration fwConfig, int" +
            " style) passing in FWConfig", false)]
        public static string GetMasterProductLineName(int masterProductLineIncludeID, int style)
        {
            return GetMasterProductLineName(masterProductLineIncludeID, new Version(0, 0, 0, 0), style);
        }

        private static string GetMasterProductLineName_internal(int masterProductLineIncludeID, int style)
        {
            // The cache key uses the ID before the marketing redirect plus the style. For example,
            // 608 with style 34 gives "608_34", which stores the text looked up for 657.
            var key = masterProductLineIncludeID + "_" + style;

            // The whole miss path runs under the lock, so two threads cannot both reach the Add
            // for one key; StringDictionary.Add throws on a duplicate key.
            lock (m_masterProductLineName_Lock)
            {
                if (!m_masterProductLineName.ContainsKey(key))
                {
                    // The redirect only changes which translation key is read. The cache key keeps
                    // the original ID, so 608 and 657 with style 34 become two entries holding the
                    // same text.
                    int masterProductLineID = RedirectMasterProductLineIDForMarketing(masterProductLineIncludeID, style);
                    string masterProductLineIDKey = masterProductLineID.ToString(CultureInfo.InvariantCulture);
                    // Only a null result counts as missing; any other string, including an empty
                    // one, goes through the abbreviation cut below.
                    string name = PCTranslator.GetString("PC_MASTERPRODUCTLINE_" + masterProductLineIDKey);
                    // A missing translation still gets cached, so the bracketed unknown text is
                    // returned until the cache is cleared.
                    if (name == null)
                    {
                        // Wraps the unknown-catalog translation in square brackets. No ID appears
                        // in the text, so every unmapped ID shows the same string.
                        name = string.Format(CultureInfo.CurrentCulture, "[{0}]",
                            AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_UnknownCatalog));
                    }
                    else
                    {
                        // remove circuit feature text like ERD, CSA, PPA or EFA and the space before it
                        var generalCircuitFeatureString = PCTranslator.GetString("PC_CIRCUITFEATURE_ABBREVIATION_4");
                        // Truncates at the last case-insensitive match of the general circuit
                        // feature abbreviation, compared in the current culture, and trims
                        // trailing spaces. For example, "Brand 312 ERD" becomes "Brand 312". This
                        // relies on PC_CIRCUITFEATURE_ABBREVIATION_4 resolving to a non-null
                        // string, since ToLower is called on it directly.
                        var circuitFeatureStart = name.ToLower(CultureInfo.CurrentCulture)
                                                      .LastIndexOf(generalCircuitFeatureString.ToLower(
                                                                       CultureInfo.CurrentCulture));
                        // -1 means the abbreviation does not occur, and the translated name is
                        // kept whole. A match at index 0 leaves an empty string after the cut.
                        if (circuitFeatureStart != -1)
                        {
                            name = name.Substring(0, circuitFeatureStart);
                            name = name.TrimEnd();
                        }
                    }
                    m_masterProductLineName.Add(key, name);
                }
                return m_masterProductLineName[key];
            }
        }

        /// <summary>
        /// Maps a master product line ID to its marketing variant for the RIC 312 rechargeable
        /// style (34) and non-rechargeable style (35). Any other style or ID is returned unchanged.
        /// </summary>
        private static int RedirectMasterProductLineIDForMarketing(int masterProductLineIncludeID, int style)
        {
            var modifiedMasterProductLineIncludeID = masterProductLineIncludeID;
            // Only the exact style values 34 and 35 redirect. The output IDs 657 to 661 and 914 to
            // 918 are not themselves inputs, so redirecting an already redirected ID returns it
            // unchanged. MasterProductLineNameFromProductLineIncludeId depends on this, because it
            // redirects once and GetMasterProductLineName_internal redirects again.
            if (style == 34) // RIC 312 Rechargeable Style
            {
                switch (masterProductLineIncludeID)
                {
                    case 608: // Open 312
                        modifiedMasterProductLineIncludeID = 657; // Open 312 R
                        break;
                    case 610: // Custom 312
                        modifiedMasterProductLineIncludeID = 658; // Custom 312 R
                        break;
                    case 612: // CIC 312
                        modifiedMasterProductLineIncludeID = 659; // CIC 312 R
                        break;
                    case 614: // ITC 312
                        modifiedMasterProductLineIncludeID = 660; // ITC 312 R
                        break;
                    case 616: // ITE 312
                        modifiedMasterProductLineIncludeID = 661; // ITE 312 R
                        break;
                }
            }
            // A second if rather than else if; a style cannot be both 34 and 35, so at most one
            // switch changes the ID.
            if (style == 35) // RIC 312 Non-Rechargeable Style
            {
                switch (masterProductLineIncludeID)
                {
                    case 858: // Open 312
                        modifiedMasterProductLineIncludeID = 914; // Open 312 t
                        break;
                    case 859: // Custom 312
                        modifiedMasterProductLineIncludeID = 915; // Custom 312 t
                        break;
                    case 860: // CIC 312
                        modifiedMasterProductLineIncludeID = 916; // CIC 312 t
                        break;
                    case 861: // ITC 312
                        modifiedMasterProductLineIncludeID = 917; // ITC 312 t
                        break;
                    case 862: // ITE 312
                        modifiedMasterProductLineIncludeID = 918; // ITE 312 t
                        break;
                }
            }
            return modifiedMasterProductLineIncludeID;
        }

        /// <summary>
        /// Error-level obsolete, so any call fails to compile. It forwards with neither firmware
        /// data nor version, which the shared method treats as version 0.0.0.0.
        /// </summary>
        [Obsolete("Use GetMasterProductLineName_FromProductLineIncludeID(int productLineIncludeID,"
            + " IFirmwareConfiguration fwConfig, Style style) passing in fwConfig and style", true)]
        public static string GetMasterProductLineName_FromProductLineIncludeID(int productLineIncludeID)
        {
            return MasterProductLineNameFromProductLineIncludeId(productLineIncludeID, null, null,
                (int) Style.Unknown);
        }

        [Obsolete("Use GetMasterProductLineName_FromProductLineIncludeID(int productLineIncludeID,"
            + " IFirmwareConfiguration fwConfig, Style style) passing in style", true)]
        public static string GetMasterProductLineName_FromProductLineIncludeID(int productLineIncludeID,
            IFirmwareConfiguration fwConfig)
        {
            return MasterProductLineNameFromProductLineIncludeId(productLineIncludeID, fwConfig, null,
                (int) Style.Unknown);
        }

        [Obsolete("Use GetMasterProductLineName_FromProductLineIncludeID(int productLineIncludeID,"
            + " Version versionInfo, Style style) passing in style", true)]
        public static string GetMasterProductLineName_FromProductLineIncludeID(int productLineIncludeID,
            Version versionInfo)
        {
            return MasterProductLineNameFromProductLineIncludeId(productLineIncludeID, null, versionInfo,
               (int) Style.Unknown);
        }

        /// <summary>
        /// Preferred overload when a firmware configuration is known. The configuration's ToString
        /// text becomes part of the cache key, so configurations with the same text share one
        /// cached name.
        /// </summary>
        public static string GetMasterProductLineName_FromProductLineIncludeID(int productLineIncludeID,
            IFirmwareConfiguration fwConfig, Style style)
        {
            return MasterProductLineNameFromProductLineIncludeId(productLineIncludeID, fwConfig, null, (int) style);
        }

        public static string GetMasterProductLineName_FromProductLineIncludeID(int productLineIncludeID,
            Version versionInfo, Style style)
        {
            return MasterProductLineNameFromProductLineIncludeId(productLineIncludeID, null, versionInfo, (int) style);
        }

        public static string GetMasterProductLineName_FromProductLineIncludeID(int productLineIncludeID, Style style)
        {
            return MasterProductLineNameFromProductLineIncludeId(productLineIncludeID, null, null, (int) style);
        }

        /// <summary>
        /// Resolves exactly as the Style.Unknown overload does and builds the same cache key, so
        /// both share one entry; no earmold-specific rule applies in this path.
        /// </summary>
        public static string GetMasterEarmoldProductLineName_FromProductLineIncludeID(int productLineIncludeID)
        {
            return MasterProductLineNameFromProductLineIncludeId(productLineIncludeID, null, null,
                (int) Style.Unknown);
        }

        /// <summary>
        /// Override with firmware config and device version info and style all in one. This 
        /// should be the most commonly used method soon (milanP2).
        /// </summary>
        private static string MasterProductLineNameFromProductLineIncludeId(int productLineIncludeID,
            IFirmwareConfiguration fwConfig, Version version, int style)
        {
            var key = productLineIncludeID.ToString(CultureInfo.InvariantCulture);
            if (fwConfig != null)
            {
                key += fwConfig.ToString();
            }
            if (version != null)
            {
                key += version.ToString();
            }
            key += "_" + style.ToString(CultureInfo.InvariantCulture);

            // The lock is held through the DB read and the nested master-name lookup. Other users
            // of this cache, including the design group and product family lookups, wait until it
            // is released.
            lock (m_productLineIncludeName_Lock)
            {
                // When the target audience contains the group string, the cache is bypassed. The
                // DB lookup and translation run on every call, and the result is returned without
                // being stored, so the Add below never runs for that audience.
                if (!m_productLineIncludeName.ContainsKey(key)
                    || TranslationManager.TargetAudience.Contains("Prinovan Group"))
                {
                    // If the reader returns no row, the ID stays 0 and the name resolves through
                    // the unknown-catalog path.
                    int masterProductLineIncludeID = 0;
                    // A new data object is created on each miss. The using block disposes the
                    // reader even when GetInt32 throws.
                    var amd = (IAudiologyNamingData) new AudiologyDataFactory().Create("IAudiologyNamingData");
                    using (
                        IDataReader reader =
                            amd.LookupMasterProductLineForProductLineInclude(productLineIncludeID))
                    {
                        // Only the first column of the first row is used; any further rows are
                        // ignored.
                        if (reader.Read())
                        {
                            masterProductLineIncludeID = reader.GetInt32(0);
                        }
                    }

                    // P2Kiev variety of events (like "RIC" header table and CATALOG.MPL group retirement) 
                    // Used to need the IE designation for RIC 312 or RIC 312 R. Now DB set
                    masterProductLineIncludeID = RedirectMasterProductLineIDForMarketing(masterProductLineIncludeID, style);

                    var returnValue = string.Empty;
                    // The firmware configuration wins when both are given. The version is then
                    // part of the key but plays no part in the name.
                    if (fwConfig != null)
                    {
                        returnValue = GetMasterProductLineName(masterProductLineIncludeID, fwConfig, style);
                    }
                    else if (version != null)
                    {
                        returnValue = GetMasterProductLineName(masterProductLineIncludeID, version, style);
                    }
                    else
                    {
                        // Same fallback as GetMasterProductLineName(int, int): InsertPhone gets
                        // SoundLens2Firmware, and other styles get no rename.
                        returnValue = GetMasterProductLineName(masterProductLineIncludeID, new Version(0, 0, 0, 0),
                            style);
                    }

                    if (!TranslationManager.TargetAudience.Contains("Prinovan Group"))
                    {
                        m_productLineIncludeName.Add(key, returnValue);
                    }
                    else
                    {
                        return returnValue;
                    }
                }
                return m_productLineIncludeName[key];
            }
        }

        /// <summary>
        /// Caches the redirected master product line ID per product line include and style. A
        /// missing DB row caches 0.
        /// </summary>
        private static int MasterProductLineIdFromProductLineIncludeId(int productLineIncludeID, int style)
        {
            var key = productLineIncludeID.ToString(CultureInfo.InvariantCulture);
            key += "_" + style.ToString(CultureInfo.InvariantCulture);

            // Starts at 0, so a missing DB row caches 0. Because 0 is in none of the ID lists,
            // every Supports check then returns false for that product line include.
            var masterProductLineIncludeID = 0;
            lock (m_productLineIncludeId_Lock)
            {
                if (!m_productLineIncludeId.ContainsKey(key))
                {
                    var amd = (IAudiologyNamingData) new AudiologyDataFactory().Create("IAudiologyNamingData");
                    using (IDataReader reader =
                        amd.LookupMasterProductLineForProductLineInclude(productLineIncludeID))
                    {
                        if (reader.Read())
                        {
                            masterProductLineIncludeID = reader.GetInt32(0);
                        }
                    }
                   // P2Kiev variety of events (like "RIC" header table and CATALOG.MPL group retirement) 
                   // Used to need the IE designation for RIC 312 or RIC 312 R. Now DB set
                    masterProductLineIncludeID = RedirectMasterProductLineIDForMarketing(masterProductLineIncludeID, style);

                    // Add runs inside the lock right after the miss check, so no second thread can
                    // add the same key; Dictionary.Add would throw on a duplicate.
                    m_productLineIncludeId.Add(key, masterProductLineIncludeID);
                }
                return m_productLineIncludeId[key];
            }
        }


        public static string GetUntranslatedCatalogNameForProductLineInclude(int productLineIncludeID)
        {
            // Neither this method nor the catalog-ID method below is cached, and the fallback is a
            // fixed English literal, not a translation.
            var returnValue = "Unknown Catalog";

            var amd = (IAudiologyNamingData) new AudiologyDataFactory().Create("IAudiologyNamingData");
            using (IDataReader reader = amd.LookupUntranslatedCatalogNameForProductLineInclude(productLineIncludeID))
            {
                if (reader.Read())
                {
                    returnValue = reader.GetString(0);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Same shape as the product-line-include variant, keyed by catalog ID instead.
        /// </summary>
        public static string GetUntranslatedCatalogNameForCatalogID(int catalogID)
        {
            var returnValue = "Unknown Catalog";

            var amd = (IAudiologyNamingData) new AudiologyDataFactory().Create("IAudiologyNamingData");
            using (IDataReader reader = amd.LookupUntranslatedCatalogNameForCatalogID(catalogID))
            {
                if (reader.Read())
                {
                    returnValue = reader.GetString(0);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Obsolete as an error. For InsertPhone it calls the three-argument style overload with
        /// product line and package 0, then adds the fit depth. Any other style goes to the
        /// single-argument GetStyleName, which ignores fit depth.
        /// </summary>
        [Obsolete("Use GetStyleNameForProductLineAndCircuitFeaturePackage(int styleID, int fitDepthID," +
            " int productLineIncludeID) passing in productLineIncludeID", true)]
        public static string GetStyleName(int styleID, int fitDepthID)
        {
            // InsertPhone names get the fit depth appended after a space, for example "<style> 2".
            if (styleID == (int) Style.InsertPhone)
            {
                return string.Format(CultureInfo.CurrentCulture, "{0} {1}",
                    GetStyleNameForProductLineAndCircuitFeaturePackage(styleID, 0,
                        0), GetFitDepth(fitDepthID));
            }
            return GetStyleName(styleID);
        }

        [Obsolete("Use GetStyleNameForProductLineAndCircuitFeaturePackage(int styleID, int fitDepthID," +
            " int productLineIncludeID, int circuitFeaturePackageID)", true)]
        public static string GetStyleNameForProductLine(int styleID, int fitDepthID, int productLineIncludeID)
        {
            if (styleID == (int) Style.InsertPhone)
            {
                return string.Format(CultureInfo.CurrentCulture, "{0} {1}",
                    GetStyleNameForProductLineAndCircuitFeaturePackage(styleID, productLineIncludeID, 0),
                    GetFitDepth(fitDepthID));
            }
            return GetStyleNameForProductLineAndCircuitFeaturePackage(styleID, productLineIncludeID, 0);
        }

        /// <summary>
        /// The nested call passes three ints, so overload resolution picks the three-argument
        /// method, which has no InsertPhone branch and does not recurse. For example, InsertPhone
        /// with fit depth 7 gives "&lt;style&gt; A".
        /// </summary>
        public static string GetStyleNameForProductLineAndCircuitFeaturePackage(int styleID, int fitDepthID,
            int productLineIncludeID, int circuitFeaturePackageID)
        {
            if (styleID == (int) Style.InsertPhone)
            {
                return string.Format(CultureInfo.CurrentCulture, "{0} {1}",
                    GetStyleNameForProductLineAndCircuitFeaturePackage(styleID, productLineIncludeID,
                        circuitFeaturePackageID), GetFitDepth(fitDepthID));
            }
            return GetStyleNameForProductLineAndCircuitFeaturePackage(styleID, productLineIncludeID,
                circuitFeaturePackageID);
        }

        /// <summary>
        /// Only 1 and 2 map to digits; every other depth, including 0, shows "A".
        /// </summary>
        private static string GetFitDepth(int fitDepthID)
        {
            switch (fitDepthID)
            {
                case 1:
                    return "1";
                case 2:
                    return "2";
                default:
                    return "A";
            }
        }

        /// <summary>
        /// Ignores product line and package, so a RIC style never gets a suffix here.
        /// </summary>
        [Obsolete("Use GetStyleNameForProductLineAndCircuitFeaturePackage(int styleID," +
            " int productLineIncludeID, int circuitFeaturePackageID) passing in productLineIncludeID" +
            " and circuitFeaturePackage", true)]
        public static string GetStyleName(int styleID)
        {
            // A missing translation yields the bracketed unknown-style text instead of null.
            string returnValue = (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture)));
            if (returnValue == null)
            {
                return string.Format(CultureInfo.CurrentCulture, "[{0}]",
                    AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_UnknownStyle));
            }
            return returnValue;
        }

        [Obsolete("Use GetStyleNameForProductLineAndCircuitFeaturePackage(int styleID, int"
            + " productLineIncludeID, int circuitFeaturePackageID)", true)]
        public static string GetStyleNameForProductLine(int styleID, int productLineIncludeID)
        {
            // Only the micro-T suffix is tried here, with CircuitFeaturePackage.Unknown as the
            // package.
            string returnValue = (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture)));
            if (styleID == (int) Style.RIC && SupportsMicroRic312t(productLineIncludeID, (int)CircuitFeaturePackage.Unknown))
            {
                returnValue =
                    (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture) + "_microT"));
            }
            if (returnValue == null)
            {
                return string.Format(CultureInfo.CurrentCulture, "[{0}]",
                    AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_UnknownStyle));
            }
            return returnValue;
        }

        /// <summary>
        /// The base key is "PC_STYLE_&lt;id&gt;". For RIC, a matching check replaces it with the
        /// "_microT", "_T" or "_R" key. If that suffixed key has no translation, the result is the
        /// unknown-style text even when the plain key had one.
        /// </summary>
        public static string GetStyleNameForProductLineAndCircuitFeaturePackage(int styleID, int productLineIncludeID, int circuitFeaturePackageID)
        {
            string returnValue = (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture)));
            // The first Supports check fills the ID cache for this product line include under the
            // RIC style, so the later checks reuse that entry without another DB read.
            if (styleID == (int) Style.RIC)
            {
                // Order matters. The micro-T and T checks cover the same ID set and differ only by
                // the Streaming package, so for those IDs exactly one applies. The rechargeable
                // check is reached only when neither does.
                if (SupportsMicroRic312t(productLineIncludeID, circuitFeaturePackageID))
                {
                    returnValue =
                        (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture) + "_microT"));
                }
                else if (SupportsRic312t(productLineIncludeID, circuitFeaturePackageID))
                {
                    returnValue =
                        (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture) + "_T"));
                }
                else if (SupportsRicRechargeable(productLineIncludeID, circuitFeaturePackageID))
                {
                    returnValue =
                        (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture) + "_R"));
                }
            }
            if (returnValue == null)
            {
                return string.Format(CultureInfo.CurrentCulture, "[{0}]",
                    AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_UnknownStyle));
            }
            return returnValue;
        }

        [Obsolete("Use GetStyleNameForMasterProductLineAndCircuitFeaturePackage(int styleID, int"
            + " masterProductLineIncludeID, int circuitFeaturePackageID)", true)]
        public static string GetStyleNameForMasterProductLine(int styleID, int masterProductLineIncludeID)
        {
            string returnValue = (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture)));
            if (styleID == (int) Style.RIC
                && SupportsMicroRic312tFromMPL(masterProductLineIncludeID, (int)CircuitFeaturePackage.Unknown))
            {
                returnValue =
                    (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture) + "_microT"));
            }
            if (returnValue == null)
            {
                return string.Format(CultureInfo.CurrentCulture, "[{0}]",
                    AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_UnknownStyle));
            }
            return returnValue;
        }

        /// <summary>
        /// True only for the two families checked; every other family gives false.
        /// </summary>
        public static bool SupportsMicroRic312FromProductFamily(ProductFamily family)
        {
            if (family.IsGorillaProductFamily()
                || family.IsIndriProductFamily())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Master-ID counterpart of the product-line method above. It has no rechargeable branch,
        /// so RIC resolves to the micro-T, T or plain key only, and no DB lookup happens because
        /// the master ID is given directly.
        /// </summary>
        public static string GetStyleNameForMasterProductLineAndCircuitFeaturePackage(int styleID, int masterProductLineIncludeID, int circuitFeaturePackageID)
        {
            string returnValue = (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture)));
            if (styleID == (int) Style.RIC)
            {
                if (SupportsMicroRic312tFromMPL(masterProductLineIncludeID, circuitFeaturePackageID))
                {
                    returnValue =
                        (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture) + "_microT"));
                }
                else if (SupportsRic312tFromMPL(masterProductLineIncludeID, circuitFeaturePackageID))
                {
                    returnValue =
                        (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture) + "_T"));
                }
            }
            if (returnValue == null)
            {
                return string.Format(CultureInfo.CurrentCulture, "[{0}]",
                    AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_UnknownStyle));
            }
            return returnValue;
        }

        /// <summary>
        /// Resolves through the RIC style, so the redirect for styles 34 and 35 never applies here.
        /// </summary>
        public static bool SupportsMicroRic312(int productLineIncludeID)
        {
            return SupportsMicroRic312FromMPL(MasterProductLineIdFromProductLineIncludeId(productLineIncludeID,
                (int) Style.RIC));
        }

        /// <summary>
        /// True only for IDs 653, 654, 655, 742 and 743.
        /// </summary>
        public static bool SupportsMicroRic312FromMPL(int masterProductLineIncludeID)
        {
            if (masterProductLineIncludeID == 653 || masterProductLineIncludeID == 654
                || masterProductLineIncludeID == 655 ||
                masterProductLineIncludeID == 742 || masterProductLineIncludeID == 743)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the master ID through the cached product-line-include mapping with the RIC
        /// style, then checks it against the 919 to 923 list.
        /// </summary>
        public static bool SupportsRicRechargeable(int productLineIncludeID, int circuitFeaturePackage)
        {
            return SupportsRicRechargeableFromMPL(
                MasterProductLineIdFromProductLineIncludeId(productLineIncludeID, (int) Style.RIC),
                circuitFeaturePackage);
        }

        /// <summary>
        /// Same lookup as SupportsRicRechargeable, then the micro-T list with its Streaming guard.
        /// For example, a product line that maps to 850 is true for any package except Streaming.
        /// </summary>
        public static bool SupportsMicroRic312t(int productLineIncludeID, int circuitFeaturePackage)
        {
            return SupportsMicroRic312tFromMPL(
                MasterProductLineIdFromProductLineIncludeId(productLineIncludeID, (int) Style.RIC),
                circuitFeaturePackage);
        }

        /// <summary>
        /// Complement of SupportsMicroRic312t on the same list: a product line that maps to 850 is
        /// true only with the Streaming package. A product line that maps to 0 from a missing row
        /// is false for both.
        /// </summary>
        public static bool SupportsRic312t(int productLineIncludeID, int circuitFeaturePackage)
        {
            return SupportsRic312tFromMPL(
                MasterProductLineIdFromProductLineIncludeId(productLineIncludeID, (int) Style.RIC),
                circuitFeaturePackage);
        }

        /// <summary>
        /// True only for IDs 919 through 923; the package argument is not used.
        /// </summary>
        public static bool SupportsRicRechargeableFromMPL(int masterProductLineIncludeID, int circuitFeaturePackage)
        {
            if (masterProductLineIncludeID == 919 || masterProductLineIncludeID == 920
                || masterProductLineIncludeID == 921 || masterProductLineIncludeID == 922 ||
                masterProductLineIncludeID == 923)
            {
                return true;
            }
            return false;
        }

        public static bool SupportsMicroRic312tFromMPL(int masterProductLineIncludeID, int circuitFeaturePackage)
        {
            // A Streaming package never counts as micro-T. The same IDs count as T only when the
            // package is Streaming; see SupportsRic312tFromMPL.
            if (circuitFeaturePackage == (int) CircuitFeaturePackage.Streaming)
            {
                return false;
            }

            // Twenty IDs: 836, 849 through 857 and 904 through 913. SupportsRic312tFromMPL repeats
            // this list, and the two lists must stay identical so that each ID falls into exactly
            // one of the two checks for any package.
            if (masterProductLineIncludeID == 836 || masterProductLineIncludeID == 849 ||
                masterProductLineIncludeID == 850 ||
                masterProductLineIncludeID == 851 || masterProductLineIncludeID == 852 ||
                masterProductLineIncludeID == 853 ||
                masterProductLineIncludeID == 854 || masterProductLineIncludeID == 855 ||
                masterProductLineIncludeID == 856 || masterProductLineIncludeID == 857 ||
                masterProductLineIncludeID == 904 || masterProductLineIncludeID == 905 || masterProductLineIncludeID == 906 ||
                masterProductLineIncludeID == 907 || masterProductLineIncludeID == 908 || masterProductLineIncludeID == 909 ||
                masterProductLineIncludeID == 910 || masterProductLineIncludeID == 911 || masterProductLineIncludeID == 912 ||
                masterProductLineIncludeID == 913)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for a Streaming package on the same ID list that SupportsMicroRic312tFromMPL
        /// accepts for non-Streaming packages.
        /// </summary>
        public static bool SupportsRic312tFromMPL(int masterProductLineIncludeID, int circuitFeaturePackage)
        {
            if (circuitFeaturePackage == (int) CircuitFeaturePackage.Streaming)
            {
                // Same twenty IDs as the micro-T list.
                if (masterProductLineIncludeID == 836 || masterProductLineIncludeID == 849
                    || masterProductLineIncludeID == 850
                    || masterProductLineIncludeID == 851 || masterProductLineIncludeID == 852 ||
                    masterProductLineIncludeID == 853
                    || masterProductLineIncludeID == 854 || masterProductLineIncludeID == 855 ||
                    masterProductLineIncludeID == 856 || masterProductLineIncludeID == 857
                    || masterProductLineIncludeID == 904 || masterProductLineIncludeID == 905 ||
                    masterProductLineIncludeID == 906
                    || masterProductLineIncludeID == 907 || masterProductLineIncludeID == 908 ||
                    masterProductLineIncludeID == 909
                    || masterProductLineIncludeID == 910 || masterProductLineIncludeID == 911 ||
                    masterProductLineIncludeID == 912 || masterProductLineIncludeID == 913)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the plain style key only, with no product line or package suffix.
        /// </summary>
        public static string GetStyleNameExcludeNumber(int styleID)
        {
            string style = (PCTranslator.GetString("PC_STYLE_" + styleID.ToString(CultureInfo.InvariantCulture)));
            if (style == null)
            {
                return string.Format(CultureInfo.CurrentCulture, "[{0}]",
                    AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_UnknownStyle));
            }
            // Cuts the style name before its first digit. If a space sits directly before that
            // digit, the cut is at the first space in the string. For example, "RIC 312" gives
            // "RIC", while "micro RIC 312" gives "micro RIC " with a trailing space, because the
            // first space is at index 5 and the digit at 10. A name with no digit, or one starting
            // with a digit, comes back whole.
            int firstNumberPos = style.IndexOfAny(new[] {'1', '2', '3', '4', '5', '6', '7', '8', '9', '0'});
            if (firstNumberPos > 0)
            {
                if (style.IndexOf(' ') == firstNumberPos - 1)
                {
                    return style.Substring(0, (style.IndexOf(' ')));
                }
                return style.Substring(0, firstNumberPos);
            }
            return style;
        }

        /// <summary>
        /// Fills a translated format with the master product line name, style name and package
        /// description, passed in that order, each from its own lookup. The master name uses no
        /// firmware data, so it resolves as version 0.0.0.0.
        /// </summary>
        public static string GetProductLineInclude_Style_CircuitFeaturePackage(int productLineIncludeID,
            int styleID, int circuitFeaturePackageID)
        {
            // TrimEnd removes trailing whitespace left when the package description is empty.
            return string.Format(CultureInfo.CurrentCulture,
                AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage),
                GetMasterProductLineName_FromProductLineIncludeID(productLineIncludeID, (Style)styleID),
                GetStyleNameForProductLineAndCircuitFeaturePackage(styleID, productLineIncludeID,
                    circuitFeaturePackageID),
                GetCircuitFeaturePackageDescription(circuitFeaturePackageID)).TrimEnd();
        }

        /// <summary>
        /// Differs from the overload above only in passing the firmware configuration to the master
        /// name. A null configuration builds the same cache key and gives the same result as that
        /// overload.
        /// </summary>
        public static string GetProductLineInclude_Style_CircuitFeaturePackage(int productLineIncludeID,
            IFirmwareConfiguration fwConfig, int styleID, int circuitFeaturePackageID)
        {
            return string.Format(CultureInfo.CurrentCulture,
                AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage),
                GetMasterProductLineName_FromProductLineIncludeID(productLineIncludeID, fwConfig, (Style)styleID),
                GetStyleNameForProductLineAndCircuitFeaturePackage(styleID, productLineIncludeID,
                    circuitFeaturePackageID),
                GetCircuitFeaturePackageDescription(circuitFeaturePackageID)).TrimEnd();
        }

        [Obsolete("Use GetMasterProductLine_Style_CircuitFeaturePackage(int productLineIncludeID," 
            + " IFirmwareConfiguration fwConfig, int style, int circuitFeaturePackageID) passing in fwConfig", true)]
        public static string GetMasterProductLine_Style_CircuitFeaturePackage(int masterProductLineIncludeID,
            int styleID, int circuitFeaturePackageID)
        {
            return string.Format(CultureInfo.CurrentCulture,
                AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage),
                GetMasterProductLineName(masterProductLineIncludeID, styleID),
                GetStyleNameForMasterProductLineAndCircuitFeaturePackage(styleID, masterProductLineIncludeID,
                    circuitFeaturePackageID),
                GetCircuitFeaturePackageDescription(circuitFeaturePackageID)).TrimEnd();
        }

        /// <summary>
        /// Takes a master ID, not a product line include ID, so no DB lookup maps it first. The
        /// name goes through the cached base name and the firmware-configuration rename, and the
        /// style uses the master-ID checks.
        /// </summary>
        public static string GetMasterProductLine_Style_CircuitFeaturePackage(int masterProductLineIncludeID, Zenrovio.Dormerex.Audiology.Definition.IFirmwareConfiguration fwConfig, int styleID, int circuitFeaturePackageID)
        {
            return string.Format(CultureInfo.CurrentCulture,
                                 AudiologyTranslator.GetString(
                                     AudiologyStringKeys.
                                         Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage),
                                 GetMasterProductLineName(masterProductLineIncludeID, fwConfig, styleID),
                                 GetStyleNameForMasterProductLineAndCircuitFeaturePackage(styleID, masterProductLineIncludeID,
                                     circuitFeaturePackageID),
                                 GetCircuitFeaturePackageDescription( circuitFeaturePackageID)).TrimEnd();
        }

        /// <summary>
        /// Unpacks the product line include, style and package IDs from the config and formats them
        /// without firmware data.
        /// </summary>
        public static string GetProductLine_Style_CircuitFeaturePackage(AudiologyInstrumentConfig audiologyInstrumentConfig)
        {
            return
                GetProductLineInclude_Style_CircuitFeaturePackage(audiologyInstrumentConfig.ProductLineIncludeID,
                    audiologyInstrumentConfig.StyleID, audiologyInstrumentConfig.CircuitFeaturePackageID);
        }

        public static string GetProductLine_Style_CircuitFeaturePackage(IAudiologyIdentityMda audiologyIdentity)
        {
            // Only the AudiologyIdentityMdaV1 implementation is accepted; any other type throws
            // InvalidCastException.
            var id = (AudiologyIdentityMdaV1) audiologyIdentity;
            // The identity's ProductLineId is passed as the product line include ID.
            return
                GetProductLineInclude_Style_CircuitFeaturePackage(id.ProductLineId, id.StyleId, id.CircuitFeaturePackageId);
        }

        /// <summary>
        /// Holds the description lock across the miss check and the fill. A second thread asking
        /// for the same package waits and then hits the cache instead of filling it again, which
        /// would throw on StringDictionary.Add. The fill re-enters this lock on the same thread,
        /// which Monitor allows.
        /// </summary>
        public static string GetCircuitFeaturePackageDescription(int circuitFeaturePackageID)
        {
            var key = circuitFeaturePackageID.ToString(CultureInfo.InvariantCulture);
            lock (m_circuitFeaturePackageDescriptions_Lock)
            {
                // On a miss, all five caches are filled at once, so the other getters for the same
                // package then hit their caches.
                if (!m_circuitFeaturePackageDescriptions.ContainsKey(key))
                {
                    CacheAllStringsForCircuitFeaturePackageID(circuitFeaturePackageID);
                }
                return m_circuitFeaturePackageDescriptions[key];
            }
        }

        /// <summary>
        /// Takes the description lock before its own, in the same order as the other three
        /// full-text getters. The value is an empty string unless the package has feature 4 or 13.
        /// If the fill throws, no cache is written and the exception reaches the caller.
        /// </summary>
        public static string GetTextMemory(int circuitFeaturePackageID)
        {
            var key = circuitFeaturePackageID.ToString(CultureInfo.InvariantCulture);
            lock (m_circuitFeaturePackageDescriptions_Lock)
            lock (m_memoryFullTextStrings_Lock)
            {
                if (!m_memoryFullTextStrings.ContainsKey(key))
                {
                    CacheAllStringsForCircuitFeaturePackageID(circuitFeaturePackageID);
                }
                return m_memoryFullTextStrings[key];
            }
        }

        /// <summary>
        /// Returns an empty string for a package with no feature from the directional group: 1, 2,
        /// 8, 9, 10, 11 or 86.
        /// </summary>
        public static string GetTextDirectional(int circuitFeaturePackageID)
        {
            var key = circuitFeaturePackageID.ToString(CultureInfo.InvariantCulture);
            lock (m_circuitFeaturePackageDescriptions_Lock)
            lock (m_directionalFullText_Lock)
            {
                if (!m_directionalFullText.ContainsKey(key))
                {
                    CacheAllStringsForCircuitFeaturePackageID(circuitFeaturePackageID);
                }
                return m_directionalFullText[key];
            }
        }

        /// <summary>
        /// Returns an empty string when the package has none of features 5, 6, 7 or 12.
        /// </summary>
        public static string GetTextTelephoneOrCoil(int circuitFeaturePackageID)
        {
            var key = circuitFeaturePackageID.ToString(CultureInfo.InvariantCulture);
            lock (m_circuitFeaturePackageDescriptions_Lock)
            lock (m_coilFullText_Lock)
            {
                if (!m_coilFullText.ContainsKey(key))
                {
                    CacheAllStringsForCircuitFeaturePackageID(circuitFeaturePackageID);
                }
                return m_coilFullText[key];
            }
        }

        /// <summary>
        /// Returns an empty string when the package has none of features 3, 87, 89, 91, 92, 94 or
        /// 95.
        /// </summary>
        public static string GetTextVolumeControl(int circuitFeaturePackageID)
        {
            var key = circuitFeaturePackageID.ToString(CultureInfo.InvariantCulture);
            lock (m_circuitFeaturePackageDescriptions_Lock)
            lock (m_VCFullText_Lock)
            {
                if (!m_VCFullText.ContainsKey(key))
                {
                    CacheAllStringsForCircuitFeaturePackageID(circuitFeaturePackageID);
                }
                return m_VCFullText[key];
            }
        }

        /// <summary>
        /// Fills all five package caches for one ID from a single DB read. Each feature group keeps
        /// only the last matching row's text, because later rows overwrite earlier ones in the same
        /// group.
        /// </summary>
        private static void CacheAllStringsForCircuitFeaturePackageID(int circuitFeaturePackageID)
        {
            var key = circuitFeaturePackageID.ToString(CultureInfo.InvariantCulture);
            // Each abbreviation holds one group's short text, with a trailing space when it is
            // non-empty. Groups with no feature stay empty and add nothing to the joined
            // description.
            var abbreviation1 = "";
            var abbreviation2 = "";
            var abbreviation3 = "";
            var abbreviation4 = "";
            // The Full suffixes do not follow the abbreviation numbers. Full1 goes to the
            // directional cache, Full2 to memory, Full3 to coil and Full4 to volume control. Full4
            // is set by the abbreviation2 group, and Full2 by the abbreviation4 group.
            var abbreviationFull1 = "";
            var abbreviationFull2 = "";
            var abbreviationFull3 = "";
            var abbreviationFull4 = "";
            // A new data object per fill. The reader is disposed when the loop ends or when a case
            // throws.
            var amd = (IAudiologyNamingData) new AudiologyDataFactory().Create("IAudiologyNamingData");
            // Stays -1 only when the reader returns no rows. That selects the unknown-package text
            // below, and the four full-text entries remain empty strings.
            int circuitFeatureID = -1;
            using (IDataReader reader = amd.LookupCircuitFeaturesForOnePackage(circuitFeaturePackageID))
            {
                while (reader.Read())
                {
                    circuitFeatureID = reader.GetInt32(0);
                    // For example, rows 8 then 4 set abbreviation1 from key
                    // PC_CIRCUITFEATURE_ABBREVIATION_8 plus a space and abbreviationFull1 to the
                    // BWDO text. They then set abbreviation4 from key _4 plus a space and
                    // abbreviationFull2 to the memories text.
                    switch (circuitFeatureID)
                    {
                        case 1:
                        case 2:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 86:
                            abbreviation1 =
                                PCTranslator.GetString("PC_CIRCUITFEATURE_ABBREVIATION_" +
                                                circuitFeatureID.ToString(CultureInfo.InvariantCulture));
                            // A missing translation becomes a visible placeholder so the gap shows
                            // up in the UI. A non-empty translation gets a trailing space so the
                            // parts can be joined by the format string.
                            if (abbreviation1 == null)
                            {
                                abbreviation1 = "<Missing CircuitFeature " +
                                                circuitFeatureID.ToString(CultureInfo.InvariantCulture) +
                                                " translation> ";
                            }
                            else if (abbreviation1.Length > 0)
                            {
                                abbreviation1 += " ";
                            }

                            // Only 8, 9 and 11 have a full directional translation; 1, 2, 10 and
                            // 86 take the placeholder branch.
                            if (circuitFeatureID == 8)
                            {
                                abbreviationFull1 = AudiologyTranslator.GetString(
                                    AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage_Directional_BWDO);
                            }
                            else if (circuitFeatureID == 9)
                            {
                                abbreviationFull1 = AudiologyTranslator.GetString(
                                    AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage_Directional_DualEarDirectional);
                            }
                            else if (circuitFeatureID == 11)
                            {
                                abbreviationFull1 = AudiologyTranslator.GetString(
                                    AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage_Directional_DirectionalPlus);
                            }
                            else
                            {
                                // Formats the feature ID through the Style enum, so the text shows
                                // whatever Style name or number that value has.
                                abbreviationFull1 = string.Format(
                                    CultureInfo.InvariantCulture,
                                    "<Missing translation for CircuitFeatures.{0}.",
                                    (Style) circuitFeatureID);
                            }
                            break;

                        case 3:
                        case 87:
                        case 89:
                        case 91:
                        case 92:
                        case 94:
                        case 95:
                            abbreviation2 =
                                PCTranslator.GetString("PC_CIRCUITFEATURE_ABBREVIATION_" +
                                                circuitFeatureID.ToString(CultureInfo.InvariantCulture));
                            if (abbreviation2 == null)
                            {
                                abbreviation2 = "<Missing CircuitFeature " +
                                                circuitFeatureID.ToString(CultureInfo.InvariantCulture) +
                                                " translation> ";
                            }
                            else if (abbreviation2.Length > 0)
                            {
                                abbreviation2 += " ";
                            }

                            // Feature 3 is the only ID in this group that reaches the generic
                            // volume control text; 89, 92 and 94 share one text.
                            if (circuitFeatureID == 87)
                            {
                                abbreviationFull4 = AudiologyTranslator.GetString(
                                    AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage_VolumeControl_Numbers);
                            }
                            else if (circuitFeatureID == 89 || circuitFeatureID == 92 || circuitFeatureID == 94)
                            {
                                abbreviationFull4 = AudiologyTranslator.GetString(
                                    AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage_VolumeControl_2and3pt5pt7detents);
                            }
                            else if (circuitFeatureID == 91)
                            {
                                abbreviationFull4 = AudiologyTranslator.GetString(
                                    AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage_VolumeControl_1andextendedsteps);
                            }
                            else if (circuitFeatureID == 95)
                            {
                                abbreviationFull4 = AudiologyTranslator.GetString(
                                    AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage_VolumeControl_Extendedsteps);
                            }
                            else
                            {
                                abbreviationFull4 = AudiologyTranslator.GetString(
                                    AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage_VolumeControl);
                            }
                            break;

                        case 5:
                        case 6:
                        case 7:
                        case 12:
                            abbreviation3 =
                                PCTranslator.GetString("PC_CIRCUITFEATURE_ABBREVIATION_" +
                                                circuitFeatureID.ToString(CultureInfo.InvariantCulture));
                            if (abbreviation3 == null)
                            {
                                abbreviation3 = "<Missing CircuitFeature " +
                                                circuitFeatureID.ToString(CultureInfo.InvariantCulture) +
                                                " translation> ";
                            }
                            else if (abbreviation3.Length > 0)
                            {
                                abbreviation3 += " ";
                            }

                            // Feature 7 selects the adaptive telecoil text; 5, 6 and 12 share the
                            // plain telephone coil text.
                            if (circuitFeatureID == 7)
                            {
                                abbreviationFull3 = AudiologyTranslator.GetString(
                                    AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage_AdaptiveTelecoil);
                            }
                            else
                            {
                                abbreviationFull3 = AudiologyTranslator.GetString(
                                    AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage_TelephoneCoil);
                            }
                            break;

                        case 4:
                        case 13:
                            abbreviation4 =
                                PCTranslator.GetString("PC_CIRCUITFEATURE_ABBREVIATION_" +
                                                circuitFeatureID.ToString(CultureInfo.InvariantCulture));
                            if (abbreviation4 == null)
                            {
                                abbreviation4 = "<Missing CircuitFeature " +
                                                circuitFeatureID.ToString(CultureInfo.InvariantCulture) +
                                                " translation> ";
                            }
                            else if (abbreviation4.Length > 0)
                            {
                                abbreviation4 += " ";
                            }
                            // Both 4 and 13 set the same memories text, so only their
                            // abbreviations differ.
                            abbreviationFull2 = AudiologyTranslator.GetString(
                                AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage_Memories_Full);
                            break;

                        // Feature 90 is accepted but contributes no text.
                        case 90:
                            break;

                        // An unlisted feature ID throws before anything is cached, so every later
                        // call for this package retries the DB read and throws again.
                        default:
                            throw new AudiologyException(
                                "The GetCircuitFeaturePackageDescription function does not know how to handle the CircuitFeature with ID " +
                                circuitFeatureID.ToString(CultureInfo.InvariantCulture) + ".");
                    }
                }
            }
            string returnValue;
            // If every row was feature 90, the ID is 90, not -1, and the format runs with four
            // empty strings.
            if (circuitFeatureID == -1)
            {
                returnValue = string.Format(CultureInfo.CurrentCulture, "[{0}]",
                    AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_UnknownCircuitFeaturePackage));
            }
            else
            {
                // Joins the four abbreviations in group order. TrimEnd drops the trailing space
                // left by the last non-empty part.
                returnValue = string.Format(CultureInfo.CurrentCulture,
                    AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_ProductLineInclude_Style_CircuitFeaturePackage_CFs),
                    abbreviation1, abbreviation2, abbreviation3, abbreviation4);
                returnValue = returnValue.TrimEnd();
            }
            // Each cache is written under its own lock. The calling getter already holds the
            // description lock, and its own lock, while this runs.
            lock (m_circuitFeaturePackageDescriptions_Lock)
            {
                // The full texts are stored even when empty, so the getters' ContainsKey checks
                // hit and a package without those features is not read from the DB again.
                m_circuitFeaturePackageDescriptions.Add(key, returnValue);
            }
            lock (m_memoryFullTextStrings_Lock)
            {
                m_memoryFullTextStrings.Add(key, abbreviationFull2);
            }
            lock (m_directionalFullText_Lock)
            {
                m_directionalFullText.Add(key, abbreviationFull1);
            }
            lock (m_coilFullText_Lock)
            {
                m_coilFullText.Add(key, abbreviationFull3);
            }
            lock (m_VCFullText_Lock)
            {
                m_VCFullText.Add(key, abbreviationFull4);
            }
        }

        /// <summary>
        /// Builds the lookup key below and translates it. The environment enum enters the key by
        /// its integer value, not its name.
        /// </summary>
        public static string GetEnviromentName(MemoryEnvironment environment, string suffix, string productFamilyString = null)
        {
            return AudiologyTranslator.GetString(GetEnviromentNameLookupString(environment, suffix, productFamilyString));
        }

        public static string GetEnviromentNameLookupString(MemoryEnvironment environment, string suffix, string productFamilyString = null)
        {
            // For example, environment 3, family "X" and suffix "_Name" give
            // "Audiology_Instrument_Environment_3X_Name". A null or empty family adds nothing.
            return "Audiology_Instrument_Environment_" + ((int) environment).ToString(CultureInfo.InvariantCulture) + 
                (string.IsNullOrEmpty(productFamilyString) ? string.Empty : productFamilyString ) + suffix;
        }

        public static string GetDesignGroupName(int designGroupID)
        {
            var key = designGroupID.ToString(CultureInfo.InvariantCulture);
            // Shares the product-line-name cache with the plain ID as key.
            // ClearMasterProductLineNameCache therefore clears these entries too. A missing row
            // caches an empty string.
            lock (m_productLineIncludeName_Lock)
            {
                if (!m_productLineIncludeName.ContainsKey(key))
                {
                    // Uses the first column of the first row. The empty default makes a missing
                    // row and an empty name in the DB look the same to callers.
                    var returnValue = string.Empty;
                    var amd = (IAudiologyNamingData) new AudiologyDataFactory().Create("IAudiologyNamingData");
                    using (IDataReader reader = amd.LookupDesignGroupName(designGroupID))
                    {
                        if (reader.Read())
                        {
                            returnValue = reader.GetString(0);
                        }
                    }

                    m_productLineIncludeName.Add(key, returnValue);
                }
                return m_productLineIncludeName[key];
            }
        }

        public static string GetProductFamilyName(int productFamilyID)
        {
            var key = "ProductFamily_" + productFamilyID.ToString(CultureInfo.InvariantCulture);
            // Uses the same shared cache as GetDesignGroupName, with a prefixed key; a missing row
            // caches an empty string.
            lock (m_productLineIncludeName_Lock)
            {
                if (!m_productLineIncludeName.ContainsKey(key))
                {
                    var returnValue = string.Empty;
                    var amd = (IAudiologyNamingData) new AudiologyDataFactory().Create("IAudiologyNamingData");
                    using (IDataReader reader = amd.LookupProductFamilyName(productFamilyID))
                    {
                        if (reader.Read())
                        {
                            returnValue = reader.GetString(0);
                        }
                    }

                    m_productLineIncludeName.Add(key, returnValue);
                }
                return m_productLineIncludeName[key];
            }
        }

        /// <summary>
        /// Error-level obsolete, so calls fail to compile, and the body always throws
        /// NotSupportedException.
        /// </summary>
        [Obsolete("Starting in Kiev, we no longer support the Power Rating of an instrument.  " +
            "See Alex Morgan if this is a problem.  If you are reading this in the Milan program, delete this method.", true)]
        public static string GetPowerRating(AudiologyInstrumentConfig config)
        {
            throw new NotSupportedException();
        }
         #region Menu Table methods

         /// <summary>
         /// Not cached; every call queries the DB. Duplicates and row order are kept as the reader
         /// returns them.
         /// </summary>
         public static IList<int> GetCircuitFeatureIDs(int circuitFeaturePackageID)
         {
             var extracted = new List<int>();
             var amd = (IAudiologyNamingData) new AudiologyDataFactory().Create("IAudiologyNamingData");
             using (IDataReader reader = amd.LookupCircuitFeaturesForOnePackage(circuitFeaturePackageID))
             {
                 while (reader.Read())
                 {
                     // Reads the same first column as CacheAllStringsForCircuitFeaturePackageID
                     // but without its switch, so feature IDs that method rejects are returned
                     // here without error.
                     extracted.Add(reader.GetInt32(0));
                 }
             }
             return extracted;
         }
        #endregion

        private static ModifiedNaming GetModifiedNaming(Version versionInfo, int style)
        {
            if (versionInfo != null)
            {
                // This version match is tested before the InsertPhone checks, so version 2.1.21
                // wins even for InsertPhone.
                if (versionInfo.Major == 2 && versionInfo.Minor == 1 && versionInfo.Build == 21)
                {
                    return ModifiedNaming.DenverOrDuluthFirmware;
                }
                // For example, InsertPhone with 1.6.13 gives SoundLens1Firmware, InsertPhone with
                // 1.6.14 gives SoundLens2Firmware, and a non-InsertPhone style with 1.6.13 gives
                // None.
                if (style == (int) Style.InsertPhone && versionInfo.Major == 1 && versionInfo.Minor == 6 &&
                    versionInfo.Build == 13)
                {
                    return ModifiedNaming.SoundLens1Firmware;
                }
                if (style == (int) Style.InsertPhone)
                {
                    return ModifiedNaming.SoundLens2Firmware;
                }
            }
            return ModifiedNaming.None;
        }

        /// <summary>
        /// Checks run in the same order as the Version overload, but the first test comes from
        /// IsDenverOrDuluthFirmware on the configuration rather than from version numbers. A null
        /// configuration gives None.
        /// </summary>
        private static ModifiedNaming GetModifiedNaming(IFirmwareConfiguration firmwareConfig, int style)
        {
            if (firmwareConfig != null)
            {
                if (firmwareConfig.IsDenverOrDuluthFirmware())
                {
                    return ModifiedNaming.DenverOrDuluthFirmware;
                }
                // Platform 5 with firmware 6 is the config-based counterpart of version 1.6.13
                // above.
                if (style == (int) Style.InsertPhone && firmwareConfig.PlatformID == 5 &&
                    firmwareConfig.FirmwareID == 6)
                {
                    return ModifiedNaming.SoundLens1Firmware;
                }
                // Any other InsertPhone configuration falls to SoundLens2Firmware, for example
                // platform 5 with firmware 7.
                if (style == (int) Style.InsertPhone)
                {
                    return ModifiedNaming.SoundLens2Firmware;
                }
            }
            return ModifiedNaming.None;
        }

        /// <summary>
        /// Selects which firmware-specific rename MasterProductLineName applies.
        /// </summary>
        private enum ModifiedNaming
        {
            /// <summary>
            /// None is the zero value, so a default ModifiedNaming means no rename.
            /// </summary>
            None = 0,
            DenverOrDuluthFirmware = 1,
            SoundLens1Firmware = 2,
            SoundLens2Firmware = 3,
        }
    }
}

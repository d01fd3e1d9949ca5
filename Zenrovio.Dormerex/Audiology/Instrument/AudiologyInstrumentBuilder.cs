using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Framework.Serialization;
using Zenrovio.Framework.Logging;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This builds the AudiologyInstrument objects.  It points to other AudiologyInstrumentBuilder classes which are specific to 
    /// each product family.
    /// 
    /// This one also manages getting into the Config File for the individual AudiologyInstrumentBuilders, so that it doesn't 
    /// have to be repeated inside each one.  It also provides other forms of BLL-type support for the AudiologyInstrument.
    /// </summary>
    public class AudiologyInstrumentBuilder
    {
        /// <summary>
        /// Cache the instrument builders in order to avoid the expensive operation of reading
        /// the AudiologyInstrument.config file for every instrument operation (create/deserialize/etc).
        /// </summary>
        private static readonly object _builderCache_Lock = new object();
        /// <summary>
        /// Keyed by product family ID; each value is the builder created from that family's config
        /// entry. Reads and writes happen only inside CreateInstrumentBuilder under
        /// _builderCache_Lock, and nothing removes entries, so a builder cached once is the one
        /// every later call for that family receives. Because the same object is shared, per-call
        /// settings such as UseParameterCaching are written onto an instance other callers also
        /// use.
        /// </summary>
        private static Dictionary<int, IInstrumentBuilder> _builderCache = new Dictionary<int, IInstrumentBuilder>();

        /// <summary>
        /// Sometimes the UI (DI) layers need to just have the instrument started with the selected circuit feature package, 
        /// from which they can excise the identity.  This function helps them to do that.
        /// </summary>
        /// <remarks>
        /// This will be in memory.
        /// </remarks>
        public static IAudiologyInstrument CreateInstrument(AudiologyInstrumentConfig audiologyInstrumentConfig, Zenrovio.Framework.FirmwareDefinitionType firmwareDefinitionType)
        {
            // None means no firmware definition is wanted. The call then goes to the overload
            // taking an IFirmwareConfiguration, because a null literal cannot bind to the enum
            // parameter, and with null there that overload uses the builder's config-only
            // CreateInstrument. Any other value, whichever it is, takes the firmware-data path,
            // and the specific value is not passed on.
            if (firmwareDefinitionType == Zenrovio.Framework.FirmwareDefinitionType.None)
            {
                return CreateInstrument(audiologyInstrumentConfig, null);
            }
            return CreateInstrumentWithFirmwareData(audiologyInstrumentConfig);
        }

        /// <summary>
        /// Sometimes the UI (DI) layers need to just have the instrument started with just the product family, 
        /// from which they can excise the identity.  This function helps them to do that.
        /// </summary>
        /// <remarks>
        /// This will be in memory.
        /// </remarks>
        public static IAudiologyInstrument CreateInstrumentWithFirmwareData(AudiologyInstrumentConfig audiologyInstrumentConfig)
        {
            // The builder is resolved from ProductFamilyID alone, so a config without a matching
            // AudiologyInstrument.config entry throws UnrecognizedCircuitException here. Unlike
            // the other creation paths, no UseParameterCaching value is written, so the shared
            // builder keeps whatever the last caller set.
            IInstrumentBuilder instrumentBuilder = CreateInstrumentBuilder(audiologyInstrumentConfig.ProductFamilyID);
            return instrumentBuilder.CreateInstrumentWithFirmwareData(audiologyInstrumentConfig);
        }

        /// <summary>
        /// Creates an instrument.
        /// </summary>
        /// <remarks>
        /// This will be in memory.
        /// </remarks>
        public static IAudiologyInstrument CreateInstrument(AudiologyInstrumentConfig audiologyInstrumentConfig, IFirmwareConfiguration firmwareConfig = null, bool keepMemoryDataSynced = true)
        {
            // Resolving the builder first means an unknown family fails before any instrument work
            // starts; the same cached builder is returned for every call with this family.
            IInstrumentBuilder builder = CreateInstrumentBuilder(audiologyInstrumentConfig.ProductFamilyID);

            // Only builders that also implement ICachingInstrumentBuilder have the switch; for
            // other builders keepMemoryDataSynced has no effect. The flag is inverted: keeping
            // memory data synced (the default, true) turns parameter caching off, and passing
            // false turns it on. The value stays on the cached builder after this call returns.
            ICachingInstrumentBuilder cachingBuilder = builder as ICachingInstrumentBuilder;
            if (cachingBuilder != null)
            {
                cachingBuilder.UseParameterCaching = !keepMemoryDataSynced;
            }
            IAudiologyInstrument instrument;

            // A null firmwareConfig selects the builder's single-argument CreateInstrument, which
            // is also where the FirmwareDefinitionType.None overload ends up; any non-null
            // configuration goes to the two-argument form unchanged.
            if (firmwareConfig == null)  // For backward compatibility.
            {
                instrument = builder.CreateInstrument(audiologyInstrumentConfig);
            }
            else // The normal case.
            {
                instrument = builder.CreateInstrument(audiologyInstrumentConfig, firmwareConfig);
            }
            return instrument;
        }

        /// <summary>
        /// Builds an instrument around an object obtained by reading a device. The config is first
        /// turned into an identity object, and both are then handed, with the read object, to the
        /// builder's CreateInstrumentFromRead through CreateInstrumentWithInnerInstrument, which
        /// also applies the keepMemoryDataSynced switch.
        /// </summary>
        public static IAudiologyInstrument CreateInstrumentFromRead(AudiologyInstrumentConfig audiologyInstrumentConfig, object innerInstrument, bool keepMemoryDataSynced = true)
        {
            // Throws AudiologyException when the config has no product family, before any builder
            // is looked up; the identity class (V1, V2 or V3) follows what the config reports it
            // supports.
            IAudiologyIdentityMda identityMDA = AudiologyInstrumentBuilder.ConvertAudiologyInstrumentConfigToAudiologyInstrumentIdentity(audiologyInstrumentConfig);

            return AudiologyInstrumentBuilder.CreateInstrumentWithInnerInstrument(identityMDA, audiologyInstrumentConfig, innerInstrument, keepMemoryDataSynced);
        }

        /// <summary>
        /// Creates an instrument from identity and fitting objects rather than from a config. The
        /// config derived here carries the fitting object's RIC receiver type when that object is
        /// an IFittingMdaV1, and it is this config that selects the builder, so the identity's
        /// ProductFamilyId decides which product-specific builder runs.
        /// </summary>
        public static IAudiologyInstrument CreateInstrument(IAudiologyIdentityMda identity, IFittingMda fittingMda, IFirmwareConfiguration firmwareConfig, bool keepMemoryDataSynced = true)
        {
            AudiologyInstrumentConfig audiologyInstrumentConfig = AudiologyInstrumentBuilder.ConvertAudiologyInstrumentIdentityToAudiologyInstrumentConfig(identity, fittingMda);

            IInstrumentBuilder builder = CreateInstrumentBuilder(audiologyInstrumentConfig.ProductFamilyID);

            ICachingInstrumentBuilder cachingBuilder = builder as ICachingInstrumentBuilder;
            if (cachingBuilder != null)
            {
                cachingBuilder.UseParameterCaching = !keepMemoryDataSynced;
            }
            // The builder receives identity, fitting object, derived config and firmware together.
            // Afterwards the identity object passed in is attached to the instrument, which
            // requires the builder's result to derive from AudiologyInstrumentBase; otherwise the
            // cast throws InvalidCastException.
            IAudiologyInstrument audiologyInstrument = builder.CreateInstrument(identity, fittingMda, audiologyInstrumentConfig, firmwareConfig);
            ((AudiologyInstrumentBase)audiologyInstrument).SetIdentityMDA(identity);

            return audiologyInstrument;
        }

        /// <summary>
        /// Creates an instrument from an identity alone. The derived config has no fitting data, so
        /// its RIC receiver type stays at the config's default, and the builder's config-only
        /// CreateInstrument is used.
        /// </summary>
        public static IAudiologyInstrument CreateInstrument(IAudiologyIdentityMda identity, bool keepMemoryDataSynced = true)
        {
            AudiologyInstrumentConfig audiologyInstrumentConfig = ConvertAudiologyInstrumentIdentityToAudiologyInstrumentConfig(identity);

            IInstrumentBuilder builder = CreateInstrumentBuilder(audiologyInstrumentConfig.ProductFamilyID);

            ICachingInstrumentBuilder cachingBuilder = builder as ICachingInstrumentBuilder;
            if (cachingBuilder != null)
            {
                cachingBuilder.UseParameterCaching = !keepMemoryDataSynced;
            }
            // The caller's own identity object, not one rebuilt from the config, is what the
            // instrument holds once SetIdentityMDA runs.
            IAudiologyInstrument audiologyInstrument = builder.CreateInstrument(audiologyInstrumentConfig);
            ((AudiologyInstrumentBase)audiologyInstrument).SetIdentityMDA(identity);

            return audiologyInstrument;
        }

        /// <summary>
        /// Read-back counterpart of the identity-based CreateInstrument. Here the given identity
        /// goes to the builder unchanged, together with the config derived from it. The
        /// config-based overload above instead builds a new identity from a config.
        /// </summary>
        public static IAudiologyInstrument CreateInstrumentFromRead(IAudiologyIdentityMda identity, object innerInstrument, bool keepMemoryDataSynced = true)
        { 
            AudiologyInstrumentConfig audiologyInstrumentConfig = ConvertAudiologyInstrumentIdentityToAudiologyInstrumentConfig(identity);

            return AudiologyInstrumentBuilder.CreateInstrumentWithInnerInstrument(identity, audiologyInstrumentConfig, innerInstrument, keepMemoryDataSynced);
        }

        /// <summary>
        /// Reports whether the receiver gain of a device can be changed. A null identity gives
        /// false. Otherwise the identity is read through IAudiologyIdentityMdaV1, so it must
        /// implement that interface or the cast throws.
        /// </summary>
        public static bool SupportsReceiverGainChange(IAudiologyIdentityMda identity)
        {
            bool value = false;

            if (identity != null)
            {
                int pfId = ((IAudiologyIdentityMdaV1)identity).ProductFamilyId;
                Style style = (Style)((IAudiologyIdentityMdaV1)identity).StyleId;
                ProductFamily pf = (ProductFamily)pfId;
                ProductFamilyGroup pfg = pf.GetProductFamilyGroup();

                // Four families qualify outright regardless of style. For every other family,
                // group and style decide together: only a PureCic or Spirit group device with
                // style RICRD qualifies, so for example a Spirit device of any other style gets
                // false.
                switch (pf)
                {
                    case ProductFamily.Fusion2Kep:
                    case ProductFamily.PureCa:
                    case ProductFamily.PureInterCa:
                    case ProductFamily.PureRic:
                        value = true;
                        break;
                    default:
                        if (((pfg == ProductFamilyGroup.PureCic) || (pfg == ProductFamilyGroup.Spirit)) && (style == Style.RICRD))
                        {
                            value = true;
                        }
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// Obtain a list of RIC Receiver Matrices that are available for the device, given the passed parameters.
        /// </summary>
        /// <param name="productFamily">The product family of the device</param>
        /// <param name="style">The style of the device</param>
        /// <param name="circuitFeaturePackage">Used to figure out how many output matrices are available</param>
        /// <param name="inspireCatalogID">The catalog ID used by Inspire to look up if a matrix is supported</param>
        /// <param name="instrumentCatalogID">Optional. The catalog ID for Super Product Selection Mode / Special Purpose Manual. -1 means it's not used.</param>
        /// <param name="currentMatrixInAid">The matrix currently in the device.</param>
        /// <param name="currentRcvrTypeInAid">The receiver type currently in the device -- this is really useful for Special Purpose Manual units, which have "same as RIC" in their configuration.  A value of "Unknown" indicates "Use whatever is already there".</param>
        /// <returns></returns>
        public static Dictionary<RICReceiverMatrix, bool> GetAvailableRICMatrices(ProductFamily productFamily, Style style, CircuitFeaturePackageID circuitFeaturePackage, int inspireCatalogID, Matrix currentMatrixInAid, RICReceiverTypeEnum currentRcvrTypeInAid = RICReceiverTypeEnum.Unknown, int instrumentCatalogID = -1)
        {
            // For Spirit-group families, rows with a gain of exactly 71 are dropped below; for all
            // other groups every row is kept, whatever its gain.
            bool validateLowGain = (productFamily.GetProductFamilyGroup() == ProductFamilyGroup.Spirit);
            Dictionary<RICReceiverMatrix, bool> matrices = new Dictionary<RICReceiverMatrix, bool>();
            // The data object is created by name through AudiologyDataFactory, and the cast means
            // the factory must return an IProductSelectionData for that name.
            IProductSelectionData dbClass = (IProductSelectionData)new AudiologyDataFactory().Create("IProductSelectionData");
            // call the correct method telling it to return all matrices regardless of the product group
            DataTable dt = dbClass.GetMatricesByProduct((int)productFamily, (int)style, (int)circuitFeaturePackage, inspireCatalogID);

            // A second query runs only when the first returned no rows and the caller supplied an
            // instrumentCatalogID. With the default of -1, an empty first result leaves the list
            // empty apart from the current matrix handled below. When the first query returns
            // rows, instrumentCatalogID is never consulted.
            if (dt.Rows.Count == 0)
            {
                // sometimes if getting matrices for SSPM/SPM, the Inspire catalog doesn't really apply,
                // and we need the instrument catalog to get the matrices to show up.
                if (instrumentCatalogID != -1)
                {
                    dt = dbClass.GetMatricesByProduct((int)productFamily, (int)style, (int)circuitFeaturePackage, instrumentCatalogID);
                }
            }

            // Rows are taken in the order the query returns them, and the dictionary serves as an
            // ordered list: every value is true, and the key order is what InsertMatrix later
            // relies on when it places the current matrix by peak output.
            foreach (DataRow row in dt.Rows)
            {
                // PEAKOUTPUT and GAIN are converted with the invariant culture, so the result does
                // not depend on regional settings. A DBNull or non-numeric value in either column
                // makes Convert throw and ends the whole call. SLOPE is passed to the Matrix
                // constructor as the raw column object.
                int peakOutput = System.Convert.ToInt32(row["PEAKOUTPUT"], CultureInfo.InvariantCulture);
                int gain = System.Convert.ToInt32(row["GAIN"], CultureInfo.InvariantCulture);
                // hide matrices gain 71 if the gain is low for spirit style
                if (!validateLowGain || gain != 71)
                {
                    // Each kept row becomes a RICReceiverMatrix whose receiver type comes from
                    // SPECIFICATIONATTRIBUTE: DBNull gives RICRcvrUnknown, the value 1 gives
                    // RICRcvrHybrid and any other number gives RICRcvrStandard. Two rows with the
                    // same peak output can therefore still differ by receiver type.
                    RICReceiverMatrix ricReceiverMatrix = new RICReceiverMatrix(new Matrix(peakOutput, gain, row["SLOPE"]));

                    if (row["SPECIFICATIONATTRIBUTE"] is DBNull)
                    {
                        ricReceiverMatrix.RICRcvrType = RICReceiverTypeEnum.RICRcvrUnknown;
                    }
                    else if (System.Convert.ToInt32(row["SPECIFICATIONATTRIBUTE"], CultureInfo.InvariantCulture) == 1)   // this means it is a hybrid
                    {
                        ricReceiverMatrix.RICRcvrType = RICReceiverTypeEnum.RICRcvrHybrid;
                    }
                    else
                    {
                        ricReceiverMatrix.RICRcvrType = RICReceiverTypeEnum.RICRcvrStandard;
                    }

                    // Add throws ArgumentException if an equal key is already present, under
                    // whatever equality RICReceiverMatrix defines, so the query is expected not to
                    // return two rows that form equal matrices.
                    matrices.Add(ricReceiverMatrix, true);
                }
            }

            // if a current matrix in instrument is not present in the available list, we need to insert it. Sort the available list.
            if (currentMatrixInAid != null)
            {
                // The search stops at the first key that the == operator between RICReceiverMatrix
                // and Matrix reports as matching the current matrix. When one is found, the list
                // is returned exactly as the query built it.
                bool foundMatrix = false;
                foreach (RICReceiverMatrix rec in matrices.Keys)
                {
                    if (rec == currentMatrixInAid)
                    {
                        foundMatrix = true;
                        break;
                    }
                }

                if (!foundMatrix)
                {
                    // Only the RICRcvrUnknown value triggers deriving the receiver type from the
                    // matrix through Corrections.GetReceiverTypeFromMatrix; any other passed type
                    // is used as given when the matrix is inserted.
                    if (currentRcvrTypeInAid == RICReceiverTypeEnum.RICRcvrUnknown)  // means the "same as RIC" situation.
                    {
                        currentRcvrTypeInAid = Corrections.GetReceiverTypeFromMatrix(currentMatrixInAid);  // figure out from the matrix.
                    }
                    // InsertMatrix returns a new dictionary rather than changing this one, so the
                    // result must be assigned back; the current matrix ends up placed by peak
                    // output among the others.
                    matrices = InsertMatrix(matrices, currentMatrixInAid, currentRcvrTypeInAid);
                }
            }

            // The result is the filtered query rows with their receiver types, plus the current
            // matrix when it was missing from them.
            return matrices;
        }

        /// <summary>
        /// This function inserts a given matrix into the list of available matrices.  The "receiverTypeInAid" is there to help
        /// decide where to put 'matrix' in the list, since there may be two matrices with the same peak output but different
        /// receiver types.  Also, "receiverTypeInAid" is the method of knowing the receiver type when the SPM/SSPM is "same as RIC".
        /// </summary>
        /// <param name="matrices"></param>
        /// <param name="matrix"></param>
        /// <param name="receiverType"></param>
        /// <returns></returns>
        private static Dictionary<RICReceiverMatrix, bool> InsertMatrix(Dictionary<RICReceiverMatrix, bool> matrices, Matrix matrix, RICReceiverTypeEnum receiverType)
        {
            // Places the new entry before the first existing key whose Output is greater, so an
            // ascending-by-output list stays ascending. Example: existing outputs 110, 120, 130
            // and a new matrix of output 125 give 110, 120, 125, 130. An existing key with the
            // same output as the new one stays in front of it, because the test is strictly less
            // than.
            bool inserted = false;
            Dictionary<RICReceiverMatrix, bool> newList = new Dictionary<RICReceiverMatrix, bool>();

            // The new entry is built from the plain matrix and the receiver type chosen by the
            // caller, so it carries that type even though the matrix came from the device rather
            // than from the database.
            RICReceiverMatrix ricReceiverMatrix = new RICReceiverMatrix(matrix, receiverType);
            foreach (RICReceiverMatrix m in matrices.Keys)
            {
                if ((!inserted) && (matrix.Output < m.Output))
                {
                    newList.Add(ricReceiverMatrix, true);
                    inserted = true;
                }

                newList.Add(m, true);
            }

            // Equal counts mean the loop never found a larger output, so the new entry is appended
            // last. Example: existing outputs 110 and 120 with a new output of 140 give 110, 120,
            // 140; an empty input gives a one-entry list.
            if (matrices.Count == newList.Count)
            {
                newList.Add(ricReceiverMatrix, true);
            }

            return newList;
        }

        /// <summary>
        /// Obtain a list of matrices that are available for the device, given the passed parameters.
        /// </summary>
        /// <param name="productFamily"></param>
        /// <param name="style"></param>
        /// <param name="circuitFeaturePackage"></param>
        /// <param name="catalogID"></param>
        /// <param name="currentMatrixInAid"></param>
        /// <returns></returns>
        public static Dictionary<Matrix, bool> GetAvailableMatrices(ProductFamily productFamily, Style style, CircuitFeaturePackageID circuitFeaturePackage, int catalogID, Matrix currentMatrixInAid)
        {
            // Same Spirit rule as in GetAvailableRICMatrices: for that group, rows with gain 71
            // are skipped, and for other groups no row is filtered by gain.
            bool validateLowGain = (productFamily.GetProductFamilyGroup() == ProductFamilyGroup.Spirit);
            Dictionary<Matrix, bool> matrices = new Dictionary<Matrix, bool>();
            IProductSelectionData dbClass = (IProductSelectionData)new AudiologyDataFactory().Create("IProductSelectionData");
            // Unlike the RIC version there is no fallback query, so an empty result here leaves
            // only the current matrix, if one is given.
            DataTable dt = dbClass.GetMatricesByProduct((int)productFamily, (int)style, (int)circuitFeaturePackage, catalogID);

            foreach (DataRow row in dt.Rows)
            {
                int peakOutput = System.Convert.ToInt32(row["PEAKOUTPUT"], CultureInfo.InvariantCulture);
                int gain = System.Convert.ToInt32(row["GAIN"], CultureInfo.InvariantCulture);
                // hide matrices gain 71 if the gain is low for spirit style
                if (!validateLowGain || gain != 71)
                {
                    Matrix matrix = new Matrix(peakOutput, gain, row["SLOPE"]);

                    // this is a band-aid for the fact that the matrix catalog sometimes
                    // does not have the correct info.
                    if (catalogID == 20 || catalogID == 660)
                    {
                        if (productFamily == ProductFamily.RIC &&
                            ((peakOutput == 120 && gain == 60) || (peakOutput == 123 && gain == 60) || (peakOutput == 130 && gain == 70)))
                        {
                            // Drops three specific peak-output/gain pairs, and only when the
                            // catalog ID is 20 or 660 and the family is RIC at the same time. For
                            // example, a 120/60 row is kept for any other catalog or family.
                            continue;
                        }
                    }

                    // Matrix keys rely on Matrix's own equality, so two rows producing equal
                    // matrices would make Add throw.
                    matrices.Add(matrix, true);
                }
            }

            // if a current matrix in instrument is not present in the available list, we need to insert it. Sort the available list.
            if (currentMatrixInAid != null)
            {
                bool foundMatrix = false;
                foreach (Matrix m in matrices.Keys)
                {
                    // Matching uses ToString() output, so two matrices count as the same whenever
                    // their string forms agree, independent of how Matrix defines equality.
                    if (m.ToString() == currentMatrixInAid.ToString())
                    {
                        foundMatrix = true;
                        break;
                    }
                }

                if (!foundMatrix)
                {
                    bool addedMatrixInSortedOrder = false;
                    Dictionary<Matrix, bool> newList = new Dictionary<Matrix, bool>();
                    // Rebuilds the list with the current matrix placed before the first key of
                    // strictly greater Gain, so here the order is by gain rather than by output as
                    // in InsertMatrix. Example: gains 40, 50, 60 and a current gain of 55 give 40,
                    // 50, 55, 60.
                    foreach (Matrix m in matrices.Keys)
                    {
                        if (!addedMatrixInSortedOrder && currentMatrixInAid.Gain < m.Gain)
                        {
                            newList.Add(currentMatrixInAid, true);
                            addedMatrixInSortedOrder = true;
                        }

                        newList.Add(m, true);
                    }
                    // Equal counts mean no insertion happened inside the loop, because every
                    // existing gain was less than or equal to the current one, so the current
                    // matrix goes last; this also covers an empty list.
                    if (matrices.Count == newList.Count)
                    {
                        newList.Add(currentMatrixInAid, true);
                    }

                    // The rebuilt, gain-ordered dictionary replaces the original and is what the
                    // method returns.
                    matrices = newList;
                }
            }

            return matrices;
        }

        /// <summary>
        /// This function goes into the database, requests all of the circuit features in the package, and counts how
        /// many are needed.  
        /// </summary>
        /// <remarks>
        /// This function is only used when Iha Tool uses a Device Id rather than an NVR.
        /// </remarks>
        public static int GetNumberOfMemoriesFromConfig(AudiologyInstrumentConfig audConfig)
        {
            // Zero is the result when the package contains none of MultiMemory4 to MultiMemory7,
            // and that zero is cached like any other count.
            int numberOfMems = 0;

            // The whole lookup, including the database read on a miss, runs under one lock.
            // Concurrent callers for different packages therefore wait for each other, but the
            // same package is never queried twice. The dictionary is created on first use inside
            // the same lock.
            lock (_numberOfMemoriesForCircuitFeaturePackageIDs_Lock)
            {
                if (_numberOfMemoriesForCircuitFeaturePackageIDs == null)
                {
                    _numberOfMemoriesForCircuitFeaturePackageIDs = new Dictionary<int, int>();
                }

                // A hit returns the stored count without touching the database. Nothing in this
                // class removes entries, so a package's count is read from the database at most
                // once.
                if (_numberOfMemoriesForCircuitFeaturePackageIDs.ContainsKey(audConfig.CircuitFeaturePackageID))
                {   // we've been here before.
                    numberOfMems = _numberOfMemoriesForCircuitFeaturePackageIDs[audConfig.CircuitFeaturePackageID];
                }
                else
                {   // we must go into the database
                    // Create a list where the package definitions can be loaded
                    List<CircuitFeatures> featuresInCircuitFeaturePackage = new List<CircuitFeatures>();
                    // The data object is obtained by name and cast with as, and
                    // GetCircuitFeaturesByPackage is called on it directly, so the factory must
                    // return an ILassenInstrumentBuilderData for this name.
                    ILassenInstrumentBuilderData iLassenInstrumentBuilderData = new AudiologyDataFactory().Create("ILassenInstrumentBuilderData") as ILassenInstrumentBuilderData;
                    // Get the circuit features based on the selected circuit package id
                    using (IDataReader featureRows = iLassenInstrumentBuilderData.GetCircuitFeaturesByPackage(audConfig.CircuitFeaturePackageID))
                    {
                        try
                        {
                            // Column 0 of each row is read as the feature ID and cast to
                            // CircuitFeatures. The finally block closes the reader even if a row
                            // cannot be read, and the using block then disposes it.
                            while (featureRows.Read())
                            {
                                int featureIDFromCircuitFeaturePackage = featureRows.GetInt32(0);  // 0 is the colindex for 'FeatureID'
                                featuresInCircuitFeaturePackage.Add((CircuitFeatures)featureIDFromCircuitFeaturePackage);
                            }
                        }
                        finally
                        {
                            featureRows.Close();
                        }
                    }

                    // Determine the number of fitting "Slots" or "Memories" the product
                    // will support based on the circuit package composition.
                    if (featuresInCircuitFeaturePackage.Contains(CircuitFeatures.MultiMemory7))
                    {
                        // The checks run from MultiMemory7 downward, so the highest memory feature
                        // present decides: a package listing both MultiMemory5 and MultiMemory7
                        // gets 4, not 2. Each step down lowers the count by one, ending at 1 for
                        // MultiMemory4.
                        numberOfMems = 4;
                    }
                    else if (featuresInCircuitFeaturePackage.Contains(CircuitFeatures.MultiMemory6))
                    {
                        numberOfMems = 3;
                    }
                    else if (featuresInCircuitFeaturePackage.Contains(CircuitFeatures.MultiMemory5))
                    {
                        numberOfMems = 2;
                    }
                    else if (featuresInCircuitFeaturePackage.Contains(CircuitFeatures.MultiMemory4))
                    {
                        numberOfMems = 1;
                    }
                    // store it in the cache.
                    _numberOfMemoriesForCircuitFeaturePackageIDs.Add(audConfig.CircuitFeaturePackageID, numberOfMems);
                }

                return numberOfMems;
            }
        }

        /// <summary>
        /// This function checks if two devices are compatible for the purpose of a digital fitting, given that
        /// they're going to be fit "in sync" with each other.
        /// </summary>
        /// <param name="sessionIdentityMDA"></param>
        /// <param name="sessionFirmwareConfig"></param>
        /// <param name="identityMDA"></param>
        /// <param name="firmwareConfig"></param>
        /// <returns></returns>
        public static bool AreInstrumentsIdentical(IAudiologyIdentityMda sessionIdentityMDA, IFirmwareConfiguration sessionFirmwareConfig,
            IAudiologyIdentityMda identityMDA, IFirmwareConfiguration firmwareConfig)
        {
            // All four arguments must be non-null; a missing one gives false rather than an
            // exception. The questions are asked in a fixed direction: identityMDA and
            // firmwareConfig are each asked whether they are compatible with their session
            // counterparts, and both answers must be true.
            if ((sessionIdentityMDA != null) && (identityMDA != null) && (sessionFirmwareConfig != null) && (firmwareConfig != null)
                && identityMDA.IsIdentityCompatible(sessionIdentityMDA) && firmwareConfig.IsCompatibleWith(sessionFirmwareConfig))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A binaural Target contains two Rulesets, which contain two devices.  The Target must contain the information 
        /// as to what two devices the Target relates to.  There are criteria for what makes two devices binaurally compatible,
        /// and this function contains the implementation of that logic.
        /// </summary>
        /// <returns></returns>
        public static bool BinauralFittingCompatibility(IFirmwareConfiguration config1, IFirmwareConfiguration config2, out bool inst1NeedsUpgrade, out bool inst2NeedsUpgrade)
        {
            // Both upgrade flags start false. They are set only when the configurations are not
            // compatible for fitting together but IsCompatibleForFittingTogether reports through
            // isCompatibleWith that they are otherwise compatible.
            inst1NeedsUpgrade = false;
            inst2NeedsUpgrade = false;
            bool isBinauralCompatible = true;

            bool isCompatibleWith = false;
            if (!config1.IsCompatibleForFittingTogether(config2, out isCompatibleWith))
            {
                if (isCompatibleWith)
                {
                    // CompareTo decides which side gets the flag: a negative result flags
                    // instrument 1, a positive one flags instrument 2, and zero flags neither. For
                    // example, when config1 compares lower than config2, only inst1NeedsUpgrade
                    // becomes true. In every case the method still returns false.
                    inst1NeedsUpgrade = (config1.CompareTo(config2) < 0);
                    inst2NeedsUpgrade = (config1.CompareTo(config2) > 0);
                }

                isBinauralCompatible = false;
            }

            return isBinauralCompatible;
        }

        /// <summary>
        /// A binaural Target contains two Rulesets, which contain two devices.  The Target must contain the information 
        /// as to what two devices the Target relates to.  There are criteria for what makes two devices binaurally compatible,
        /// and this function contains the implementation of that logic.
        /// </summary>
        /// <returns>True if compatible, false otherwise. If false, failureReason will describe the incompatibility</returns>
        public static bool BinauralFittingCompatibility(
            AudiologyInstrumentConfig config1,
            AudiologyInstrumentConfig config2,
            out CompatibilityFailureReason failureReason,
            CrosBiCrosDeviceType crosDeviceType1 = CrosBiCrosDeviceType.NotCrosBiCros,
            CrosBiCrosDeviceType crosDeviceType2 = CrosBiCrosDeviceType.NotCrosBiCros,
            bool isSimulate = false)
        {
            // The tiers are compatible if they are equal, or if both are one of Classic / Premium / FuseII.
            Func<bool> tiersAreIncompatible = () =>
            {
                // Tier rule for the newer families: two tiers match when they are equal, or when
                // both are in the set Classic, Premium, FuseII. Example: Classic with Premium is
                // compatible, Classic with Plus is not. The lambda returns the negation, and
                // because it follows && in the condition below, it runs only when config1 belongs
                // to the family being tested.
                bool isCompatible = false;

                ProductTier config1Tier = ProductFamilyExtensions.Tier(config1.ProductFamily);
                ProductTier config2Tier = ProductFamilyExtensions.Tier(config2.ProductFamily);
                if (config1Tier == config2Tier)
                {
                    isCompatible = true;
                }
                else if ((config1Tier == ProductTier.Classic || config1Tier == ProductTier.Premium || config1Tier == ProductTier.FuseII))
                {
                    if ((config2Tier == ProductTier.Classic || config2Tier == ProductTier.Premium || config2Tier == ProductTier.FuseII))
                    {
                        isCompatible = true;
                    }
                }

                return !isCompatible;
            };

            //First we evaluate the product family group
            if (
                ((config1.ProductFamilyGroup == ProductFamilyGroup.Spirit) != (config2.ProductFamilyGroup == ProductFamilyGroup.Spirit))
                || (config1.Firmware !=  config2.Firmware)
                || ProductFamilyExtensions.IsOpalTwoProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsOpalTwoProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsOpalTwoProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsOpalTwoProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsTourWirelessProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsTourWirelessProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsTourWirelessProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsTourWirelessProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsTourWirelessProductFamily(config1.ProductFamily) && ProductFamilyExtensions.IsTourWirelessProductFamily(config2.ProductFamily) &&
                (
                    (ProductFamilyExtensions.IsTourWireless4ProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsTourWireless4ProductFamily(config2.ProductFamily)) ||
                    (ProductFamilyExtensions.IsTourWireless6ProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsTourWireless6ProductFamily(config2.ProductFamily))
                )
                || ProductFamilyExtensions.IsTopazFourProductFamily(config1.ProductFamily) &&  !ProductFamilyExtensions.IsTopazFourProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsTopazFourProductFamily(config2.ProductFamily) &&  !ProductFamilyExtensions.IsTopazFourProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsTopazFourMandarinProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsTopazFourMandarinProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsTopazFourMandarinProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsTopazFourMandarinProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsLynxProductFamily(config1.ProductFamily) &&       !ProductFamilyExtensions.IsLynxProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsLynxProductFamily(config2.ProductFamily) &&       !ProductFamilyExtensions.IsLynxProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsLemurProductFamily(config1.ProductFamily) &&     !ProductFamilyExtensions.IsLemurProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsLemurProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsLemurProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsLemurProductFamily(config1.ProductFamily) && ProductFamilyExtensions.IsLemurProductFamily(config2.ProductFamily) && config1.Style != config2.Style
                || ProductFamilyExtensions.IsGeckoProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsGeckoProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsGeckoProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsGeckoProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsGorillaProductFamily(config1.ProductFamily) && (IsConfigAnOpal1or2(config2)) 
                || ProductFamilyExtensions.IsGorillaProductFamily(config2.ProductFamily) && (IsConfigAnOpal1or2(config1))
                || ProductFamilyExtensions.IsHydraProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsHydraProductFamily(config2.ProductFamily)
                || !ProductFamilyExtensions.IsHydraProductFamily(config1.ProductFamily) && ProductFamilyExtensions.IsHydraProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsHumpbackProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsHumpbackProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsHumpbackProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsHumpbackProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsIbexProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsIbexProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsIbexProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsIbexProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsIbexMandarinProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsIbexMandarinProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsIbexMandarinProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsIbexMandarinProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsImpalaProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsImpalaProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsImpalaProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsImpalaProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsIndriProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsIndriProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsIndriProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsIndriProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsInchwormProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsInchwormProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsInchwormProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsInchwormProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsLeechProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsLeechProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsLeechProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsLeechProductFamily(config1.ProductFamily)
                ||
                   (
                       (ProductFamilyExtensions.IsIndriProductFamily(config1.ProductFamily) ||
                        ProductFamilyExtensions.IsInchwormProductFamily(config1.ProductFamily)
                        )
                        && 
                        (
                            ProductFamilyExtensions.Tier(config1.ProductFamily) == ProductTier.Plus ^
                            ProductFamilyExtensions.Tier(config2.ProductFamily) == ProductTier.Plus
                        ) 
                  )

                || ProductFamilyExtensions.IsJaguarProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsJaguarProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsJaguarProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsJaguarProductFamily(config1.ProductFamily)
                || 
                (
                      (ProductFamilyExtensions.IsJaguarProductFamily(config1.ProductFamily)) &&
                      (
                          (ProductFamilyExtensions.Tier(config1.ProductFamily) == ProductTier.Plus) ^
                          (ProductFamilyExtensions.Tier(config2.ProductFamily) == ProductTier.Plus)
                      )
                )

                || ProductFamilyExtensions.IsKoalaProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsKoalaProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsKoalaProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsKoalaProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsKoalaProductFamily(config1.ProductFamily) && tiersAreIncompatible()

                || ProductFamilyExtensions.IsKuduProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsKuduProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsKuduProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsKuduProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsKuduProductFamily(config1.ProductFamily) && tiersAreIncompatible()

                || ProductFamilyExtensions.IsLionProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsLionProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsLionProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsLionProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsLionProductFamily(config1.ProductFamily) && tiersAreIncompatible()

                || ProductFamilyExtensions.IsNarwhalProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsNarwhalProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsNarwhalProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsNarwhalProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsNarwhalProductFamily(config1.ProductFamily) && tiersAreIncompatible()

                || ProductFamilyExtensions.IsNewtProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsNewtProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsNewtProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsNewtProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsNewtProductFamily(config1.ProductFamily) && tiersAreIncompatible()

                || ProductFamilyExtensions.IsNightHawkProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsNightHawkProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsNightHawkProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsNightHawkProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsNightHawkProductFamily(config1.ProductFamily) && tiersAreIncompatible()

                || ProductFamilyExtensions.IsOtterProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsOtterProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsOtterProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsOtterProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsOtterProductFamily(config1.ProductFamily) && tiersAreIncompatible()

                || ProductFamilyExtensions.IsPigProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsPigProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsPigProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsPigProductFamily(config1.ProductFamily)
                || ProductFamilyExtensions.IsPigProductFamily(config1.ProductFamily) && tiersAreIncompatible())
            {
                // Any true clause above lands here. Most clauses fail a pair when exactly one side
                // is in a family set, so both sides must share the set or both be outside it;
                // Spirit membership and Firmware must also match. Extra rules apply inside some
                // sets: Lemur needs equal styles, Tour Wireless 4 and 6 are tested from config1's
                // side, Gorilla rejects Opal 1 or 2, Indri, Inchworm and Jaguar fail when only one
                // side is Plus tier, and Koala through Pig apply the tier lambda.
                failureReason = CompatibilityFailureReason.Incompatible;
                return false;
            }

            // For Version003 or Version004 firmware, the two circuit feature packages must also
            // pass CheckForSpecialCircuitFeaturePackageCompatibility. The earlier check already
            // demands equal Firmware values, so this applies when both sides carry the same one of
            // these two versions, and its failure has its own reason value.
            if ((config1.Firmware == Firmware.Version003 || config2.Firmware == Firmware.Version003 || config1.Firmware == Firmware.Version004 || config2.Firmware == Firmware.Version004) 
                    && !CommonFunctions.CheckForSpecialCircuitFeaturePackageCompatibility((CircuitFeaturePackageID)config1.CircuitFeaturePackageID, (CircuitFeaturePackageID)config2.CircuitFeaturePackageID))
            {
                failureReason = CompatibilityFailureReason.CircuitFeaturePackagesIncompatible;
                return false;
            }

            // PelvitixMedBone families must be on both sides or on neither. This check comes after
            // the package check, so a pair failing both reports
            // CircuitFeaturePackagesIncompatible.
            if (ProductFamilyExtensions.IsPelvitixMedBoneProductFamily(config1.ProductFamily) && !ProductFamilyExtensions.IsPelvitixMedBoneProductFamily(config2.ProductFamily)
                || ProductFamilyExtensions.IsPelvitixMedBoneProductFamily(config2.ProductFamily) && !ProductFamilyExtensions.IsPelvitixMedBoneProductFamily(config1.ProductFamily))
            {
                failureReason = CompatibilityFailureReason.Incompatible;
                return false;
            }

            // CROS rules run last and only for pairs that passed every family and package check.
            // Their reason becomes the result, and only NoFailure counts as compatible.
            failureReason = CheckCROSCompatibility(config1, config2, crosDeviceType1, crosDeviceType2, isSimulate);
            return failureReason == CompatibilityFailureReason.NoFailure;
        }

        private static CompatibilityFailureReason CheckCROSCompatibility(
            AudiologyInstrumentConfig a1,
            AudiologyInstrumentConfig a2,
            CrosBiCrosDeviceType crosDeviceType1,
            CrosBiCrosDeviceType crosDeviceType2,
            bool isSimulate)
        {
            // Without a Transmitter on either side, the pair is not treated as CROS and passes
            // with no further checks, whatever its families or styles.
            if ((crosDeviceType1 != CrosBiCrosDeviceType.Transmitter) && (crosDeviceType2 != CrosBiCrosDeviceType.Transmitter))
            {
                return CompatibilityFailureReason.NoFailure;
            }

            // With at least one Transmitter present, equal types can only mean two Transmitters,
            // which fails; a Transmitter paired with NotCrosBiCros or any other type continues.
            if (crosDeviceType1 == crosDeviceType2)
            {
                return CompatibilityFailureReason.CrosDevicesMustBeDifferent;
            }

            // Only the first config's family is compared with the nine allowed families, the same
            // nine that AllowCrosBiCros accepts; the second config's family is not checked here. A
            // first family outside the list gives Incompatible.
            ProductFamily pf = a1.ProductFamily;
            if (
                pf != ProductFamily.Family635
                &&
                pf != ProductFamily.Family636
                &&
                pf != ProductFamily.Family637
                &&
                pf != ProductFamily.Family875
                &&
                pf != ProductFamily.Family876
                &&
                pf != ProductFamily.Family877
                &&
                pf != ProductFamily.Family1000
                &&
                pf != ProductFamily.Family1001
                &&
                pf != ProductFamily.Family1002
                )
            {
                return CompatibilityFailureReason.Incompatible;
            }

            if (a1.Style != a2.Style)  //Cros and Bi CROS cannot use different styles for the end device.
            {
                return CompatibilityFailureReason.StylesMustBeTheSame;
            }

            // The styles already matched above, so this branch fails the pair whenever the shared
            // style converts to ProductType.Custom, and the reason value used for it is
            // StylesMustBeTheSame.
            if (isSimulate)
            {
                // For now we do not support CROS mode for custom products, since the options screens
                // do not know about CROS mode.  To avoid throwing an exception, do not allow selection
                // of a custom style device, since the only errors we get are for these custom devices
                if (a1.Style.ConvertToProductType() == ProductType.Custom || a2.Style.ConvertToProductType() == ProductType.Custom)
                {
                    return CompatibilityFailureReason.StylesMustBeTheSame;
                }
            }

            // The two packages must both have AV support or both lack it, as reported by
            // CircuitFeaturePackageHasAV; a mismatch has its own reason value.
            if (CommonFunctions.CircuitFeaturePackageHasAV(a1.CircuitFeaturePackageID) != CommonFunctions.CircuitFeaturePackageHasAV(a2.CircuitFeaturePackageID))
            {
                return CompatibilityFailureReason.MustSupportTheSameAssistiveListeningProtocol;
            }

            // A KIND demo device can be paired only with another KIND demo device, and a regular
            // device only with a regular one.
            if (a1.IsKINDDemoDevice() != a2.IsKINDDemoDevice())
            {
                return CompatibilityFailureReason.Incompatible;
            }

            return CompatibilityFailureReason.NoFailure;
        }

        /// <summary>
        /// True for a config in either the Opal One or the Opal Two family set; with this, a
        /// Gorilla device on one side rejects both Opal generations on the other.
        /// </summary>
        private static bool IsConfigAnOpal1or2(AudiologyInstrumentConfig config)
        {
            return ProductFamilyExtensions.IsOpalOneProductFamily(config.ProductFamily) || ProductFamilyExtensions.IsOpalTwoProductFamily(config.ProductFamily);
        }


        /// <summary>
        /// Determines if two firmware versions have equal support for CPED (Common Hearing Device).
        /// </summary>
        /// <param name="firmwareVersion1">The first firmware version of the first audiology item</param>
        /// <param name="firmwareVersion2">The second firmware version of the second audiology item</param>
        /// <param name="inst1NeedsUpgrade">Boolean which indicates if 'firmwareVersion1' needs an upgrade in order to be able to coexist in a binaural fitting with 'firmwareVersion2'.</param>
        /// <param name="inst2NeedsUpgrade">Boolean which indicates if 'firmwareVersion2' needs an upgrade in order to be able to coexist in a binaural fitting with 'firmwareVersion1'.</param>
        /// <returns></returns>
        public static bool DoFirmwareVersionsHaveEqualCPEDSupport(Version firmwareVersion1, Version firmwareVersion2, out bool inst1NeedsUpgrade, out bool inst2NeedsUpgrade)
        {
            // Both flags start false and the result starts true, so any pair where the major
            // versions are not both 2 returns true with no upgrade requested. Example: 1.9 with
            // 2.10 returns true.
            inst1NeedsUpgrade = false;
            inst2NeedsUpgrade = false;
            bool value = true;

            int cpedFeatureId = 6;   // DBTable: AudioLocaleSupportedFeature - FeatureID = 6 - 'CPED'.

            // For Version 1 products, there is no support, so there is no requirement to evaluate.
            if (firmwareVersion1.Major == 2 && firmwareVersion2.Major == 2)
            {
                // When neither version supports CPED, they count as equal and the answer is true
                // before the minor-version grouping is looked at, so 2.6 with 2.10 is accepted if
                // neither supports the feature.
                if (!(AudienceLocaleSupportedFeature.CPEDSupported(cpedFeatureId, firmwareVersion1)) && !(AudienceLocaleSupportedFeature.CPEDSupported(cpedFeatureId, firmwareVersion2)))
                {
                    // neither supports it.  They're clearly equally supportive.  ('==' is just as valid a relationship as < and > below).
                    value = true;
                }
                else if ((firmwareVersion1.Minor == 10 || firmwareVersion1.Minor == 11) && (firmwareVersion2.Minor == 10 || firmwareVersion2.Minor == 11))
                {
                    // Minors 10 and 11 form one group. Within it, both supporting is accepted;
                    // otherwise the result is false and the side lacking support gets the upgrade
                    // flag. Example: a supporting 2.10 with a non-supporting 2.11 sets
                    // inst2NeedsUpgrade.
                    if ((AudienceLocaleSupportedFeature.CPEDSupported(cpedFeatureId, firmwareVersion1)) && (AudienceLocaleSupportedFeature.CPEDSupported(cpedFeatureId, firmwareVersion2)))
                    {
                        // do nothing
                    }
                    else
                    {
                        value = false;
                        if (AudienceLocaleSupportedFeature.CPEDSupported(cpedFeatureId, firmwareVersion1))
                        {
                            inst2NeedsUpgrade = true;
                        }
                        else
                        {
                            inst1NeedsUpgrade = true;
                        }
                    }
                }
                else if ((firmwareVersion1.Minor == 6 || firmwareVersion1.Minor == 7) && (firmwareVersion2.Minor == 6 || firmwareVersion2.Minor == 7))
                {
                    // Minors 6 and 7 form the second group under the same rule: the side without
                    // support is flagged. For example, a non-supporting 2.6 next to a supporting
                    // 2.7 sets inst1NeedsUpgrade.
                    if ((AudienceLocaleSupportedFeature.CPEDSupported(cpedFeatureId, firmwareVersion1)) && (AudienceLocaleSupportedFeature.CPEDSupported(cpedFeatureId, firmwareVersion2)))
                    {
                        // do nothing
                    }
                    else
                    {
                        value = false;
                        if (AudienceLocaleSupportedFeature.CPEDSupported(cpedFeatureId, firmwareVersion1))
                        {
                            inst2NeedsUpgrade = true;
                        }
                        else
                        {
                            inst1NeedsUpgrade = true;
                        }
                    }
                }
                else
                {
                    // must be on different threads (2.6 and 2.10 must be on different threads).  Can't proceed.
                    value = false;
                }
            }

            // Minors from different groups, or minors outside both groups, give false when at
            // least one side supports CPED, and neither upgrade flag is set in that case. A false
            // result with both flags false therefore means no single upgrade reconciles the pair
            // under these rules.
            return value;
        }


        /// <summary>
        /// Determines if two firmware versions have equal support for BluWave3.0 (Hearing Care Assistant).
        /// </summary>
        /// <param name="firmwareVersion1">The first firmware version of the first audiology item</param>
        /// <param name="firmwareVersion2">The second firmware version of the second audiology item</param>
        /// <param name="inst1NeedsUpgrade">Boolean which indicates if 'firmwareVersion1' needs an upgrade in order to be able to coexist in a binaural fitting with 'firmwareVersion2'.</param>
        /// <param name="inst2NeedsUpgrade">Boolean which indicates if 'firmwareVersion2' needs an upgrade in order to be able to coexist in a binaural fitting with 'firmwareVersion1'.</param>
        /// <returns></returns>
        public static bool DoFirmwareVersionsHaveEqualBluWave3Support(Version firmwareVersion1, Version firmwareVersion2, AudiologyInstrumentConfig aic1, AudiologyInstrumentConfig aic2, out bool inst1NeedsUpgrade, out bool inst2NeedsUpgrade)
        {
            // Unlike the CPED check, the result here is true only when both configurations support
            // BluWave3; two unsupported sides give false with no flag set.
            inst1NeedsUpgrade = false;
            inst2NeedsUpgrade = false;
            bool value = false;

            // first, check to see if aic1 is a supportive firmware
            bool inst1IsSupportive = InstrumentConfigSupportsBluWave3(aic1, firmwareVersion1);

            // then check if inst2 is supportive
            value = InstrumentConfigSupportsBluWave3(aic2, firmwareVersion2);

            // Truth table: both supportive gives true; only instrument 1 supportive gives false
            // with inst2NeedsUpgrade; only instrument 2 gives false with inst1NeedsUpgrade;
            // neither gives false with both flags false.
            if (inst1IsSupportive)
            {
                if (value)
                {
                    return true;
                }

                inst2NeedsUpgrade = true;
                return false;
            }

            if (!value)
            {
                return false;
            }

            inst1NeedsUpgrade = true;

            return false;
        }

        public static bool InstrumentConfigSupportsBluWave3(AudiologyInstrumentConfig aic, Version FWversion)    
        {
            // Pure and PureSpecialized groups and the Topaz One to Three and Opal family sets are
            // rejected before the version is examined, so no firmware version can make them
            // supportive.
            if ((aic.ProductFamilyGroup == ProductFamilyGroup.Pure) ||
               (aic.ProductFamilyGroup == ProductFamilyGroup.PureSpecialized) ||
               ProductFamilyExtensions.IsTopazOneProductFamily(aic.ProductFamily) ||
               ProductFamilyExtensions.IsTopazTwoProductFamily(aic.ProductFamily) ||
               ProductFamilyExtensions.IsTopazThreeProductFamily(aic.ProductFamily) ||
               ProductFamilyExtensions.IsOpalProductFamily(aic.ProductFamily))
            {
                return false;
            }

            // LargeGroup SP
            if ((FWversion.Major == 1) && (FWversion.Minor == 6) && (FWversion.Build == 13) && (FWversion.Revision < 2))
            {
                return false;
            }

            if ((FWversion.Major == 1) && (FWversion.Minor == 6) && (FWversion.Build < 13))
            {
                return false;
            }

            // face to face 1.9.3.x SP
            if ((FWversion.Major == 1) && (FWversion.Minor == 9) && (FWversion.Build == 3) && (FWversion.Revision < 2))
            {
                return false;
            }

            if ((FWversion.Major == 1) && (FWversion.Minor == 9) && (FWversion.Build < 3))
            {
                return false;
            }

            // IE13 axiom 2.10.4.0 SP          
            if ((FWversion.Major == 2) && (FWversion.Minor == 10) && (FWversion.Build == 4) && (FWversion.Revision < 1))
            {
                return false;
            }

            if ((FWversion.Major == 2) && (FWversion.Minor == 10) && (FWversion.Build < 4))
            {
                return false;
            }

            // Axiom 2.20.4.3 SP
            if ((FWversion.Major == 2) && (FWversion.Minor == 20) && (FWversion.Build == 4) && (FWversion.Revision < 3))
            {
                return false;
            }

            if ((FWversion.Major == 2) && (FWversion.Minor == 20) && (FWversion.Build < 4))
            {
                return false;
            }

            // Ic400 1.21.2.1 SP
            if ((FWversion.Major == 1) && (FWversion.Minor == 21) && (FWversion.Build == 2) && (FWversion.Revision < 1))
            {
                return false;
            }

            if ((FWversion.Major == 1) && (FWversion.Minor == 21) && (FWversion.Build < 2))
            {
                return false;
            }

            // A version of 0.0 with no build part returns true. That is the same answer as the
            // final return, which accepts every major/minor pair not listed above, such as 1.7 or
            // 3.0.
            if (FWversion.Major == 0 && FWversion.Minor == 0 && FWversion.Build == -1)
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// CROS and BiCROS are only allowed for a fixed set of product families, and only when the application settings allow it.
        /// </summary>
        /// <returns>True if CROS/BiCROS is allowed for the passed config</returns>
        public static bool AllowCrosBiCros(AudiologyInstrumentConfig audConfig)
        {
            // CROS/BiCROS needs both a family from the fixed nine and the
            // SDKAppSettings.AllowCrosBiCros switch; either one alone gives false. The family list
            // is the same one CheckCROSCompatibility applies to the first device of a pair.
            ProductFamily pf = audConfig.ProductFamily;
            bool allow =
                (
                  pf == ProductFamily.Family635   ||
                  pf == ProductFamily.Family636   ||
                  pf == ProductFamily.Family637   ||
                  pf == ProductFamily.Family875   ||
                  pf == ProductFamily.Family876   ||
                  pf == ProductFamily.Family877   ||
                  pf == ProductFamily.Family1000  ||
                  pf == ProductFamily.Family1001  ||
                  pf == ProductFamily.Family1002
                ) && SDKAppSettings.AllowCrosBiCros;

            return allow;
        }

        /// <summary>
        /// One way or another, this is where we determine if a given hardware supports a given feature.  How we make that
        /// determination may be by a table lookup, or some means that is custom for each feature to handle the situation.
        /// </summary>
        /// <returns></returns>
        public static bool SupportsAudiologyFeatureFromConfig(AudiologyInstrumentConfig audConfig, IFittingMda fittingMda, AudiologyFeature feature)
        {
            // Feature checks come in two kinds. List features fill productFamilies and are decided
            // at the end by whether the config's family is in the list. Function features set
            // result directly and leave the list empty, so the final list check is skipped and
            // their value stands.
            List<ProductFamily> productFamilies = new List<ProductFamily>();   // Start off with an empty list.
            bool result = false;

            // features are grouped into one of the following:
            //   1) Function Evaluation: These have evaluation hard coded into this function.  
            //        No extra config needed
            //   2) Hybrid: These are features where we just enumerate all of the supporting hardwares.

            if (feature == AudiologyFeature.HardwareSupportsLoopEndoscopy)
            {
                // Loop endoscopy support is family-based, but a device with style ENEXXShellED
                // gets no list at all, so it ends as false even in a listed family.
                if (audConfig.Style != Style.ENEXXShellED)
                {
                    productFamilies.Add(ProductFamily.Family750);
                    productFamilies.Add(ProductFamily.Family751);
                    productFamilies.Add(ProductFamily.Family752);
                    productFamilies.Add(ProductFamily.Family753);
                    productFamilies.Add(ProductFamily.Family754);
                    productFamilies.Add(ProductFamily.Family755);
                    productFamilies.Add(ProductFamily.Family756);
                    productFamilies.Add(ProductFamily.Family757);
                    productFamilies.Add(ProductFamily.Family850);
                    productFamilies.Add(ProductFamily.Family851);
                    productFamilies.Add(ProductFamily.Family852);
                    productFamilies.Add(ProductFamily.Family853);
                    productFamilies.Add(ProductFamily.Family854);
                    productFamilies.Add(ProductFamily.Family855);
                    productFamilies.Add(ProductFamily.Family951);
                    productFamilies.Add(ProductFamily.Family950);
                    productFamilies.Add(ProductFamily.Family953);
                    productFamilies.Add(ProductFamily.Family952);
                    productFamilies.Add(ProductFamily.Family955);
                    productFamilies.Add(ProductFamily.Family954);
                    productFamilies.Add(ProductFamily.Family957);
                    productFamilies.Add(ProductFamily.Family956);
                    productFamilies.Add(ProductFamily.Family790);
                    productFamilies.Add(ProductFamily.Family791);
                    productFamilies.Add(ProductFamily.Family792);
                    productFamilies.Add(ProductFamily.Family793);
                    productFamilies.Add(ProductFamily.Family794);
                    productFamilies.Add(ProductFamily.Family795);
                }
            }
            else if (feature == AudiologyFeature.EnableLessData)   // Function Evaluation.
            {
                // EnableLessData is true unless the family ID is one of nine excluded IDs or the
                // family is in the Lynx or Lemur sets. It is also false for a Pure group device
                // with shell code 105; a Pure device with any other shell code, or shell code 105
                // in another group, stays true.
                if (audConfig.ProductFamilyID != 744 && audConfig.ProductFamilyID != 743 && audConfig.ProductFamilyID != 745 &&
                    audConfig.ProductFamilyID != 746 && audConfig.ProductFamilyID != 748 && audConfig.ProductFamilyID != 724 &&
                    audConfig.ProductFamilyID != 725 && audConfig.ProductFamilyID != 741 && audConfig.ProductFamilyID != 1019 &&
                    !ProductFamilyExtensions.IsLynxProductFamily(audConfig.ProductFamily) &&
                    !ProductFamilyExtensions.IsLemurProductFamily(audConfig.ProductFamily))
                {
                    if (audConfig.ShellCode != ShellCode.Code105 || audConfig.ProductFamilyGroup != ProductFamilyGroup.Pure)
                    {
                        result = true;
                    }
                }
            }
            else if (feature == AudiologyFeature.ShowStyleAsBattery)   // ShowAsBatteryStyle can PURELY be evaluated by function call.
            {
                // Returns at once, unlike every other branch; true requires style ID 14 and a
                // group other than PureCic and Spirit.
                result = audConfig.ProductFamilyGroup != ProductFamilyGroup.PureCic
                         && audConfig.ProductFamilyGroup != ProductFamilyGroup.Spirit
                         && audConfig.StyleID == 14;

                return result;
            }
            else if (feature == AudiologyFeature.EnableMultiMemoryNavigation)
            {
                // Multi-memory navigation is a plain list check with no style or group condition.
                productFamilies.Add(ProductFamily.Family728);
                productFamilies.Add(ProductFamily.Family729);
                productFamilies.Add(ProductFamily.Fusion2Kep);
                productFamilies.Add(ProductFamily.Family750);
                productFamilies.Add(ProductFamily.Family751);
                productFamilies.Add(ProductFamily.Family850);
                productFamilies.Add(ProductFamily.Family851);
            }
            else if (feature == AudiologyFeature.HpaReInterpretationTemporary)   // Function Evaluation.
            {
                // Temporary re-interpretation applies to PureCic and Spirit devices only while the
                // permanent feature is unsupported, which is found by a recursive call for
                // HpaReInterpretationPermanent. That call takes the list branch, so the recursion
                // goes no further.
                result = (audConfig.ProductFamilyGroup == ProductFamilyGroup.PureCic || audConfig.ProductFamilyGroup == ProductFamilyGroup.Spirit)
                         && !SupportsAudiologyFeatureFromConfig(audConfig, fittingMda, AudiologyFeature.HpaReInterpretationPermanent);
            }
            else if (feature == AudiologyFeature.DataLogging)
            {
                // The first three families support data logging unconditionally; the rest are
                // added only when the fitting object reports real-ear capability. fittingMda is
                // cast to IFittingMdaV1 without a check, so for this feature it must be non-null
                // and implement that interface.
                productFamilies.Add(ProductFamily.Family728);
                productFamilies.Add(ProductFamily.Family729);
                productFamilies.Add(ProductFamily.Fusion2Kep);
                if (((IFittingMdaV1)fittingMda).IsRealEarCapable)
                {
                    bool isIha = audConfig.ProductType == ProductType.Custom;
                    // isIha is true for a custom product type, and iseEear is true in that case or
                    // for one of three ENReAux styles. A custom device therefore adds both the 701
                    // to 703 and the 721 to 723 families, while a non-custom ENReAux device adds
                    // only the latter.
                    bool iseEear = (isIha) || (audConfig.StyleID == (int)Style.ENReAuxPc) || (audConfig.StyleID == (int)Style.ENReAuxRic) || (audConfig.StyleID == (int)Style.ENReAuxMono);
                    // PureCa and PureInterCa join for every real-ear capable fitting, whatever the
                    // style or product type.
                    productFamilies.Add(ProductFamily.PureCa);
                    productFamilies.Add(ProductFamily.PureInterCa);

                    if (isIha)
                    {
                        productFamilies.Add(ProductFamily.Family701);
                        productFamilies.Add(ProductFamily.Family703);
                        productFamilies.Add(ProductFamily.Family702);
                    }

                    if (iseEear)
                    {
                        productFamilies.Add(ProductFamily.Family721);
                        productFamilies.Add(ProductFamily.Family723);
                        productFamilies.Add(ProductFamily.Family722);
                    }
                }
            }
            else if (feature == AudiologyFeature.GainPerfectSound)
            {
                productFamilies.Add(ProductFamily.Family728);
                productFamilies.Add(ProductFamily.Family729);
                productFamilies.Add(ProductFamily.Fusion2Kep);
                productFamilies.Add(ProductFamily.Family750);
                productFamilies.Add(ProductFamily.Family751);
                // Families 850, 851 and 950 to 955 are added only when the style is not
                // ENEXXShellED; the 728/729, Fusion2Kep, 750/751 and 790 to 795 entries apply to
                // every style.
                if (audConfig.StyleID != (int)Style.ENEXXShellED)
                {
                    productFamilies.Add(ProductFamily.Family850);
                    productFamilies.Add(ProductFamily.Family851);
                    productFamilies.Add(ProductFamily.Family950);
                    productFamilies.Add(ProductFamily.Family951);
                    productFamilies.Add(ProductFamily.Family952);
                    productFamilies.Add(ProductFamily.Family953);
                    productFamilies.Add(ProductFamily.Family954);
                    productFamilies.Add(ProductFamily.Family955);
                }
                productFamilies.Add(ProductFamily.Family790);
                productFamilies.Add(ProductFamily.Family791);
                productFamilies.Add(ProductFamily.Family792);
                productFamilies.Add(ProductFamily.Family793);
                productFamilies.Add(ProductFamily.Family794);
                productFamilies.Add(ProductFamily.Family795);
            }
            else if (feature == AudiologyFeature.DataLoggingSupportsEnd2End) 
            {
                // End-to-end data logging is decided by this fixed family list, with one
                // conditional addition at the end.
                productFamilies.Add(ProductFamily.Family790);
                productFamilies.Add(ProductFamily.Family791);
                productFamilies.Add(ProductFamily.Family792);
                productFamilies.Add(ProductFamily.Family793);
                productFamilies.Add(ProductFamily.Family794);
                productFamilies.Add(ProductFamily.Family795);
                productFamilies.Add(ProductFamily.Family796);
                productFamilies.Add(ProductFamily.Family797);
                productFamilies.Add(ProductFamily.Family798);
                productFamilies.Add(ProductFamily.Family799);
                productFamilies.Add(ProductFamily.Family890);
                productFamilies.Add(ProductFamily.Family891);
                productFamilies.Add(ProductFamily.Family892);
                productFamilies.Add(ProductFamily.Family893);
                productFamilies.Add(ProductFamily.Family894);
                productFamilies.Add(ProductFamily.Family895);
                productFamilies.Add(ProductFamily.Family896);
                productFamilies.Add(ProductFamily.Family897);
                productFamilies.Add(ProductFamily.Family898);
                productFamilies.Add(ProductFamily.Family899);
                productFamilies.Add(ProductFamily.Family990);
                productFamilies.Add(ProductFamily.Family991);
                productFamilies.Add(ProductFamily.Family992);
                productFamilies.Add(ProductFamily.Family993);
                productFamilies.Add(ProductFamily.Family994);
                productFamilies.Add(ProductFamily.Family880);
                productFamilies.Add(ProductFamily.Family881);
                productFamilies.Add(ProductFamily.Family882);
                productFamilies.Add(ProductFamily.Family883);
                productFamilies.Add(ProductFamily.Family884);
                productFamilies.Add(ProductFamily.Family970);
                productFamilies.Add(ProductFamily.Family971);
                productFamilies.Add(ProductFamily.Family972);
                productFamilies.Add(ProductFamily.Family973);
                productFamilies.Add(ProductFamily.Family974);
                productFamilies.Add(ProductFamily.Family930);
                productFamilies.Add(ProductFamily.Family931);
                productFamilies.Add(ProductFamily.Family932);
                productFamilies.Add(ProductFamily.Family933);
                productFamilies.Add(ProductFamily.Family934);
                productFamilies.Add(ProductFamily.Family778);
                productFamilies.Add(ProductFamily.Family1000);
                productFamilies.Add(ProductFamily.Family1001);
                productFamilies.Add(ProductFamily.Family1002);
                productFamilies.Add(ProductFamily.Family1003);
                productFamilies.Add(ProductFamily.Family1004);
                productFamilies.Add(ProductFamily.Family780);
                productFamilies.Add(ProductFamily.Family635);
                productFamilies.Add(ProductFamily.Family636);
                productFamilies.Add(ProductFamily.Family637);
                productFamilies.Add(ProductFamily.Family638);
                productFamilies.Add(ProductFamily.Family639);
                productFamilies.Add(ProductFamily.Family875);
                productFamilies.Add(ProductFamily.Family876);
                productFamilies.Add(ProductFamily.Family877);
                productFamilies.Add(ProductFamily.Family878);
                productFamilies.Add(ProductFamily.Family879);
                // Family 837 qualifies only when the product line's converted catalog ID is 689
                // and the style is ENReAuxRic; any other product line or style leaves 837 out.
                if (AudiologyIdentityMdaV1.ConvertProductLineIDToCatalogID(audConfig.ProductLineIncludeID) == 689 && audConfig.Style == Style.ENReAuxRic)
                {
                    productFamilies.Add(ProductFamily.Family837);
                }
            }
            else if (feature == AudiologyFeature.EnableRetailProductSelectionFreezeUnfreeze)   // Function Evaluation.
            {
                // Freeze/unfreeze in retail product selection is offered for every group except
                // Pure and PureSpecialized.
                result = audConfig.ProductFamilyGroup != ProductFamilyGroup.Pure && !(audConfig.ProductFamilyGroup == ProductFamilyGroup.PureSpecialized);
            }
            else if (feature == AudiologyFeature.BinauralSynchronizedFitting)
            {
                // Binaural synchronized fitting is a pure list lookup. Order and duplicate entries
                // have no effect, because only Contains is applied at the end.
                productFamilies.Add(ProductFamily.Family890);
                productFamilies.Add(ProductFamily.Family891);
                productFamilies.Add(ProductFamily.Family892);
                productFamilies.Add(ProductFamily.Family893);
                productFamilies.Add(ProductFamily.Family894);
                productFamilies.Add(ProductFamily.Family895);
                productFamilies.Add(ProductFamily.Family790);
                productFamilies.Add(ProductFamily.Family791);
                productFamilies.Add(ProductFamily.Family792);
                productFamilies.Add(ProductFamily.Family793);
                productFamilies.Add(ProductFamily.Family794);
                productFamilies.Add(ProductFamily.Family795);
                productFamilies.Add(ProductFamily.Family950);
                productFamilies.Add(ProductFamily.Family951);
                productFamilies.Add(ProductFamily.Family952);
                productFamilies.Add(ProductFamily.Family953);
                productFamilies.Add(ProductFamily.Family954);
                productFamilies.Add(ProductFamily.Family955);
                productFamilies.Add(ProductFamily.Family850);
                productFamilies.Add(ProductFamily.Family851);
                productFamilies.Add(ProductFamily.Family852);
                productFamilies.Add(ProductFamily.Family853);
                productFamilies.Add(ProductFamily.Family854);
                productFamilies.Add(ProductFamily.Family855);
                productFamilies.Add(ProductFamily.Family911);
                productFamilies.Add(ProductFamily.Family910);
                productFamilies.Add(ProductFamily.Family913);
                productFamilies.Add(ProductFamily.Family912);
                productFamilies.Add(ProductFamily.Family915);
                productFamilies.Add(ProductFamily.Family914);
                productFamilies.Add(ProductFamily.Family936);
                productFamilies.Add(ProductFamily.Family935);
                productFamilies.Add(ProductFamily.Family938);
                productFamilies.Add(ProductFamily.Family937);
                productFamilies.Add(ProductFamily.Family940);
                productFamilies.Add(ProductFamily.Family939);
                productFamilies.Add(ProductFamily.Family856);
                productFamilies.Add(ProductFamily.Family857);
                productFamilies.Add(ProductFamily.Family858);
                productFamilies.Add(ProductFamily.Family990);
                productFamilies.Add(ProductFamily.Family991);
                productFamilies.Add(ProductFamily.Family992);
                productFamilies.Add(ProductFamily.Family870);
                productFamilies.Add(ProductFamily.Family871);
                productFamilies.Add(ProductFamily.Family872);
                productFamilies.Add(ProductFamily.Family880);
                productFamilies.Add(ProductFamily.Family881);
                productFamilies.Add(ProductFamily.Family882);
                productFamilies.Add(ProductFamily.Family785);
                productFamilies.Add(ProductFamily.Family786);
                productFamilies.Add(ProductFamily.Family787);
                productFamilies.Add(ProductFamily.Family920);
                productFamilies.Add(ProductFamily.Family921);
                productFamilies.Add(ProductFamily.Family922);
                productFamilies.Add(ProductFamily.Family970);
                productFamilies.Add(ProductFamily.Family971);
                productFamilies.Add(ProductFamily.Family972);
                productFamilies.Add(ProductFamily.Family930);
                productFamilies.Add(ProductFamily.Family931);
                productFamilies.Add(ProductFamily.Family932);
                productFamilies.Add(ProductFamily.Family778);
                productFamilies.Add(ProductFamily.Family980);
                productFamilies.Add(ProductFamily.Family981);
                productFamilies.Add(ProductFamily.Family982);
                productFamilies.Add(ProductFamily.Family1000);
                productFamilies.Add(ProductFamily.Family1001);
                productFamilies.Add(ProductFamily.Family1002);
                productFamilies.Add(ProductFamily.Family1003);
                productFamilies.Add(ProductFamily.Family1004);
                productFamilies.Add(ProductFamily.Family995);
                productFamilies.Add(ProductFamily.Family996);
                productFamilies.Add(ProductFamily.Family997);
                productFamilies.Add(ProductFamily.Family998);
                productFamilies.Add(ProductFamily.Family999);
                productFamilies.Add(ProductFamily.Family900);
                productFamilies.Add(ProductFamily.Family901);
                productFamilies.Add(ProductFamily.Family902);
                productFamilies.Add(ProductFamily.Family903);
                productFamilies.Add(ProductFamily.Family904);
                productFamilies.Add(ProductFamily.Family780);
                productFamilies.Add(ProductFamily.Family602);
                productFamilies.Add(ProductFamily.Family635);
                productFamilies.Add(ProductFamily.Family636);
                productFamilies.Add(ProductFamily.Family637);
                productFamilies.Add(ProductFamily.Family638);
                productFamilies.Add(ProductFamily.Family639);
                productFamilies.Add(ProductFamily.Family630);
                productFamilies.Add(ProductFamily.Family631);
                productFamilies.Add(ProductFamily.Family632);
                productFamilies.Add(ProductFamily.Family633);
                productFamilies.Add(ProductFamily.Family634);
                productFamilies.Add(ProductFamily.Family625);
                productFamilies.Add(ProductFamily.Family626);
                productFamilies.Add(ProductFamily.Family627);
                productFamilies.Add(ProductFamily.Family628);
                productFamilies.Add(ProductFamily.Family629);
                productFamilies.Add(ProductFamily.Family875);
                productFamilies.Add(ProductFamily.Family876);
                productFamilies.Add(ProductFamily.Family877);
                productFamilies.Add(ProductFamily.Family878);
                productFamilies.Add(ProductFamily.Family879);
                productFamilies.Add(ProductFamily.Family960);
                productFamilies.Add(ProductFamily.Family961);
                productFamilies.Add(ProductFamily.Family962);
                productFamilies.Add(ProductFamily.Family963);
                productFamilies.Add(ProductFamily.Family964);
            }
            else if (feature == AudiologyFeature.NoninvasiveMeasures)
            {
                // Non-invasive measures use their own fixed list with no style condition, separate
                // from the binaural list, so adding a family to one does not add it to the other.
                productFamilies.Add(ProductFamily.Family890);
                productFamilies.Add(ProductFamily.Family891);
                productFamilies.Add(ProductFamily.Family892);
                productFamilies.Add(ProductFamily.Family893);
                productFamilies.Add(ProductFamily.Family894);
                productFamilies.Add(ProductFamily.Family895);
                productFamilies.Add(ProductFamily.Family790);
                productFamilies.Add(ProductFamily.Family791);
                productFamilies.Add(ProductFamily.Family792);
                productFamilies.Add(ProductFamily.Family793);
                productFamilies.Add(ProductFamily.Family794);
                productFamilies.Add(ProductFamily.Family795);
                productFamilies.Add(ProductFamily.Family950);
                productFamilies.Add(ProductFamily.Family951);
                productFamilies.Add(ProductFamily.Family952);
                productFamilies.Add(ProductFamily.Family953);
                productFamilies.Add(ProductFamily.Family954);
                productFamilies.Add(ProductFamily.Family955);
                productFamilies.Add(ProductFamily.Family850);
                productFamilies.Add(ProductFamily.Family851);
                productFamilies.Add(ProductFamily.Family852);
                productFamilies.Add(ProductFamily.Family853);
                productFamilies.Add(ProductFamily.Family854);
                productFamilies.Add(ProductFamily.Family855);
                productFamilies.Add(ProductFamily.Family911);
                productFamilies.Add(ProductFamily.Family910);
                productFamilies.Add(ProductFamily.Family913);
                productFamilies.Add(ProductFamily.Family912);
                productFamilies.Add(ProductFamily.Family915);
                productFamilies.Add(ProductFamily.Family914);
                productFamilies.Add(ProductFamily.Family936);
                productFamilies.Add(ProductFamily.Family935);
                productFamilies.Add(ProductFamily.Family938);
                productFamilies.Add(ProductFamily.Family937);
                productFamilies.Add(ProductFamily.Family940);
                productFamilies.Add(ProductFamily.Family939);
                productFamilies.Add(ProductFamily.Family856);
                productFamilies.Add(ProductFamily.Family857);
                productFamilies.Add(ProductFamily.Family858);
                productFamilies.Add(ProductFamily.Family990);
                productFamilies.Add(ProductFamily.Family991);
                productFamilies.Add(ProductFamily.Family992);
                productFamilies.Add(ProductFamily.Family870);
                productFamilies.Add(ProductFamily.Family871);
                productFamilies.Add(ProductFamily.Family872);
                productFamilies.Add(ProductFamily.Family880);
                productFamilies.Add(ProductFamily.Family881);
                productFamilies.Add(ProductFamily.Family882);
                productFamilies.Add(ProductFamily.Family785);
                productFamilies.Add(ProductFamily.Family786);
                productFamilies.Add(ProductFamily.Family787);
                productFamilies.Add(ProductFamily.Family920);
                productFamilies.Add(ProductFamily.Family921);
                productFamilies.Add(ProductFamily.Family922);
                productFamilies.Add(ProductFamily.Family970);
                productFamilies.Add(ProductFamily.Family971);
                productFamilies.Add(ProductFamily.Family972);
                productFamilies.Add(ProductFamily.Family930);
                productFamilies.Add(ProductFamily.Family931);
                productFamilies.Add(ProductFamily.Family932);
                productFamilies.Add(ProductFamily.Family778);
                productFamilies.Add(ProductFamily.Family980);
                productFamilies.Add(ProductFamily.Family981);
                productFamilies.Add(ProductFamily.Family982);
                productFamilies.Add(ProductFamily.Family780);
            }
            else if (feature == AudiologyFeature.NoninvasiveMeasuresCPED)
            {
                // Families 970 to 974 support the CPED variant only with style RICRD; the
                // remaining families below qualify for any style.
                if (audConfig.Style == Style.RICRD)
                {
                    productFamilies.Add(ProductFamily.Family970);
                    productFamilies.Add(ProductFamily.Family971);
                    productFamilies.Add(ProductFamily.Family972);
                    productFamilies.Add(ProductFamily.Family973);
                    productFamilies.Add(ProductFamily.Family974);
                }
                productFamilies.Add(ProductFamily.Family856);
                productFamilies.Add(ProductFamily.Family857);
                productFamilies.Add(ProductFamily.Family858);
                productFamilies.Add(ProductFamily.Family859);
                productFamilies.Add(ProductFamily.Family860);
                productFamilies.Add(ProductFamily.Family1000);
                productFamilies.Add(ProductFamily.Family1001);
                productFamilies.Add(ProductFamily.Family1002);
                productFamilies.Add(ProductFamily.Family1003);
                productFamilies.Add(ProductFamily.Family1004);
                productFamilies.Add(ProductFamily.Family995);
                productFamilies.Add(ProductFamily.Family996);
                productFamilies.Add(ProductFamily.Family997);
                productFamilies.Add(ProductFamily.Family998);
                productFamilies.Add(ProductFamily.Family999);
                productFamilies.Add(ProductFamily.Family900);
                productFamilies.Add(ProductFamily.Family901);
                productFamilies.Add(ProductFamily.Family902);
                productFamilies.Add(ProductFamily.Family903);
                productFamilies.Add(ProductFamily.Family904);
                productFamilies.Add(ProductFamily.Family635);
                productFamilies.Add(ProductFamily.Family636);
                productFamilies.Add(ProductFamily.Family637);
                productFamilies.Add(ProductFamily.Family638);
                productFamilies.Add(ProductFamily.Family639);
                productFamilies.Add(ProductFamily.Family630);
                productFamilies.Add(ProductFamily.Family631);
                productFamilies.Add(ProductFamily.Family632);
                productFamilies.Add(ProductFamily.Family633);
                productFamilies.Add(ProductFamily.Family634);
                productFamilies.Add(ProductFamily.Family625);
                productFamilies.Add(ProductFamily.Family626);
                productFamilies.Add(ProductFamily.Family627);
                productFamilies.Add(ProductFamily.Family628);
                productFamilies.Add(ProductFamily.Family629);
                productFamilies.Add(ProductFamily.Family875);
                productFamilies.Add(ProductFamily.Family876);
                productFamilies.Add(ProductFamily.Family877);
                productFamilies.Add(ProductFamily.Family878);
                productFamilies.Add(ProductFamily.Family879);
                productFamilies.Add(ProductFamily.Family960);
                productFamilies.Add(ProductFamily.Family961);
                productFamilies.Add(ProductFamily.Family962);
                productFamilies.Add(ProductFamily.Family963);
                productFamilies.Add(ProductFamily.Family964);
            }
            else if (feature == AudiologyFeature.SupportMemoryComparison)
            {
                // Memory comparison is limited to the five families 856 to 860.
                productFamilies.Add(ProductFamily.Family856);
                productFamilies.Add(ProductFamily.Family857);
                productFamilies.Add(ProductFamily.Family858);
                productFamilies.Add(ProductFamily.Family859);
                productFamilies.Add(ProductFamily.Family860);
            }
            else if (feature == AudiologyFeature.ManualTraceCaptureAndC8P)
            {
                // Manual trace capture is another plain family list; a family outside it gives
                // false.
                productFamilies.Add(ProductFamily.Family870);
                productFamilies.Add(ProductFamily.Family871);
                productFamilies.Add(ProductFamily.Family872);
                productFamilies.Add(ProductFamily.Family980);
                productFamilies.Add(ProductFamily.Family981);
                productFamilies.Add(ProductFamily.Family982);
                productFamilies.Add(ProductFamily.Family983);
                productFamilies.Add(ProductFamily.Family984);
                productFamilies.Add(ProductFamily.Family900);
                productFamilies.Add(ProductFamily.Family901);
                productFamilies.Add(ProductFamily.Family902);
                productFamilies.Add(ProductFamily.Family903);
                productFamilies.Add(ProductFamily.Family904);
                productFamilies.Add(ProductFamily.Family602);
                productFamilies.Add(ProductFamily.Family625);
                productFamilies.Add(ProductFamily.Family626);
                productFamilies.Add(ProductFamily.Family627);
                productFamilies.Add(ProductFamily.Family628);
                productFamilies.Add(ProductFamily.Family629);
                productFamilies.Add(ProductFamily.Family960);
                productFamilies.Add(ProductFamily.Family961);
                productFamilies.Add(ProductFamily.Family962);
                productFamilies.Add(ProductFamily.Family963);
                productFamilies.Add(ProductFamily.Family964);
            } 
            else if (feature == AudiologyFeature.DirectWriteToFile)
            {
                // Direct write to file is a plain family list with no style condition.
                productFamilies.Add(ProductFamily.Family970);
                productFamilies.Add(ProductFamily.Family971);
                productFamilies.Add(ProductFamily.Family972);
                productFamilies.Add(ProductFamily.Family973);
                productFamilies.Add(ProductFamily.Family974);
                productFamilies.Add(ProductFamily.Family930);
                productFamilies.Add(ProductFamily.Family931);
                productFamilies.Add(ProductFamily.Family932);
                productFamilies.Add(ProductFamily.Family933);
                productFamilies.Add(ProductFamily.Family934);
                productFamilies.Add(ProductFamily.Family980);
                productFamilies.Add(ProductFamily.Family981);
                productFamilies.Add(ProductFamily.Family982);
                productFamilies.Add(ProductFamily.Family983);
                productFamilies.Add(ProductFamily.Family984);
                productFamilies.Add(ProductFamily.Family1000);
                productFamilies.Add(ProductFamily.Family1001);
                productFamilies.Add(ProductFamily.Family1002);
                productFamilies.Add(ProductFamily.Family1003);
                productFamilies.Add(ProductFamily.Family900);
                productFamilies.Add(ProductFamily.Family901);
                productFamilies.Add(ProductFamily.Family902);
                productFamilies.Add(ProductFamily.Family903);
                productFamilies.Add(ProductFamily.Family904);
                productFamilies.Add(ProductFamily.Family780);
                productFamilies.Add(ProductFamily.Family602);
                productFamilies.Add(ProductFamily.Family635);
                productFamilies.Add(ProductFamily.Family636);
                productFamilies.Add(ProductFamily.Family637);
                productFamilies.Add(ProductFamily.Family638);
                productFamilies.Add(ProductFamily.Family625);
                productFamilies.Add(ProductFamily.Family626);
                productFamilies.Add(ProductFamily.Family627);
                productFamilies.Add(ProductFamily.Family628);
                productFamilies.Add(ProductFamily.Family629);
                productFamilies.Add(ProductFamily.Family875);
                productFamilies.Add(ProductFamily.Family876);
                productFamilies.Add(ProductFamily.Family877);
                productFamilies.Add(ProductFamily.Family878);
                productFamilies.Add(ProductFamily.Family960);
                productFamilies.Add(ProductFamily.Family961);
                productFamilies.Add(ProductFamily.Family962);
                productFamilies.Add(ProductFamily.Family963);
                productFamilies.Add(ProductFamily.Family964);
            } 
            else if (feature == AudiologyFeature.DataLoggingSupportsEnd2EndAndReLocal)
            {
                // End-to-end data logging with local real-ear is a plain family list, kept
                // separate from the DataLoggingSupportsEnd2End list above.
                productFamilies.Add(ProductFamily.Family970);
                productFamilies.Add(ProductFamily.Family971);
                productFamilies.Add(ProductFamily.Family972);
                productFamilies.Add(ProductFamily.Family973);
                productFamilies.Add(ProductFamily.Family930);
                productFamilies.Add(ProductFamily.Family931);
                productFamilies.Add(ProductFamily.Family932);
                productFamilies.Add(ProductFamily.Family933);
                productFamilies.Add(ProductFamily.Family980);
                productFamilies.Add(ProductFamily.Family981);
                productFamilies.Add(ProductFamily.Family982);
                productFamilies.Add(ProductFamily.Family983);
                productFamilies.Add(ProductFamily.Family1000);
                productFamilies.Add(ProductFamily.Family1001);
                productFamilies.Add(ProductFamily.Family1002);
                productFamilies.Add(ProductFamily.Family1003);
                productFamilies.Add(ProductFamily.Family995);
                productFamilies.Add(ProductFamily.Family996);
                productFamilies.Add(ProductFamily.Family997);
                productFamilies.Add(ProductFamily.Family998);
                productFamilies.Add(ProductFamily.Family900);
                productFamilies.Add(ProductFamily.Family901);
                productFamilies.Add(ProductFamily.Family902);
                productFamilies.Add(ProductFamily.Family903);
                productFamilies.Add(ProductFamily.Family780);
                productFamilies.Add(ProductFamily.Family602);
                productFamilies.Add(ProductFamily.Family635);
                productFamilies.Add(ProductFamily.Family636);
                productFamilies.Add(ProductFamily.Family637);
                productFamilies.Add(ProductFamily.Family638);
                productFamilies.Add(ProductFamily.Family630);
                productFamilies.Add(ProductFamily.Family631);
                productFamilies.Add(ProductFamily.Family632);
                productFamilies.Add(ProductFamily.Family633);
                productFamilies.Add(ProductFamily.Family625);
                productFamilies.Add(ProductFamily.Family626);
                productFamilies.Add(ProductFamily.Family627);
                productFamilies.Add(ProductFamily.Family628);
                productFamilies.Add(ProductFamily.Family875);
                productFamilies.Add(ProductFamily.Family876);
                productFamilies.Add(ProductFamily.Family877);
                productFamilies.Add(ProductFamily.Family878);
                productFamilies.Add(ProductFamily.Family960);
                productFamilies.Add(ProductFamily.Family961);
                productFamilies.Add(ProductFamily.Family962);
                productFamilies.Add(ProductFamily.Family963);
            }
            else if (feature == AudiologyFeature.HpaReInterpretationPermanent || feature == AudiologyFeature.FullCircuitFeaturePackageLocking)
            {
                // HpaReInterpretationPermanent and FullCircuitFeaturePackageLocking share this
                // list. Changing it therefore changes both features and, through the recursive
                // call above, HpaReInterpretationTemporary.
                productFamilies.Add(ProductFamily.Family635);
                productFamilies.Add(ProductFamily.Family636);
                productFamilies.Add(ProductFamily.Family637);
                productFamilies.Add(ProductFamily.Family638);
                productFamilies.Add(ProductFamily.Family639);
                productFamilies.Add(ProductFamily.Family630);
                productFamilies.Add(ProductFamily.Family631);
                productFamilies.Add(ProductFamily.Family632);
                productFamilies.Add(ProductFamily.Family633);
                productFamilies.Add(ProductFamily.Family634);
                productFamilies.Add(ProductFamily.Family625);
                productFamilies.Add(ProductFamily.Family626);
                productFamilies.Add(ProductFamily.Family627);
                productFamilies.Add(ProductFamily.Family628);
                productFamilies.Add(ProductFamily.Family629);
                productFamilies.Add(ProductFamily.Family875);
                productFamilies.Add(ProductFamily.Family876);
                productFamilies.Add(ProductFamily.Family877);
                productFamilies.Add(ProductFamily.Family878);
                productFamilies.Add(ProductFamily.Family879);
                productFamilies.Add(ProductFamily.Family960);
                productFamilies.Add(ProductFamily.Family961);
                productFamilies.Add(ProductFamily.Family962);
                productFamilies.Add(ProductFamily.Family963);
                productFamilies.Add(ProductFamily.Family964);
            }
            else 
            {
                // Any feature value not handled above throws NotImplementedException rather than
                // returning false, so a new AudiologyFeature member needs a branch here before it
                // can be queried.
                throw new NotImplementedException("The enum " + feature.ToString() + " requires an AudiologyInstrument which has not been created or mapped yet.");
            }

            // Only a non-empty list decides the result by family membership. An empty list keeps
            // the result set earlier, whether it came from a function feature or from a list
            // feature whose condition added nothing; for list features that result is false.
            if (productFamilies.Count > 0)
            {
                int productFamilyID = audConfig.ProductFamilyID;
                // The numeric family ID is cast to ProductFamily for the Contains test, so the
                // comparison is by value and an ID with no listed member is simply not found.
                result = productFamilies.Contains((ProductFamily)productFamilyID);
            }

            return result;
        }
        
        /// <summary>
        /// This function returns true if the device information represents one of the E Series 3 products.
        /// </summary>
        public static bool IsDeviceAnESeries3(AudiologyInstrumentConfig config)
        {
            // Compares the numeric family value against 758 and 759 directly; any other value
            // gives false.
            return ((int)config.ProductFamily == 758) || ((int)config.ProductFamily == 759);
        }


        /// <summary>
        /// Deserialize an audiology instrument.
        /// </summary> 
        /// <param name="serializedData">XML or Raw instrument data. Assumes the data is well formed</param>
        /// <param name="firmwareDefinitionType">Firmware data to use</param>
        /// <returns></returns>
        public static IAudiologyInstrument Deserialize(string serializedData, Zenrovio.Framework.FirmwareDefinitionType firmwareDefinitionType)
        {
            // Reads the product family and resolves the builder through DeserializeLazily, then
            // builds at once with the default keepMemoryDataSynced of true and the given firmware
            // definition type.
            return AudiologyInstrumentBuilder.DeserializeLazily(serializedData, firmwareDefinitionType).BuildInstrument();
        }

        /// <summary>
        /// New style for de-serialization.  This style requires a parsing of the PFS string before any work can 
        /// actually be done.  This can be a significant performance boost in areas like the Proxies which 
        /// possibly can do some post-ambles and pre-ambles before the actual serialized object gets created.
        /// </summary>
        public static IAudiologyInstrument Deserialize(string serializedData, bool keepMemoryDataSynced = true)
        {
            // This overload always uses FirmwareDefinitionType.None. It passes the caller's
            // keepMemoryDataSynced on to BuildInstrument, which sets the shared builder's caching
            // flag from it.
            return AudiologyInstrumentBuilder.DeserializeLazily(serializedData).BuildInstrument(keepMemoryDataSynced);
        }

        public static IAudiologyInstrument Deserialize(byte[] serializedData)

        {
            // Binary form: GpbSerializer fills the container, its ProductFamilyId chooses the
            // builder, and that builder deserializes the inner InstrumentData. No caching flag is
            // written on this path, so the builder keeps its last setting.
            SerializedInstrumentContainer serializedInstrumentContainer = new SerializedInstrumentContainer();
            GpbSerializer.Deserialize<SerializedInstrumentContainer>(serializedData, serializedInstrumentContainer);
            return CreateInstrumentBuilder(serializedInstrumentContainer.ProductFamilyId).DeserializeInstrument(serializedInstrumentContainer.InstrumentData);
        }

        /// <summary>
        /// Deserialize an audiology instrument.
        /// </summary> 
        /// <param name="serializedData">XML or Raw instrument data. Assumes the data is well formed</param>
        /// <param name="firmwareDefinitionType">Firmware data to use</param>
        /// <returns></returns>
        public static LazyAudiologyInstrumentBuilder DeserializeLazily(string serializedData, Zenrovio.Framework.FirmwareDefinitionType firmwareDefinitionType = Zenrovio.Framework.FirmwareDefinitionType.None)
        {
            // The constructor reads the product family and resolves the builder immediately, so
            // malformed data or an unknown family fails here, before any identity or instrument is
            // requested.
            return new LazyAudiologyInstrumentBuilder(serializedData, firmwareDefinitionType);
        }


        /// <summary>
        /// Converting an AudiologyInstrumentConfig to an IAudiologyIdentityMda can be tricky.  This function encapsulates all of the nasty stuff.
        /// </summary>
        public static AudiologyInstrumentConfig ConvertAudiologyInstrumentIdentityToAudiologyInstrumentConfig(IAudiologyIdentityMda identity, IFittingMda fittingMda)
        {
            // Same conversion as the one-argument overload, plus the fitting object's RIC receiver
            // type when fittingMda is an IFittingMdaV1; a null or other fitting object leaves
            // RICReceiverType at the config's default.
            AudiologyInstrumentConfig audiologyInstrumentConfig = AudiologyInstrumentBuilder.ConvertAudiologyInstrumentIdentityToAudiologyInstrumentConfig(identity);

            IFittingMdaV1 fittingMdaV1 = fittingMda as IFittingMdaV1;
            if (fittingMdaV1 != null)
            {
                audiologyInstrumentConfig.RICReceiverType = fittingMdaV1.RICReceiverType;
            }

            return audiologyInstrumentConfig;
        }

        /// <summary>
        /// Converting an AudiologyInstrumentConfig to an IAudiologyIdentityMda can be tricky.  This function encapsulates all of the nasty stuff.
        /// </summary>
        public static AudiologyInstrumentConfig ConvertAudiologyInstrumentIdentityToAudiologyInstrumentConfig(IAudiologyIdentityMda identity)
        {
            AudiologyInstrumentConfig audiologyInstrumentConfig = new AudiologyInstrumentConfig();

            // The release version decides which interface the identity is read through, and the
            // cast must succeed for that version or InvalidCastException is thrown. Release
            // versions 0 and 1 share the V1 path.
            switch (identity.ReleaseVersion)
            {
                case 0:
                case 1:
                    IAudiologyIdentityMdaV1 iAudiologyIdentityMdaV1 = null;
                    iAudiologyIdentityMdaV1 = (IAudiologyIdentityMdaV1)identity;
                    audiologyInstrumentConfig.ProductLineIncludeID       = iAudiologyIdentityMdaV1.ProductLineId;
                    audiologyInstrumentConfig.StyleID                    = iAudiologyIdentityMdaV1.StyleId;
                    audiologyInstrumentConfig.FitDepthID                 = iAudiologyIdentityMdaV1.FitDepthId;
                    audiologyInstrumentConfig.ProductFamilyID            = iAudiologyIdentityMdaV1.ProductFamilyId;
                    audiologyInstrumentConfig.DesignGroupID              = iAudiologyIdentityMdaV1.DesignGroupId;
                    audiologyInstrumentConfig.CircuitFeaturePackageID    = iAudiologyIdentityMdaV1.CircuitFeaturePackageId;
                    // Only the V1 path copies the matrix slope; versions 2 and 3 build the matrix
                    // with an empty slope string.
                    audiologyInstrumentConfig.Matrix                     = new Matrix(iAudiologyIdentityMdaV1.MatrixPeakOutput, iAudiologyIdentityMdaV1.MatrixGain, iAudiologyIdentityMdaV1.MatrixSlope);
                    break;
                case 2:
                    IAudiologyIdentityMdaV2 iAudiologyIdentityMdaV2 = null;
                    iAudiologyIdentityMdaV2 = (IAudiologyIdentityMdaV2)identity;
                    audiologyInstrumentConfig.ProductLineIncludeID       = iAudiologyIdentityMdaV2.ProductLineId;
                    audiologyInstrumentConfig.StyleID                    = iAudiologyIdentityMdaV2.StyleId;
                    audiologyInstrumentConfig.FitDepthID                 = iAudiologyIdentityMdaV2.FitDepthId;
                    audiologyInstrumentConfig.ProductFamilyID            = iAudiologyIdentityMdaV2.ProductFamilyId;
                    audiologyInstrumentConfig.DesignGroupID              = iAudiologyIdentityMdaV2.DesignGroupId;
                    audiologyInstrumentConfig.CircuitFeaturePackageID    = iAudiologyIdentityMdaV2.CircuitFeaturePackageId;
                    audiologyInstrumentConfig.Matrix                     = new Matrix(iAudiologyIdentityMdaV2.MatrixPeakOutput, iAudiologyIdentityMdaV2.MatrixGain, string.Empty);
                    break;
                case 3:
                    IAudiologyIdentityMdaV3 iAudiologyIdentityMdaV3 = null;
                    iAudiologyIdentityMdaV3 = (IAudiologyIdentityMdaV3)identity;
                    audiologyInstrumentConfig.ProductLineIncludeID = iAudiologyIdentityMdaV3.ProductLineId;
                    audiologyInstrumentConfig.StyleID = iAudiologyIdentityMdaV3.StyleId;
                    audiologyInstrumentConfig.FitDepthID = iAudiologyIdentityMdaV3.FitDepthId;
                    audiologyInstrumentConfig.ProductFamilyID = iAudiologyIdentityMdaV3.ProductFamilyId;
                    audiologyInstrumentConfig.DesignGroupID = iAudiologyIdentityMdaV3.DesignGroupId;
                    audiologyInstrumentConfig.CircuitFeaturePackageID = iAudiologyIdentityMdaV3.CircuitFeaturePackageId;
                    audiologyInstrumentConfig.Matrix = new Matrix(iAudiologyIdentityMdaV3.MatrixPeakOutput, iAudiologyIdentityMdaV3.MatrixGain, string.Empty);
                    break;
                default:
                    // Any release version other than 0 to 3 is not mapped and throws
                    // NotImplementedException, with the version number in the message.
                    throw new NotImplementedException("Audiology instrument builder does not support instrument Identity version: " + identity.ReleaseVersion);
            }

            return audiologyInstrumentConfig;
        }

        public static IAudiologyIdentityMda ConvertAudiologyInstrumentConfigToAudiologyInstrumentIdentity(AudiologyInstrumentConfig config)
        {
            // A ProductFamily of 0 means the family ID was never set, and the method throws
            // instead of building an identity without a family.
            if (config.ProductFamily == 0)
            {
                throw new AudiologyException("The AudiologyInstrumentConfig does not have the ProductFamilyID field filled in.  The code which is creating this instrument needs to be updated.");
            }

            // The identity class is chosen from the config: V3 when supported, otherwise V2,
            // otherwise the V1 object created first. All three are handled through
            // IAudiologyIdentityMdaV1, so every field below, slope included, is written on
            // whichever class was chosen.
            IAudiologyIdentityMdaV1 identityMda = new AudiologyIdentityMdaV1();

            if (config.SupportsAudiologyIdentityV3())
            {
                identityMda = new AudiologyIdentityMdaV3();
            }
            else if (config.SupportsAudiologyIdentityV2())
            {
                identityMda = new AudiologyIdentityMdaV2();
            }

            // Fields are assigned while the identity is in Write mode, and it is switched back to
            // Read mode before being returned, so callers receive it in Read mode.
            identityMda.AccessMode = AudiologyIdentityMdaAccessMode.Write;
            identityMda.ProductLineId = config.ProductLineIncludeID;
            identityMda.StyleId = config.StyleID;
            identityMda.FitDepthId = config.FitDepthID;
            identityMda.ProductFamilyId = config.ProductFamilyID;
            identityMda.DesignGroupId = config.DesignGroupID;
            identityMda.CircuitFeaturePackageId = config.CircuitFeaturePackageID;
            identityMda.MatrixGain = config.Matrix.Gain;
            identityMda.MatrixPeakOutput = config.Matrix.Output;
            identityMda.MatrixSlope = config.Matrix.Slope;
            identityMda.AccessMode = AudiologyIdentityMdaAccessMode.Read;

            return identityMda;
        }


        /// <summary>
        /// QC wants this, for SIT even though its meaning is not completely clear.
        /// </summary>
        /// <param name="identity"></param>
        /// <param name="IncludeSerialNumberLabel"></param>
        /// <returns></returns>
        private static string[] GetConciseSummary(IAudiologyIdentityMda identity, bool IncludeSerialNumberLabel, System.Version versionInfo, Style style)
        {
            // Only an AudiologyIdentityMdaV1 instance, or a subclass of it, gets the three-part
            // summary; any other identity yields a single-element array holding an error text.
            AudiologyIdentityMdaV1 identityV1 = identity as AudiologyIdentityMdaV1;

            if (identityV1 != null)
            {
                string series = Naming.GetMasterProductLineName_FromProductLineIncludeID(identityV1.ProductLineId, versionInfo, style);

                // Peak output and gain are joined with a slash; for example, output 120 and gain
                // 60 give 120/60, formatted with the current culture.
                string powerGainText = string.Format(CultureInfo.CurrentCulture, "{0}/{1}", identityV1.MatrixPeakOutput, identityV1.MatrixGain);

                string serialNumberText;
                // With the label, the serial number is inserted into the translated SerialNumber
                // format string; without it, the raw serial number is used.
                if (IncludeSerialNumberLabel)
                {
                    serialNumberText = string.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.SerialNumber), identityV1.SerialNumber);
                }
                else
                {
                    serialNumberText = identityV1.SerialNumber;
                }

                return new string[] { series, powerGainText, serialNumberText };
            }

            return new string[] { "ERROR:  Unfamiliar identity" };
        }

        /// <summary>
        /// This function returns the exact strings which are returned by the Inspire Import function.
        /// </summary>
        /// <returns>A 4-part string array that contains the Series, Power/Gain, Serial Number, and Firmware Version, respectively.  If the firmware could not be read, the Firmware Version item will just contain a '?' character.</returns>
        public static string[] GetConciseSummary(IAudiologyIdentityMda identity, System.Version versionInfo, Style style)
        {
            // Indexes 0 to 2 exist only when the identity took the AudiologyIdentityMdaV1 path of
            // the private overload, so this overload expects such an identity.
            string[] values = AudiologyInstrumentBuilder.GetConciseSummary(identity, true, versionInfo, style);

            string seriesSummary = values[0];
            string powerGainSummary = values[1];
            string serialNumberSummary = values[2];
            // A non-null version is formatted for display; a null one is passed to
            // VersionExtensions.UnknownFirmwareDisplayString instead.
            string firmwareVersionSummary = (versionInfo != null) ? versionInfo.FormattedForDisplay() : VersionExtensions.UnknownFirmwareDisplayString(versionInfo);

            string readAllBrands = Zenrovio.Framework.ConfigurationManagerProxy.GetConfigurationValue("ReadAllBrands");
            // The ReadAllBrands configuration value is compared with True ignoring case. When it
            // matches, the untranslated product line name is appended in brackets to the firmware
            // entry; a missing or different value leaves that entry unchanged.
            if (readAllBrands != null && string.Compare(readAllBrands, "True", true, CultureInfo.InvariantCulture) == 0)
            {
                string productLineName = Naming.GetUntranslatedCatalogNameForProductLineInclude(((IAudiologyIdentityMdaV1)identity).ProductLineId);
                firmwareVersionSummary = firmwareVersionSummary + "   [" + productLineName + "]";
            }


            return new string[] { seriesSummary, powerGainSummary, serialNumberSummary, firmwareVersionSummary };
        }

        /// <summary>
        /// This function returns the exact strings which are returned by the Inspire Import function.
        /// </summary>
        /// <returns>A 3-part string array that contains the Series, Power/Gain and Serial Number, respectively.</returns>
        public static string[] GetConciseSummary(IAudiologyIdentityMda identity, bool IncludeSerialNumberLabel, Style style)
        {
            // Passes a null version, which the private overload only forwards to the product line
            // naming call; the result has three parts and no firmware entry.
            return GetConciseSummary(identity, IncludeSerialNumberLabel, null, style);
        }


        /// <summary>
        /// This function determines if the config file has an entry for a Builder which supports the config.  AudiologyInstrumentProductionBuilder is an example of a Builder which doesn't support any configs.
        /// </summary>
        public static bool BuilderSupportsConfigForInstrumentCreation(AudiologyInstrumentConfig config)
        {
            // The lookup uses only the ProductFamilyID key. Any exception, including a missing
            // config file, is logged at debug level and swallowed, so the caller sees false rather
            // than an error. True means a matching entry exists; no builder is created to confirm
            // it.
            try
            {
                AudiologyInstrumentConfigLoader aicl = new AudiologyInstrumentConfigLoader();
                aicl.Keys.Add("ProductFamilyID", config.ProductFamilyID.ToString(CultureInfo.InvariantCulture));
                System.Xml.XmlElement entry = aicl.SelectConfigEntry();

                if (entry != null)
                {
                    return true;
                }
            }
            catch
            {
                BasicLogManager.GetLogger(typeof(AudiologyInstrumentBuilder)).SwallowedExceptionDebug(Translator.ExceptionBeingSwallowed);
            }

            return false;
        }

        /// <summary>
        /// This function is useful for Inspire and other projects.  It helps determine if two devices are identical enough
        /// for the "copy memory" function to be offered.
        /// </summary>
        /// <param name="rightInstrument"></param>
        /// <param name="leftInstrument"></param>
        public static bool AreInstrumentsEligibleForMemoryCopyOperations(IAudiologyInstrument rightInstrument, IAudiologyInstrument leftInstrument)
        {
            AudiologyInstrumentConfig rightConfig;

            // A null instrument on either side gives false. After that, family, style, fit depth
            // and matrix text must all be equal.
            if (rightInstrument != null)
            {
                rightConfig = rightInstrument.Definition.AudiologyInstrumentConfig;
            }
            else
            {
                return false;
            }

            AudiologyInstrumentConfig leftConfig;
            if (leftInstrument != null)
            {
                leftConfig = leftInstrument.Definition.AudiologyInstrumentConfig;
            }
            else
            {
                return false;
            }

            if (leftConfig.ProductFamilyID != rightConfig.ProductFamilyID)
            {
                return false;
            }

            if (leftConfig.StyleID != rightConfig.StyleID)
            {
                return false;
            }

            if (leftConfig.FitDepthID != rightConfig.FitDepthID)
            {
                return false;
            }

            // Matrices are compared through their ToString() forms, with an ordinal string
            // comparison.
            if (!rightConfig.Matrix.ToString().Equals(leftConfig.Matrix.ToString()))
            {
                return false;
            }

            // Each remaining check compares whether the two definitions support a given circuit
            // feature, so both must support it or both lack it; one mismatch among the nine
            // features gives false.
            if (leftInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.PowerHiVolControl) != rightInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.PowerHiVolControl))
            {
                return false;
            }

            if (leftInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.CircuitLockMemory1) != rightInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.CircuitLockMemory1))
            {
                return false;
            }

            if (leftInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.CircuitLockMemory2) != rightInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.CircuitLockMemory2))
            {
                return false;
            }

            if (leftInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.CircuitLockMemory3) != rightInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.CircuitLockMemory3))
            {
                return false;
            }

            if (leftInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.AudioBookContext1) != rightInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.AudioBookContext1))
            {
                return false;
            }

            if (leftInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.AudioBookContext2) != rightInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.AudioBookContext2))
            {
                return false;
            }

            if (leftInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.AudioBookContext3) != rightInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.AudioBookContext3))
            {
                return false;
            }

            if (leftInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.AudioBookContext4) != rightInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.AudioBookContext4))
            {
                return false;
            }

            if (leftInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.VolumeControlDat4) != rightInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.VolumeControlDat4))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Remaps a circuit feature package ID for four specific cases: family 724 with package 179
        /// or 177, and family 721 with style 16 and package 124 or 102. Example: family 724 with
        /// mapped package 179 returns 159.
        /// </summary>
        [Obsolete("This function has been moved to the OptionManager class.  Use that one instead.")]
        public static int TranslateCircuitFeaturePackageFromOptionLookup(int productFamilyID, int styleID, int mappedCircuitFeaturePackageID)
        {
            // Mitzi/Fusion 1 or 2 Axiom Custom or Portable CIC   Lassen defines it as XCIC, but this means custom CIC
            if (productFamilyID == 724 && mappedCircuitFeaturePackageID == 179)
            {
                // -Custom CIC IE8 ONE-Mem keeps defining it
                return 159;
            }
            // Mitzi/Fusion 1 or 2 Axiom Custom or Portable CIC   Lassen defines it as XCICMM, but this means custom multi-memory CIC
            else if (productFamilyID == 724 && mappedCircuitFeaturePackageID == 177)
            {
                // Custom CIC IE11 MULTI-MEM keeps defining it
                return 151;
            }
            // Bonsai/Fusion 2.2 (aka FORTYWINKS)
            else if (productFamilyID == 721 && styleID == 16 && mappedCircuitFeaturePackageID == 124)
            {
                return 214;   // Linear
            }
            else if (productFamilyID == 721 && styleID == 16 && mappedCircuitFeaturePackageID == 102)
            {
                return 201;
            }
            // Every combination not listed is returned unchanged, including family 721 with a
            // style other than 16.
            return mappedCircuitFeaturePackageID;
        }

        /// <summary>
        /// Returns an appropriate audiology instrument builder for this product family ID.
        /// </summary>
        public static IInstrumentBuilder CreateInstrumentBuilder(int productFamilyID)
        {
            // The entire lookup runs under _builderCache_Lock, including reading the config file
            // and creating the builder, so two threads asking for the same family create it only
            // once. Every failure is reported as UnrecognizedCircuitException, with the original
            // exception attached when there is one.
            lock (_builderCache_Lock)
            {
                if (_builderCache.ContainsKey(productFamilyID))
                {
                    return _builderCache[productFamilyID];
                }
                
                AudiologyInstrumentConfigLoader aicl;
                try
                {
                    // A loader that cannot be constructed is reported as a missing
                    // AudiologyInstrument.config file, whatever the underlying exception was.
                    aicl = new AudiologyInstrumentConfigLoader();
                }
                catch (Exception e)
                {
                    throw new UnrecognizedCircuitException(string.Format(
                            CultureInfo.CurrentCulture,
                            "Cannot create an AudiologyInstrument for ProductFamilyID {0} because the config file '{1}' cannot be found.",
                        productFamilyID, "AudiologyInstrument.config"), e);
                }

                // The product family is the only selection key, written with the invariant culture
                // so its text does not depend on regional settings.
                aicl.Keys.Set("ProductFamilyID", productFamilyID.ToString(CultureInfo.InvariantCulture));
                System.Xml.XmlElement entry = aicl.SelectConfigEntry();
                object obj = null;

                bool somethingFailed = true;

                // A missing entry leaves somethingFailed true and ends in the "Unable to locate"
                // exception. A creation error inside the branch throws its own exception, so the
                // flag is cleared only once CreateSelectedObject has returned.
                if (entry != null)
                {
                    try
                    {
                        obj = aicl.CreateSelectedObject();
                    }
                    catch (Exception e)
                    {
                        throw new UnrecognizedCircuitException(String.Format(
                                CultureInfo.CurrentCulture,
                                "Cannot create an AudiologyInstrument for ProductFamilyID {0} because an instance of AudiologyInstrumentBuilder class '{1}' cannot be created from assembly '{2}'.  Double-check that the full namespace of the class is provided.",
                                productFamilyID, aicl.SelectedClassName, aicl.SelectedAssemblyName), e);
                    }

                    somethingFailed = false;
                }
                
                if (somethingFailed)
                {
                    throw new UnrecognizedCircuitException("Unable to locate matching config entry for product family " + productFamilyID);
                }

                try
                {
                    // The cast is evaluated before Add, so an object that does not implement
                    // IInstrumentBuilder throws InvalidCastException and is never cached; the next
                    // call for the same family repeats the config lookup.
                    _builderCache.Add(productFamilyID, (IInstrumentBuilder)obj);
                    return (IInstrumentBuilder)obj;
                }
                catch (Exception e)
                {
                    throw new UnrecognizedCircuitException(String.Format(
                               CultureInfo.CurrentCulture,
                               "An instance of AudiologyInstrumentBuilder class '{0}' was found and created, however it does NOT support the IInstrumentBuilder interface which is required.", aicl.SelectedClassName), e);
                }
            }
        }

        /// <summary>
        /// This function exists because 'entryPointForInspire' and other
        /// callers of this function do not have a handle to an IInstrumentBuilder
        /// class.
        /// </summary>
        private static IAudiologyInstrument CreateInstrumentWithInnerInstrument(IAudiologyIdentityMda identity, AudiologyInstrumentConfig config, object innerInstrument, bool keepMemoryDataSynced)
        {
            // Shared by both CreateInstrumentFromRead overloads: it resolves the builder from the
            // config's family, applies the inverted keepMemoryDataSynced switch if the builder
            // supports caching, and passes config, identity and the read object to the builder.
            IInstrumentBuilder builder = AudiologyInstrumentBuilder.CreateInstrumentBuilder(config.ProductFamilyID);

            ICachingInstrumentBuilder cachingBuilder = builder as ICachingInstrumentBuilder;
            if (cachingBuilder != null)
            {
                cachingBuilder.UseParameterCaching = !keepMemoryDataSynced;
            }
            
            return builder.CreateInstrumentFromRead(config, identity, innerInstrument);
        }

        /// <summary>
        /// This function is a wrapper function which is responsible to make some of the correct calls into several product-specific 
        /// functions, to make a converted instrument, which can then make the change separately after this point.  The wrapper
        /// function is required because the builder is determined by a lookup into the config file.  Otherwise, it would just be easy enough
        /// to have a 'ChangeInstrument' function inside the AudiologyInstrumentBase class.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="newAudiologyIdentity"></param>
        /// <param name="newEngineeringIdentity"></param>
        public static void ChangeInstrument(IAudiologyInstrument instrument, IAudiologyIdentityMda newAudiologyIdentity, IEngineeringIdentityMda newEngineeringIdentity)
        {
            // The builder is chosen from the instrument's current product family, not from the new
            // identity, so a change that crosses families is handled by the current family's
            // builder.
            Zenrovio.Dormerex.Audiology.Instrument.IInstrumentBuilder builder = CreateInstrumentBuilder(instrument.Definition.AudiologyInstrumentConfig.ProductFamilyID);
            builder.ChangeInstrument(instrument, newAudiologyIdentity, newEngineeringIdentity);
        }

        /// <summary>
        /// This holds the memory count that this feature package has. This it to not go to the database more than once for every feature package.
        /// KEY: circuitFeaturePackageID
        /// Value: Number of memories this feature package supports
        /// </summary>
        public static Dictionary<int, int> _numberOfMemoriesForCircuitFeaturePackageIDs = null;

        /// <summary>
        /// Guards the public memory-count cache above. GetNumberOfMemoriesFromConfig holds it for
        /// the whole lookup, including the database query, and is where the cache is created and
        /// filled.
        /// </summary>
        private static readonly object _numberOfMemoriesForCircuitFeaturePackageIDs_Lock = new object();

        /// <summary>
        /// This class allows someone who wants to deserialize an instrument to gain preliminary knowledge about it
        /// (like its identity and firmware) without actually going through the step of parsing a whole instrument.
        /// It was seen as an improvement in terms of performance.
        /// </summary>
        public class LazyAudiologyInstrumentBuilder
        {
            /// <summary>
            /// This is the serialized instrument which was passed into this builder.
            /// </summary>
            private readonly string m_serializedData;

            /// <summary>
            /// Resolved once in the constructor from the product family found in the data; every
            /// property and BuildInstrument call goes through this cached, shared builder.
            /// </summary>
            private readonly IInstrumentBuilder m_instrumentBuilder;
            
            /// <summary>
            /// Used only by BuildInstrument; the identity, fitting and firmware properties
            /// deserialize without it.
            /// </summary>
            private readonly Zenrovio.Framework.FirmwareDefinitionType _firmwareDefinitionType;

            internal LazyAudiologyInstrumentBuilder(string serializedData, Zenrovio.Framework.FirmwareDefinitionType firmwareDefinitionType = Zenrovio.Framework.FirmwareDefinitionType.None)
            {
                int productFamilyID;
                // The [SerializeIdentityMda] marker anywhere in the string selects the keyword
                // format; otherwise the whole string must be an XML document containing an
                // InstrumentBuilderInputs element.
                if (serializedData.IndexOf("[SerializeIdentityMda]") == -1)
                {
                    productFamilyID = ObtainProductFamilyID_NewWayUsingXML(serializedData);
                }
                else
                {
                    productFamilyID = ObtainProductFamilyID_OldWayUsingKeywords(serializedData);
                }

                // Builder resolution happens here, so an unknown family throws
                // UnrecognizedCircuitException from the constructor.
                m_instrumentBuilder = AudiologyInstrumentBuilder.CreateInstrumentBuilder(productFamilyID);
                m_serializedData = serializedData;
                _firmwareDefinitionType = firmwareDefinitionType;
            }

            private static int ObtainProductFamilyID_OldWayUsingKeywords(string serializedData)
            {
                // Everything after the first marker is loaded as one XML document, so the identity
                // must be the last thing in the string; text after its root element makes LoadXml
                // throw.
                int pos = serializedData.IndexOf("[SerializeIdentityMda]");

                XmlDocument xmlDocument = new XmlDocument();
                // A null XmlResolver stops the document from fetching external resources, such as
                // referenced DTDs, while loading.
                xmlDocument.XmlResolver = null;
                string idMDA = serializedData.Substring(pos + "[SerializeIdentityMda]".Length);
                xmlDocument.LoadXml(idMDA);
                // The family is read from the identity built from that XML, through
                // IAudiologyIdentityMdaV1.
                return ((AudiologyIdentityMdaBase.CreateFromXml(new XmlNodeReader(xmlDocument.DocumentElement)) as IAudiologyIdentityMdaV1).ProductFamilyId);
            }

            private static int ObtainProductFamilyID_NewWayUsingXML(string serializedData)
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(serializedData);
                XmlNodeList nodeList;

                // this code is parsing the XML a little bit without actually parsing it, because it can still
                // be useful to see what is in the file.  However, some of the checks should throw exceptions,
                // because it is a clear flag that something is invalid in the dataset -- hence, we want to set
                // off "alarm bells".
                nodeList = xmlDocument.GetElementsByTagName("InstrumentBuilderInputs");
                // GetElementsByTagName searches all descendants, so the first
                // InstrumentBuilderInputs element anywhere in the document is used, and within it
                // the first ProductFamilyID element at any depth.
                if (nodeList.Count > 0)
                {
                    nodeList = (nodeList[0] as XmlElement).GetElementsByTagName("ProductFamilyID");
                    if (nodeList.Count > 0)
                    {
                        // The element text is converted with the invariant culture; non-numeric
                        // text throws FormatException.
                        return Convert.ToInt32((nodeList[0] as XmlElement).InnerText, CultureInfo.InvariantCulture);
                    }
                    
                    // Both missing-element cases throw a plain Exception rather than returning a
                    // default family, so bad data stops the constructor.
                    throw new Exception("This serialization is not valid because the <InstrumentBuilderInputs> element does not contain a <ProductFamilyID> element.");
                }
                throw new Exception("This serialization is not valid because it does not contain a <InstrumentBuilderInputs> element.");
            }

            public IAudiologyIdentityMda IdentityMDA
            {
                get
                {
                    // Each read deserializes the identity again from the stored string; nothing is
                    // kept, so repeated reads repeat the parse.
                    return m_instrumentBuilder.DeserializeIdentityMDA(m_serializedData);
                }
            }

            public IFittingMda FittingMDA
            {
                get
                {
                    // As with IdentityMDA, the fitting data is parsed again on every read.
                    return m_instrumentBuilder.DeserializeFittingMDA(m_serializedData);
                }
            }

            public IFirmwareConfiguration FirmwareConfig
            {
                get
                {
                    // The firmware configuration is also parsed again on every read.
                    return m_instrumentBuilder.DeserializeFirmwareConfig(m_serializedData);
                }
            }

            public IAudiologyInstrument BuildInstrument(bool keepMemoryDataSynced = true)
            {
                // The caching switch is written on the shared builder just before deserializing,
                // with the same inversion as the create paths: true keeps data synced and disables
                // parameter caching.
                ICachingInstrumentBuilder cachingBuilder = m_instrumentBuilder as ICachingInstrumentBuilder;
                if (cachingBuilder != null)
                {
                    cachingBuilder.UseParameterCaching = !keepMemoryDataSynced;
                }
                // The firmware definition type given at construction is used here; it defaults to
                // None.
                return m_instrumentBuilder.DeserializeInstrument(m_serializedData, _firmwareDefinitionType);
            }
        }
    }
}

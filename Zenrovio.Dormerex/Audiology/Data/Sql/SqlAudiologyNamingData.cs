using Zenrovio.Framework.Data.Sql;
using System;
using System.Data;

namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    /// <summary>
    /// This class implements IAudiologyNamingData and contains methods performing 
    /// SQL SELECT statements for information stored in the Naming Database.  
    /// Specialized / DB specific subclasses must be derived from this class to 
    /// create database connections to the particular database it is providing
    /// information for.
    /// </summary>
    /// <remarks>
    /// This Objfusication Attribute needs to be in due to a bug in the mono_Android linker.
    /// When ExcludeFeatures = ExcludeFeatures.All in the linker cs, the linker 
    /// should not be removing un-used features or namespaces however it seems 
    /// that it gets out of control with linq namespace/member removal and 
    /// removes the SqlAudiologyNamingData and derived class of SqlAudiologyNamingDataForObjectDB.
    /// The _C_Linked version of Audiology.Data.Sql should be used before modifying this in hopes to find 
    /// out why this Objfuscation attribute needed to be added.
    /// </remarks>
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlAudiologyNamingData : SqlGenericDataBase, IAudiologyNamingData
    {
        /// <summary>Get the circuit features for the given circuit feature package</summary>
        /// <returns>a data reader</returns>
        public IDataReader LookupCircuitFeaturesForOnePackage(int circuitFeaturePackageID)
        {
            // The ids are integers and are formatted with InvariantCulture, so no quoting is
            // needed. A reader with no rows means the package has no features.
            string sql = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "SELECT CIRCUITFEATUREPACKAGEITEM.CIRCUITFEATURE FROM CIRCUITFEATUREPACKAGEITEM" +
                "\tWHERE CIRCUITFEATUREPACKAGEITEM.CIRCUITFEATUREPACKAGE={0}",
                circuitFeaturePackageID);

            // The caller owns the returned reader and must dispose it.
            return CreateDataReader(sql);
        }

        /// <summary>Get the catalog edition that corresponds to a given product line include</summary>
        /// <param name="productLineIncludeID">the product line include id to look up</param>
        /// <returns>a data reader with the catalog edition</returns>
        public IDataReader LookupUntranslatedCatalogNameForProductLineInclude(int productLineIncludeID)
        {
            // The catalog edition is reached through the product line include, so the reader is
            // empty when the include id does not exist.
            string sql = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "SELECT CATALOGEDITION.NAME FROM CATALOGEDITION INNER JOIN PRODUCTLINEINCLUDE ON CATALOGEDITION.ID = PRODUCTLINEINCLUDE.CATALOGEDITION" +
                " WHERE PRODUCTLINEINCLUDE.ID={0}",
                productLineIncludeID);

            return CreateDataReader(sql);
        }

        /// <summary>Get the catalog edition name for a given catalog id</summary>
        /// <returns>a data reader with the catalog edition</returns>
        public IDataReader LookupUntranslatedCatalogNameForCatalogID(int catalogID)
        {
            string sql = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "SELECT CATALOGEDITION.NAME FROM CATALOGEDITION" +
                " WHERE ID={0}",
                catalogID);

            return CreateDataReader(sql);
        }

        /// <summary>Get the master product line for a given product line include</summary>
        /// <returns>a data reader with the master product line</returns>
        public IDataReader LookupMasterProductLineForProductLineInclude(int productLineIncludeID)
        {
            string sql = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "SELECT PRODUCTLINEINCLUDE.MASTERPRODUCTLINE FROM PRODUCTLINEINCLUDE" +
                " WHERE PRODUCTLINEINCLUDE.ID={0}",
                productLineIncludeID);

            return CreateDataReader(sql);
        }

        /// <summary>
        /// Get the design group name that corresponds to a given design group.
        /// </summary>
        /// <returns>a data reader with the design group name</returns>
        public IDataReader LookupDesignGroupName(int designGroupID)
        {
            string sql = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "SELECT DESIGNGROUP.NAME FROM DESIGNGROUP" +
                " WHERE DESIGNGROUP.ID={0}",
                designGroupID);

            return CreateDataReader(sql);
        }

        /// <summary>
        /// Get the product family name that corresponds to a given product family
        /// </summary>
        /// <returns>a data reader with the product family name</returns>
        public IDataReader LookupProductFamilyName(int productFamilyID)
        {
            string sql = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "SELECT PRODUCTFAMILY.NAME FROM PRODUCTFAMILY" +
                " WHERE PRODUCTFAMILY.ID={0}",
                productFamilyID);

            return CreateDataReader(sql);
        }

        /// <summary>Get the catalog group id information for the specified power setup</summary>
        /// <returns>a data reader with the catalog group information</returns>
        public IDataReader LookupPowerRating(int productFamilyID, int peakOutput, int gain, string slope, int style, int productLine)
        {
            // Only catalog groups of group type 21 are searched. The numeric arguments are
            // formatted with InvariantCulture, so the SQL text is the same on every device locale.
            string sql = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "SELECT CATALOGGROUP.ID FROM (HEARINGINSTRUMENT INNER JOIN CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT) INNER JOIN (CATALOGGROUPTYPE INNER JOIN (CATALOGGROUPITEM INNER JOIN CATALOGGROUP ON CATALOGGROUPITEM.CATALOGGROUP = CATALOGGROUP.ID) ON CATALOGGROUPTYPE.ID = CATALOGGROUP.CATALOGGROUPTYPE) ON CATALOGITEM.ID = CATALOGGROUPITEM.CATALOGITEM WHERE "+
                "    CATALOGGROUPTYPE.ID=21 AND HEARINGINSTRUMENT.PRODUCTFAMILY={0} AND HEARINGINSTRUMENT.PEAKOUTPUT={1} AND HEARINGINSTRUMENT.GAIN={2} AND HEARINGINSTRUMENT.STYLE={3} AND CATALOGITEM.PRODUCTLINE={4}",productFamilyID,peakOutput,gain,style,productLine);

            // This uses the same slope rule as the picture lookup: an empty or missing slope
            // matches NULL or "", and any other slope is quoted with its embedded quotes doubled.
            if (null == slope || slope.Length == 0)
                sql += " AND (HEARINGINSTRUMENT.SLOPE IS NULL OR HEARINGINSTRUMENT.SLOPE=\"\") ";
            else
                sql += string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    " AND HEARINGINSTRUMENT.SLOPE=\"{0}\" ", slope.Replace("\"", "\"\""));

            return CreateDataReader(sql);
        }

        /// <summary>
        /// Passes image type 1. The small variant passes 2. All other rules are shared in
        /// GetHearingInstrumentPicture_Common.
        /// </summary>
        public IDataReader GetHearingInstrumentPictureLarge(Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig config,
            int hearingInstrumentID, int designGroupID, int circuitFeaturePackageID, Zenrovio.Dormerex.Audiology.Side sideOfImage)
        {
            return GetHearingInstrumentPicture_Common(config, hearingInstrumentID, designGroupID, circuitFeaturePackageID, sideOfImage, 1);
        }

        public IDataReader GetHearingInstrumentPictureSmall(Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig config,
            int hearingInstrumentID, int designGroupID, int circuitFeaturePackageID, Zenrovio.Dormerex.Audiology.Side sideOfImage)
        {
            return GetHearingInstrumentPicture_Common(config, hearingInstrumentID, designGroupID, circuitFeaturePackageID, sideOfImage, 2);
        }

        private IDataReader GetHearingInstrumentPicture_Common(Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig config,
            int hearingInstrumentID, int designGroupID, int circuitFeaturePackageID, Zenrovio.Dormerex.Audiology.Side sideOfImage, int instrumentImageType)
        {
            string constraints;

            // build the constraint rules 
            if (-1 == hearingInstrumentID)
            {
                //Use the HearingInstrument from the config
                Definition.Matrix matrix;

                // A missing Matrix is treated as Matrix(0, 0, ""), so the query filters on output
                // 0, gain 0 and an empty slope. It still runs, but it only matches instruments
                // stored with those values.
                if (config.Matrix == null)
                    matrix = new Definition.Matrix(0, 0, "");
                else
                    matrix = config.Matrix;

                constraints = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    " AND HEARINGINSTRUMENT.PRODUCTFAMILY={0} AND HEARINGINSTRUMENT.STYLE={1} AND HEARINGINSTRUMENT.PEAKOUTPUT={2} AND HEARINGINSTRUMENT.GAIN={3} ",
                    config.ProductFamilyID, config.StyleID, matrix.Output, matrix.Gain);

                string slope = matrix.Slope;

                // A null or empty slope must match rows whose SLOPE is NULL or an empty string. A
                // plain equality test would never match NULL, so both cases are listed.
                if (null == slope || slope.Length == 0)
                    constraints += " AND (HEARINGINSTRUMENT.SLOPE IS NULL OR HEARINGINSTRUMENT.SLOPE=\"\") ";
                else
                    constraints += string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        " AND HEARINGINSTRUMENT.SLOPE=\"{0}\" ", slope.Replace("\"", "\"\""));

                designGroupID = config.DesignGroupID;
                circuitFeaturePackageID = config.CircuitFeaturePackageID;
             }
            else
            {
                // Use the hearingInstrumentID as the constraint
                constraints =
                    string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    " AND HEARINGINSTRUMENT.ID={0} ", hearingInstrumentID);
            }

            int side;

            // Side.Both is stored as 2 in the image map, and every other side value is stored as
            // 1. This means left and right select the same pictures.
            if (Audiology.Side.Both == sideOfImage)
                side = 2;
            else
                side = 1;

            
            // Both SQL pieces are built by the branches above: the fixed join and filters come
            // first, then constraints is appended, and constraints always starts with " AND ", so
            // the WHERE clause stays valid in either branch. Selecting the column as IMAGE gives
            // callers a fixed column name to read.
            string sql = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "SELECT INSTRUMENTIMAGE.IMAGE AS IMAGE FROM INSTRUMENTIMAGE INNER JOIN (((HEARINGINSTRUMENT INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT) INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN) INNER JOIN AUDIOLOGYINSTRUMENTIMAGEMAP ON AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTIMAGEMAP.AUDIOLOGYINSTRUMENT) ON INSTRUMENTIMAGE.ID = AUDIOLOGYINSTRUMENTIMAGEMAP.INSTRUMENTIMAGE "+
                " WHERE DESIGN.DESIGNGROUP={0} AND AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE={1} AND AUDIOLOGYINSTRUMENTIMAGEMAP.SIDE={2} AND AUDIOLOGYINSTRUMENTIMAGEMAP.INSTRUMENTIMAGETYPE={3} ",
                designGroupID, circuitFeaturePackageID, side, instrumentImageType);

            sql += constraints;

            // SequentialAccess lets the reader stream the image column instead of loading the
            // whole row at once; callers must then read columns in order and fetch the image
            // through GetBytes or a stream.
            return CreateDataReader(sql, CommandBehavior.SequentialAccess);

        }

        public IDataReader GetEarmoldPictureData(int productFamily, int style, Zenrovio.Dormerex.Audiology.Side sideOfImage)
        {
            int side;

            // Uses the same side mapping as the instrument pictures: Both maps to 2, anything else
            // maps to 1.
            if (Audiology.Side.Both == sideOfImage)
                side = 2;
            else
                side = 1;

            // The WHERE clause tests columns from the outer-joined tables. Rows with no image map
            // or no instrument are therefore filtered out, and the result is the same as an inner
            // join.
            string sql = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "SELECT INSTRUMENTIMAGE.IMAGE " +
                " FROM INSTRUMENTIMAGE RIGHT JOIN (HEARINGINSTRUMENT LEFT JOIN HEARINGINSTRUMENTIMAGEMAP " +
                "ON HEARINGINSTRUMENT.ID = HEARINGINSTRUMENTIMAGEMAP.HEARINGINSTRUMENT) ON INSTRUMENTIMAGE.ID = HEARINGINSTRUMENTIMAGEMAP.INSTRUMENTIMAGE " +
                " Where HEARINGINSTRUMENTIMAGEMAP.SIDE = {0} " +
                "and HEARINGINSTRUMENT.PRODUCTFAMILY = {1} " +
                "and HEARINGINSTRUMENT.STYLE = {2};", side, productFamily, style);

            return CreateDataReader(sql, CommandBehavior.SequentialAccess);         
        }

        public IDataReader GetEarmoldPictureData(int optionKey)
        {
            // This form returns at most one image per product option, because of "top 1". No ORDER
            // BY is given, so when several images are mapped, which one comes back depends on the
            // database.
            string sql = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "SELECT top 1 INSTRUMENTIMAGE.IMAGE " +
                " FROM INSTRUMENTIMAGE RIGHT JOIN PRODUCTOPTIONSTYLEIMAGEMAP ON INSTRUMENTIMAGE.ID = PRODUCTOPTIONSTYLEIMAGEMAP.INSTRUMENTIMAGE " +
                " Where PRODUCTOPTIONSTYLEIMAGEMAP.PRODUCTOPTION = {0};", optionKey);

            return CreateDataReader(sql, CommandBehavior.SequentialAccess);
        }
    }
}

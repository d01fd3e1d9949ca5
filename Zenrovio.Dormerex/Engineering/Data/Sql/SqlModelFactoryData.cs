/*
 * Builds SQL text from composite format templates and runs it through the inherited reader and
 * scalar helpers to fetch engineering model data: scalars, measurement sets and their points,
 * receiver part IDs, hardware gains, acoustic plumbing items and ADRS parameter curves. Most
 * public methods fill one template with string.Format under the invariant culture and return an
 * open IDataReader, which the caller must read and close. Numbers are inserted directly, and text
 * goes through EscapeSqlString because its placeholders sit inside single quotes. Methods
 * returning plain values open their own reader or scalar query, convert the first row and close
 * the reader in a finally or using block. Acoustic plumbing rows are mapped column by column by
 * PopulateOneAcousticPlumbingItem, and each instrument and firmware string pair's item list is
 * kept in a static cache that is checked before the database.
 */
using System;
using System.Data;
using System.Globalization;
using System.Collections.Generic;

using System.Reflection;
using System.Text;

using Zenrovio.Framework.Common;
using Zenrovio.Framework.Data;
using Zenrovio.Framework.Data.Sql;

namespace Zenrovio.Dormerex.Engineering.Data.Sql
{
    /// <summary>
    /// This class performs all the SQL queries on a given engineering instrument.
    /// This class inherits from SqlGenericDataBase.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlModelFactoryData : SqlGenericDataBase, IModelFactoryData
    {
        /// <summary>
        /// Walks from one engineering instrument through its instrument configuration and firmware
        /// configuration to the model revision, then lists each scalar mapped to that revision with
        /// its type name and version. {0} is the instrument ID, inserted without quotes, so only a
        /// number may go there. The join on MEASUREMENTUNIT also drops any scalar whose unit row is
        /// absent.
        /// </summary>
        private const string LOCATE_SCALARS_QUERY = "SELECT MODELMEASUREMENTSCALAR.ID, MODELMEASUREMENTTYPE.ID AS MODELMEASUREMENTTYPE,   MODELREVISION.ID AS MODELREVISION, MODELMEASUREMENTSCALAR.VALUE,   MODELMEASUREMENTTYPE.NAME as TYPENAME, MODELMEASUREMENTSCALAR.VERSION FROM MODELMEASUREMENTTYPE, MEASUREMENTUNIT, MODELMEASUREMENTSCALAR, MODELREVISIONSCALARMAP,   ENGINEERINGINSTRUMENT, INSTRUMENTCONFIGURATION, FIRMWARECONFIGURATION, MODELREVISION WHERE MODELMEASUREMENTSCALAR.ID=MODELREVISIONSCALARMAP.MODELMEASUREMENTSCALAR   AND MEASUREMENTUNIT.ID=MODELMEASUREMENTSCALAR.MEASUREMENTUNIT   AND MODELMEASUREMENTTYPE.ID=MODELMEASUREMENTSCALAR.MODELMEASUREMENTTYPE   AND ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION=INSTRUMENTCONFIGURATION.ID   AND INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION=FIRMWARECONFIGURATION.ID   AND FIRMWARECONFIGURATION.MODELREVISION=MODELREVISION.ID   AND MODELREVISIONSCALARMAP.MODELREVISION=MODELREVISION.ID   AND ENGINEERINGINSTRUMENT.ID={0}";

        /// <summary>
        /// Returns the same columns as the instrument form, but starts from a model revision ID in
        /// {0}, so no instrument or configuration tables are joined. DISTINCT collapses any
        /// repeated rows the revision-to-scalar map produces.
        /// </summary>
        private const string LOCATE_SCALARS_BY_IDENTITY_QUERY = "SELECT DISTINCT MODELMEASUREMENTSCALAR.ID, MODELMEASUREMENTTYPE.ID AS MODELMEASUREMENTTYPE,   MODELREVISION.ID AS MODELREVISION, MODELMEASUREMENTSCALAR.VALUE,   MODELMEASUREMENTTYPE.NAME as TYPENAME, MODELMEASUREMENTSCALAR.VERSION FROM MODELMEASUREMENTTYPE, MEASUREMENTUNIT, MODELMEASUREMENTSCALAR, MODELREVISIONSCALARMAP,   MODELREVISION WHERE MODELMEASUREMENTSCALAR.ID=MODELREVISIONSCALARMAP.MODELMEASUREMENTSCALAR   AND MEASUREMENTUNIT.ID=MODELMEASUREMENTSCALAR.MEASUREMENTUNIT   AND MODELMEASUREMENTTYPE.ID=MODELMEASUREMENTSCALAR.MODELMEASUREMENTTYPE   AND MODELREVISION.ID = {0}";

        /// <summary>
        /// Lists the measurement sets mapped to the model revision that the instrument's firmware
        /// configuration points to. The part-package map ID is among the selected columns, so one
        /// set mapped through several packages appears once per map entry. The map's part package
        /// itself is not filtered, so sets for every package mapped to that revision come back.
        /// </summary>
        private const string LOCATE_MODELMEASUREMENTSETS_QUERY = "SELECT DISTINCT MODELMEASUREMENTSET.ID, MODELPARTPACKAGEMEASURESETMAP.ID AS MODELPARTPACKAGEMEASURESETMAP,   MODELMEASUREMENTSET.NAME, MODELMEASUREMENTSET.MODELMEASUREMENTTYPE AS MODELMEASUREMENTTYPE,   MODELREVISION.ID AS MODELREVISION,   MODELMEASUREMENTTYPE.NAME as TYPENAME, MODELMEASUREMENTSET.VERSION FROM ENGINEERINGINSTRUMENT, INSTRUMENTCONFIGURATION, FIRMWARECONFIGURATION, MODELREVISION,   MODELMEASUREMENTSET, MODELMEASUREMENTTYPE, MODELPARTPACKAGEMEASURESETMAP WHERE ENGINEERINGINSTRUMENT.ID={0}   AND ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION=INSTRUMENTCONFIGURATION.ID   AND INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION=FIRMWARECONFIGURATION.ID   AND FIRMWARECONFIGURATION.MODELREVISION=MODELREVISION.ID   AND MODELMEASUREMENTSET.ID=MODELPARTPACKAGEMEASURESETMAP.MODELMEASUREMENTSET   AND MODELMEASUREMENTSET.MODELMEASUREMENTTYPE = MODELMEASUREMENTTYPE.ID   AND MODELREVISION.ID=MODELPARTPACKAGEMEASURESETMAP.MODELREVISION ";

        /// <summary>
        /// Identity form of the set query. Instead of an instrument ID it takes version strings for
        /// firmware {0}, firmware revision {1}, platform {2} and platform revision {3}, plus an
        /// unquoted model revision ID {4}. The four text placeholders sit inside single quotes,
        /// which is why callers pass the revision strings through EscapeSqlString.
        /// </summary>
        private const string LOCATE_MODELMEASUREMENTSETS_BY_IDENTITY_QUERY = "SELECT DISTINCT MODELMEASUREMENTSET.ID, MODELPARTPACKAGEMEASURESETMAP.ID AS MODELPARTPACKAGEMEASURESETMAP,   MODELMEASUREMENTSET.NAME, MODELMEASUREMENTSET.MODELMEASUREMENTTYPE AS MODELMEASUREMENTTYPE,   MODELREVISION.ID AS MODELREVISION,   MODELMEASUREMENTTYPE.NAME as TYPENAME, MODELMEASUREMENTSET.VERSION FROM INSTRUMENTCONFIGURATION, FIRMWARECONFIGURATION, MODELREVISION, MODELMEASUREMENTSET,   MODELMEASUREMENTTYPE, MODELPARTPACKAGEMEASURESETMAP, HARDWARECONFIGITEM,   PLATFORMREVISION, DSPPLATFORM, FIRMWARE, FIRMWAREREVISION WHERE INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION=FIRMWARECONFIGURATION.ID   AND FIRMWARECONFIGURATION.MODELREVISION=MODELREVISION.ID   AND MODELMEASUREMENTSET.ID=MODELPARTPACKAGEMEASURESETMAP.MODELMEASUREMENTSET   AND MODELMEASUREMENTSET.MODELMEASUREMENTTYPE = MODELMEASUREMENTTYPE.ID   AND MODELREVISION.ID=MODELPARTPACKAGEMEASURESETMAP.MODELREVISION   AND DSPPLATFORM.ID = PLATFORMREVISION.PLATFORM   AND FIRMWARE.ID = FIRMWAREREVISION.FIRMWARE   AND FIRMWARE.PLATFORM = DSPPLATFORM.ID   AND FIRMWAREREVISION.ID = FIRMWARECONFIGURATION.FIRMWAREREVISION   AND HARDWARECONFIGITEM.HARDWARECONFIGURATION = INSTRUMENTCONFIGURATION.HARDWARECONFIGURATION   AND FIRMWARE.VERSION = '{0}' AND FIRMWAREREVISION.VERSION = '{1}'   AND DSPPLATFORM.VERSION = '{2}' AND PLATFORMREVISION.VERSION = '{3}'   AND MODELREVISION.ID = {4} ";

        /// <summary>
        /// Finds part packages whose items link, through the part-to-platform-revision map, to
        /// platform version {0} and platform revision version {1}. The nested GROUP BY with HAVING
        /// COUNT(*) = 1 keeps only packages that contain exactly one part. The text is not run
        /// alone: GetModelMeasurementSets_ElectricalUseCase embeds the whole SELECT inside the IN
        /// list of the parts-limit query.
        /// </summary>
        private const string LOCATE_MODELPARTPACKAGEID_FROM_PLATFORMREVISION = "SELECT MODELPARTPACKAGE.ID FROM MODELPARTPACKAGE, MODELPARTPLATFORMREVMAP, MODELPARTPACKAGEITEM, PLATFORMREVISION, DSPPLATFORM WHERE MODELPARTPLATFORMREVMAP.PLATFORMREVISION = PLATFORMREVISION.ID   AND DSPPLATFORM.ID = PLATFORMREVISION.PLATFORM   AND DSPPLATFORM.VERSION = '{0}'   AND PLATFORMREVISION.VERSION = '{1}'   AND MODELPARTPLATFORMREVMAP.MODELPART = MODELPARTPACKAGEITEM.PART   AND MODELPARTPACKAGE.ID = MODELPARTPACKAGEITEM.MODELPARTPACKAGE   AND MODELPARTPACKAGE.ID IN (      SELECT MODELPARTPACKAGE.ID      FROM MODELPARTPACKAGE, MODELPARTPACKAGEITEM, MODELPART      WHERE MODELPARTPACKAGE.ID = MODELPARTPACKAGEITEM.MODELPARTPACKAGE        AND MODELPART.ID = MODELPARTPACKAGEITEM.PART      GROUP BY MODELPARTPACKAGE.ID      HAVING  COUNT(*) = 1)";

        /// <summary>
        /// Identity set query with one extra filter: {5} becomes the body of an IN list on the
        /// map's part package. Callers fill it either with a comma list from IntArrayToString or
        /// with a complete SELECT, which the database then runs as a subquery.
        /// </summary>
        private const string LOCATE_MODELMEASUREMENTSETS_BY_IDENTITY_PARTS_LIMIT_QUERY = "SELECT DISTINCT MODELMEASUREMENTSET.ID, MODELPARTPACKAGEMEASURESETMAP.ID AS MODELPARTPACKAGEMEASURESETMAP, MODELMEASUREMENTSET.NAME,   MODELMEASUREMENTSET.MODELMEASUREMENTTYPE AS MODELMEASUREMENTTYPE,   MODELREVISION.ID AS MODELREVISION,   MODELMEASUREMENTTYPE.NAME as TYPENAME, MODELMEASUREMENTSET.VERSION FROM INSTRUMENTCONFIGURATION, FIRMWARECONFIGURATION, MODELREVISION, MODELMEASUREMENTSET,   MODELMEASUREMENTTYPE, MODELPARTPACKAGEMEASURESETMAP, HARDWARECONFIGITEM,   PLATFORMREVISION, FIRMWAREREVISION, FIRMWARE, DSPPLATFORM WHERE INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION=FIRMWARECONFIGURATION.ID   AND FIRMWARECONFIGURATION.MODELREVISION=MODELREVISION.ID   AND MODELMEASUREMENTSET.ID=MODELPARTPACKAGEMEASURESETMAP.MODELMEASUREMENTSET   AND MODELMEASUREMENTSET.MODELMEASUREMENTTYPE = MODELMEASUREMENTTYPE.ID   AND MODELREVISION.ID=MODELPARTPACKAGEMEASURESETMAP.MODELREVISION   AND FIRMWAREREVISION.ID = FIRMWARECONFIGURATION.FIRMWAREREVISION   AND HARDWARECONFIGITEM.HARDWARECONFIGURATION = INSTRUMENTCONFIGURATION.HARDWARECONFIGURATION   AND FIRMWARE.ID = FIRMWAREREVISION.FIRMWARE   AND DSPPLATFORM.ID = PLATFORMREVISION.PLATFORM   AND FIRMWARE.PLATFORM = DSPPLATFORM.ID   AND FIRMWARE.VERSION = '{0}'   AND FIRMWAREREVISION.VERSION = '{1}'   AND DSPPLATFORM.VERSION = '{2}'   AND PLATFORMREVISION.VERSION = '{3}'   AND MODELREVISION.ID = {4}   AND MODELPARTPACKAGEMEASURESETMAP.MODELPARTPACKAGE in ({5}) ";

        /// <summary>
        /// Returns the points of one measurement set, {0} being the set ID. KEY is renamed
        /// FREQUENCY, and rows are sorted by that key so a reader sees the points in ascending
        /// order.
        /// </summary>
        private const string LOCATE_MODELMEASUREMENTSET_QUERY = "SELECT MODELMEASUREMENT.ID, MODELMEASUREMENT.KEY AS FREQUENCY, MODELMEASUREMENT.VALUE,   MODELMEASUREMENT.MODELMEASUREMENTSET FROM MODELMEASUREMENTSET, MODELMEASUREMENT WHERE MODELMEASUREMENT.MODELMEASUREMENTSET={0}   AND MODELMEASUREMENTSET.ID = MODELMEASUREMENT.MODELMEASUREMENTSET ORDER BY MODELMEASUREMENT.KEY";

        /// <summary>
        /// Follows instrument {0} through its instrument and firmware configuration to the firmware
        /// revision and its firmware. FIRMWARE.ID is the first selected column and FIRMWARE.NAME
        /// the second.
        /// </summary>
        private const string LOCATE_FIRMWAREID_FROM_ENGINEERINGINSTRUMENTID = "SELECT FIRMWARE.ID, FIRMWARE.NAME FROM ENGINEERINGINSTRUMENT, INSTRUMENTCONFIGURATION, FIRMWARECONFIGURATION, FIRMWARE, FIRMWAREREVISION WHERE ENGINEERINGINSTRUMENT.ID = {0}   AND ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION = INSTRUMENTCONFIGURATION.ID   AND INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION = FIRMWARECONFIGURATION.ID   AND FIRMWARE.ID = FIRMWAREREVISION.FIRMWARE   AND FIRMWARECONFIGURATION.FIRMWAREREVISION = FIRMWAREREVISION.ID";

        /// <summary>
        /// Has seven placeholders: version strings for firmware {0}, firmware revision {1},
        /// platform {2} and platform revision {3}, then unquoted IDs for model revision {4},
        /// hardware configuration {5} and firmware feature package {6}. DISTINCT means several
        /// joined paths to the same instrument still give one row, while distinct instruments
        /// matching the same fields give one row each.
        /// </summary>
        private const string LOCATE_ENGINEERINGINSTRUMENTID_FROM_IDENTIFY = "SELECT DISTINCT ENGINEERINGINSTRUMENT.ID FROM ENGINEERINGINSTRUMENT, INSTRUMENTCONFIGURATION, FIRMWARECONFIGURATION,   FIRMWARE, FIRMWAREREVISION, DSPPLATFORM, PLATFORMREVISION,   HARDWARECONFIGITEM, MODELREVISION WHERE FIRMWARE.VERSION = '{0}' AND FIRMWAREREVISION.VERSION = '{1}'   AND DSPPLATFORM.VERSION = '{2}' AND PLATFORMREVISION.VERSION = '{3}'   AND MODELREVISION.ID = {4}   AND HARDWARECONFIGITEM.HARDWARECONFIGURATION = {5}   AND FIRMWAREFEATUREPACKAGE = {6}   AND ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION = INSTRUMENTCONFIGURATION.ID   AND INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION = FIRMWARECONFIGURATION.ID   AND INSTRUMENTCONFIGURATION.HARDWARECONFIGURATION = HARDWARECONFIGITEM.HARDWARECONFIGURATION   AND FIRMWARE.ID = FIRMWAREREVISION.FIRMWARE   AND DSPPLATFORM.ID = PLATFORMREVISION.PLATFORM   AND FIRMWARE.PLATFORM = DSPPLATFORM.ID   AND FIRMWARECONFIGURATION.FIRMWAREREVISION = FIRMWAREREVISION.ID  AND FIRMWARECONFIGURATION.MODELREVISION = MODELREVISION.ID ";

        /// <summary>
        /// Finds the measurement sets for instrument {0} with explicit joins from measurement type
        /// to set, its measurements, the part-package map, hardware configuration items and the
        /// instrument. The inner join on MODELMEASUREMENT keeps only sets with at least one
        /// measurement, and DISTINCT collapses the row per measurement that this join produces. A
        /// map entry must match both the package of a hardware configuration item and the firmware
        /// configuration's model revision.
        /// </summary>
        private const string LOCATE_MODELMEASUREMENTSETS_FOR_PARTPACKAGES_VER2 = "SELECT DISTINCT MODELMEASUREMENTSET.ID, MODELPARTPACKAGEMEASURESETMAP.ID \r\n\t\t\t  AS MODELPARTPACKAGEMEASURESETMAP, MODELMEASUREMENTSET.NAME, \r\n\t\t\t  MODELMEASUREMENTTYPE.ID AS MODELMEASUREMENTTYPE, MODELPARTPACKAGEMEASURESETMAP.MODELREVISION, \r\n\t\t\t  MODELMEASUREMENTTYPE.NAME as TYPENAME, MODELMEASUREMENTSET.VERSION \r\n\t\t\tFROM MODELMEASUREMENTTYPE \r\n\t\t\t\tINNER JOIN MODELMEASUREMENTSET ON MODELMEASUREMENTTYPE.ID = MODELMEASUREMENTSET.MODELMEASUREMENTTYPE\r\n\t\t\t\tINNER JOIN MODELMEASUREMENT  ON MODELMEASUREMENTSET.ID = MODELMEASUREMENT.MODELMEASUREMENTSET\r\n\t\t\t\tINNER JOIN FIRMWARECONFIGURATION \r\n\t\t\t\tINNER JOIN MODELPARTPACKAGEMEASURESETMAP ON MODELMEASUREMENT.MODELMEASUREMENTSET = MODELPARTPACKAGEMEASURESETMAP.MODELMEASUREMENTSET\r\n\t\t\t\t\tAND FIRMWARECONFIGURATION.MODELREVISION = MODELPARTPACKAGEMEASURESETMAP.MODELREVISION\r\n\t\t\t\tINNER JOIN HARDWARECONFIGITEM ON MODELPARTPACKAGEMEASURESETMAP.MODELPARTPACKAGE = HARDWARECONFIGITEM.MODELPARTPACKAGE\r\n\t\t\t\tINNER JOIN INSTRUMENTCONFIGURATION ON FIRMWARECONFIGURATION.ID = INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION                  AND HARDWARECONFIGITEM.HARDWARECONFIGURATION = INSTRUMENTCONFIGURATION.HARDWARECONFIGURATION\r\n\t\t\t\tINNER JOIN ENGINEERINGINSTRUMENT ON INSTRUMENTCONFIGURATION.ID = ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION\r\n\r\n\t\t\tWHERE (((ENGINEERINGINSTRUMENT.ID)={0}))";

        /// <summary>
        /// Reads the PREAMP column of the hardware configuration behind instrument {0};
        /// GetPreAmpGainByInstrumentID looks only at the first row.
        /// </summary>
        private const string LOCATE_PREAMPGAIN_FOR_INSTRUMENT = "SELECT        HARDWARECONFIGURATION.PREAMP\r\n\t\t\tFROM            HARDWARECONFIGURATION \r\n\t\t\t\tINNER JOIN INSTRUMENTCONFIGURATION ON HARDWARECONFIGURATION.ID = INSTRUMENTCONFIGURATION.HARDWARECONFIGURATION \r\n\t\t\t\tINNER JOIN ENGINEERINGINSTRUMENT ON INSTRUMENTCONFIGURATION.ID = ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION\r\n\t\t\tWHERE        ((ENGINEERINGINSTRUMENT.ID) = {0})";

        /// <summary>
        /// Follows the same path as the preamp query but returns the DECIMATIONFILTER column.
        /// </summary>
        private const string LOCATE_DECIMATIONFILTER_FOR_INSTRUMENT = "SELECT        HARDWARECONFIGURATION.DECIMATIONFILTER\r\n\t\t\tFROM            HARDWARECONFIGURATION \r\n\t\t\t\tINNER JOIN INSTRUMENTCONFIGURATION ON HARDWARECONFIGURATION.ID = INSTRUMENTCONFIGURATION.HARDWARECONFIGURATION \r\n\t\t\t\tINNER JOIN ENGINEERINGINSTRUMENT ON INSTRUMENTCONFIGURATION.ID = ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION\r\n\t\t\tWHERE        ((ENGINEERINGINSTRUMENT.ID) = {0})";

        /// <summary>
        /// Lists measurement sets mapped to any part package in the {0} IN list for the exact model
        /// revision {1}. Unlike the identity queries, it returns no TYPENAME or VERSION column.
        /// </summary>
        private const string LOCATE_MODELMEASUREMENTSETS_FOR_PARTPACKAGES_ACOUSTIC = "SELECT DISTINCT MODELMEASUREMENTSET.ID, MODELPARTPACKAGEMEASURESETMAP.ID AS MODELPARTPACKAGEMEASURESETMAP,   MODELMEASUREMENTSET.NAME, MODELMEASUREMENTSET.MODELMEASUREMENTTYPE AS MODELMEASUREMENTTYPE,   MODELREVISION.ID AS MODELREVISION FROM MODELPARTPACKAGEMEASURESETMAP, MODELMEASUREMENTSET,   MODELREVISION WHERE MODELMEASUREMENTSET.ID = MODELPARTPACKAGEMEASURESETMAP.MODELMEASUREMENTSET   AND MODELREVISION.ID = MODELPARTPACKAGEMEASURESETMAP.MODELREVISION   AND MODELPARTPACKAGEMEASURESETMAP.MODELPARTPACKAGE IN ({0})   AND MODELPARTPACKAGEMEASURESETMAP.MODELREVISION = ({1})";

        /// <summary>
        /// Variant for callers with no model revision. {0} appears twice, and the subquery picks
        /// the highest MODELREVISION.ID mapped to any of those packages, so only that revision's
        /// sets come back. For example, packages mapped to revisions 3 and 5 yield rows for
        /// revision 5 only.
        /// </summary>
        private const string LOCATE_MODELMEASUREMENTSETS_FOR_PARTPACKAGES_ACOUSTIC_NOMODELREVISION = "SELECT DISTINCT MODELMEASUREMENTSET.ID, MODELPARTPACKAGEMEASURESETMAP.ID AS MODELPARTPACKAGEMEASURESETMAP,   MODELMEASUREMENTSET.NAME, MODELMEASUREMENTSET.MODELMEASUREMENTTYPE AS MODELMEASUREMENTTYPE,   MODELREVISION.ID AS MODELREVISION FROM MODELPARTPACKAGEMEASURESETMAP, MODELMEASUREMENTSET,   MODELMEASUREMENTTYPE, MODELREVISION WHERE MODELMEASUREMENTSET.ID = MODELPARTPACKAGEMEASURESETMAP.MODELMEASUREMENTSET   AND MODELREVISION.ID = MODELPARTPACKAGEMEASURESETMAP.MODELREVISION   AND MODELPARTPACKAGEMEASURESETMAP.MODELPARTPACKAGE IN ({0})   AND MODELPARTPACKAGEMEASURESETMAP.MODELREVISION = (  SELECT MAX(MODELREVISION.ID)   FROM MODELREVISION, MODELPARTPACKAGEMEASURESETMAP   WHERE MODELREVISION.ID = MODELPARTPACKAGEMEASURESETMAP.MODELREVISION   AND MODELPARTPACKAGEMEASURESETMAP.MODELPARTPACKAGE IN ({0}) )";

        /// <summary>
        /// Short aliases keep the text compact. {0} is the hardware configuration ID and {1} the
        /// model revision ID, each used three times, and string.Format replaces every occurrence.
        /// No map ID column is returned, unlike the instrument-based set queries.
        /// </summary>
        private const string LOCATE_MEASUREMENTSETS_BY_HARDWARECONFIGURATIONID = "SELECT DISTINCT MMS.ID,  MMS.NAME, MMS.MODELMEASUREMENTTYPE as MODELMEASUREMENTTYPE,   MR.ID AS MODELREVISION,   MMT.NAME as TYPENAME, MMS.VERSION FROM HARDWARECONFIGURATION HC, HARDWARECONFIGITEM HCI, MODELPARTPACKAGE MPP,   MODELPARTPACKAGEMEASURESETMAP MPPMSM, MODELMEASUREMENTTYPE MMT, MODELMEASUREMENTSET MMS,   MODELREVISION MR WHERE HC.ID = {0}   AND HCI.HARDWARECONFIGURATION = {0}   AND HCI.HARDWARECONFIGURATION = HC.ID   AND HCI.MODELPARTPACKAGE = MPP.ID   AND MPPMSM.MODELPARTPACKAGE = MPP.ID   AND HCI.MODELPARTPACKAGE = MPPMSM.MODELPARTPACKAGE   AND MPPMSM.MODELMEASUREMENTSET = MMS.ID   AND MMS.MODELMEASUREMENTTYPE = MMT.ID   AND MR.ID = {1}   AND MPPMSM.MODELREVISION = {1}   AND MR.ID = MPPMSM.MODELREVISION ";

        /// <summary>
        /// Finds the primary part of each package attached to the instrument's hardware
        /// configuration, limited to parts whose MODELPARTTYPE is 1. Columns are part ID, part name
        /// and package name, in that order.
        /// </summary>
        private const string LOCATE_RECEIVER_BY_ENGINEERINGINSTRUMENTID = "SELECT MP.ID, MP.NAME, MPP.NAME as PACKAGENAME FROM ENGINEERINGINSTRUMENT EI, INSTRUMENTCONFIGURATION IC,   HARDWARECONFIGITEM HCI, MODELPARTPACKAGEITEM MPPI,   MODELPART MP, MODELPARTPACKAGE MPP WHERE MPPI.PART = MP.ID   AND MP.ID = MPP.PRIMARYMODELPART   AND MPPI.MODELPARTPACKAGE = MPP.ID   AND HCI.MODELPARTPACKAGE = MPP.ID   AND IC.HARDWARECONFIGURATION = HCI.HARDWARECONFIGURATION   AND EI.INSTRUMENTCONFIGURATION = IC.ID   AND MP.MODELPARTTYPE=1   AND EI.ID={0} ";

        /// <summary>
        /// Performs the same receiver lookup, starting from a hardware configuration ID in {0}
        /// instead of an instrument.
        /// </summary>
        private const string LOCATE_RECEIVER_BY_HARDWARECONFIGURATIONID = "SELECT MP.ID, MP.NAME, MPP.NAME as PACKAGENAME FROM HARDWARECONFIGITEM HCI, MODELPARTPACKAGEITEM MPPI,   MODELPART MP, MODELPARTPACKAGE MPP WHERE MPPI.PART = MP.ID   AND MP.ID = MPP.PRIMARYMODELPART   AND MPPI.MODELPARTPACKAGE = MPP.ID   AND HCI.MODELPARTPACKAGE = MPP.ID   AND MP.MODELPARTTYPE=1   AND HCI.HARDWARECONFIGURATION={0} ";

        /// <summary>
        /// Receiver lookup over explicit package IDs. {0} must be a non-empty comma list, because
        /// an empty IN list is not valid SQL.
        /// </summary>
        private const string LOCATE_RECEIVER_BY_MODELPARTPACKAGES = "SELECT MP.ID, MP.NAME, MPP.NAME as PACKAGENAME FROM MODELPARTPACKAGE as MPP, MODELPART MP WHERE MPP.ID in ({0})   AND MPP.PRIMARYMODELPART = MP.ID   AND MP.MODELPARTTYPE = 1 ";

        /// <summary>
        /// Lists the plumbing items mapped to the instrument's hardware configuration, each with
        /// its category string key and any parameter set XML, sorted by DISPLAYORDER. The LEFT
        /// JOINs keep items with no parameter set; their FWCONFIGMIN and FWCONFIGMAX are then null,
        /// and the Is Null branches let them through. Otherwise {1}, the firmware config string,
        /// must fall within the range by string comparison, and an empty bound counts as open. For
        /// example, FWCONFIGMIN '5.01' with an empty FWCONFIGMAX accepts '5.02' but not '5.00'.
        /// </summary>
        private const string LOCATE_AVAILABLE_ACOUSTIC_PLUMBING_ITEMS = "\r\n\t\t\tSELECT ACOUSTICPLUMBINGITEM.*,  \r\n\t\t\t\t   ACOUSTICPLUMBINGPARAMETERSET.PARAMETERSETXML,\r\n\t\t\t\t   ACOUSTICPLUMBINGITEMCATEGORY.STRINGKEY AS CATEGORYSTRINGKEY\r\n\t\t\tFROM ACOUSTICPLUMBINGITEM\r\n\t\t\t\t INNER JOIN ACOUSTICPLUMBINGITEMCATEGORY\tON ACOUSTICPLUMBINGITEMCATEGORY.ID = ACOUSTICPLUMBINGITEM.ACOUSTICPLUMBINGITEMCATEGORY     \r\n\t\t\t\t INNER JOIN ACOUSTICPLUMBINGITEMMAP ON ACOUSTICPLUMBINGITEM.ID = ACOUSTICPLUMBINGITEMMAP.ACOUSTICPLUMBINGITEM\r\n\t\t\t\t INNER JOIN HARDWARECONFIGURATION ON HARDWARECONFIGURATION.ID = ACOUSTICPLUMBINGITEMMAP.HARDWARECONFIGURATION\r\n\t\t\t\t INNER JOIN INSTRUMENTCONFIGURATION\tON HARDWARECONFIGURATION.ID = INSTRUMENTCONFIGURATION.HARDWARECONFIGURATION\r\n\t\t\t\t INNER JOIN ENGINEERINGINSTRUMENT ON INSTRUMENTCONFIGURATION.ID = ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION\r\n\t\t\t\t LEFT JOIN ACOUSTICPLUMBINGPARAMETERSETMAP ON ACOUSTICPLUMBINGITEM.ID = ACOUSTICPLUMBINGPARAMETERSETMAP.ACOUSTICPLUMBINGITEM\r\n\t\t\t\t LEFT JOIN ACOUSTICPLUMBINGPARAMETERSET ON ACOUSTICPLUMBINGPARAMETERSET.ID = ACOUSTICPLUMBINGPARAMETERSETMAP.ACOUSTICPLUMBINGPARAMETERSET\r\n\t\t\tWHERE ENGINEERINGINSTRUMENT.ID = {0} \r\n\t\t\tAND (ACOUSTICPLUMBINGPARAMETERSET.FWCONFIGMIN <= '{1}' \r\n\t\t\t\tOr ACOUSTICPLUMBINGPARAMETERSET.FWCONFIGMIN = '' \r\n\t\t\t\tOr ACOUSTICPLUMBINGPARAMETERSET.FWCONFIGMIN Is Null) \r\n\t\t\tAND (ACOUSTICPLUMBINGPARAMETERSET.FWCONFIGMAX >= '{1}' \r\n\t\t\t\tOr ACOUSTICPLUMBINGPARAMETERSET.FWCONFIGMAX = '' \r\n\t\t\t\tOr ACOUSTICPLUMBINGPARAMETERSET.FWCONFIGMAX Is Null)\r\n\t\t\tORDER BY ACOUSTICPLUMBINGITEM.DISPLAYORDER\r\n\t\t  ";

        /// <summary>
        /// Returns the points of the measurement set linked to plumbing item {0}, with the item ID
        /// and set ID repeated on each row, in ascending key order.
        /// </summary>
        private const string LOCATE_ACOUSTIC_PLUMBING_ITEM_FILTER_DATA = "\r\n\t\t\tSELECT DISTINCT\r\n\t\t\t\t  ACOUSTICPLUMBINGITEM.ID, \r\n\t\t\t\t  ACOUSTICPLUMBINGITEM.MODELMEASUREMENTSET, \r\n\t\t\t\t  MODELMEASUREMENT.KEY, MODELMEASUREMENT.VALUE\r\n\t\t\tFROM  ACOUSTICPLUMBINGITEM, MODELMEASUREMENT\r\n\t\t\tWHERE ACOUSTICPLUMBINGITEM.MODELMEASUREMENTSET = MODELMEASUREMENT.MODELMEASUREMENTSET\r\n\t\t\tAND   ACOUSTICPLUMBINGITEM.ID = {0}\r\n\t\t\tORDER BY MODELMEASUREMENT.KEY\r\n\t\t";

        /// <summary>
        /// Single-item form of the available-items query: it selects item {0} with its category key
        /// and parameter set XML, applying the same firmware range rule to {1}. When several
        /// parameter sets map to the item and match the range, several rows come back, and
        /// GetAcousticPlumbingItem rejects that case.
        /// </summary>
        private const string LOCATE_ACOUSTIC_PLUMBING_ITEM_DATA = "\r\n\t\t\tSELECT ACOUSTICPLUMBINGITEM.*, \r\n\t\t\t\t\tACOUSTICPLUMBINGITEMCATEGORY.STRINGKEY AS CATEGORYSTRINGKEY, \r\n\t\t\t\t\tACOUSTICPLUMBINGPARAMETERSET.PARAMETERSETXML\r\n\t\t\t\tFROM ACOUSTICPLUMBINGITEMCATEGORY\r\n\t\t\t\tINNER JOIN ACOUSTICPLUMBINGITEM \r\n\t\t\t\t\tON ACOUSTICPLUMBINGITEMCATEGORY.ID = ACOUSTICPLUMBINGITEM.ACOUSTICPLUMBINGITEMCATEGORY  \r\n\t\t\t\tLEFT JOIN ACOUSTICPLUMBINGPARAMETERSETMAP \r\n\t\t\t\t\tON ACOUSTICPLUMBINGITEM.ID = ACOUSTICPLUMBINGPARAMETERSETMAP.ACOUSTICPLUMBINGITEM\r\n\t\t\t\tLEFT JOIN ACOUSTICPLUMBINGPARAMETERSET \r\n\t\t\t\t\tON ACOUSTICPLUMBINGPARAMETERSET.ID = ACOUSTICPLUMBINGPARAMETERSETMAP.ACOUSTICPLUMBINGPARAMETERSET\r\n\t\t\t\tWHERE (((ACOUSTICPLUMBINGITEM.ID)={0}) \r\n\t\t\t\tAND ((ACOUSTICPLUMBINGPARAMETERSET.FWCONFIGMIN)<='{1}' \r\n\t\t\t\tOr (ACOUSTICPLUMBINGPARAMETERSET.FWCONFIGMIN)=''    \r\n\t\t\t\tOr (ACOUSTICPLUMBINGPARAMETERSET.FWCONFIGMIN) Is Null) \r\n\t\t\t\tAND ((ACOUSTICPLUMBINGPARAMETERSET.FWCONFIGMAX)>='{1}' \r\n\t\t\t\tOr (ACOUSTICPLUMBINGPARAMETERSET.FWCONFIGMAX)='' \r\n\t\t\t\tOr (ACOUSTICPLUMBINGPARAMETERSET.FWCONFIGMAX) Is Null))\r\n\t\t\t";

        /// <summary>
        /// Returns the key and value pairs of the ADRS measurement set linked to plumbing item {0}.
        /// An item whose ADRSMODELMEASUREMENTSET is null matches no measurement and yields no rows.
        /// </summary>
        private const string LOCATE_ADRS_PARAMETERS = "\r\n\t\t\tSELECT MODELMEASUREMENT.KEY, \r\n\t\t\t\t   MODELMEASUREMENT.VALUE\r\n\t\t\tFROM  ACOUSTICPLUMBINGITEM, MODELMEASUREMENT\r\n\t\t\tWHERE ACOUSTICPLUMBINGITEM.ADRSMODELMEASUREMENTSET = MODELMEASUREMENT.MODELMEASUREMENTSET\r\n\t\t\t\t   AND   ACOUSTICPLUMBINGITEM.ID = {0}\r\n\t\t\tORDER BY MODELMEASUREMENT.KEY\r\n\t\t";

        /// <summary>
        /// Locate scalars. This query locates all scalars from the database.
        /// </summary>
        /// <param name="EngineeringInstrumentID">
        /// The engineering instrument ID of type <see cref="System.Int32">System.Int32</see>.
        /// </param>
        /// <returns>
        /// The locate scalars of type <see cref="System.Data.IDataReader">System.Data.IDataReader</see>.
        /// </returns>
        /// <exception cref="System.Data.OleDb.OleDbException">
        /// is thrown when OleDB error occurs.
        /// </exception>
        public IDataReader GetScalars(int EngineeringInstrumentID)
        {
            // The invariant culture fixes how the number is written, including its minus sign,
            // whatever the thread culture is.
            string sqlStr = string.Format(CultureInfo.InvariantCulture, LOCATE_SCALARS_QUERY, EngineeringInstrumentID);
            // The reader is returned open; the caller owns it and must close or dispose it once
            // the rows are consumed.
            return CreateDataReader(sqlStr);
        }

        /// <summary>
        /// Locate model measurement sets. This query locates all model measurement sets from the database.
        /// </summary>
        /// <param name="EngineeringInstrumentID">
        /// The engineering instrument ID.
        /// </param>
        /// <returns>
        /// The locate model measurement sets of type <see cref="System.Data.IDataReader">System.Data.IDataReader</see>.
        /// </returns>
        /// <exception cref="System.Data.OleDb.OleDbException">
        /// is thrown when OleDB error occurs.
        /// </exception>
        public IDataReader GetModelMeasurementSets(int EngineeringInstrumentID)
        {
            // Same build-and-return pattern as GetScalars, with the instrument ID as the only
            // placeholder.
            string sqlStr = string.Format(CultureInfo.InvariantCulture,
                                          LOCATE_MODELMEASUREMENTSETS_QUERY,
                                          EngineeringInstrumentID);
            // An instrument whose model revision has no mapped sets gives an empty reader, not an
            // error.
            return CreateDataReader(sqlStr);
        }

        /// <summary>
        /// Locates the specified engineering instrument ID.
        /// </summary>
        /// <param name="FirmwareID">The firmware ID.</param>
        /// <param name="FirmwareRevision">The firmware revision.</param>
        /// <param name="PlatformID">The platform ID.</param>
        /// <param name="PlatformRevision">The platform revision.</param>
        /// <param name="ModelRevisionID">The model revision ID.</param>
        /// <param name="HardwareConfigurationId"> The hardware configuration id </param>
        /// <param name="FirmwareFeaturePackageId"> The firmware feature package id </param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">
        /// is thrown when OleDB error occurs.
        /// </exception>
        public int GetEngineeringIDFromIdentityFields(int FirmwareID,
                                                      string FirmwareRevision,
                                                      int PlatformID,
                                                      string PlatformRevision,
                                                      int ModelRevisionID,
                                                      int HardwareConfigurationId,
                                                      int FirmwareFeaturePackageId)
        {
            // -1 marks "not found". The check below tests for any negative value, so either the
            // marker or a negative ID read from the database ends in the exception.
            int EngineeringIdFound = -1;
            object Result;

            // The two revision strings are escaped because their placeholders are quoted in the
            // template; a revision such as 5'1 becomes 5''1 and stays one literal. The integer
            // arguments are inserted as digits and need no escaping.
            string sqlStr = string.Format(CultureInfo.InvariantCulture,
                                          LOCATE_ENGINEERINGINSTRUMENTID_FROM_IDENTIFY,
                                          FirmwareID,
                                          EscapeSqlString(FirmwareRevision),
                                          PlatformID,
                                          EscapeSqlString(PlatformRevision),
                                          ModelRevisionID,
                                          HardwareConfigurationId,
                                          FirmwareFeaturePackageId);
            // A null result leaves the marker at -1 and leads to the exception below.
            Result = ExecuteScalarQuery(sqlStr);
            if (Result != null)
            {
                // Convert.ToInt32 accepts whichever numeric type the provider returns for the ID
                // column.
                EngineeringIdFound = Convert.ToInt32(Result, CultureInfo.InvariantCulture);
            }

            if (EngineeringIdFound < 0)
            {
                // A failed match is raised as an error rather than returned, so callers never
                // receive the -1 marker.
                throw new Zenrovio.Dormerex.Engineering.EngineeringException( "Unable to locate matching EngineeringInstrumentID from identity fields");
            }

            return EngineeringIdFound;
        }

        /// <summary>
        /// Gets the firmware ID from engineering instrument ID.
        /// </summary>
        /// <param name="EngineeringInstrumentID">The engineering instrument ID.</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">
        /// is thrown when OleDB error occurs.
        /// </exception>
        public int GetFirmwareIDFromEngineeringInstrumentID(int EngineeringInstrumentID)
        {
            // Uses the same -1 marker and conversion as GetEngineeringIDFromIdentityFields,
            // applied to the firmware lookup query.
            int FirmwareIDFound = -1;
            object Result;

            string sqlStr = string.Format(CultureInfo.InvariantCulture,
                                          LOCATE_FIRMWAREID_FROM_ENGINEERINGINSTRUMENTID,
                                          EngineeringInstrumentID);
            Result = ExecuteScalarQuery(sqlStr);
            if (Result != null)
            {
                // Only the scalar result is converted; the firmware name the query also selects is
                // not read here.
                FirmwareIDFound = Convert.ToInt32(Result, CultureInfo.InvariantCulture);
            }

            if (FirmwareIDFound < 0)
            {
                throw new Zenrovio.Dormerex.Engineering.EngineeringException( "Unable to find matching FirmwareID from EngineeringInstrumentID");
            }

            return FirmwareIDFound;
        }

        /// <summary>
        /// Gets the receiver by engineering instrument ID.
        /// </summary>
        /// <param name="EngineeringInstrumentID">The engineering instrument ID.</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">
        ///	is thrown when OleDB error occurs.
        /// </exception>
        public int GetReceiverByInstrumentID(int EngineeringInstrumentID)
        {
            // -1 is returned as-is when the instrument has no qualifying part; unlike the ID
            // lookups above, this method throws no exception in that case.
            int receiverID = -1;
            IDataReader reader = null;

            string sqlStr = string.Format(CultureInfo.InvariantCulture,
                                          LOCATE_RECEIVER_BY_ENGINEERINGINSTRUMENTID,
                                          EngineeringInstrumentID);
            try
            {
                // SingleResult and SingleRow tell the provider that only the first row is wanted.
                // The query has no ORDER BY, so when several packages qualify, the database
                // decides which row comes first.
                reader = CreateDataReader(sqlStr, CommandBehavior.SingleResult |
                                                  CommandBehavior.SingleRow);

                if (reader.Read())
                {
                    // Column 0 is MP.ID; the part and package names in columns 1 and 2 are not
                    // read.
                    receiverID = reader.GetInt32(0);
                }
                return receiverID;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The finally block closes the reader on both the normal return and a thrown
                // exception, so the caller has nothing to release.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the receiver by model part packages ID.
        /// </summary>
        /// <param name="PartPackages">The part packages ID.</param>
        /// <returns></returns>
        /// <exception cref="System.Data.OleDb.OleDbException">
        ///	is thrown when OleDB error occurs.
        /// </exception>
        public int GetReceiverByPartPackages(int[] PartPackages)
        {
            // Follows the same pattern as GetReceiverByInstrumentID, but the package IDs become
            // the IN list. PartPackages must be non-null, because IntArrayToString reads its
            // Length. It must also be non-empty, because an empty array produces "in ()".
            int receiverID = -1;
            IDataReader reader = null;

            string sqlStr = string.Format(CultureInfo.InvariantCulture,
                                          LOCATE_RECEIVER_BY_MODELPARTPACKAGES,
                                          IntArrayToString(PartPackages));
            try
            {
                // Only the first row is read; with several listed packages qualifying, the
                // returned ID depends on the database's row order.
                reader = CreateDataReader(sqlStr, CommandBehavior.SingleResult |
                                                  CommandBehavior.SingleRow);

                if (reader.Read())
                {
                    receiverID = reader.GetInt32(0);
                }
                return receiverID;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Gets model measurement sets by indentity fields, and returns only the model measurement sets that match the IDs
        /// in the given IDset.
        /// </summary>
        /// <param name="FirmwareID">The firmware ID.</param>
        /// <param name="FirmwareRevision">The firmware revision.</param>
        /// <param name="PlatformID">The platform ID.</param>
        /// <param name="PlatformRevision">The platform revision.</param>
        /// <param name="ModelRevisionID">The model revision ID.</param>
        /// <param name="PartPackageIds">Only return part packages that are available.</param>
        /// <returns></returns>
        public IDataReader GetModelMeasurementSetsByIndentityLimitedByParts(int FirmwareID,
                                                                             string FirmwareRevision,
                                                                             int PlatformID,
                                                                             string PlatformRevision,
                                                                             int ModelRevisionID,
                                                                             int[] PartPackageIds)
        {
            // IntArrayToString turns {4, 9} into "4,9"; an empty array gives an empty string.
            string idset = IntArrayToString(PartPackageIds);
            if (idset == string.Empty)
            {
                // "-1" keeps the IN list valid SQL when no packages are given; the filter then
                // matches only a package whose ID is -1.
                idset = "-1";
            }
            // Argument order must follow the template: FirmwareID fills the FIRMWARE.VERSION
            // literal, PlatformID the DSPPLATFORM.VERSION literal, the model revision goes
            // unquoted into {4}, and the ID list goes last into {5}.
            string sqlStr = string.Format(CultureInfo.InvariantCulture,
                                          LOCATE_MODELMEASUREMENTSETS_BY_IDENTITY_PARTS_LIMIT_QUERY,
                                          FirmwareID,
                                          EscapeSqlString(FirmwareRevision),
                                          PlatformID,
                                          EscapeSqlString(PlatformRevision),
                                          ModelRevisionID,
                                          idset);
            return CreateDataReader(sqlStr);
        }

        /// <summary>
        /// Gets the model measurement sets_ electrical use case. 
        /// </summary>
        /// <param name="FirmwareID">The firmware ID.</param>
        /// <param name="FirmwareRevision">The firmware revision.</param>
        /// <param name="PlatformID">The platform ID.</param>
        /// <param name="PlatformRevision">The platform revision.</param>
        /// <param name="ModelRevisionID">The model revision ID.</param>
        /// <returns></returns>
        public IDataReader GetModelMeasurementSets_ElectricalUseCase(int FirmwareID,
                                                                     string FirmwareRevision,
                                                                     int PlatformID,
                                                                     string PlatformRevision,
                                                                     int ModelRevisionID)
        {
            // The subquery text is built first with the platform values filled in. It is then
            // passed as the {5} argument, and string.Format inserts arguments verbatim without
            // re-reading any braces inside them.
            string subQueryStr = string.Format(CultureInfo.InvariantCulture,
                                               LOCATE_MODELPARTPACKAGEID_FROM_PLATFORMREVISION,
                                               PlatformID,
                                               EscapeSqlString(PlatformRevision));

            // The same platform values also go into the outer query. The platform filter therefore
            // applies both to the packages chosen by the subquery and to the outer joins.
            string sqlStr = string.Format(CultureInfo.InvariantCulture,
                                          LOCATE_MODELMEASUREMENTSETS_BY_IDENTITY_PARTS_LIMIT_QUERY,
                                          FirmwareID,
                                          EscapeSqlString(FirmwareRevision),
                                          PlatformID,
                                          EscapeSqlString(PlatformRevision),
                                          ModelRevisionID,
                                          subQueryStr);

            // The caller receives only sets mapped to single-part packages tied to the given
            // platform revision.
            return CreateDataReader(sqlStr);
        }

        /// <summary>
        /// Gets the model measurement sets_ acoustic use case.
        /// </summary>
        /// <param name="FirmwareID">The firmware ID.</param>
        /// <param name="FirmwareRevision">The firmware revision.</param>
        /// <param name="PlatformID">The platform ID.</param>
        /// <param name="PlatformRevision">The platform revision.</param>
        /// <param name="ModelRevisionID">The model revision ID.</param>
        /// <param name="PartPackageIds">The part package ids.</param>
        /// <returns></returns>
        public IDataReader GetModelMeasurementSets_AcousticUseCase(int FirmwareID,
                                                                    string FirmwareRevision,
                                                                    int PlatformID,
                                                                    string PlatformRevision,
                                                                    int ModelRevisionID,
                                                                    int[] PartPackageIds)
        {
            string sqlStr;
            // A ModelRevisionID of 0 or below selects the template that looks up the highest model
            // revision mapped to the given packages. A value of 1 or above is used as the exact
            // revision.
            if (ModelRevisionID < 1)
            {
                // The same ID list fills both {0} positions of that template, so the subquery
                // considers only these packages. PartPackageIds must be non-empty for the IN list
                // to be valid SQL.
                sqlStr = string.Format(CultureInfo.InvariantCulture,
                                            LOCATE_MODELMEASUREMENTSETS_FOR_PARTPACKAGES_ACOUSTIC_NOMODELREVISION,
                                            IntArrayToString(PartPackageIds));
            }
            else
            {
                // Here the revision is inserted inside parentheses as an unquoted number.
                sqlStr = string.Format(CultureInfo.InvariantCulture,
                                            LOCATE_MODELMEASUREMENTSETS_FOR_PARTPACKAGES_ACOUSTIC,
                                            IntArrayToString(PartPackageIds),
                                            ModelRevisionID);
            }

            return CreateDataReader(sqlStr);
        }

        /// <summary>
        /// Gets the model measurement sets_ manufactoring use case.
        /// </summary>
        /// <param name="EngineeringInstrumentID">The engineering instrument ID.</param>
        /// <returns></returns>
        public IDataReader GetModelMeasurementSets_ManufactoringUseCase(int EngineeringInstrumentID)
        {
            // The instrument ID is the only input; the part packages and model revision are
            // derived in SQL from the instrument's hardware and firmware configuration.
            string sqlStr = string.Format(CultureInfo.InvariantCulture, LOCATE_MODELMEASUREMENTSETS_FOR_PARTPACKAGES_VER2, EngineeringInstrumentID);
            return CreateDataReader(sqlStr);
        }

        /// <summary>
        /// Gets the model measurement set.
        /// </summary>
        /// <param name="SetID">The set ID.</param>
        /// <returns></returns>
        public IDataReader GetModelMeasurementSet(int SetID)
        {
            // Rows arrive ordered by the key aliased FREQUENCY, so sequential reading gives points
            // in ascending key order.
            string sqlStr = string.Format(CultureInfo.InvariantCulture, LOCATE_MODELMEASUREMENTSET_QUERY, SetID);
            return CreateDataReader(sqlStr);
        }

        /// <summary>
        /// Gets the scalars_ identify fields.
        /// </summary>
        /// <param name="FirmwareID">The firmware ID.</param>
        /// <param name="FirmwareRevision">The firmware revision.</param>
        /// <param name="PlatformID">The platform ID.</param>
        /// <param name="PlatformRevision">The platform revision.</param>
        /// <param name="ModelRevisionID">The model revision ID.</param>
        /// <returns></returns>
        public IDataReader GetScalarsByIndentifyFields(int FirmwareID,
                                                        string FirmwareRevision,
                                                        int PlatformID,
                                                        string PlatformRevision,
                                                        int ModelRevisionID)
        {
            // Only the model revision ID fills this template.
            string sqlStr = string.Format(CultureInfo.InvariantCulture,
                                          LOCATE_SCALARS_BY_IDENTITY_QUERY,
                                          ModelRevisionID);
            return CreateDataReader(sqlStr);
        }

        /// <summary>
        /// Gets the model measurement sets_ indentify fields.
        /// </summary>
        /// <param name="FirmwareID">The firmware ID.</param>
        /// <param name="FirmwareRevision">The firmware revision.</param>
        /// <param name="PlatformID">The platform ID.</param>
        /// <param name="PlatformRevision">The platform revision.</param>
        /// <param name="ModelRevisionID">The model revision ID.</param>
        /// <returns></returns>
        public IDataReader GetModelMeasurementSetsByIndentifyFields(int FirmwareID,
                                                                     string FirmwareRevision,
                                                                     int PlatformID,
                                                                     string PlatformRevision,
                                                                     int ModelRevisionID)
        {
            // The IDs are inserted as numbers and the revision strings escaped, matching the
            // quoted placeholders of the identity template.
            string sqlStr = string.Format(CultureInfo.InvariantCulture,
                                          LOCATE_MODELMEASUREMENTSETS_BY_IDENTITY_QUERY,
                                          FirmwareID,
                                          EscapeSqlString(FirmwareRevision),
                                          PlatformID,
                                          EscapeSqlString(PlatformRevision),
                                          ModelRevisionID);
            return CreateDataReader(sqlStr);
        }

        /// <summary>
        /// Gets model measurement sets by hardware configuration id.
        /// </summary>
        /// <param name="HardwareConfiguration">
        /// The hardware Configuration.
        /// </param>
        /// <param name="ModelRevision">
        /// The model Revision.
        /// </param>
        /// <returns>
        /// The <see cref="IDataReader">System.Data.IDataReader</see> object.
        /// </returns>
        public IDataReader GetModelMeasurementSetsByHardwareConfig(int HardwareConfiguration, int ModelRevision)
        {
            // Each argument fills three positions in the template, so the hardware configuration
            // and the model revision are each checked on several joined tables.
            string sqlStr = string.Format(CultureInfo.InvariantCulture, LOCATE_MEASUREMENTSETS_BY_HARDWARECONFIGURATIONID, HardwareConfiguration, ModelRevision);
            return CreateDataReader(sqlStr);
        }

        /// <summary>
        /// Gets the receiver with the hardware config id.
        /// </summary>
        /// <param name="HardwareConfiguration">The hardware config</param>
        /// <returns>
        /// returns the Receiver id
        /// </returns>
        public int GetReceiverByHardwareConfigID(int HardwareConfiguration)
        {
            // -1 is returned as-is when the configuration has no qualifying part, with no
            // exception.
            int receiverID = -1;
            IDataReader reader = null;

            string sqlStr = string.Format(CultureInfo.InvariantCulture, LOCATE_RECEIVER_BY_HARDWARECONFIGURATIONID, HardwareConfiguration);
            try
            {
                // Only the first row is requested; with several qualifying packages, the
                // database's row order decides the result.
                reader = CreateDataReader(sqlStr, CommandBehavior.SingleResult | CommandBehavior.SingleRow);

                if (reader.Read())
                {
                    receiverID = reader.GetInt32(0);
                }
                return receiverID;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        #region Preamp and Decimation Filter Load Queries


        /// <summary>
        /// This method checks pre-amp gain for a given engineeringInstrument id.
        /// </summary>
        /// <param name="engineeringInstrumentID">engineeringInstrument Id </param>
        /// <returns>The preampg gain value</returns>
        /// <exception cref="System.Data.OleDb.OleDbException"> is thrown when OleDB error occurs.</exception>
        public double? GetPreAmpGainByInstrumentID(int engineeringInstrumentID)
        {
            // null stands both for "no row" and for a database NULL in PREAMP; callers cannot tell
            // the two apart.
            double? retVal = null;

            string sqlStr = string.Format(CultureInfo.InvariantCulture, LOCATE_PREAMPGAIN_FOR_INSTRUMENT, engineeringInstrumentID);

            // The using block disposes the reader even when GetFloat throws.
            using (IDataReader dataReader = CreateDataReader(sqlStr, CommandBehavior.SingleResult | CommandBehavior.SingleRow))
            {
                if (dataReader.Read() == true && dataReader.IsDBNull(0) == false)
                {
                    retVal = Convert.ToDouble(dataReader.GetFloat(0));
                }
            }
            return retVal;
        }

        /// <summary>
        /// This method checks Decimation Filter gain for a given engineeringInstrument id.
        /// </summary>
        /// <param name="engineeringInstrumentID">engineeringInstrument Id </param>
        /// <returns>The Decimation filter Gain value</returns>
        /// <exception cref="System.Data.OleDb.OleDbException"> is thrown when OleDB error occurs.</exception>
        public double? GetDecimationFilterGainByInstrumentID(int engineeringInstrumentID)
        {
            // As with the preamp gain, null covers both a missing row and a NULL column value.
            double? retVal = null;

            string sqlStr = string.Format(CultureInfo.InvariantCulture, LOCATE_DECIMATIONFILTER_FOR_INSTRUMENT, engineeringInstrumentID);

            using (IDataReader dataReader = CreateDataReader(sqlStr, CommandBehavior.SingleResult | CommandBehavior.SingleRow))
            {
                if (dataReader.Read() == true && dataReader.IsDBNull(0) == false)
                {
                    // The same single-precision read and widening apply, so the result carries
                    // float precision, not double.
                    retVal = Convert.ToDouble(dataReader.GetFloat(0));
                }
            }
            return retVal;
        }

        #endregion

        /// <summary>
        /// Sometimes the HI performance test needs to look at just the filter measurement sets for a given Acoustic Plumbing Item
        /// To do that, we need to find the filter measurement sets
        /// </summary>
        /// <param name="AcousticPlumbingItemID"> this is the primary key to the acoustic plumbing item. </param>
        /// <returns>
        /// returns the db reader
        /// </returns>
        public IDataReader GetAcousticPlumbingItemFilterData(int AcousticPlumbingItemID)
        {
            // The caller owns the returned reader; each row holds the item ID, its set ID, and one
            // KEY and VALUE pair.
            string sqlStr = string.Format(CultureInfo.InvariantCulture, LOCATE_ACOUSTIC_PLUMBING_ITEM_FILTER_DATA, AcousticPlumbingItemID);
            return CreateDataReader(sqlStr);
        }

        /// <summary>
        /// Gets a single acoustic plumbing item by id.
        /// </summary>
        /// <param name="acousticPlumbingItemId">
        /// The acoustic plumbing item id.
        /// </param>
        /// <param name="fwconfigString">
        /// The firmware config string.
        /// </param>
        /// <returns>
        /// The <see cref="AcousticPlumbingItem"/>.
        /// </returns>
        /// <exception cref="EngineeringException">
        /// is thrown when DB inconsistency is present.
        /// </exception>
        public AcousticPlumbingItem GetAcousticPlumbingItem(int acousticPlumbingItemId, string fwconfigString)
        {
            // Every matching row is collected first so the count can be checked afterwards,
            // instead of trusting the first row.
            AcousticPlumbingItem[] dspApiAttenuationCalcs;
            IDataReader oReader = null;
            // fwconfigString is escaped because it fills quoted literals in two places. A null
            // string is written as empty by string.Format, so the range test then compares against
            // ''.
            string sqlStr = string.Format(CultureInfo.InvariantCulture, LOCATE_ACOUSTIC_PLUMBING_ITEM_DATA, acousticPlumbingItemId, EscapeSqlString(fwconfigString));
            try
            {
                List<AcousticPlumbingItem> dataCollection = new List<AcousticPlumbingItem>();

                // With SequentialAccess, columns must be read in ascending order;
                // PopulateOneAcousticPlumbingItem keeps that rule by walking the fields by index
                // from 0 upward.
                oReader = CreateDataReader(sqlStr, CommandBehavior.SequentialAccess);

                while (oReader.Read())
                {
                    // Any EngineeringException from a bad Y/N flag ends the loop; the finally
                    // below still closes the reader.
                    AcousticPlumbingItem acItem = PopulateOneAcousticPlumbingItem(oReader);
                    dataCollection.Add(acItem);
                }
                dspApiAttenuationCalcs = dataCollection.ToArray();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (oReader != null)
                {
                    oReader.Close();
                }
            }

            // Zero rows (an unknown ID, or no parameter set in range) and two or more rows
            // (several parameter sets in range) both end here. The reader is already closed by
            // this point.
            if (dspApiAttenuationCalcs.Length != 1)
            {
                throw new EngineeringException("Database inconsistency: only one record should be found!");
            }

            return dspApiAttenuationCalcs[0];
        }

        /// <summary>
        /// This static caching class keeps the acoustic plumbing items found for an engineering instrument and
        /// firmware config string pair, so that repeated lookups do not query the database again.
        /// It is pre-seeded with a known result.
        /// </summary>

        private static class FastAcousticOptionsGetter
        {
            /// <summary>
            /// Keyed by instrument ID and firmware config string. Tuple compares both items by
            /// value, so a newly built Tuple with the same pair finds the existing entry. The
            /// dictionary is static, so its entries last for the process and are shared by every
            /// instance of every subclass.
            /// </summary>
            private static Dictionary<Tuple<int, string>, AcousticPlumbingItem[]> _CachedAcousticPlumbingItems;

            /// <summary>
            /// The static constructor runs once, before the class is first used. It adds one entry,
            /// and that pair is then served from these items without any query.
            /// </summary>
            static FastAcousticOptionsGetter()
            {
                _CachedAcousticPlumbingItems = new Dictionary<Tuple<int, string>, AcousticPlumbingItem[]>();

                // HasAdrsData and AdrsModelMeasurementSet are not set on this item, so they keep
                // whatever values AcousticPlumbingItem gives them on construction; the second item
                // sets them explicitly.
                AcousticPlumbingItem testItem1 = new AcousticPlumbingItem()
                                                    {
                                                        Id = 178,
                                                        Description = "Topaz RIC 10 - Open",
                                                        ModelMeasurementSet = 421,
                                                        MdaIndex = 28,
                                                        EarhookAndFilterValue = 0,
                                                        Icon = AcousticPlumbingIconType.RICTransparent,
                                                        AcousticPlumbingItemCategory = 28,
                                                        DisplayOrder = 28,
                                                        IsOccluded = false,
                                                        IsFittingDefault = true,
                                                        IsMfgDefault = true,
                                                        IsCategoryDefault = true,
                                                        IsThinTube = true,
                                                        SupportsIntegratedRealEarMeasurements = true,
                                                        OcclusionType = AcousticPlumbingOcclusionType.OpenFit,
                                                        IsPediatricFittingDefaultGroup1 = true,
                                                        IsPediatricFittingDefaultGroup2 = true,
                                                        IsPediatricFittingDefaultGroup3 = true,
                                                        Connector = AcousticPlumbingConnector.ScreumountREVMicX5,
                                                        CategoryStringKey = "PC_ACOUSTICPLUMBINGITEMCATEGORY_28"
                                                    };


                // This item shares its measurement set with the first item; the two differ in
                // occlusion, default flags, index, category and display order.
                AcousticPlumbingItem testItem2 = new AcousticPlumbingItem()
                                                    {
                                                            Id = 179,
                                                            Description = "Topaz RIC 10 - Occluded",
                                                            ModelMeasurementSet = 421,
                                                            MdaIndex = 29,
                                                            EarhookAndFilterValue = 0,
                                                            Icon = AcousticPlumbingIconType.RICTransparentOccluded,
                                                            AcousticPlumbingItemCategory = 29,
                                                            DisplayOrder = 29,
                                                            IsOccluded = true,
                                                            IsFittingDefault = false,
                                                            IsMfgDefault = false,
                                                            IsCategoryDefault = true,
                                                            HasAdrsData = false,
                                                            AdrsModelMeasurementSet = -1,
                                                            IsThinTube = true,
                                                            SupportsIntegratedRealEarMeasurements = true,
                                                            OcclusionType = AcousticPlumbingOcclusionType.OpenFit,
                                                            IsPediatricFittingDefaultGroup1 = false,
                                                            IsPediatricFittingDefaultGroup2 = false,
                                                            IsPediatricFittingDefaultGroup3 = false,
                                                            Connector = AcousticPlumbingConnector.ScreumountREVMicX5,
                                                            CategoryStringKey = "PC_ACOUSTICPLUMBINGITEMCATEGORY_29"
                                                    }; 

                // The array instance itself is stored, so callers of TryGetFastAcousticItems
                // receive this very array.
                AcousticPlumbingItem[] topaz1526_5_1_11_4 = new AcousticPlumbingItem[] { testItem1, testItem2 };
                AddAcousticReturnValue(1526, "5.01.11.04.00", topaz1526_5_1_11_4);
            }

            /// <summary>
            /// A missing key returns null, which GetAvailableAcousticPlumbingItems treats as a
            /// signal to query the database. A cached empty array is not null, so an instrument
            /// with no items is still served from the cache.
            /// </summary>
            public static AcousticPlumbingItem[] TryGetFastAcousticItems(int engID, string fw)
            {
                Tuple<int, string> key = new Tuple<int, string>(engID, fw);
                if (_CachedAcousticPlumbingItems.ContainsKey(key))
                {
                    return _CachedAcousticPlumbingItems[key];
                }
                return null;
            }

            public static void AddAcousticReturnValue(int engIns, string fwConfigString, AcousticPlumbingItem[] items)
            {
                // Assignment through the indexer replaces an existing entry instead of throwing,
                // so storing the same pair twice keeps the newer array.
                _CachedAcousticPlumbingItems[new Tuple<int,string>(engIns,fwConfigString)] = items;
            }
        }
        /// <summary>
        /// Gets the available acoustic plumbing items for the Eng instrument/Firmware Config String Pair
        /// </summary>
        /// <param name="engineeringInstrumentID">
        /// the engineering instrument id.
        /// </param>
        /// <param name="fwconfigString">
        /// the firmware config id.
        /// </param>
        /// <returns>
        /// The <see cref="AcousticPlumbingItem"/> array.
        /// </returns>
        /// <exception cref="EngineeringException">
        /// is thrown when DB inconsistency is present.
        /// </exception>
        public AcousticPlumbingItem[] GetAvailableAcousticPlumbingItems(int engineeringInstrumentID, string fwconfigString)
        {
            // The cache is checked first. A hit returns the stored array without touching the
            // database, so table changes made later in the process are not seen for that pair.
            AcousticPlumbingItem[] cachedItems = FastAcousticOptionsGetter.TryGetFastAcousticItems(engineeringInstrumentID, fwconfigString);
            if (cachedItems != null)
            {
                return cachedItems;
            }

            AcousticPlumbingItem[] dspApiAttenuationCalcs;
            IDataReader oReader = null;
            // The firmware string is escaped for the two quoted range comparisons; numeric
            // instrument IDs go in unquoted.
            string sqlStr = string.Format(CultureInfo.InvariantCulture, LOCATE_AVAILABLE_ACOUSTIC_PLUMBING_ITEMS, engineeringInstrumentID, EscapeSqlString(fwconfigString));
            try
            {
                List<AcousticPlumbingItem> dataCollection = new List<AcousticPlumbingItem>();

                // SequentialAccess fits the in-order column walk done by
                // PopulateOneAcousticPlumbingItem.
                oReader = CreateDataReader(sqlStr, CommandBehavior.SequentialAccess);

                while (oReader.Read())
                {
                    // Rows are mapped in DISPLAYORDER order, and the array keeps that order.
                    AcousticPlumbingItem acItem = PopulateOneAcousticPlumbingItem(oReader);
                    dataCollection.Add(acItem);
                }
                dspApiAttenuationCalcs = dataCollection.ToArray();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (oReader != null)
                {
                    oReader.Close();
                }
            }

            // The result is cached only after the reader loop finishes without error, since an
            // exception skips this line. Empty results are cached as well.
            FastAcousticOptionsGetter.AddAcousticReturnValue(engineeringInstrumentID, fwconfigString, dspApiAttenuationCalcs);

            // The returned array is the cached instance, so changes a caller makes to it or its
            // items are seen by later callers for the same pair.
            return dspApiAttenuationCalcs;
        }

        /// <summary>
        /// Populates an AcousticPlumbingItem from an IDataReader.
        /// </summary>
        /// <param name="oReader">
        /// This is the Sql data reader containing the data to be populated into an AcousticPlumbingItem.
        /// </param>
        /// <returns>
        /// This is a populated AcousticPlumbingItem.
        /// </returns>
        private AcousticPlumbingItem PopulateOneAcousticPlumbingItem(IDataReader oReader)
        {
            // Properties whose column is absent from the result set keep their constructed values,
            // and columns not named in the switch are skipped.
            AcousticPlumbingItem acousticPlumbingItem = new AcousticPlumbingItem();

            // Fields are visited by index in ascending order, which matches the SequentialAccess
            // readers both callers pass in.
            for (int i = 0; i < oReader.FieldCount; ++i)
            {
                string columnName = oReader.GetName(i);
                string columnType = oReader.GetFieldType(i).ToString();

                // Names are lower-cased with the invariant culture, so ID, Id and id all match
                // "id"; the result does not depend on culture-specific case mappings.
                switch (columnName.ToLower(CultureInfo.InvariantCulture))
                {
                    case "id":
                        // Both queries take this ID from ACOUSTICPLUMBINGITEM.*; the joined tables
                        // contribute only the named PARAMETERSETXML and CATEGORYSTRINGKEY columns,
                        // so no second ID column is present.
                        acousticPlumbingItem.Id = oReader.GetInt32(i);
                        break;
                    case "description":
                        acousticPlumbingItem.Description = oReader.GetString(i);
                        break;
                    case "modelmeasurementset":
                        acousticPlumbingItem.ModelMeasurementSet = oReader.GetInt32(i);
                        break;
                    case "adrsmodelmeasurementset":
                        // A null set reference means the item has no ADRS data, recorded as false
                        // with set ID -1.
                        if (oReader.IsDBNull(i))
                        {
                            acousticPlumbingItem.HasAdrsData = false;
                            acousticPlumbingItem.AdrsModelMeasurementSet = -1;
                        }
                        else
                        {
                            acousticPlumbingItem.HasAdrsData = true;
                            acousticPlumbingItem.AdrsModelMeasurementSet = oReader.GetInt32(i);
                        }
                        break;

                    case "mdaindex":
                        // The signed column is cast to uint, and in the default unchecked context
                        // a negative value wraps; -1 becomes 4294967295.
                        acousticPlumbingItem.MdaIndex = (uint)oReader.GetInt32(i);
                        break;
                    case "earhookandfiltervalue":
                        acousticPlumbingItem.EarhookAndFilterValue = oReader.GetInt32(i);
                        break;
                    case "icontype":
                        int iconType = oReader.GetInt32(i);
                        // The enum cast accepts any integer, including values with no named
                        // member; no range check is made.
                        acousticPlumbingItem.Icon = (AcousticPlumbingIconType)iconType;
                        break;
                    case "isfittingdefault":
                        // Flag columns hold text. ToUpper lets 'y' and 'n' count as well, while
                        // anything else, such as 'T' or an empty string, throws
                        // EngineeringException and aborts the read. GetString is called without an
                        // IsDBNull check, so the column must not be NULL.
                        switch (oReader.GetString(i).ToUpper(CultureInfo.InvariantCulture))
                        {
                            case "Y":
                                acousticPlumbingItem.IsFittingDefault = true;
                                break;
                            case "N":
                                acousticPlumbingItem.IsFittingDefault = false;
                                break;
                            default:
                                throw new EngineeringException("Database field must contain a 'Y' or an 'N'");
                        }
                        break;
                    case "isthintube":
                        // Uses the same Y/N rule and NULL precondition as the fitting-default
                        // flag.
                        switch (oReader.GetString(i).ToUpper(CultureInfo.InvariantCulture))
                        {
                            case "Y":
                                acousticPlumbingItem.IsThinTube = true;
                                break;
                            case "N":
                                acousticPlumbingItem.IsThinTube = false;
                                break;
                            default:
                                throw new EngineeringException("Database field must contain a 'Y' or an 'N'");
                        }
                        break;
                    case "ismfgdefault":
                        // Uses the same Y/N rule; any other letter throws rather than defaulting
                        // to false.
                        switch (oReader.GetString(i).ToUpper(CultureInfo.InvariantCulture))
                        {
                            case "Y":
                                acousticPlumbingItem.IsMfgDefault = true;
                                break;
                            case "N":
                                acousticPlumbingItem.IsMfgDefault = false;
                                break;
                            default:
                                throw new EngineeringException("Database field must contain a 'Y' or an 'N'");
                        }
                        break;
                    case "iscategorydefault":
                        // Uses the same Y/N rule for the category-default flag.
                        switch (oReader.GetString(i).ToUpper(CultureInfo.InvariantCulture))
                        {
                            case "Y":
                                acousticPlumbingItem.IsCategoryDefault = true;
                                break;
                            case "N":
                                acousticPlumbingItem.IsCategoryDefault = false;
                                break;
                            default:
                                throw new EngineeringException("Database field must contain a 'Y' or an 'N'");
                        }
                        break;
                    case "isoccluded":
                        // Uses the same Y/N rule for the occluded flag.
                        switch (oReader.GetString(i).ToUpper(CultureInfo.InvariantCulture))
                        {
                            case "Y":
                                acousticPlumbingItem.IsOccluded = true;
                                break;
                            case "N":
                                acousticPlumbingItem.IsOccluded = false;
                                break;
                            default:
                                throw new EngineeringException("Database field must contain a 'Y' or an 'N'");
                        }
                        break;
                    case "displayorder":
                        // DISPLAYORDER is also the column the available-items query sorts by.
                        acousticPlumbingItem.DisplayOrder = oReader.GetInt32(i);
                        break;
                    case "stringkey":
                        // StringKey comes from the item's own STRINGKEY column through
                        // ACOUSTICPLUMBINGITEM.*. The category's key arrives separately under the
                        // CATEGORYSTRINGKEY alias, so the two do not overwrite each other.
                        acousticPlumbingItem.StringKey = oReader.GetString(i);
                        break;
                    case "acousticplumbingitemcategory":
                        acousticPlumbingItem.AcousticPlumbingItemCategory = oReader.GetInt32(i);
                        break;
                    case "categorystringkey":
                        // The alias set in both queries routes the category's key here.
                        acousticPlumbingItem.CategoryStringKey = oReader.GetString(i);
                        break;
                    case "supportsirem":
                        // The same Y/N rule applies to the supportsirem column.
                        switch (oReader.GetString(i).ToUpper(CultureInfo.InvariantCulture))
                        {
                            case "Y":
                                acousticPlumbingItem.SupportsIntegratedRealEarMeasurements = true;
                                break;
                            case "N":
                                acousticPlumbingItem.SupportsIntegratedRealEarMeasurements = false;
                                break;
                            default:
                                throw new EngineeringException("Database field must contain a 'Y' or an 'N'");
                        }
                        break;
                    case "acousticplumbingoccludedtype":
                        if (oReader.IsDBNull(i))
                        {
                            // A null occlusion type becomes NA instead of throwing; a non-null
                            // value is cast without a range check.
                            acousticPlumbingItem.OcclusionType = AcousticPlumbingOcclusionType.NA;
                        }
                        else
                        {
                            int occlusionType = oReader.GetInt32(i);
                            acousticPlumbingItem.OcclusionType = (AcousticPlumbingOcclusionType)occlusionType;
                        }
                        break;
                    case "acousticplumbingconnector":
                        if (oReader.IsDBNull(i))
                        {
                            acousticPlumbingItem.Connector = AcousticPlumbingConnector.NotSet;
                        }
                        else
                        {
                            // The database values are one higher than the matching AcousticPlumbingConnector values, so subtract one when selecting from the enumeration
                            int connectorType = oReader.GetInt32(i) - 1;
                            // A stored 1 becomes enum value 0 and a stored 3 becomes 2; a stored 0
                            // gives -1, which the cast accepts unchecked.
                            acousticPlumbingItem.Connector = (AcousticPlumbingConnector)connectorType;
                        }
                        break;
                    case "parametersetxml":
                        if (oReader.IsDBNull(i))
                        {
                            // A null XML value, as produced for items with no parameter set
                            // through the LEFT JOIN, becomes an empty string, so ParameterSetXml
                            // is not null once this column has been read.
                            acousticPlumbingItem.ParameterSetXml = string.Empty;
                        }
                        else
                        {
                            acousticPlumbingItem.ParameterSetXml = oReader.GetString(i);
                        }
                        break;
                    case "ispediatricfittingdefaultgrp1":
                        // The three pediatric group flags follow the same Y/N rule and NULL
                        // precondition.
                        switch (oReader.GetString(i).ToUpper(CultureInfo.InvariantCulture))
                        {
                            case "Y":
                                acousticPlumbingItem.IsPediatricFittingDefaultGroup1 = true;
                                break;
                            case "N":
                                acousticPlumbingItem.IsPediatricFittingDefaultGroup1 = false;
                                break;
                            default:
                                throw new EngineeringException("Database field must contain a 'Y' or an 'N'");
                        }
                        break;
                    case "ispediatricfittingdefaultgrp2":
                        // Uses the same Y/N rule for group 2.
                        switch (oReader.GetString(i).ToUpper(CultureInfo.InvariantCulture))
                        {
                            case "Y":
                                acousticPlumbingItem.IsPediatricFittingDefaultGroup2 = true;
                                break;
                            case "N":
                                acousticPlumbingItem.IsPediatricFittingDefaultGroup2 = false;
                                break;
                            default:
                                throw new EngineeringException("Database field must contain a 'Y' or an 'N'");
                        }
                        break;
                    case "ispediatricfittingdefaultgrp3":
                        // Uses the same Y/N rule for group 3.
                        switch (oReader.GetString(i).ToUpper(CultureInfo.InvariantCulture))
                        {
                            case "Y":
                                acousticPlumbingItem.IsPediatricFittingDefaultGroup3 = true;
                                break;
                            case "N":
                                acousticPlumbingItem.IsPediatricFittingDefaultGroup3 = false;
                                break;
                            default:
                                throw new EngineeringException("Database field must contain a 'Y' or an 'N'");
                        }
                        break;
                }
            }

            return acousticPlumbingItem;
        }

        /// <summary>
        /// Gets the ADRS parameters belonging to a specific AcousticPlumbingItem.
        /// </summary>
        /// <param name="AcousticPlumbingItemID">
        /// This is the ID of the desired AcousticPlumbingItem.
        /// </param>
        /// <returns>
        /// This is the list of ADRS parameters as an array of doubles.
        /// </returns>
        /// <exception cref="EngineeringException">
        /// is thrown when the database table is damaged in some way.
        /// </exception>
        public double[] GetAdrsParameters(int AcousticPlumbingItemID)
        {
            // SortedList orders entries by integer key, so the output follows key order whatever
            // order the rows arrive in.
            SortedList<int, double> sortedAdrsParameters;
            double[] adrsParameters;
            IDataReader oReader = null;

            string sqlStr = string.Format(CultureInfo.InvariantCulture,
                                          LOCATE_ADRS_PARAMETERS,
                                          AcousticPlumbingItemID);
            try
            {
                sortedAdrsParameters = new SortedList<int, double>();

                oReader = CreateDataReader(sqlStr, CommandBehavior.SequentialAccess);

                while (oReader.Read())
                {
                    // -1 is the marker for a key not yet read in this row.
                    int key = -1;
                    double value = Double.NaN;

                    for (int i = 0; i < oReader.FieldCount; ++i)
                    {
                        string columnName = oReader.GetName(i);
                        string columnType = oReader.GetFieldType(i).ToString();

                        switch (columnName.ToLower(CultureInfo.InvariantCulture))
                        {
                            case "key":
                                // The key column is read as a double and rounded by
                                // Convert.ToInt32, which rounds halves to even: 2.4 gives 2, 2.5
                                // gives 2 and 3.5 gives 4. Two stored keys that round to the same
                                // integer collide at Add below.
                                key = Convert.ToInt32(oReader.GetDouble(i));
                                break;
                            case "value":
                                value = oReader.GetDouble(i);
                                break;
                        }

                    }

                    // A row without a KEY column, or whose key rounds to -1, raises
                    // EngineeringException.
                    if (key == -1 || value == Double.NaN)
                    {
                        throw new EngineeringException("Missing key or value in GetAdrsParameters()");
                    }

                    // SortedList.Add throws ArgumentException when the key already exists, so
                    // duplicate keys in the set fail the whole call.
                    sortedAdrsParameters.Add(key, value);
                }
                // Only the values are copied out; the keys set the order but are not returned.
                // Rows (2, 0.5) and (1, 0.25) give {0.25, 0.5}, and no rows give an empty array.
                adrsParameters = new double[sortedAdrsParameters.Count];
                for (int i = 0; i < adrsParameters.Length; ++i)
                {
                    adrsParameters[i] = sortedAdrsParameters.Values[i];
                }
            }
            finally
            {
                // There is no catch block; exceptions propagate once the finally has closed the
                // reader.
                if (oReader != null)
                {
                    oReader.Close();
                }
            }

            return adrsParameters;
        }

        /// <summary>
        /// Converst an array of integers into a comma delimited string. This does NOT nest the
        /// the integers in a set of parenthesis.
        /// </summary>
        /// <param name="list">
        /// Integer array.
        /// </param>
        /// <returns>
        /// Comma delimited string.
        /// </returns>
        private string IntArrayToString(int[] list)
        {
            int ctr;

            StringBuilder listBuilder = new StringBuilder();

            // Each element is written with a trailing comma under the invariant culture, so {3,
            // -7, 12} first builds "3,-7,12,".
            for (ctr = 0; ctr < list.Length; ctr++)
            {
                listBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0},", list[ctr]);
            }

            if (listBuilder.Length > 0)
            {
                // Shortening by one character removes the trailing comma, giving "3,-7,12". The
                // length guard lets an empty array yield "". A null array throws at list.Length.
                listBuilder.Length--;
            }

            return listBuilder.ToString();
        }

        /// <summary>
        /// Doubles single quotes so that a value can be placed inside a quoted SQL literal.
        /// </summary>
        /// <param name="value">
        /// The value to escape.
        /// </param>
        /// <returns>
        /// The escaped value, or null when the value is null.
        /// </returns>
        private static string EscapeSqlString(string value)
        {
            // Doubling each single quote keeps the value inside its quoted literal, so 5'1 becomes
            // 5''1; only quotes are changed, so the result suits single-quoted placeholders only.
            // Null passes through, and string.Format then writes it as empty.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// An equality comparer for cache keys made of an integer and a string.
        /// </summary>
        public class CustomCacheComparer : IEqualityComparer<Tuple<int, string>>
        {
            public bool Equals(Tuple<int, string> x, Tuple<int, string> y)
            {
                // Item1 is compared as an int and Item2 with string ==, which is ordinal,
                // case-sensitive and treats two nulls as equal. A null tuple argument throws.
                return x.Item1 == y.Item1 && x.Item2 == y.Item2;
            }

            public int GetHashCode(Tuple<int, string> obj)
            {
                // The hash is the sum of the two item hashes, wrapping on overflow in the default
                // unchecked context. Equal pairs therefore hash alike, as Equals requires. A null
                // Item2 throws here.
                return obj.Item1.GetHashCode() + obj.Item2.GetHashCode();
            }
        }

    }
}

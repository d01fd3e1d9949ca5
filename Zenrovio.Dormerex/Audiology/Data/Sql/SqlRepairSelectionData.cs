/*
 * Reads rows for repair selection from the recommendation tables: answers, catalog-filtered
 * products and styles, questions with images, and style colour swatches. Four methods pass SQL
 * text to the inherited CreateDataReader. The product method builds its own command on a
 * connection from EstablishConnection and binds the catalog ID as a parameter. All five open their
 * reader with CommandBehavior.CloseConnection, so closing the reader releases its connection, and
 * no state links one call to another.
 */
using System.Data;
using System.Globalization;
using System.Reflection;
using Zenrovio.Framework.Data.Sql;

namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
	[Obfuscation(Exclude=true, ApplyToMembers=false)]
	public abstract class SqlRepairSelectionData : SqlGenericDataBase, IRepairSelectionData
	{
        public IDataReader GetCircuitRepairModifications()
        {
            // Returns RECOMMENDANSWER rows, grouped by question and sorted by VALUE within each
            // question.
            const string WHERE_CRITERIA = @"
            SELECT  a.ID,
                    a.NAME,
                    a.VALUE,
                    a.DEFAULT,
                    a.RECOMMENDQUESTION
            FROM RECOMMENDANSWER a
            ORDER BY a.RECOMMENDQUESTION, a.VALUE";

            string command = string.Format(CultureInfo.InvariantCulture, WHERE_CRITERIA);
            return this.CreateDataReader(command, CommandBehavior.CloseConnection);
        }

        public IDataReader GetStyleRepairModifications(int catalogID)
        {
            // Selects products that the product-family map links to any hearing instrument of the
            // catalog edition, with no product-type, design or image filter. The catalog ID goes
            // in through a named placeholder, not a format slot.
            const string WHERE_CRITERIA = @"
            SELECT  p.ID,
                    p.NAME,
                    p.VALUE
            FROM RECOMMENDPRODUCT p
            WHERE p.ID IN ( SELECT DISTINCT RECOMMENDPRODUCTFAMILYMAP.RECOMMENDPRODUCT
                            FROM CATALOGEDITION 
                            INNER JOIN ((PRODUCTFAMILY 
                            INNER JOIN  (PRODUCTLINEINCLUDE 
                            INNER JOIN  (HEARINGINSTRUMENT 
                            INNER JOIN   CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT) 
                                                     ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE)
                                                     ON PRODUCTFAMILY.ID = HEARINGINSTRUMENT.PRODUCTFAMILY)
                            INNER JOIN RECOMMENDPRODUCTFAMILYMAP ON PRODUCTFAMILY.ID = RECOMMENDPRODUCTFAMILYMAP.PRODUCTFAMILY) 
                                                                 ON CATALOGEDITION.ID = PRODUCTLINEINCLUDE.CATALOGEDITION
                            WHERE CATALOGEDITION.ID = @CatalogID   )
            ORDER BY p.VALUE DESC";

            // Format gets no arguments and the text holds no braces, so the @CatalogID marker
            // passes through unchanged for the parameter below.
            string command = string.Format(CultureInfo.InvariantCulture, WHERE_CRITERIA);
            // The command is built by hand instead of through CreateDataReader because the
            // parameter must be attached before the command runs.
            IDbCommand dbCommand = this.CreateCommand(command, this.EstablishConnection());
            IDbDataParameter catalog = dbCommand.CreateParameter();
            // This name matches the @CatalogID marker in the SQL text.
            catalog.ParameterName = "@CatalogID";
            catalog.Value = catalogID;
            dbCommand.Parameters.Add(catalog);
            // CloseConnection ties the connection from EstablishConnection to the reader, so
            // closing the reader closes that connection too.
            return dbCommand.ExecuteReader(CommandBehavior.CloseConnection);
        }
        public IDataReader GetStyles(int catalogID)
        {
            // A style qualifies when a style of some hearing instrument in the catalog edition
            // maps to it, with no product type involved. Both image joins are inner, so a style
            // missing either image is left out.
            const string WHERE_CRITERIA = @"
            SELECT  s.ID,
                    s.NAME,
                    ii1.IMAGE AS DEFAULTIMAGE,
                    ii2.IMAGE AS INTHEEARIMAGE
            FROM (RECOMMENDSTYLE s
            INNER JOIN INSTRUMENTIMAGE ii1 ON s.DEFAULTIMAGE = ii1.ID)
            INNER JOIN INSTRUMENTIMAGE ii2 ON s.INTHEEARIMAGE = ii2.ID
            WHERE s.ID IN ( SELECT DISTINCT RECOMMENDSTYLESTYLEMAP.RECOMMENDSTYLE
                            FROM CATALOGEDITION 
                            INNER JOIN ((STYLE 
                            INNER JOIN  (PRODUCTLINEINCLUDE 
                            INNER JOIN  (HEARINGINSTRUMENT 
                            INNER JOIN   CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT) 
                                                     ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE)
                                                     ON STYLE.ID = HEARINGINSTRUMENT.STYLE)
                            INNER JOIN RECOMMENDSTYLESTYLEMAP ON STYLE.ID = RECOMMENDSTYLESTYLEMAP.STYLE) 
                                                              ON CATALOGEDITION.ID = PRODUCTLINEINCLUDE.CATALOGEDITION
                            WHERE CATALOGEDITION.ID = {0}   )
            ORDER BY s.SORTORDER";
            
            // For catalogID 12 the filter reads WHERE CATALOGEDITION.ID = 12.
            string command = string.Format( CultureInfo.InvariantCulture, WHERE_CRITERIA, catalogID);
            return this.CreateDataReader(command, CommandBehavior.CloseConnection);
        }

        public IDataReader GetVolumeControlSettings()
        {
            // Returns RECOMMENDQUESTION rows with their image in SORTORDER, and a question whose
            // image row is missing is dropped.
            const string WHERE_CRITERIA = @"
            SELECT  q.ID,
                    q.NAME,
                    ii.IMAGE
            FROM RECOMMENDQUESTION q
            INNER JOIN INSTRUMENTIMAGE ii ON q.INSTRUMENTIMAGE = ii.ID
            ORDER BY q.SORTORDER";
            string command = string.Format(CultureInfo.InvariantCulture, WHERE_CRITERIA);
            return this.CreateDataReader(command, CommandBehavior.CloseConnection);
        }

        public IDataReader GetWarranties()
        {
            // Returns colour swatch rows with only the full image, grouped by style and ordered by
            // SORTORDER within each style.
            const string WHERE_CRITERIA = @"
            SELECT  scsi.ID,
                    scsi.NAME,
                    scsi.RECOMMENDSTYLE,
                    ii.IMAGE,
					scsi.SORTORDER
            FROM RECOMMENDSTYLECOLORSWATCHIMAGE scsi
            INNER JOIN INSTRUMENTIMAGE ii ON scsi.INSTRUMENTIMAGE = ii.ID
            ORDER BY scsi.RECOMMENDSTYLE, scsi.SORTORDER";
            string command = string.Format(CultureInfo.InvariantCulture, WHERE_CRITERIA);
            return this.CreateDataReader(command, CommandBehavior.CloseConnection);
        }
	}
}

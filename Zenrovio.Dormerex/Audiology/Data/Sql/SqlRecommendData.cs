/*
 * Reads the lookup rows behind the recommendation feature: questions, answers, products, product
 * types, answer weights, styles, colour swatches and accessories. Every method builds a SQL text,
 * puts any integer arguments in with the invariant culture, and passes it to the inherited
 * CreateDataReader with CommandBehavior.CloseConnection. The methods share no state and may be
 * called in any order. Each returned reader owns its connection, so the caller must close or
 * dispose it, or the connection stays open.
 */
using System.Data;
using System.Globalization;
using System.Reflection;
using Zenrovio.Framework.Data.Sql;

namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
	[Obfuscation(Exclude=true, ApplyToMembers=false)]
	public abstract class SqlRecommendData : SqlGenericDataBase, IRecommendData
	{
        public IDataReader GetAnswers()
        {
            // Ordering by question and then VALUE keeps all answers of one question next to each
            // other, so a caller can group them in a single pass over the reader.
            const string WHERE_CRITERIA = @"
            SELECT  a.ID,
                    a.NAME,
                    a.VALUE,
                    a.DEFAULT,
                    a.RECOMMENDQUESTION
            FROM RECOMMENDANSWER a
            ORDER BY a.RECOMMENDQUESTION, a.VALUE";

            // With no arguments, string.Format returns the text unchanged, but any brace later
            // added to the SQL would make it throw a FormatException.
            string command = string.Format(CultureInfo.InvariantCulture, WHERE_CRITERIA);
            return this.CreateDataReader(command, CommandBehavior.CloseConnection);
        }

        public IDataReader GetProducts(int catalogID, int productType)
        {
            // Returns products of one product type that a hearing instrument in the given catalog
            // edition leads to. The path runs from catalog item to product line include of that
            // edition, then to hearing instrument, product family and the family map to the
            // product. The instrument must also have a design whose audiology instrument is mapped
            // to the same edition. The inner joins drop any product whose image row is missing,
            // and the highest VALUE comes first.
            const string WHERE_CRITERIA = @"
            SELECT  p.ID,
                    p.NAME,
					ii.IMAGE AS INSTRUMENTIMAGE,
                    p.VALUE,
                    p.RECOMMENDPRODUCTTYPE
            FROM (RECOMMENDPRODUCT p
            INNER JOIN RECOMMENDPRODUCTTYPE pt ON p.RECOMMENDPRODUCTTYPE = pt.ID)
			INNER JOIN INSTRUMENTIMAGE ii ON p.INSTRUMENTIMAGE = ii.ID
            WHERE p.ID IN ( SELECT DISTINCT RECOMMENDPRODUCTFAMILYMAP.RECOMMENDPRODUCT
                            FROM (((CATALOGEDITION 
                            INNER JOIN ((PRODUCTFAMILY 
                            INNER JOIN  (PRODUCTLINEINCLUDE 
                            INNER JOIN  (HEARINGINSTRUMENT 
                            INNER JOIN   CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT) 
                                                     ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE)
                                                     ON PRODUCTFAMILY.ID = HEARINGINSTRUMENT.PRODUCTFAMILY)
                            INNER JOIN RECOMMENDPRODUCTFAMILYMAP ON PRODUCTFAMILY.ID = RECOMMENDPRODUCTFAMILYMAP.PRODUCTFAMILY) 
                                                                 ON CATALOGEDITION.ID = PRODUCTLINEINCLUDE.CATALOGEDITION)
                            INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT) 
                            INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN) 
                            INNER JOIN AUDIOLOGYINSTRUMENTCATALOGMAP ON CATALOGEDITION.ID = AUDIOLOGYINSTRUMENTCATALOGMAP.CATALOGEDITION 
                                                                        AND AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTCATALOGMAP.AUDIOLOGYINSTRUMENT
                            WHERE CATALOGEDITION.ID = {0}) AND RECOMMENDPRODUCTTYPE = {1}
            ORDER BY p.VALUE DESC";
           // For catalogID 12 and productType 3 the text ends in WHERE CATALOGEDITION.ID = 12) AND
           // RECOMMENDPRODUCTTYPE = 3, and the invariant culture keeps the integers free of
           // culture-specific formatting.
           string command = string.Format(CultureInfo.InvariantCulture, WHERE_CRITERIA, catalogID, productType);
            return this.CreateDataReader(command, CommandBehavior.CloseConnection);
        }

        public IDataReader GetProductAnswers()
        {
            // The inner join on RECOMMENDANSWER adds no columns; it only drops weight rows whose
            // answer does not exist. Rows come grouped by product, then by answer.
            const string WHERE_CRITERIA = @"
            SELECT  pa.ID,
                    pa.ANSWERWEIGHT,
                    pa.RECOMMENDANSWER,
                    pa.RECOMMENDPRODUCT
            FROM RECOMMENDPRODUCTANSWER pa
            INNER JOIN RECOMMENDANSWER a ON pa.RECOMMENDANSWER = a.ID
            ORDER BY pa.RECOMMENDPRODUCT, pa.RECOMMENDANSWER";

            string command = string.Format(CultureInfo.InvariantCulture, WHERE_CRITERIA);
            return this.CreateDataReader(command, CommandBehavior.CloseConnection);
        }

        public IDataReader GetQuestions()
        {
            // Questions without a matching INSTRUMENTIMAGE row are left out by the inner join, and
            // SORTORDER sets the row order.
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

        public IDataReader GetStyles(int catalogID, int productType)
        {
            // A style qualifies when a style of some hearing instrument in the catalog edition
            // maps to it and it is also mapped to at least one product of the given type. Both
            // image joins are inner, so a style lacking either image is dropped.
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
                            INNER JOIN ((((STYLE  
                            INNER JOIN  (PRODUCTLINEINCLUDE 
                            INNER JOIN  (HEARINGINSTRUMENT 
                            INNER JOIN   CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT) 
                                                     ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE)
                                                     ON STYLE.ID = HEARINGINSTRUMENT.STYLE)
                            INNER JOIN RECOMMENDSTYLESTYLEMAP ON STYLE.ID = RECOMMENDSTYLESTYLEMAP.STYLE) 
                            INNER JOIN RECOMMENDPRODUCTSTYLEMAP ON RECOMMENDSTYLESTYLEMAP.RECOMMENDSTYLE = RECOMMENDPRODUCTSTYLEMAP.RECOMMENDSTYLE)
                            INNER JOIN RECOMMENDPRODUCT ON RECOMMENDPRODUCTSTYLEMAP.RECOMMENDPRODUCT = RECOMMENDPRODUCT.ID)
                                          ON CATALOGEDITION.ID = PRODUCTLINEINCLUDE.CATALOGEDITION
                            WHERE CATALOGEDITION.ID = {0} 
                            AND RECOMMENDPRODUCT.RECOMMENDPRODUCTTYPE = {1} )
            ORDER BY s.SORTORDER";
            string command = string.Format(CultureInfo.InvariantCulture, WHERE_CRITERIA, catalogID, productType);
            return this.CreateDataReader(command, CommandBehavior.CloseConnection);
        }

        public IDataReader GetStyleColorSwatchImages()
        {
            // INSTRUMENTIMAGE is joined twice, once for the full image and once for the small one,
            // and a swatch missing either image is skipped. Sorting by style first keeps each
            // style's swatches together in SORTORDER.
            const string WHERE_CRITERIA = @"
            SELECT  scsi.ID,
                    scsi.NAME,
                    scsi.RECOMMENDSTYLE,
                    ii.IMAGE,
					iiSmall.IMAGE as SMALLIMAGE,
					scsi.SORTORDER
            FROM (RECOMMENDSTYLECOLORSWATCHIMAGE scsi
            INNER JOIN INSTRUMENTIMAGE ii ON scsi.INSTRUMENTIMAGE = ii.ID)
			INNER JOIN INSTRUMENTIMAGE iiSmall ON scsi.INSTRUMENTIMAGESMALL = iiSmall.ID
            ORDER BY scsi.RECOMMENDSTYLE, scsi.SORTORDER";
            string command = string.Format(CultureInfo.InvariantCulture, WHERE_CRITERIA);
            return this.CreateDataReader(command, CommandBehavior.CloseConnection);
        }

        public IDataReader GetProductTypes()
        {
            // There is no ORDER BY here, so the database chooses the row order.
            const string WHERE_CRITERIA = @"SELECT  pt.ID, pt.NAME FROM RECOMMENDPRODUCTTYPE pt";
            string command = string.Format(CultureInfo.InvariantCulture, WHERE_CRITERIA);
            return this.CreateDataReader(command, CommandBehavior.CloseConnection);
        }

        public IDataReader GetProductAccessories(int productType)
        {
            // Accessories are limited only by product type: an accessory mapped to any product of
            // that type is returned, whatever catalog edition the product belongs to. The IN test
            // lists each accessory once.
            const string WHERE_CRITERIA = @"
            SELECT ra.ID,
                   ra.NAME,
                   ii1.IMAGE AS THUMBNAILIMAGE,
                   ii2.IMAGE AS FULLIMAGE,
                   ra.SORTORDER
            FROM (RECOMMENDACCESSORY ra
            INNER JOIN INSTRUMENTIMAGE ii1 ON ra.THUMBNAILINSTRUMENTIMAGE = ii1.ID)
            INNER JOIN INSTRUMENTIMAGE ii2 ON ra.FULLINSTRUMENTIMAGE = ii2.ID
            WHERE ra.ID IN (SELECT DISTINCT RECOMMENDPRODUCTACCESSORYMAP.RECOMMENDACCESSORY
                            FROM RECOMMENDPRODUCTACCESSORYMAP
                            INNER JOIN RECOMMENDPRODUCT on RECOMMENDPRODUCT.ID = RECOMMENDPRODUCTACCESSORYMAP.RECOMMENDPRODUCT
                            WHERE RECOMMENDPRODUCT.RECOMMENDPRODUCTTYPE = {0}
                            )
            ORDER BY ra.SORTORDER";

            // For productType 3 the subquery filter becomes RECOMMENDPRODUCT.RECOMMENDPRODUCTTYPE
            // = 3.
            string command = string.Format(CultureInfo.InvariantCulture, WHERE_CRITERIA, productType);
            return this.CreateDataReader(command, CommandBehavior.CloseConnection);
        }
	}
}

/*
 * Contract that returns the database version as a DBVersion value, plus one int lookup.
 */
namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface IAudiologyGeneralData
    {
        DBVersion GetDatabaseVersion();
        int GetCatalogEditionFromProductLineInclude(int ProductLineInclude);
    }
}

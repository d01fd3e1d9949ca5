/*
 * Catalog group codes with fixed numeric values; 3 through 20 have no name.
 */
namespace Zenrovio.Dormerex.Audiology.Data
{
    public enum CatalogGroup
    {
        NonProgrammable = 0,
        Programmable = 1,
        Digital = 2,
        Standard = 21,
        Power = 22,
        Ultra = 23
    }
}

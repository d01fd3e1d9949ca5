/*
 * Group type codes with fixed values 1 and 21; casts from int depend on them.
 */
namespace Zenrovio.Dormerex.Audiology.Data
{
    public enum CatalogGroupType
    {
        Classification = 1,
        PowerLevel = 21
    }
}

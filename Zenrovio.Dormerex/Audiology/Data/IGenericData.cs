/*
 * Initialization contract taking one string; it is not the same type as
 * Zenrovio.Framework.Data.IGenericData.
 */
namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface IGenericData
    {
        void Initialize(string AdditionalData);
    }
}

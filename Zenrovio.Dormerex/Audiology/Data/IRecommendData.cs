/*
 * Recommendation contract of eight reader-returning queries. Products and styles take catalogID
 * and productType, accessories take productType only, and the rest take no arguments.
 */
using System.Data;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface IRecommendData
    {
        IDataReader GetAnswers();
        IDataReader GetProducts(int catalogID, int productType);
        IDataReader GetProductAnswers();
        IDataReader GetQuestions();
        IDataReader GetStyles(int catalogID, int productType);
        IDataReader GetStyleColorSwatchImages();
        IDataReader GetProductTypes();
        IDataReader GetProductAccessories(int productType);
    }
}

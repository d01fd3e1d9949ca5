using System.Data;


namespace Zenrovio.Dormerex.Engineering.Data
{
    /// <summary>
    /// This class should/will help with some of the DataSet/DataReader conversion.
    /// <para/>
    /// This is a work in progress.
    /// </summary>
    /// 
    /// <remarks>
    /// *Requirements: {}
    /// </remarks>
    class DataConversions
    {

        #region Section: Constructors & Destructors

        /// <summary>
        /// Basic constructor
        /// </summary>
        public DataConversions()
        {
        }

        #endregion Section: Constructors & Destructors

        #region Section: Public Methods

        /// <summary>
        /// Always returns null; callers must not expect a populated DataSet from this method.
        /// </summary>
        public DataSet DataReaderToDataSet(IDataReader Reader, string DataSetName, string TableName)
        {
            return (DataSet)null;
        }

        /// <summary>
        /// Always returns null, whatever table name or set is passed in.
        /// </summary>
        public IDataReader DataSetToDataReader(string TableName, DataSet Set)
        {
            return (IDataReader)null;
        }

        #endregion Section: Public Methods



    }
}

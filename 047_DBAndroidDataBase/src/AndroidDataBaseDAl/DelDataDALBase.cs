// Stands in for the engine that recovers deleted records from the phone's databases (the pulled
// folder): it is not rebuilt here, so a query finds no deleted record.
namespace DB.AndroidDataBase.AndroidDataBaseDAl
{
    /// <summary>
    /// One kind of the phone's databases, read from the folder they were pulled into.
    /// </summary>
    public abstract class DelDataDALBase
    {
        /// <summary>
        /// The folder holding the pulled databases.
        /// </summary>
        public string DataBaseFolder { get; private set; }

        public void InitNormalDataBase(string dataBaseFolder)
        {
            DataBaseFolder = dataBaseFolder;
        }

        /// <summary>
        /// Fills the list of deleted records (empty: none is recovered).
        /// </summary>
        public abstract void QueryDataBaseDelData();
    }
}

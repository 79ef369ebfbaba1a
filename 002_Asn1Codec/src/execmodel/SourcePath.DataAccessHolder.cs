using EvdeFen.Sql;
namespace execmodel
{
    public partial class SourcePath
    {
        /// <summary>
        /// The data access a rowset or proxy reads its source through.
        /// </summary>
        internal sealed class DataAccessHolder
        {
            internal IDataAccess dataAccess;
        }
    }
}

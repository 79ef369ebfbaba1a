using Asn1Codec;
namespace MelmeTro.help.odata {
    partial class pg_publishauth_rst {
        /// <summary>
        /// A plain field holder whose fields are all left at their defaults by the constructor.
        /// </summary>
        internal sealed class CommandBundle {
          internal string CommandText;
          internal string ConnectionString;
          internal System.Data.Common.DbCommand ReaderCommand;
          internal System.Data.Common.DbCommand WriterCommand;
          internal TypedList<QueryParameter2> ResultItems;
          internal CacheDataAccess RequestContext;
          internal QueryConnection RowMapper;

          internal CommandBundle() {
          }
        }
    }
}

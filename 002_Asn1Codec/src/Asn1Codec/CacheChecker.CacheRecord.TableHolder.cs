namespace Asn1Codec {
    public partial class CacheChecker {
        internal sealed partial class CacheRecord {
            /// <summary>
            /// Holds the table being checked.
            /// </summary>
            internal sealed class TableHolder {

                /// <summary>
                /// The table being checked.
                /// </summary>
                internal EvdeFen.Sql.SqlTable Table;
                
                internal TableHolder() {
                    return ;
                }
            }
        }
    }
}

namespace MelmeTro.help.odata{

    internal sealed partial class pg_publishlogs_rst {

        /// <summary>
        /// Holds two ArrayLists that start as null.
        /// </summary>
        internal sealed class ArrayListPair {
          internal System.Collections.ArrayList PendingItems;
          internal System.Collections.ArrayList CompletedItems;

          internal ArrayListPair() {
          }
        }
    }
}

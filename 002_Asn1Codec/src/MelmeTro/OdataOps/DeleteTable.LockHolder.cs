namespace MelmeTro.OdataOps {
    public partial class DeleteTable {

        internal sealed class LockHolder {
            internal System.Threading.ReaderWriterLock RwLock;
        }
    }
}

namespace MelmeTro.OdataOps
{
    partial class SaveSPSchema
    {
        internal static int GetMarshalSize<T0>(object type, int key1, int key2) {
            return System.Runtime.InteropServices.Marshal.SizeOf((System.Type)type);
        }
    }
}

namespace kwo170n
{
    internal sealed partial class CertIdElement
    {
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ajg
        {
            internal nn<execmodel.IOperator, EFB> b;
        }
    }
}

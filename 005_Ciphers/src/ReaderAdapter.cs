/*
 * Stream wrapper whose ReadByte takes each byte from the wrapped ByteReader through Owner.O(8).
 * Before that, it calls loader.l() whenever Owner.p() returns true.
 */
namespace Ciphers
{
    internal sealed partial class ReaderAdapter : StreamWrapper
    {
        private AssemblyFileLoader loader;

        /// <summary>
        /// Both fields are first cleared and then set from the arguments, and neither argument is
        /// checked for null.
        /// </summary>
        public ReaderAdapter(ByteReader reader, AssemblyFileLoader loader)
        {
            this.Owner = null;
            this.loader = null;
            this.Owner = reader;
            this.loader = loader;
        }

        public override System.Int32 ReadByte()
        {
            System.Int32 result;
            bool flag = !this.Owner.p();
            if (!flag)
            {
                this.loader.l();
            }
            result = this.Owner.O(8);
            return result;
        }
    }
}

using System.CodeDom.Compiler;
using System.Runtime.InteropServices;

namespace Ciphers
{
    internal sealed class NameHolder : Asn1Element
    {
        internal static GCHandle AllocHandle<T0>(T0 target, GCHandleType type, int check1, char check2)
        {
            return GCHandle.Alloc((object)target, type);
        }

        public override void Encode(BerStream output)
        {
            this.Names.Encode(output);
        }

        public override int ReadElement(byte[] data, int offset)
        {
            int result;
            if (this.IsDone)
            {
                result = offset;
            }
            else
            {
                offset = this.Names.ReadElement(data, offset);
                this.IsDone = this.Names.IsDone;
                result = offset;
            }
            return result;
        }

        internal NameSetCodec Names = new NameSetCodec();

        // Names under the names the certificate code reads and sets it by
        internal NameSetCodec T { get { return Names; } set { Names = value; } }

        internal NameSetCodec Name { get { return Names; } set { Names = value; } }
    }
}

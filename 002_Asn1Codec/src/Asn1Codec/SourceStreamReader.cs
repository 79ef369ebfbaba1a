/*
 * ReadByte first calls Profile.M() when the source's g() returns true, then returns the source's
 * J(8).
 */
namespace Asn1Codec
{
    internal sealed partial class SourceStreamReader : StreamAdapter
    {
        private InflaterInput source;

        public SourceStreamReader(InflaterInput source, IStreamFinalizer finalizer)
        {
            this.source = source;
            Profile = finalizer;
        }

        public override int ReadByte()
        {
            if (this.source.g())
            {
                Profile.M();
            }
            return this.source.J(8);
        }
    }
}

namespace kwo170n
{
	internal sealed partial class AuxiliaryObject
	{
        internal sealed class EntryState {
            internal byte FirstByte;
            internal byte SecondByte;
            internal bool Flag;
            internal int Count;
            internal Asn1Codec.PacketSink Source;
            internal EntryState() {
            }
        }
	}
}

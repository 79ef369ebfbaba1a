namespace Asn1Codec{
internal sealed class RecordElement:ByteStringField{
public RecordElement()
{
}
internal sealed class RecordState
{
internal object Value;
internal int Tag;
internal int Length;
internal string Name;
internal bool IsConstructed;
internal long Position;
internal long EndPosition;
internal byte[] Data;
internal RecordState()
{
}
}
}
}

namespace Asn1Codec
{
		internal sealed partial class ExtensionsSequenceCodec
		{
				/// <summary>
				/// State holder with no behaviour of its own here.
				/// </summary>
				internal sealed class ExtensionRecord
				{
						internal TextCodec2 Subject;
						internal int Flags;
						internal string Name;
						internal bool IsRequired;
						internal bool IsPresent;
						internal byte[] RawBytes;
						internal long Length;
						internal int Count;
						internal bool HasValue;
						internal bool IsValid;
						internal string Text;
						internal StreamAdapter Issuer;
						internal StreamAdapter Owner;
						internal IPayloadSink Signature;
						internal bool IsEnabled;
						internal bool IsSealed;
						internal bool IsDirty;
				}
		}
}

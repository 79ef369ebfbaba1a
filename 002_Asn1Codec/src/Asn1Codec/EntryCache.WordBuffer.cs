namespace Asn1Codec
{
	internal sealed partial class EntryCache
	{
		/// <summary>The ChaCha20 core's key-stream block: its sixteen words and how many bytes of it are used.</summary>
		internal struct WordBuffer
		{
			internal uint[] words;
			internal int used;
		}
	}
}

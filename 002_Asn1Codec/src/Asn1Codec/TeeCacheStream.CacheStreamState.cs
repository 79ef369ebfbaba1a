using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal sealed partial class TeeCacheStream
	{
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct CacheStreamState {
			internal int firstIndex;
			internal int lastIndex;
			internal string tag;
			internal byte[] payload;
			internal byte[] header;
			internal DigestAuthenticator2 reader;
			internal string path;
			internal int count;
			internal bool isOpen;
			internal byte[] data;
			internal OperationDispatcher source;
			internal Certificate target;
			internal SessionStore options;
			internal object state;
			internal string key;
			internal bool isDirty;
			internal bool isReady;
			internal bool isComplete;
			internal Ty mode;
			internal bool isLocked;
			internal bool isFlushed;
			internal string text;
		}
	}
}

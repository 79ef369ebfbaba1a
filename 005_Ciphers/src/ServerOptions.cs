using System.Runtime.InteropServices;
using OperationInfo = Asn1Codec.OperationInfo;

namespace Ciphers {
	internal sealed class ServerOptions {
		
		public int Priority = -1;
		
		public string HostName = null;
		
		public string UserName = null;
		
		public string Password = null;
		
		public string Domain = null;
		
		public string Title = null;
		
		public string Description = null;
		
		public int CacheMinutes = 60;
		
		public string Template = null;
		
		public int PageSize = 0;
		
		public string Path = null;
		
		public string Url = null;
		
		public int Limit = -1;
		
		public int Depth = -1;
		
		public bool Enabled = false;
		
		public const int ModeNone = 0;
		
		public const int ModeRead = 1;
		
		public const int ModeAll = 4;
		
		public const int KindNone = 0;
		
		public const int KindFile = 1;
		
		public const int KindDirectory = 2;
		
		public const int KindUnknown = 3;
		
		[StructLayout(LayoutKind.Auto)]
		internal struct OptionSlot {
			
			internal bool isSet;
			
			internal OperationInfo Value;
		}
	}
}

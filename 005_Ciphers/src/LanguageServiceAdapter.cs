using System;

using nsoftware.Sys.Internal.Public;
using MelmeTro;

namespace Ciphers {
	
	internal sealed partial class LanguageServiceAdapter : MIRORELLanguageService {
		private GroupAccess.HostHolder hostHolder;

		
		public LanguageServiceAdapter(FeedContext context) : base() {
			hostHolder = new GroupAccess.HostHolder();
			hostHolder.Context = context;
		}
		
		public void Write(string text) {
			if ((hostHolder.Context.GetBaseStream() != null)) {
				hostHolder.Context.GetBaseStream().Write(EncodingUtilities.EncodeUtf8(text));
				hostHolder.Context.GetBaseStream().Finish();
			}
		}
		
		public MIRORELItem GetItem(string name) {
			MIRORELItem retVal = null;
			AnnotationSource fr = hostHolder.Context.LookupItem(name);
			if ((fr != null)) {
				ItemAccessor ffi = new ItemAccessor(fr);
				ffi.SetReadOnly(true);
				retVal = ffi;
			}
			return retVal;
		}
		
		public string Format(string name, string[] values, string[] parameters) {
			string retVal = "";
			object fs = hostHolder.Context.GetFormatter(name);
			if (!((fs as MIRORELFormatter) is null)) {
				retVal = ((MIRORELFormatter)(fs)).Format(values, parameters);
			}
			return retVal;
		}
		
		public string Format(string name, MIRORELItem item, string[] parameters) {
			string retVal = "";
			object fs = hostHolder.Context.GetItemFormatter(name);
			if (!(((MIRORELItemFormatter)(fs)) is null)) {
				retVal = ((MIRORELItemFormatter)(fs)).FormatItem(item, parameters);
			}
			return retVal;
		}
		
		public string Format(string name, string feed, string[] parameters) {
			object fs = hostHolder.Context.GetFeedFormatter(name);
			throw new MIRORELException("Not_Implemented", "The formatting for a feed has not yet been implemented in the language service.");
		}
		
		public void SetItem(string name, MIRORELItem item) {
			AnnotationSource fs = ((ItemAccessor)(item)).GetSource();
			AnnotationSource fr = hostHolder.Context.CreateNamedItem(name);
			fr.CopyFrom(fs);
		}
		
		public void MirorelImport(string name, string path, string parameters) {
			object fs = hostHolder.Context.GetRenderer();
			ResolverBase fu = (fs as ResolverBase);
			fu.Import(name, path, parameters);
		}
		
		internal static IntPtr CreateCertificateContext(int encoding, byte[] data, int length, short check, short flag) {
			IntPtr retVal = default(IntPtr);

			retVal = WinSSL.CertCreateCertificateContext(encoding, data, length);

			return retVal;
		}
		
		internal static void AllocateBlob<T0>(T0 blob, int size, int check, int flag) {
			((CAPIBlob)(object)blob).Allocate(size);
		}
	}

}

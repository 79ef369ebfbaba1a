using System;
using System.Collections;
using System.IO;
using System.Web;
using MelmeTro;
using MelmeTro.Formatters;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed class CacheWriteStream : OutputStream {
		internal sealed class IncludeArgs {
		    internal ByteBuffer6 Host;
		    internal string Path;
		    internal string Language;
		    internal bool IsCompiled;
		    internal IncludeArgs() {
		    }
		}

		private IncludeArgs args=new IncludeArgs();
		private string cacheKey=null;
		private RequestContext context=null;
		private string fileName=null;
		// Minutes a cached entry lives; above zero the entry gets an absolute expiry.
		private int k=0;
		public CacheWriteStream(string c, int duration, string priority, string dependencies){
			args.Host=new ByteBuffer6();
			args.IsCompiled=true;
			k=duration;
			args.Path=priority;
			args.Language=dependencies;
			this.cacheKey=c;
		}
		public CacheWriteStream(string c, RequestContext p){
			args.Host=new ByteBuffer6();
			context=p;
			fileName=c;
			args.IsCompiled=false;
		}
		public string GetFileName(){
			return fileName;
		}
		public string GetCacheKey(){
			return this.cacheKey;
		}
		public bool IsCached(){
			return args.IsCompiled;
		}
		public void SetFileName(string c){
			fileName = c;
		}
		public void SetCacheKey(string c){
			this.cacheKey = c;
		}
		public static System.Web.Caching.CacheDependency CreateDependency(string c, RequestContext p){
			object files = Utilities2.SplitWords(c, ",");
			string[] e = new string[ ((ObjectStack2)files).GetCount() ];
			for(int i = 0 ; i < ((ObjectStack2)files).GetCount() ; i++){
				e[i] = Utilities2.ResolveAppPath(p, (string)((ObjectStack2)files).GetAt(i));
			}
			return new System.Web.Caching.CacheDependency(e);
		}
		public override void Close(){
			object t=args.Host.ToArray(),fs, stream;
			if(args.IsCompiled){
				if(this.cacheKey != null){
					System.Web.Caching.CacheDependency dependency=null;
					if(args.Language != null){
						dependency = CreateDependency(args.Language, context);
					}
					if(k > 0){
						DateTime now = DistinguishedNameWrapper.GetCurrentTime(639, 'ȷ');
						RecordMapper.y<HttpContext>(CertificateSequence.GetHttpContext('Ǻ', 467), 810, 811).Insert(this.cacheKey, ((byte[])t), dependency, odataFilterHasColumn.AddTimeSpanOrDefault(ref now, new TimeSpan(0, k, 0), 783, 868), System.Web.Caching.Cache.NoSlidingExpiration);
					}else{
						RecordMapper.y<HttpContext>(CertificateSequence.GetHttpContext('y', 80), 888, 889).Insert(this.cacheKey, (byte[])(t), dependency, System.Web.Caching.Cache.NoAbsoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration, CacheKeyword.ToCachePriority(args.Path), null);
					}
				}
			}else{
				if(fileName != null){
					fs = (MIRORELFileService)context.GetService("file.service");
					try{
						stream = (OutputStream)((MIRORELFileService)fs).OpenWrite(fileName, "wf", true);
						((OutputStream)stream).Write((byte[])t, 0, ((byte[])t).Length);
						((OutputStream)stream).Close();
					}catch(MIRORELException e){
						throw new IOException(e.GetMessage());
					}
				}
			}
		}
		public override void Write(byte[] c){
			args.Host.AppendBytes(c);
		}
		public override void WriteByte(int c){
			args.Host.AppendInt(c);
		}
	}
}

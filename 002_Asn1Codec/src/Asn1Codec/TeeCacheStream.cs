using System;
using System.Collections;
using System.IO;
using System.Web;
using MelmeTro;
using MelmeTro.Formatters;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed partial class TeeCacheStream : OutputStream {
		/// <summary>
		/// Groups the request context, output coder and cache writer; fields are not set here and start
		/// null.
		/// </summary>
		internal sealed class SharedState
		{
		  internal RequestContext Target;

		  internal OutputStream Coder;

		  internal CacheWriteStream Log;

		  internal SharedState()
		  {
		  }
		}

		private SharedState streams=new SharedState();
		public bool CacheEnabled=true;
		public TeeCacheStream(OutputStream c, CacheWriteStream d, RequestContext p){
			streams.Target = null;
			streams.Coder = null;
			streams.Coder = c;
			streams.Log = d;
			streams.Target = p;
		}
		public override void Close(){
			if(streams.Coder != null){
				streams.Coder.Close();
				streams.Coder = null;
			}
			if(streams.Log != null){
				streams.Log.Close();
				streams.Log = null;
			}
		}
		public void CloseCache(){
			if(streams.Log != null){
				streams.Log.Close();
				streams.Log=null;
			}
		}
		public CacheWriteStream GetCacheStream(){
			return streams.Log;
		}
		public override void Flush(){
			if(streams.Coder != null){
				streams.Coder.Flush();
			}
			if(streams.Log != null){
				streams.Log.Flush();
			}
		}
		public override void Write(byte[] c){
			if(streams.Coder != null){
				streams.Coder.Write(c);
			}
			if(streams.Log != null){
				if(CacheEnabled){
					try{
						streams.Log.Write(c);
					}catch(Exception U){
						streams.Target.config.LogException("Could not write to cache stream.", U);
					}
				}else{
					streams.Log.Write(c);
				}
			}
		}
		public override void WriteByte(int c){
			if(streams.Coder != null){
				streams.Coder.WriteByte(c);
			}
			if(streams.Log != null){
				if(CacheEnabled){
					try{
						streams.Log.WriteByte(c);
					}catch(Exception U){
						streams.Target.config.LogException("Could not write to cache stream.", U);
					}
				}else{
					streams.Log.WriteByte(c);
				}
			}
		}
	}
}

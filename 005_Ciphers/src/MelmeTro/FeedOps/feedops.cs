/*
 * Provides the shared plumbing for multi-feed operations. FeedOp holds input-description fragments
 * and static helpers. These register per-feed authentication with the underlying context, swap
 * proxy settings in from the inputs and later restore the returned snapshot, and reject feeds that
 * fail the local-access checks. AsyncState is the per-feed callback base: Invoke applies the auth
 * and proxy settings to ContextUsed, calls Feed, and restores the proxy in a finally block. For
 * parallel work, CallAsync runs OnCallAsync, which clones the context, invokes the state, records
 * any exception and signals DoneEvent. WaitForAll then blocks until every event is set.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Net;

namespace MelmeTro.FeedOps {
	public abstract class AsyncState: MIRORELCallback {
		public Exception LastException;
		public MIRORELContext OriginalContext;
		public MIRORELContext ContextUsed;
		public string Feed;
		/// <summary>
		/// Starts unsignaled. OnCallAsync sets it when a worker finishes, and callers that run a
		/// state inline must set it themselves before calling WaitForAll.
		/// </summary>
		public System.Threading.ManualResetEvent DoneEvent = new System.Threading.ManualResetEvent(false);

		public abstract void FireItem(MIRORELItem item);
		public virtual void Invoke()
		{
			// Settings are read from and applied to ContextUsed, which is the caller's context
			// when run inline or a clone on a worker thread.
			FeedOp.ProcessFeedAuthParamInput(this.ContextUsed);
			HttpProxySettings oldSettings = FeedOp.ProcessProxyParamInput(this.ContextUsed);
			try {
				((Ciphers.MirorelCallContext)(object)this.ContextUsed).Call(this.Feed, this.ContextUsed.CreateItem(), this, this.ContextUsed.GetOutputItem(), this.ContextUsed.CreateItem());
			} finally {
				FeedOp.RestoreProxySettings(this.ContextUsed, oldSettings);
			}
		}
	}

	public class FeedOp {
		public const string NO_LOCAL = "<input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/>";

		public const string HTTP_INFO = "<input name=user desc='The user requesting authentication.'/>" + 
										"<input name=password desc='The password to use for authentication.'/>" +
										"<input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>" + 
										"<input name=authtoken desc='The authentication token to use for authentication.'/>" + 
										"<input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>";
		public const string PROXY_INFO = "<input name=proxy_user desc='The proxy user requesting authentication.'/>" +
										"<input name=proxy_password desc='The proxy password to use for authentication.'/>" +
										"<input name=proxy_server desc='The proxy server to use.'/>" +
										"<input name=proxy_port desc='The proxy port to use.'/>" +
										"<input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/>" +
										"<input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/>" +
										"<input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/>" +
										"<input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/>";
		
		public const string HTTP_INFO_LIST = "<input name=user# desc='The user requesting authentication.'/>" + 
										"<input name=password# desc='The password to use for authentication.'/>" +
										"<input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>" + 
										"<input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>";

		public const string PARALLEL_SWITCH = "<input name=parallel desc='If true, fetch feeds in parallel using "
										+ "multiple threads' values='true,false' default='false' req='false'/>";


		/// <summary>
		/// Common sets this in Exec and reads it in FireItem, so an instance carries state from one
		/// call to the items it receives.
		/// </summary>
		public MIRORELContext ctx = null;


		public static void CheckLocalAccess(string[] feeds) {
			for (int i = 0; i < feeds.Length; i++) 
			{
				string feed = feeds[i];
				// Throws on the first feed that passes neither string check, so a single failing
				// URL rejects the whole list.
				if (!(Ciphers.ZipEntryMetadata.EvaluateStringCondition<string, string>(feed, "", 253, 140) || Ciphers.ZipEntryMetadata.EvaluateStringCondition<string, string>(feed, "", 388, 501))) 
					throw new MIRORELException("feed:access_to_local_feed_denied", "Access to operations is restricted. Only remote feeds over HTTP/S may be accessed.");
			}
		}


		public static void ProcessFeedAuthParamInput(MIRORELContext ctx) {
			Ciphers.FeedContext netFeedLoader = ((Ciphers.MirorelCallContext)(object)ctx).GetUnderlyingContext();
			// One ServerOptions entry is registered per feed index. It pairs the feed URL with the
			// user, password, auth, authtoken and http_headers inputs at the same index.
			for (int i = 0; i < ctx.GetInputCount("feed"); ++i) {
				String username = ctx.GetInput("user", i);
				String password = ctx.GetInput("password", i);
				String auth = ctx.GetInput("auth", i);
				String token = ctx.GetInput("authtoken", i);
				String headerList = ctx.GetInput("http_headers", i);

				Ciphers.ServerOptions reqinfo = new Ciphers.ServerOptions();
				reqinfo.Title = username;
				reqinfo.UserName = password;
				reqinfo.Domain = ctx.GetInput("feed", i);
				reqinfo.Description = token;
				reqinfo.HostName = headerList;
				
				// The auth value passes through TransformValue before it is matched against basic,
				// digest and ntlm. A missing or unmatched value leaves Priority as ServerOptions
				// initializes it.
				if (null != auth) {
					if (Ciphers.ObjectStack.AreStringsEqual(Ciphers.CsvWriter.TransformValue(auth, 548, 574), "basic", 51, 77))
						reqinfo.Priority = Ciphers.AuthScheme.Basic;
					else if (Ciphers.ObjectStack.AreStringsEqual(Ciphers.CsvWriter.TransformValue(auth, 199, 221), "digest", 124, 2))
						reqinfo.Priority = Ciphers.AuthScheme.Digest;
						else if (Ciphers.ObjectStack.AreStringsEqual(Ciphers.CsvWriter.TransformValue(auth, 979, 969), "ntlm", 146, 236))
							reqinfo.Priority = Ciphers.AuthScheme.Ntlm;
				} 
				netFeedLoader.RegisterHandler(reqinfo);
			}
		}

		public static HttpProxySettings ProcessProxyParamInput(MIRORELContext ctx) {
			Ciphers.FeedContext netFeedLoader = ((Ciphers.MirorelCallContext)(object)ctx).GetUnderlyingContext();
			HttpProxySettings oldSettings;
			// Without proxy_server, nothing changes and null is returned. Otherwise the eight
			// current fields are saved first, and then each one is overwritten from its proxy
			// input, whether or not that input was given.
			if (null != ctx.GetInput("proxy_server")) {
				Ciphers.RequestSettings proxySettings = netFeedLoader.GetOutputOptions();
				oldSettings = new HttpProxySettings();
				oldSettings.server = proxySettings.Charset;
				oldSettings.user = proxySettings.Origin;
				oldSettings.password = proxySettings.Realm;
				oldSettings.port = proxySettings.ContentType;
				oldSettings.type = proxySettings.Cookie;
				oldSettings.auto = proxySettings.AutoDetect;
				oldSettings.auth = proxySettings.Version;
				oldSettings.ssl = proxySettings.Boundary;
				
				// Firewall settings
				proxySettings.Charset = ctx.GetInput("proxy_server");
				proxySettings.Origin = ctx.GetInput("proxy_user");
				proxySettings.Realm = ctx.GetInput("proxy_password");
				proxySettings.ContentType = ctx.GetInput("proxy_port");
				proxySettings.Cookie = ctx.GetInput("proxy_type");
				proxySettings.AutoDetect = ctx.GetInput("proxy_auto");
				proxySettings.Version = ctx.GetInput("proxy_authscheme");
				proxySettings.Boundary = ctx.GetInput("proxy_ssl");
			} else {
				oldSettings = null;
			}
			return oldSettings;
		}

		/// <summary>
		/// Writes the snapshot from ProcessProxyParamInput back into the same eight fields. A null
		/// snapshot means nothing was changed, so the method returns at once.
		/// </summary>
		public static void RestoreProxySettings(MIRORELContext ctx, HttpProxySettings oldSettings) {
			if (oldSettings == null)
				return;
			Ciphers.FeedContext netFeedLoader = ((Ciphers.MirorelCallContext)(object)ctx).GetUnderlyingContext();
			Ciphers.RequestSettings proxySettings = netFeedLoader.GetOutputOptions();
			proxySettings.Charset = oldSettings.server;
			proxySettings.Origin = oldSettings.user;
			proxySettings.Realm = oldSettings.password;
			proxySettings.ContentType = oldSettings.port;
			proxySettings.AutoDetect = oldSettings.auto;
			proxySettings.Version = oldSettings.auth;
			proxySettings.Boundary = oldSettings.ssl;
			proxySettings.Cookie = oldSettings.type;
		}

		#region Support functions for Async processing
		internal static void CallAsync(AsyncState state) {
			// Passes OnCallAsync, wrapped in a WaitCallback, together with the state to
			// Utils.DoNeverFailToRun.
			Utils.DoNeverFailToRun(new System.Threading.WaitCallback(OnCallAsync), state);
		}

		internal static void OnCallAsync(Object obj) {
			AsyncState state = (AsyncState)obj;
			try {
				// The clone must be made before Invoke, since Invoke reads ContextUsed. It gives
				// the worker its own context, whose items are forwarded to the state.
				state.ContextUsed = CloneContext(state.OriginalContext, state);
				state.Invoke();
			} catch (Exception rbe) {
				// Exceptions are kept for the caller to rethrow. The finally block signals
				// DoneEvent even on failure, so WaitForAll still returns.
				state.LastException = rbe;
			} finally {
				state.DoneEvent.Set();
			}
		}

		// Called after initializing the states[] array to wait for all requests to come back
		internal static void WaitForAll(AsyncState[] states) {
			System.Threading.WaitHandle[] events = new System.Threading.WaitHandle[states.Length];
			for (int i = 0; i < events.Length; i++)
				events[i] = states[i].DoneEvent;

			// WaitHandle.WaitAll accepts at most 64 handles and blocks with no timeout until every
			// state has signaled.
			System.Threading.WaitHandle.WaitAll(events);
		}

		
		public static MIRORELContext CloneContext(MIRORELContext ctx, MIRORELCallback callback) {
			Ciphers.FeedContext netFeedLoader = ((Ciphers.MirorelCallContext)(object)ctx).GetUnderlyingContext();
			// The clone gets an ItemCallbackForwarder wrapped around the callback, so items
			// fetched through it are delivered to that callback.
			Ciphers.FeedContext newLoader = netFeedLoader.CloneContext(new Ciphers.ItemCallbackForwarder(callback), null, null);

			// Clone the input item
            Ciphers.AnnotationSource ietype = netFeedLoader.GetOrCreateItem("_input");
            // The original loader's _input item, fetched or created, takes on the attributes of
            // that loader's current row before the clone is wrapped.
            ietype.ImportAttributes(netFeedLoader.GetCurrentRow(), true);

            MIRORELContext newCtx = new Ciphers.MirorelCallContext(newLoader);
			return newCtx;
		}
		#endregion

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct ProxyPair {
			internal Ciphers.AssemblyFileLoader Context;
			internal Ciphers.ReaderAdapter Tag;
		}
	}
}

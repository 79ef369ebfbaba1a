/*
 * Shared base for the feed operations: it holds input-schema fragments that operations splice into
 * their Info strings, and static helpers used around a feed call. A caller applies per-feed
 * credentials, swaps in proxy settings, keeps the returned snapshot and restores it in a finally
 * block once the call ends. For parallel fetching, QueueWorker hands a callback to the thread
 * pool, RunWorker gives it its own sub-context and records any exception, and WaitForAll blocks on
 * each callback's completed handle before errors are inspected.
 */
using System;
using System.Threading;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

using System.Xml.XPath;

namespace Asn1Codec
{
	public class FeedOperationBase
	{
		public MIRORELContext Context = null;
		public const string NoLocalInputSchema = "<input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/>";
		public const string AuthInputSchema = "<input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>";
		public const string ProxyInputSchema = @"<input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/>";
		public const string AuthHeaderInputSchema = "<input name=user# desc='The user requesting authentication.'/><input name=password# desc='The password to use for authentication.'/><input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>";
		public const string ParallelInputSchema = "<input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/>";
		public static void RequireRemoteFeeds(string[] f)
		{
			for(int j = 0; j < f.Length; j++)
			{
				IEquatable<string> k = f[j];
				if(!(k as string).StartsWith("http://") && !((string) k).StartsWith("https://"))
				{
					throw new MIRORELException("feed:access_to_local_feed_denied", "Access to operations is restricted. Only remote feeds over HTTP/S may be accessed.");
				}
			}
		}
		public static void ApplyFeedAuth(MIRORELContext f)
		{
			var j = ((OperationContext)f).GetSource();
			// One settings object is registered per feed index, so user, password, auth, authtoken
			// and http_headers are read at the same index k as the feed they belong to.
			for(int k = 0; k < f.GetInputCount("feed"); k++)
			{
				IEquatable<string> n = f.GetInput("user", k);
				var o = f.GetInput("password", k);
				var p = f.GetInput("auth", k);
				var q = f.GetInput("authtoken", k);
				var s = f.GetInput("http_headers", k);
				var v = new ConnectionSettings7();
				v.Domain = (string) n;
				v.ContentType = o;
				v.Password = f.GetInput("feed", k);
				v.ProxyServer = (object) q as string;
				v.UserName = (object) s as string;
				// Scheme matching ignores case, so "Digest" maps to 1; an unlisted scheme or no
				// auth input leaves SocketHandle at its default.
				if(p != null)
				{
					if((p.ToLower() == "basic".ToLower()))
					{
						v.SocketHandle = 0;
					}
					else if((p.ToLower() == "digest".ToLower()))
					{
						v.SocketHandle = 1;
					}
					else if(p.ToLower() == "ntlm".ToLower())
					{
						v.SocketHandle = 4;
					}
				}
				j.RegisterHandler(v);
			}
		}
		public static RequestSettings SwapProxySettings(MIRORELContext f)
		{
			var j = ((OperationContext)f).GetSource();
			var k = new RequestSettings();
			// Proxy settings are touched only when proxy_server is given; otherwise null is
			// returned, and RestoreProxySettings treats null as nothing to undo.
			if(f.GetInput("proxy_server") != null)
			{
				// The current output settings are copied into the snapshot before being
				// overwritten, so the caller can put them back; each proxy field is overwritten
				// with whatever GetInput returns for its input.
				var n = j.GetOutputSettings();
				(k).Domain = n.Origin;
				(k).Name = n.TimeZone;
				(k).Title = n.ApiVersion;
				(k).Folder = n.Culture;
				(k).Uri = n.Referer;
				(k).Format = n.Scope;
				(k).Template = n.Realm;
				(k).Locale = n.Region;
				n.Origin = f.GetInput("proxy_server");
				n.TimeZone = f.GetInput("proxy_user");
				n.ApiVersion = f.GetInput("proxy_password");
				n.Culture = f.GetInput("proxy_port");
				n.Referer = f.GetInput("proxy_type");
				n.Scope = f.GetInput("proxy_auto");
				n.Realm = f.GetInput("proxy_authscheme");
				n.Region = f.GetInput("proxy_ssl");
				return k;
			}
			return null;
		}
		public static void RestoreProxySettings(MIRORELContext f, RequestSettings j)
		{
			if(j == null)
			{
				return;
			}
			var k = ((OperationContext)f).GetSource();
			var n = k.GetOutputSettings();
			n.Origin = (j).Domain;
			n.TimeZone = (j).Name;
			n.ApiVersion = (j).Title;
			n.Culture = (j).Folder;
			n.Scope = (j).Format;
			n.Realm = (j).Template;
			n.Region = (j).Locale;
			n.Referer = (j).Uri;
		}
		internal static void QueueWorker(CallbackBase2 f)
		{
			ThreadPool.QueueUserWorkItem(new WaitCallback(RunWorker), f);
		}
		internal static void RunWorker(object f)
		{
			var j = (CallbackBase2) f;
			try
			{
				// The worker gets a cloned sub-context, so ItemForwarder sees context and
				// ownerContext differ and copies each item into the shared output.
				j.ownerContext = CreateSubContext(j.context, j);
				j.ExecuteCall();
			}
			catch(Exception k)
			{
				// The exception is kept rather than rethrown on the pool thread; callers read
				// error after waiting and turn it into a MIRORELException.
				j.error = (Exception) (object) k;
			}
			finally
			{
				// Set in finally so WaitForAll and WaitOne return even when the call failed.
				j.completed.Set();
			}
		}
		internal static void WaitForAll(CallbackBase2[] f)
		{
			var j = new WaitHandle[f.Length];
			for(int k = 0; k < j.Length; k++)
			{
				j[k] = f[k].completed;
			}
			WaitHandle.WaitAll(j);
		}
		public static MIRORELContext CreateSubContext(MIRORELContext f, MIRORELCallback j)
		{
			var k = ((OperationContext)f).GetSource();
			// The clone sends its items to a CacheItemSink around the given callback, and the
			// source's current result item is merged into its "_input" item before the new context
			// is wrapped.
			var n = k.CloneContext(new CacheItemSink(j), null, null);
			var o = k.GetOrAddItem("_input");
			o.MergeChildren(k.PeekResultItem(), true);
			return new OperationContext(n);
		}
	}
}

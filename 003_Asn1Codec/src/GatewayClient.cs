using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web.Hosting;
using nsoftware.core;

namespace Asn1Codec
{
	/// <summary>
	/// The self-host's web server (ServerListener holds it): an HttpListener on the port whose
	/// requests run in ASP.NET, in an application domain made for the site's folder (CAspNetHost),
	/// each through a CHTTPContextWrapper. Settings come as "name=value" lines (Sq).
	/// </summary>
	internal sealed partial class GatewayClient : ByteLookupTablesB
	{
		private string localDir = "";
		private string virtualPath = "";
		private int maxConnections = 25;
		private int authScheme = (int)AuthenticationSchemes.Anonymous;
		private int port;
		private bool ssl;
		private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private HttpListener listener;
		private CAspNetHost host;
		private Semaphore slots;

		public GatewayClient(object owner) : base(owner)
		{
		}

		/// <summary>The site's folder.</summary>
		internal void C(string dir)
		{
			localDir = dir;
		}

		/// <summary>The site's virtual path ("" is the root).</summary>
		internal void Sr(string path)
		{
			virtualPath = path;
		}

		/// <summary>The most requests served at once.</summary>
		internal void G(int count)
		{
			maxConnections = count;
		}

		/// <summary>The authentication schemes the listener asks for (HttpListener's flags).</summary>
		internal void S(int scheme)
		{
			authScheme = scheme;
		}

		/// <summary>The port listened on.</summary>
		internal void V(int value)
		{
			port = value;
		}

		/// <summary>Whether the port speaks HTTPS.</summary>
		internal void Sl(bool value)
		{
			ssl = value;
		}

		/// <summary>The highest level of log line sent to the owner.</summary>
		internal void t(int level)
		{
			LogLevel = level;
		}

		/// <summary>"name=value" sets a setting (quotes around the value are dropped); a bare name reads it back ("" if unset); "TestSSHConnection" connects the gateway.</summary>
		internal string Sq(string setting)
		{
			int eq = setting.IndexOf('=');
			if (eq < 0)
			{
				if (setting.Trim() == "TestSSHConnection")
				{
					ew();
				}
				string value;
				return settings.TryGetValue(setting.Trim(), out value) ? value : "";
			}
			settings[setting.Substring(0, eq).Trim()] = setting.Substring(eq + 1).Trim().Trim('"');
			return "";
		}

		private string Setting(string name)
		{
			string value;
			return settings.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>
		/// Starts listening: makes the site's application domain, then serves each request there.
		/// With HTTPS on, a PlainPort other than 0 is listened on over HTTP too.
		/// </summary>
		internal void ec()
		{
			Open();
			listener = new HttpListener();
			listener.AuthenticationSchemes = (AuthenticationSchemes)authScheme;
			listener.Prefixes.Add((ssl ? "https" : "http") + "://+:" + port + "/");
			string plainPort = Setting("PlainPort");
			if (ssl && !string.IsNullOrEmpty(plainPort) && plainPort != "0")
			{
				listener.Prefixes.Add("http://+:" + plainPort + "/");
			}
			slots = new Semaphore(maxConnections, maxConnections);
			listener.Start();
			G(2, "Listening on port " + port + ".");
			listener.BeginGetContext(Accept, listener);
		}

		/// <summary>
		/// Makes the site's application domain; CHTTPServerRef hands its unload back here (m), so the next
		/// request makes a new one (ASP.NET unloads it when the site's web.config, Global.asax or bin change).
		/// </summary>
		private void Open()
		{
			string dir = Path.GetFullPath(localDir);
			string vpath = string.IsNullOrEmpty(virtualPath) ? "/" : virtualPath;
			host = (CAspNetHost)ApplicationHost.CreateApplicationHost(typeof(CAspNetHost), vpath, dir);
			host.VirtualPath = vpath;
			host.PhysicalPath = dir;
			// Read from the runtime, not from HttpRuntime: starting ASP.NET's runtime here would make this
			// domain read its settings the web's way (the program's own .config no longer seen).
			host.AspNetDir = RuntimeEnvironment.GetRuntimeDirectory();
			host.MachineConfigPath = RuntimeEnvironment.SystemConfigurationFile;
			host.RootWebConfigPath = Path.Combine(Path.GetDirectoryName(RuntimeEnvironment.SystemConfigurationFile), "web.config");
			host.ServerSoftware = Setting("ServerSoftware");
			if (Setting("VirtualFiles") != null)
			{
				foreach (string file in Setting("VirtualFiles").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					host.AddVirtualFile(file.Trim());
				}
			}
			host.Domain.DomainUnload += new CHTTPServerRef(this).RelayEvent;
		}

		/// <summary>The site's application domain is unloading: the next request makes a new one.</summary>
		internal override void m(object sender, EventArgs e)
		{
			lock (settings)
			{
				host = null;
			}
			G(2, "The site's application domain was unloaded.");
		}

		/// <summary>Stops listening; requests under way finish.</summary>
		internal void ex()
		{
			if (listener != null)
			{
				listener.Close();
				listener = null;
				G(2, "Stopped listening.");
			}
		}

		private void Accept(IAsyncResult result)
		{
			HttpListener current = (HttpListener)result.AsyncState;
			HttpListenerContext context;
			try
			{
				context = current.EndGetContext(result);
			}
			catch (Exception)
			{
				// The listener was closed.
				return;
			}
			current.BeginGetContext(Accept, current);
			slots.WaitOne();
			try
			{
				context.Response.KeepAlive = !"false".Equals(Setting("EnableKeepAlive"), StringComparison.OrdinalIgnoreCase);
				bool clientCert = "true".Equals(Setting("RequestClientCert"), StringComparison.OrdinalIgnoreCase);
				CAspNetHost site;
				lock (settings)
				{
					if (host == null)
					{
						Open();
					}
					site = host;
				}
				site.ProcessRequest(new CHTTPContextWrapper(this, context, authScheme, "", clientCert, false));
			}
			catch (Exception e)
			{
				ReportMessage(500, e.Message);
				context.Response.Abort();
			}
			finally
			{
				slots.Release();
			}
		}
	}
}

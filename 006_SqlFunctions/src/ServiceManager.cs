/*
 * Wraps one script session taken from a process-wide EngineHost. The first instance creates that
 * shared host, and every instance asks it for a new session. Options, event subscribers and string
 * sources are attached to the session's RequestContext before Execute runs a Definition, whose
 * NamedExceptions are logged and passed to the output handler instead of propagating. The static
 * fields hold global settings and the shared host.
 */
using System;
using System.Collections;

namespace SqlFunctions {
internal class ServiceManager : IDisposable {
	/// <summary>
	/// Creates the host only once per process; later calls keep the existing host even if they pass
	/// a different location or name.
	/// </summary>
	private void EnsureHost(string location, string name) {
		lock ("v2") {
			bool missing = Configuration == null;
			if (missing) {
				Configuration = new EngineHost(location, name);
			}
		}
	}

	internal ElementFactory CurrentSession = null;
	private ObjectList results = null;
	private bool collectOutput = false;
	public ServiceManager() {
		string location = ".";
		string name = null;
		this.EnsureHost(location, name);
		CurrentSession = Configuration.CreateRequest(new OutputKeyword(null), null, null);
	}

	/// <summary>
	/// SetConfiguration acts on the shared static host, not on this instance alone.
	/// </summary>
	public ServiceManager(string location, string name, EngineConfiguration configuration) {
		this.EnsureHost(location, name);
		Configuration.SetConfiguration(configuration);
		CurrentSession = Configuration.CreateRequest(new OutputKeyword(null), null, null);
	}

	/// <summary>
	/// Starts a fresh session from the shared host and drops any collected results.
	/// </summary>
	public void Reset() {
		CurrentSession = Configuration.CreateRequest(new OutputKeyword(null), null, null);
		results = null;
	}

	public ElementFactory GetSession() {
		ElementFactory session = CurrentSession;
		return session;
	}

	public void ApplyOptions(Hashtable options) {
		Configuration.ApplyParameters(CurrentSession, options);
	}

	public void Subscribe(EventSender sender) {
		RequestContext context = ((ScriptOperation) CurrentSession).GetContext();
		context.InsertHandler(new OutputKeyword(sender));
	}

	public void RegisterItems(IStringSource[] sources) {
		RequestContext context = ((ScriptOperation) CurrentSession).GetContext();
		foreach (IStringSource source in sources) {
			// Each source's text is added to the response list and used as a DynamicItem key, so a
			// later source with the same text replaces the earlier item.
			context.response.k.Add(source.GetText());
			context.items[source.GetText()] = new DynamicItem(source);
		}
	}

	public static string GetConfigurationValue() {
		string name = Configuration == null ? "" : Configuration.GetName();
		return name;
	}

	/// <summary>
	/// Only NamedException is caught; other exceptions propagate, but the finally block still
	/// stores the collected output and calls Finish.
	/// </summary>
	public void Execute(Definition definition) {
		RequestContext context = ((ScriptOperation) CurrentSession).GetContext();
		OutputKeyword output = (OutputKeyword) context.GetHandlerAt();
		bool collect = collectOutput;
		if (collect) {
			output.StartCollecting(collectOutput);
		}

		try {
			((ScriptOperation) CurrentSession).Invoke(definition);
		} catch (NamedException ex) {
			this.LogError(definition.ToString(), null, ex);
			output.HandleError(context, ex);
		} finally {
			results = output.GetCollected();
			output.Finish(context);
		}

	}

	/// <summary>
	/// Does nothing when no host or output settings exist.
	/// </summary>
	public void LogError(string message, string detail, Exception error) {
		bool available = Configuration != null && Configuration.GetOutputSettings() != null;
		if (available) {
			Configuration.GetOutputSettings().Log(message, detail, error);
		}

	}

	public void Dispose() {
	}

	public static string ProviderName = "EvdeFen Provider";
	public static bool DebugEnabled = false;
	public static bool TraceEnabled = false;
	internal static EngineHost Configuration = null;
	public static string NetworkScheme = "net";
	public static bool ShareAcrossThreads = false;
	public static bool StrictMode = false;
	}
}

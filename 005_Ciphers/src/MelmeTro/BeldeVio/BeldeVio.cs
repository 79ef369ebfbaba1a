/*
 * Provides three list operations that report what is installed: connectors taken from an operation
 * cache, feed scripts embedded as resources in an assembly, and feed files found on disk. Each
 * class pairs an Info method, which returns an XML descriptor of its inputs and outputs, with an
 * Exec method. Exec reads those inputs from the context, gathers candidates and emits one item per
 * match through SetOutput calls followed by PushItem. Exec stores its inputs and the context in
 * instance fields before calling the private helpers, so the helpers rely on Exec having run
 * first.
 */
using System;
using Ciphers;
using System.Security;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.IO;
using System.Net.Mime;
using System.Web;
using System.Collections;
using MelmeTro;
using MelmeTro.BeldeVio;

namespace MelmeTro.BeldeVio {
public class ListConnectors: MIRORELOperation
{
	/// <summary>
	/// Returns the XML descriptor of this operation's inputs and outputs, with the shared namespace
	/// declaration spliced into it.
	/// </summary>
	public string Info()
	{
		return (
					"\r\n" +

					@"<mirorel:info desc='Lists all available connectors or reads connectors information from a specified assembly.' treatas='list'>
                    "+AssemblyUtil.MirorelNamespaceDecl+@"
                    <input name=connector desc='To select the connectors to be listed based on name.' default='*'/>
                    <input name=operation desc='To select the connectors based on an operation name.' default='*'/>
                    <input name=assembly desc='The assembly to read the connector information from.'/>
                    <input name=info_file desc='The info file to read the connector info from.'/>
                    <input name=listinfo desc='To optionally list the info of the connector.' def='false' values='false, true'/>
                    <output name=connector desc='The name of the connector.'/> 
                    <output name=library desc='The name of the library that contains the connector.'/>  
                    <output name=description desc='The description of the connector.'/>     
                    <output name=title desc='The title of the connector.'/>     
                    <output name=company desc='The company that authored the connector.'/>     
                    <output name=product desc='The name of the product.'/> 
                    <output name=copyright desc='The copyright of the connector.'/> 
                    <output name=version desc='The version of the connector.'/> 
                    <output name=keywords desc='Keywords that describe the utility of the connector.'/> 
                    <output name=url desc='URL that provides more information about the connector.'/> 
                    <output name=info desc='The info of the connector.'/>   
                    <output name=date desc='The creation date of the connector.'/>  
                    <output name=configuration desc='An optional configuration of the connector.'/>                                            
				</mirorel:info>");
	}

	/// <summary>
	/// Emits one item per distinct connector whose operation matches opPat and whose connector name
	/// matches modPat; it relies on opPat, modPat and seen having been set by Exec.
	/// </summary>
	private void pushAssemblyInfo(MIRORELContext ctx, string shortName, string fullName, ExportSettings minfo, string info_xml)
	{
		// The operation filter accepts the short name, the full name, or the full name written
		// without its "MelmeTro." prefix.
		if (!(StringUtil.AreEqualNormalized(shortName, opPat) || StringUtil.AreEqualNormalized(fullName, opPat) || StringUtil.AreEqualNormalized(fullName, "MelmeTro." + opPat))) {
			return;
		}

		string connector = "";
		// The connector is everything before the last dot, so "MelmeTro.Foo.Bar" gives
		// "MelmeTro.Foo"; a name with no dot gives an empty connector.
		int dot = fullName.LastIndexOf('.');
		if (dot != -1) {
			connector = fullName.Substring(0, dot);
		}

		// The connector is marked as seen only after the operation filter passes. Its first
		// matching operation therefore decides whether it is listed, and every later operation of
		// that connector is skipped.
		if (seen.ContainsKey(connector)) {
			return;
		}
		seen[connector] = true;

		// With modPat "Foo", this matches "Foo" directly, "MelmeTro.Foo" through the prefix, or
		// "MelmeTro.Fooops" through the prefix plus the "ops" suffix; the last two comparisons
		// trim spaces and ignore case.
		if (StringUtil.AreEqualNormalized(connector, modPat)
			|| String.Equals(connector.Trim(), "MelmeTro." + modPat.Trim(), StringComparison.OrdinalIgnoreCase)
			|| String.Equals(connector.Trim(), "MelmeTro." + modPat.Trim() + "ops", StringComparison.OrdinalIgnoreCase)) {
			ctx.SetOutput("mirorel:company", minfo.Title);
			ctx.SetOutput("mirorel:title", minfo.Name);
			ctx.SetOutput("mirorel:description", minfo.Prefix);
			ctx.SetOutput("mirorel:product", minfo.Keyword);
			ctx.SetOutput("mirorel:copyright", minfo.Text);
			ctx.SetOutput("mirorel:connector", connector);
			ctx.SetOutput("mirorel:library", minfo.Query);
			ctx.SetOutput("mirorel:version", minfo.Range);
			ctx.SetOutput("mirorel:configuration", minfo.Label);
			ctx.SetOutput("mirorel:keywords", minfo.Footer);
			ctx.SetOutput("mirorel:platforms", minfo.Caption);
			ctx.SetOutput("mirorel:url", minfo.Filter);
			// The info output is set only when serialized info was requested and is non-empty.
			if (info_xml != null && info_xml != "") {
				ctx.SetOutput("mirorel:info", info_xml);
			}
			// PushItem closes the item, so all SetOutput calls for this connector must come before
			// it.
			ctx.PushItem("Connector: " + connector + " ", (string)null);
		}
	}

	public void Exec(MIRORELContext ctx)
	{
		// seen is rebuilt on every run, so duplicate suppression only spans a single Exec call.
		seen = new Hashtable();
		modPat = ctx.GetInput("connector");
		opPat = ctx.GetInput("operation");
		infoFile = ctx.MapPath(ctx.GetInput("info_file"));
		bool listinfo = Convert.ToBoolean(ctx.GetInput("listinfo"));

		FeedContext rsc = ((MirorelCallContext)ctx).GetUnderlyingContext();
		OpCache cache = null;

		// With no info file, the cache is built from the running engine. A copy held in memory is
		// reused when updateFromMem succeeds; otherwise the cache is generated and then stored
		// back to memory for later runs.
		if (infoFile == null) {
			cache = new OpCache((string)null, rsc.GetEngine(), rsc.Runtime, rsc.OutputOptions.Tag);
			if (!cache.updateFromMem()) {
				cache.generateCache();
				cache.cacheToMem();
			}
		}
		else {
			// With an info file, no library is passed and the entries come only from that file.
			cache = new OpCache((string)null, (Library)null, rsc.Runtime, rsc.OutputOptions.Tag);
			cache.updateFromFile(infoFile);
		}

		foreach (string key in cache.olist.Keys) {
			CacheEntry entry = (CacheEntry)cache.olist[key];
			string moduleKey = entry.Key;
			string info = null;
			if (listinfo) {
				// The serialized info is produced once per cache entry and is filtered by modPat,
				// not by the entry being listed.
				info = cache.serialize(modPat);
			}
			// The entry's Key selects its module settings from mlist, which supply the descriptive
			// outputs.
			pushAssemblyInfo(ctx, entry.ShortName, entry.FullName, (ExportSettings)cache.mlist[moduleKey], info);
		}
	}

	/// <summary>
	/// The patterns default to "*" but are overwritten from the context inputs on every Exec.
	/// </summary>
	private string opPat = "*";
	private string modPat = "*";
	private string infoFile = null;
	private Hashtable seen = new Hashtable();
}
public class ListAssemblyFeeds: MIRORELOperation
{
	public string Info()
	{
		return (
					"\r\n" +

					@"<mirorel:info desc='Lists the feeds installed within an Assembly.' treatas='list'>
                    "+AssemblyUtil.MirorelNamespaceDecl+AssemblyUtil.RfcNamespaceDecl+@"
                    <input name=listinfo desc='To optionally list the info of the script.' def='true' values='false, true'/>
                    <input name=assembly desc='The assembly to be probed for feeds. If none is specified the operation looks into the currently executing assembly.'/>
                    <output name=title desc='The title of the script.'/> 
                    <output name=description desc='The description of the script.'/>     
                    <output name=url desc='The URL of the script.'/>    
                    <output name=infoxml desc='The metadata for the feed.'/>     
               </mirorel:info>");
	}

	public void Exec(MIRORELContext ctx)
	{
		this.ctx = ctx;
		// scripts starts empty so that the loop does nothing if no assembly is obtained.
		String[] scripts = new String[0];
		string assembly = ctx.GetInput("assembly");

		Assembly a = null;

        // A named assembly is loaded by its name; otherwise the resources of the currently
        // executing assembly are probed.
        if (assembly != null) {
            a = Assembly.Load(new AssemblyName(assembly));
        }
        else {
            a = Assembly.GetExecutingAssembly();
        }
		if (a != null) {
			scripts = a.GetManifestResourceNames ();
		}

		listinfo=Convert.ToBoolean(ctx.GetInput("listinfo"));

		FeedContext rsc = ((MirorelCallContext)ctx).GetUnderlyingContext();
		basePath = rsc.OutputOptions.Filename;

		foreach(string s in scripts) {
			try {
			    string qry="";
			    // Only resources whose name contains "mirorel" are treated as feed scripts.
			    if ( s.IndexOf("mirorel") != -1) {
                    using (BinaryReader br = new BinaryReader (a.GetManifestResourceStream (s))) {
                        // The resource is read in 2048-byte chunks; each chunk is decoded on its
                        // own and appended to the script text.
                        byte[] data = new byte[2048];
                        int count = 0;
                        while ((count = br.Read (data, 0, data.Length)) > 0) {
                          qry = qry + Asn1Codec.PemEncodingHelper.DecodeRangeDefault(data, 0, count);
                        }
                    }

                    String resource = s;
                    // When an assembly is named, the resource is reported as "assembly::name" so
                    // it can be traced back to its assembly.
                    if (assembly != null) {
                        resource = assembly + "::" + s;
                    }
                    else {
                        resource = s;
                    }

                    ProcessScriptInfo(resource, qry, listinfo);

                }
			}
			catch (Exception) {
			}
			          
		}		
	}

	private void ProcessScriptInfo (String resname, String script, bool listInfo)
	{
		try {
			ScriptFeedParser minfo = new ScriptFeedParser ((string)null);
			minfo.ParseScript (null, resname, script, null, null);
			OperationInfo ii = minfo.Document.Y ();

			String rsrcURL = null;
			rsrcURL = "resource://" + resname;

			ctx.SetOutput ("url", rsrcURL);
			ctx.SetOutput ("rss:title", resname);
			if (ii != null) {
			    ctx.SetOutput ("title", ii.Title);
			    ctx.SetOutput ("rss:title", ii.Title);
				ctx.SetOutput ("description", ii.GetDescription () );
				ctx.SetOutput ("methods", ii.Methods);
				// infoxml is built only when listinfo is true, because building it is extra work.
				if (listInfo)
				    ctx.SetOutput("infoxml", ii.BuildInfoXml());

                if (ii.Title != "") {
                    ctx.SetOutput("rss:title", ii.Title);
                }
			}
			ctx.PushItem();
		}
		catch (Exception)
		{
		}
	}

    private string baseURL = null;
    private string basePath = null;
    private bool recurse = false;
    private bool listinfo = false;
	MIRORELContext ctx = null;


}
public class ListFeeds: MIRORELOperation
{
	public string Info()
	{
		return (
					"\r\n" +

					@"<mirorel:info desc='Lists the feeds currently installed in MelmeTro.' treatas='list'>
                    "+AssemblyUtil.MirorelNamespaceDecl+AssemblyUtil.RfcNamespaceDecl+@"
                    <input name=recurse desc='To selectively recurse through sub-directories.' default='false' values='true, false'/>
                    <input name=listinfo desc='To optionally list the info of the script.' def='true' values='false, true'/>
                    <input name=path desc='List the feeds at the path specified. Ideally you should leave the default unchanged so that the path changes as you drop the .mirorel in different directories.' def='.'/>
                    <input name=siteurl desc='The operation will use the siteURL to form the complete URL to be advertized for the scripts.'/>
                    <output name=title desc='The title of the script.'/> 
                    <output name=description desc='The description of the script.'/>     
                    <output name=url desc='The URL of the script.'/>    
                    <output name=infourl desc='The URL of the info (meta-data) of the script.'/>
                    <output name=cdate desc='The date on which this feed was created.'/> 
                    <output name=mdate desc='The date on which this feed was modified.'/>
                    <output name=filename desc='The filename of the script.'/>
                    <output name=infoxml desc='The metadata for the feed.'/>     
               </mirorel:info>");
	}

	/// <summary>
	/// Maps the path input, works out the base URL when none is given, then lists the feed files
	/// under that path.
	/// </summary>
	public void Exec(MIRORELContext ctx)
	{
		this.ctx = ctx;

        string path = ctx.MapPath(ctx.GetInput("path"));
		recurse=Convert.ToBoolean(ctx.GetInput("recurse"));
		listinfo=Convert.ToBoolean(ctx.GetInput("listinfo"));
        baseURL = ctx.GetInput("baseURL");
        FeedContext rsc = ((MirorelCallContext)ctx).GetUnderlyingContext();

        if (baseURL == null) {
            if (HttpContext.Current != null) {
                HttpRequest request = HttpContext.Current.Request;

		        String port = "";
		        if (request.Url.IsDefaultPort == false) {
				    port = ":" + request.Url.Port.ToString ();
			    }

                baseURL = request.Url.Scheme + "://" + request.Url.Host + port + request.ApplicationPath;
            }
        }

        basePath = rsc.OutputOptions.Filename;

        listFeeds(path);
    }

    /// <summary>
    /// Lists the directory's .mirorel files first, then its .rsd files, handing each full path to
    /// StringUtil.SetOutputs. When recurse is on, it descends depth-first into subdirectories, so a
    /// directory's files come before those of its children.
    /// </summary>
    private void listFeeds(string path) {
        DirectoryInfo mirorelDir = new DirectoryInfo(path);
	    FileInfo[] mirorelFiles = mirorelDir.GetFiles("*.mirorel");

	    for (int i=0; i< mirorelFiles.Length; i++ ) {
            StringUtil.SetOutputs(mirorelFiles[i].FullName, ctx, listinfo);
	    }

	    FileInfo[] rssFiles = mirorelDir.GetFiles("*.rsd");

	    for (int i=0; i< rssFiles.Length; i++ ) {
            StringUtil.SetOutputs(rssFiles[i].FullName, ctx, listinfo);
	    }

		// Recursion reuses the same context and listinfo flag for every level, and it never stops
		// early other than at leaf directories.
		if (recurse) {
	    DirectoryInfo[] subDirs = mirorelDir.GetDirectories();

	    for (int i=0; i< subDirs.Length; i++ ) {
			listFeeds (subDirs [i].FullName);
	        }
		}
    }

    private string baseURL = null;
    private string basePath = null;
    private bool recurse = false;
    private bool listinfo = false;
	MIRORELContext ctx = null;
    }
}

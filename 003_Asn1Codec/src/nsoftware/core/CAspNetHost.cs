/*
 * Runs inside a separate AppDomain as a remotable host that screens each request before handing it
 * to ASP.NET's HttpRuntime. ProcessRequest wraps the context in a HostWorkerRequest and lets
 * registered virtual files bypass all checks. Other requests get a 404 for a missing directory, a
 * path outside PhysicalPath, a reserved folder or a .config file. For GET it redirects a directory
 * to its first existing default document, and it lets a file through only if the file exists or
 * ends in a listed script extension. The caller sets the configuration fields before requests
 * arrive, and the default-document list is cached on first use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web;
using Asn1Codec;

namespace nsoftware.core
{
    /// <summary>
    /// Public accessors for inside the created AppDomain.
    /// </summary>
    internal sealed class CAspNetHost : MarshalByRefObject
    {
		/// <summary>
		/// Script extensions that count as servable when no file exists on disk;
		/// SetMelmeTroExtensions replaces this list.
		/// </summary>
		private List<string> melmetroExtensions = new List<string>(new string[] { ".mirorel", ".rst", ".rsc", ".rsd" });
		private static string[] DEFAULT_FILENAMES = new string[] { "default.aspx", "default.htm", "default.html", "default.rst", "index.rst" };

        public string VirtualPath;
        public string PhysicalPath;
        public string AspNetDir;
        public string MachineConfigPath;
        public string RootWebConfigPath;

        public string DefaultDocuments;

        public string ServerSoftware;

        private List<string> VirtualFiles = new List<string>();

        /// <summary>
        /// Entries are matched against the script name in ProcessRequest; empty entries are
        /// skipped.
        /// </summary>
        public void AddVirtualFile(string f) { VirtualFiles.Add(f); }

        /// <summary>
        /// Access to the spawned domain.
        /// </summary>
        /// <remarks>
        /// This property returns the AppDomain that this instance exists as.
        /// </remarks>
        public AppDomain Domain
        {
            get 
            {
                return AppDomain.CurrentDomain;
            }
        }

        /// <summary>
        /// When true, 404 responses also carry a Location header holding the translated physical
        /// path that was not found.
        /// </summary>
        public bool SendLocationWhenNotFound = false;

        private string[] defaultFileNames;
        /// <summary>
        /// Returns the cached list once it is filled, so changing DefaultDocuments after the first
        /// successful split has no effect. Example: "home.htm,,index.htm" gives two names, tried in
        /// that order. Entries are not trimmed, and a value made only of commas falls back to
        /// DEFAULT_FILENAMES.
        /// </summary>
        private string[] GetDefaultDocuments()
        {
            if (defaultFileNames != null && defaultFileNames.Length > 0)
                return defaultFileNames;

            if (!String.IsNullOrEmpty(DefaultDocuments))
            {
                defaultFileNames = DefaultDocuments.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (defaultFileNames != null && defaultFileNames.Length > 0)
                    return defaultFileNames;
            }

            return DEFAULT_FILENAMES;
        }

        private void Send404(HostWorkerRequest worker, string path)
        {
            worker.SendStatus(404, "Not Found");

            if (SendLocationWhenNotFound)
                worker.SendKnownResponseHeader(HttpWorkerRequest.HeaderLocation, path);

            // Flushing with final set, then closing and ending, completes the response, so
            // HttpRuntime is never invoked for this request.
            worker.FlushResponse(true);
            worker.CloseConnection();
            worker.EndOfRequest();
        }

        public void SetMelmeTroExtensions(string mirorelExtensions)
        {
            // Clearing first means a null or empty argument leaves no extensions, so only files
            // that exist on disk pass the GET check.
            melmetroExtensions.Clear();

            if (!String.IsNullOrEmpty(mirorelExtensions))
            {
                string[] extensions = mirorelExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var ext in extensions)
                {
                    var tempExt = ext;
                    // Adds a leading dot, so "mirorel" and ".mirorel" both become ".mirorel".
                    if (!tempExt.StartsWith("."))
                    {
                        tempExt = string.Concat(".", tempExt);
                    }

                    melmetroExtensions.Add(tempExt);
                }
            }
        }

        public void ProcessRequest(CHTTPContextWrapper context)
        {
            HostWorkerRequest worker = new HostWorkerRequest(this, context);

            var path = worker.GetFilePathTranslated();

            var directory = Path.GetDirectoryName(path);

            var filePath = worker.GetFilePath();
            if (!filePath.StartsWith("/"))
            {
                filePath = string.Concat(filePath, "/");
            }

            // before we process 404's
            var pathStarted = false;
            var scriptName = context.GetScriptName();
            // A match with any entry sets pathStarted and skips every check below, including the
            // 404 rules. Example: the entry "~/api" matches the script name "/API/orders" because
            // the comparison after "~" ignores case. The entry "svc.rst" matches "/x/svc.rst" but
            // not "/x/mysvc.rst".
            for(int i = 0; i < VirtualFiles.Count; i++)
            {
                string virtualFile = VirtualFiles[i];
                if (String.IsNullOrEmpty(virtualFile))
                    continue;
                if (scriptName.Equals(virtualFile) || scriptName.EndsWith(string.Concat("/", virtualFile)) || (virtualFile.StartsWith("~") && scriptName.StartsWith(virtualFile.Substring(1), true, CultureInfo.InvariantCulture)))
                {
                    pathStarted = true;
                    break;
                }
            }

            // this doesnt allow directory listing
            if (!pathStarted)
            {
                var appPath = (VirtualPath ?? "").TrimEnd('/');
                // Strips the application prefix so the reserved-folder tests work at any mount
                // point: VirtualPath "/app/" and file path "/app/bin/a.dll" give "/bin/a.dll". A
                // null VirtualPath leaves the file path unchanged.
                var relPath = filePath.StartsWith(appPath, StringComparison.OrdinalIgnoreCase) ? filePath.Substring(appPath.Length) : filePath;
                // Returns 404 for a missing directory, for a path outside the site's folder (a
                // decoded "../"), for paths under /bin, /app_code or /app_data, and for any .config
                // file, so these are never served.
                if (!Directory.Exists(directory) ||
                    !(Path.GetFullPath(path) + Path.DirectorySeparatorChar).StartsWith(Path.GetFullPath(PhysicalPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) ||
                    relPath.StartsWith("/bin", StringComparison.OrdinalIgnoreCase) ||
                    relPath.StartsWith("/app_code", StringComparison.OrdinalIgnoreCase) ||
                    relPath.StartsWith("/app_data", StringComparison.OrdinalIgnoreCase) ||
                    path.EndsWith(".config", StringComparison.OrdinalIgnoreCase))
                {
                    // The separator added to both sides of the containment test stops a sibling
                    // folder such as C:\site2 from passing as inside C:\site, while the root
                    // itself still matches.
                    Send404(worker, path);
                    return;
                }

                var fixUrlWithIndex = false;
                const string defaultEmbed = "<html><head><title>Object moved</title></head><body>\r\n<h2>Object moved to <a href='{0}'>here</a>.</h2>\r\n</body></html>\r\n";
                var verb = worker.GetHttpVerbName();
                // The verb comparison is case-sensitive, so only an exact "GET" takes the
                // directory and existence checks. Other verbs that pass the 404 rules above go
                // straight to HttpRuntime.
                if (verb.Equals("GET") &&
                    Directory.Exists(path))
                {
                    //check for default documents if none are found return 404
                    foreach (var defaultDoc in GetDefaultDocuments())
                    {
                        // Default documents are tried in list order, and the first file found on
                        // disk wins.
                        var tryPath = Path.Combine(path, defaultDoc);

                        if (File.Exists(tryPath))
                        {
                            // The redirect target is built from the request's file path rather
                            // than the physical path. It is sent both as the Location header and
                            // as a link in the ASCII body.
                            var redirectUrl = Path.Combine(worker.GetFilePath(), defaultDoc);
                            var redirect = string.Format(defaultEmbed, redirectUrl);
                            var data = System.Text.Encoding.ASCII.GetBytes(redirect);
                            worker.SendStatus(302, "Moved");
                            worker.SendKnownResponseHeader(HttpWorkerRequest.HeaderLocation, redirectUrl);
                            worker.SendResponseFromMemory(data, data.Length);
                            worker.FlushResponse(true);
                            worker.CloseConnection();
                            worker.EndOfRequest();
                            return;
                        }
                    }

                    Send404(worker, path);
                    return;
                }
                else
                {
                    if(worker.GetHttpVerbName().Equals("GET"))
                    {
                        // A listed script extension is accepted without a file on disk, so such a
                        // request still reaches HttpRuntime.
                        if (File.Exists(path) || IsMelmeTroExtension(path))
                            fixUrlWithIndex = true;

                        if (!fixUrlWithIndex)
                        {
                            Send404(worker, path);
                            return;
                        }
                    }
                }
            }


            // Reached by virtual-file matches, by non-GET requests that passed the 404 rules, and
            // by GETs of existing files or listed extensions.
            System.Web.HttpRuntime.ProcessRequest(worker);
        }

        private bool IsMelmeTroExtension(string path)
        {
            // Null or empty paths never match any extension.
            if (String.IsNullOrEmpty(path))
                return false;

            foreach (var ext in melmetroExtensions)
            {
                // The match is case-sensitive, so ".MIROREL" does not match ".mirorel".
                if (path.EndsWith(ext))
                    return true;
            }
            return false;
        }

        public override object InitializeLifetimeService()
        {
	        // A null lease keeps this object alive indefinitely under .NET remoting, so proxies
	        // held in the other AppDomain do not expire.
	        object c_ = null;
	        return c_;
        }
    }
}

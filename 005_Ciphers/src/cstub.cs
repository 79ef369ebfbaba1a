/*
 * Discovers assemblies and the formatter types they hold. FormatterTypeInfo carries the reflected
 * details of one type and supplies its description, either stored or obtained by calling the
 * type's Info method. AssemblyScanner stores the logger in O.c at construction and, for a
 * non-empty path, scans the current assembly, the bin folders, the loaded assemblies and then the
 * path's dll and exe files. Every assembly is handed to RegisterAssembly, which fills the shared
 * cache that LoadAssembly, FindType and ListAssemblies read. Most load failures are logged and
 * skipped.
 */
namespace Ciphers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    internal struct FormatterTypeInfo
    {
        public string Namespace;

        public string TypeName;

        public string FullName;

        public int NameLength;

        public Type ItemType;

        public string Description;

        /// <summary>
        /// When Description is null, it creates an instance of ItemType, invokes its "Info" method
        /// and returns the result as a string (null if the result is not a string). The result is
        /// not stored, so each such call repeats the creation and the invocation.
        /// </summary>
        public string GetDescription()
        {
            object instance;
            if (this.Description == null)
            {
                instance = ExtensionSequence.CreateFromType(this.ItemType, 'ʜ', '˘');
                return StatementParser.InvokeDynamic(JoinCondition.FindMethod(this.ItemType, "Info", 'ǖ', 'ƻ'), instance, null, 72, 17) as string;
            }
            return this.Description;
        }
    }

    internal sealed class AssemblyScanner : Library
    {
        private AssemblyCache cache;

        /// <summary>
        /// The logger goes into O.c, which every method checks for null before logging. Scanning
        /// happens only when the path is non-empty.
        /// </summary>
        public AssemblyScanner(string path, Logger logger)
        {
            O.c = logger;
            this.cache = new AssemblyCache(logger);
            this.ScanPath(path);
        }

        /// <summary>
        /// Makes up to three attempts. The first is the cache, with a register on a miss. The
        /// second is Join.LoadAssembly. The third is AssemblyFileLoader.w, made only when
        /// StringUtil2.Y passes. Only the first attempt's exception is logged, and only for a
        /// non-null name. If every attempt fails, it returns null.
        /// </summary>
        public Library LoadAssembly(string name)
        {
            Exception firstError;
            try
            {
                object cached = this.cache.H(name);
                if (!(cached is Library))
                {
                    Assembly assemblyRef = ReaderAdapter.V(new AssemblyName(name), 591, 540) as Assembly;
                    cached = this.RegisterAssembly(assemblyRef);
                }
                return cached as Library;
            }
            catch (Exception exception)
            {
                firstError = exception;
            }
            try
            {
                Assembly assembly = MelmeTro.FeedOps.Join.LoadAssembly(name, 1009, 'Ϝ');
                return this.RegisterAssembly(assembly);
            }
            catch (Exception)
            {
                if (StringUtil2.Y(name, 987, '΄'))
                {
                    try
                    {
                        Assembly assembly2 = AssemblyFileLoader.w(name, 867, 'ͷ');
                        return this.RegisterAssembly(assembly2);
                    }
                    catch
                    {
                    }
                }
                if ((O.c != null) && (name != null))
                {
                    O.c.LogException("Assembly " + name + " could not be located.", firstError);
                }
                return null;
            }
        }

        /// <summary>
        /// Falls back to Type.GetType, case-insensitive and non-throwing, when the cache gives no
        /// ResolvedMethod. A found type is wrapped and its assembly registered. Returns null when
        /// both fail.
        /// </summary>
        public ResolvedMethod FindType(string name, int kind)
        {
            object found = this.cache.n(name, kind);
            if (!(found is ResolvedMethod))
            {
                Type type = Type.GetType(name, false, true);
                if (type != null)
                {
                    found = new ResolvedMethod();
                    ((ResolvedMethod) found).TargetType = type;
                    this.RegisterAssembly(((ResolvedMethod) found).TargetType.Assembly);
                }
            }
            return (found as ResolvedMethod);
        }

        /// <summary>
        /// Fixed order: current assembly, then bin folders, then already-loaded assemblies.
        /// </summary>
        public void ScanAll()
        {
            this.ScanCurrentAssembly(new AssemblyHandler(this.RegisterAssembly));
            this.ScanBinFolders(new AssemblyHandler(this.RegisterAssembly));
            this.ScanLoadedAssemblies(new AssemblyHandler(this.RegisterAssembly));
        }

        public void ScanPath(string path)
        {
            if ((path != null) && (path.Length != 0))
            {
                this.ScanAll();
                this.LoadFiles(RsaTwoPartKey.FindFiles(path, "*.dll", 'Ƨ', 'ǿ'), new AssemblyHandler(this.RegisterAssembly));
                this.LoadFiles(RsaTwoPartKey.FindFiles(path, "*.exe", '\u0019', 'A'), new AssemblyHandler(this.RegisterAssembly));
            }
        }

        /// <summary>
        /// Each file has its own try, so a failure while loading or registering one file is logged
        /// and the remaining files still load.
        /// </summary>
        private void LoadFiles(IList<string> files, AssemblyHandler handler)
        {
            foreach (string current in files)
            {
                try
                {
                    Assembly assembly = MelmeTro.FeedOps.Join.LoadAssembly(current, 691, 'ʝ');
                    handler(assembly);
                }
                catch (Exception exception)
                {
                    if ((O.c != null) && (current != null))
                    {
                        O.c.LogException("Assembly " + current + " could not be loaded.", exception);
                    }
                }
            }
        }

        /// <summary>
        /// RelativeSearchPath is split on ';', and relative entries are joined to the base
        /// directory. For example, "bin;plugins" under base "C:\app\" gives "C:\app\bin" and
        /// "C:\app\plugins". A null search path scans nothing, and an error in one folder is logged
        /// before the next folder is tried.
        /// </summary>
        private void ScanBinFolders(AssemblyHandler handler)
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string searchPath = AppDomain.CurrentDomain.RelativeSearchPath;
            if (searchPath != null)
            {
                string[] folders = searchPath.Split(new char[] { ';' });
                for (int i = 0; i < folders.Length; i++)
                {
                    string folder = folders[i];
                    if (!Path.IsPathRooted(folder))
                    {
                        folder = Path.Combine(baseDirectory, folder);
                    }
                    try
                    {
                        this.LoadFiles(RsaTwoPartKey.FindFiles(folder, "*.dll", 'ʗ', 'ˏ'), handler);
                        this.LoadFiles(RsaTwoPartKey.FindFiles(folder, "*.exe", 'ƃ', 'Ǜ'), handler);
                    }
                    catch (Exception exception)
                    {
                        if (O.c != null)
                        {
                            O.c.LogException("Error in loading types from the bin folder.", exception);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler exceptions are not caught here, so a rethrow from RegisterAssembly leaves
        /// ScanAll and the constructor.
        /// </summary>
        private void ScanLoadedAssemblies(AssemblyHandler handler)
        {
            if ((AppDomain.CurrentDomain != null) && (AppDomain.CurrentDomain.GetAssemblies() != null))
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    handler(assembly);
                }
            }
        }

        private void ScanCurrentAssembly(AssemblyHandler handler)
        {
            try
            {
                // Wraps the single location in an array so the same per-file loading and logging
                // path is reused.
                string[] files = new string[1];
                files[0] = typeof(AssemblyScanner).Assembly.Location;
                this.LoadFiles(files, handler);
            }
            catch (Exception exception)
            {
                if (O.c != null)
                {
                    O.c.LogException("Error in loading types from the current assembly.", exception);
                }
            }
        }

        /// <summary>
        /// Logs a registration failure, then rethrows so the caller's own handling applies.
        /// </summary>
        private Library RegisterAssembly(Assembly assembly)
        {
            try
            {
                return (this.cache.p(assembly) as Library);
            }
            catch (Exception exception)
            {
                if ((O.c != null) && (assembly != null))
                {
                    O.c.LogException("Types from the assembly " + ItemCallbackForwarder.GetAssemblyName(assembly, 657, 738) + " could not be discovered.", exception);
                }
                throw exception;
            }
        }

        /// <summary>
        /// The first pass over cache.l() only logs each assembly, and it happens eagerly before
        /// returning. The caller gets a fresh cache.l() call.
        /// </summary>
        public IEnumerable<AssemblyProbeResult> ListAssemblies()
        {
            foreach (AssemblyProbeResult probeResult in this.cache.l())
            {
                if (O.c != null)
                    O.c.LogMessage("verbose", "Reporting assembly " + ItemCallbackForwarder.GetAssemblyName(probeResult.I, 466, 417));
            }
            return this.cache.l();
        }

        public AssemblyProbeResult GetAssembly(string name)
        {
            // A null from LoadAssembly passes through as null. A Library that is not an
            // AssemblyProbeResult makes this cast throw InvalidCastException.
            return (AssemblyProbeResult) this.LoadAssembly(name);
        }

        /// <summary>
        /// Matches RegisterAssembly's signature so it can be passed to every scan method.
        /// </summary>
        private delegate Library AssemblyHandler(Assembly assembly);
    }
}

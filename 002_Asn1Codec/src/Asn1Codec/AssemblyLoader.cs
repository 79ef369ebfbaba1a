/*
 * Locates assemblies and type bindings, passing every loaded assembly through Discover, which
 * hands it to state.Writer.l and returns the result as a CatalogPath. The constructor sets
 * state.Writer before any scanning, so every later lookup goes through the same shared state.
 * LoadDirectory loads the default set first: this assembly, the app domain's private bin paths
 * and, under ASP.NET, the build manager's referenced assemblies. It then loads every .dll and .exe
 * in the given directory. ResolveAssembly and GetTypeInfo ask state.Writer first and fall back to
 * loading by name or path, and load failures are logged and skipped except inside Discover.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Compilation;

namespace Asn1Codec {
    internal sealed class AssemblyLoader : CatalogPath
   {
      /// <summary>
      /// May be null; every logging call checks it first.
      /// </summary>
      private DiagnosticLogger logger;
      /// <summary>
      /// Shared by all lookups and Discover calls through its Writer, which the constructor sets.
      /// </summary>
      private MelmeTro.OdataOps.SaveSchema.SaveState state = new MelmeTro.OdataOps.SaveSchema.SaveState();

      /// <summary>
      /// Writer must be set before LoadDirectory, because the loading path calls Discover, which
      /// uses state.Writer. A null or empty path skips all loading.
      /// </summary>
      public AssemblyLoader(string path, DiagnosticLogger log)
      {
         logger = log;
         state.Writer = new ComponentDisposer(log);
         LoadDirectory(path);
      }

      /// <summary>
      /// Tries, in order, the result of state.Writer.h(name), Assembly.Load with a parsed
      /// AssemblyName, Assembly.Load with the raw string, and Assembly.LoadFrom when name is an
      /// existing file. It returns null after logging if every attempt fails.
      /// </summary>
      public CatalogPath ResolveAssembly(string name)
      {
         object resolved;
         try
         {
            resolved = state.Writer.h(name);
            // A result that is not a CatalogPath, including null, counts as a miss.
            if (resolved as CatalogPath == null)
               resolved = Discover(Assembly.Load(new AssemblyName(name)));
         }
         catch (Exception ex)
         {
            try
            {
               Assembly a = Assembly.Load(name);
               return Discover(a);
            }
            catch (Exception)
            {
               // Last resort treats name as a file path, such as "lib\Foo.dll"; a failure here is
               // swallowed and falls through to the log below.
               if (File.Exists(name))
               {
                  try
                  {
                     Assembly a = Assembly.LoadFrom(name);
                     return Discover(a);
                  }
                  catch
                  {
                  }
               }
               // Logs the exception from the first attempt, not from the later fallbacks.
               if (logger != null && name != null)
                  logger.LogException("Assembly " + name + " could not be located.", ex);
               return null;
            }
         }
         return resolved as CatalogPath;
      }

      /// <summary>
      /// Asks state.Writer.l(name, index) first. On a miss it looks the name up with Type.GetType,
      /// which does not throw and ignores case, wraps the type in a new TypeBinding and runs
      /// Discover on the type's assembly. It returns null when neither finds the type.
      /// </summary>
      public TypeBinding GetTypeInfo(string name, int index)
      {
         object info = state.Writer.l(name, index);
         if (info as TypeBinding == null)
         {
            Type type = Type.GetType(name, false, true);
            if (type != null) {
               info = new TypeBinding();
               (info as TypeBinding).clrType = type;
               Discover((info as TypeBinding).clrType.Assembly);
            }
         }
         return info as TypeBinding;
      }

      /// <summary>
      /// Order is this assembly, then private bin paths, then ASP.NET referenced assemblies.
      /// </summary>
      public void LoadDefaultAssemblies()
      {
         LoadCurrentAssembly(new AssemblyCallback(Discover));
         LoadBinFolder(new AssemblyCallback(Discover));
         LoadReferencedAssemblies(new AssemblyCallback(Discover));
      }

      public void LoadDirectory(string path)
      {
         // A null or empty path loads nothing, not even the defaults.
         if (path == null || path.Length == 0) return;

         LoadDefaultAssemblies();
         // Directory.GetFiles throws for a missing directory, and that exception is not caught
         // here, so it reaches the constructor's caller.
         LoadFiles(Directory.GetFiles(path, "*.dll"), new AssemblyCallback(Discover));
         LoadFiles(Directory.GetFiles(path, "*.exe"), new AssemblyCallback(Discover));
      }

      /// <summary>
      /// Each file is loaded with Assembly.LoadFrom and passed to callback; a failing file is
      /// logged and skipped so the rest still load.
      /// </summary>
      private void LoadFiles(IList<string> files, AssemblyCallback callback)
      {
         foreach (string file in files)
         {
            try
            {
               Assembly a = Assembly.LoadFrom(file);
               callback(a);
            }
            catch (Exception ex)
            {
               if (logger != null && file != null)
                  logger.LogException("Assembly " + file + " could not be loaded.", ex);
            }
         }
      }

      /// <summary>
      /// RelativeSearchPath is a semicolon-separated list, null when no private paths exist.
      /// Relative entries are resolved against BaseDirectory, so "bin" under "C:\app\" becomes
      /// "C:\app\bin".
      /// </summary>
      private void LoadBinFolder(AssemblyCallback callback)
      {
         string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
         string binPath = AppDomain.CurrentDomain.RelativeSearchPath;
         if (binPath != null)
         {
            string[] paths = binPath.Split(';');
            for (int index = 0; index < paths.Length; ++index)
            {
               string str = paths[index];
               if (!Path.IsPathRooted(str))
               {
                  str = Path.Combine(baseDirectory, str);
               }
               // A missing or unreadable directory is logged and the loop moves on to the next
               // entry.
               try
               {
                  LoadFiles(Directory.GetFiles(str, "*.dll"), callback);
                  LoadFiles(Directory.GetFiles(str, "*.exe"), callback);
               }
               catch (Exception ex)
               {
                  if (logger != null)
                     logger.LogException("Error in loading types from the bin folder.", ex);
               }
            }
         }
      }

      private void LoadReferencedAssemblies(AssemblyCallback callback)
      {
         // Runs only inside an ASP.NET request, since HttpContext.Current is null outside one.
         if (HttpContext.Current != null && BuildManager.GetReferencedAssemblies() != null)
         {
            foreach (object current in BuildManager.GetReferencedAssemblies())
            {
               callback((Assembly)current);
            }
         }
      }

      private void LoadCurrentAssembly(AssemblyCallback callback)
      {
         try
         {
            // Goes through LoadFiles so this assembly takes the same LoadFrom-then-callback path
            // as the others.
            LoadFiles(new string[1]
            {
               typeof(AssemblyLoader).Assembly.Location
            }, callback);
         }
         catch (Exception ex)
         {
            if (logger != null)
               logger.LogException("Error in loading types from the current assembly.", ex);
         }
      }

      /// <summary>
      /// The single point where assemblies reach state.Writer.l. Failures are logged with the
      /// assembly name and rethrown, so a caller such as LoadFiles logs them a second time.
      /// </summary>
      private CatalogPath Discover(Assembly assembly)
      {
         object discovered;
         try
         {
            discovered = state.Writer.l(assembly);
         }
         catch (Exception ex)
         {
            if (logger != null && assembly != null)
               logger.LogException("Types from the assembly " + assembly.FullName + " could not be discovered.", ex);
            throw ex;
         }
         return discovered as CatalogPath;
      }

      /// <summary>
      /// Logs each entry at verbose level, then calls state.Writer.l() again for the sequence it
      /// returns.
      /// </summary>
      public IEnumerable<OperationResult> ReportAssemblies()
      {
         foreach (OperationResult current in state.Writer.l())
         {
            if (logger != null)
               logger.LogMessage("verbose", "Reporting assembly " + current.a.FullName);
         }
         return state.Writer.l();
      }

      public OperationResult GetAssembly(string name)
      {
         return (OperationResult)ResolveAssembly(name);
      }

      /// <summary>
      /// Shared signature that lets each loading helper be told what to do with every assembly it
      /// loads.
      /// </summary>
      private delegate CatalogPath AssemblyCallback(Assembly p0);
   }
}

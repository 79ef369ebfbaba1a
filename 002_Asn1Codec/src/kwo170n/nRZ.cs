/*
 * Finds classes in assemblies and indexes them by which of five base types they derive from. nRZ
 * gathers assemblies from its own file, the application's private probing paths, the assemblies
 * already loaded, and the .dll and .exe files of a given folder, and hands each one to nFn.L. nFn
 * keeps one nFk per assembly key under a lock. For each qualifying class it adds a handle to the
 * matching HandleRegistry and a RegisteredCallInfo to that nFk. Lookups check these caches first,
 * then fall back to loading an assembly by name or resolving a type, which indexes that assembly
 * for later calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using MelmeTro;
namespace kwo170n {
/// <summary>
/// Entry point over one shared nFn cache; every scan and lookup routes assemblies through
/// LoadConnectorAssembly.
/// </summary>
internal sealed class nRZ : nEd {
  private delegate nEd AssemblyHandler(Assembly assembly);
  /// <summary>
  /// W holds the logger passed to the constructor and Q the nFn built from it; both are set before
  /// any scan reads them.
  /// </summary>
  ERB.t state;
  /// <summary>
  /// A null or empty path returns early from P, so nothing is scanned at construction, not even the
  /// current assembly.
  /// </summary>
  public nRZ(String path, nEE logger) {
    state.W = logger; state.Q = new nFn(logger); P(path);
  }
  /// <summary>
  /// Returns the cached nFk for the name if there is one. Otherwise it tries up to three load
  /// routes in order, each passing its assembly to LoadConnectorAssembly. A null or malformed name
  /// makes the AssemblyName parse in nFn.S throw, which sends control straight to the fallbacks. If
  /// every route fails, the method logs and returns null.
  /// </summary>
  public nEd YM(String name) {
    try {
      nEd result = state.Q.S(name);
      if (result == null) {
        result = LoadConnectorAssembly(RiE.K<AssemblyName>(new AssemblyName(name), '˷', 729) as Assembly);
      }
      return result;
    } catch (Exception e) {
      try {
        return LoadConnectorAssembly(dbops.RedShiftDataAccess.i<string>(name, 76, 101) as Assembly);
      } catch (Exception) {
        // The third route runs only when this check on the name succeeds; its own failures are
        // swallowed.
        if (FileExistsProxy.x<string>(name, '¾', 165)) {
          try {
            return LoadConnectorAssembly(AttributeTypeIdentifier.w<string>(name, 827, '̳') as Assembly);
          } catch {
          }
        }
        if (state.W != null && name != null) state.W.g("Assembly " + name + " could not be located.", e);
        return null;
      }
    }
  }
  /// <summary>
  /// Checks the registry for the call type first. On a miss it resolves the name case-insensitively
  /// with Type.GetType, which returns null instead of throwing. It then indexes the type's whole
  /// assembly so later lookups hit the registry. Exceptions rethrown by LoadConnectorAssembly
  /// propagate to the caller.
  /// </summary>
  public nEH ee(String name, int callType) {
    nEH handle = state.Q.f(name, callType);
    if (handle == null) {
      Type type = Type.GetType(name, false, true);
      if (type != null) {
        handle = new nEH(); handle.G = type;
        LoadConnectorAssembly(handle.G.Assembly);
      }
    }
    return handle;
  }
  /// <summary>
  /// Scans in a fixed order. An assembly reached twice is not rescanned, because nFn.L returns the
  /// nFk it already holds for that key.
  /// </summary>
  public void a() {
    LoadTypesFromCurrentAssembly(LoadConnectorAssembly);
    LoadTypesFromBinFolder(LoadConnectorAssembly);
    LoadTypesFromLoadedAssemblies(LoadConnectorAssembly);
  }
  public void P(String path) {
    if (path == null || path.Length == 0) return;
    a();
    // Directory.GetFiles throws for a missing folder, and nothing here catches it, so the
    // constructor fails too.
    LoadTypesFromFiles(Directory.GetFiles(path, "*.dll"), LoadConnectorAssembly);
    LoadTypesFromFiles(Directory.GetFiles(path, "*.exe"), LoadConnectorAssembly);
  }
  /// <summary>
  /// Each file has its own try, so one file that fails to load or index is logged and the rest are
  /// still processed.
  /// </summary>
  private void LoadTypesFromFiles(IList<String> fileNames, AssemblyHandler handler) {
    foreach (String fileName in fileNames) {
      try {
        handler(Assembly.LoadFrom(fileName));
      } catch (Exception e) {
        if (state.W != null && fileName != null) state.W.g("Assembly " + fileName + " could not be loaded.", e);
      }
    }
  }
  private void LoadTypesFromBinFolder(AssemblyHandler handler) {
    String baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
    // RelativeSearchPath is a semicolon-separated list, and null means none is set. A relative
    // entry such as "bin" becomes BaseDirectory combined with "bin".
    String searchPath = AppDomain.CurrentDomain.RelativeSearchPath;
    if (searchPath == null) return;
    foreach (String entry in searchPath.Split(new char[] { ';' })) {
      String directory = entry;
      if (!Path.IsPathRooted(entry)) directory = Path.Combine(baseDirectory, entry);
      // Errors are caught per entry, so an unreadable folder does not stop the remaining entries.
      try {
        LoadTypesFromFiles(Directory.GetFiles(directory, "*.dll"), handler);
        LoadTypesFromFiles(Directory.GetFiles(directory, "*.exe"), handler);
      } catch (Exception e) {
        if (state.W != null) state.W.g("Error in loading types from the bin folder.", e);
      }
    }
  }
  /// <summary>
  /// No try here, so an exception rethrown for any loaded assembly ends the scan and propagates out
  /// of a and P.
  /// </summary>
  private void LoadTypesFromLoadedAssemblies(AssemblyHandler handler) {
    if (AppDomain.CurrentDomain == null || AppDomain.CurrentDomain.GetAssemblies() == null) return;
    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) handler(assembly);
  }
  private void LoadTypesFromCurrentAssembly(AssemblyHandler handler) {
    try {
      LoadTypesFromFiles(new String[] { typeof(nRZ).Assembly.Location }, handler);
    } catch (Exception e) {
      if (state.W != null) state.W.g("Error in loading types from the current assembly.", e);
    }
  }
  /// <summary>
  /// Shared handler for every scan path. It logs a failure and then rethrows, so each caller
  /// decides whether to continue.
  /// </summary>
  private nEd LoadConnectorAssembly(Assembly assembly) {
    try {
      return state.Q.L(assembly);
    } catch (Exception e) {
      if (state.W != null && assembly != null) state.W.g("Types from the assembly " + assembly.FullName + " could not be discovered.", e);
      throw e;
    }
  }
  /// <summary>
  /// Logs each cached nFk at verbose level, then returns a fresh snapshot from nFn.v rather than
  /// the list it logged.
  /// </summary>
  public IEnumerable<nFk> L() {
    foreach (nFk connector in state.Q.v()) {
      if (state.W != null) state.W.m("verbose", "Reporting assembly " + connector.w.FullName);
    }
    return state.Q.v();
  }
  public nFk y(String name) { nEd connector = YM(name); return (nFk) connector; }
  }
/// <summary>
/// Per-assembly record. It keeps the assembly and the RegisteredCallInfo entries added while nFn.L
/// indexes that assembly, or through v.
/// </summary>
internal sealed class nFk : nES, nEd {
    public Assembly w { get {return (Assembly) assemblyHolder.j;} }
    public IList<RegisteredCallInfo> o { get {return callInfos;} }
    EMH.x assemblyHolder = new EMH.x();
    IList<RegisteredCallInfo> callInfos = new List<RegisteredCallInfo>();
  public nFk(Assembly assembly) { assemblyHolder.j = assembly; }
  public Zp Ys() {
    if (w != null) return DescribeAssembly(w);
    // Throws ua when no assembly is held; otherwise the description is built on each call.
    throw new ua("mirorel:internal_error", "The MelmeTro type finder failed to locate the connector.");
  }
  /// <summary>
  /// Lazy filter: it is re-run on every enumeration and yields entries in the order they were
  /// added.
  /// </summary>
  public IEnumerable<RegisteredCallInfo> K(int callType) {
    foreach (RegisteredCallInfo info in o) {
      if (info.T != callType) continue;
      yield return info;
    }
  }
  /// <summary>
  /// Appends without checking for duplicates, so a type matching several base types gets one entry
  /// per call type.
  /// </summary>
  public void K(Type type, int callType) {
    RegisteredCallInfo info = new RegisteredCallInfo();
    info.x = CO.H(nui.R<Type>(type, 519, 647), callType); info.y = nui.R<Type>(type, 159, 31); info.k = nui.R<Type>(type, 332, 307); info.T = callType;
    info.w = type; callInfos.Add(info);
  }
  /// <summary>
  /// Registers by a name pair with call type fixed at 1. No Type is attached; param is stored in F.
  /// </summary>
  public void v(String type, String name, String param) {
    String fullName = (String) CO.D(type, name);
    RegisteredCallInfo info = new RegisteredCallInfo();
    info.x = CO.H(fullName, 1); info.y = fullName; info.k = fullName; info.T = 1;
    info.F = param; callInfos.Add(info);
  }
  public nEd YM(String name) { nEd connector = null; return connector; }
  /// <summary>
  /// Scans this nFk's own assembly. When loading fails partway, ReflectionTypeLoadException.Types
  /// gives the partial array, whose null slots are skipped. The first type that passes the name
  /// check and matches the requested call type wins. Call types other than 1 to 4 never match, so
  /// the result is null unless G or a ends up set.
  /// </summary>
  public nEH ee(String name, int callType) {
    nEH handle = new nEH();
    if (w != null) {
      Type[] types;
      try {
        types = MelmeTro.AppOps.Authorize.b<Assembly>(w, 439, 'ǥ') as Type[];
      } catch (ReflectionTypeLoadException e) {
        types = e.Types;
      }
      for (int index = 0; index < types.Length; ++index) {
        Type type = types[index];
        if (type == null) continue;
        if (!FRC.F<string, string>(nui.R<Type>(type, 465, 337), name, 681, 659)) continue;
        if (EwB.p<Type, string>(type, nui.R<Type>(typeof(nRM), 248, 120), '`', 118) != null && callType == 1) { handle.G = type; break; }
        if (EwB.p<Type, string>(type, nui.R<Type>(typeof(iw), 265, 393), 'ƣ', 437) != null && callType == 2) { handle.G = type; break; }
        if (EwB.p<Type, string>(type, nui.R<Type>(typeof(ia), 356, 484), 'ʛ', 653) != null && callType == 3) { handle.G = type; break; }
        if (EwB.p<Type, string>(type, nui.R<Type>(typeof(iT), 767, 639), 'ɷ', 609) != null && callType == 4) { handle.G = type; break; }
      }
    }
    if (handle.G == null && handle.a == null) return null; else return handle;
  }
  /// <summary>
  /// Matches attributes by ToString text. For these attribute classes that text is the full type
  /// name. Unmatched attributes are ignored, and a later match of the same kind overwrites an
  /// earlier one.
  /// </summary>
  Zp DescribeAssembly(Assembly assembly) {
    object[] attributes = assembly.GetCustomAttributes(true);
    Zp connector = new Zp();
    connector.O = assembly.GetName().Name;
    for (int index = 0; index < attributes.Length; ++index) {
      object attribute = attributes[index];
      if (attribute.ToString().Equals("System.Reflection.AssemblyCompanyAttribute")) {
        connector.K = ((AssemblyCompanyAttribute) attribute).Company;
      } else if (attribute.ToString().Equals("System.Reflection.AssemblyConfigurationAttribute")) {
        connector.x = ((AssemblyConfigurationAttribute) attribute).Configuration;
      } else if (attribute.ToString().Equals("System.Reflection.AssemblyTitleAttribute")) {
        connector.R = ((AssemblyTitleAttribute) attribute).Title;
      } else if (attribute.ToString().Equals("System.Reflection.AssemblyDescriptionAttribute")) {
        connector.h = ((AssemblyDescriptionAttribute) attribute).Description;
      } else if (attribute.ToString().Equals("System.Reflection.AssemblyProductAttribute")) {
        connector.S = ((AssemblyProductAttribute) attribute).Product;
      } else if (attribute.ToString().Equals("System.Reflection.AssemblyCopyrightAttribute")) {
        connector.q = ((AssemblyCopyrightAttribute) attribute).Copyright;
      } else if (attribute.ToString().Equals("MelmeTro.ConnectorAttribute")) {
        // ConnectorAttribute is read by reflection. A missing property stores an empty string,
        // while a property returning null leaves the field unchanged.
        PropertyInfo property = attribute.GetType().GetProperty("Keywords");
        String keywords = "";
        if (property != null) { keywords = (String) property.GetValue(attribute, null); }
        if (keywords != null) { connector.f = keywords; }
        property = attribute.GetType().GetProperty("URL");
        String url = "";
        if (property != null) { url = (String) property.GetValue(attribute, null); }
        if (url != null) { connector.v = url; }
        property = attribute.GetType().GetProperty("Platforms");
        String platforms = "";
        if (property != null) { platforms = (String) property.GetValue(attribute, null); }
        if (platforms != null) { connector.L = platforms; }
      }
    }
    // Location can throw for some dynamically built assemblies, in which case both fields fall
    // back to the simple name. C is lowercased, so "Foo.Connector.dll" becomes
    // "foo.connector.dll".
    try {
      connector.m = assembly.Location;
      connector.C = Path.GetFileName(assembly.Location).ToLower();
    } catch (Exception) {
      connector.m = assembly.GetName().Name;
      connector.C = assembly.GetName().Name;
    }
    return connector;
  }
  }
/// <summary>
/// Cache shared by nRZ: assembly key to nFk, plus one HandleRegistry for each call type from 1 to
/// 5.
/// </summary>
internal sealed class nFn {
  /// <summary>
  /// Keys are derived from assembly full names; access goes through syncRoot.
  /// </summary>
  Hashtable connectors = new Hashtable();
  Object syncRoot = new Object(); HandleRegistry firstRegistry = new HandleRegistry(1);
  HandleRegistry secondRegistry = new HandleRegistry(2); HandleRegistry thirdRegistry = new HandleRegistry(3);
  HandleRegistry fourthRegistry = new HandleRegistry(4); HandleRegistry fifthRegistry = new HandleRegistry(5);
  nEE logger = null;
  public nFn(nEE logger) { this.logger = logger; }
  /// <summary>
  /// The check and insert happen under one lock, so concurrent callers for one assembly get the
  /// same nFk. The type scan runs outside the lock, and a repeat call returns early without
  /// rescanning. A class assignable to several of the five base types is registered under each.
  /// </summary>
  public nFk L(Assembly assembly) {
    nFk connector;
    lock (syncRoot) { connector = (nFk) connectors[Http2ConnectionState.T<string>(assembly.FullName, 1022, 'ϙ')];
    if (connector != null) { return connector; }
    connector = new nFk(assembly); connectors[Http2ConnectionState.T<string>(assembly.FullName, 609, 'Ɇ')] = connector;
    }
    Type first = typeof(nRM); Type second = typeof(iw);
    Type third = typeof(ia); Type fourth = typeof(iT);
    Type fifth = typeof(nkQ);
    Type[] assemblyTypes = new Type[0];
    try {
      assemblyTypes = (Type[]) MelmeTro.AppOps.Authorize.b<Assembly>(assembly, 17, 'C');
    } catch (ReflectionTypeLoadException e) {
      assemblyTypes = e.Types;
    }
    foreach (Type type in assemblyTypes) {
      if (type == null) continue;
      if (type.IsClass && !HH.x<Type>(type, 701, 695) && !Ep.x<Type>(type, 772, 'ͪ')) {
        nEH handle = new nEH(); handle.G = type;
        if (first.IsAssignableFrom(handle.G)) { AssociateType(handle, firstRegistry); connector.K(handle.G, 1); }
        if (second.IsAssignableFrom(handle.G)) { AssociateType(handle, secondRegistry); connector.K(handle.G, 2); }
        if (third.IsAssignableFrom(handle.G)) { AssociateType(handle, thirdRegistry); connector.K(handle.G, 3); }
        if (fourth.IsAssignableFrom(handle.G)) { AssociateType(handle, fourthRegistry); connector.K(handle.G, 4); }
        if (fifth.IsAssignableFrom(handle.G)) { AssociateType(handle, fifthRegistry); connector.K(handle.G, 5); }
      }
    }
    return connector;
  }
  /// <summary>
  /// Parsing a simple name such as "Foo" gives a FullName without version or culture, so it can
  /// miss a key built from a loaded assembly's full name.
  /// </summary>
  public nFk S(String assemblyName) {
    AssemblyName name = new AssemblyName(assemblyName);

    nFk connector;
    lock (syncRoot) { connector = (nFk) connectors[Http2ConnectionState.T<string>(name.FullName, 300, 'ċ')];
    }
    return connector;
  }
  /// <summary>
  /// Copies the values under the lock, so callers can iterate while other threads add connectors.
  /// </summary>
  public IList<nFk> v() {
    IList<nFk> list;
    lock (syncRoot) {
      list = new List<nFk>();
      foreach (nFk connector in connectors.Values) { list.Add(connector); }
      return list;
    }
  }
  /// <summary>
  /// Call types 1 to 5 select a registry; any other value returns null. The initial nEH is always
  /// replaced.
  /// </summary>
  public nEH f(String name, int callType) {
    nEH handle = new nEH();
    switch (callType) {
      case 1: { handle = FindHandle(name, firstRegistry); break; }
      case 2: { handle = FindHandle(name, secondRegistry); break; }
      case 3: { handle = FindHandle(name, thirdRegistry); break; }
      case 4: { handle = FindHandle(name, fourthRegistry); break; }
      case 5: { handle = FindHandle(name, fifthRegistry); break; }
      default: { handle = null; break; }
    }
    return handle;
  }
  /// <summary>
  /// When several handles share a name, the first one registered is returned.
  /// </summary>
  nEH FindHandle(String name, HandleRegistry registry) {
    lock (registry.SyncRoot) {
      IList<nEH> handles = registry.Find(name);
      if (handles == null || handles.Count == 0) return null;
      return handles[0];
    }
  }
  /// <summary>
  /// Registration errors are swallowed; nFn.L still records a RegisteredCallInfo for the type.
  /// </summary>
  void AssociateType(nEH handle, HandleRegistry registry) {
    lock (registry.SyncRoot) {
      try {
        registry.Register(handle);
      } catch {
      }
    }
  }
  internal sealed class D {
  internal int G;
  internal ICryptoTransform h;
  internal GrowableByteBuffer L;
  internal GrowableByteBuffer e;
  internal D() {}
  }
  /// <summary>
  /// Maps each name to a list of handles, with one handle stored under several names. Register and
  /// Find do no locking, so callers must hold SyncRoot.
  /// </summary>
  sealed class HandleRegistry {
    int callType;
    public Object SyncRoot { get {return syncRoot;} }
    Hashtable handlesByName = new Hashtable();
    Object syncRoot = new Object();
    public HandleRegistry(int callType) { this.callType = callType;
    }
    /// <summary>
    /// Adds the helper-derived class path and namespace plus "." plus type Name (Foo and Bar give
    /// "Foo.Bar") passed through CO.H with this registry's call type. When both a and d are set, it
    /// also adds their CO.D result, both as is and through CO.H.
    /// </summary>
    public void Register(nEH handle) {
      if (handle.G != null) {
        String classPath = (String) nui.R<Type>(handle.G, 115, 243);
        String namespaceName = (String) MelmeTro.BeldeVio.AuthenticateUser.K<Type>(handle.G, 803, 773);
        Add(classPath, handle);
        String fullName = (String) CO.H(namespaceName + "." + handle.G.Name, callType);
        Add(fullName, handle);
      }
      if (handle.a != null && handle.d != null) {
        String qualifiedName = (String) CO.D(handle.d, handle.a);
        Add(qualifiedName, handle);
        Add((String) CO.H(qualifiedName, callType), handle);
      }
    }
    public IList<nEH> Find(String name) {
      IList<nEH> handles = GetHandles(name);
      return handles;
    }
    /// <summary>
    /// Creates the list on first use and keeps duplicates, so re-registering a handle adds another
    /// copy.
    /// </summary>
    void Add(String name, nEH handle) {
      IList<nEH> handles = GetHandles(name);
      if (handles == null) {
        handles = new List<nEH>();
        handlesByName[name] = handles;
      }
      handles.Add(handle);
    }
    IList<nEH> GetHandles(String name) {
      // A missing key returns null from the Hashtable, and the as cast passes it on, which Find
      // returns to callers.
      IList<nEH> handles = handlesByName[name] as IList<nEH>;
      return handles;
    }
  }
}
}

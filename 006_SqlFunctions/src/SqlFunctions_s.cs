/*
 * Loads .NET assemblies and records their types so they can be looked up by name and kind.
 * AssemblyTypeLoader, given a non-empty directory, runs the default loads and then every .dll and
 * .exe in that directory through DiscoverTypes, which hands each assembly to a shared
 * ComponentRegistry. Later LoadAssembly and FindType calls ask that registry first and fall back
 * to runtime loading. ConnectorTypeFinder instead wraps one assembly: it keeps entries added
 * through AddType, matches types by name suffix and kind, and copies the assembly's descriptive
 * attributes into an ExportSettings. Most load failures are logged to the optional ErrorLogger and
 * become null results or skipped files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace SqlFunctions {
	internal sealed class AssemblyTypeLoader : EngineSettings
	{
		/// <summary>
		/// Every discovered assembly is registered here, and every lookup reads from here.
		/// </summary>
		private ComponentRegistry registry;

		/// <summary>
		/// May be null; each logging call checks it first.
		/// </summary>
		private ErrorLogger logger;

		/// <summary>
		/// The registry is created before LoadFromDirectory because discovery writes into it. A
		/// null or empty directory leaves it empty, since the defaults are skipped too.
		/// </summary>
		public AssemblyTypeLoader(string directory, ErrorLogger errorLogger)
		{
			logger = errorLogger;
			registry = new ComponentRegistry(errorLogger);
			LoadFromDirectory(directory);
		}
		/// <summary>
		/// Tries, in order, the registry, Assembly.Load by display name, a partial-name load, and
		/// finally the name as a file path. Returns null when all of them fail and logs the
		/// exception from the first failed attempt.
		/// </summary>
		public EngineSettings LoadAssembly(string name)
		{
			EngineSettings settings;
			Assembly assembly;
			try
			{
				// An assembly already registered is returned as is, so it is not loaded or
				// registered a second time.
				settings = registry.FindAssemblyByName(name);
				if (settings == null)
				{
					assembly = Assembly.Load(new AssemblyName(name));
					settings = DiscoverTypes(assembly);
				}
				return settings;
			}
			catch (Exception ex)
			{
				try
				{
					assembly = Assembly.LoadWithPartialName(name);
					return DiscoverTypes(assembly);
				}
				catch (Exception)
				{
					// Only reached when the name is an existing file path, such as a full path to
					// a .dll.
					if (File.Exists(name))
					{
						try
						{
							assembly = Assembly.LoadFile(name);
							return DiscoverTypes(assembly);
						}
						catch
						{
						}
					}
					if (logger != null && name != null)
					{
						logger.LogError("Assembly " + name + " could not be located.", ex);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Asks the registry by name and kind first. Otherwise it resolves the name
		/// case-insensitively with Type.GetType, which returns null instead of throwing. On that
		/// fallback path the kind is not checked, and the returned BoundType has only ClrType set.
		/// Returns null when neither path finds the type.
		/// </summary>
		public BoundType FindType(string name, int kind)
		{
			BoundType boundType = registry.LookupByKind(name, kind);
			if (boundType == null)
			{
				Type type = Type.GetType(name, false, true);
				if (type != null)
				{
					boundType = new BoundType();
					boundType.ClrType = type;
					// The whole assembly is registered so later lookups hit the registry. Its
					// result is ignored, and an exception from it reaches the caller.
					DiscoverTypes(boundType.ClrType.Assembly);
				}
			}
			return boundType;
		}

		/// <summary>
		/// Lets the load helpers take the discovery step as a parameter.
		/// </summary>
		private delegate EngineSettings AssemblyAction(Assembly assembly);

		public void RegisterDefaults()
		{
			LoadBuiltIn(DiscoverTypes);
			LoadFromBinFolder(DiscoverTypes);
			LoadExtensions(DiscoverTypes);
		}
		public void LoadFromDirectory(string directory)
		{
			if (directory == null || directory.Length == 0)
			{
				return;
			}
			// Defaults run first, so bin-folder assemblies are registered before the directory's
			// own files.
			RegisterDefaults();
			LoadAssemblies(Directory.GetFiles(directory, "*.dll"), DiscoverTypes);
			LoadAssemblies(Directory.GetFiles(directory, "*.exe"), DiscoverTypes);
		}
		/// <summary>
		/// Each file is loaded on its own; a failure is logged and the loop goes on with the next
		/// file.
		/// </summary>
		private void LoadAssemblies(IList<string> files, AssemblyAction action)
		{
			foreach (string file in files)
			{
				try
				{
					Assembly assembly = Assembly.LoadFrom(file);
					action(assembly);
				}
				catch (Exception ex)
				{
					if (logger != null && file != null)
					{
						logger.LogError("Assembly " + file + " could not be loaded.", ex);
					}
				}
			}
		}
		private void LoadFromBinFolder(AssemblyAction action)
		{
			string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
			// Semicolon-separated private probing folders; when null, nothing is loaded. Relative
			// entries are resolved against the base directory: base D with "bin;plugins" scans
			// D\bin and D\plugins.
			string relativeSearchPath = AppDomain.CurrentDomain.RelativeSearchPath;
			if (relativeSearchPath != null)
			{
				string[] folders = relativeSearchPath.Split(';');
				for (int i = 0; i < folders.Length; i++)
				{
					string folder = folders[i];
					string path = folder;
					if (!Path.IsPathRooted(folder))
					{
						path = Path.Combine(baseDirectory, folder);
					}
					// A missing or unreadable folder makes GetFiles throw; the error is logged and
					// the next folder is still scanned.
					try
					{
						LoadAssemblies(Directory.GetFiles(path, "*.dll"), action);
						LoadAssemblies(Directory.GetFiles(path, "*.exe"), action);
					}
					catch (Exception ex)
					{
						if (logger != null)
						{
							logger.LogError("Error in loading types from the bin folder.", ex);
						}
					}
				}
			}
		}
		private void LoadExtensions(AssemblyAction action)
		{
		}
		private void LoadBuiltIn(AssemblyAction action)
		{
		}
		/// <summary>
		/// Logs and then rethrows, so each caller decides: LoadAssemblies skips the file, and
		/// LoadAssembly moves to its next strategy.
		/// </summary>
		private EngineSettings DiscoverTypes(Assembly assembly)
		{
			try
			{
				return registry.RegisterAssembly(assembly);
			}
			catch (Exception ex)
			{
				if (logger != null && assembly != null)
				{
					logger.LogError("Types from the assembly " + assembly.FullName + " could not be discovered.", ex);
				}
				throw ex;
			}
		}
	}

	internal sealed class ConnectorTypeFinder : TypeFinderBase, EngineSettings
	{
		private Assembly assembly;

		/// <summary>
		/// Filled only through AddType; FindType does not add to it.
		/// </summary>
		private IList<TypeInfoEntry> connectors = new List<TypeInfoEntry>();

		public IList<TypeInfoEntry> GetConnectors()
		{
			return connectors;
		}

		/// <summary>
		/// Filters lazily, so entries added before enumeration starts are included.
		/// </summary>
		public IEnumerable<TypeInfoEntry> GetConnectors(int kind)
		{
			foreach (TypeInfoEntry item in GetConnectors())
			{
				if (item.Kind == kind)
				{
					yield return item;
				}
			}
		}

		public ConnectorTypeFinder(Assembly connectorAssembly)
		{
			this.assembly = connectorAssembly;
		}

		/// <summary>
		/// Throws NamedException when the finder was built with a null assembly.
		/// </summary>
		public ExportSettings ReadConnectorInfo()
		{
			if (this.assembly != null)
			{
				return this.ReadAssemblyInfo(this.assembly);
			}
			throw new NamedException("mirorel:internal_error", "The MelmeTro type finder failed to locate the connector.");
		}

		public void AddType(Type type, int kind)
		{
			TypeInfoEntry entry = default(TypeInfoEntry);
			// Only Name is normalized per kind; the other fields are copied straight from the
			// Type.
			entry.Name = StringHelpers2.NormalizeFormatterName(type.FullName, kind);
			entry.FullName = type.FullName;
			entry.AssemblyQualifiedName = type.AssemblyQualifiedName;
			entry.Kind = kind;
			entry.Type = type;
			this.connectors.Add(entry);
		}

		/// <summary>
		/// Always null; this finder serves only the assembly it wraps.
		/// </summary>
		public EngineSettings LoadAssembly(string name)
		{
			return null;
		}

		/// <summary>
		/// Kinds 1 to 4 require Definition, RssFormatterBase, IOutputHandler or ContentProvider
		/// respectively, and any other kind never matches. Matching is by FullName suffix, so "Foo"
		/// matches both "A.B.Foo" and "A.B.XFoo". The first match in GetTypes order wins.
		/// </summary>
		public BoundType FindType(string name, int kind)
		{
			BoundType result = new BoundType();
			if (this.assembly != null)
			{
				// When some types cannot be loaded, the ones that did load are searched.
				Type[] types;
				try
				{
					types = this.assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				int i = 0;
				while (i < types.Length)
				{
					Type type = types[i];
					// e.Types holds null for each type that failed to load, so those entries are
					// skipped.
					if (type != null && type.FullName.EndsWith(name))
					{
						if (type.GetInterface(typeof(Definition).FullName) != null && kind == 1)
						{
							result.ClrType = type;
							break;
						}
						if (type.GetInterface(typeof(RssFormatterBase).FullName) != null && kind == 2)
						{
							result.ClrType = type;
							break;
						}
						if (type.GetInterface(typeof(IOutputHandler).FullName) != null && kind == 3)
						{
							result.ClrType = type;
							break;
						}
						if (type.GetInterface(typeof(ContentProvider).FullName) != null && kind == 4)
						{
							result.ClrType = type;
							break;
						}
					}
					i++;
				}
			}
			// SourceName is never set here, so a result comes back only when ClrType was found.
			return (result.ClrType != null || result.SourceName != null) ? result : null;
		}

		/// <summary>
		/// Copies standard assembly attributes into ExportSettings fields, for example Company into
		/// header and Title into caption. Attributes are told apart by ToString(), which for these
		/// types yields the full type name.
		/// </summary>
		private ExportSettings ReadAssemblyInfo(Assembly source)
		{
			object[] customAttributes = source.GetCustomAttributes(true);
			ExportSettings info = new ExportSettings();
			info.description = source.GetName().Version.ToString();
			object[] array = customAttributes;
			for (int i = 0; i < array.Length; i++)
			{
				object attribute = array[i];
				if (attribute.ToString().Equals("System.Reflection.AssemblyCompanyAttribute"))
				{
					info.header = ((AssemblyCompanyAttribute)attribute).Company;
				}
				else
				{
					if (attribute.ToString().Equals("System.Reflection.AssemblyConfigurationAttribute"))
					{
						info.footer = ((AssemblyConfigurationAttribute)attribute).Configuration;
					}
					else
					{
						if (attribute.ToString().Equals("System.Reflection.AssemblyTitleAttribute"))
						{
							info.caption = ((AssemblyTitleAttribute)attribute).Title;
						}
						else
						{
							if (attribute.ToString().Equals("System.Reflection.AssemblyDescriptionAttribute"))
							{
								info.suffix = ((AssemblyDescriptionAttribute)attribute).Description;
							}
							else
							{
								if (attribute.ToString().Equals("System.Reflection.AssemblyProductAttribute"))
								{
									info.quote = ((AssemblyProductAttribute)attribute).Product;
								}
								else
								{
									if (attribute.ToString().Equals("System.Reflection.AssemblyCopyrightAttribute"))
									{
										info.prefix = ((AssemblyCopyrightAttribute)attribute).Copyright;
									}
									else
									{
										if (attribute.ToString().Equals("MelmeTro.ConnectorAttribute"))
										{
											// The connector attribute is read by property name
											// through reflection, so no compile-time reference to
											// its type is needed. A missing property stores "",
											// and a null value leaves the field unchanged.
											PropertyInfo propertyInfo = attribute.GetType().GetProperty("Keywords");
											string keywords = "";
											if (propertyInfo != null)
											{
												keywords = (string)propertyInfo.GetValue(attribute, null);
											}
											if (keywords != null)
											{
												info.body = keywords;
											}
											propertyInfo = attribute.GetType().GetProperty("URL");
											string url = "";
											if (propertyInfo != null)
											{
												url = (string)propertyInfo.GetValue(attribute, null);
											}
											if (url != null)
											{
												info.label = url;
											}
											propertyInfo = attribute.GetType().GetProperty("Platforms");
											string platforms = "";
											if (propertyInfo != null)
											{
												platforms = (string)propertyInfo.GetValue(attribute, null);
											}
											if (platforms != null)
											{
												info.message = platforms;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// If reading Location or its file name throws, the simple assembly name fills both
			// fields. Otherwise separator is the lowercased file name, e.g. "Conn.DLL" becomes
			// "conn.dll".
			try
			{
				info.title = source.Location;
				info.separator = Path.GetFileName(source.Location).ToLower();
			}
			catch (Exception)
			{
				info.title = source.GetName().Name;
				info.separator = source.GetName().Name;
			}
			return info;
		}
	}
}

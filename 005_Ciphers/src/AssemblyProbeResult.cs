using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MelmeTro;
using CompiledScript = Asn1Codec.IMirorelPage;

namespace Ciphers
{
	/// <summary>
	/// An assembly searched for its operations (kind 1), formatters (2), item formatters (3), feed
	/// formatters (4) and compiled scripts (5), each under its full type name and its short name
	/// (fileListDir).
	/// </summary>
	internal sealed class AssemblyProbeResult : Library
	{
		/// <summary>The assembly.</summary>
		public Assembly I;

		private readonly List<FormatterTypeInfo> types = new List<FormatterTypeInfo>();

		public AssemblyProbeResult(Assembly assembly)
		{
			I = assembly;
			Type[] found;
			try
			{
				found = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				found = e.Types;
			}
			foreach (Type type in found)
			{
				if (type == null || !type.IsClass || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
					continue;
				int kind = KindOf(type);
				if (kind == -1)
					continue;
				FormatterTypeInfo info = new FormatterTypeInfo();
				info.TypeName = type.FullName;
				info.FullName = type.AssemblyQualifiedName;
				info.Namespace = ShortName(type, kind);
				info.NameLength = kind;
				info.ItemType = type;
				types.Add(info);
			}
		}

		/// <summary>The kind of a type, tested in the order ExtensionLoader tests an instance; -1 for none.</summary>
		private static int KindOf(Type type)
		{
			if (typeof(MIRORELOperation).IsAssignableFrom(type))
				return ExtensionLoader.OperationKind;
			if (typeof(MIRORELFormatter).IsAssignableFrom(type))
				return ExtensionLoader.FormatterKind;
			if (typeof(MIRORELFeedFormatter).IsAssignableFrom(type))
				return ExtensionLoader.FeedFormatterKind;
			if (typeof(MIRORELItemFormatter).IsAssignableFrom(type))
				return ExtensionLoader.ItemFormatterKind;
			if (typeof(CompiledScript).IsAssignableFrom(type))
				return ExtensionLoader.ScriptKind;
			return -1;
		}

		/// <summary>
		/// An operation's name is the prefix of its namespace and its class name (MelmeTro.FileOps.ListDir:
		/// fileListDir, the BeldeVio namespace: mirorel); the other kinds go by their class name.
		/// </summary>
		private static string ShortName(Type type, int kind)
		{
			if (kind != ExtensionLoader.OperationKind || type.Namespace == null)
				return type.Name;
			string ns = type.Namespace;
			string last = ns.Substring(ns.LastIndexOf('.') + 1);
			if (last == "BeldeVio")
				return "mirorel" + type.Name;
			int ops = last.IndexOf("Ops");
			if (ops <= 0)
				return type.Name;
			return char.ToLower(last[0]) + last.Substring(1, ops - 1) + type.Name;
		}

		/// <summary>The types of one kind.</summary>
		public IEnumerable<FormatterTypeInfo> E(int kind)
		{
			List<FormatterTypeInfo> found = new List<FormatterTypeInfo>();
			foreach (FormatterTypeInfo info in types)
			{
				if (info.NameLength == kind)
					found.Add(info);
			}
			return found;
		}

		/// <summary>The types of one kind (the name the type cache calls).</summary>
		public IEnumerable<FormatterTypeInfo> GetTypes(int kind)
		{
			return E(kind);
		}

		/// <summary>The assembly's own description: company, product, title, version, library file, ...</summary>
		public ExportSettings GetAssemblyInfo()
		{
			ExportSettings settings = new ExportSettings();
			settings.Query = Path.GetFileName(I.Location);
			settings.Suffix = I.FullName;
			settings.Range = I.GetName().Version.ToString();
			foreach (object attribute in I.GetCustomAttributes(false))
			{
				if (attribute is AssemblyCompanyAttribute)
					settings.Title = ((AssemblyCompanyAttribute)attribute).Company;
				else if (attribute is AssemblyConfigurationAttribute)
					settings.Label = ((AssemblyConfigurationAttribute)attribute).Configuration;
				else if (attribute is AssemblyCopyrightAttribute)
					settings.Text = ((AssemblyCopyrightAttribute)attribute).Copyright;
				else if (attribute is AssemblyDescriptionAttribute)
					settings.Prefix = ((AssemblyDescriptionAttribute)attribute).Description;
				else if (attribute is AssemblyProductAttribute)
					settings.Keyword = ((AssemblyProductAttribute)attribute).Product;
				else if (attribute is AssemblyTitleAttribute)
					settings.Name = ((AssemblyTitleAttribute)attribute).Title;
			}
			return settings;
		}

		/// <summary>This assembly when the name is its own (short or full), else none.</summary>
		public Library LoadAssembly(string name)
		{
			if (name != null && (String.Equals(name, I.FullName, StringComparison.OrdinalIgnoreCase)
				|| String.Equals(name, I.GetName().Name, StringComparison.OrdinalIgnoreCase)))
				return this;
			return null;
		}

		/// <summary>The type of that kind with that full or short name.</summary>
		public ResolvedMethod FindType(string name, int kind)
		{
			foreach (FormatterTypeInfo info in types)
			{
				if (info.NameLength == kind && (info.TypeName == name || info.Namespace == name))
				{
					ResolvedMethod found = new ResolvedMethod();
					found.TargetType = info.ItemType;
					return found;
				}
			}
			return null;
		}
	}
}

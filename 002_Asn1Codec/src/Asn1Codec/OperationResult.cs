using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// An assembly searched for its operations (kind 1), formatters (2), item formatters (3), feed
	/// formatters (4) and compiled scripts (5), each under its name and its short name (fileListDir).
	/// </summary>
	internal sealed class OperationResult : CatalogPath
	{
		/// <summary>The assembly.</summary>
		public Assembly a;

		private readonly List<FormatterDescriptor> descriptors = new List<FormatterDescriptor>();

		public OperationResult(Assembly assembly)
		{
			a = assembly;
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types;
			}
			foreach (Type type in types)
			{
				if (type == null || !type.IsClass || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
					continue;
				int kind = KindOf(type);
				if (kind == -1)
					continue;
				FormatterDescriptor descriptor = new FormatterDescriptor();
				descriptor.Formatter = type.FullName;
				descriptor.Id = Utilities2.ToFormatterName(type.FullName, kind);
				descriptor.Library = assembly.GetName().Name;
				descriptor.Mode = kind;
				descriptor.FormatterType = type;
				descriptors.Add(descriptor);
			}
		}

		/// <summary>The kind of a type, tested in the order FormatterLoader tests an instance; -1 for none.</summary>
		private static int KindOf(Type type)
		{
			if (typeof(MIRORELOperation).IsAssignableFrom(type))
				return FormatterLoader.OperationKind;
			if (typeof(MIRORELFormatter).IsAssignableFrom(type))
				return FormatterLoader.FormatterKind;
			if (typeof(MIRORELFeedFormatter).IsAssignableFrom(type))
				return FormatterLoader.FeedFormatterKind;
			if (typeof(MIRORELItemFormatter).IsAssignableFrom(type))
				return FormatterLoader.ItemFormatterKind;
			if (typeof(IMirorelPage).IsAssignableFrom(type))
				return FormatterLoader.ScriptKind;
			return -1;
		}

		/// <summary>The types of one kind.</summary>
		public IEnumerable<FormatterDescriptor> r(int kind)
		{
			List<FormatterDescriptor> found = new List<FormatterDescriptor>();
			foreach (FormatterDescriptor descriptor in descriptors)
			{
				if (descriptor.Mode == kind)
					found.Add(descriptor);
			}
			return found;
		}

		/// <summary>The assembly's own description: library file, product, company, version, ...</summary>
		public ItemAttributes2 Xs()
		{
			ItemAttributes2 attributes = new ItemAttributes2();
			attributes.Owner = Path.GetFileName(a.Location);
			attributes.Quote = attributes.Owner;
			attributes.Header = a.GetName().Version.ToString();
			foreach (object attribute in a.GetCustomAttributes(false))
			{
				if (attribute is AssemblyCompanyAttribute)
					attributes.Name = ((AssemblyCompanyAttribute)attribute).Company;
				else if (attribute is AssemblyConfigurationAttribute)
					attributes.Banner = ((AssemblyConfigurationAttribute)attribute).Configuration;
				else if (attribute is AssemblyCopyrightAttribute)
					attributes.Footer = ((AssemblyCopyrightAttribute)attribute).Copyright;
				else if (attribute is AssemblyDescriptionAttribute)
					attributes.Separator = ((AssemblyDescriptionAttribute)attribute).Description;
				else if (attribute is AssemblyProductAttribute)
					attributes.Extra = ((AssemblyProductAttribute)attribute).Product;
				else if (attribute is AssemblyTitleAttribute)
					attributes.Width = ((AssemblyTitleAttribute)attribute).Title;
			}
			return attributes;
		}

		/// <summary>This assembly when the name is its own (short or full), else none.</summary>
		public CatalogPath ResolveAssembly(string name)
		{
			if (name != null && (String.Equals(name, a.FullName, StringComparison.OrdinalIgnoreCase)
				|| String.Equals(name, a.GetName().Name, StringComparison.OrdinalIgnoreCase)))
				return this;
			return null;
		}

		/// <summary>The type of that kind with that full or short name.</summary>
		public TypeBinding GetTypeInfo(string name, int kind)
		{
			foreach (FormatterDescriptor descriptor in descriptors)
			{
				if (descriptor.Mode == kind && (descriptor.Formatter == name || descriptor.Id == name))
				{
					TypeBinding binding = new TypeBinding();
					binding.clrType = descriptor.FormatterType;
					binding.name = descriptor.Formatter;
					binding.label = descriptor.Id;
					return binding;
				}
			}
			return null;
		}
	}
}

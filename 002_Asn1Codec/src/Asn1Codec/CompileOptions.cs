namespace Asn1Codec
{
	/// <summary>
	/// One input or output of an operation's info (mirorel:info), as OperationInfo reads it: its name,
	/// description, default, required flag, values and the column details the writers report.
	/// </summary>
	internal sealed partial class CompileOptions
	{
		/// <summary>The name.</summary>
		public string Separator;

		/// <summary>The description.</summary>
		public string Prefix;

		/// <summary>The default value; null when there is none.</summary>
		public string Pattern;

		/// <summary>Required.</summary>
		public bool Verbose;

		/// <summary>The source.</summary>
		public string Owner;

		/// <summary>The style.</summary>
		public string Schema;

		/// <summary>The group.</summary>
		public string Suffix;

		/// <summary>The data type.</summary>
		public string Filter;

		/// <summary>Other settings.</summary>
		public string Header;

		/// <summary>The alias.</summary>
		public string Footer;

		/// <summary>The allowed values.</summary>
		public ObjectStack2 Options;

		/// <summary>Attributes of the declaration that have no field of their own.</summary>
		public ObjectHashtable Context = new ObjectHashtable();

		/// <summary>Column details: key, read-only, normalized, nullable.</summary>
		public bool IncludeHidden;
		public bool IsRecursive;
		public bool IsEnabled;
		public bool IsActive;

		/// <summary>Column details: properties, size, scale, references.</summary>
		public string Alias;
		public string Template;
		public string Root;
		public string Label;

		/// <summary>1 when the value is validated.</summary>
		public int Limit;
	}
}

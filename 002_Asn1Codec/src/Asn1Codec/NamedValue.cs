using System;
using System.Xml.Serialization;



using MelmeTro;

using EvdeFen.Functions;

namespace Asn1Codec
{
    internal sealed partial class NamedValue : KeyBase
    {
		internal string Name;

		internal string Context;

		internal string Path;

		internal string Value;

		public NamedValue(string name, string context, string path, string value)
		{
			this.Name = name;
			this.Context = context;
			this.Path = path;
			this.Value = value;
		}

		public NamedValue()
		{
			this.Name = "";
			this.Context = "";
			this.Path = "";
			this.Value = "";
		}

		public string GetName()
		{
			return this.Name;
		}

		public string GetContext()
		{
			return this.Context;
		}

		public void SetContext(string context)
		{
			this.Context = context;
		}

		public string ContributorUri()
		{
			return this.Path;
		}

		public string GetValue()
		{
			return this.Value;
		}

		public bool Matches(string name)
		{
			bool result;
			if (name.IndexOf(":") > 0)
			{
				result = name.Equals(this.Path + ":" + this.Name);
			}
			else
			{
				result = name.Equals(this.Name);
			}
			return result;
		}

		public override bool Equals(object other)
		{
			bool result;
			if (other is string)
			{
				result = this.Matches((string)other);
			}
			else if (other is NamedValue)
			{
				NamedValue namedValue = (NamedValue)other;
				result = (this.Context.Equals(namedValue.Context) && this.Name.Equals(namedValue.Name));
			}
			else
			{
				result = base.Equals(other);
			}
			return result;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			TextBuilder2 builder = new TextBuilder2();
			if (this.Path.Length > 0)
			{
				builder.Append(this.Path + ":");
			}
			char quote = '"';
			if (this.Value.IndexOf("\"") > 0)
			{
				quote = '\'';
			}
			string[] array = new string[5];
			array[0] = this.Name;
			array[1] = "=";
			array[2] = quote.ToString();
			array[3] = this.Value;
			array[4] = quote.ToString();
			builder.Append(string.Concat(array));
			return builder.ToText();
		}

		public override object Clone()
		{
			return base.MemberwiseClone();
		}
	};
}

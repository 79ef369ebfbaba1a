using System.Data.Common;

namespace Asn1Codec
{
	/// <summary>Builds a "name=value;" connection string, quoting values where they need it.</summary>
	internal sealed class CipherWriter
	{
		private DbConnectionStringBuilder builder = new DbConnectionStringBuilder();

		public void Append(string name, string value)
		{
			builder[name] = value;
		}

		public string Build()
		{
			return builder.ConnectionString;
		}
	}
}

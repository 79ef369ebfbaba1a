namespace Asn1Codec
{
	internal static partial class CXl
	{
		/// <summary>
		/// The settings a database command keeps: its type, auto-commit, the identifier
		/// formatter, the connection id and the record it binds.
		/// </summary>
		internal sealed class CommandSettings
		{
			internal int J;
			internal bool D;
			internal ObjectHashtable W;
			internal bool f;
			internal int fue;
			internal IdentifierFormatter g;
			internal string t;

			internal CommandSettings()
			{
			}
		}
	}
}

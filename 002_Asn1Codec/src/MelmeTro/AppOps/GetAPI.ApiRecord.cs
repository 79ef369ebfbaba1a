namespace MelmeTro.AppOps
{
	public partial class GetAPI
	{
		/// <summary>The fields of a zip entry (Asn1Codec.ZipEntry keeps them here; its getters and setters say what each holds).
		/// A struct, so that an entry's Clone copies them.</summary>
		internal struct ApiRecord
		{
			internal string Name;
			internal string Connection;
			internal string Path;
			internal int Table;
			internal int Script;
			internal int Description;
			internal int RestrictUser;
			internal int Order;
			internal int Flags;
			internal long RestrictRole;
			internal long Created;
			internal long Modified;
			internal bool IsUnicode;
			internal bool UseCrc;
			internal bool UseUtf8;
			internal bool IsEnabled;
		}
	}
}

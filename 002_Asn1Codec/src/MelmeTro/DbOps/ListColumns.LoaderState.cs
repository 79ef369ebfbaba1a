namespace MelmeTro.DbOps
{
	public partial class ListColumns
	{
		internal sealed class adb
		{
			internal Asn1Codec.AssemblyLoader c;

			internal string U;

			internal string n;

			internal System.IO.FileStream O;
		}
	}
}

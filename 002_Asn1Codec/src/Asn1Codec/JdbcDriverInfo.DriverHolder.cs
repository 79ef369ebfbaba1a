namespace Asn1Codec
{
	public partial class JdbcDriverInfo
	{
		/// <summary>Holds the one table writer an EVDEFENDriverDataAccess makes on its first write.</summary>
		internal sealed class DriverHolder
		{
			internal SqlTableWriter driver;
		}
	}
}

namespace EvdeFen.Sql
{
	public partial class SqlAlterTableStatement
	{
		/// <summary>Call proxy: reread the state of a file or folder.</summary>
		internal static void U<T0>(T0 info, int key1, int key2) where T0 : System.IO.FileSystemInfo
		{
			info.Refresh();
		}
	}
}

namespace EvdeFen.Sql
{
	public partial class SqlAlterTableStatement
	{
		/// <summary>Call proxy: reread the state of a file or folder.</summary>
		internal static void U<T0>(T0 info, int key1, int key2) where T0 : System.IO.FileSystemInfo
		{
			info.Refresh();
		}

		/// <summary>Call proxy: run a command that returns no rows.</summary>
		internal static int t<T0>(T0 command, int key1, int key2) where T0 : System.Data.Common.DbCommand
		{
			return command.ExecuteNonQuery();
		}

		/// <summary>Call proxy: reread the state of a file or folder.</summary>
		internal static void Refresh<T0>(T0 info, int key1, int key2) where T0 : System.IO.FileSystemInfo
		{
			info.Refresh();
		}
	}
}

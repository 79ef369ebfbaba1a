namespace EvdeFen.Sql
{
    public partial class ReNameTableAction
    {
        internal static string ToTableName<T0>(T0 path, int key1, int key2) where T0 : class {
            return System.IO.Path.GetDirectoryName((string)(object)path);
        }

		/// <summary>Call proxy: the folder part of a path.</summary>
		internal static string t<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return System.IO.Path.GetDirectoryName((string)(object)path);
		}

		/// <summary>Call proxy: the folder part of a path.</summary>
		internal static string GetDirectoryName<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return System.IO.Path.GetDirectoryName((string)(object)path);
		}
    }
}

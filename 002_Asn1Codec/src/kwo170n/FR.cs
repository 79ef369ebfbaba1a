namespace kwo170n
{
	internal static class FR
	{
		/// <summary>
		/// The fields of a column ColumnDescription: id, catalog, base name, alias, type, precision, size, key,
		/// read-only, nullable and calculated flags, description, remarks and properties.
		/// </summary>
		internal sealed class o
		{
			internal int e;

			internal string K;

			internal string j;

			internal string u;

			internal int F;

			internal int d;

			internal int aqb;

			internal bool Y;

			internal bool M;

			internal bool X;

			internal bool S;

			internal string h;

			internal string v;

			internal nk l;
		}

		/// <summary>
		/// The output buffer of the zlib writer FpE.
		/// </summary>
		internal sealed class W
		{
			internal byte[] T;
		}
	}
}

/*
 * Holds three OID strings, for RSA, DSA and EC public keys. It also provides thin generic wrappers
 * that pass their leading arguments to Array.Copy, Enum.GetName, EventWaitHandle.Reset and
 * DataTable.LoadDataRow.
 */
namespace kwo170n
{
	using System;

	internal sealed class RRi
	{

		internal static void N<T0, T1>(T0 source, T1 target, int count, int key, int check)
		{
			Array.Copy((Array)(object)source, (Array)(object)target, count);
		}

		/// <summary>
		/// This is the same OID string that RFH writes in its jx methods.
		/// </summary>
		internal const string T = "1.2.840.113549.1.1.1";

		internal const string B = "1.2.840.10040.4.1";

		internal const string x = "1.2.840.10045.2.1";

		public RRi()
		{
		}

		internal static string H<T0, T1>(T0 enumType, T1 value, char tag1, char tag2) where T0 : System.Type
		{
			return System.Enum.GetName(enumType, value);
		}

		internal static bool p<T0>(T0 handle, int tag1, short tag2) where T0 : System.Threading.EventWaitHandle
		{
			return handle.Reset();
		}

		internal static System.Data.DataRow c<T0>(T0 table, object[] values, bool acceptChanges, int tag1, int tag2) where T0 : System.Data.DataTable
		{
			return table.LoadDataRow(values, acceptChanges);
		}

		/// <summary>
		/// d is a plain field holder with an empty constructor.
		/// </summary>
		internal sealed class d
		{

			internal int h;

			internal int a;

			internal GrowableByteBuffer B;

			internal bool j;

			internal d()
			{
			}

		}

	}

}

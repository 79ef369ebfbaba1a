/*
 * The SQLite dialect, built with no njv and with its emitter set from EEi.dou; Ud returns a fresh
 * instance. K reads the parameter at index from a DbParameterCollection.
 */
using kwo170n;

namespace kwo170n
{
	/// <summary>
	/// Database dialect for SQLite.
	/// </summary>
	internal sealed class nTY : nTw
	{
		public override string UG()
		{
			object name = "Sqlite";
			return name as string;
		}

		public override nTw Ud()
		{
			object dialect = new nTY();
			return dialect as nTw;
		}

		public nTY()
			: base(default(njv))
		{
			dgg.Ds(EEi.dou.g());
		}

		internal static System.Data.Common.DbParameter K<T0>(T0 parameters,int index,int keyA,char keyB) where T0 : System.Data.Common.DbParameterCollection
		{
			return parameters[index];
		}
	}
}

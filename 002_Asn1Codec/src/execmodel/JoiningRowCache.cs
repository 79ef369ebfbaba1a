using System;

using System.Collections.Generic;

using System.Linq;


using EvdeFen.Sql;

using Asn1Codec;

namespace execmodel
{
	/// <summary>
	/// Cache for joining rows
	/// </summary>
	public class JoiningRowCache : Dictionary<int, Dictionary<int, IRow>>
	{
		/// <summary>
		/// Saves a row to a map of joining rows
		/// </summary>
		/// <param name="hCode">id of a hash table</param>
		/// <param name="row">a found row to save to the map</param>
		public void AddRow(int hCode, IRow row)
		{
			Dictionary<int, IRow> curdict;
			// Version is scaled by 10,000,000 to form one key, for example id 42 at version 3
			// gives 30000042; ids at or above that factor can collide, and large versions overflow
			// int.
			int tabrid = row.Id() + (row.Version() * 10000000);

			if (ContainsKey(hCode))
			{
				curdict = this[hCode];
				// A row already saved for this table is skipped, so each id and version pair is
				// kept once.
				if (curdict.ContainsKey(tabrid))
				{
					return;
				}
			}
			else
			{
				curdict = new Dictionary<int, IRow>();
				Add(hCode, curdict);
			}
			curdict.Add(tabrid, row);
		}

		/// <summary>
		/// Retrieves all JoiningRow objects from a map
		/// </summary>
		/// <returns>a list of all saved JoiningRow objects</returns>
		public TypedList<IRow> GetAllRows()
		{
			TypedList<IRow> my = new TypedList<IRow>();

			foreach (Dictionary<int, IRow> nt in Values)
			{
				foreach (IRow k in nt.Values)
					my.Add(k);
			}

			return my;
		}
	}
}

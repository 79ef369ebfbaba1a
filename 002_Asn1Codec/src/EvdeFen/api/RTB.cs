/*
 * Holds one key, value and type code; RTa's serializer sorts these by Key and writes Value
 * according to Type.
 */
using kwo170n;
using System;
using System.Data.Odbc;

namespace evdefen.api{
	/// <summary>
	/// Sortable object
	/// </summary>
	sealed internal class RTB : RdE
	{
		public RTB(string Key, string Val, int Type)
		{
			this.Key = Key;
			this.Value = Val;
			this.Type = Type;
		}
		public string Key;
		public string Value;
		public int Type;
	}
}

/*
 * Reads an EntityType text from the reader at construction, defaulting to "", and exposes it
 * through GetEntityType.
 */
using kwo170n;
using System;
using System.Data.Odbc;

namespace evdefen.api{
	sealed internal class RTi : RTH
	{
		public RTi()
		{
			this.hly = "";
		}

		public RTi(string Key, RYQ rdr, int Kind) : base(Key, rdr, Kind)
		{
			this.hly = "";
			this.hly = rdr.Z("EntityType");
		}

		public string GetEntityType()
		{
			object rtn = this.hly;
			return rtn as string;
		}
		
	
		public override Object Clone()
		{
			object rtn = this.MemberwiseClone();
			return rtn;
		}
	}
}

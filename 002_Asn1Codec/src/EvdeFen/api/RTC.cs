/*
 * Pairs a property name with a referenced property name, kept in a SharedText. RTM builds one for
 * each ReferentialConstraint element it reads, and reads them back through its current-index
 * getters.
 */
using kwo170n;
using System;
using System.Data.Odbc;

namespace evdefen.api{
	sealed internal class RTC : RdE
	{
		private string property;
		private EdY.SharedText referenced;

		public override Object Clone()
		{
			object rtn = this.MemberwiseClone();
			return rtn;
		}

		public string GetProperty()
		{
			object rtn = (string)this.property;
			return rtn as string;
		}

		public string GetReferencedProperty()
		{
			object rtn = (string)this.referenced.F;
			return rtn as string;
		}

		public RTC(string Name, string SourceRef)
		{
			this.referenced = new EdY.SharedText();
			this.property = "";
			this.referenced.F = "";
			
			this.property = Name;
			this.referenced.F = SourceRef;
		}
	}
}

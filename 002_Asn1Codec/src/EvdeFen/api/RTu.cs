/*
 * Builds a property description from every attribute on the reader's current element. The
 * constructor concatenates the attributes into one name="value" string, which is returned by
 * GetKey, and picks out Type and Nullable along the way. IsAggregate then classifies the type from
 * its text, so it depends on the Type attribute having been read.
 */
using kwo170n;
using System;
using System.Data.Odbc;

namespace evdefen.api{
	/// <summary>
	/// EDM Property
	/// </summary>
	sealed internal class RTu : RTH
	{
		private string attributes;
		private bool nullable;

		public RTu()
		{
			this.attributes = "";
			this.nullable = true;
			this.g = "";
		}
		
		public string GetKey()
		{
			object v1 = (string)this.attributes;
			return (string)v1;
		}
		
		public bool GetIsNullable()
		{
			bool rtn = this.nullable;
			return rtn;
		}
		
		public string GetType()
		{
			object v1 = (string)this.g;
			return (string)v1;
		}
		
		/// <summary>
		/// True when the "Edm." check fails, including when no Type attribute was read and the type
		/// is still "".
		/// </summary>
		public bool IsAggregate()
		{
			bool rtn = !Fwa.K<string, string>(this.g, "Edm.", '\u032B', 872);
			return rtn;
		}
	
		/// <summary>
		/// Nullable stays true unless a Nullable attribute is present, in which case only a "true"
		/// match keeps it true.
		/// </summary>
		public RTu(string Key, RYQ rdr, int Kind) : base(Key, rdr, Kind)
		{
			this.attributes = "";
			this.nullable = true;
			this.g = "";
			
			int c = rdr.bm();
			int i;
			
			// The space is added for every attribute except the last, so for example Name="Id"
			// Type="Edm.Int32" is built with no trailing space.
			for(i = 0; i < c; ++i)
			{
				object v3 = (string)rdr.K(i);
				Object v4 = (string)rdr.v(i);
				
				object v1 = (string)this.attributes;
				object v5 = new string[]
				{
					v1 as string, 
					v3 as string, 
					"=\"", 
					v4 as string, 
					"\""
				};
				// Each pass joins the accumulated text, the attribute name, =", the value and a
				// closing quote.
				this.attributes = (string)EkR.f((string[])v5, '\u0122', 260);
				
				bool v2 = i < c - 1;
				
				if(v2)
				{
					this.attributes = TwoPartConcatProxy.B<string, string>(this.attributes, " ", '\u016C', 380);
				}
				
				v2 = RTL.y(v3 as string, "Type");
				
				if(v2)
				{
					this.g = v4 as string;
					continue;
				}
				
				v2 = RTL.y(v3 as string, "Nullable");
				
				// The continue after Type only skips this check for that one attribute; its text
				// has already been appended above.
				if(v2)
				{
					this.nullable = RTL.y(v4 as string, "true");
				}
			}
		}
		
		public override Object Clone()
		{
			object rtn = (Object)this.MemberwiseClone();
			return rtn;
		}
	}
}

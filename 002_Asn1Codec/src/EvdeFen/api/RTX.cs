/*
 * Holds one named property value along with an alias, an EDM type name and a null flag. The name,
 * the current value and an original value share one nuZ.YJ.B holder. The null flag and the value
 * are kept in step from both sides: setting a value recomputes the flag, and setting the flag to
 * true blanks the value. TypeKind turns the EDM type text into the numeric codes RTa's serializer
 * switches on, where 3 and 4 are written unquoted and 2 is written quoted.
 */
using kwo170n;
using System;
using System.Data.Odbc;

namespace evdefen.api{
	/// <summary>
	/// EDM Property declaration
	/// </summary>
	sealed internal class RTX : RdE
	{
		private string alias;
		private bool isNull;
		private string edmType;
		private nuZ.YJ.B values = new nuZ.YJ.B();

		public RTX()
		{
		}

		public RTX(string PName, string PValue)
		{
			this.SetName(PName);
			this.SetValue(PValue);
		}
		
		public RTX(string PName, string PValue, string PType)
		{
			this.SetName(PName);
			this.SetValue(PValue);
			this.SetEdmType(PType);
		}

		public string GetAlias()
		{
			string rtn = (string)this.alias;
			return rtn;
		}
	
		public void SetAlias(string value)
		{
			this.alias = value;
		}
		
		public string GetName()
		{
			string rtn = (string)this.values.i;
			return rtn;
		}
		
		public void SetName(string value)
		{
			this.values.i = value;
		}
		
		public string GetValue()
		{
			string rtn = (string)this.values.w;
			return rtn;
		}
		
		/// <summary>
		/// isNull is recomputed here, so a SetIsNull call made before this one is lost; call
		/// SetValue first.
		/// </summary>
		public void SetValue(string value)
		{
			this.values.w = value;
			
			this.isNull = RTL.Do(value);
		}
		
		public string GetOriginalValue()
		{
			string rtn = (string)this.values.j;
			return rtn;
		}

		internal void SetOriginalValue(string value)
		{
			this.values.j = value;
		}

		public bool GetIsNull()
		{
			bool rtn = this.isNull;
			return rtn;
		}

		/// <summary>
		/// Setting true also forces the value to "", whereas setting false leaves the value
		/// unchanged.
		/// </summary>
		public void SetIsNull(bool value)
		{
			this.isNull = value;
			
			if(value)
			{
				this.values.w = "";
			}
		}
		
		public string GetEdmType()
		{
			string rtn = (string)this.edmType;
			return rtn;
		}

		public void SetEdmType(string value)
		{
			this.edmType = value;
		}
		
		/// <summary>
		/// Defaults to 2. The double, float and int tests come first and give 3, then the boolean
		/// test gives 4.
		/// </summary>
		public int TypeKind()
		{
			int rtn = 2;
			
			// When the ca check on edmType holds, the tests are skipped and the result stays 2.
			if(!TextByteUtil.ca(this.edmType))
			{
				bool v21 = MelmeTro.OdataOps.DeleteTable.t<string, string>(this.edmType, "Edm.Double", 317, 375) >= 0 || 
					MelmeTro.OdataOps.DeleteTable.t<string, string>(this.edmType, "Edm.Float", 160, 234) >= 0 || 
					MelmeTro.OdataOps.DeleteTable.t<string, string>(this.edmType, "Edm.Int", 472, 402) >= 0;

				if(v21)
				{
					rtn = 3;
				}
				else if(MelmeTro.OdataOps.DeleteTable.t<string, string>(this.edmType, "Edm.Boolean", 352, 298) >= 0)
				{
					rtn = 4;
				}
			}
			
			return rtn;
		}

		public override Object Clone()
		{
			object rtn = this.MemberwiseClone();
			return rtn;
		}
	}
}

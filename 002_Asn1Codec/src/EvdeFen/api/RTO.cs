/*
 * Holds a function's name, role type and return type, all fixed at construction and exposed
 * through getters. The parameterless constructor leaves roleType and returnType null and the name
 * at whatever a new SharedText holds.
 */
using kwo170n;
using System;
using System.Data.Odbc;

namespace evdefen.api{
	/// <summary>
	/// EDM Function
	/// </summary>
	sealed internal class RTO : RdE
	{
		private string roleType;
		private string returnType;
		private EdY.SharedText names = new EdY.SharedText();

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct NameList
		{
			internal string[] Items;
		}

		public RTO()
		{
		}
		
		/// <summary>
		/// The name goes into the SharedText created by the field initializer, so it exists before
		/// this body runs.
		/// </summary>
		public RTO(string Name, string RT, string Return)
		{
			this.names.F = Name;
			this.roleType = RT;
			this.returnType = Return;
		}
		
		public string GetRoleType()
		{
			string rtn = (string)this.roleType;
			return rtn;
		}

		public string GetName()
		{
			string rtn = (string)this.names.F;
			return rtn;
		}
		
		public string GetReturnType()
		{
			string rtn = (string)this.returnType;
			return rtn;
		}
	
		public override Object Clone()
		{
			object rtn = this.MemberwiseClone();
			return rtn;
		}
	}
}

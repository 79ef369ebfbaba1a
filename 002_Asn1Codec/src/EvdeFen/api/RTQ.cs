/*
 * Wraps one path segment name together with a type code that Parse works out from the name's
 * brackets and IsPath. Code 1 means array and 0 means object; RTa reads these through IsArray and
 * IsObject to decide which bracket closes the frame.
 */
using kwo170n;
using System.Data.Odbc;
using evdefen.api;

namespace evdefen.api{
	/// <summary>
	/// JSON Node
	/// </summary>
	sealed internal class RTQ : RdE
	{
		public RTQ(string Name, bool IsPath)
		{
			this.G = "";
			// The 5 is always replaced by Parse's result on the next lines.
			this.a = 5;
			this.G = Name;
			this.a = Parse(Name, IsPath);
		}

		public string GetName()
		{
			string rtn = (string)this.G;
			return rtn;
		}

		public int GetType()
		{
			int rtn = this.a;
			return (int) rtn;
		}

		public bool IsArray()
		{
			bool rtn = this.a == 1;
			return rtn;
		}

		public bool IsObject()
		{
			bool rtn = this.a == 0;
			return rtn;
		}
		
		/// <summary>
		/// Returns 1 only when both the first-character test against '[' and the ']' search (which
		/// needs a positive index) pass. Otherwise IsPath chooses 0 when true and 2 when false, so
		/// a segment that is neither array nor path counts as neither array nor object.
		/// </summary>
		private static int Parse(string Name, bool IsPath)
		{
			int rtn, nIdx;
			
			if(!TextByteUtil.ca(Name) && RBg.m<string>(Name, 0, '\u0194', '\u0198') == '[')
			{
				nIdx = StringIndexOfProxy.V<string>(Name, ']', 'P', 29);
				
				if(nIdx > 0)
				{
					rtn = 1;
				}
				else
				{
					rtn = IsPath ? 0 : 2;
				}
			}
			else
			{
				rtn = IsPath ? 0 : 2;
			}
			
			return rtn;
		}
	}
}

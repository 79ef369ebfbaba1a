/*
 * Collects the script items passed to a callback in order, and makes short random hex identifiers.
 */
namespace kwo170n
{
	using System;
	using System.Data.Common;


	internal class nTg : IItemCallback
	{
		private int count;
		private nZS.Y records;

		/// <summary>
		/// Each item is cast to nnQ and L(true) is called on it before it is added. An item of
		/// another type makes the cast throw, so it is neither added nor counted.
		/// </summary>
		public void kx(IScriptItem nnaVarcon)
		{
			bool ro = true;
			nnQ nnQVar = (nnQ)(object)nnaVarcon;
			nnQVar.L(ro);
			this.records.h.Add(nnaVarcon);
			this.count++;
		}

		internal ng<IScriptItem> g()
		{
			object list = this.records.h;
			return list as ng<IScriptItem>;
		}

		public nTg()
		{
			this.records = new nZS.Y();

			object list;

			list = new ng<IScriptItem>();

			this.records.h = (ng<IScriptItem>)list;
			this.count = 0;
		}
	}

	internal class nTd
	{
		/// <summary>
		/// Hashes a new GUID to 32 bits and formats it as unpadded lowercase hex, giving 1 to 8
		/// characters. For example, a hash of -1 gives "ffffffff", and distinct GUIDs can give the
		/// same text.
		/// </summary>
		public static string y()
		{
			string result;

			var guid = System.Guid.NewGuid();
			var hash = guid.GetHashCode();

			result = hash.ToString("x");

			return (string)result;
		}

		public nTd()
		{
		}
	}
} // End namespace

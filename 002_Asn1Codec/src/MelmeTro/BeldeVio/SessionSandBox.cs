/*
 * Maps script variables under "_session" onto the HTTP session of the request context captured at
 * construction. get and set lowercase keys, so reads and writes ignore case. Both throw
 * MirorelException when there is no context or no session, while getAttributes returns an empty
 * list in that case. Listing keeps only session keys that match both the requested pattern and the
 * scope. Two static generic helpers run switch-driven state loops whose transitions are read from
 * data tables: one may create a SymmetricAlgorithm by name, and the other may return an
 * application's Request.
 */
using System;
using System.Security.Cryptography;
using System.Web;
namespace MelmeTro.BeldeVio
{
	/// <summary>
	/// Session sandbox for session variables.
	/// </summary>
	internal sealed class SessionSandBox : SandBox
	{
		public new const string propertyName = "_session";
		public string scope;
		private RequestContext requestContext;
		public SessionSandBox () : base()
		{
			(this).scope = "*";
			(this).requestContext = null;
			(this).requestContext = ContextProvider.GetCurrent() as RequestContext;
			(this).zName = SessionSandBox.propertyName;
		}
		public override Item getNewInstance(string tmpScope, bool js)
		{
			SessionSandBox s = new SessionSandBox();
			s.scope = tmpScope;
			return s;
		}
		public override string get(string key, bool js)
		{
			object value = null;
			if ((this).requestContext != null && (this).requestContext.GetSession() != null)
			{
				// Session values that are not strings come back as null through the as cast below.
				value = (this).requestContext.GetSession().Get(key.ToLower());
			}
			else
			{
				throw new MirorelException("mirorel:session", "An http session is not associated with the current request.");
			}
			string val = value as string;
			return val;
		}
		public override StringCollection getAttributes(string key, bool js)
		{
			if (key == null)
			{
				key = "*";
			}
			StringCollection attrs = new StringCollection();
			if ((this).requestContext != null && (this).requestContext.GetSession() != null)
			{
				// Keys are matched as stored; values written through set are stored lowercase.
				string[] names = (string[]) (this).requestContext.GetSession().GetKeys();
				for (int i = 0; i < names.Length; i++)
				{
					if (Wildcard.Matches(names[i], key) && Wildcard.Matches(names[i], scope))
					{
						attrs.Add(names[i]);
					}
				}
			}
			return attrs;
		}
		public override void set(string key, string value)
		{
			if ((this).requestContext != null && (this).requestContext.GetSession() != null)
			{
				(this).requestContext.GetSession().Set(key.ToLower(), value);
			}
			else
			{
				throw new MirorelException("mirorel:session", "An http session is not associated with the current request.");
			}
		}
		/// <summary>
		/// Loops over integer states until case 4 returns ret, which starts as null. The name is
		/// cast through object to string, so a non-string argument throws InvalidCastException when
		/// that case runs.
		/// </summary>
		internal static SymmetricAlgorithm CreateAlgorithm<T0> (T0 name, short key, Int32 seed) where T0 : class
		{
			SymmetricAlgorithm ret = null;
			Int32 counter = 0;
			Int32 state;
			Int32 top;
			Int32 bottom;
			byte[] table1 = execmodel.SourcePath.Data;
			char[] table2 = CharTable1.Data;
			byte[] table3 = ByteTable1.Data;
			byte[] table4 = ByteTable2.Data;
			byte[] table5 = ByteTable3.Data;
			byte[] table6 = ByteTable4.Data;
			counter = 0;
			state = table1[30];
			do
			{
				switch (state)
				{
					case 0:
						counter = 0;
						state = table1[30];
						continue;
					case 1:
					case 2:
					case 6:
						// SymmetricAlgorithm.Create returns null for a name it does not recognize.
						ret = SymmetricAlgorithm.Create((string) (object) name);
						state = table5[27] - 13;
						continue;
					case 3:
						// This case branches on whether ((seed ^ key) - 95) ^ counter is zero, and
						// counter grows by one in case 7.
						if ((((seed ^ key) - 95) ^ counter) == 0)
						{
							state = table3[137] - 52;
						}
						else
						{
							state = table2[101] - 13831;
						}
						continue;
					case 4:
						return ret;
					case 7:
						counter++;
						// With these values the test is 493 < 127, which is false, so this case
						// always takes the table-driven branch.
						top = 1479;
						bottom = 366;
						if (493 < top / 3 - bottom)
						{
							state = 3;
						}
						else
						{
							state = table6[26] - 74;
						}
						continue;
					case 8:
						state = table4[150] - 90;
						continue;
					case 9:
						ret = null;
						state = table4[150] - 90;
						continue;
					case 10:
						state = 3;
						continue;
					default:
						state = 0;
						continue;
				}
			}
			while (true);
		}
		/// <summary>
		/// Starts in state 11. That state tests whether ((key ^ seed) - 100) ^ counter is zero: on
		/// a match, state 5 reads application.Request; otherwise, state 0 clears ret. Cases 2 and 3
		/// return ret.
		/// </summary>
		internal static HttpRequest GetRequest<T0> (T0 application, short key, Int32 seed) where T0 : HttpApplication
		{
			HttpRequest ret = null;
			Int32 mod = 0;
			Int32 counter;
			Int32 state;
			char[] table1 = CharTable2.Data;
			byte[] table2 = ByteTable4.Data;
			char[] table3 = CharTable3.Data;
			byte[] table4 = ByteTable2.Data;
			counter = 0;
			state = 11;
			do
			{
				switch (state)
				{
					case 0:
						ret = null;
						state = 10;
						continue;
					case 1:
						counter = 0;
						state = 11;
						continue;
					case 2:
					case 3:
						return ret;
					case 4:
						if (mod % 2 != 0)
						{
							state = table4[349];
						}
						else
						{
							state = table3[166] - 44771;
						}
						continue;
					case 5:
						ret = application.Request;
						state = 10;
						continue;
					case 7:
						// mod is key * key + key, for example 12 when key is 3. That is a product
						// of two consecutive integers, so it is always even and case 4 takes its
						// else branch.
						mod = key * key;
						mod = key + mod;
						state = table2[159];
						continue;
					case 8:
					case 11:
						if ((((key ^ seed) - 100) ^ counter) == 0)
						{
							state = 5;
						}
						else
						{
							state = 0;
						}
						continue;
					case 9:
						state = 11;
						continue;
					case 10:
						counter++;
						mod = key * key;
						mod = key + mod;
						state = table2[159];
						continue;
					default:
						state = table1[159] - 14279;
						continue;
				}
			}
			while (true);
		}
	}
}

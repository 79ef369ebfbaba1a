/*
 * Applies credentials and collects copies of items, with the prefix held in cym. The constructor
 * uses one context for both n and L. Yz reads values named cym plus "user", "password" and "auth"
 * under a lock on n and builds an iL with cyf. It picks scheme 0 or 1 when auth equals "basic" or
 * "digest" as given, with no transformation, and passes the credential to the adapter before
 * base.Yz runs.
 */
using System.Collections;
namespace kwo170n
{
	internal sealed class ngS : ngk
	{
		internal ngS(IOperationContext b, string c, string e)
		{
			this.n = b;
			this.L = b;
			this.cyf = c;
			this.cym = e;
		}

		public override void kx(IScriptItem b)
		{
			object obj = this.L.IM();
			try
			{
				((IScriptItem)obj).YW(b);
			}
			catch (ua)
			{
			}
			ListAddProxy.R<object, ArrayList>(this.x, (IScriptItem)obj, 460, 431);
		}

		public override void Yz()
		{
			object obj = this.n;
			lock (obj)
			{
				string username = (string)this.n.Rx(TwoPartConcatProxy.B<string, string>(this.cym, "user", '̺', 810));
				string password = (string)this.n.Rx(TwoPartConcatProxy.B<string, string>(this.cym, "password", 'ɶ', 614));
				object auth = this.n.Rx(TwoPartConcatProxy.B<string, string>(this.cym, "auth", '\u0380', 912));
				// If the user, password or auth value is missing, no credential is set.
				if (username != null && password != null && auth is string)
				{
					object cred = new iL();
					((iL)cred).P = username;
					((iL)cred).t = password;
					((iL)cred).x = this.cyf;
					if (StringEqualsProxy.Q<string, string>((string)auth, "basic", 900, 958))
					{
						((iL)cred).Y = 0;
					}
					else if (StringEqualsProxy.Q<string, string>((string)auth, "digest", 504, 450))
					{
						((iL)cred).Y = 1;
					}
					object requestAdapter = ((Zv)(object)this.L).O();
					(requestAdapter as nnH).y((iL)cred);
				}
			}
			base.Yz();
		}

		private string cym;

		public p x = new p();

		internal sealed class t
		{
			internal t()
			{
			}

			internal Sj T;

			internal Sj B;

			internal Sj x;
		}
	}
}

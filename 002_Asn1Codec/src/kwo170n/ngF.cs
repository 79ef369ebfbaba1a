/*
 * Sets credentials before the base Yz runs and collects copies of items. Under a lock on the
 * context n, it reads "user", "password" and "auth" values named with the prefix C. It fills an iL
 * with user, password and cyf, and picks scheme 0, 1 or 4 for basic, digest or ntlm, compared
 * after Http2ConnectionState.T. It hands the credential to the adapter from L.O(). kx copies each
 * callback item into a new item from L.IM() and adds it to r.
 */
using System.Collections;
using System.Web;
namespace kwo170n
{
	internal sealed class ngF : ngk
	{
		public override void Yz()
		{
			object obj = this.n;
			lock (obj)
			{
				string username = (string)this.n.Rx(TwoPartConcatProxy.B<string, string>(this.C, "user", '\u008F', 159));
				object password = this.n.Rx(TwoPartConcatProxy.B<string, string>(this.C, "password", '˼', 748));
				object auth = this.n.Rx(TwoPartConcatProxy.B<string, string>(this.C, "auth", 'ʽ', 685));
				// All three values are needed. A missing value, or an auth value that is not a
				// string, skips the credential step entirely, while base.Yz still runs.
				if (username != null && password != null && auth is string)
				{
					object cred = new iL();
					((iL)cred).P = username;
					((iL)cred).t = (string)password;
					((iL)cred).x = this.cyf;
					if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>((string)auth, 985, 'Ͼ'), "basic", 716, 758))
					{
						((iL)cred).Y = 0;
					}
					else if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>((string)auth, 53, '\u0012'), "digest", 997, 991))
					{
						((iL)cred).Y = 1;
					}
					else if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>((string)auth, 249, 'Þ'), "ntlm", 395, 433))
					{
						((iL)cred).Y = 4;
					}
					object requestAdapter = ((Zv)(object)this.L).O();
					(requestAdapter as nnH).y((iL)cred);
				}
			}
			base.Yz();
		}

		public override void kx(IScriptItem b)
		{
			object obj = this.L.IM();
			((IScriptItem)obj).YW(b);
			ListAddProxy.R<object, ArrayList>(this.r, (IScriptItem)obj, 264, 363);
		}

		public string C;

		public nF r = new nF();
	}
}

/*
 * Holds firewall connection settings: host, password, port, type, user, an authorization text
 * derived from user and password, an auto-detect flag and two further strings. Type and user live
 * in the base fields g and m, and the rest in the settings value and in private fields. Most
 * setters throw code 211 once Z(true) has marked the object connected, but Q, r(string), C and Z
 * do not check. Setting the user or the password recomputes the authorization and overwrites any
 * value set with K.
 */
using System;
using TextByteUtil = MelmeTro.ReadData.StreamReadHeaders;
using aR = MelmeTro.AppOps.UpdateDirectory;
using MelmeTro;

namespace kwo170n
{
	internal sealed class RLg : RdE
	{
		private bool connected;

		private string host;

		private string password;

		private bool enabled;

        private nQv.ach settings;


		public RLg() : base()
		{
			this.connected = false;
			this.settings.v = "";
			this.host = "";
			this.password = "";
			this.settings.n = 0;
			base.g = 0;
			base.m = "";
			this.settings.W = false;
			this.settings.g = "";
			this.settings.S = "";
			this.enabled = true;
		}

		public RLg(string firewallHost, string firewallPassword, int port, int type, string user) : base()
		{
			this.connected = false;
			this.settings.v = "";
			this.host = "";
			this.password = "";
			this.settings.n = 0;
			base.g = 0;
			base.m = "";
			this.settings.W = false;
			this.settings.g = "";
			this.settings.S = "";
			this.enabled = true;
			// Port is applied before type, so an explicit nonzero port survives, while port 0 lets
			// v pick a default. User comes last, so the final authorization covers both user and
			// password.
			this.u(firewallHost);
			this.X(firewallPassword);
			this.S(port);
			this.v(type);
			this.g(user);
		}

		public string r()
		{
			return (string)(this.settings.v);
		}

		public string D()
		{
			return (string)this.host;
		}

		public string B()
		{
			return (string)(this.password);
		}

		public int y()
		{
			return this.settings.n;
		}

		public int m()
		{
			return base.g;
		}

		public string C()
		{
			object result = base.m;
			return result as string;
		}

		public bool g()
		{
			return this.connected;
		}

		public bool S()
		{
			return this.settings.W;
		}

		public string J()
		{
			object result = this.settings.g;
			return result as string;
		}

		public string f()
		{
			object result = this.settings.S;
			return result as string;
		}

		public void K(string value)
		{
			bool flag = this.connected;
			if (flag)
			{
				throw new CodedException(211, "Cannot change Firewall Authorization while connected.");
			}
			this.settings.v = ((value != null) ? value : "");
		}

		public void u(string value)
		{
			bool flag = this.connected;
			if (flag)
			{
				throw new CodedException(211, "Cannot change Firewall Host while connected.");
			}
			this.host = ((value != null) ? value : "");
		}

		public void X(string value)
		{
			bool flag = this.connected;
			if (flag)
			{
				throw new CodedException(211, "Cannot change Firewall Password while connected.");
			}
			this.password = ((value != null) ? value : "");
			this.UpdateAuthorization();
		}

		public void S(int value)
		{
			bool flag = this.connected;
			if (flag)
			{
				throw new CodedException(211, "Cannot change Firewall Port while connected.");
			}
			this.settings.n = value;
		}

		public void v(int value)
		{
			bool flag = this.connected;
			if (flag)
			{
				throw new CodedException(211, "Cannot change Firewall Type while connected.");
			}
			base.g = value;
			// A default port is filled in only when the port is still 0 and the type is nonzero:
			// type 1 gives 80 and any other nonzero type gives 1080. For example, type 2 with port
			// 0 yields 1080, while port 8080 stays unchanged.
			flag = (this.settings.n != 0 || value == 0);
			if (!flag)
			{
				this.settings.n = ((value == 1) ? 80 : 1080);
			}
		}

		public void g(string value)
		{
			bool flag = this.connected;
			if (flag)
			{
				throw new CodedException(211, "Cannot change Firewall User while connected.");
			}
			base.m = ((value != null) ? value : "");
			this.UpdateAuthorization();
		}

		public void w(bool value)
		{
			bool flag = this.connected;
			if (flag)
			{
				throw new CodedException(211, "Cannot change Firewall AutoDetect while connected.");
			}
			this.settings.W = value;
		}

		public void Q(string value)
		{
			this.settings.g = value;
		}

		public void r(string value)
		{
			this.settings.S = value;
		}

		private void UpdateAuthorization()
		{
			// When aR.h gives 0 for both user and password, the authorization is cleared.
			// Otherwise "user:password" is turned into bytes by TextByteUtil.HP and run through an
			// Rpi set up with uA 1 and vY(65535). The output of P() then becomes the authorization
			// text.
			bool flag = aR.h<string>(base.m, '\u030A', '\u036F') == 0 && aR.h<string>(this.password, '\u0196', '\u01F3') == 0;
			if (flag)
			{
				this.settings.v = "";
			}
			else
			{
				RdS encoder = new Rpi(null, new object());
				((Rpi)encoder).uA = 1;
				((Rpi)encoder).vY(65535);
				((Rpi)encoder).u(TextByteUtil.HP(RvB.J<string, string, string>(base.m, ":", this.password, '\u02A2', 660)));
				// A CodedException from vu(2) is ignored, and P() is still read.
				try
				{
					((Rpi)encoder).vu(2);
				}
				catch (CodedException)
				{
				}
				this.settings.v = Asn1Codec.PemEncodingHelper.DecodeAsciiText(((Rpi)encoder).P());
			}
		}

		public bool P()
		{
			bool value = this.enabled;
			return value;
		}

		public void C(bool value)
		{
			this.enabled = value;
		}

		public void Z(bool value)
		{
			this.connected = value;
		}
	}
}

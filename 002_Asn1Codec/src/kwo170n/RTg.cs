using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
namespace kwo170n
{
	internal sealed class RTg : Rdp
	{
		public RTg(object owner, object context) : base(owner, context)
		{
			RQL events;
			this.settings.o = null;
			this.autoAuthorizationUrl = true;
			base.tt = 0;
			this.settings.e = new ObjectVector();
			this.webServer = null;
			this.dispatcher = null;
			this.reuseWebServer = true;
			base.tM = 0;
			this.settings.V = "localhost";
			base.tx = 0;
			base.tP = 5;
			this.settings.n = 1000;
			this.browserResponseTimeout = 0;
			this.settings.m = (long)0;
			this.interrupted = false;
			this.settings.x = 0;
			this.tokenInfoUrl = "";
			this.settings.C = new ObjectVector();
			this.settings.g = new ObjectVector();
			this.webServerUseSsl = false;
			this.webServerCertStoreType = 0;
			this.webServerCertStore = "";
			this.settings.S = "";
			this.settings.J = "*";
			this.settings.f = 0;
			this.settings.A = "";
			this.jwtCertStorePassword = "";
			this.settings.Q = "*";
			this.settings.P = "";
			this.settings.l = "";
			this.jwtAudience = "";
			this.jwtAlgorithm = "";
			this.jwtValidityTime = 3600;
			this.jwtKeyJson = "";
			this.settings.K = new Fpv();
			this.formVarValues = new Fpv();
			this.glf = "";
			this.settings.Z = "";
			this.office365Endpoint = "";
			if (!(owner is RQL))
			{
				events = null;
			}
			else
			{
				events = (RQL) owner;
			}
			this.settings.o = events;
			this.webServer = new RTd(this, context);
			this.dispatcher = new RTS(this, context);
			this.settings.y = new Rpg(this, context);
			this.settings.t = "<html><body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body></html>";
			this.failedResponse = "<html><body><h3 style='color:red;margin:30px'>OAuth Get Authorization Failed!</h3></body></html>";
			this.pJ(1);
			this.Reset();
		}
		public string K()
		{
			object value = this.settings.W;
			return (string) value;
		}
		public void T(string token)
		{
			this.settings.W = token;
		}
		public string m()
		{
			string value = this.settings.r;
			return value;
		}
		public void B(string code)
		{
			this.settings.r = code;
		}
		public string f()
		{
			return this.scope;
		}
		public void L(string scope)
		{
			this.scope = scope;
		}
		public string C()
		{
			return this.settings.D;
		}
		public void u(string clientId)
		{
			this.settings.D = clientId;
		}
		public int S()
		{
			return base.tt;
		}
		public void v(int profile)
		{
			base.tt = profile;
		}
		public string v()
		{
			string value = this.clientSecret;
			return value;
		}
		public void J(string secret)
		{
			this.clientSecret = secret;
		}
		public ObjectVector O()
		{
			return this.settings.e;
		}
		public string L()
		{
			string value = this.settings.I;
			return value;
		}
		public void N(string refreshToken)
		{
			this.settings.I = refreshToken;
		}
		public string i()
		{
			return this.settings.U;
		}
		public void C(string returnUrl)
		{
			this.settings.U = returnUrl;
		}
		public string g()
		{
			string value = this.settings.B;
			return value;
		}
		public void O(string url)
		{
			this.settings.B = url;
		}
		public string B()
		{
			string value = this.serverTokenUrl;
			return value;
		}
		public void K(string url)
		{
			this.serverTokenUrl = url;
		}
		public void g(string tokenType)
		{
			tokenType = Http2ConnectionState.T(tokenType, 617, 'Ɏ');
			if (StringEqualsProxy.Q(tokenType, "bearer", 650, 688))
			{
				this.tx = 0;
				return;
			}
			if (StringEqualsProxy.Q(tokenType, "mac", 185, 131))
			{
				this.tx = 1;
			}
		}
		public string u()
		{
			object name;
			if (this.tx == 0)
			{
				name = "Bearer";
			}
			else if (this.tx == 1)
			{
				name = "MAC";
			}
			else
			{
				name = "Unknown";
			}
			return (string) name;
		}
		public int D()
		{
			return this.settings.n;
		}
		private void SetExpiresIn(string expiresIn)
		{
			if (!RTg.IsEmpty(expiresIn))
			{
				this.settings.n = yy(expiresIn);
			}
		}
		public string J()
		{
			return this.jwtKeyJson;
		}
		public void r(string keyJson)
		{
			this.jwtKeyJson = keyJson;
			RiX reader = null;
			try
			{
				try
				{
					RMM file = new RMM(keyJson);
					if (file.i())
					{
						reader = new RiX(file);
						byte[] array = new byte[reader.bh()];
						reader.cY(array, 0, array.Length);
						keyJson = TextByteUtil.Hu(array);
					}
					Rpg json = new Rpg(null, new object());
					json.y(true);
					json.a(true);
					json.yt(keyJson);
					string privateKey = RTg.ReadJsonValue(json, "/json/private_key");
					if (aR.h(privateKey, 'Ȅ', 'ɡ') > 0)
					{
						this.settings.A = privateKey;
						this.settings.f = 7;
						this.jwtCertStorePassword = "";
						this.settings.Q = "*";
					}
					string clientEmail = RTg.ReadJsonValue(json, "/json/client_email");
					if (aR.h(clientEmail, '&', 'C') > 0)
					{
						this.settings.l = clientEmail;
					}
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.bF();
					}
					catch (Exception)
					{
					}
				}
			}
		}
		private void Reset()
		{
			this.settings.W = "";
			this.settings.r = "";
			this.scope = "";
			this.settings.h = "";
			this.autoAuthorizationUrl = true;
			RXH.a<ArrayList>(this.settings.e, 431, 467);
			this.settings.I = "";
			this.settings.U = "";
			this.interrupted = false;
			this.browserResponseTimeout = 0;
			this.settings.m = (long)0;
			RXH.a<ArrayList>(this.settings.C, 987, 935);
			RXH.a<ArrayList>(this.settings.g, 569, 581);
			this.tokenInfoUrl = "https://www.googleapis.com/oauth2/v1/tokeninfo";
			this.settings.A = "";
			this.settings.f = 0;
			this.jwtCertStorePassword = "";
			this.settings.Q = "*";
			this.settings.P = "";
			this.settings.l = "";
			this.jwtAudience = "";
			this.jwtValidityTime = 3600;
			this.jwtAlgorithm = "RS256";
			this.jwtAssertion = "";
			this.settings.K.C();
			this.formVarValues.C();
			this.glf = "";
			this.settings.Z = "";
			this.office365Endpoint = "";
			this.settings.x = 0;
		}
		private bool IsGrantType(int grantType)
		{
			return grantType == this.settings.x && (base.tt == 0 || base.tt == 3);
		}
		private static bool IsEmpty(string value)
		{
			return value == null || aR.h(value, 'ˆ', 'ʣ') <= 0;
		}
		private static bool EqualsIgnoreCase(string first, string second)
		{
			if (!RTg.IsEmpty(first) && !RTg.IsEmpty(second))
			{
				return nXC.f<string, CultureInfo>(first, nMw.f('ȷ', 554), 474, 'ǉ').Equals(second.ToLower(nMw.f('ε', 936)));
			}
			return false;
		}
		private string GetResponseParam(string name)
		{
			int index = this.FindParam(name, false);
			string result;
			if (index < 0)
			{
				result = "";
			}
			else
			{
				RTv param = (RTv) this.settings.e.r(index);
				result = param.B();
			}
			return result;
		}
		private int FindParam(string name, bool request)
		{
			name = Http2ConnectionState.T(name, 233, 'Î');
			for (int index = 0; index < this.settings.e.v(); index++)
			{
				RTv param = (RTv) this.settings.e.r(index);
				if (param.L() == request && StringEqualsProxy.Q(param.T(), name, 317, 263))
				{
					return index;
				}
			}
			return -1;
		}
		private void AddParamIfMissing(string name, string value)
		{
			if (this.FindParam(name, true) < 0 && !RTg.IsEmpty(value))
			{
				ListAddProxy.R<object, ArrayList>(this.settings.e, new RTv(name, value), 600, 571);
			}
		}
		private static string GetBrowserLauncher()
		{
			string result;
			if (MelmeTro.OdataOps.DeleteTable.t("win", "win", 351, 277) >= 0)
			{
				result = "cmd.exe /C start";
			}
			else
			{
				if (MelmeTro.OdataOps.DeleteTable.t("win", "mac", 1011, 953) >= 0)
				{
					result = "open";
				}
				else
				{
					result = "xdg-open";
				}
			}
			return result;
		}
		private static void LaunchBrowser(string command, string url)
		{
			try
			{
				if (MelmeTro.OdataOps.DeleteTable.t("win", "win", 718, 644) >= 0)
				{
					if (url != null)
					{
						url = url.Replace("^", "^^").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
					}
					url = jO.G(url, "&", "^&", 280, 'ć');
				}
				command = RvB.J(command, " ", url, '˼', 714);
				url = RjB.m(command, StringIndexOfProxy.V(command, ' ', ';', 118), 927, 940);
				command = command.Substring(0, StringIndexOfProxy.V(command, ' ', 'Π', 1005));
				Process.Start(command, url);
			}
			catch (IOException ex)
			{
				throw new CodedException(ex);
			}
		}
		private void Split(string text, string separator, Fpv parts)
		{
			Fpp tokenizer = new Fpp(text, separator, false);
			while (tokenizer.v())
			{
				parts.C(tokenizer.i());
			}
		}
		private void WaitSeconds(int seconds)
		{
			RdQ deadline = new RdQ().B(seconds);
			while (!this.interrupted && deadline.vt(RdQ.T()) > 0)
			{
				this.tK();
			}
		}
		private void RequestDeviceCode()
		{
			if (RTg.IsEmpty(this.settings.D))
			{
				throw new CodedException(803, "The ClientId property must be set before calling this method.");
			}
			if (RTg.IsEmpty(this.settings.B))
			{
				throw new CodedException(t, "The ServerAuthURL property must be set before calling this method.");
			}
			GrowableByteBuffer fpd = new GrowableByteBuffer();
			fpd.S("client_id=");
			fpd.Dc(this.settings.D);
			if (!RTg.IsEmpty(this.scope))
			{
				fpd.S("&scope=");
				fpd.Dc(this.scope);
			}
			this.PostTokenRequest(this.settings.B, fpd.i(), true);
			this.settings.r = this.GetResponseParam("device_code");
			this.SetExpiresIn(this.GetResponseParam("expires_in"));
			string interval = this.GetResponseParam("interval");
			if (!RTg.IsEmpty(interval))
			{
				base.tP = yy(interval);
			}
		}
		private void PollDeviceToken()
		{
			if (RTg.IsEmpty(this.settings.D))
			{
				throw new CodedException(803, "The ClientId property must be set before calling this method.");
			}
			if (RTg.IsEmpty(this.clientSecret))
			{
				throw new CodedException(x, "The ClientSecret property must be set before calling this method.");
			}
			if (RTg.IsEmpty(this.serverTokenUrl))
			{
				throw new CodedException(s, "The ServerTokenURL property must be set before calling this method.");
			}
			if (RTg.IsEmpty(this.settings.r))
			{
				throw new CodedException(809, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");
			}
			GrowableByteBuffer fpd = new GrowableByteBuffer();
			fpd.S("code=");
			fpd.Dc(this.settings.r);
			fpd.S("&client_id=");
			fpd.Dc(this.settings.D);
			fpd.S("&client_secret=");
			fpd.Dc(this.clientSecret);
			fpd.S("&grant_type=http://oauth.net/grant_type/device/1.0");
			string status = "authorization_pending";
			for (;;)
			{
				if (this.interrupted || this.settings.n <= 0 || !RTg.IsEmpty(this.settings.W) || !RTg.EqualsIgnoreCase(status, "authorization_pending"))
				{
					break;
				}
				this.WaitSeconds(base.tP);
				this.settings.n -= base.tP;
				this.PostTokenRequest(this.serverTokenUrl, fpd.i(), false);
				status = this.GetResponseParam("error");
			}
			if (!RTg.IsEmpty(status))
			{
				throw new CodedException(o, "Error: " + status);
			}
		}
		private void RequestToken(bool refresh)
		{
			if (base.tt != 5)
			{
				if (RTg.IsEmpty(this.settings.D))
				{
					throw new CodedException(803, "The ClientId property must be set before calling this method.");
				}
				if (RTg.IsEmpty(this.clientSecret))
				{
					throw new CodedException(x, "The ClientSecret property must be set before calling this method.");
				}
				if (!refresh && RTg.IsEmpty(this.settings.r))
				{
					throw new CodedException(809, "No AuthorizationCode specified.");
				}
			}
			if (RTg.IsEmpty(this.serverTokenUrl))
			{
				throw new CodedException(s, "The ServerTokenURL property must be set before calling this method.");
			}
			GrowableByteBuffer fpd = new GrowableByteBuffer();
			if (base.tt == 5)
			{
				fpd.S("grant_type=");
				fpd.Dc("urn:ietf:params:oauth:grant-type:jwt-bearer");
				fpd.S("&assertion=");
				fpd.Dc(this.jwtAssertion);
			}
			else
			{
				if (refresh)
				{
					fpd.S("refresh_token=");
					fpd.Dc(this.settings.I);
				}
				else
				{
					fpd.S("code=");
					fpd.Dc(this.settings.r);
					fpd.S("&redirect_uri=");
					fpd.Dc(this.settings.U);
				}
				fpd.S("&client_id=");
				fpd.Dc(this.settings.D);
				fpd.S("&client_secret=");
				fpd.Dc(this.clientSecret);
				fpd.S("&grant_type=" + (refresh ? "refresh_token" : "authorization_code"));
			}
			if (!RTg.IsEmpty(this.glf) && !RTg.IsEmpty(this.settings.Z) && RTg.IsEmpty(this.GetResource()))
			{
				this.SetResource("https://api.office.com/discovery/");
			}
			int num = 0;
			while (num < this.settings.K.r())
			{
				fpd.S("&");
				fpd.S(this.settings.K.w(num));
				fpd.S("=");
				fpd.Dc(this.formVarValues.w(num));
				num++;
			}
			this.PostTokenRequest(this.serverTokenUrl, fpd.i(), true);
			if (!refresh && !RTg.IsEmpty(this.settings.W) && !RTg.IsEmpty(this.glf) && !RTg.IsEmpty(this.settings.Z))
			{
				this.DiscoverOffice365Service();
			}
		}
		private void DiscoverOffice365Service()
		{
			CodedException error = null;
			string savedAuthorization = this.Kx();
			string resourceId = null;
			try
			{
				base.g();
				this.Yf("Bearer " + TextByteUtil.N(3, this.settings.W));
				this.bs("https://api.office.com/discovery/v2.0/me/services");
				this.bq(1);
			}
			catch (CodedException ex)
			{
				error = ex;
			}
			finally
			{
				this.Yf(savedAuthorization);
			}
			string response = gfz.K(this.EI());
			if (error != null && RTg.IsEmpty(response))
			{
				throw error;
			}
			response = SE.V(response, 333, 381);
			if (Fwa.K(response, "{", 'Ȃ', 577))
			{
				this.settings.y.i();
				this.settings.y.y(true);
				this.settings.y.a(true);
				this.settings.y.yt(response);
				string valuePath = "/json/value";
				if (this.settings.y.ys(valuePath))
				{
					this.settings.y.yP(valuePath);
					int count = this.settings.y.iC();
					for (int index = 1; index <= count; index++)
					{
						string entryPath = SystemCertificateStore.B(new object[]
						{
							valuePath,
							"/[",
							index,
							"]"
						}, 'Ą', 288) as string;
						this.settings.y.yP(entryPath);
						string capability = this.GetJsonValue("capability");
						string apiVersion = this.GetJsonValue("serviceApiVersion");
						if (TextByteUtil.Be(capability, this.glf) && TextByteUtil.Be(apiVersion, this.settings.Z))
						{
							this.office365Endpoint = this.GetJsonValue("serviceEndpointUri");
							resourceId = this.GetJsonValue("serviceResourceId");
							break;
						}
					}
				}
			}
			else
			{
				throw new CodedException(o, TwoPartConcatProxy.B("Unexpected response: ", response, 'ʟ', 655));
			}
			if (error != null)
			{
				throw error;
			}
			if (!RTg.IsEmpty(resourceId))
			{
				this.SetResource(resourceId);
				this.RequestToken(true);
				return;
			}
			throw new CodedException(V, "An Office 365 service matching the specified capability and API version could not be found.");
		}
		private string GetJsonValue(string name)
		{
			object result = "";
			if (this.settings.y.ys(name))
			{
				this.settings.y.yP(name);
				result = this.settings.y.iE();
				this.settings.y.yP("..");
			}
			return (string) result;
		}
		private void PostTokenRequest(string url, string body, bool checkError)
		{
			CodedException error = null;
			try
			{
				this.bc(TextByteUtil.HW(body));
				this.bz("application/x-www-form-urlencoded");
				this.bs(url);
				this.bq(2);
			}
			catch (CodedException ex)
			{
				error = ex;
			}
			string response = gfz.K(this.EI());
			if (error != null && RTg.IsEmpty(response))
			{
				throw error;
			}
			RXH.a<ArrayList>(this.settings.e, 599, 555);
			response = SE.V(response, 348, 364);
			if (Fwa.K(response, "{", 'ɼ', 575))
			{
				this.settings.y.i();
				this.settings.y.y(true);
				this.settings.y.a(true);
				this.settings.y.yt(response);
				this.settings.y.yP("/");
				RpR node = this.settings.y.currentJsonNode.m() as RpR;
				while (node != null)
				{
					ListAddProxy.R<object, ArrayList>(this.settings.e, new RTv(node.u(), node.D(), false), 743, 644);
					node = node.Q() as RpR;
				}
			}
			else
			{
				throw new CodedException(o, TwoPartConcatProxy.B("Unexpected response: ", response, '¾', 174));
			}
			for (int index = 0; index < this.settings.e.v(); index++)
			{
				RTv param = (RTv) this.settings.e.r(index);
				if (!param.L())
				{
					string name = Http2ConnectionState.T(param.T(), 948, 'Γ');
					if (StringEqualsProxy.Q(name, "access_token", 1014, 972))
					{
						this.T(param.B());
					}
					else if (StringEqualsProxy.Q(name, "refresh_token", 502, 460))
					{
						this.N(param.B());
					}
					else if (StringEqualsProxy.Q(name, "token_type", 923, 929))
					{
						this.g(param.B());
					}
					else if (StringEqualsProxy.Q(name, "expires_in", 939, 913))
					{
						this.SetExpiresIn(param.B());
					}
				}
			}
			if (error != null)
			{
				throw error;
			}
			if (checkError)
			{
				string message = this.GetResponseParam("error");
				if (!RTg.IsEmpty(message))
				{
					throw new CodedException(o, "Error: " + message);
				}
			}
		}
		private void AuthorizeApplication()
		{
			if (!RTg.IsEmpty(this.settings.W))
			{
				return;
			}
			if (RTg.IsEmpty(this.settings.r))
			{
				if (RTg.IsEmpty(this.settings.U))
				{
					if (!((RLL) this.webServer).P())
					{
						this.xZ();
					}
					object[] parts = new object[5];
					parts[0] = (this.webServerUseSsl ? "https" : "http");
					parts[1] = "://";
					parts[2] = this.settings.V;
					parts[3] = ":";
					parts[4] = this.webServer.bq();
					this.settings.U = SystemCertificateStore.B(parts, 'ű', 341) as string;
				}
				if (this.autoAuthorizationUrl)
				{
					this.settings.h = this.xw();
				}
				this.autoAuthorizationUrl = true;
				string[] command = new string[]
				{
					RTg.GetBrowserLauncher()
				};
				if (base.tt == 3)
				{
					command[0] = "";
				}
				string[] url = new string[]
				{
					this.settings.h
				};
				this.J(url, command);
				this.settings.h = url[0];
				if (!RTg.IsEmpty(command[0]))
				{
					RTg.LaunchBrowser(command[0], this.settings.h);
				}
				if (((RLL) this.webServer).P())
				{
					this.webServer.f(true);
					if (this.browserResponseTimeout > 0)
					{
						this.settings.m = RMO.v() + (long) (this.browserResponseTimeout * ggj);
					}
					while (((RLL) this.webServer).P() && !this.interrupted)
					{
						this.tK();
						this.webServer.tK();
						if (this.interrupted)
						{
							this.webServer.f(false);
						}
						if (this.browserResponseTimeout > 0 && RMO.v() > this.settings.m)
						{
							this.webServer.f(false);
							this.qK();
							throw new CodedException(201, "Timeout.");
						}
					}
					if (!this.reuseWebServer)
					{
						this.qK();
					}
				}
				else
				{
					throw new CodedException(809, "The AuthorizationCode property must be set before calling this method.");
				}
			}
			this.RequestToken(false);
		}
		private void AuthorizeWebServer()
		{
			if (!RTg.IsEmpty(this.settings.W))
			{
				return;
			}
			if (RTg.IsEmpty(this.settings.r))
			{
				if (this.autoAuthorizationUrl)
				{
					this.settings.h = this.xw();
				}
				this.autoAuthorizationUrl = true;
				throw new CodedException(809, "The AuthorizationCode property must be set before calling this method.");
			}
			this.RequestToken(false);
		}
		private void AuthorizeJwt()
		{
			if (!RTg.IsEmpty(this.settings.W))
			{
				return;
			}
			this.jwtAssertion = "";
			Riw json = new Riw();
			RTg.BeginJson(json);
			RTg.AppendJsonField("typ", "JWT", json);
			RTg.AppendJsonField("alg", this.jwtAlgorithm, json);
			RTg.EndJson(json);
			this.jwtAssertion = TextByteUtil.N(14, json.B());
			long now = RdQ.T().P() / 1000L;
			json = new Riw();
			RTg.BeginJson(json);
			RTg.AppendJsonField("iss", this.settings.l, json);
			RTg.AppendJsonField("scope", this.scope, json);
			RTg.AppendJsonField("aud", this.jwtAudience, json);
			RTg.AppendJsonField("iat", now, json);
			RTg.AppendJsonField("exp", now + this.jwtValidityTime, json);
			RTg.AppendJsonField("sub", this.settings.P, json);
			RTg.EndJson(json);
			this.jwtAssertion = RvB.J(this.jwtAssertion, ".", TextByteUtil.N(14, json.B()), 'Ñ', 231);
			if (!RTg.IsEmpty(this.jwtAlgorithm) && TextByteUtil.Be(this.jwtAlgorithm, "RS256"))
			{
				this.jwtAssertion = RvB.J(this.jwtAssertion, ".", TextByteUtil.Hu(TextByteUtil.K(14, RTg.SignJwt(this.jwtAssertion, this.settings.f, this.settings.A, this.jwtCertStorePassword, this.settings.Q))), '˧', 721);
				this.RequestToken(false);
				return;
			}
			throw new CodedException(814, "Invalid JWT signature algorithm.");
		}
		private void AuthorizeImplicit()
		{
			if (!RTg.IsEmpty(this.settings.W))
			{
				return;
			}
			if (RTg.IsEmpty(this.settings.U))
			{
				if (!((RLL) this.webServer).P())
				{
					this.xZ();
				}
				object[] parts = new object[5];
				parts[0] = (this.webServerUseSsl ? "https" : "http");
				parts[1] = "://";
				parts[2] = this.settings.V;
				parts[3] = ":";
				parts[4] = this.webServer.bq();
				this.settings.U = (SystemCertificateStore.B(parts, '˩', 717) as string);
			}
			if (this.autoAuthorizationUrl)
			{
				this.settings.h = this.xw();
			}
			this.autoAuthorizationUrl = true;
			string[] command = new string[]
			{
				RTg.GetBrowserLauncher()
			};
			if (base.tt == 3)
			{
				command[0] = "";
			}
			string[] url = new string[]
			{
				this.settings.h
			};
			this.J(url, command);
			this.settings.h = url[0];
			if (!RTg.IsEmpty(command[0]))
			{
				RTg.LaunchBrowser(command[0], this.settings.h);
			}
			if (((RLL) this.webServer).P())
			{
				this.webServer.f(true);
				if (this.browserResponseTimeout > 0)
				{
					this.settings.m = RMO.v() + (long) (this.browserResponseTimeout * ggj);
				}
				while (((RLL) this.webServer).P() && !this.interrupted)
				{
					this.tK();
					this.webServer.tK();
					if (this.interrupted)
					{
						this.webServer.f(false);
					}
					if (this.browserResponseTimeout > 0 && RMO.v() > this.settings.m)
					{
						this.webServer.f(false);
						this.qK();
						throw new CodedException(201, "Timeout.");
					}
				}
				if (!this.reuseWebServer)
				{
					this.qK();
				}
			}
		}
		private void AuthorizePassword()
		{
			GrowableByteBuffer fpd = new GrowableByteBuffer();
			fpd.S("grant_type=password");
			fpd.S("&username=");
			fpd.Dc(this.settings.D);
			fpd.S("&password=");
			fpd.Dc(this.clientSecret);
			if (aR.h(this.scope, '̳', '͖') > 0)
			{
				fpd.S("&scope=");
				fpd.Dc(this.scope);
			}
			int num = 0;
			while (num < this.settings.K.r())
			{
				fpd.S("&");
				fpd.S(this.settings.K.w(num));
				fpd.S("=");
				fpd.Dc(this.formVarValues.w(num));
				num++;
			}
			try
			{
				this.Ym(this.settings.D);
				this.Yi(this.clientSecret);
				this.PostTokenRequest(this.serverTokenUrl, fpd.i(), true);
			}
			finally
			{
				this.Ym("");
				this.Yi("");
			}
		}
		private void AuthorizeClientCredentials()
		{
			GrowableByteBuffer fpd = new GrowableByteBuffer();
			fpd.S("grant_type=client_credentials");
			if (aR.h(this.scope, 'ͣ', '̆') > 0)
			{
				fpd.S("&scope=");
				fpd.Dc(this.scope);
			}
			int num = 0;
			while (num < this.settings.K.r())
			{
				fpd.S("&");
				fpd.S(this.settings.K.w(num));
				fpd.S("=");
				fpd.Dc(this.formVarValues.w(num));
				num++;
			}
			try
			{
				this.Ym(this.settings.D);
				this.Yi(this.clientSecret);
				this.PostTokenRequest(this.serverTokenUrl, fpd.i(), true);
			}
			finally
			{
				this.Ym("");
				this.Yi("");
			}
		}
		private static byte[] SignJwt(string data, int certStoreType, string certStore, string certStorePassword, string certSubject)
		{
			object result = null;
			try
			{
				result = EZd.P(RSv.K(new RSS(certStoreType, certStore, certStorePassword, certSubject)), TextByteUtil.HW(data), "sha256");
			}
			catch (Exception ex)
			{
				throw new CodedException(ex, 815, "The JWT signature operation failed: " + CodedException.P(ex));
			}
			return (byte[]) result;
		}
		private static void AppendJsonField(string name, object value, Riw json)
		{
			if (value != null && (!(value is string) || !EwT.t(value, "", 198, 251)))
			{
				json.Fz("\"").Fz(name).Fz("\":");
				if (value is string)
				{
					json.Fz("\"");
				}
				json.Fz(RTg.EscapeJson((value != null) ? nXk.Y(value, 74, '\a') : ""));
				if (value is string)
				{
					json.Fz("\"");
				}
				json.Fz(",");
			}
		}
		private static void BeginJson(Riw json)
		{
			json.Fz("{");
		}
		private static void EndJson(Riw json)
		{
			if (json.k_ > 0 && json[json.k_ - 1] == ',')
			{
				json.O(json.k_ - 1);
			}
			json.Fz("}");
		}
		private static string EscapeJson(string text)
		{
			object result = "";
			for (int index = 0; index < text.Length; index++)
			{
				char ch = RBg.m(text, index, '^', 'R');
				if (ch == '"')
				{
					result = TwoPartConcatProxy.B((string) result, "\\\"", 'ˈ', 728);
				}
				else if (ch == '\n')
				{
					result = TwoPartConcatProxy.B((string) result, "\\n", 'ƥ', 437);
				}
				else if (ch == '\r')
				{
					result = TwoPartConcatProxy.B((string) result, "\\r", 'ˢ', 754);
				}
				else if (ch == '\t')
				{
					result = TwoPartConcatProxy.B((string) result, "\\t", '\'', 55);
				}
				else if (ch == '\b')
				{
					result = TwoPartConcatProxy.B((string) result, "\\b", 's', 99);
				}
				else if (ch == '\f')
				{
					result = TwoPartConcatProxy.B((string) result, "\\f", 'ʿ', 687);
				}
				else if (ch == '/')
				{
					result = TwoPartConcatProxy.B((string) result, "\\/", '˹', 745);
				}
				else if (ch == '\\')
				{
					result = TwoPartConcatProxy.B((string) result, "\\\\", 'Û', 203);
				}
				else
				{
					result = (string) result + ch;
				}
			}
			return (string) result;
		}
		private static string ReadJsonValue(Rpg json, string path)
		{
			string value;
			try
			{
				if (json.ys(path))
				{
					json.yP(path);
					value = json.iE();
				}
				else
				{
					value = "";
				}
			}
			catch (Exception)
			{
				value = "";
			}
			return value;
		}
		private string GetJwtAlgorithm()
		{
			object result;
			if (RTg.EqualsIgnoreCase(this.jwtAlgorithm, "RS256"))
			{
				result = "RSA-SHA256";
			}
			else
			{
				result = this.jwtAlgorithm;
			}
			return (string) result;
		}
		private void SetJwtAlgorithm(string algorithm)
		{
			if (RTg.EqualsIgnoreCase(algorithm, "RSA-SHA256"))
			{
				this.jwtAlgorithm = "RS256";
				return;
			}
			this.jwtAlgorithm = algorithm;
		}
		private void AuthorizeDevice()
		{
			if (!RTg.IsEmpty(this.settings.W))
			{
				return;
			}
			if (RTg.IsEmpty(this.settings.r))
			{
				this.settings.h = this.xw();
				throw new CodedException(809, "DeviceUserCode must be set before calling this method.");
			}
			this.PollDeviceToken();
		}
		private void AuthorizeBrowser()
		{
			if (!RTg.IsEmpty(this.settings.W))
			{
				return;
			}
			if (RTg.IsEmpty(this.settings.r))
			{
				if (this.autoAuthorizationUrl)
				{
					this.settings.h = this.xw();
				}
				this.autoAuthorizationUrl = true;
			}
			throw new CodedException(809, "GetAuthorization is not supported when ClientProfile is set to cfBrowser.");
		}
		private void SetResource(string resource)
		{
			int num = this.settings.K.D("resource");
			if (num > -1)
			{
				this.formVarValues.D(num, resource);
				return;
			}
			this.settings.K.C("resource");
			this.formVarValues.C(resource);
		}
		private string GetResource()
		{
			int num = this.settings.K.D("resource");
			object result;
			if (num > -1)
			{
				result = this.formVarValues.w(num);
			}
			else
			{
				result = "";
			}
			return (string) result;
		}
		public void N(string name, string value)
		{
			name = Http2ConnectionState.T(name, 353, 'ņ');
			int num = this.FindParam(name, true);
			if (num >= 0)
			{
				((RTv) this.settings.e.r(num)).E(value);
				return;
			}
			this.settings.e.Add(new RTv(Http2ConnectionState.T(name, 376, 'ş'), value));
		}
		public string xJ()
		{
			this.interrupted = false;
			if (RTg.IsEmpty(this.settings.I))
			{
				switch (base.tt)
				{
				case 0:
				case 3:
					switch (this.settings.x)
					{
					case 0:
						this.AuthorizeApplication();
						break;
					case 1:
						this.AuthorizeImplicit();
						break;
					case 2:
						this.AuthorizePassword();
						break;
					case 3:
						this.AuthorizeClientCredentials();
						break;
					default:
						this.AuthorizeApplication();
						break;
					}
					break;
				case 1:
					this.AuthorizeWebServer();
					break;
				case 2:
					this.AuthorizeDevice();
					break;
				case 4:
					this.AuthorizeBrowser();
					break;
				case 5:
					this.AuthorizeJwt();
					break;
				}
			}
			else
			{
				this.RequestToken(true);
			}
			if (RTg.IsEmpty(this.settings.W))
			{
				throw new CodedException(j, "The server did not return an access token.");
			}
			if (this.tx != 0)
			{
				throw new CodedException(806, "Unsupported token type. Only the Bearer token type is allowed.");
			}
			return "Bearer " + TextByteUtil.N(3, this.settings.W);
		}
		public string xw()
		{
			if (RTg.IsEmpty(this.settings.B))
			{
				throw new CodedException(t, "The ServerAuthURL property must be set before calling this method.");
			}
			if (RTg.IsEmpty(this.settings.D))
			{
				throw new CodedException(803, "The ClientId property must be set before calling this method.");
			}
			if (base.tt == 2)
			{
				this.RequestDeviceCode();
				return this.GetResponseParam("verification_url");
			}
			GrowableByteBuffer fpd = new GrowableByteBuffer();
			fpd.m(this.settings.B);
			if (MelmeTro.OdataOps.DeleteTable.t(this.settings.B, "?", 467, 409) >= 0)
			{
				fpd.SD('&');
			}
			else
			{
				fpd.SD('?');
			}
			this.AddParamIfMissing("client_id", this.settings.D);
			if (base.tt != 4 && !this.IsGrantType(1))
			{
				this.AddParamIfMissing("response_type", "code");
			}
			else
			{
				this.AddParamIfMissing("response_type", "token");
			}
			this.AddParamIfMissing("redirect_uri", this.settings.U);
			this.AddParamIfMissing("scope", this.scope);
			for (int index = 0; index < this.settings.e.v(); index++)
			{
				RTv param = (RTv) this.settings.e.r(index);
				if (param.L())
				{
					fpd.Dc(param.T());
					fpd.SD('=');
					fpd.Dc(param.B());
					fpd.SD('&');
				}
			}
			fpd.SI(fpd.O() - 1);
			return fpd.i();
		}
		public void xZ()
		{
			this.webServer.f(this.settings.V, base.tM);
		}
		public void qK()
		{
			this.webServer.u();
		}
		public override void bp()
		{
			this.Reset();
			this.bc(ComponentCore.gfr);
			this.bq(4);
		}
		public override void bx()
		{
			this.interrupted = true;
			base.bx();
		}
		public void qm()
		{
			RXH.a<ArrayList>(this.settings.g, 281, 357);
			RXH.a<ArrayList>(this.settings.C, 19, 111);
			CodedException error = null;
			try
			{
				this.bc(ComponentCore.gfr);
				this.bs(this.tokenInfoUrl + "?access_token=" + this.K());
				this.bq(1);
			}
			catch (CodedException ex)
			{
				error = ex;
			}
			string response = gfz.K(this.EI());
			if (error != null && RTg.IsEmpty(response))
			{
				throw error;
			}
			string message = "";
			response = SE.V(response, 93, 109);
			if (Fwa.K(response, "{", 'Ķ', 373))
			{
				this.settings.y.i();
				this.settings.y.y(true);
				this.settings.y.a(true);
				this.settings.y.yt(response);
				this.settings.y.yP("/");
				RpR node = this.settings.y.currentJsonNode.m() as RpR;
				while (node != null)
				{
					string name = Http2ConnectionState.T(node.u(), 621, 'Ɋ');
					string value = node.D() as string;
					if (StringEqualsProxy.Q(name, "error", 143, 181))
					{
						message = value;
					}
					ListAddProxy.R<object, ArrayList>(this.settings.C, name, 708, 679);
					ListAddProxy.R<object, ArrayList>(this.settings.g, value, 380, 287);
					node = node.Q() as RpR;
				}
			}
			else
			{
				throw new CodedException(o, "Unexpected response: " + response);
			}
			if (error != null)
			{
				throw new CodedException(error.T(), message);
			}
		}
		public bool qf()
		{
			bool result = this.webServerUseSsl;
			return result;
		}
		public int qC()
		{
			int result = this.webServerCertStoreType;
			return result;
		}
		public string qS()
		{
			object result = this.webServerCertStore;
			return (string) result;
		}
		public string qv()
		{
			return this.settings.S;
		}
		public string qO()
		{
			return this.settings.J;
		}
		protected internal override string dx(RTZ property)
		{
			if (property.y("AuthorizationURL"))
			{
				if (!property.a())
				{
					return this.settings.h;
				}
				this.settings.h = property.C();
				this.autoAuthorizationUrl = RTg.IsEmpty(this.settings.h);
			}
			else if (property.y("WebServerPort"))
			{
				if (!property.a())
				{
					return ConcatProxy.K<object, object>("", base.tM, 'ǂ', 'ƽ') as string;
				}
				base.tM = property.yx();
			}
			else if (property.y("WebServerHost"))
			{
				if (!property.a())
				{
					return this.settings.V;
				}
				this.settings.V = property.C();
			}
			else if (property.y("ReUseWebServer"))
			{
				if (!property.a())
				{
					return ConcatProxy.K<object, object>("", this.reuseWebServer, '˩', 'ʖ') as string;
				}
				this.reuseWebServer = property.B();
			}
			else if (property.y("AuthorizationTokenType"))
			{
				if (!property.a())
				{
					return this.u();
				}
				this.g(property.C());
			}
			else if (property.y("WebServerResponse"))
			{
				if (!property.a())
				{
					return this.settings.t;
				}
				this.settings.t = property.C();
			}
			else if (property.y("WebServerFailedResponse"))
			{
				if (!property.a())
				{
					return this.failedResponse;
				}
				this.failedResponse = property.C();
			}
			else if (property.y("PollingInterval"))
			{
				if (!property.a())
				{
					return ConcatProxy.K<object, object>("", base.tP, 'ś', 'Ĥ') as string;
				}
				base.tP = property.yx();
			}
			else if (property.y("BrowserResponseTimeout"))
			{
				if (!property.a())
				{
					return ConcatProxy.K<object, object>("", this.browserResponseTimeout, 'Ŵ', 'ċ') as string;
				}
				this.browserResponseTimeout = property.yx();
			}
			else if (property.y("DeviceUserCode") && property.a())
			{
				return this.GetResponseParam("user_code");
			}
			else if (property.y("TokenInfoURL"))
			{
				if (!property.a())
				{
					return (this.tokenInfoUrl + "") as string;
				}
				this.tokenInfoUrl = property.m();
			}
			else if (property.y("ValidateToken"))
			{
				this.qm();
			}
			else if (property.y("TokenInfoFieldCount"))
			{
				if (!property.a())
				{
					return ConcatProxy.K<object, object>("", this.settings.C.v(), 'Î', '±') as string;
				}
			}
			else if (property.y("TokenInfoFieldName"))
			{
				if (!property.a())
				{
					return ConcatProxy.K<object, object>("", this.settings.C.r(property.y()), 'Ó', '¬') as string;
				}
			}
			else if (property.y("TokenInfoFieldValue"))
			{
				if (!property.a())
				{
					return ConcatProxy.K<object, object>("", this.settings.g.r(property.y()), '\x98', 'ç') as string;
				}
			}
			else if (property.y("WebServerUseSSL"))
			{
				if (!property.a())
				{
					return ConcatProxy.K<object, object>("", this.webServerUseSsl, 'Ȕ', 'ɫ') as string;
				}
				this.webServerUseSsl = property.B();
			}
			else if (property.y("WebServerSSLCertStoreType"))
			{
				if (!property.a())
				{
					return ConcatProxy.K<object, object>("", this.webServerCertStoreType, 'Ì', '³') as string;
				}
				this.webServerCertStoreType = property.yx();
			}
			else if (property.y("WebServerSSLCertStore"))
			{
				if (!property.a())
				{
					return this.webServerCertStore;
				}
				this.webServerCertStore = property.C();
			}
			else if (property.y("WebServerSSLCertStorePassword"))
			{
				if (!property.a())
				{
					return this.settings.S;
				}
				this.settings.S = property.C();
			}
			else if (property.y("WebServerSSLCertSubject"))
			{
				if (!property.a())
				{
					return this.settings.J;
				}
				this.settings.J = property.C();
			}
			else if (property.y("JWTCertStoreType"))
			{
				if (!property.a())
				{
					return ConcatProxy.K<object, object>("", this.settings.f, '·', 'È') as string;
				}
				this.settings.f = property.yx();
			}
			else if (property.y("JWTCertStore"))
			{
				if (!property.a())
				{
					return this.settings.A;
				}
				this.settings.A = property.C();
			}
			else if (property.y("JWTCertStorePassword"))
			{
				if (!property.a())
				{
					return this.jwtCertStorePassword;
				}
				this.jwtCertStorePassword = property.C();
			}
			else if (property.y("JWTCertSubject"))
			{
				if (!property.a())
				{
					return this.settings.Q;
				}
				this.settings.Q = property.C();
			}
			else if (property.y("JWTIssuer"))
			{
				if (!property.a())
				{
					return this.settings.l;
				}
				this.settings.l = property.C();
			}
			else if (property.y("JWTAudience"))
			{
				if (!property.a())
				{
					return this.jwtAudience;
				}
				this.jwtAudience = property.C();
			}
			else if (property.y("JWTSubject"))
			{
				if (!property.a())
				{
					return this.settings.P;
				}
				this.settings.P = property.C();
			}
			else if (property.y("JWTSignatureAlgorithm"))
			{
				if (!property.a())
				{
					return this.GetJwtAlgorithm();
				}
				this.SetJwtAlgorithm(property.C());
			}
			else if (property.y("JWTValidityTime"))
			{
				if (!property.a())
				{
					return ConcatProxy.K<object, object>("", this.jwtValidityTime, 'Ⱥ', 'Ʌ') as string;
				}
				this.jwtValidityTime = property.yx();
			}
			else if (property.y(""))
			{
				if (!property.a())
				{
					return this.J();
				}
				this.r(property.C());
			}
			else if (property.y("FormVarCount"))
			{
				if (!property.a())
				{
					return ConcatProxy.K<object, object>("", this.settings.K.r(), 'Â', '½') as string;
				}
				int num = property.yx();
				this.settings.K.u(num);
				this.formVarValues.u(num);
			}
			else if (property.y("FormVarValue"))
			{
				int num2 = property.y();
				if (num2 >= this.formVarValues.r())
				{
					return "";
				}
				if (!property.a())
				{
					return this.formVarValues.w(num2);
				}
				this.formVarValues.D(num2, property.C());
				return "";
			}
			else if (property.y("FormVarName"))
			{
				int num2 = property.y();
				if (num2 >= this.settings.K.r())
				{
					return "";
				}
				if (!property.a())
				{
					return this.settings.K.w(num2);
				}
				this.settings.K.D(num2, property.C());
				return "";
			}
			else if (property.y("Office365Resource"))
			{
				if (!property.a())
				{
					return this.GetResource();
				}
				this.SetResource(property.C());
				return "";
			}
			else if (property.y("Office365ServiceCapability"))
			{
				if (!property.a())
				{
					return this.glf;
				}
				this.glf = property.C();
				return "";
			}
			else if (property.y("Office365ServiceAPIVersion"))
			{
				if (!property.a())
				{
					return this.settings.Z;
				}
				this.settings.Z = property.C();
				return "";
			}
			else if (property.y("Office365ServiceEndpoint"))
			{
				if (!property.a())
				{
					return this.office365Endpoint;
				}
				return "";
			}
			else if (property.y("GrantType"))
			{
				if (!property.a())
				{
					return ComponentCore.ys(this.settings.x);
				}
				this.settings.x = property.yx();
				if (this.settings.x < 0 || this.settings.x > 3)
				{
					this.settings.x = 0;
				}
				return "";
			}
			else
			{
				return base.dx(property);
			}
			return "";
		}
		internal override void dI(int state)
		{
			try
			{
				base.dI(state);
			}
			finally
			{
				if ((object) HashtableProxy.H() == (object) ggl && !this.dispatcher.w())
				{
					this.dispatcher.i();
				}
			}
		}
		private void WaitForDispatch()
		{
			object syncRoot = ((ComponentCore) this).A;
			Yd.w<object>(syncRoot, 897, 950);
			try
			{
				HashtableProxy.S(((ComponentCore) this).A);
				while (!this.dispatcher.w())
				{
					HashtableProxy.P(((ComponentCore) this).A, 20);
				}
				HashtableProxy.S(((ComponentCore) this).A);
			}
			finally
			{
				MonitorExitProxy.e<object>(syncRoot, 213, '¡');
			}
		}
		internal void B(string connectionId, string requestUri)
		{
			if (ggl != null && (object) HashtableProxy.H() != (object) ggl)
			{
				this.dispatcher.T(connectionId, requestUri);
				this.WaitForDispatch();
				return;
			}
			string path = requestUri;
			string query = "";
			int num = MelmeTro.OdataOps.DeleteTable.t(requestUri, "?", 560, 634);
			if (num > 0)
			{
				path = TextByteUtil.Sk(requestUri, 0, num);
				query = TextByteUtil.BI(requestUri, num + 1);
			}
			bool authorized = false;
			Fpv pairs = new Fpv();
			this.Split(TextByteUtil.L(3, query), "&", pairs);
			if (this.IsGrantType(1))
			{
				Fpv pair = new Fpv();
				for (int index = 0; index < pairs.r(); index++)
				{
					pair.C();
					this.Split(pairs.w(index), "=", pair);
					if (pair.r() == 2)
					{
						ListAddProxy.R<object, ArrayList>(this.settings.e, new RTv(pair.w(0), pair.w(1), false), 619, 520);
						string name = Http2ConnectionState.T(pair.w(0), 518, 'ȡ');
						if (StringEqualsProxy.Q(name, "access_token", 511, 453))
						{
							this.T(pair.w(1));
							authorized = true;
						}
						else if (StringEqualsProxy.Q(name, "refresh_token", 170, 144))
						{
							this.N(pair.w(1));
						}
						else if (StringEqualsProxy.Q(name, "token_type", s, 784))
						{
							this.g(pair.w(1));
						}
						else if (StringEqualsProxy.Q(name, "expires_in", 175, 149))
						{
							this.SetExpiresIn(pair.w(1));
						}
					}
				}
			}
			else
			{
				Fpv pair = new Fpv();
				for (int index = 0; index < pairs.r(); index++)
				{
					pair.C();
					this.Split(pairs.w(index), "=", pair);
					if (pair.r() == 2 && RTg.EqualsIgnoreCase(pair.w(0), "code"))
					{
						this.settings.r = pair.w(1);
						authorized = true;
						break;
					}
				}
			}
			bool notFound = false;
			if (path != null && !StringEqualsProxy.Q(path, "/", 571, 513))
			{
				notFound = true;
			}
			string[] headers = new string[]
			{
				"Content-Type: text/html\r\n"
			};
			string[] body = new string[]
			{
				authorized ? this.settings.t : this.failedResponse
			};
			if (notFound)
			{
				headers[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
				body[0] = "Not Found";
			}
			this.Q(path, query, headers, body);
			string response = headers[0];
			if (!Fwa.K(response, "HTTP/", '̹', 890))
			{
				response = TwoPartConcatProxy.B("HTTP/1.1 200 OK\r\n", response, 'Ϋ', 955);
			}
			if (!FRC.F(response, "\r\n", 1012, 974))
			{
				response = TwoPartConcatProxy.B(response, "\r\n", 'ʭ', 701);
			}
			if (MelmeTro.OdataOps.DeleteTable.t(response, "Content-Length", 678, 748) < 0)
			{
				object[] parts = new object[4];
				parts[0] = response;
				parts[1] = "Content-Length: ";
				parts[2] = aR.h(body[0], 'ʍ', '˨');
				parts[3] = "\r\n";
				response = string.Concat(parts);
			}
			response = response + "\r\n" + body[0];
			this.webServer.E(connectionId, TextByteUtil.HW(response));
			this.webServer.T(connectionId);
			if (!notFound)
			{
				this.webServer.f(false);
				this.webServer.D();
			}
		}
		public void Q(string path, string query, string[] headers, string[] body)
		{
			if (this.settings.o != null)
			{
				this.settings.o.xl(path, query, headers, body);
			}
		}
		public void J(string[] url, string[] command)
		{
			if (this.settings.o != null)
			{
				this.settings.o.tq(url, command);
			}
		}
		public override void YY(int code, string text)
		{
			if (this.settings.o != null)
			{
				this.settings.o.tG(code, text);
			}
		}
		public override void lY(string field, int code, string text, string extra)
		{
			if (this.settings.o != null)
			{
				this.settings.o.In(field, code, text);
			}
		}
		public override void Yn(string name, bool[] flags)
		{
			if (this.settings.o != null)
			{
				this.settings.o.ts(name, flags);
			}
		}
		public override void YU(int code, string text)
		{
			base.YU(code, text);
			if (this.settings.o != null)
			{
				this.settings.o.td(code, text);
			}
		}
		public override void Yp(string name, string value)
		{
			if (this.settings.o != null)
			{
				this.settings.o.tb(name, value);
			}
		}
		public override void Y(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			if (this.settings.o != null)
			{
				this.settings.o.p(first, second, third, fourth, fifth, flag);
			}
		}
		public override void ds(int direction)
		{
			if (direction == 1 && this.settings.o != null)
			{
				this.settings.o.MR(direction);
			}
		}
		public override void lk(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (direction == 1 && this.settings.o != null)
			{
				this.settings.o.xx(direction, bytesTransferred, percentDone, text);
			}
		}
		public override void dh(int direction)
		{
			if (direction == 1 && this.settings.o != null)
			{
				this.settings.o.MI(direction);
			}
		}
		public override void YI(int code, string text)
		{
			if (this.settings.o != null)
			{
				this.settings.o.tj(code, text);
			}
		}
		public override void cI(string name, int code, string text)
		{
			if (this.settings.o != null)
			{
				this.settings.o.Io(name, code, text);
			}
		}
		public override void cR(int code, string first, string second)
		{
			if (this.settings.o != null)
			{
				this.settings.o.Iq(code, first, second);
			}
		}
		public const int j = 801;
		public const int t = 802;
		public const int M = 803;
		public const int x = 804;
		public const int P = 805;
		public const int hkc = 806;
		public const int c = 807;
		public const int hkd = 808;
		public const int hke = 809;
		public const int s = 810;
		public const int o = 811;
		public const int V = 812;
		public const int hkf = 814;
		public const int n = 815;
		private const int ProfileApplication = 0;
		private const int ProfileWebServer = 1;
		private const int ProfileDevice = 2;
		private const int ProfileMobile = 3;
		private const int ProfileBrowser = 4;
		private const int ProfileJwt = 5;
		private const int TokenTypeBearer = 0;
		private const int TokenTypeMac = 1;
		public const int a = 0;
		public const int G = 1;
		public const int hkk = 2;
		public const int z = 3;
		public const int tj = 3;
		private const string Rs256 = "RS256";
		private const string RsaSha256 = "RSA-SHA256";
		private const string DiscoveryServicesUrl = "https://api.office.com/discovery/v2.0/me/services";
		private const string DiscoveryResource = "https://api.office.com/discovery/";
		private string scope;
		private bool autoAuthorizationUrl;
		private string clientSecret;
		private string serverTokenUrl;
		private RTd webServer;
		private RTS dispatcher;
		private bool reuseWebServer;
		private string failedResponse;
		private int browserResponseTimeout;
		private bool interrupted;
		private string tokenInfoUrl;
		private bool webServerUseSsl;
		private int webServerCertStoreType;
		private string webServerCertStore;
		private string jwtAssertion;
		private string jwtCertStorePassword;
		private string jwtAudience;
		private string jwtAlgorithm;
		private int jwtValidityTime;
		private string jwtKeyJson;
		private Fpv formVarValues;
		private string office365Endpoint;
		private RTZ.w settings;
	}
}

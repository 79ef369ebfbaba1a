/*
 * Runs a small local web listener that receives the redirect of an OAuth 1.0 or 2.0 authorization
 * and captures what it carries. EQO owns an EYk server and passes itself in as the handler, so
 * incoming data arrives in eq. For each GET request, eq stores the query parameters in the EQM
 * settings, pulls out a verifier, code or implicit access token, and writes the success or failure
 * page back. The listening flag and the one-element authorized flag are the state shared between
 * that handler and the public accessors. Start the listener with g or u, then read vR to learn
 * whether a grant arrived. EQX holds the string names of the settings keys.
 */
using System;
using System.Collections;
using System.Text;
namespace kwo170n
{
	internal  sealed class EQO : EYM, EYX
	{
		private EQM oauth;
		private bool listening;
		private string successPage;
		private string failurePage;
		private EYk server;
		/// <summary>
		/// A one-element array rather than a plain bool. Only eq sets it, after each answered GET,
		/// and while it is true eq ignores further GET requests.
		/// </summary>
		private bool[] authorized = new bool[1];
		public EQO(EQM settings)
		{
			server = null;
			oauth = null;
			listening = false;
			authorized[0] = false;
			successPage = "";
			failurePage = "";
			// The server receives this instance as its handler, so its events are delivered to eq
			// and the other interface methods below. The three calls that follow set server
			// options before any listening starts.
			server = new EYk(this);
			server.Vj(3);
			server.hl(65536);
			server.hy(true);
			oauth = settings;
		}

		public void a(EQM settings)
		{
			oauth = settings;
		}

		public EQM v()
		{
			return oauth as EQM;
		}

		public void L(bool value)
		{
			listening = value;
		}

		public bool O()
		{
			return listening;
		}

		public void g()
		{
			L(true);
			server.hq(true);
		}

		/// <summary>
		/// Stops the server first and then starts it again, so a listener that is already running
		/// is restarted rather than started twice.
		/// </summary>
		public void u()
		{
			server.mj();
			L(true);
			server.hq(true);
		}

		public void X()
		{
			L(false);
			server.mj();
		}

		public void w()
		{
			server.mT();
		}

		public void i(int value)
		{
			server.hi(value);
		}

		public int Q()
		{
			int value = server.D();
			return value;
		}

		public void f(string value)
		{
			server.hN(value);
		}

		/// <summary>
		/// The server value is read as IEnumerable and cast with as, so anything that is not a
		/// string comes back as null.
		/// </summary>
		public string E()
		{
			IEnumerable value = server.P();
			return value as string;
		}

		public bool vR()
		{
			bool value = authorized[0];
			return value;
		}

		public bool vv()
		{
			bool value = server.O();
			return value;
		}

		public void v(int value)
		{
			server.Vj(value);
		}

		public void f(int value, string first, string second, string third)
		{
			server.C(value, first, second, third);
		}

		/// <summary>
		/// If StringTools.jd accepts the argument, the embedded data is used; otherwise the argument is
		/// converted by StringTools.ur. Any failure is swallowed, so the listener keeps its previous
		/// certificate setup.
		/// </summary>
		public void y(string certificate)
		{
			string encryptedCertificate = "tG4WDTIdlQUMYxUzpgs4KZHM+9Bl/XYAwMgu69SP9F7k99OzcHPKGxIRmQJBUDgAZorJ0HXoKDmVZjDNeaVDOxDpoUwrHp9ywKGlBbo9ZLz1s68egxxMZwItJHOEftvzTA1qTrQPoIADYI3N6iL5EayldWI7cGYcG5UPSX3wJvPFwgxBvpq2OIoTSnsqEq4d42wn5oH5/GvB9+7yio8zPoWJFRhLC0o8TemoA2LrkempiRAUskWDpDM92WoiynLHfmBxj/hQW7bsyWC+5k3q79vQUGh/5icGLYo/MItzdY/McPQYjRgNJbYp++58Jph9USZ9NWwhczxCDNo8FTcwKUr3BCaFjysJgO1+BUGx1ReB8+v00//GBe4geq5kNwYXdZqKx1zpVAmN+hA9hMyOt5FNvmjPn01Rk0nRWGjN4hf+4HkieIRPoOTgIwsUuT2cxDTgwB+/TiY/9zlsszcDw192OTNB5Pra8jms0AXUwABPcleeJqJb6N0epfco+pexwS3I/pku6Kl97vVNjWmzaByc/LSDSD3jD4Adasq7xHhgFPJSFBsSKpzqXLC6V2rr7uR1o1WByhG9rJplaNmYuQK8DIWAriO7aImXdse7uhirk+a1qvaYV3egWKvXlUO9Zj7s+3jOy3H1Z/Mg4W93hHEl3qrmkBpBZdGhSsZIy4FCKLTPyrYFJKoLAra3BUIL873hBSpZr5jLa2A4L8MIZ4GghbfmjW+Xr/2xnteMQ4KHYcPxP699c8EliT1hBGcGFM+RYe/IGNczLTvoaHG/JEOFjTuAA0S2Qu85vb81iXtvVDVo+4l+0NFWOlO1GCdWY83NpYsbZ/0pAiAPLpxlWvmFHjS9FgbqKtw6kqnKAkqP/QPA8LoeIr87uIKc2+WOh3ZC2tnk2AZJhgjYbYQVUFrD2Qou8LRkBHuFDet8L0grJxehY5cWMB6nU78DFn7ZxFJ7Vr+5fFkRcPGSOc7SahsU98e02rzHgCjSQIWV+eIpN5HSOLJqh+Jv4kNV5UiCnxEC0Num7t4fADRB1emPn0RpdS24J25/IMhn1hqowZoX/4qS1IUPIA/q+v1W7+ZJJrQuXBw0O6dfon4FMFVkIBiN/BoQTjn4rU4KWV5+vjzkjyb8QFDBI+RyvSpzIf1+bOjmNrwD3tsariVTDAp+NvZWiAchhnEpkvTnh1vCKpWmgzsJvkT6+R6eazL/bpohBV3WVbrzXFMIr8iOGSWn25mv8MbUiJjgUsefMzP7/Its4IG7q+PIMjXCKKrq+mOTIEMuM1ICJ52uzOa6dW3C0wmlrcFd1l4TvgrYIrsvgEZo4IqFhDBOav2nTq++nPHe4EvgdBpkcZBY3tuNQzTc2+HIfj+1/YK9eAHk5TeBjF5UfyRQW4tLe4Xj8o2S9U23i9nyMbTQQW+v9YbsgccOGj9+/5B4ZLWLoKrChip0mrBrejmjzAa7BS30iFzliRqZpr7X/FB9a9mfGglfUjLF1CRlZU7KjMcTp6UuRBFTNpENvQFwyHm0ZdMaS+dYn4y1Z2omB5JTxU7KzJEMxsVvriACjEJuLH3tfc2wCFUW5SwSxghM5uxAmCqEoEej7D0wsMS6deoxZ5WFDrI64eX8sG9MB5UJen/OBAVuooAdTM7QJbL2B2U99EHzqZi9+TFARvSjNTEk9eFxz2qOXRj+RPOvmnzAuoskJ1W4qisRTEL+TJNIkYzWQUqRP1DdoaplmBQ30w0ZjszVREol7E54wAC0ffMU0kntczO0G0Ej4yZHiKkDVa374c5O5wZN8oMtThsBy8886UOk+mVw3IupH2O55xf+chnEvIVYdVVR0VYfktXJO0ASsfeWDHMn1EgSl8EK82VIb348CoINAZWmUtSWNMpp0RvbkRamhMCvNwts8p7vPEetm5LeP8UMc5uvm8VYcWfm3zWSp1kC7tFUnXiBCKj8ItwHtcTZO59h18F7f/e1sVQnQlw7fXJWixuZbmpn2Md1XOC+SfiQHRVKiA==";
			byte[] keyBytes = Encoding.ASCII.GetBytes("CERTIFICATE_KEY_PLACEHOLDER");
			byte[] certificateData;
			try
			{
				certificateData = null;
				bool useEmbedded = StringTools.jd(certificate);
				if (useEmbedded == false)
				{
					certificateData = StringTools.ur(certificate);
				}
				else
				{
					certificateData = Epu.S(StringTools.up(keyBytes), encryptedCertificate);
				}
				// The resulting bytes reach server.E only when neither conversion threw; an
				// exception from either one skips this call.
				server.E(7, certificateData, "test", "*");
			}
			catch (Exception)
			{
			}
		}

		public void P(string page)
		{
			successPage = page;
		}

		public string vn()
		{
			return successPage as string;
		}

		public void r(string page)
		{
			failurePage = page;
		}

		public string vp()
		{
			return failurePage as string;
		}

		public string m(string name)
		{
			object value = server.Vy(name );
			return value as string;
		}

		private string ExtractVerifier(string request)
		{
			// Only a '?' after the first character counts; otherwise the method returns an empty
			// string.
			int queryStart = StringIndexOfProxy.V<string>(request, '?', '̝', 848);
			if (queryStart > 0)
			{
				// The query starts just after the '?' and is bounded using the first space found
				// from queryStart. In a line like "GET /cb?code=xyz HTTP/1.1", this drops the HTTP
				// version.
				string query = Ek.M(request, StringIndexOfProxy.V<string>(request, '?', 'Ȥ', 617) + 1, SY.n<string>(request, ' ', queryStart, 1015, 952));
				string[] pairs = StringTools.RN(query, '&') as string[];
				for (int index = 0; index < pairs.Length; index++)
				{
					string[] pair = StringTools.RN(pairs[index], '=') as string[];
					// The version comes from oauth.J() passed through StringTools.FI with "1.0".
					// Version 1.0 looks for oauth_verifier and 2.0 looks for code; any other
					// version matches nothing.
					string version = StringTools.FI(oauth.J(), "1.0") as string;
					if (StringEqualsProxy.Q<string, string>(version, "1.0", 768, 826) == true && StringEqualsProxy.Q<string, string>(pair[0], "oauth_verifier", 590, 628) == true || StringEqualsProxy.Q<string, string>(version, "2.0", 536, 546) == true && StringEqualsProxy.Q<string, string>(pair[0], "code", 860, 870) == true)
					{
						try
						{
							// The decoded value is stored in the settings, but the raw, undecoded
							// value is what gets returned. A decoding failure only skips the
							// store.
							oauth.f(StringTools.jY(pair[1]));
						}
						catch (Exception)
						{
						}
						return pair[1];
					}
				}
			}
			return "";
		}

		private void StoreQueryParameters(string request)
		{
			int queryStart = StringIndexOfProxy.V<string>(request, '?', '-', 96);
			if (queryStart > 0)
			{
				string query = Ek.M(request, StringIndexOfProxy.V<string>(request, '?', 'ȉ', 580) + 1, SY.n<string>(request, ' ', queryStart, 510, 433));
				string[] pairs = StringTools.RN(query, '&') as string[];
				for (int index = 0; index < pairs.Length; index++)
				{
					string[] pair = StringTools.RN(pairs[index], '=') as string[];
					// Only a ua exception is caught here, in which case the raw value is stored
					// instead.
					try
					{
						pair[1] = StringTools.jY(pair[1]);
					}
					catch (ua)
					{
					}
					// Runs for every pair in query order, so a repeated name reaches R once per
					// occurrence.
					oauth.yS().R(pair[0], pair[1]);
				}
			}
		}

		private string ExtractImplicitToken(string request)
		{
			int queryStart = StringIndexOfProxy.V<string>(request, '?', 'Ț', 599);
			string accessToken = "";
			// Only 2.0 settings are searched; for any other version the method returns an empty
			// string without reading the query.
			if (StringEqualsProxy.Q<string, string>(StringTools.FI(oauth.J(), "1.0") as string, "2.0", 1006, 980) == true)
			{
				if (queryStart > 0)
				{
					string query = Ek.M(request, StringIndexOfProxy.V<string>(request, '?', 'ư', 509) + 1, SY.n<string>(request, ' ', queryStart, 598, 537));
					string[] pairs = StringTools.RN(query, '&') as string[];
					for (int index = 0; index < pairs.Length; index++)
					{
						string[] pair = StringTools.RN(pairs[index], '=') as string[];
						// Each recognised name is handled on its own, and if access_token appears
						// more than once the last raw value is returned. Example:
						// "?access_token=abc&expires_in=3600" returns "abc"; the decoded "3600"
						// goes to FK with -1, and FK's result goes to BO.
						if (StringEqualsProxy.Q<string, string>(pair[0], "access_token", 402, 424) == true)
						{
							try
							{
								oauth.aa(StringTools.jY(pair[1]));
							}
							catch (Exception)
							{
							}
							accessToken = pair[1];
						}
						if (StringEqualsProxy.Q<string, string>(pair[0], "refresh_token", 169, 147) == true)
						{
							try
							{
								oauth.Bw(StringTools.jY(pair[1]));
							}
							catch (Exception)
							{
							}
						}
						if (StringEqualsProxy.Q<string, string>(pair[0], "expires_in", 63, 5) == true)
						{
							try
							{
								oauth.BO(StringTools.FK(StringTools.jY(pair[1]), - 1));
							}
							catch (Exception)
							{
							}
						}
					}

				}

			}

			return accessToken;
		}

		/// <summary>
		/// These empty handlers satisfy the server's callback interfaces; those events need no
		/// action here.
		/// </summary>
		public void en(string connectionId, int code, string description)
		{
		}

		public void eo(string connectionId, int code, bool[] accept)
		{
		}

		public void eq(string connectionId, byte[] data, bool endOfLine)
		{
			try
			{
				// Empty reads are ignored.
				if (data.Length > 0)
				{
					string request = StringTools.Qw(data, "UTF-8") as string;
					// A request is answered only when it passes the Fwa.K check against "GET " and
					// no grant has been captured yet. Once vR is true, later requests get no
					// reply.
					if (Fwa.K<string, string>(request, "GET ", 'ω', 906) == true && vR() == false)
					{
						string response = "HTTP/1.1 200 OK\r\nContent-Type: text/html\r\n";
						string code = "";
						StoreQueryParameters(request);
						// The implicit path is taken only for version 2.0 with yk() equal to
						// "implicit". Everything else, including 2.0 with another grant type, goes
						// through the verifier/code search. Query parameters are stored before
						// either path runs.
						if (StringEqualsProxy.Q<string, string>(v().J(), "2.0", 456, 498) == true && StringEqualsProxy.Q<string, string>(v().yk(), "implicit", 335, 373) == true)
						{
							code = ExtractImplicitToken(request);
						}
						else
							code = ExtractVerifier(request);
						// A non-empty result, as judged by jd, selects the success page and sets
						// authorized; otherwise the failure page is sent and authorized is
						// cleared.
						if (StringTools.jd(code) == false)
						{
							// The headers end with a blank line, and the Content-Length value
							// comes from aR.h applied to the page text.
							response = SystemCertificateStore.B(new object[] { response, "Content-Length: ", aR.h<string>(successPage, '\u009D', 'ø'), "\r\n\r\n" }, 'ʰ', 660) as string;
							response = TwoPartConcatProxy.B<string, string>(response, successPage, 'Ŷ', 358) as string;
							authorized[0] = true;
						}
						else
						{
							response = SystemCertificateStore.B(new object[] { response, "Content-Length: ", aR.h<string>(failurePage, '̫', '͎'), "\r\n\r\n" }, '\u0098', 188) as string;
							response = TwoPartConcatProxy.B<string, string>(response, failurePage, 'ʋ', 667) as string;
							authorized[0] = false;
						}
						server.fC(connectionId, response);
						// Listening is cleared after one answered GET, whichever page went out.
						L(false);
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception, including one from the parsing helpers, clears listening and
				// answers the connection with "ERROR:" plus the message instead of a page.
				L(false);
				server.fC(connectionId, "ERROR:" + ex.Message);
			}
		}

		public void eG(string connectionId, int code, string description)
		{
		}

		public void T(int code, string description)
		{
		}

		public void ed(string connectionId, int code, string description)
		{
		}

		public void oY(string connectionId)
		{
		}

		public void Rt(string first, string second)
		{
		}

		public void R(string first, byte[] data, string second, string third, string fourth, bool[] flags)
		{
		}

		static internal bool x(char letter, int seed, char salt)
		{
			bool result = default (bool);
			int counter = 0;
			int product = 0;
			char[] table = Rgd.DG;
			byte[] bytes = nYd.t;
			// Execution always starts in state 2, which zeroes counter and moves to state 10. The
			// letter argument is read only in state 11.
			int state = 2;
			while (true)
			{
				switch (state)
				{
					case 0:
					{
						return result;
					}
					case 1:
					case 5:
					{
						result = true;
						state = 3;
						break;
					}
					case 3:
					case 4:
					{
						counter++;
						// salt * salt + salt equals salt * (salt + 1), a product of consecutive
						// integers. It is therefore even for every salt, since parity survives int
						// wraparound, so state 9 always moves to 0 and returns.
						product = salt * salt;
						product = salt + product;
						state = 9;
						break;
					}
					case 9:
					{
						if (product % 2 != 0)
						{
							state = 10;
							break;
						}
						state = 0;
						break;
					}
					case 10:
					{
						// With counter at 0, this is zero only when seed ^ salt equals 113. Any
						// other pair goes to state 5, sets result to true and returns true via
						// states 3 and 9. Example: seed 0 and salt 'a' (97) give 97 - 113 = -16,
						// so x returns true.
						switch ((seed ^ salt) - 113 ^ counter)
						{
							case 0:
							{
								state = table[302] - 18186;
								break;
							}
							default:
							{
								state = 5;
								break;
							}
						}
						break;
					}
					case 11:
					{
						result = char.IsUpper(letter);
						state = 3;
						break;
					}
					case 8:
					{
						state = bytes[81];
						break;
					}
					case 2:
					{
						counter = 0;
						state = 10;
						break;
					}
					default:
					{
						state = 2;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Fixed names for the settings keys. The private constructor below keeps the class from being
	/// instantiated, so the constants are used through the type.
	/// </summary>
	internal class EQX
	{
		public const string A = "token";
		public const string l = "token_secret";
		public const string x = "authorize_url";
		public const string e = "access_token_url";
		public const string c = "callback_url";
		public const string I = "user";
		public const string R = "password";
		public const string Y = "scope";
		public const string k = "client_id";
		public const string t = "client_secret";
		public const string U = "grant_type";
		public const string W = "other_options";
		public const string p = "post_data";
		public const string n = "refresh_token";
		public const string o = "request_token_url";
		public const string q = "sign_method";
		public const string G = "verifier";
		public const string d = "version";
		public const string j = "param";
		public const string b = "state";
		public const string s = "oauth_use_jwt";
		public const string h = "jwt_issuer";
		public const string M = "jwt_subject";
		public const string F = "jwt_audience";
		public const string V = "jwt_scope";
		public const string z = "jwt_signature_algorithm";
		public const string lA = "jwt_cert_store_type";
		public const string ll = "jwt_cert_store";
		public const string lx = "jwt_cert_store_password";
		public const string le = "jwt_cert_subject";
		public const string lc = "jwt_validity_time";
		public const string lI = "launch_browser_cmd";
		public const string lR = "webservertimeout";
		public const string lY = "SSLCert";
		public const string lk = "firewall_server";
		public const string lt = "firewall_type";
		public const string lU = "firewall_user";
		public const string lW = "firewall_password";
		public const string lp = "firewall_port";
		public const string ln = "proxy_auto";
		public const string lo = "proxy_authscheme";
		public const string lq = "proxy_ssltype";
		public const string lG = "proxy_server";
		public const string ld = "proxy_user";
		public const string lj = "proxy_password";
		public const string lb = "proxy_port";
		public const string ls = "recordtofile";
		public const string lh = "url";
		private EQX()
		{
		}
	}}

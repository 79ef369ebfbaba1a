/*
 * Builds nested output trees and handles certificate-check and logging for an operation. EaT keeps
 * a stack of Eaj writers: nesting calls go to every writer on the stack, and only the top one can
 * be read or popped. Each Eaj walks a tree of EaO nodes with a cursor that moves down when a node
 * is opened and back up to its parent when it is closed. EaH collects SSL status lines, errors and
 * certificate details and writes them as outputs on its IOperationContext before the final call.
 * EaH.O decides whether a server certificate matches the configured "sslcert" value.
 */
namespace kwo170n {
	using System;
	using System.Text;
	using System.Collections;

	internal sealed class EaL {
		private EaL() {	}

		public const string f = "1.1";
		public const string Q = "1.0";
	}

	/// <summary>
	/// A stack of Eaj writers kept in items, where top is the index of the last one and -1 means
	/// empty; m() returns top + 1, so it is always the count.
	/// </summary>
	internal class EaT
	{
		private T <Eaj> items;
		private int top = -1;
		private bool indent = true;

		public EaT()
		{
			items = new T <Eaj>();
			top = -1;
		}

		public void a(bool value)
		{
			indent = value;
		}

		public bool K()
		{
			bool result = top < 0;
			return result;
		}

		public int m()
		{
			int result = top + 1;
			return result;
		}

		/// <summary>
		/// The new writer takes the indent setting in force at the time, so calling a(bool) later
		/// does not change writers already pushed.
		/// </summary>
		public void L(string name)
		{
			ListAddProxy.R <object, System.Collections.ArrayList>(items, new Eaj(name, indent), 180, 215);
			top++;
		}

		/// <summary>
		/// Calls g() on the top writer before removing it, so the writer closes its current node
		/// first; calling this on an empty stack indexes at -1.
		/// </summary>
		public void f()
		{
			items.x(top).g();
			items.k(top);
			top--;
		}

		public bool C()
		{
			bool result = items.x(top).O();
			return result;
		}

		public int S()
		{
			int result = items.x(top).K();
			return result;
		}

		public string v()
		{
			return items.x(top).H();
		}

		public string O()
		{
			return nXk.Y <object>(items.x(top), 653, 'ˀ') as string;
		}

		/// <summary>
		/// Sends the call to every writer from the bottom to the top, so all open writers record
		/// the same nesting; the four methods that follow loop the same way.
		/// </summary>
		public void i(string name)
		{
			int index = 0;
			while (true)
			{
				bool flag = index <= top;
				if (flag)
				{
					items.x(index).P(name);
					index++;
					continue;
				}
				break;
			}
		}

		public void L()
		{
			int index = 0;
			while (true)
			{
				bool flag = index <= top;
				if (flag)
				{
					items.x(index).J();
					index++;
					continue;
				}
				break;
			}
		}

		public void f(string name)
		{
			int index = 0;
			while (true)
			{
				bool flag = index <= top;
				if (flag)
				{
					items.x(index).u(name);
					index++;
					continue;
				}
				break;
			}
		}

		public void i()
		{
			int index = 0;
			while (true)
			{
				bool flag = index <= top;
				if (flag)
				{
					items.x(index).a();
					index++;
					continue;
				}
				break;
			}
		}

		public void f(string name, string value)
		{
			int index = 0;
			while (true)
			{
				bool flag = index <= top;
				if (flag)
				{
					items.x(index).T(name, value);
					index++;
					continue;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Writes one named tree of EaO nodes; node is the cursor, and closed becomes true once the
	/// cursor tries to move up past a node with no parent.
	/// </summary>
	internal sealed class Eaj
	{
		private string name;
		private EaO node;
		private bool closed;
		private bool indent;
		private JsonWriterState.q state;

		/// <summary>
		/// Values for state.A, which is read through K(): f is set when the tree starts with an
		/// EaY.K node, l when it starts with EaY.j, and fgi when the first EaY.K node is opened
		/// directly under a parentless EaY.j node.
		/// </summary>
		public static int f = 0;
		public static int l = 1;
		public static int fgi = 2;

		public Eaj(string itemName, bool indentOutput)
		{
			// The name is first set to an empty string and then replaced by itemName, so a null
			// itemName is stored as null.
			state = new JsonWriterState.q();
			name = "";
			state.A = l;
			node = null;
			closed = true;
			indent = true;
			name = itemName;
			indent = indentOutput;
		}

		public int K()
		{
			int result = state.A;
			return result;
		}

		public string H()
		{
			return name;
		}

		public bool O()
		{
			bool result = closed;
			return result;
		}

		/// <summary>
		/// Renders starting from the current cursor node, not from a stored root; when the value
		/// the writer gives back through nXk.Y equals "[]" or "{}", it returns an empty string.
		/// </summary>
		public override string ToString()
		{
			EF writer = new EF();
			node.a("", writer, indent);
			string result;
			bool flag = !StringEqualsProxy.Q <string, string>(nXk.Y <object>(writer, 167, 'ê'), "[]", 844, 886) &&
			            !StringEqualsProxy.Q <string, string>(nXk.Y <object>(writer, 941, 'Ϡ'), "{}", 949, 911);
			if (!flag)
			{
				result = "";
			}
			else
			{
				result = writer.ToString();
			}
			return result;
		}

		public void g()
		{
			node.J();
		}

		/// <summary>
		/// The first call creates the cursor node and opens the writer; each later call adds a new
		/// EaY.j node as a child of the cursor and moves the cursor down into it.
		/// </summary>
		public void P(string value)
		{
			bool flag = node == null;
			if (flag)
			{
				node = new EaO(EaY.j);
				state.A = l;
				closed = false;
			}
			else
			{
				EaO child = new EaO(EaY.j);
				child.L(node);
				node.r(child);
				node = child;
			}
			node.S(value);
		}

		/// <summary>
		/// Moves the cursor up to node.i(); when there is none, the cursor stays where it is and
		/// the writer is marked closed.
		/// </summary>
		public void J()
		{
			bool flag = node.i() != null;
			if (flag)
			{
				node = node.i();
			}
			else
			{
				closed = true;
			}
		}

		/// <summary>
		/// Works like P but with EaY.K nodes. For example, P then u on a new writer leaves state at
		/// l until u runs, and then sets it to fgi, because the cursor is a parentless EaY.j node.
		/// </summary>
		public void u(string value)
		{
			bool flag = node == null;
			EaO child;
			if (flag)
			{
				node = new EaO(EaY.K);
				state.A = f;
				closed = false;
			}
			else
			{
				flag = (node.i() != null || node.v() != EaY.j);
				if (!flag)
				{
					state.A = fgi;
				}
				child = new EaO(EaY.K);
				child.L(node);
				node.r(child);
				node = child;
			}
			node.S(value);
		}

		public void a()
		{
			bool flag = node.i() != null;
			if (flag)
			{
				node = node.i();
			}
			else
			{
				closed = true;
			}
		}

		/// <summary>
		/// Adds a key/value leaf under the cursor without moving it, so later calls still add to
		/// the same parent.
		/// </summary>
		public void T(string key, string value)
		{
			EaO child = new EaO(EaY.e, key, value);
			node.r(child);
		}
	}

	/// <summary>
	/// fge holds SSL status lines, fgg holds error messages, R holds the last server certificate
	/// bytes, and fgh holds the result of the last certificate check.
	/// </summary>
	internal class EaH
	{
		protected internal p fge;
		protected internal IOperationContext fgf;
		protected internal byte[] R;
		protected internal p fgg;
		protected internal bool fgh;

		public const string h = "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>";
		public const string G = "<input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/>";
		public const string fgd = "<output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/>";
		public const string e = "<output name=error#              desc='List of any nonfatal errors encountered during the operation.'/>";
		public const string S = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";

		private string effectiveDate;
		private string expirationDate;
		private bool includeSslInfo;
		private nuZ.YJ.B certInfo;

		/// <summary>
		/// Turns the ssl:* outputs in D() on or off; they are on by default.
		/// </summary>
		public void v(bool value)
		{
			includeSslInfo = value;
		}

		public bool f()
		{
			bool value = includeSslInfo;
			return value;
		}

		/// <summary>
		/// Writes the SSL outputs if enabled, then the errors, and only then calls fgf.IF(), so all
		/// outputs are set before that final call; v(name, value) below does the same with fgf.lz.
		/// </summary>
		public void P()
		{
			bool flag = includeSslInfo;
			if (flag)
			{
				D();
			}
			this.E();
			fgf.IF();
		}

		public void v(string name, string value)
		{
			bool flag = includeSslInfo;
			if (flag)
			{
				D();
			}
			this.E();
			fgf.lz(name, value);
		}

		/// <summary>
		/// The certificate is parsed only on the first call, while certInfo.w is still null, and
		/// later calls reuse the cached fields. Status lines are written only when the setting read
		/// by Rx parses as true.
		/// </summary>
		public void D()
		{
			bool flag = R != null && R.Length > 0;
			if (flag)
			{
				bool flag2 = certInfo.w == null;
				if (flag2)
				{
					EwY cert = new EwY();
					cert.g(R);
					effectiveDate = cert.C();
					certInfo.i = (string) cert.D();
					certInfo.j = (string) cert.FF();
					expirationDate = cert.u();
					certInfo.w = (string) cert.FY();
				}
				fgf.lV("ssl:effectivedate", effectiveDate);
				fgf.lV("ssl:expirationdate", expirationDate);
				fgf.lV("ssl:issuer", certInfo.i);
				fgf.lV("ssl:subject", certInfo.w);
				fgf.lV("ssl:serialnum", certInfo.j);
			}
			flag = (StringTools.jd(fgf.Rx("")) || !InputValueParser.a(fgf.Rx(""))) || fge == null;
			if (!flag)
			{
				for (int index = 0; index < fge.R(); index++)
				{
					fgf.lV("ssl:status#", (string) fge.c(index));
				}
			}
		}

		/// <summary>
		/// Errors are written only when fgh is false; the constructor sets it to true, and
		/// P(byte[]...) replaces it with the outcome of the certificate check.
		/// </summary>
		public void E()
		{
			bool flag = fgg != null && !fgh;
			if (flag)
			{
				for (int index = 0; index < fgg.R(); index++)
				{
					fgf.lV("error#", (string) fgg.c(index));
				}
			}
		}

		/// <summary>
		/// Reads "logfile" from the settings and hands off to H; any exception, including a failed
		/// cast, is swallowed.
		/// </summary>
		public static void K(IOperationContext settings, string sslCert, byte[] serverCert, bool accepted)
		{
			try
			{
				object logFile = settings.Rx("logfile");
				EaH.H((string) logFile, sslCert, serverCert, accepted);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writes one line at level 4 only when a log file is named and ELu.O returns an ELu;
		/// logging failures never reach the caller.
		/// </summary>
		public static void H(string logFile, string sslCert, byte[] serverCert, bool accepted)
		{
			try
			{
				bool flag = !StringTools.jd(logFile);
				if (flag)
				{
					object logger = ELu.O(logFile);
					flag = logger is ELu;
					if (flag)
					{
						((ELu) logger).P(4, "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new string[]
						{
							sslCert,
							StringTools.uF(serverCert),
							StringTools.KC(accepted)
						});
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// With no settings there is nothing configured to compare against, so the incoming
		/// accepted value is returned unchanged.
		/// </summary>
		public static bool T(IOperationContext settings, byte[] serverCert, bool accepted)
		{
			bool result;
			bool flag = settings == null;
			if (flag)
			{
				result = accepted;
			}
			else
			{
				object sslCert = settings.Rx("sslcert");
				object logfile = settings.Rx("logfile");
				result = EaH.O((string) sslCert, logfile as string, serverCert, accepted);
			}
			return result;
		}

		/// <summary>
		/// Tries the configured value in this order: wildcard, thumbprint, RSA public key, PEM
		/// certificate, and finally a form loaded through EwY.O. Any exception makes the result
		/// false, and every path logs the final decision.
		/// </summary>
		public static bool O(string sslCert, string logfile, byte[] serverCert, bool accepted)
		{
			string expected = "";
			try
			{
				expected = sslCert;
				// When sslCert is null, aR.h is not positive, or the transformed value equals
				// "trusted", no particular certificate is required and the caller's decision
				// stands.
				bool flag = expected != null && aR.h <string>(expected, '¬', 'É') > 0 && !StringEqualsProxy.Q <string, string>(Http2ConnectionState.T <string>(expected, 870, '\u0301'), "trusted", 246, 204);
				if (!flag)
				{
					EaH.H(logfile, expected, serverCert, accepted);
					return accepted;
				}
				flag = StringEqualsProxy.Q <string, string>(expected, "*", 1010, 968);
				if (flag)
				{
					EaH.H(logfile, expected, serverCert, true);
					return true;
				}
				EwY cert = new EwY();
				cert.g(serverCert);
				// jO.G is called to replace spaces and then colons with empty strings, so "AB:CD
				// EF" becomes "ABCDEF" before it is compared with the two values from cert.FM()
				// and cert.Fu().
				string thumbprint = (string) jO.G <string, string, string>((string) jO.G <string, string, string>(expected, " ", string.Empty, 36, ';'), ":", string.Empty, 70, 'Y');
				flag = Ek.p(thumbprint, cert.FM());
				if (flag)
				{
					accepted = true;
				}
				else
				{
					flag = Ek.p(thumbprint, cert.Fu());
					if (flag)
					{
						accepted = true;
					}
					else
					{
						flag = Fwa.K <string, string>(expected, "-----BEGIN RSA PUBLIC KEY-----", 'Ƈ', 452);
						if (flag)
						{
							// Spaces become CRLF, which splits the header into
							// "-----BEGIN\r\nRSA\r\nPUBLIC\r\nKEY-----"; the next replacement
							// joins it back to "-----BEGIN RSA PUBLIC KEY-----".
							string fo = (string) jO.G <string, string, string>(expected, " ", "\r\n", 14, '\u0011');
							fo = (string) jO.G <string, string, string>(fo, "\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ", 636, 'ɣ');
							// Drops one leading CR and then one leading LF, and adds a trailing
							// CRLF if it is missing, so the text has the same layout as cert.O()
							// for the exact comparison.
							flag = Fwa.K <string, string>(fo, "\r", 'Ȣ', 609);
							if (flag)
							{
								fo = Ek.n(fo, 1);
							}
							flag = Fwa.K <string, string>(fo, "\n", 'ι', 1018);
							if (flag)
							{
								fo = Ek.n(fo, 1);
							}
							flag = FRC.F <string, string>(fo, "\r\n", 871, 861);
							if (!flag)
							{
								fo = TwoPartConcatProxy.B <string, string>(fo, "\r\n", 'Ą', 276);
							}
							flag = StringEqualsProxy.Q <string, string>(cert.O(), fo, 165, 159);
							if (flag)
							{
								accepted = true;
							}
						}
						else
						{
							flag = Fwa.K <string, string>(expected, "-----BEGIN CERTIFICATE-----", 'Ŝ', 287);
							if (flag)
							{
								// Both PEM texts have spaces and CRLFs removed before being
								// encoded as ASCII, so line-wrapping differences do not matter;
								// the bytes must then match in length and in every position.
								byte[] expectedBytes = (byte[]) EFY.L <System.Text.Encoding, string>(new System.Text.ASCIIEncoding(), (string) jO.G <string, string, string>((string) jO.G <string, string, string>(expected, " ", string.Empty, 968, 'ϗ'), "\r\n", string.Empty, 468, 'ǋ'), 897, 995);
								byte[] serverBytes = (byte[]) EFY.L <System.Text.Encoding, string>(new System.Text.ASCIIEncoding(), (string) jO.G <string, string, string>((string) jO.G <string, string, string>(StringTools.up(serverCert), " ", string.Empty, 155, '\u0084'), "\r\n", string.Empty, 651, 'ʔ'), 288, 322);
								accepted = true;
								flag = expectedBytes.Length == serverBytes.Length;
								if (!flag)
								{
									accepted = false;
								}
								else
								{
									for (int i = 0; i < serverBytes.Length; i++)
									{
										flag = serverBytes[i] != expectedBytes[i];
										if (flag)
										{
											accepted = false;
											break;
										}
									}
								}
							}
							else
							{
								// Starts accepted as true and sets it to false on a length
								// difference or on the first byte that differs between serverCert
								// and the bytes from cert.N().
								accepted = true;
								cert = new EwY();
								cert.O(expected);
								flag = cert.N().Length == serverCert.Length;
								if (!flag)
								{
									accepted = false;
								}
								else
								{
									for (int j = 0; j < serverCert.Length; j++)
									{
										flag = serverCert[j] != cert.N()[j];
										if (flag)
										{
											accepted = false;
											break;
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
				accepted = false;
			}
			EaH.H(logfile, expected, serverCert, accepted);
			return accepted;
		}

		public void B(string host, int port, string text)
		{
		}

		public void O(string name, string value)
		{
		}

		/// <summary>
		/// Adds the message as a "log#" output only when "showlog" is set and parses as true; the
		/// level is ignored and errors are swallowed.
		/// </summary>
		public void g(int level, string message)
		{
			try
			{
				bool flag = !StringTools.jd(fgf.Rx("showlog"));
				if (flag)
				{
					flag = InputValueParser.a(fgf.Rx("showlog"));
					if (flag)
					{
						fgf.lV("log#", message);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public void P(int value)
		{
		}

		public void L(int value, long count, int total)
		{
		}

		public void g(int value, long count, int total, string text)
		{
		}

		public void w(int value)
		{
		}

		/// <summary>
		/// Only the message is kept in fgg; the code is dropped.
		/// </summary>
		public void u(int code, string message)
		{
			ListAddProxy.R <object, System.Collections.ArrayList>(fgg, message, 754, 657);
		}

		public void Q(string text)
		{
		}

		/// <summary>
		/// Certificate callback: the decision from T is written to both accept[0] and fgh, and the
		/// bytes are kept in R for D() to parse later.
		/// </summary>
		public void P(byte[] serverCert, string issuer, string subject, string status, bool[] accept)
		{
			try
			{
				fgh = accept[0] = EaH.T(fgf, serverCert, accept[0]);
				R = serverCert;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The status is always added to fge before any logging. When no connection id is set, the
		/// format uses only {1}, so the empty id is not printed.
		/// </summary>
		public void N(string status)
		{
			ListAddProxy.R <object, System.Collections.ArrayList>(fge, status, 261, 358);
			try
			{
				object logFile = fgf.Rx("logfile");
				bool flag = !StringTools.jd((string) logFile);
				if (flag)
				{
					object logger = ELu.O((string) logFile);
					flag = !StringTools.jd(fgf.Rx("connectionid"));
					if (flag)
					{
						((ELu) logger).P(5, "[Connection {0}] [SSLStatus]: {1}", new string[]
						{
							fgf.Rx("connectionid"),
							status
						});
					}
					else
					{
						((ELu) logger).P(5, "[SSLStatus]: {1}", new string[]
						{
							fgf.Rx("connectionid"),
							status
						});
					}
				}
			}
			catch (ua)
			{
			}
		}

		/// <summary>
		/// A logger is opened only when verbosity, which defaults to 1, is above 1 and a log file
		/// is named. The finally block hands it back through ELu.g even if f throws.
		/// </summary>
		public void i(IOperationContext settings)
		{
			object logfile = settings.Rx("logfile");
			int verbosity = StringTools.FK(settings.Rx("verbosity"), 1);
			object logger = null;
			bool flag = verbosity > 1 && !StringTools.jd(logfile as string);
			if (flag)
			{
				logger = ELu.f((string) logfile, verbosity, (string) null);
			}
			try
			{
				this.f(settings);
			}
			finally
			{
				flag = logger != null;
				if (flag)
				{
					ELu.g(((ELu) logger).a());
				}
			}
		}

		protected virtual void f(IOperationContext settings)
		{
		}

		/// <summary>
		/// fgh starts true, so errors stay hidden until a certificate check returns false.
		/// </summary>
		public EaH()
		{
			certInfo = new nuZ.YJ.B();
			fge = new p();
			fgf = null;
			R = null;
			fgg = new p();
			fgh = true;
			effectiveDate = null;
			expirationDate = null;
			certInfo.i = null;
			certInfo.w = null;
			certInfo.j = null;
			includeSslInfo = true;
		}
	}

	/// <summary>
	/// A localizer with a single translated entry; every other string is passed through unchanged.
	/// </summary>
	internal class Eav : ILocalizer
	{
		private nn <string, string> localized = null;

		protected internal Eav()
		{
			localized = new nn <string, string>();
			localized.t("The url must begin with http:// or https://", "URLは http:// または https:// から始まる必要があります。");
		}

		/// <summary>
		/// Only the language equal to MessageLocalizer.y is looked up, and a text with no entry
		/// falls back to the original.
		/// </summary>
		public string GetLocalizedString(string language, string text)
		{
			string result = text;
			bool flag = StringEqualsProxy.Q <string, string>(language, MessageLocalizer.y, 472, 482);
			if (flag)
			{
				string translated = localized.e(text) as string;
				flag = translated != null;
				if (flag)
				{
					result = translated;
				}
			}
			return result;
		}

		/// <summary>
		/// Both helpers pass the shared instance T to MessageLocalizer, so messages and ua errors
		/// use this table.
		/// </summary>
		public static string Q(string format, params object[] args)
		{
			object result = MessageLocalizer.S(T, format, args);
			return result as string;
		}

		public static ua y(string code, string message, params object[] args)
		{
			object result = MessageLocalizer.r(T, code, message, args);
			return result as ua;
		}

		public static Eav T = new Eav();
	}
}

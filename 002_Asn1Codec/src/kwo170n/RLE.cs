/*
 * Runs an SMTP client session: it connects, reads the greeting, sends EHLO or HELO, may upgrade
 * with STARTTLS, then authenticates with the mechanism selected by A. It builds the header block
 * from the message fields and sends the envelope, headers and body. The same command stream can
 * instead be written into a queue file, which C later replays over one connection. Every public
 * action goes through pZ, which allows one action at a time under the lock on A, disconnects
 * afterwards unless the connection was already open or the action was a connect, and rethrows any
 * error stored in gga. Commands pass through P, which either writes them to the queue stream gjq
 * or sends them and checks the reply lines.
 */
using System;
using System.Security.Permissions;
#pragma warning disable 108
#pragma warning disable 114
namespace kwo170n
{
	/// <summary>
	/// Message fields are kept partly in private fields and partly in the settings struct; events,
	/// when set, receives every log, progress and EXPN notification raised below.
	/// </summary>
	internal class RLE : RdH
	{
		/// <summary>
		/// These values match the codes thrown below: 161 for a bad reply, 162 for a failed connect
		/// or disconnect, 164 for a missing sender and 165 for a missing To recipient. o (166) is
		/// thrown when an action is already running.
		/// </summary>
		public const int gtz = 161;

		public const int W = 162;

		public const int gua = 164;

		public const int a = 165;

		public const int o = 166;

		/// <summary>
		/// Values 0 to 10 match the action numbers passed to pZ: 0 idle, 1 connect, 2 disconnect, 3
		/// MAIL, 4 clear message, 5 EXPN, 6 VRFY, 7 SAML, 8 SOML, 9 SEND, 10 raw command.
		/// </summary>
		protected internal const int i = 0;

		protected internal const int t = 1;

		protected internal const int gub = 2;

		protected internal const int guc = 3;

		protected internal const int V = 4;

		protected internal const int gud = 5;

		protected internal const int gue = 6;

		protected internal const int guf = 7;

		protected internal const int q = 8;

		protected internal const int p = 9;

		protected internal const int B = 10;

		/// <summary>
		/// Values 0, 1, 2, 4, 6 and 7 match the case labels of the authentication switch in
		/// Connect: LOGIN, CRAM-MD5, NTLM, PLAIN, GSSAPI and XOAUTH2.
		/// </summary>
		public const int K = 0;

		public const int E = 1;

		public const int gug = 2;

		public const int s = 4;

		public const int guh = 6;

		public const int gui = 7;

		/// <summary>
		/// G and F are the two values of mK() for which automatic mode (br() == 0) issues STARTTLS
		/// in Connect; Reset passes G to FP and stores it in k.
		/// </summary>
		protected internal const int G = 25;

		protected internal const int guj = 465;

		protected internal const int F = 587;

		protected internal static byte[] guk = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("220");

		protected internal static byte[] gul = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("250");

		protected internal static byte[] I = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("");

		/// <summary>
		/// pZ checks and sets this under the lock on A, and always puts it back to 0 in its
		/// finally, so a failed action never leaves the component busy.
		/// </summary>
		private int currentAction;

		private string mailFrom;

		private string messageText;

		private string heloName;

		private string rawCommand;

		/// <summary>
		/// messageBytes caches the encoded body; eJ sets it to null so that Sb encodes messageText
		/// again on its next call.
		/// </summary>
		private byte[] messageBytes;

		private string returnReceiptTo;

		private string dispositionNotificationTo;

		private EYH events;

		/// <summary>
		/// The value "*" means a Message-Id is generated into generatedMessageId at send time; any
		/// other value is sent as stored.
		/// </summary>
		private string messageIdValue;

		private string generatedMessageId;

		private bool allowEmptyTo;

		private string messageHeaders;

		private bool foldHeaders;

		private FSR.alg settings;

		/// <summary>
		/// While this is non-null, P logs it in place of the command, so the masked text reaches YW
		/// instead of the credentials.
		/// </summary>
		private string hiddenCommandText;

		internal RMM tempMessageFile;

		internal bool Y;

		internal ObjectVector guy;

		internal string d;

		/// <summary>
		/// events is captured from owner before Reset runs, and Reset never touches it, so the
		/// event sink survives every later reset.
		/// </summary>
		public RLE(object owner, object context) : base(owner, context)
		{
			currentAction = 0;
			Wm = 72;
			base.x = true;
			settings.T = true;
			settings.B = true;
			base.F = false;
			mailFrom = "";
			settings.x = "";
			settings.L = "";
			gjp = "";
			messageText = "";
			heloName = "";
			rawCommand = "";
			settings.d = "";
			settings.u = "";
			settings.v = "";
			gjq = null;
			settings.J = false;
			messageBytes = ComponentCore.gfr;
			returnReceiptTo = "";
			dispositionNotificationTo = "";
			WW = 0;
			settings.A = 0;
			settings.Y = 0;
			events = null;
			settings.q = "*";
			settings.N = "";
			messageIdValue = "*";
			generatedMessageId = "";
			allowEmptyTo = false;
			gjr = new ObjectVector();
			settings.C = new ObjectVector();
			messageHeaders = "";
			foldHeaders = true;
			settings.I = true;
			base.G = "";
			h = "SHA1";
			// Only an EYH owner receives events; with any other owner every event override at the
			// end of the class does nothing.
			if (owner is EYH)
			{
				events = (EYH)owner;
			}
			Reset();
		}

		public override void bp()
		{
			Reset();
		}

		private void Reset()
		{
			currentAction = 0;
			Wm = 72;
			base.x = true;
			settings.T = true;
			settings.B = true;
			base.F = false;
			mailFrom = "";
			settings.x = "";
			settings.L = "";
			gjp = "";
			messageText = "";
			heloName = "";
			rawCommand = "";
			settings.d = "";
			settings.u = "";
			settings.v = "";
			gjq = null;
			settings.J = false;
			messageBytes = ComponentCore.gfr;
			returnReceiptTo = "";
			dispositionNotificationTo = "";
			WW = 0;
			settings.A = 0;
			settings.Y = 0;
			settings.q = "*";
			settings.N = "";
			messageIdValue = "*";
			generatedMessageId = "";
			allowEmptyTo = false;
			gjr = new ObjectVector();
			settings.C = new ObjectVector();
			messageHeaders = "";
			foldHeaders = true;
			settings.I = true;
			base.G = "";
			h = "SHA1";
			// A CodedException from dq or FP is swallowed, so Reset still clears the message
			// fields through sj and stores G in k.
			Fr(ComponentCore.U);
			try
			{
				dq(4096);
				FP(G);
			}
			catch (CodedException)
			{
			}
			sj();
			this.k = G;
		}

		public override void db(int value)
		{
			// Value 6 also sets the U flag of the RdL base before the value is passed on.
			if (value == 6)
			{
				((RdL)this).U = true;
			}
			base.db(value);
		}

		/// <summary>
		/// For each known name, config.a() selects a read, which returns the current value as a
		/// string; otherwise the new value from config is stored and "" is returned. Unknown names
		/// fall through to the base class.
		/// </summary>
		protected internal override string dx(RTZ config)
		{
			if (config.y("KeepQueue"))
			{
				if (config.a())
				{
					return ConcatProxy.K<object, object>("", settings.J, 'Ƌ', 'Ǵ');
				}
				// settings.J decides whether SendQueuedFile keeps a sent file as .sent or deletes
				// it.
				settings.J = config.B();
			}
			else if (config.y("MaxHeaderLength"))
			{
				if (config.a())
				{
					return ConcatProxy.K<object, object>("", Sz(), 'ĳ', 'Ō');
				}
				// eZ clamps negative lengths to 0; FormatHeader folds at this width only while
				// FoldHeaders is on.
				eZ(config.yx());
			}
			else if (config.y("AllowEmptyTo"))
			{
				if (config.a())
				{
					return ConcatProxy.K<object, object>("", SI(), 'Ȍ', 'ɳ');
				}
				eQ(config.B());
			}
			else if (config.y("Hello"))
			{
				if (config.a())
				{
					return TwoPartConcatProxy.B<string, string>("", this.Sp(), 'i', 121);
				}
				ef(config.C());
			}
			else if (config.y("StopOnBccErrors"))
			{
				if (config.a())
				{
					return ConcatProxy.K<object, object>("", base.F, 'ʞ', 'ˡ');
				}
				base.F = config.B();
			}
			else if (config.y("StopOnToErrors"))
			{
				if (config.a())
				{
					return ConcatProxy.K<object, object>("", settings.T, 'ɪ', 'ȕ');
				}
				settings.T = config.B();
			}
			else if (config.y("StopOnCcErrors"))
			{
				if (config.a())
				{
					return ConcatProxy.K<object, object>("", settings.B, 'ξ', 'ρ');
				}
				settings.B = config.B();
			}
			else if (config.y("OtherHeaders"))
			{
				if (config.a())
				{
					return sb();
				}
				er(config.m());
			}
			else if (config.y("ReturnPath"))
			{
				if (config.a())
				{
					return SN();
				}
				dJ(config.m());
			}
			else if (config.y("FoldHeaders"))
			{
				if (config.a())
				{
					return ConcatProxy.K<object, object>("", foldHeaders, 'x', '\u0007');
				}
				foldHeaders = config.B();
			}
			else if (config.y("AuthorizationIdentity"))
			{
				if (config.a())
				{
					return TwoPartConcatProxy.B<string, string>("", base.G, '͑', 833);
				}
				base.G = config.C();
			}
			else if (config.y("MessageIdAlgorithm"))
			{
				if (config.a())
				{
					return h;
				}
				// CreateMessageId compares this with "md5" and "sha256"; any other text selects
				// the default algorithm value 7.
				h = config.C();
			}
			else if (config.y("SendRSET"))
			{
				if (config.a())
				{
					return string.Concat("", settings.I);
				}
				// When settings.I is off, no RSET is sent before a live message or before each
				// replayed queue file.
				settings.I = config.B();
			}
			else
			{
				return base.dx(config);
			}
			return "";
		}

		/// <summary>
		/// Action 1 counts as stay-connected in pZ, so the connection stays open for later actions.
		/// </summary>
		public void D()
		{
			this.pZ(1);
		}

		public void v()
		{
			this.pZ(2);
		}

		/// <summary>
		/// The address is added as a recipient of type 0 for action 5; during EXPN, P passes each
		/// 2xx reply line, minus its first four characters, to xH.
		/// </summary>
		public void r(string address)
		{
			RXH.a<System.Collections.ArrayList>(gjr, 412, 480);
			ListAddProxy.R<object, System.Collections.ArrayList>(gjr, new RpQ("", address, "", 0), 128, 227);
			this.pZ(5);
		}

		/// <summary>
		/// Calls Connect directly rather than through pZ, so no busy check applies. An empty
		/// directory opens no connection. An error on one file ends the loop, but Disconnect and B
		/// still run in the finally block.
		/// </summary>
		public void C(string queueDir)
		{
			RMM directory = new RMM(queueDir);
			queueDir = directory.Z();
			if (!directory.i())
			{
				// A missing directory is reported with code 202 before any file is listed.
				throw new CodedException(202, RvB.J<string, string, string>("Could not find QueueDir \"", queueDir, "\".", 'Ǖ', 483));
			}
			string[] files = directory.i(new Rww());
			if (files.Length != 0)
			{
				try
				{
					Connect();
					for (int index = 0; index < files.Length; index++)
					{
						SendQueuedFile(queueDir, files[index]);
					}
				}
				finally
				{
					Disconnect();
					((ComponentCore)this).B();
				}
			}
		}

		/// <summary>
		/// Replays one queue file. The file is renamed to baseName.sending, each nonempty line is
		/// sent as a command up to and including DATA, and the remaining bytes are streamed raw.
		/// Z(null) then checks the reply without logging a command.
		/// </summary>
		private void SendQueuedFile(string directory, string fileName)
		{
			this.Sk();
			RMM file = null;
			Rja reader = null;
			// Appends the RMM.G separator when the directory does not already end with it, so path
			// joins the two parts correctly.
			if (!FRC.F<string, string>(directory, RMM.G, ComponentCore.V, 646))
			{
				directory = TwoPartConcatProxy.B<string, string>(directory, RMM.G, 'Đ', 256);
			}
			string path = TwoPartConcatProxy.B<string, string>(directory, fileName, 'Œ', 322);
			string baseName = TextByteUtil.Sk(path, 0, Ekp.x<string, string>(path, ".", 55, 12));
			bool sent = false;
			try
			{
				try
				{
					file = new RMM(path);
					if (!file.E(new RMM(TwoPartConcatProxy.B<string, string>(baseName, ".sending", 'þ', 238))))
					{
						throw new CodedException(ComponentCore.s, RvB.J<string, string, string>("Could not create file \"", baseName, ".sending\".", 'ͮ', 856));
					}
					file = new RMM(TwoPartConcatProxy.B<string, string>(baseName, ".sending", 'ν', 941));
					reader = new Rja(file.Z(), "r");
					// With settings.I on, RSET is sent first so that a transaction left open by an
					// earlier file does not carry over into this one.
					if (settings.I)
					{
						this.Z("RSET");
					}
					string line;
					// Reading stops at the first empty line or right after DATA; DATA goes through
					// Z, so its 3xx reply is accepted before the raw body follows.
					while (aR.h<string>(line = reader.m(), 'ʤ', 'ˁ') > 0)
					{
						this.Z(line);
						if (StringEqualsProxy.Q<string, string>(line, "DATA", 990, 996))
						{
							break;
						}
					}
					// A gV() of 0 means no buffer size is set, and ComponentCore.b is used
					// instead.
					byte[] buffer = new byte[gV() == 0 ? ComponentCore.b : gV()];
					int count;
					ds(0);
					while ((count = reader.cd(buffer, 0, buffer.Length)) > 0)
					{
						D(buffer, 0, count, 2);
					}
					dh(0);
					this.Z(null);
					// sent becomes true only after the final reply is accepted; any exception
					// before this point leaves it false, so the finally block renames the file to
					// .failed.
					sent = true;
				}
				catch (System.IO.IOException)
				{
					// Only IOException is turned into code 305; CodedExceptions from the protocol
					// pass through unchanged.
					throw new CodedException(305, "Could not read file.");
				}
			}
			finally
			{
				try
				{
					if (reader != null)
					{
						reader.r();
					}
				}
				catch (System.IO.IOException)
				{
				}
				if (sent)
				{
					if (settings.J)
					{
						if (!file.E(new RMM(TwoPartConcatProxy.B<string, string>(baseName, ".sent", '͜', 844))))
						{
							throw new CodedException(ComponentCore.s, RvB.J<string, string, string>("Could not create file \"", baseName, ".sent\".", '\0', 54));
						}
					}
					else
					{
						if (!file.X())
						{
							throw new CodedException(304, "Could not delete file \"" + baseName + ".sending\".");
						}
					}
				}
				else
				{
					if (!file.E(new RMM(baseName + ".failed")))
					{
						throw new CodedException(ComponentCore.s, "Could not create file \"" + baseName + ".failed\".");
					}
				}
			}
		}

		/// <summary>
		/// Queues the message instead of sending it. gjq is opened on a file from RMM.S(queueDir),
		/// and sd then runs action 3 with every command and the data written into that file. pZ
		/// skips Connect, and SendMessage skips RSET, while gjq is set. The file is closed and then
		/// renamed to .queued.
		/// </summary>
		public string H(string queueDir)
		{
			RMM file = RMM.S(queueDir);
			string path = file.Z();
			try
			{
				OpenQueueFile(path);
				sd();
			}
			finally
			{
				CloseQueueFile();
			}
			string baseName = TextByteUtil.Sk(path, 0, Ekp.x<string, string>(path, ".", 23, 44));
			int counter = 0;
			// If the rename fails, the name is rebuilt from path with a counter suffix:
			// base.queued, then base_0.queued, base_1.queued and so on. The loop gives up silently
			// after 10000 attempts.
			while (!file.E(new RMM(TwoPartConcatProxy.B<string, string>(baseName, ".queued", 'Ư', 447))) && counter < 10000)
			{
				baseName = StringConcatProxy.K<object, object, object>(TextByteUtil.Sk(path, 0, Ekp.x<string, string>(path, ".", 161, 154)), "_", counter++, 'ˠ', 688);
			}
			return file.Z();
		}

		/// <summary>
		/// Action 4 only runs sj, which clears the message fields without touching the connection.
		/// </summary>
		public void T()
		{
			this.pZ(4);
		}

		public virtual void sd()
		{
			this.pZ(3);
		}

		public void X()
		{
			this.pZ(7);
		}

		public void y()
		{
			this.pZ(9);
		}

		public void N()
		{
			this.pZ(8);
		}

		/// <summary>
		/// Verify sends VRFY with the To list, then adds the server's reply line b to gjr as a new
		/// recipient.
		/// </summary>
		public void J(string address)
		{
			RXH.a<System.Collections.ArrayList>(gjr, 751, 659);
			ListAddProxy.R<object, System.Collections.ArrayList>(gjr, new RpQ("", address, "", 0), 501, 406);
			this.pZ(6);
		}

		public void f(StreamWrapperBase stream)
		{
			u(stream);
			if (base.t != null)
			{
				giv = "";
			}
		}

		/// <summary>
		/// Writes the line without reading a reply; the b logged afterwards is whatever reply was
		/// read last.
		/// </summary>
		private void SendRawLine(string line)
		{
			YW(0, line);
			Q(line, "\r\n");
			YW(1, b);
		}

		/// <summary>
		/// The finally block restores null even when the command fails, so later commands are
		/// logged in clear again.
		/// </summary>
		private void SendHiddenCommand(string command, string logText)
		{
			hiddenCommandText = logText;
			try
			{
				this.Z(command);
			}
			finally
			{
				hiddenCommandText = null;
			}
		}

		internal void Z(string command)
		{
			P(command, null);
		}

		/// <summary>
		/// With an output stream, the command plus CRLF is written there and no reply is read.
		/// Otherwise the command is sent and b is checked in a loop: 1xx lines are skipped, a 2xx
		/// line returns unless its fourth character is '-', 3xx returns, and an empty line or any
		/// other code throws 161. For example, "250-SIZE" keeps the loop going, while "250 OK" or a
		/// bare "250" returns.
		/// </summary>
		internal void P(string command, StreamWrapperBase output)
		{
			if (command != null)
			{
				// A null command, used to read the greeting or a final reply, is not logged.
				YW(0, hiddenCommandText != null ? hiddenCommandText : command);
			}
			if (output != null)
			{
				try
				{
					output.jY(TextByteUtil.HP(TwoPartConcatProxy.B<string, string>(command, "\r\n", '\u0094', 132)));
				}
				catch (System.IO.IOException ex)
				{
					// Write failures on the queue stream are reported as code 304.
					throw new CodedException(304, EYR.T<System.Exception>(ex, 427, 'ǋ'));
				}
			}
			else
			{
				Q(command, "\r\n");
				bool failed = false;
				while (true)
				{
					YW(1, b);
					int length = aR.h<string>(b, 'Ļ', 'Ş');
					if (length > 0)
					{
						switch (RBg.m<string>(b, 0, ':', '6'))
						{
							case '1':
							{
								break;
							}
							case '2':
							{
								if (length <= 3)
								{
									return;
								}
								if (currentAction == 5)
								{
									xH(TextByteUtil.BI(b, 4));
								}
								if (RBg.m<string>(b, 3, 'ǁ', 'Ǎ') != '-')
								{
									return;
								}
								break;
							}
							case '3':
							{
								return;
							}
							// 4xx replies also reach this branch through default and count as
							// failures.
							case '5':
							default:
							{
								failed = true;
								break;
							}
						}
					}
					else
					{
						failed = true;
					}
					if (failed)
					{
						throw new CodedException(161, "SMTP protocol error. " + b + ".");
					}
					bj();
				}
			}
		}

		private void SendHello(string hostName)
		{
			// Any exception from EHLO, including a rejected reply, falls back to HELO; with base.x
			// off, HELO is the only command tried.
			if (base.x)
			{
				try
				{
					this.Z(TwoPartConcatProxy.B<string, string>("EHLO ", hostName, 'ɨ', 632));
				}
				catch (System.Exception)
				{
					this.Z(TwoPartConcatProxy.B<string, string>("HELO ", hostName, 'κ', 938));
				}
			}
			else
			{
				this.Z("HELO " + hostName);
			}
		}

		private string ExtractAddress(string address)
		{
			int start = StringIndexOfProxy.V<string>(address, '<', 'ȣ', 622) + 1;
			int end = StringIndexOfProxy.V<string>(address, '>', 'Υ', 1000);
			if (end == -1)
			{
				end = aR.h<string>(address, 'ψ', 'έ');
			}
			if (end - start > 256)
			{
				end = start + 256;
			}
			return TextByteUtil.Sk(address, start, end);
		}

		private ObjectVector ParseHeaders(string text)
		{
			ObjectVector headers = new ObjectVector();
			RjM.w(headers, text);
			return headers;
		}

		/// <summary>
		/// pJ(false) rebuilds the headers but reuses the last generated Date and Message-Id instead
		/// of creating new ones.
		/// </summary>
		public ObjectVector L()
		{
			pJ(false);
			return settings.C as ObjectVector;
		}

		public string u()
		{
			pJ(false);
			return messageHeaders;
		}

		private string FormatHeader(string name, string value, bool encode)
		{
			// With folding off, int.MaxValue is the width, so no field is ever folded.
			int maxLength = foldHeaders ? Wm : int.MaxValue;
			string header;
			if (encode)
			{
				header = gfz.T(name, value, maxLength);
			}
			else
			{
				header = gfz.v(TwoPartConcatProxy.B<string, string>(name, value, 'I', 89), maxLength);
			}
			return header;
		}

		private string CreateMessageId()
		{
			// Algorithm values: 6 for md5, 15 for sha256, 7 otherwise; the hash result is combined
			// with mailFrom by RdB.X.
			int algorithm = 7;
			if (TextByteUtil.Be("md5", h))
			{
				algorithm = 6;
			}
			else if (TextByteUtil.Be("sha256", h))
			{
				algorithm = 15;
			}
			return RvB.J<string, string, string>("<", RdB.X(RdB.v(this, algorithm), mailFrom), ">", 'ͬ', 858);
		}

		/// <summary>
		/// In the first branch the generated fields are skipped, and messageHeaders comes from sb()
		/// alone. Otherwise fields are added in a fixed order: To, From, Content-Type, Subject,
		/// Reply-To, Date, Message-Id, Cc, receipt fields, Priority, Importance, Sensitivity and
		/// finally sb(). Only generate == true creates a new Date or Message-Id for the "*" values.
		/// </summary>
		public void pJ(bool generate)
		{
			if (Fwa.K<string, string>(sb(), "\r\n", '{', 56))
			{
				messageHeaders = RjB.m<string>(sb(), 2, 394, 441);
				settings.C = ParseHeaders(messageHeaders);
			}
			else
			{
				Riw builder = new Riw();
				string to = this.ST();
				if (aR.h<string>(to, '×', '²') > 0)
				{
					builder.Fz(TwoPartConcatProxy.B<string, string>(FormatHeader("To: ", to, true), "\r\n", 'ώ', 990));
				}
				if (aR.h<string>(mailFrom, '˳', 'ʖ') > 0)
				{
					builder.Fz(TwoPartConcatProxy.B<string, string>(FormatHeader("From: ", mailFrom, true), "\r\n", 'ã', 243));
				}
				if (aR.h<string>(gfz.r(), 'ɖ', 'ȳ') > 0)
				{
					// The user's own Content-Type counts only at index 0 or directly after a CRLF.
					// For example, in "X: 1\r\nContent-Type: a", the CRLF at 4 plus 2 equals index
					// 6, so no charset field is added.
					int index = MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(sb(), 275, 'Ĵ'), "content-type:", 23, 93);
					bool hasContentType = index != -1 && (index <= 0 || nRn.h<string, string>(sb(), "\r\n", index, '˞', '˸') + 2 == index);
					if (!hasContentType)
					{
						builder.Fz(TwoPartConcatProxy.B<string, string>(FormatHeader("Content-Type: ", TwoPartConcatProxy.B<string, string>("text/plain; charset=", gfz.r(), '̛', 779), false), "\r\n", 'ȣ', 563));
					}
				}
				if (aR.h<string>(settings.L, 'έ', 'ψ') > 0)
				{
					builder.Fz(TwoPartConcatProxy.B<string, string>(FormatHeader("Subject: ", settings.L, true), "\r\n", 'ȧ', 567));
				}
				if (aR.h<string>(settings.x, 'ɚ', 'ȿ') > 0)
				{
					builder.Fz(TwoPartConcatProxy.B<string, string>(FormatHeader("Reply-To: ", settings.x, true), "\r\n", 'ì', 252));
				}
				string date = "";
				if (StringEqualsProxy.Q<string, string>(settings.q, "*", 480, 474))
				{
					if (generate)
					{
						settings.N = RdQ.X();
					}
					if (aR.h<string>(settings.N, 'κ', 'ϟ') > 0)
					{
						date = settings.N;
					}
				}
				else
				{
					date = settings.q;
				}
				if (aR.h<string>(date, 'ϛ', 'ξ') > 0)
				{
					builder.Fz(TwoPartConcatProxy.B<string, string>(FormatHeader("Date: ", date, false), "\r\n", 'º', 170));
				}
				string messageId = "";
				if (StringEqualsProxy.Q<string, string>(messageIdValue, "*", 207, 245))
				{
					if (generate)
					{
						generatedMessageId = CreateMessageId();
					}
					if (aR.h<string>(generatedMessageId, 'ʄ', 'ˡ') > 0)
					{
						messageId = generatedMessageId;
					}
				}
				else
				{
					messageId = messageIdValue;
				}
				if (aR.h<string>(messageId, '˙', 'ʼ') > 0)
				{
					builder.Fz(TwoPartConcatProxy.B<string, string>(FormatHeader("Message-Id: ", messageId, false), "\r\n", 'ϡ', 1009));
				}
				string cc = this.SX();
				if (aR.h<string>(cc, 'ϡ', '΄') > 0)
				{
					builder.Fz(TwoPartConcatProxy.B<string, string>(FormatHeader("Cc: ", cc, true), "\r\n", 'Ƹ', 424));
				}
				// These two fields skip FormatHeader, so they are neither folded nor encoded.
				if (aR.h<string>(returnReceiptTo, '¡', 'Ä') > 0)
				{
					builder.Fz(RvB.J<string, string, string>("Return-Receipt-To: ", returnReceiptTo, "\r\n", 'ʱ', 647));
				}
				if (aR.h<string>(dispositionNotificationTo, 'ǲ', 'Ɨ') > 0)
				{
					builder.Fz(RvB.J<string, string, string>("Disposition-Notification-To: ", dispositionNotificationTo, "\r\n", 'Ǟ', 488));
				}
				// Priority values 1 to 3 each add one field; 0 and any other value add nothing.
				// Importance and Sensitivity below follow the same pattern.
				switch (WW)
				{
					case 1:
					{
						builder.Fz("Priority: Normal\r\n");
						break;
					}
					case 2:
					{
						builder.Fz("Priority: Urgent\r\n");
						break;
					}
					case 3:
					{
						builder.Fz("Priority: Non-Urgent\r\n");
						break;
					}
				}
				switch (settings.A)
				{
					case 1:
					{
						builder.Fz("Importance: High\r\n");
						break;
					}
					case 2:
					{
						builder.Fz("Importance: Normal\r\n");
						break;
					}
					case 3:
					{
						builder.Fz("Importance: Low\r\n");
						break;
					}
				}
				switch (settings.Y)
				{
					case 1:
					{
						builder.Fz("Sensitivity: Personal\r\n");
						break;
					}
					case 2:
					{
						builder.Fz("Sensitivity: Private\r\n");
						break;
					}
					case 3:
					{
						builder.Fz("Sensitivity: Company-Confidential\r\n");
						break;
					}
				}
				if (sb().Length > 0)
				{
					builder.Fz(sb());
				}
				messageHeaders = builder.B();
				settings.C = ParseHeaders(messageHeaders);
			}
		}

		/// <summary>
		/// Requires a non-empty From (164) and at least one recipient of type 0, unless
		/// allowEmptyTo is set (165). Only type 0 recipients, the To list, satisfy this check, so
		/// Cc alone does not count.
		/// </summary>
		private void SendMessage(string verb)
		{
			if (aR.h<string>(mailFrom, 'ĭ', 'ň') == 0)
			{
				throw new CodedException(164, "Please specify a sender (From).");
			}
			bool hasTo = false;
			for (int index = 0; index < gjr.v(); index++)
			{
				if (Yr(index).L() == 0)
				{
					hasTo = true;
					break;
				}
			}
			if (!hasTo && !allowEmptyTo)
			{
				throw new CodedException(165, "Please specify a recepient (To).");
			}
			// RSET is sent only on a live connection; a queue file gets no RSET here, because
			// SendQueuedFile sends its own before replaying.
			if (gjq == null && settings.I)
			{
				this.Z("RSET");
			}
			// A non-empty settings.v (ReturnPath) replaces mailFrom as the envelope sender; either
			// one passes through ExtractAddress, which also caps its length at 256.
			P(kwo170n.FL.t<string, string, string, string>(verb, " FROM: <", ExtractAddress(aR.h<string>(settings.v, 'Ϗ', 'Ϊ') > 0 ? settings.v : mailFrom), ">", 851, '̇'), gjq);
			for (int index = 0; index < gjr.v(); index++)
			{
				RpQ recipient = Yr(index);
				if (aR.h<string>(recipient.Q(), 'æ', '\u0083') == 0)
				{
					continue;
				}
				try
				{
					string options = aR.h<string>(recipient.u(), '˭', 'ʈ') > 0 ? TwoPartConcatProxy.B<string, string>(" ", recipient.u(), 'Ǒ', 449) : "";
					P(kwo170n.FL.t<string, string, string, string>("RCPT TO: <", recipient.Q(), ">", options, 899, 'ϗ'), gjq);
				}
				catch (CodedException ex)
				{
					// A failed RCPT stops the send for type 0 only when settings.T is set, for
					// type 1 only when settings.B is set, and for type 2 only when base.F is set.
					// Any other type always stops. Otherwise the error is passed to base.B and the
					// loop goes on. For example, with settings.B off, a rejected Cc address is
					// recorded and the remaining recipients are still sent.
					bool stop = (recipient.L() != 0 || settings.T) && (recipient.L() != 1 || settings.B) && (recipient.L() != 2 || base.F);
					if (!stop)
					{
						base.B(ex);
					}
					else
					{
						throw;
					}
				}
			}
			P("DATA", gjq);
			// The header block is followed by an extra CRLF, giving the blank line that separates
			// headers from the body.
			base.i(TwoPartConcatProxy.B<string, string>(u(), "\r\n", '^', 78), gjq);
			byte[] body = Sb();
			long streamLength = this.Q();
			long total = streamLength + body.Length;
			// The stream base.t is sent only when Q() reports no length, and only if RZS.T accepts
			// base.t.F; its errors are swallowed.
			bool useStream = streamLength == 0L && base.t != null && base.t.F != null && RZS.T<System.IO.Stream>(base.t.F, 515, 'Ȱ');
			if (total != 0L || useStream)
			{
				// The total is stored in gja[0].q and totalBytesTransferred restarts at 0, so
				// progress events for this body count from zero against the total.
				gja[0].q = total;
				totalBytesTransferred = 0L;
				ds(0);
				ByteArrayBuilder data = (ByteArrayBuilder)new ByteArrayBuilder().J(body);
				P(Rjn.r(data).D(), 2, gjq);
				if (streamLength != 0L)
				{
					P(giv, 2, 1, false, gjq);
				}
				if (useStream)
				{
					try
					{
						this.L(base.t, 2, 1, false, gjq);
					}
					catch (System.Exception)
					{
					}
				}
				dh(0);
			}
			// The closing CRLF and "." line end the data; the final P checks the server's
			// acceptance when sending live.
			base.i("\r\n", gjq);
			P(".", gjq);
		}

		private void SendWithVerb(int action)
		{
			// Headers are built with generate true, so every send gets a new Date and Message-Id
			// when those fields are "*". Actions without a matching verb build the headers and
			// send nothing.
			pJ(true);
			switch (action)
			{
				case 8:
				{
					SendMessage("SOML");
					break;
				}
				case 7:
				{
					SendMessage("SAML");
					break;
				}
				case 9:
				{
					SendMessage("SEND");
					break;
				}
				case 3:
				{
					SendMessage("MAIL");
					break;
				}
			}
		}

		private void Expand()
		{
			this.Z(gfz.T("EXPN ", this.ST(), Wm));
		}

		private void Verify()
		{
			this.Z(gfz.T("VRFY ", this.ST(), Wm));
			RXH.a<System.Collections.ArrayList>(gjr, 493, 401);
			gjr.Add(new RpQ("", b, "", 0));
		}

		/// <summary>
		/// Clears only message fields and recipients; the credentials, the hello name, allowEmptyTo
		/// and the connection are kept.
		/// </summary>
		protected internal virtual void sj()
		{
			generatedMessageId = "";
			settings.N = "";
			settings.v = "";
			returnReceiptTo = "";
			dispositionNotificationTo = "";
			giv = "";
			messageText = "";
			gjp = "";
			settings.L = "";
			settings.x = "";
			mailFrom = "";
			messageIdValue = "*";
			settings.q = "*";
			WW = 0;
			settings.A = 0;
			settings.Y = 0;
			RXH.a<System.Collections.ArrayList>(gjr, 908, 1008);
		}

		internal override void bn()
		{
			hi = 3;
		}

		/// <summary>
		/// Does nothing when mI() is true. With no heloName set, the host name comes from
		/// HashtableProxy.O().
		/// </summary>
		private void Connect()
		{
			if (!mI())
			{
				string hostName = heloName;
				if (aR.h<string>(heloName, 'ǟ', 'ƺ') == 0)
				{
					hostName = HashtableProxy.O();
				}
				YW(2, "Connecting to mail server.");
				base.v();
				bool greetingRead = false;
				try
				{
					int sslMode = br();
					// Mode 2, or mode 0 with mK() equal to G or F, reads the greeting, greets,
					// sends STARTTLS and calls mg(). Greeting again afterwards is required because
					// the server forgets EHLO state after STARTTLS. Other values of modes 0 and 1
					// call mg() before the greeting; any other mode calls neither.
					bool startTls = sslMode == 2 || (sslMode == 0 && (mK() == G || mK() == F));
					if (startTls)
					{
						this.Z(null);
						greetingRead = true;
						SendHello(hostName);
						this.Z("STARTTLS");
						mg();
					}
					else if (sslMode == 0 || sslMode == 1)
					{
						mg();
					}
					// greetingRead keeps the greeting from being read twice in the STARTTLS path.
					if (!greetingRead)
					{
						this.Z(null);
					}
					SendHello(hostName);
					Rpi encoder = new Rpi(null, ((ComponentCore)this).A);
					encoder.uA = 1;
					encoder.vX(false);
					switch (A)
					{
						case 0:
						{
							// LOGIN runs only when both settings.d and settings.u are non-empty;
							// otherwise the session continues without authenticating. The second
							// value goes through SendHiddenCommand, so the log shows asterisks.
							if (aR.h<string>(settings.d, 'ŝ', 'ĸ') > 0 && aR.h<string>(settings.u, 'ǃ', 'Ʀ') > 0)
							{
								this.Z("AUTH LOGIN");
								encoder.u(TextByteUtil.HP(settings.d));
								encoder.vu(2);
								this.Z(Asn1Codec.PemEncodingHelper.DecodeAsciiText(encoder.P()));
								encoder.u(TextByteUtil.HP(settings.u));
								encoder.vu(2);
								SendHiddenCommand(Asn1Codec.PemEncodingHelper.DecodeAsciiText(encoder.P()), "********");
							}
							break;
						}
						case 1:
						{
							this.Z("AUTH CRAM-MD5");
							// The challenge is the text after the first space of the 334 reply in
							// b; D computes the response from it and both credentials.
							string challenge = TextByteUtil.BI(b, MelmeTro.OdataOps.DeleteTable.t<string, string>(b, " ", 746, 672) + 1);
							this.Z(Asn1Codec.PemEncodingHelper.DecodeAsciiText(D(TextByteUtil.HP(challenge), settings.d, settings.u)));
							break;
						}
						case 2:
						{
							this.Z(TwoPartConcatProxy.B<string, string>("AUTH NTLM ", base.B("NTLM", settings.d, settings.u, mV(), ""), '̻', 811));
							this.Z(base.B("NTLM", settings.d, settings.u, mV(), TextByteUtil.BI(b, MelmeTro.OdataOps.DeleteTable.t<string, string>(b, " ", 59, 113))));
							break;
						}
						case 6:
						{
							string servicePrincipal = bO();
							// With no principal from bO(), "SMTP/" plus mV() is used.
							if (servicePrincipal == null || aR.h<string>(servicePrincipal, 'Ϭ', 'Ή') == 0)
							{
								servicePrincipal = TwoPartConcatProxy.B<string, string>("SMTP/", mV(), ')', 57);
							}
							this.Z(TwoPartConcatProxy.B<string, string>("AUTH GSSAPI ", base.B("Kerberos", settings.d, settings.u, servicePrincipal, ""), 'ʾ', 686));
							this.Z(base.a(TextByteUtil.BI(b, MelmeTro.OdataOps.DeleteTable.t<string, string>(b, " ", 9, 67) + 1), settings.d));
							break;
						}
						case 7:
						{
							SaslXOAuth2Mechanism oauth = new SaslXOAuth2Mechanism();
							oauth.a(1);
							SendHiddenCommand(TwoPartConcatProxy.B<string, string>("AUTH XOAUTH2 ", oauth.cj(settings.d, settings.u, base.G), 'ϖ', 966), "AUTH XOAUTH2 ********");
							// A 334 reply here means the server refused the token. Its decoded
							// detail is kept for the error, an empty line ends the exchange, and
							// code 161 is thrown.
							if (Fwa.K<string, string>(b, "334 ", 'ά', 1007))
							{
								string detail = TextByteUtil.BI(b, 4);
								detail = SE.V<string>(detail, 927, 943);
								detail = Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.P(detail));
								SendRawLine("\r\n");
								throw new CodedException(161, RvB.J<string, string, string>("SMTP protocol error.  Invalid SASL XOAUTH2 credentials. ", detail, ".", 'ʽ', 651));
							}
							break;
						}
						case 4:
						{
							SaslPlainMechanism plain = new SaslPlainMechanism();
							plain.a(1);
							SendHiddenCommand("AUTH PLAIN " + plain.cj(settings.d, settings.u, base.G), "AUTH PLAIN ********");
							break;
						}
					}
				}
				catch (CodedException)
				{
					Disconnect();
					throw;
				}
			}
		}

		private void Disconnect()
		{
			if (mI())
			{
				// QUIT and Ft(false) each have their own try, so a failed QUIT still lets the
				// connection close, and neither failure reaches the caller.
				try
				{
					YW(2, "Forcing disconnection from SMTP server.");
					this.Z("QUIT");
				}
				catch (System.Exception)
				{
				}
				try
				{
					Ft(false);
				}
				catch (System.Exception)
				{
				}
			}
		}

		internal void Sk()
		{
			base.u();
		}

		public bool Sc()
		{
			return currentAction == 0;
		}

		/// <summary>
		/// Action 0 only calls be(). stayConnected is decided before the action runs, so an action
		/// that connects by itself is followed by a disconnect. For example, sd() alone connects,
		/// sends and disconnects, while D() followed by sd() keeps the connection.
		/// </summary>
		protected internal void pZ(int action)
		{
			if (action == 0)
			{
				be();
			}
			else
			{
				object syncRoot;
				Yd.w<object>(syncRoot = ((ComponentCore)this).A, 352, 343);
				try
				{
					if (currentAction != 0)
					{
						throw new CodedException(o, "Busy performing current action.");
					}
					this.Sk();
					currentAction = action;
				}
				finally
				{
					MonitorExitProxy.e<object>(syncRoot, 698, 'ˎ');
				}
				bool stayConnected = mI() || action == 1;
				try
				{
					switch (action)
					{
						case 3:
						case 7:
						case 8:
						case 9:
						{
							// While a queue file is open (gjq set), no connection is made and the
							// commands go into the file.
							if (gjq == null)
							{
								Connect();
							}
							this.SendWithVerb(action);
							break;
						}
						case 1:
						{
							Connect();
							break;
						}
						case 2:
						{
							Disconnect();
							break;
						}
						case 4:
						{
							sj();
							break;
						}
						case 5:
						{
							Connect();
							this.Expand();
							break;
						}
						case 6:
						{
							Connect();
							this.Verify();
							break;
						}
						case 10:
						{
							Connect();
							if (aR.h<string>(rawCommand, '¤', 'Á') > 0)
							{
								this.Z(rawCommand);
							}
							break;
						}
					}
				}
				finally
				{
					// An error stored in gga is thrown from this finally block and replaces any
					// exception the action threw. Code 201 also calls Ft(false) first, and
					// currentAction is reset to 0 in every case.
					CodedException error = (CodedException)gga;
					if (!stayConnected)
					{
						Disconnect();
					}
					Yd.w<object>(syncRoot = ((ComponentCore)this).A, 110, 89);
					try
					{
						try
						{
							if (error != null)
							{
								if (error.T() == 201)
								{
									Ft(false);
								}
								throw error;
							}
						}
						finally
						{
							currentAction = 0;
						}
					}
					finally
					{
						System.Threading.Monitor.Exit(syncRoot);
					}
					((ComponentCore)this).B();
				}
			}
		}

		public int Sj()
		{
			return currentAction;
		}

		public RpQ Yr(int index)
		{
			// YC throws 202 for an index outside gjr and fills a null slot with a new RpQ, so Yr
			// never returns null.
			this.YC(index);
			return (RpQ)gjr.i(index);
		}

		internal void YC(int index)
		{
			if (!(index >= 0 && index < gjr.v()))
			{
				throw new CodedException(202, "Invalid MessageRecipientIndex");
			}
			if (gjr.i(index) == null)
			{
				gjr.f(new RpQ(), index);
			}
		}

		public ObjectVector SW()
		{
			return gjr;
		}

		public void YH(string value)
		{
			// settings.d is the first credential passed to every mechanism in Connect; LOGIN needs
			// it and settings.u both non-empty.
			settings.d = value != null ? value : "";
		}

		public string Sv()
		{
			return settings.d;
		}

		public void YJ(string value)
		{
			settings.u = value != null ? value : "";
		}

		public string Sq()
		{
			return settings.u;
		}

		public string So()
		{
			return mV();
		}

		public void Yf(string value)
		{
			try
			{
				this.Fk(value);
			}
			catch (CodedException)
			{
				throw;
			}
		}

		public int SG()
		{
			return mK();
		}

		public void YQ(int value)
		{
			FP(value);
		}

		public string Se()
		{
			return mailFrom;
		}

		public void YZ(string value)
		{
			mailFrom = value != null ? value : "";
		}

		public void dr(string value)
		{
			// RYY.i stores this value as the type 0 recipients that ST reads back. Type 1 (dC)
			// goes into the Cc header. Type 2 (dH) is never written to the headers and is governed
			// by StopOnBccErrors.
			RYY.i(gjr, value != null ? value : "", 0);
		}

		public string ST()
		{
			return RYY.f(gjr, 0);
		}

		public void dC(string value)
		{
			RYY.i(gjr, value != null ? value : "", 1);
		}

		public string SX()
		{
			return RYY.f(gjr, 1);
		}

		public void dH(string value)
		{
			RYY.i(gjr, value != null ? value : "", 2);
		}

		public string Sy()
		{
			return RYY.f(gjr, 2);
		}

		public string SN()
		{
			return settings.v;
		}

		public void dJ(string value)
		{
			// The value set here replaces the From address in MAIL FROM when it is non-empty.
			settings.v = TextByteUtil.H(value);
		}

		public string SL()
		{
			return settings.x;
		}

		public void df(string value)
		{
			settings.x = value != null ? value : "";
		}

		/// <summary>
		/// While settings.q is "*", the last generated date is returned if there is one; otherwise
		/// the stored value, possibly "*", is returned.
		/// </summary>
		public string Su()
		{
			string date;
			if (StringEqualsProxy.Q<string, string>(settings.q, "*", 238, 212) && aR.h<string>(settings.N, 'K', '.') > 0)
			{
				date = settings.N;
			}
			else
			{
				date = settings.q;
			}
			return date;
		}

		public void dQ(string value)
		{
			settings.q = value;
		}

		public string Sh()
		{
			return settings.L;
		}

		public void dZ(string value)
		{
			settings.L = value != null ? value : "";
		}

		public virtual string sb()
		{
			return gjp;
		}

		public void er(string value)
		{
			eC(value);
		}

		protected internal string SF()
		{
			return gjp;
		}

		protected internal void eC(string value)
		{
			gjp = RdH.C(value);
		}

		public byte[] Sb()
		{
			// Encoding is lazy; if gfz.S fails, the empty default ComponentCore.gfr is cached, and
			// the failure is not reported.
			if (messageBytes == null)
			{
				try
				{
					messageBytes = gfz.S(messageText);
				}
				catch (CodedException)
				{
					messageBytes = ComponentCore.gfr;
				}
			}
			return messageBytes;
		}

		/// <summary>
		/// Setting the bytes directly leaves messageText untouched, but Sm then decodes these bytes
		/// instead.
		/// </summary>
		public void eH(byte[] value)
		{
			messageBytes = value;
		}

		public string Sm()
		{
			string text;
			// The bytes are decoded with the gfz.r() charset; if that fails, they are read as
			// ASCII.
			if (messageBytes != null)
			{
				try
				{
					text = TextByteUtil.BO(messageBytes, gfz.r());
				}
				catch (CodedException)
				{
					text = Asn1Codec.PemEncodingHelper.DecodeAsciiText(messageBytes);
				}
			}
			else
			{
				text = messageText;
			}
			return text;
		}

		public void eJ(string value)
		{
			messageText = value != null ? value : "";
			messageBytes = null;
		}

		public string Sp()
		{
			return heloName;
		}

		public void ef(string value)
		{
			heloName = value != null ? value : "";
		}

		public bool SI()
		{
			return allowEmptyTo;
		}

		public void eQ(bool value)
		{
			allowEmptyTo = value;
		}

		public int Sz()
		{
			return Wm;
		}

		public void eZ(int value)
		{
			Wm = value > 0 ? value : 0;
		}

		/// <summary>
		/// An empty command only connects, since action 10 sends rawCommand only when it is
		/// non-empty.
		/// </summary>
		public void @or(string command)
		{
			rawCommand = command != null ? command : "";
			this.pZ(10);
		}

		public bool DR()
		{
			return base.x;
		}

		public void oC(bool value)
		{
			base.x = value;
		}

		private void OpenQueueFile(string path)
		{
			object syncRoot;
			// Yd.w takes the lock that Monitor.Exit releases below; the nested CloseQueueFile
			// takes the same lock again, which Monitor allows on the same thread.
			Yd.w<object>(syncRoot = ((ComponentCore)this).A, 923, 940);
			try
			{
				try
				{
					CloseQueueFile();
					gjq = (StreamWrapperBase)(System.IO.Stream)new RCd((System.IO.Stream)(StreamWrapperBase)new RiM(path));
				}
				catch (System.IO.IOException ex)
				{
					// Open failures are reported with code ComponentCore.c; any stream opened
					// earlier has already been closed.
					throw new CodedException(ComponentCore.c, EYR.T<System.Exception>(ex, 924, 'ϼ'));
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(syncRoot);
			}
		}

		private void CloseQueueFile()
		{
			object syncRoot;
			Yd.w<object>(syncRoot = ((ComponentCore)this).A, 578, 629);
			try
			{
				if (gjq != null)
				{
					try
					{
						try
						{
							gjq.bF();
						}
						catch (System.IO.IOException)
						{
						}
					}
					finally
					{
						// gjq is cleared even when bF fails, so a failed close never leaves pZ
						// writing to a broken queue stream.
						gjq = null;
					}
				}
			}
			finally
			{
				MonitorExitProxy.e<object>(syncRoot, 481, 'ƕ');
			}
		}

		public void oJ(int value)
		{
			WW = value;
		}

		public int DD()
		{
			return WW;
		}

		public void of(int value)
		{
			settings.Y = value;
		}

		public int DA()
		{
			return settings.Y;
		}

		public string Dk()
		{
			return returnReceiptTo;
		}

		public void oQ(string value)
		{
			returnReceiptTo = TextByteUtil.H(value);
		}

		public int Dc()
		{
			return settings.A;
		}

		public void oZ(int value)
		{
			settings.A = value;
		}

		public string Dj()
		{
			string messageId;
			if (StringEqualsProxy.Q<string, string>(messageIdValue, "*", 864, 858) && aR.h<string>(generatedMessageId, 'ʺ', '˟') > 0)
			{
				messageId = generatedMessageId;
			}
			else
			{
				messageId = messageIdValue;
			}
			return messageId;
		}

		public void xr(string value)
		{
			// Null, empty and "*" are stored unchanged. Otherwise leading '<' and trailing '>' are
			// stripped and the result is rewrapped with RdB.X and the current mailFrom. For
			// example, "<<abc>>" becomes "<" + RdB.X("abc", mailFrom) + ">", so From should be set
			// before this call.
			if (!(value == null || aR.h<string>(value, '̠', 'ͅ') <= 0 || StringEqualsProxy.Q<string, string>(value, "*", 942, 916)))
			{
				int start = 0;
				int end = aR.h<string>(value, '\u0018', '}');
				while (start < aR.h<string>(value, 'ĝ', 'Ÿ') && RBg.m<string>(value, start, 'ƒ', 'ƞ') == '<')
				{
					start++;
				}
				while (end > start && RBg.m<string>(value, end - 1, 'ǜ', 'ǐ') == '>')
				{
					end--;
				}
				value = TextByteUtil.Sk(value, start, end);
				value = "<" + RdB.X(value, mailFrom) + ">";
			}
			messageIdValue = value;
		}

		public string DW()
		{
			return dispositionNotificationTo;
		}

		public void xC(string value)
		{
			dispositionNotificationTo = TextByteUtil.H(value);
		}

		public override void lY(string certificate, int status, string description, string extra)
		{
			if (events != null)
			{
				events.ec(certificate, status, description);
			}
		}

		public override void YY(int code, string description)
		{
			if (code == 0)
			{
				YW(2, "Connected.");
			}
			else
			{
				base.B(new CodedException(162, "Error communicating with server."));
			}
		}

		public override void YU(int code, string description)
		{
			if (code == 0)
			{
				YW(2, "Disconnected.");
			}
			else
			{
				base.B(new CodedException(162, "Error communicating with server."));
			}
		}

		public override void ds(int direction)
		{
			if (events != null)
			{
				events.nV(direction);
			}
		}

		public override void cc(int direction, long bytesTransferred, byte[] data)
		{
			if (events != null)
			{
				// Instead of the raw data, the value gja[direction].u derives from the byte count
				// is forwarded.
				events.eI(direction, bytesTransferred, gja[direction].u(bytesTransferred));
			}
		}

		public override void dh(int direction)
		{
			if (events != null)
			{
				events.nz(direction);
			}
		}

		public override void YI(int code, string message)
		{
			if (events != null)
			{
				events.IF(code, message);
			}
		}

		public override void YW(int level, string message)
		{
			if (events != null)
			{
				events.IM(level, message);
			}
		}

		/// <summary>
		/// Called from P for each 2xx reply line during EXPN (action 5), with the reply text after
		/// the code.
		/// </summary>
		public virtual void xH(string address)
		{
			if (events != null)
			{
				events.nF(address);
			}
		}
	}
}

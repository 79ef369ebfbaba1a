/*
 * Encrypts, decrypts and parses JWE tokens in compact serialization, reading input from a stream,
 * a file or an in-memory buffer and writing to a stream, a file or m_outputData. Getters and
 * setters fill m_jwe's header object and the shared m_state; the public entry points ti, tr and tQ
 * then run CheckAndOpenFiles, the per-algorithm key handling and CloseFiles in that order. Key
 * handling covers certificate keys (RZC or ECDH agreement), raw symmetric keys (direct use, EuQ
 * wrapping or RuB) and PBKDF2 from a password. Each path hands the content key to RZH, which
 * encrypts or decrypts the body. Errors are raised as CodedException with numeric codes, and
 * header members and errors are forwarded to an FnZ owner when one was given.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class RZp : ComponentCore
	{
		/// <summary>
		/// Token model: y is the header object, and Q, irf, c and V hold token parts two to five.
		/// </summary>
		private RZL m_jwe;
		/// <summary>
		/// Bytes written when no output stream or file is set; copied in by CloseFiles and returned
		/// by i().
		/// </summary>
		private GrowableByteBuffer m_outputData;
		/// <summary>
		/// Password for the wU() algorithms, fed to PBKDF2.
		/// </summary>
		private GrowableByteBuffer m_keyPassword;
		/// <summary>
		/// Header entries collected by v() and by ParseHeader; handed to the header object before
		/// encryption.
		/// </summary>
		private ObjectVector m_header;
		private long m_inputLength;
		/// <summary>
		/// Set only through g(); under strict validation a decrypted token's algorithm must equal
		/// it.
		/// </summary>
		private int m_encryptionAlgorithm;
		/// <summary>
		/// Whether CloseFiles closes the input stream; decided anew by every CheckAndOpenFiles.
		/// </summary>
		private bool m_closeInput;
		private bool m_closeOutput;
		/// <summary>
		/// Output stream set by Z(), or opened by CheckAndOpenFiles when none was given.
		/// </summary>
		private StreamWrapperBase m_outputStream;
		/// <summary>
		/// Owner that receives errors and header notifications; null unless the constructor's owner
		/// is an FnZ.
		/// </summary>
		protected internal FnZ b;
		private int m_saltLength;
		private int m_pbes2Count;
		private bool m_strictValidation;
		/// <summary>
		/// Shared state: M input path, h output path, V key, f certificate, g input stream, j and l
		/// close flags for caller streams, t overwrite flag, y serialization mode.
		/// </summary>
		private FgM.alf m_state;
		// The most PBES2 iterations a token may ask for; this class uses 1000 unless told otherwise.
		private const int MaxPbes2Count = 1000000;

		public RZp(object owner, object resource)
			: base(resource)
		{
			// Buffers are created before Initialize, which clears them and so needs them non-null.
			m_state = new FgM.alf();
			m_jwe = new RZL();
			W = new GrowableByteBuffer();
			m_outputData = new GrowableByteBuffer();
			m_state.M = new GrowableByteBuffer();
			m_state.h = new GrowableByteBuffer();
			m_state.V = new FpS();
			m_keyPassword = new GrowableByteBuffer();
			m_state.f = null;
			m_header = new ObjectVector();
			m_closeInput = false;
			m_closeOutput = false;
			m_state.g = null;
			m_outputStream = null;
			// Streams the caller supplies are closed after processing unless these flags are
			// turned off.
			m_state.j = true;
			m_state.l = true;

			b = null;
			if (owner is FnZ)
			{
				b = (FnZ)owner;
			}

			// Initialize resets base.D and the algorithm fields, so the defaults below are set
			// after it.
			Initialize();

			// Mode 0 is compact serialization, the only one WriteCompact can write.
			m_state.y = 0;
			base.D = 0;
			m_saltLength = 16;
			m_pbes2Count = 1000;
			m_strictValidation = false;
		}

		/// <summary>
		/// Sets W, the in-memory input used when neither an input stream nor an input path is set.
		/// </summary>
		public void r(byte[] value)
		{
			W.SR(value);
		}

		public byte[] P()
		{
			return W.w();
		}

		public string u()
		{
			return m_state.M.i();
		}

		public void D(string value)
		{
			m_state.M.m(value);
		}

		public string L()
		{
			return m_state.h.i();
		}

		public void B(string value)
		{
			m_state.h.m(value);
		}

		/// <summary>
		/// Output bytes from the last run, filled only when output went to memory.
		/// </summary>
		public byte[] i()
		{
			return m_outputData.w();
		}

		public string r()
		{
			return m_jwe.y.v();
		}

		public void y(string value)
		{
			m_jwe.y.D(value);
		}

		public int Q()
		{
			return GetCompression(m_jwe.y.T());
		}

		/// <summary>
		/// Only 0 (none) and 1 ("DEF") are accepted; any other value throws 102.
		/// </summary>
		public void m(int value)
		{
			m_jwe.y.H(GetCompressionString(value));
		}

		public int y()
		{
			return m_jwe.y.J();
		}

		public void C(int value)
		{
			// Kept in base.S as well, where strict validation compares it with the token's enc.
			base.S = value;
			m_jwe.y.pZ(value);
		}

		public int f()
		{
			return m_jwe.y.w();
		}

		public void g(int value)
		{
			// Kept locally as well, where strict validation compares it with the token's alg.
			m_encryptionAlgorithm = value;
			m_jwe.y.r(value);
		}

		public string H()
		{
			return m_keyPassword.i();
		}

		public void S(string value)
		{
			m_keyPassword.m(value);
		}

		public byte[] E()
		{
			return m_state.V.u() as byte[];
		}

		public void J(byte[] value)
		{
			m_state.V.vv(value);
		}

		public bool a()
		{
			return m_state.t;
		}

		public void f(bool value)
		{
			m_state.t = value;
		}

		public int w()
		{
			return base.D;
		}

		public void Q(int value)
		{
			base.D = value;
		}

		public ObjectVector tP()
		{
			return m_header;
		}

		public void P(RSS value)
		{
			m_state.f = value;
		}

		public RSS tu()
		{
			return m_state.f;
		}

		/// <summary>
		/// Resets all buffers, key material and header state; settings such as PBES2 count and
		/// close flags stay as they are.
		/// </summary>
		public void tL()
		{
			Initialize();
		}

		public void ti()
		{
			Encrypt();
		}

		public void tr()
		{
			Decrypt();
		}

		public void tQ()
		{
			Parse();
		}

		/// <summary>
		/// Adds an extra header entry that EncryptContent passes to the header object.
		/// </summary>
		public void v(string section, string key, int value)
		{
			RZw.O(m_header, section, key, value);
		}

		public void K(StreamWrapperBase value)
		{
			m_state.g = value;
		}

		public void Z(StreamWrapperBase value)
		{
			m_outputStream = value;
		}

		/// <summary>
		/// Each named setting is read when setting.a() is true and returns its current value as
		/// text; otherwise it is written and "" is returned. Names not matched here go to the base
		/// class.
		/// </summary>
		protected internal override string dx(RTZ setting)
		{
			if (setting.y("SerializationMethod"))
			{
				if (setting.a())
				{
					return (string)ConcatProxy.K<object, object>("", m_state.y, 'Ö', '©');
				}
				m_state.y = setting.yx();
			}
			else if (setting.y("PBES2Count"))
			{
				if (setting.a())
				{
					return (string)ConcatProxy.K<object, object>("", m_pbes2Count, 'Ȩ', 'ɗ');
				}
				m_pbes2Count = setting.yx();
			}
			else if (setting.y("PBES2SaltLength"))
			{
				if (setting.a())
				{
					return (string)ConcatProxy.K<object, object>("", m_saltLength, '\u007F', '\0');
				}
				m_saltLength = setting.yx();
			}
			else if (setting.y("CloseInputStreamAfterProcess"))
			{
				if (setting.a())
				{
					return (string)ConcatProxy.K<object, object>("", m_state.j, 'Ϻ', '΅');
				}
				m_state.j = setting.B();
			}
			else if (setting.y("CloseOutputStreamAfterProcess"))
			{
				if (setting.a())
				{
					return (string)ConcatProxy.K<object, object>("", m_state.l, '\u001C', 'c');
				}
				m_state.l = setting.B();
			}
			else if (setting.y("CompressionAlgorithm"))
			{
				if (setting.a())
				{
					return (string)ConcatProxy.K<object, object>("", this.Q(), '%', 'Z');
				}
				m(setting.yx());
			}
			else if (setting.y("PartyUInfo"))
			{
				if (setting.a())
				{
					return (string)m_jwe.y.D();
				}
				m_jwe.y.J(setting.m());
			}
			else if (setting.y("PartyVInfo"))
			{
				if (setting.a())
				{
					return (string)m_jwe.y.K();
				}
				m_jwe.y.Q(setting.m());
			}
			else if (setting.y("StrictValidation"))
			{
				if (setting.a())
				{
					return (string)ConcatProxy.K<object, object>("", m_strictValidation, '\u0013', 'l');
				}
				m_strictValidation = setting.B();
			}
			else if (setting.y("KeyEncoding"))
			{
				if (setting.a())
				{
					return (string)ConcatProxy.K<object, object>("", base.D, 'ő', 'Į');
				}
				base.D = setting.yx();
			}
			else if (setting.y("RawHeader") && setting.a())
			{
				return "" + m_jwe.y.ToString();
			}
			else
			{
				return base.dx(setting);
			}
			return "";
		}

		/// <summary>
		/// Clears every per-run value but keeps configured settings; called by the constructor and
		/// by tL().
		/// </summary>
		private void Initialize()
		{
			m_jwe.T();
			W.D();
			m_outputData.D();
			m_state.M.D();
			m_state.h.D();
			m_state.V.X();
			m_keyPassword.D();
			// Empties m_header so no entries from an earlier run remain.
			RXH.a<System.Collections.ArrayList>(m_header, 484, 408);
			m_state.t = false;
			m_closeInput = false;
			m_closeOutput = false;
			m_state.f = null;
			m_inputLength = 0L;
			m_state.c = 0L;
			base.S = 0;
			m_encryptionAlgorithm = 0;
		}

		/// <summary>
		/// Input is chosen in this order: the stream from K(), the file at m_state.M, then W.
		/// Output is chosen as: the stream from Z(), the file at m_state.h, then a memory stream.
		/// Streams opened here are always marked for closing; caller streams are closed only when j
		/// or l is set.
		/// </summary>
		private void CheckAndOpenFiles()
		{
			m_inputLength = m_state.c = 0L;
			// Refuses to replace an existing output file unless m_state.t is set; checked before
			// any stream is opened, so nothing is created on this error.
			if (m_outputStream == null && m_state.h.O() > 0 && !m_state.t && Fnp.E(m_state.h.i()))
			{
				throw new CodedException(107, "OutputFile already exists and Overwrite is False.");
			}

			m_closeInput = m_closeOutput = false;

			if (m_state.g == null)
			{
				m_closeInput = true;
				if (m_state.M.O() > 0)
				{
					try
					{
						m_state.g = new RiX(m_state.M.i());
					}
					catch (FileNotFoundException ex)
					{
						throw new CodedException(305, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'Ε', 901));
					}
				}
				else
				{
					m_state.g = new RiB(W.w());
				}
			}
			else
			{
				m_closeInput = m_state.j;
			}

			try
			{
				m_inputLength = m_state.g.bh();
			}
			catch (IOException)
			{
				m_inputLength = -1L;
			}

			if (m_outputStream == null)
			{
				m_closeOutput = true;
				if (m_state.h.O() > 0)
				{
					try
					{
						m_outputStream = new RiM(m_state.h.i());
					}
					catch (FileNotFoundException ex)
					{
						// The input may already be open here, so it is closed before the error
						// leaves.
						CloseFiles();
						throw new CodedException(s, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'Ⱥ', 554));
					}
					catch
					{
						CloseFiles();
						throw;
					}
				}
				else
				{
					m_outputStream = new MemoryStreamWrapper();
				}
			}
			else
			{
				m_closeOutput = m_state.l;
			}
		}

		/// <summary>
		/// Closes only what CheckAndOpenFiles marked, then nulls the field so the next run opens
		/// fresh streams.
		/// </summary>
		private void CloseFiles()
		{
			try
			{
				if (m_closeInput && m_state.g != null)
				{
					m_state.g.bF();
					m_state.g = null;
				}
				if (m_closeOutput && m_outputStream != null)
				{
					// Memory output must be copied before bF(), because the stream is dropped
					// right after.
					if (m_outputStream is MemoryStreamWrapper)
					{
						m_outputData.SR(((MemoryStreamWrapper)m_outputStream).Q());
					}
					m_outputStream.bF();
					m_outputStream = null;
				}
			}
			catch (IOException)
			{
				throw new CodedException(304, "Error writing data.");
			}
		}

		/// <summary>
		/// Key material is checked before any stream is opened, so a missing key creates no output
		/// file. Example: a wU() algorithm with an empty password throws 108.
		/// </summary>
		private void Encrypt()
		{
			if ((m_jwe.y.wP() || m_jwe.y.wn()) && !HasCertificate())
			{
				throw new CodedException(110, "Certificate (or RecipientCert) must be set for the selected algorithm.");
			}
			if ((m_jwe.y.wI() || m_jwe.y.wA() || m_jwe.y.wb()) && m_state.V.K() <= 0)
			{
				throw new CodedException(109, "Key must be set for the selected algorithm.");
			}
			if (m_jwe.y.wU() && m_keyPassword.O() <= 0)
			{
				throw new CodedException(108, "KeyPassword must be set for the selected algorithm.");
			}

			CheckAndOpenFiles();
			try
			{
				// EncryptContent fills the token parts and WriteCompact writes them; the finally
				// makes sure streams are closed even when either throws.
				EncryptContent(m_jwe);
				WriteCompact(m_jwe);
			}
			finally
			{
				CloseFiles();
			}
		}

		/// <summary>
		/// Reads the whole input as token text, parses it into m_jwe and writes the decrypted
		/// content to the output.
		/// </summary>
		private void Decrypt()
		{
			CheckAndOpenFiles();
			try
			{
				GrowableByteBuffer token = new GrowableByteBuffer();
				RZa.m(m_state.g, token);
				ParseToken(token.i(), m_jwe);
				DecryptContent(m_jwe);
			}
			finally
			{
				CloseFiles();
			}
		}

		/// <summary>
		/// Same as Decrypt without the decryption, so header values and notifications are available
		/// afterwards.
		/// </summary>
		private void Parse()
		{
			CheckAndOpenFiles();
			try
			{
				GrowableByteBuffer token = new GrowableByteBuffer();
				RZa.m(m_state.g, token);
				ParseToken(token.i(), m_jwe);
			}
			finally
			{
				CloseFiles();
			}
		}

		/// <summary>
		/// Reads the full input into memory, then picks the key path from the header's algorithm
		/// tests; each path fills the encrypted key and has RZH produce the remaining parts.
		/// </summary>
		private void EncryptContent(RZL jwe)
		{
			GrowableByteBuffer data = new GrowableByteBuffer();
			RZa.m(m_state.g, data);
			m_jwe.y.ww(m_header);

			if (jwe.y.wP())
			{
				EncryptRsa(m_state.f, data.w(), jwe);
			}
			else if (jwe.y.wI())
			{
				FpS key = new FpS();
				// Converts the stored key with Fnp.w using base.D (the KeyEncoding setting) before
				// use.
				Fnp.w(m_state.V, base.D, key);
				EncryptDirect(key.u(), data.w(), jwe);
			}
			else if (jwe.y.wb() || jwe.y.wA())
			{
				FpS key = new FpS();
				Fnp.w(m_state.V, base.D, key);
				EncryptAesKeyWrap(key.u(), data.w(), jwe);
			}
			else if (jwe.y.wU())
			{
				// The current count is written into the header, where EncryptPbes2 reads it and
				// the token carries it.
				jwe.y.pf(m_pbes2Count);
				EncryptPbes2(m_keyPassword.i(), m_saltLength, data.w(), jwe);
			}
			else if (jwe.y.wn())
			{
				EncryptEcdh(m_state.f, data.w(), jwe);
			}
			else
			{
				throw new CodedException(104, "Unsupported EncryptionAlgorithm.");
			}
		}

		private void DecryptContent(RZL jwe)
		{
			byte[] data = null;

			// Both expected values are reset to 0 by Initialize, so with strict validation on they
			// must be set again through g() and C() after tL().
			if (m_strictValidation)
			{
				if (jwe.y.w() != m_encryptionAlgorithm)
				{
					throw new CodedException(115, "Error decrypting: Invalid EncryptionAlgorithm.");
				}
				if (jwe.y.J() != base.S)
				{
					throw new CodedException(115, "Error decrypting: Invalid ContentEncryptionAlgorithm.");
				}
			}

			if (jwe.y.wP())
			{
				data = DecryptRsa(m_state.f, jwe);
			}
			else if (jwe.y.wI())
			{
				FpS key = new FpS();
				Fnp.w(m_state.V, base.D, key);
				data = DecryptDirect(key.u(), jwe);
			}
			else if (jwe.y.wb() || jwe.y.wA())
			{
				FpS key = new FpS();
				Fnp.w(m_state.V, base.D, key);
				data = DecryptAesKeyWrap(key.u(), jwe);
			}
			else if (jwe.y.wU())
			{
				data = DecryptPbes2(m_keyPassword.i(), jwe);
				// Adopts the token's iteration count so it can be read back through the PBES2Count
				// setting.
				m_pbes2Count = jwe.y.X();
			}
			else if (jwe.y.wn())
			{
				data = DecryptEcdh(m_state.f, jwe);
			}
			else
			{
				throw new CodedException(104, "Unsupported EncryptionAlgorithm.");
			}

			try
			{
				// A null result writes nothing and is not reported as an error.
				if (data != null)
				{
					m_outputStream.ck(data, 0, data.Length);
				}
			}
			catch (IOException ex)
			{
				throw new CodedException(ex, 112, "Error writing data.");
			}
		}

		/// <summary>
		/// Writes header, encrypted key, irf, c and V joined by '.', giving five parts. Empty Q,
		/// irf or V leave two adjacent dots; c is always encoded. Example: no encrypted key gives
		/// "header..irf.c.V".
		/// </summary>
		private void WriteCompact(RZL jwe)
		{
			GrowableByteBuffer token = new GrowableByteBuffer();
			if (m_state.y == 0)
			{
				jwe.y.wU(token);
				token.SD('.');
				if (jwe.Q.O() > 0)
				{
					Fnp.C(jwe.Q.w(), 0, jwe.Q.O(), token);
				}
				token.SD('.');
				if (jwe.irf.O() > 0)
				{
					Fnp.C(jwe.irf.w(), 0, jwe.irf.O(), token);
				}
				token.SD('.');
				Fnp.C(jwe.c.w(), 0, jwe.c.O(), token);
				token.SD('.');
				if (jwe.V.O() > 0)
				{
					Fnp.C(jwe.V.w(), 0, jwe.V.O(), token);
				}
			}
			else
			{
				throw new CodedException(116, "JSON Serialization is not supported.");
			}

			try
			{
				m_outputStream.ck(token.w(), 0, token.O());
			}
			catch (IOException ex)
			{
				throw new CodedException(ex, 112, "Error writing data.");
			}
		}

		/// <summary>
		/// A token of exactly five '.'-separated parts is read as compact serialization. Anything
		/// else is parsed as JSON only to tell a malformed value (101) from a well-formed one
		/// (116), so neither case continues.
		/// </summary>
		private void ParseToken(string token, RZL jwe)
		{
			if (yx(token) <= 0)
			{
				throw new CodedException(116, "No data to parse.");
			}

			Fpv parts = new Fpv();
			RZa.a(token, parts);

			if (parts.r() == 5)
			{
				m_state.y = 0;
				ParseHeader(parts.w(0), jwe.y);
				jwe.Q.D();
				Fnp.J(parts.w(1), jwe.Q);
				jwe.irf.D();
				Fnp.J(parts.w(2), jwe.irf);
				jwe.c.D();
				Fnp.J(parts.w(3), jwe.c);
				jwe.V.D();
				Fnp.J(parts.w(4), jwe.V);
			}
			else
			{
				Rpk parser = new Rpk(this, this);
				parser.w(token);
				parser.f(true);
				try
				{
					parser.tQ();
				}
				catch (CodedException)
				{
					throw new CodedException(101, "Invalid JSON serialized JWE value.");
				}

				m_state.y = 1;
				throw new CodedException(116, "JSON deserialize is not supported.");
			}

			// Bx() false means a name listed as critical was not found among the header members,
			// and the token is rejected with 111.
			if (!jwe.y.Bx())
			{
				throw new CodedException(111, "A header parameter defined as critical is not present.");
			}
		}

		/// <summary>
		/// Decodes the header part, parses it as JSON and walks its members as /json/[1], then
		/// ../[2], ../[3], and so on until fb finds no more. Each member is stored in m_header,
		/// reported to the owner, then mapped onto the header object.
		/// </summary>
		private void ParseHeader(string headerPart, FEp header)
		{
			GrowableByteBuffer buffer = new GrowableByteBuffer();
			// m_header is emptied first so it holds only this token's members.
			RXH.a<System.Collections.ArrayList>(m_header, 421, 473);
			header.wF();
			header.wF(headerPart);
			Fnp.J(headerPart, buffer);

			int index = 1;
			GrowableByteBuffer path = new GrowableByteBuffer();
			GrowableByteBuffer decoded = new GrowableByteBuffer();

			Rpk parser = new Rpk(null, new object());
			parser.w(buffer.i());
			parser.f(true);
			parser.K(1);
			parser.Q(true);
			parser.tQ();

			path.m("/json/[1]");
			bool found = parser.fb(path.i());

			while (found)
			{
				GrowableByteBuffer name = new GrowableByteBuffer();
				name.m(parser.WQ());
				string value = (string)parser.WS();
				int type = parser.WJ();
				RZw.O(m_header, name.i(), value, type);
				f(name.i(), value, type);

				if (name.Sc("alg"))
				{
					header.C(value);
					// we() reports that the algorithm just set is unsupported, which stops parsing
					// with 104.
					if (header.we())
					{
						GrowableByteBuffer message = new GrowableByteBuffer();
						message.S("Unsupported JWE key encryption algorithm ");
						message.S(value);
						throw new CodedException(104, message.i());
					}
				}
				else if (name.Sc("enc"))
				{
					header.pQ(value);
					if (header.wG())
					{
						GrowableByteBuffer message = new GrowableByteBuffer();
						message.S("Unsupported JWE ContentEncryptionAlgorithm.");
						message.S(value);
						throw new CodedException(103, message.i());
					}
				}
				else if (name.Sc("zip"))
				{
					header.H(value);
				}
				else if (name.Sc("cty"))
				{
					header.w(value);
				}
				else if (name.Sc("crit"))
				{
					header.P(value);
				}
				else if (name.Sc("jwk"))
				{
					header.T(value);
				}
				else if (name.Sc("jku"))
				{
					((RZw)header).C(value);
				}
				else if (name.Sc("kid"))
				{
					header.D(value);
				}
				else if (name.Sc("typ"))
				{
					header.L(value);
				}
				else if (name.Sc("x5c"))
				{
					header.K(value);
				}
				else if (name.Sc("x5t"))
				{
					header.r(value);
				}
				else if (name.Sc("x5t#S256"))
				{
					header.y(value);
				}
				else if (name.Sc("x5u"))
				{
					header.X(value);
				}
				else if (name.Sc("p2s"))
				{
					// decoded is shared by the binary members, so it is cleared before each use.
					decoded.D();
					Fnp.J(value, decoded);
					header.pJ(decoded.w());
				}
				else if (name.Sc("p2c"))
				{
					header.pf(aR.h<string>(value, 'Ͽ', 'Ι'));
				}
				else if (name.Sc("iv"))
				{
					decoded.D();
					Fnp.J(value, decoded);
					header.J(decoded.w());
				}
				else if (name.Sc("tag"))
				{
					decoded.D();
					Fnp.J(value, decoded);
					((RZw)header).Z(decoded.w());
				}
				else if (name.Sc("apu"))
				{
					decoded.D();
					Fnp.J(value, decoded);
					header.f(decoded.w());
				}
				else if (name.Sc("apv"))
				{
					decoded.D();
					Fnp.J(value, decoded);
					header.Z(decoded.w());
				}
				else if (name.Sc("epk"))
				{
					header.pr(parser);
				}
				else
				{
					// Unrecognised members are kept on the header object with their JSON type.
					header.T(name.i(), value, type);
				}

				index++;
				path.m("../[");
				path.T(index);
				path.SD(']');
				found = parser.fb(path.i());
			}

			// After the walk, the owner is notified once with the values header.v() and
			// header.P().
			WJ(header.v(), header.P());
		}

		private string GetCompressionString(int compression)
		{
			if (compression == 0)
			{
				return "";
			}
			else if (compression == 1)
			{
				return "DEF";
			}
			else
			{
				throw new CodedException(102, "Unsupported compression algorithm.");
			}
		}

		/// <summary>
		/// Reverse of GetCompressionString: empty gives 0, "DEF" gives 1, anything else throws 102.
		/// </summary>
		private int GetCompression(string compression)
		{
			GrowableByteBuffer value = new GrowableByteBuffer();
			value.m(compression);
			if (value.O() <= 0)
			{
				return 0;
			}
			else if (value.Sc("DEF"))
			{
				return 1;
			}
			else
			{
				throw new CodedException(102, "Unsupported compression algorithm.");
			}
		}

		private bool HasCertificate()
		{
			return m_state.f != null;
		}

		/// <summary>
		/// Algorithm 0 turns option Q off; 1 turns it on with w(0) and SHA1; 2 turns it on with
		/// w(2) and SHA256. Other values throw 104. O(false) is applied in each accepted case.
		/// </summary>
		private static void ConfigureRsa(RZC rsa, int algorithm)
		{
			if (algorithm == 0)
			{
				rsa.Q(false);
			}
			else if (algorithm == 1)
			{
				rsa.Q(true);
				rsa.w(0);
				rsa.r("SHA1");
			}
			else if (algorithm == 2)
			{
				rsa.Q(true);
				rsa.w(2);
				rsa.r("SHA256");
			}
			else
			{
				throw new CodedException(104, "Invalid EncryptionAlgorithm.");
			}
			rsa.O(false);
		}

		private static void EncryptRsa(RSS certificate, byte[] data, RZL jwe)
		{
			GrowableByteBuffer cek = new GrowableByteBuffer();
			// The content key is jwe.y.ww() generated bytes, and is encrypted with the certificate
			// key into part Q.
			Fnp.g(cek, jwe.y.ww());

			RZC rsa = new RZC(null, new object());
			rsa.B(certificate);
			ConfigureRsa(rsa, jwe.y.w());
			rsa.i(cek.w());
			rsa.vb();
			jwe.Q.SR(rsa.Q());

			RZH cipher = new RZH();
			cipher.w(cek.w(), data, jwe);
		}

		private static byte[] DecryptRsa(RSS certificate, RZL jwe)
		{
			GrowableByteBuffer cek = new GrowableByteBuffer();
			int algorithm = jwe.y.w();

			RZC rsa = new RZC(null, new object());
			rsa.E(certificate);
			ConfigureRsa(rsa, algorithm);
			rsa.i(jwe.Q.w());

			// For algorithm 0 a failed decryption is swallowed, so cek stays empty and is replaced
			// below by a freshly generated key. The error then appears only when RZH fails on the
			// content.
			try
			{
				rsa.vM();
				cek.SR(rsa.Q());
			}
			catch (CodedException)
			{
				if (algorithm != 0)
				{
					throw;
				}
			}

			if (algorithm == 0 && cek.O() == 0)
			{
				Fnp.g(cek, jwe.y.ww());
			}

			RZH cipher = new RZH();
			return cipher.P(cek.w(), jwe) as byte[];
		}

		/// <summary>
		/// Builds the agreement inputs as big-endian length-prefixed fields. Example: algorithm 9
		/// gives keySize 24, and keyBits holds 192 as 00 00 00 C0. Algorithm 7 takes its size from
		/// jwe.y.ww() and its id from jwe.y.Z(); every other algorithm uses jwe.y.P().
		/// </summary>
		private static void DeriveEcdhKey(RZn privateKey, RZn publicKey, RZL jwe, GrowableByteBuffer result)
		{
			int keySize = 0;
			GrowableByteBuffer algorithmId = new GrowableByteBuffer();
			int algorithm = jwe.y.w();

			if (algorithm == 7)
			{
				keySize = jwe.y.ww();
				algorithmId.m(jwe.y.Z());
			}
			else
			{
				if (algorithm == 8)
				{
					keySize = 16;
				}
				else if (algorithm == 9)
				{
					keySize = 24;
				}
				else if (algorithm == 10)
				{
					keySize = 32;
				}
				algorithmId.m(jwe.y.P());
			}

			FpS algorithmInfo = new FpS();
			byte[] length = new byte[4];
			WriteUInt32((uint)algorithmId.O(), length, 0);
			algorithmInfo.O(length);
			algorithmInfo.P(algorithmId.w(), algorithmId.O());

			byte[] partyUInfo = jwe.y.C() as byte[];
			byte[] partyVInfo = jwe.y.L() as byte[];

			FpS partyUData = new FpS();
			length = new byte[4];
			WriteUInt32((uint)partyUInfo.Length, length, 0);
			partyUData.O(length);
			partyUData.O(partyUInfo);

			FpS partyVData = new FpS();
			WriteUInt32((uint)partyVInfo.Length, length, 0);
			partyVData.O(length);
			partyVData.O(partyVInfo);

			byte[] keyBits = new byte[4];
			WriteUInt32((uint)(keySize * 8), keyBits, 0);

			RZk agreement = new RZk(null, new object());
			agreement.yU(algorithmInfo.u());
			agreement.yt(partyUData.u());
			agreement.ya(partyVData.u());
			agreement.yo(keyBits);
			agreement.yL(null);
			agreement.yk(13);
			agreement.yB(privateKey);
			agreement.ky(publicKey);
			agreement.Kp();

			// keySize is passed along with the agreement output, so the result has the size chosen
			// above.
			result.g(agreement.E() as byte[], keySize);
		}

		/// <summary>
		/// With allowPublicKey false, a key for which u() reports true is rejected, so decryption
		/// needs a private key.
		/// </summary>
		private static RZn GetCertificateKey(RSS certificate, bool allowPublicKey)
		{
			RdE key = null;
			try
			{
				key = RZa.C(certificate);
			}
			catch (CodedException)
			{
				throw new CodedException(110, "Missing or invalid certificate.");
			}

			if (!allowPublicKey && ((RZn)key).u())
			{
				throw new CodedException(110, "Certificate must have private key.");
			}

			return (RZn)key;
		}

		private static void EncryptEcdh(RSS certificate, byte[] data, RZL jwe)
		{
			RZn recipientKey = GetCertificateKey(certificate, true);

			RZk generator = new RZk(null, new object());
			// The ephemeral pair is generated with the recipient key's T() value, which
			// DecryptEcdh later requires to match.
			generator.yx(recipientKey.T());
			generator.KE();

			RZn ephemeralKey = (RZn)generator.lJ();
			RZn ephemeralPublicKey = new RZn();
			ephemeralPublicKey.B(ephemeralKey);

			GrowableByteBuffer sharedKey = new GrowableByteBuffer();
			DeriveEcdhKey(ephemeralKey, recipientKey, jwe, sharedKey);

			GrowableByteBuffer cek = new GrowableByteBuffer();
			// With algorithm 7 the agreed key itself is the content key and part Q stays empty.
			// Otherwise a generated content key is wrapped with the agreed key.
			if (jwe.y.w() == 7)
			{
				cek.SN(sharedKey);
				jwe.Q.D();
			}
			else
			{
				GrowableByteBuffer kek = new GrowableByteBuffer();
				Fnp.g(cek, jwe.y.ww());
				kek.SN(sharedKey);

				EuQ keyWrap = new EuQ();
				byte[] wrappedKey;
				try
				{
					wrappedKey = keyWrap.a(kek.w(), cek.w(), 0, cek.O());
				}
				catch (Exception ex)
				{
					throw new CodedException(ex, 114, "Error encrypting: Failed to wrap AES key");
				}
				jwe.Q.SR(wrappedKey);
			}

			// Only the public copy goes into the header, which becomes the epk member the receiver
			// reads.
			jwe.y.pC(ephemeralPublicKey);

			RZH cipher = new RZH();
			cipher.w(cek.w(), data, jwe);
		}

		private static byte[] DecryptEcdh(RSS certificate, RZL jwe)
		{
			RZn senderKey = (RZn)jwe.y.r();
			if (!senderKey.L())
			{
				throw new CodedException(115, "Error decrypting: The \"epk\" header parameter is not present.");
			}

			GrowableByteBuffer sharedKey = new GrowableByteBuffer();
			RZn recipientKey = GetCertificateKey(certificate, false);
			// Keys with different T() values cannot agree, so a mismatch is reported as a
			// certificate error before any derivation.
			if (recipientKey.T() != senderKey.T())
			{
				throw new CodedException(110, "Invalid certificate.");
			}
			DeriveEcdhKey(recipientKey, senderKey, jwe, sharedKey);

			GrowableByteBuffer cek = new GrowableByteBuffer();
			if (jwe.y.w() == 7)
			{
				cek.SN(sharedKey);
			}
			else
			{
				EuQ keyWrap = new EuQ();
				try
				{
					cek.SR(keyWrap.m(sharedKey.w(), jwe.Q.w(), 0, jwe.Q.O()));
				}
				catch (Exception ex)
				{
					throw new CodedException(ex, 115, "Error decrypting: Failed to unwrap AES key.");
				}
			}

			RZH cipher = new RZH();
			return (byte[])cipher.P(cek.w(), jwe);
		}

		private static void EncryptDirect(byte[] key, byte[] data, RZL jwe)
		{
			RZH cipher = new RZH();
			cipher.w(key, data, jwe);
		}

		private static byte[] DecryptDirect(byte[] key, RZL jwe)
		{
			RZH cipher = new RZH();
			return (byte[])cipher.P(key, jwe);
		}

		private static void EncryptAesKeyWrap(byte[] key, byte[] data, RZL jwe)
		{
			GrowableByteBuffer cek = new GrowableByteBuffer();
			CheckKeySize(key, jwe);
			Fnp.g(cek, jwe.y.ww());

			// The wA() path encrypts the content key with RuB using a 12-byte IV and a 128-bit
			// tag. The IV and tag go into the header, so DecryptAesKeyWrap needs both members
			// present.
			if (jwe.y.wA())
			{
				GrowableByteBuffer iv = new GrowableByteBuffer();
				Fnp.g(iv, 12);

				RuB gcm = new RuB(null, new object());
				gcm.J(6);
				gcm.H(key);
				gcm.K(iv.w());
				gcm.Ht(null);
				gcm.HO(128);
				gcm.P(cek.w());
				gcm.dQ();

				jwe.y.J(iv.w());
				((RZw)jwe.y).Z(gcm.Fj());
				jwe.Q.SR(gcm.pH());
			}
			else
			{
				EuQ keyWrap = new EuQ();
				try
				{
					jwe.Q.SR(keyWrap.a(key, cek.w(), 0, cek.O()));
				}
				catch (Exception ex)
				{
					throw new CodedException(ex, 114, "Error encrypting: Failed to wrap AES key");
				}
			}

			RZH cipher = new RZH();
			cipher.w(cek.w(), data, jwe);
		}

		/// <summary>
		/// Checks the key size first, then undoes whichever wrapping EncryptAesKeyWrap applied; RuB
		/// failures are re-raised as 115 with the inner message.
		/// </summary>
		private static byte[] DecryptAesKeyWrap(byte[] key, RZL jwe)
		{
			CheckKeySize(key, jwe);
			GrowableByteBuffer cek = new GrowableByteBuffer();

			if (jwe.y.wA())
			{
				byte[] iv = jwe.y.g() as byte[];
				if (iv == null || iv.Length <= 0)
				{
					throw new CodedException(105, "Error decrypting: The IV header is not present.");
				}
				byte[] tag = jwe.y.H() as byte[];
				if (tag == null || tag.Length <= 0)
				{
					throw new CodedException(105, "Error decrypting: The tag header is not present.");
				}

				RuB gcm = new RuB(null, new object());
				gcm.J(6);
				gcm.H(key);
				gcm.K(iv);
				gcm.VA(tag);
				gcm.Ht(null);
				gcm.HO(128);
				gcm.P(jwe.Q.w());
				try
				{
					gcm.dZ();
					cek.SR(gcm.pH());
				}
				catch (CodedException ex)
				{
					GrowableByteBuffer message = new GrowableByteBuffer();
					message.S("Error decrypting: ");
					message.S(CodedException.P(ex));
					throw new CodedException(115, message.i());
				}
			}
			else
			{
				EuQ keyWrap = new EuQ();
				try
				{
					cek.SR(keyWrap.m(key, jwe.Q.w(), 0, jwe.Q.O()));
				}
				catch (Exception ex)
				{
					throw new CodedException(ex, 115, "Error decrypting: Failed to unwrap AES key.");
				}
			}

			RZH cipher = new RZH();
			return cipher.P(cek.w(), jwe) as byte[];
		}

		/// <summary>
		/// Algorithms 3 and 11 need 16 bytes, 4 and 12 need 24, and all others need 32. Example:
		/// algorithm 4 with a 16-byte key throws 106.
		/// </summary>
		private static void CheckKeySize(byte[] key, RZL jwe)
		{
			int algorithm = jwe.y.w();
			int keyBits;
			if (algorithm == 3 || algorithm == 11)
			{
				keyBits = 128;
			}
			else if (algorithm == 4 || algorithm == 12)
			{
				keyBits = 192;
			}
			else
			{
				keyBits = 256;
			}

			if (key == null || key.Length != keyBits / 8)
			{
				throw new CodedException(106, "Invalid key size.");
			}
		}

		/// <summary>
		/// The salt is generated with saltLength bytes and stored in the header after key
		/// derivation. The content key is then wrapped with the derived key.
		/// </summary>
		private static void EncryptPbes2(string password, int saltLength, byte[] data, RZL jwe)
		{
			GrowableByteBuffer salt = new GrowableByteBuffer();
			GrowableByteBuffer kek = new GrowableByteBuffer();
			GrowableByteBuffer cek = new GrowableByteBuffer();
			Fnp.g(salt, saltLength);

			DerivePbes2Key(password, salt.w(), jwe.y.X(), jwe, kek);
			jwe.y.pJ(salt.w());

			Fnp.g(cek, jwe.y.ww());

			EuQ keyWrap = new EuQ();
			try
			{
				jwe.Q.SR(keyWrap.a(kek.w(), cek.w(), 0, cek.O()));
			}
			catch (Exception ex)
			{
				throw new CodedException(ex, 114, "Error encrypting: Failed to wrap key with AESKeyWrap.");
			}

			RZH cipher = new RZH();
			cipher.w(cek.w(), data, jwe);
		}

		private static byte[] DecryptPbes2(string password, RZL jwe)
		{
			// Rejects a missing or non-positive count, and any count above MaxPbes2Count, before
			// running PBKDF2.
			int count = jwe.y.X();
			if (count <= 0)
			{
				throw new CodedException(105, "Error decrypting: The p2c header is not present.");
			}
			if (count > MaxPbes2Count)
			{
				throw new CodedException(105, "Error decrypting: The p2c header is too large.");
			}

			object salt = jwe.y.y();
			if (!(salt is byte[]) || ((byte[])salt).Length <= 0)
			{
				throw new CodedException(105, "Error decrypting: The p2s header is not present.");
			}

			GrowableByteBuffer kek = new GrowableByteBuffer();
			DerivePbes2Key(password, (byte[])salt, count, jwe, kek);

			EuQ keyWrap = new EuQ();
			byte[] cek;
			try
			{
				cek = keyWrap.m(kek.w(), jwe.Q.w(), 0, jwe.Q.O());
			}
			catch (Exception ex)
			{
				throw new CodedException(ex, 115, "Error decrypting: Failed to unwrap key with AESKeyWrap");
			}

			RZH cipher = new RZH();
			return (byte[])cipher.P(cek, jwe);
		}

		/// <summary>
		/// The PBKDF2 salt is the algorithm name bytes, a zero byte, then the salt. Algorithm 14
		/// uses hmacsha256 for 128 bits, 15 uses hmacsha384 for 192, and any other uses hmacsha512
		/// for 256.
		/// </summary>
		private static void DerivePbes2Key(string password, byte[] salt, int count, RZL jwe, GrowableByteBuffer result)
		{
			GrowableByteBuffer saltInput = new GrowableByteBuffer();
			saltInput.D(TextByteUtil.HW(jwe.y.P()));
			saltInput.SA(0);
			saltInput.u(salt, salt.Length);

			int keyBits;
			int algorithm = jwe.y.w();
			string hmacName;
			if (algorithm == 14)
			{
				hmacName = "hmacsha256";
				keyBits = 128;
			}
			else if (algorithm == 15)
			{
				hmacName = "hmacsha384";
				keyBits = 192;
			}
			else
			{
				hmacName = "hmacsha512";
				keyBits = 256;
			}

			object passwordBytes = TextByteUtil.HW(password);
			try
			{
				Pbkdf2Generator pbkdf2 = new Pbkdf2Generator();
				object hmac = EZd.yj(hmacName);
				result.SR(pbkdf2.i(hmac as KeyedHashAlgorithm, passwordBytes as byte[], saltInput.w(), count, keyBits));
			}
			catch (CryptographicException ex)
			{
				throw new CodedException(ex, 114, "Error encrypting: Failed to generate password with PBKDF2");
			}
		}

		/// <summary>
		/// Writes value big-endian into four bytes starting at offset. Example: 192 becomes 00 00
		/// 00 C0.
		/// </summary>
		private static void WriteUInt32(uint value, byte[] buffer, int offset)
		{
			buffer[offset] = (byte)(value >> 24 & 0xFF);
			buffer[offset + 1] = (byte)(value >> 16 & 0xFF);
			buffer[offset + 2] = (byte)(value >> 8 & 0xFF);
			buffer[offset + 3] = (byte)(value & 0xFF);
		}

		/// <summary>
		/// Errors reach the owner only when it is an FnZ; otherwise they are dropped here.
		/// </summary>
		public override void YI(int errorCode, string message)
		{
			if (b != null)
			{
				b.pj(errorCode, message);
			}
		}

		public void WJ(string name, string value)
		{
			if (b != null)
			{
				b.pb(name, value);
			}
		}

		/// <summary>
		/// Called once for each header member during ParseHeader, with the member's name, value and
		/// JSON type.
		/// </summary>
		public void f(string name, string value, int type)
		{
			if (b != null)
			{
				b.RV(name, value, type);
			}
		}
	}
}

/*
 * Exposes keyring operations (listing, importing, creating, signing, revoking, exporting) as
 * public methods. Each one packs its arguments into an object array and passes them to RunCommand,
 * which picks a private Do* method by integer opcode and reports any OpmlException through
 * ReportError before rethrowing it. All operations share one KeyringManager in Session and a
 * current key that SetCurrentKey always replaces with a non-null PgpKey2 wired back to this
 * handler. ApplyConfigProperty reads and writes named settings that these operations consume
 * later. Progress text is forwarded to Emit only when Sequence reaches 1, 2 or 3, and tabular
 * results build up in Header through AppendRow.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using MelmeTro;
using static MelmeTro.includes.settingsUsersForm_rst;

namespace Asn1Codec
{
	/// <summary>
	/// Acts both as the command front end and as the listener that key and session objects call
	/// back into. The overrides near the end turn those callbacks into log text, Header rows and
	/// Handler notifications.
	/// </summary>
	internal sealed class KeyringCommandHandler : SenderBase
	{
		/// <summary>
		/// Every buffer, including state.First and state.Second, must exist before
		/// InitializeDefaults runs, because that method writes into them. Handler stays null unless
		/// owner is a ChannelBase2, and when it is null every Notify* and Emit call is a no-op.
		/// </summary>
		public KeyringCommandHandler(object owner, object parent) : base(parent)
		{
			this.state = new UserFormState();
			this.Outbox = new ByteBuffer3();
			this.Session = new KeyringManager();
			this.Header = new ByteBuffer3();
			this.revocationOutput = new ByteBuffer3();
			this.Payload = new ByteBuffer3();
			this.state.First = new ByteBuffer3();
			this.state.Second = new ByteBuffer3();
			this.Footer = new ByteBuffer3();
			this.secretKeyringFile = new ByteBuffer3();
			this.revocationReason = new ByteBuffer3();
			this.Handler = null;
			if (owner is ChannelBase2)
			{
				this.Handler = (ChannelBase2)owner;
			}
			this.InitializeDefaults();
			// Registers this handler with the session so session-side events come back through the
			// overrides below.
			this.Session.SetListener(this);
			// The constructor sets currentKey directly rather than through SetCurrentKey, so it
			// repeats the SetMonitor/SetOptions wiring here.
			this.currentKey = new PgpKey2();
			this.currentKey.SetMonitor(this);
			this.currentKey.SetOptions(this);
		}

		public PgpKey2 GetCurrentKey()
		{
			return this.currentKey;
		}

		/// <summary>
		/// A null argument is replaced by a fresh empty PgpKey2, so currentKey is not left null by
		/// this method. Monitor and options are re-registered on every assignment so that callbacks
		/// from the newly selected key arrive here.
		/// </summary>
		public void SetCurrentKey(PgpKey2 key)
		{
			this.currentKey = ((key != null) ? key : new PgpKey2());
			this.currentKey.SetMonitor(this);
			this.currentKey.SetOptions(this);
		}

		/// <summary>
		/// Outbox is written only by LoadKeyring (with the loaded path) and reset by
		/// InitializeDefaults and DoReset, so this returns the last loaded path or an empty string.
		/// </summary>
		public string GetError()
		{
			return this.Outbox.o();
		}

		/// <summary>
		/// Called directly, this bypasses RunCommand, so an OpmlException here is not passed
		/// through ReportError; LoadKeyringCommand is the reporting route.
		/// </summary>
		public void LoadKeyring(string path)
		{
			this.Session.GetPassword();
			// When Uc(path) holds and both file-name buffers still match their default names,
			// nothing is read and the current key becomes an empty key.
			if (CryptoHelper4.Uc(path) && this.Footer.c("pubring.gpg") && this.secretKeyringFile.c("secring.gpg"))
			{
				this.SetCurrentKey(null);
			}
			else
			{
				// Otherwise both configured keyring files under path are loaded, and the current
				// key becomes whatever FindKey("*") returns, or an empty key if that is null.
				this.Session.LoadKeysFromFiles(path, this.Footer.o(), this.secretKeyringFile.o());
				this.SetCurrentKey(this.Session.FindKey("*"));
			}
			this.Outbox.x(path);
		}

		/// <summary>
		/// Opcode 0 returns the tab-separated rows that ListKeys builds in Header, one per key in
		/// the session.
		/// </summary>
		public string GetKeyList()
		{
			return this.RunCommand(0, null);
		}

		/// <summary>
		/// Opcode 1 runs SaveKeyringFiles, which writes the session keyring under path using the
		/// two configured keyring file names.
		/// </summary>
		public void SelectKeyCommand(string path)
		{
			this.RunCommand(1, new object[]
			{
				path
			});
		}

		public void ImportKey(string path, string userId)
		{
			this.RunCommand(2, new object[]
			{
				path,
				userId
			});
		}

		/// <summary>
		/// Reads data.Length here, before RunCommand, so a null array fails outside the
		/// OpmlException reporting path.
		/// </summary>
		public void ImportBinaryKey(byte[] data, string userId)
		{
			this.RunCommand(16, new object[]
			{
				data,
				data.Length,
				userId
			});
		}

		public void DeleteKeyCommand(string userId)
		{
			this.RunCommand(3, new object[]
			{
				userId
			});
		}

		public void CreateKeyCommand(string userId, string passphrase)
		{
			this.RunCommand(4, new object[]
			{
				userId,
				passphrase
			});
		}

		/// <summary>
		/// Routes LoadKeyring through RunCommand so that OpmlException failures during loading are
		/// also sent to ReportError and the Handler.
		/// </summary>
		public void LoadKeyringCommand(string path)
		{
			this.RunCommand(14, new object[]
			{
				path
			});
		}

		public void AddUserIdCommand(string userId)
		{
			this.RunCommand(5, new object[]
			{
				userId
			});
		}

		public void ExportSecretKeyCommand(string path, bool armor)
		{
			this.RunCommand(6, new object[]
			{
				path,
				armor
			});
		}

		public void SignUserIdCommand(string userId, string issuer)
		{
			this.RunCommand(7, new object[]
			{
				userId,
				issuer
			});
		}

		/// <summary>
		/// The day count is converted by CryptoHelper4.e in DoSetExpiration before it is applied to
		/// the current key.
		/// </summary>
		public void SetExpirationCommand(int days)
		{
			this.RunCommand(8, new object[]
			{
				days
			});
		}

		/// <summary>
		/// Opcode 9 runs DoChangePassphrase, so the argument becomes the current key's new
		/// passphrase.
		/// </summary>
		public void SetKeyserverCommand(string passphrase)
		{
			this.RunCommand(9, new object[]
			{
				passphrase
			});
		}

		public void ExportPublicKeyCommand(string path, bool armor)
		{
			this.RunCommand(10, new object[]
			{
				path,
				armor
			});
		}

		public string ListSignaturesCommand()
		{
			return this.RunCommand(11, null);
		}

		/// <summary>
		/// Opcode 12 runs DoListSubkeys and returns the Header text it builds.
		/// </summary>
		public string IsWindowsPlatform()
		{
			return this.RunCommand(12, null);
		}

		/// <summary>
		/// DoVerifyPassphrase yields "TRUE" on a match and "" otherwise. The result is true only
		/// when MeasureStringLength reports a positive value for that text.
		/// </summary>
		public bool IsPassphraseValid(string passphrase)
		{
			return ValueHelper.MeasureStringLength<string>(this.RunCommand(KeyringCommandHandler.VerifyPassphraseOp, new object[]
			{
				passphrase
			}), 86, 67) > 0;
		}

		/// <summary>
		/// Returns the ASCII-armored revocation certificate that DoRevokeKey writes into
		/// revocationOutput.
		/// </summary>
		public string RevokeKeyCommand(string keyId)
		{
			return this.RunCommand(KeyringCommandHandler.RevokeKeyOp, new object[]
			{
				keyId
			});
		}

		public void AddRevokerCommand(string userId)
		{
			this.RunCommand(18, new object[]
			{
				userId
			});
		}

		public void ResetKeyringCommand()
		{
			this.RunCommand(13, null);
		}

		/// <summary>
		/// Each recognised name follows one pattern. When reader.i() is true, the current value is
		/// returned as text; otherwise the reader's value is stored (c() for numbers, a() for
		/// flags, K() for strings) and "" is returned. Names guarded by "&amp;&amp; reader.i()" are
		/// read-only: writing one fails that test and, since no later name matches, falls through
		/// to base.ApplyConfigProperty.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader reader)
		{
			if (reader.r("PublicKeyLength"))
			{
				if (reader.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", this.keyLength, 951, 1019);
				}
				// keyLength is the third CreateKey argument, and DoCreateKey also uses it to pick
				// the auto-selected hash size.
				this.keyLength = reader.c();
			}
			else if (reader.r("DSAPublicSubKeyLength"))
			{
				if (reader.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", this.RetryCount6, 857, 789);
				}
				// When RetryCount6 is zero or negative, DoCreateKey passes keyLength in its place
				// as the fourth CreateKey argument.
				this.RetryCount6 = reader.c();
			}
			else if (reader.r("KeyUsage"))
			{
				if (reader.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", this.state.Position, 421, 489);
				}
				// state.Position becomes the fifth CreateKey argument; InitializeDefaults sets it
				// from VerifyPassphraseOp, giving 15.
				this.state.Position = reader.c();
			}
			else if (reader.r("PublicKeySignatureHashAlgorithm"))
			{
				if (reader.i())
				{
					return this.Payload.o();
				}
				// Payload holds the signature hash name, "SHA256" by default. Signing operations
				// turn it into a hash id with CryptoHelper4.Uk.
				this.Payload.x(reader.K());
			}
			else if (reader.r("KeyEncryptionAlgorithm"))
			{
				if (reader.i())
				{
					return this.state.First.o();
				}
				// state.First is passed to CreateKey and defaults to "CAST5";
				// UseFipsCompliantAlgorithms may later rewrite it.
				this.state.First.x(reader.K());
			}
			else if (reader.r("PublicKeyAlgorithm"))
			{
				if (reader.i())
				{
					return this.state.Second.o();
				}
				// state.Second defaults to "RSA". DoCreateKey passes it to CreateKey and also to
				// the auto hash selection.
				this.state.Second.x(reader.K());
			}
			else if (reader.r("KeyValidityTime"))
			{
				if (reader.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", this.validityDays, 424, 484);
				}
				// validityDays defaults to 365 and is converted by CryptoHelper4.e when a key is
				// created.
				this.validityDays = reader.c();
			}
			else if (reader.r("RawKeyData") && reader.i())
			{
				// Builds a fresh text dump of the session and current key on each read; nothing is
				// cached.
				ByteBuffer3 rawData = new ByteBuffer3();
				this.WriteRawKeyData(rawData);
				return rawData.o();
			}
			else if (reader.r("ImportAllKeys"))
			{
				if (reader.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", this.state.IsEnabled, 50, 126);
				}
				// state.IsEnabled is passed as the last argument to both ImportKey and
				// ImportKeyFromData.
				this.state.IsEnabled = reader.a();
			}
			else if (reader.r("PublicKeyringFile"))
			{
				if (reader.i())
				{
					return this.Footer.o();
				}
				this.Footer.x(reader.K());
			}
			else if (reader.r("SecretKeyringFile"))
			{
				if (reader.i())
				{
					return this.secretKeyringFile.o();
				}
				this.secretKeyringFile.x(reader.K());
			}
			else if (reader.r("VersionHeader"))
			{
				if (reader.i())
				{
					return CryptoHelper4.Y();
				}
				// Goes to a static CryptoHelper4 member, so the setting is shared by every handler
				// instance rather than held per object.
				CryptoHelper4.M(reader.K());
			}
			else if (reader.r("KeyIdLength"))
			{
				if (reader.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", CryptoHelper4.jmx, 850, 798);
				}
				// Only 8 is kept as given; any other value is stored as 4, so 8 becomes 8 while 16
				// or 0 becomes 4. This is a static setting as well.
				CryptoHelper4.jmx = ((reader.c() == 8) ? 8 : 4);
			}
			else if (reader.r("KeyPreferredSymmetricAlgorithms") && reader.i())
			{
				ByteBuffer3 symmetricData = new ByteBuffer3();
				// Reads from the current key's WriteUserId output rather than from the static
				// preference list set under PreferredSymmetricAlgorithms.
				this.GetCurrentKey().WriteUserId(symmetricData);
				return CryptoHelper4.FormatAlgorithmList(11, symmetricData.r());
			}
			else if (reader.r("KeyPreferredHashAlgorithms") && reader.i())
			{
				ByteBuffer3 hashData = new ByteBuffer3();
				this.GetCurrentKey().WriteSignature(hashData);
				return CryptoHelper4.FormatAlgorithmList(21, hashData.r());
			}
			else if (reader.r("KeyPreferredCompressionAlgorithms") && reader.i())
			{
				ByteBuffer3 compressionData = new ByteBuffer3();
				this.GetCurrentKey().WriteTrust(compressionData);
				return CryptoHelper4.FormatAlgorithmList(22, compressionData.r());
			}
			else if (reader.r("LogLevel"))
			{
				if (reader.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", this.Sequence, 782, 834);
				}
				// Sequence is the log level. Level 0 silences all text, 1 allows Disconnect, 2
				// adds Authenticate, Dispatch and Route, and 3 adds Subscribe and more detailed
				// descriptions.
				this.Sequence = reader.c();
			}
			else if (reader.r("PreferredSymmetricAlgorithms"))
			{
				if (reader.i())
				{
					// A read encodes the static list with BufferHelper.x(8, ...) and Us; a write
					// reverses that with Ux and g(8, ...) and passes the array with its length.
					return BufferHelper.Us(BufferHelper.x(8, CryptoHelper4.M()));
				}
				byte[] symmetricAlgorithms = BufferHelper.g(8, BufferHelper.Ux(reader.K()));
				CryptoHelper4.M(symmetricAlgorithms, symmetricAlgorithms.Length);
			}
			else if (reader.r("PreferredHashAlgorithms"))
			{
				if (reader.i())
				{
					return BufferHelper.Us(BufferHelper.x(8, CryptoHelper4.d()));
				}
				byte[] hashAlgorithms = BufferHelper.g(8, BufferHelper.Ux(reader.K()));
				CryptoHelper4.U(hashAlgorithms, hashAlgorithms.Length);
			}
			else if (reader.r("PreferredCompressionAlgorithms"))
			{
				if (reader.i())
				{
					return BufferHelper.Us(BufferHelper.x(8, CryptoHelper4.w()));
				}
				byte[] compressionAlgorithms = BufferHelper.g(8, BufferHelper.Ux(reader.K()));
				CryptoHelper4.h(compressionAlgorithms, compressionAlgorithms.Length);
			}
			else if (reader.r("AutoSelectDSASignatureHashAlgorithm") || reader.r("EnsureValidDSASignatureHashAlgorithm"))
			{
				if (reader.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", this.state.IsMarked, 294, 362);
				}
				// Both names set the same flag. When it is true, each signing operation replaces
				// the configured hash with the one CryptoHelper4.J picks and logs the change.
				this.state.IsMarked = reader.a();
			}
			else if (reader.r("Revoker") && reader.i())
			{
				return this.GetCurrentKey().GetRevocationReason();
			}
			else if (reader.r("RevocationCode"))
			{
				if (reader.i())
				{
					// A read reports the current key's GetAlgorithm(), while a write stores into
					// Length, which DoRevokeKey passes to RevokeKey. A read therefore does not
					// echo the value written.
					return ColumnVisitor.ConcatToString<object, object>("", this.GetCurrentKey().GetAlgorithm(), 662, 730);
				}
				this.Length = reader.c();
			}
			else if (reader.r("RevocationReason"))
			{
				if (reader.i())
				{
					// A read returns the current key's GetUserName(); a write fills
					// revocationReason, which only DoRevokeKey consumes.
					return this.GetCurrentKey().GetUserName();
				}
				this.revocationReason.x(reader.K());
			}
			else if (reader.r("UseFipsCompliantAlgorithms"))
			{
				if (reader.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", CryptoHelper4.c(), 6, 74);
				}
				CryptoHelper4.U(reader.a());
				// Turning the flag on while the key encryption algorithm is "CAST5" switches it to
				// "AES128". Turning it off does not restore CAST5.
				if (CryptoHelper4.c() && this.state.First.J("CAST5"))
				{
					this.state.First.x("AES128");
				}
			}
			else if (reader.r("ContinueOnInvalidKey"))
			{
				if (reader.i())
				{
					return "" + this.Session.GetStrictMode();
				}
				this.Session.SetStrictMode(reader.a());
			}
			else
			{
				return base.ApplyConfigProperty(reader);
			}
			return "";
		}

		/// <summary>
		/// Opcodes without a case do nothing and return "". Only OpmlException is captured, so
		/// other exceptions propagate without ReportError. For operations that return no text, the
		/// result stays "".
		/// </summary>
		private string RunCommand(int command, object[] args)
		{
			string result = "";
			Exception error = null;
			try
			{
				switch (command)
				{
				case 0:
					result = this.ListKeys();
					break;
				case 1:
					this.SaveKeyringFiles((string)args[0]);
					break;
				case 14:
					this.LoadKeyring((string)args[0]);
					break;
				case 2:
					this.DoImportKey((string)args[0], (string)args[1]);
					break;
				case 16:
					this.DoImportBinaryKey((byte[])args[0], (int)args[1], (string)args[2]);
					break;
				case 3:
					this.DoDeleteKey((string)args[0]);
					break;
				case 4:
					this.DoCreateKey((string)args[0], (string)args[1]);
					break;
				case 5:
					this.DoAddUserId((string)args[0]);
					break;
				case 6:
					this.DoExportSecretKey((string)args[0], (bool)args[1]);
					break;
				case 7:
					this.DoSignUserId((string)args[0], (string)args[1]);
					break;
				case 8:
					this.DoSetExpiration((int)args[0]);
					break;
				case 9:
					this.DoChangePassphrase((string)args[0]);
					break;
				case 10:
					this.DoExportPublicKey((string)args[0], (bool)args[1]);
					break;
				case 11:
					result = this.DoListSignatures();
					break;
				case 12:
					result = this.DoListSubkeys();
					break;
				case 13:
					this.DoReset();
					break;
				case 15:
					result = this.DoVerifyPassphrase((string)args[0]);
					break;
				case 17:
					result = this.DoRevokeKey((string)args[0]);
					break;
				case 18:
					this.DoAddRevoker((string)args[0]);
					break;
				}
			}
			catch (OpmlException caught)
			{
				error = caught;
			}
			finally
			{
				// Reporting happens before the rethrow, so the Handler sees OnStatus even though
				// the caller still receives the exception.
				if (error is OpmlException)
				{
					this.ReportError(((OpmlException)error).GetCode(), ((OpmlException)error).FormatMessage());
					throw (OpmlException)error;
				}
			}
			return result;
		}

		private string ListKeys()
		{
			// Header is reset so the returned text holds only the rows added during this listing.
			this.Header.l();
			this.Disconnect("Listing keys from current keyring");
			ByteBuffer3 userId = new ByteBuffer3();
			ByteBuffer3 keyId = new ByteBuffer3();
			ByteBuffer3 fingerprint = new ByteBuffer3();
			for (int i = 0; i < this.Session.GetDivFlag().GetCount(); i++)
			{
				PgpKey2 key = (PgpKey2)this.Session.GetDivFlag().PeekItem(i);
				// The three per-key buffers are reused, so each is reset before the key writes
				// into it; otherwise text from the previous key would accumulate.
				userId.l();
				keyId.l();
				fingerprint.l();
				key.WriteUserIdInfo(userId);
				key.WriteKeyId(keyId);
				key.WriteKeyIdentity(fingerprint);
				// ReportKey logs the key, notifies the Handler and appends a six-field row to
				// Header.
				this.ReportKey(userId.o(), keyId.o(), fingerprint.o(), key.HasSecretKey(), key.GetVersion(), key.GetCreationDays());
				this.Route(key, true, true);
			}
			this.Disconnect("Finished key listing");
			return this.Header.o();
		}

		private void SaveKeyringFiles(string path)
		{
			this.Session.SaveKeyring(path, this.Footer.o(), this.secretKeyringFile.o());
		}

		private void DoImportKey(string path, string userId)
		{
			// The current key becomes whatever FindKey returns for the selection text after the
			// import; a null result becomes an empty key through SetCurrentKey.
			ByteBuffer3 selection = new ByteBuffer3();
			selection.x(userId);
			this.Session.ImportKey(path, this.Footer.o(), this.secretKeyringFile.o(), selection, this.state.IsEnabled);
			this.SetCurrentKey(this.Session.FindKey(selection.o()));
			if (this.currentKey != null)
			{
				this.Authenticate("Current key:");
				this.Route(this.currentKey, true, true);
			}
		}

		private void DoImportBinaryKey(byte[] data, int length, string userId)
		{
			ByteBuffer3 selection = new ByteBuffer3();
			selection.x(userId);
			this.Session.ImportKeyFromData(data, length, selection, this.state.IsEnabled);
			this.SetCurrentKey(this.Session.FindKey(selection.o()));
			if (this.currentKey != null)
			{
				this.Authenticate("Current key:");
				this.Route(this.currentKey, true, true);
			}
		}

		private void DoDeleteKey(string userId)
		{
			bool isCurrent = false;
			if (this.currentKey != null)
			{
				// The match is decided before deletion. If the current key held this user id or a
				// revocation for it, it is replaced by FindKey("*") afterwards, or by an empty key
				// when that finds nothing.
				isCurrent = (this.currentKey.HasUserKey(userId) || this.currentKey.HasRevocationFor(userId));
			}
			this.Session.DeleteKey(userId);
			if (isCurrent)
			{
				this.SetCurrentKey(this.Session.FindKey("*"));
			}
		}

		private void DoCreateKey(string userId, string passphrase)
		{
			ByteBuffer3 hashName = new ByteBuffer3();
			this.Disconnect("Starting to create key");
			// hashName starts as a copy of Payload. The auto-selected name is kept only in this
			// local buffer; Payload itself is never changed.
			hashName.hB(this.Payload);
			if (this.state.IsMarked)
			{
				// The hash size follows the key length. For example, 1024 gives 160, 2048 gives
				// 224, and 3072 or 4096 gives 256.
				int hashBits = 160;
				if (this.keyLength >= 3072)
				{
					hashBits = 256;
				}
				else if (this.keyLength >= 2048)
				{
					hashBits = 224;
				}
				// Uk turns the configured name into a hash id, J picks an id for the public key
				// algorithm and bit size, and Uq turns that id back into a name.
				hashName.x(CryptoHelper4.Uq(CryptoHelper4.J(this.state.Second.o(), hashBits, CryptoHelper4.Uk(hashName.o()))));
				if (!hashName.J(this.Payload.o()))
				{
					ByteBuffer3 message = new ByteBuffer3();
					message.x("Auto change signature hash algorithm to \"");
					message.l(hashName.o());
					message.l("\"");
					this.Disconnect(message.o());
				}
			}
			// Configured validity days go through CryptoHelper4.e, and the new key becomes the
			// current key.
			PgpKey2 key = this.Session.CreateKey(userId, passphrase, this.keyLength, (this.RetryCount6 > 0) ? this.RetryCount6 : this.keyLength, this.state.Position, hashName.o(), this.state.First.o(), this.state.Second.o(), CryptoHelper4.e(this.validityDays));
			this.SetCurrentKey(key);
		}

		private void DoAddUserId(string userId)
		{
			// The message buffer is reused. Each x(...) call starts a new message, and each l(...)
			// call appends to it.
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Adding user id \"");
			message.l(userId);
			message.l("\" to current key");
			this.Disconnect(message.o());
			if (this.currentKey == null)
			{
				throw new OpmlException(114, "The key is empty.");
			}
			if (!this.currentKey.HasSecretKey())
			{
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}
			byte hash = CryptoHelper4.Uk(this.Payload.o());
			if (this.state.IsMarked)
			{
				// Selection here uses the current key's version and key length instead of the
				// configured algorithm and key length used by DoCreateKey.
				byte selectedHash = CryptoHelper4.J(this.currentKey.GetVersion(), this.currentKey.GetKeyLength(), hash);
				if (selectedHash != hash)
				{
					hash = selectedHash;
					message.x("Auto change signature hash algorithm to \"");
					message.l(CryptoHelper4.Uq(hash));
					message.l("\"");
					this.Disconnect(message.o());
				}
			}
			// The user id text must pass CryptoHelper4.J; otherwise error 121 is raised with the
			// text CryptoHelper4.UR provides for it.
			if (!CryptoHelper4.J(userId))
			{
				throw new OpmlException(121, CryptoHelper4.UR(121));
			}
			// The chosen hash must pass CryptoHelper4.hh against PgpConstants.CipherPreferences;
			// otherwise error 126 names the hash.
			if (CryptoHelper4.hh(PgpConstants.CipherPreferences, 7, hash))
			{
				this.currentKey.ChangePassphraseAlgorithm(userId, hash);
				this.Authenticate("Current key:");
				this.Route(this.currentKey, true, true);
				this.Disconnect("The user id is added to current key");
				return;
			}
			message.x("Unsupported hash: ");
			message.l(CryptoHelper4.Uq(hash));
			message.l(".");
			throw new OpmlException(126, message.o());
		}

		private void DoExportSecretKey(string path, bool armor)
		{
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Exporting current secret key to \"");
			message.l(path);
			message.l("\" ");
			message.l(armor ? "with" : "without");
			message.l(" ASCII armor");
			this.Disconnect(message.o());
			if (this.currentKey == null)
			{
				throw new OpmlException(114, "The key is empty.");
			}
			if (!this.currentKey.HasSecretKey())
			{
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}
			ByteBuffer3 keyData = new ByteBuffer3();
			this.Authenticate("Exporting current key");
			// Writes the secret key store as a binary block. If armor is requested, the block is
			// replaced in place by its armored form before being written to the file.
			PgpKeyRing.WriteKeyBlock(this.currentKey.GetSecretKeyStore(), keyData);
			this.Route(this.currentKey, true, true);
			if (armor)
			{
				ByteBuffer3 armored = new ByteBuffer3();
				this.Authenticate("Starting ASCII armor encoding");
				// The secret export passes 2 as the last Encode argument, while the public key and
				// revocation exports pass 1.
				ArmorStream.Encode(armored, keyData.r(), keyData.Q(), 2);
				keyData.hB(armored);
				this.Authenticate("Finished ASCII armor encoding");
			}
			this.WriteToFile(path, keyData);
			this.Disconnect("Finished exporting secret key");
		}

		private void DoSignUserId(string userId, string issuer)
		{
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Signing user id \"");
			message.l(userId);
			message.l("\" of current key by key \"");
			message.l(issuer);
			message.l("\"");
			this.Disconnect(message.o());
			if (this.currentKey == null)
			{
				throw new OpmlException(114, "The key is empty.");
			}
			byte hash = CryptoHelper4.Uk(this.Payload.o());
			if (this.state.IsMarked)
			{
				byte selectedHash = CryptoHelper4.J(this.currentKey.GetVersion(), this.currentKey.GetKeyLength(), hash);
				if (selectedHash != hash)
				{
					hash = selectedHash;
					message.x("Auto change signature hash algorithm to \"");
					message.l(CryptoHelper4.Uq(hash));
					message.l("\"");
					this.Disconnect(message.o());
				}
			}
			if (!CryptoHelper4.hh(PgpConstants.CipherPreferences, 7, hash))
			{
				message.x("Unsupported hash: ");
				message.l(CryptoHelper4.Uq(hash));
				message.l(".");
				throw new OpmlException(126, message.o());
			}
			ByteBuffer3 userIdText = new ByteBuffer3();
			userIdText.x(userId);
			// A user id of "*" skips the existence check, so any user id on the current key may be
			// signed.
			if (!userIdText.c("*") && !this.currentKey.HasUserKey(userId))
			{
				throw new OpmlException(114, "The UserId does not exist in the current key.");
			}
			KeyBase issuerKey = this.Session.FindKey(issuer);
			// The issuer must resolve to a PgpKey2 that holds its secret key.
			if (!(issuerKey is PgpKey2) || !((PgpKey2)issuerKey).HasSecretKey())
			{
				throw new OpmlException(114, "The secret key is not available in the issuer key.");
			}
			this.Authenticate("Issuer key:");
			this.Route((PgpKey2)issuerKey, true, true);
			((PgpKey2)issuerKey).SetMonitor(this);
			((PgpKey2)issuerKey).SetOptions(this);
			// The signature is created through AddRevoker with the user id, issuer and chosen
			// hash.
			this.currentKey.AddRevoker(userId, (PgpKey2)issuerKey, hash);
			this.Authenticate("Current key:");
			this.Route(this.currentKey, true, true);
			this.Disconnect("Finished signing user id");
		}

		private void DoSetExpiration(int days)
		{
			if (this.currentKey == null)
			{
				throw new OpmlException(114, "The key is empty.");
			}
			if (!this.currentKey.HasSecretKey())
			{
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}
			this.currentKey.ChangeExpiration(CryptoHelper4.e(days));
			this.Authenticate("Current key:");
			this.Route(this.currentKey, true, true);
		}

		private void DoChangePassphrase(string passphrase)
		{
			// The passphrase is checked with Uc before any key checks, so a rejected passphrase
			// raises 122 even when no usable key is loaded.
			if (CryptoHelper4.Uc(passphrase))
			{
				throw new OpmlException(122, CryptoHelper4.UR(122));
			}
			if (this.currentKey == null)
			{
				throw new OpmlException(114, "The key is empty.");
			}
			if (!this.currentKey.HasSecretKey())
			{
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}
			this.currentKey.ChangePassphrase(passphrase);
		}

		private void DoExportPublicKey(string path, bool armor)
		{
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Exporting current public key to \"");
			message.l(path);
			message.l("\" ");
			message.l(armor ? "with" : "without");
			message.l(" ASCII armor");
			this.Disconnect(message.o());
			// Public export only needs the key to hold either a public or a secret part.
			if (this.currentKey == null || (!this.currentKey.HasPublicKey() && !this.currentKey.HasSecretKey()))
			{
				throw new OpmlException(114, "The key is empty.");
			}
			ByteBuffer3 keyData = new ByteBuffer3();
			this.Authenticate("Exporting current key");
			PgpKeyRing.WriteKeyBlock(this.currentKey.GetPublicKeyStore(), keyData);
			this.Route(this.currentKey, true, true);
			if (armor)
			{
				ByteBuffer3 armored = new ByteBuffer3();
				this.Authenticate("Starting ASCII armor encoding");
				ArmorStream.Encode(armored, keyData.r(), keyData.Q(), 1);
				keyData.hB(armored);
				this.Authenticate("Finished ASCII armor encoding");
			}
			this.WriteToFile(path, keyData);
			this.Disconnect("Finished exporting public key");
		}

		private string DoListSignatures()
		{
			this.Disconnect("Listing signatures of current key");
			if (this.currentKey == null || (!this.currentKey.HasPublicKey() && !this.currentKey.HasSecretKey()))
			{
				throw new OpmlException(114, "The key is empty.");
			}
			// Header is reset so the returned text contains only the rows appended by callbacks
			// during this call.
			this.Header.l();
			this.Authenticate("Current key:");
			this.Route(this.currentKey, true, true);
			this.currentKey.UpdateUserIds();
			this.Disconnect("Finished signature listing");
			return this.Header.o();
		}

		private string DoListSubkeys()
		{
			this.Disconnect("Listing subkeys of current key");
			if (this.currentKey == null || (!this.currentKey.HasPublicKey() && !this.currentKey.HasSecretKey()))
			{
				throw new OpmlException(114, "The key is empty.");
			}
			this.Header.l();
			this.Authenticate("Current key:");
			this.Route(this.currentKey, true, true);
			// Despite the method's label, this calls the current key's ListSignatures; the rows it
			// produces are returned from Header.
			this.currentKey.ListSignatures();
			this.Disconnect("Finished subkey listing");
			return this.Header.o();
		}

		private string DoVerifyPassphrase(string passphrase)
		{
			if (this.currentKey == null)
			{
				throw new OpmlException(114, "The key is empty.");
			}
			string text = "";
			this.Disconnect("Starting verify passphrase of current key");
			this.Authenticate("Current key:");
			this.Route(this.currentKey, true, true);
			// Returns "TRUE" on success and "" on failure, which is what IsPassphraseValid tests.
			text = (this.currentKey.TryPassphrase(passphrase) ? "TRUE" : "");
			this.Disconnect("Finished verify passphrase");
			return text;
		}

		private string DoRevokeKey(string keyId)
		{
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Revoking key \"");
			message.l(keyId);
			message.l("\" by current key");
			this.Disconnect(message.o());
			// revocationOutput is reset here, before any checks, so a failed revoke leaves it
			// empty rather than holding an older certificate.
			this.revocationOutput.l();
			if (this.currentKey == null)
			{
				throw new OpmlException(114, "The key is empty.");
			}
			if (!this.currentKey.HasSecretKey())
			{
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}
			byte hash = CryptoHelper4.Uk(this.Payload.o());
			if (this.state.IsMarked)
			{
				byte selectedHash = CryptoHelper4.J(this.currentKey.GetVersion(), this.currentKey.GetKeyLength(), hash);
				if (selectedHash != hash)
				{
					hash = selectedHash;
					message.x("Auto change signature hash algorithm to \"");
					message.l(CryptoHelper4.Uq(hash));
					message.l("\"");
					this.Disconnect(message.o());
				}
			}
			if (!CryptoHelper4.hh(PgpConstants.CipherPreferences, 7, hash))
			{
				message.x("Unsupported hash: ");
				message.l(CryptoHelper4.Uq(hash));
				message.l(".");
				throw new OpmlException(126, message.o());
			}
			ByteBuffer3 targetId = new ByteBuffer3();
			targetId.x(keyId);
			// An empty key id or "*" means revoking the current key's own id, which is written
			// into targetId and logged.
			if (targetId.Q() <= 0 || targetId.c("*"))
			{
				this.currentKey.WriteKeyId(targetId);
				message.x("Use key id \"");
				message.l(targetId.o());
				message.l("\"");
				this.Authenticate(message.o());
			}
			PgpKey2 target = null;
			// The current key becomes the target when it holds a revocation for that id; otherwise
			// the session is searched through FindEndpoint.
			if (this.currentKey.HasRevocationFor(targetId.o()))
			{
				target = this.currentKey;
			}
			else
			{
				target = this.FindEndpoint(targetId.o());
			}
			if (target == null)
			{
				throw new OpmlException(114, "Target key is not found.");
			}
			this.Authenticate("Current key:");
			this.Route(this.currentKey, true, true);
			// The current key acts as the revoker, using the chosen hash, the code stored in
			// Length and the reason text.
			target.RevokeKey(this.currentKey, targetId.o(), hash, this.Length, this.revocationReason.o());
			this.Authenticate("Revoked key:");
			this.Route(target, true, true);
			this.Disconnect("The key is revoked");
			ByteBuffer3 certificate = new ByteBuffer3();
			target.WriteRevocationCertificate(targetId.o(), certificate);
			// The certificate for the revoked id is armored straight into revocationOutput, which
			// this method returns.
			ArmorStream.Encode(this.revocationOutput, certificate.r(), certificate.Q(), 1);
			return this.revocationOutput.o() as string;
		}

		private void DoAddRevoker(string userId)
		{
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Adding revoker \"");
			message.l(userId);
			message.l("\" to current key");
			this.Disconnect(message.o());
			if (this.currentKey == null)
			{
				throw new OpmlException(114, "The key is empty.");
			}
			if (!this.currentKey.HasSecretKey())
			{
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}
			// A key cannot name itself as revoker: if the current key holds this user id, error
			// 138 is raised.
			if (this.currentKey.HasUserKey(userId))
			{
				throw new OpmlException(138, "You cannot appoint a key as its own designated revoker.");
			}
			byte hash = CryptoHelper4.Uk(this.Payload.o());
			if (this.state.IsMarked)
			{
				byte selectedHash = CryptoHelper4.J(this.currentKey.GetVersion(), this.currentKey.GetKeyLength(), hash);
				if (selectedHash != hash)
				{
					hash = selectedHash;
					message.x("Auto change signature hash algorithm to \"");
					message.l(CryptoHelper4.Uq(hash));
					message.l("\"");
					this.Disconnect(message.o());
				}
			}
			if (!CryptoHelper4.hh(PgpConstants.CipherPreferences, 7, hash))
			{
				message.x("Unsupported hash: ");
				message.l(CryptoHelper4.Uq(hash));
				message.l(".");
				throw new OpmlException(126, message.o());
			}
			PgpKey2 revoker = this.FindEndpoint(userId);
			if (revoker == null)
			{
				throw new OpmlException(114, "Revoker public key is not found.");
			}
			this.Authenticate("Revoker key:");
			this.Route(revoker, true, true);
			// The designated revoker is attached to the current key with false as the second
			// argument and the chosen hash.
			this.currentKey.DesignateRevoker(revoker, false, hash);
			this.Authenticate("Current key:");
			this.Route(this.currentKey, true, true);
			this.Disconnect("The revoker is added to current key");
		}

		private void DoReset()
		{
			this.Disconnect("Resetting");
			// Clears the current key and the output buffers only. Configured settings such as key
			// length, algorithms, log level and keyring file names are kept.
			this.SetCurrentKey(null);
			this.Outbox.l();
			this.Session.GetPassword();
			this.Header.l();
			this.revocationOutput.l();
			this.Disconnect("Finished reset");
		}

		private void InitializeDefaults()
		{
			// Defaults: SHA256 hash, CAST5 key encryption, RSA public key algorithm, 1024-bit
			// keys, 365 days, log level 1, import-all and auto-hash on, and
			// pubring.gpg/secring.gpg as the keyring file names.
			this.Payload.x("SHA256");
			this.state.First.x("CAST5");
			this.state.Second.x("RSA");
			this.Outbox.l();
			this.Header.l();
			this.revocationOutput.l();
			this.Footer.x("pubring.gpg");
			this.secretKeyringFile.x("secring.gpg");
			this.keyLength = 1024;
			this.RetryCount6 = 0;
			// Uses the VerifyPassphraseOp constant's value, 15, as the default for state.Position.
			this.state.Position = KeyringCommandHandler.VerifyPassphraseOp;
			this.validityDays = 365;
			this.Sequence = 1;
			this.state.IsEnabled = true;
			this.state.IsMarked = true;
			this.Length = 0;
			this.revocationReason.l();
		}

		/// <summary>
		/// Writes a keyring section and, when a current key exists, a key section, each under a
		/// header line ending in CRLF.
		/// </summary>
		private void WriteRawKeyData(ByteBuffer3 output)
		{
			output.l("=Keyring====================\r\n");
			output.l(ValueHelper2.ConvertToString<object>(this.Session, 'ɥ', 582));
			if (this.currentKey != null)
			{
				output.l("=Key====================\r\n");
				output.l(ValueHelper2.ConvertToString<object>(this.currentKey, 'Ĺ', 282));
			}
		}

		/// <summary>
		/// A row with no fields adds nothing. Otherwise fields are tab-separated and ended by CRLF,
		/// so three fields a, b, c become "a\tb\tc\r\n" in Header.
		/// </summary>
		private void AppendRow(StringList row)
		{
			if (row.v() <= 0)
			{
				return;
			}
			for (int i = 0; i < row.v(); i++)
			{
				this.Header.h(row.J(i), row.o(i));
				if (i < row.v() - 1)
				{
					this.Header.Y('\t');
				}
			}
			this.Header.l("\r\n");
		}

		/// <summary>
		/// Writes the first Q() bytes of the buffer's array. An IOException while opening or
		/// writing is wrapped in OpmlException so RunCommand reports it, while an IOException from
		/// Close is ignored.
		/// </summary>
		private void WriteToFile(string path, ByteBuffer3 data)
		{
			FileOutputStream stream = null;
			try
			{
				stream = new FileOutputStream(path);
				stream.WriteRange(data.r(), 0, data.Q());
			}
			catch (IOException innerEx)
			{
				throw new OpmlException(innerEx);
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.Close();
					}
					catch (IOException)
					{
					}
				}
			}
		}

		public override PgpKey2 FindEndpoint(string userId)
		{
			return this.Session.FindKey(userId);
		}

		/// <summary>
		/// Called outside RunCommand, so it reports error 114 itself before throwing. On failure
		/// the current key is left unchanged, and "Finished changing key" is logged before the
		/// switch happens.
		/// </summary>
		public override void SetUser(string userId)
		{
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Changing current key to \"");
			message.l(userId);
			message.l("\"");
			this.Disconnect(message.o());
			KeyBase key = this.Session.FindKey(userId);
			if (!(key is PgpKey2))
			{
				this.ReportError(114, CryptoHelper4.UR(114));
				throw new OpmlException(114, CryptoHelper4.UR(114));
			}
			this.Disconnect("Finished changing key");
			this.SetCurrentKey((PgpKey2)key);
		}

		public override void ApplyProtection(string userId, string keyId, string[] passphrases)
		{
			this.ReportPassphraseTrial(userId, keyId, passphrases);
		}

		public override void SendMessage(string keyId, string fingerprint, string algorithm, int length, int flags, string usage, string created, string expires, bool revoked)
		{
			this.ReportSubkeyInfo(keyId, fingerprint, algorithm, length, flags, usage, created, expires, revoked);
		}

		public override void Connect(string userId, string issuerKeyId, string issuerUserId, string algorithm, string hashAlgorithm, string created, int signatureClass, int validity)
		{
			this.ReportSignatureInfo(userId, issuerKeyId, issuerUserId, algorithm, hashAlgorithm, created, signatureClass, validity);
		}

		/// <summary>
		/// Level-1 logging: shown whenever Sequence is 1 or more.
		/// </summary>
		public override void Disconnect(string text)
		{
			if (this.Sequence >= 1)
			{
				this.Emit(text);
			}
		}

		/// <summary>
		/// Level-2 logging: shown only when Sequence is 2 or more.
		/// </summary>
		public override void Authenticate(string text)
		{
			if (this.Sequence >= 2)
			{
				this.Emit(text);
			}
		}

		/// <summary>
		/// Level-3 logging: shown only when Sequence is 3 or more.
		/// </summary>
		public override void Subscribe(string text)
		{
			if (this.Sequence >= 3)
			{
				this.Emit(text);
			}
		}

		public override void Dispatch(EntryList packets)
		{
			if (this.Sequence >= 2)
			{
				ByteBuffer3 text = new ByteBuffer3();
				// At level 3 the packet list is written with the extra-detail flag set; at level 2
				// it is not.
				OpenPgpPacket.WriteList(text, packets, this.Sequence >= 3);
				this.Emit(text.o());
			}
		}

		public override void Dispatch(OpenPgpPacket packet)
		{
			if (this.Sequence >= 2)
			{
				// At level 3 the packet goes through ConvertToString; at level 2 its shorter
				// ToDescription text is used.
				this.Emit(this.Sequence >= 3 ? ValueHelper2.ConvertToString<object>(packet, '͈', 875) : packet.ToDescription());
			}
		}

		public override void Route(PgpKey2 key, bool showUserIds, bool showSubkeys)
		{
			if (this.Sequence >= 2)
			{
				this.Emit(key.DescribeKeys(this.Sequence >= 3, showUserIds, showSubkeys));
			}
		}

		/// <summary>
		/// Signature classes 16 to 19 and validity values 1 to 3 get names; any other value leaves
		/// empty quotes in the message. The log shows the raw issuer id, while the Handler and the
		/// eight-field row get the id reformatted by CryptoHelper4.g.
		/// </summary>
		protected internal void ReportSignatureInfo(string userId, string issuerKeyId, string issuerUserId, string algorithm, string hashAlgorithm, string created, int signatureClass, int validity)
		{
			ByteBuffer3 formattedKeyId = new ByteBuffer3();
			StringList row = new StringList();
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Found signature info. User id is \"");
			message.l(userId);
			message.l("\", issuer key id is \"");
			message.l(issuerKeyId);
			message.l("\", issuer user id is \"");
			message.l(issuerUserId);
			message.l("\", public key algorithm is \"");
			message.l(algorithm);
			message.l("\", hash algorithm is \"");
			message.l(hashAlgorithm);
			message.l("\", creation time is \"");
			message.l(created);
			message.l("\", signature class is \"");
			switch (signatureClass)
			{
			case 16:
				message.l("Generic Signature");
				break;
			case 17:
				message.l("Personal Signature");
				break;
			case 18:
				message.l("Casual Signature");
				break;
			case 19:
				message.l("Positive Signature (self-signed)");
				break;
			}
			message.l("\", validity status is \"");
			switch (validity)
			{
			case 1:
				message.l("Invalid");
				break;
			case 2:
				message.l("Valid");
				break;
			case 3:
				message.l("Unknown (the issuer's public key could not be found)");
				break;
			}
			message.l("\"");
			this.Authenticate(message.o());
			formattedKeyId.x(issuerKeyId);
			CryptoHelper4.g(formattedKeyId);
			this.NotifySignature(userId, formattedKeyId.o(), issuerUserId, algorithm, hashAlgorithm, created, signatureClass, validity);
			row.P(userId);
			row.P(formattedKeyId.o());
			row.P(issuerUserId);
			row.P(algorithm);
			row.P(hashAlgorithm);
			row.P(created);
			row.Q(signatureClass);
			row.Q(validity);
			this.AppendRow(row);
		}

		/// <summary>
		/// The log shows the raw key id, while the Handler and the six-field row get the id as
		/// reformatted by CryptoHelper4.g.
		/// </summary>
		public void ReportKey(string userId, string keyId, string fingerprint, bool hasSecretKey, string algorithm, int length)
		{
			ByteBuffer3 formattedKeyId = new ByteBuffer3();
			StringList row = new StringList();
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Found a key.  User id is \"");
			message.l(userId);
			message.l("\", key id is \"");
			message.l(keyId);
			message.l("\", fingerprint is \"");
			message.l(fingerprint);
			message.l("\", ");
			message.l(hasSecretKey ? "has" : "no");
			message.l(" secret key, public key algorithm is \"");
			message.l(algorithm);
			message.l("\", key length is \"");
			message.d(length);
			message.l("\"");
			this.Authenticate(message.o());
			formattedKeyId.x(keyId);
			CryptoHelper4.g(formattedKeyId);
			this.NotifyKey(userId, formattedKeyId.o(), fingerprint, hasSecretKey, algorithm, length);
			row.P(userId);
			row.P(formattedKeyId.o());
			row.P(fingerprint);
			row.P(hasSecretKey ? "True" : "False");
			row.P(algorithm);
			row.Q(length);
			this.AppendRow(row);
		}

		/// <summary>
		/// Logs the attempt and forwards the passphrase list to the Handler; unlike the other
		/// Report methods, it adds no row to Header.
		/// </summary>
		public void ReportPassphraseTrial(string userId, string keyId, string[] passphrases)
		{
			ByteBuffer3 formattedKeyId = new ByteBuffer3();
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Trying passphrase for key(");
			message.l(userId);
			message.l(", id=");
			message.l(keyId);
			message.l(")");
			this.Authenticate(message.o());
			formattedKeyId.x(keyId);
			CryptoHelper4.g(formattedKeyId);
			this.NotifyPassphrase(userId, formattedKeyId.o(), passphrases);
		}

		/// <summary>
		/// usage appears in the log message and the notification but not in the eight-field row
		/// appended to Header.
		/// </summary>
		public void ReportSubkeyInfo(string keyId, string fingerprint, string algorithm, int length, int flags, string usage, string created, string expires, bool revoked)
		{
			ByteBuffer3 formattedKeyId = new ByteBuffer3();
			StringList row = new StringList();
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Found a subkey. Key id is \"");
			message.l(keyId);
			message.l("\", fingerprint is \"");
			message.l(fingerprint);
			message.l("\", public key algorithm is \"");
			message.l(algorithm);
			message.l("\", key length is \"");
			message.d(length);
			message.l("\", key flags is \"");
			message.d(flags);
			message.l("\", key usage is \"");
			message.l(usage);
			message.l("\", creation time is \"");
			message.l(created);
			message.l("\", expiration time is \"");
			message.l(expires);
			message.l("\", revoked is \"");
			message.l(revoked ? "True" : "False");
			message.l("\"");
			this.Authenticate(message.o());
			formattedKeyId.x(keyId);
			CryptoHelper4.g(formattedKeyId);
			this.NotifySubkey(formattedKeyId.o(), fingerprint, algorithm, length, flags, usage, created, expires, revoked);
			row.P(formattedKeyId.o());
			row.P(fingerprint);
			row.P(algorithm);
			row.Q(length);
			row.Q(flags);
			row.P(created);
			row.P(expires);
			row.P(revoked ? "True" : "False");
			this.AppendRow(row);
		}

		/// <summary>
		/// The error is logged at level 1 and then forwarded to the Handler's OnStatus.
		/// </summary>
		public void ReportError(int code, string description)
		{
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Error[");
			message.d(code);
			message.l("]: ");
			message.l(description);
			this.Disconnect(message.o());
			this.OnErrorReported(code, description);
		}

		public override void OnErrorReported(int code, string description)
		{
			if (this.Handler != null)
			{
				this.Handler.OnStatus(code, description);
			}
		}

		public void NotifySignature(string userId, string issuerKeyId, string issuerUserId, string algorithm, string hashAlgorithm, string created, int signatureClass, int validity)
		{
			if (this.Handler != null)
			{
				this.Handler.OnDetail(userId, issuerKeyId, issuerUserId, algorithm, hashAlgorithm, created, signatureClass, validity);
			}
		}

		public void NotifyKey(string userId, string keyId, string fingerprint, bool hasSecretKey, string algorithm, int length)
		{
			if (this.Handler != null)
			{
				this.Handler.OnRecord(userId, keyId, fingerprint, hasSecretKey, algorithm, length);
			}
		}

		public void NotifyPassphrase(string userId, string keyId, string[] passphrases)
		{
			if (this.Handler != null)
			{
				this.Handler.OnBatch(userId, keyId, passphrases);
			}
		}

		public void NotifySubkey(string keyId, string fingerprint, string algorithm, int length, int flags, string usage, string created, string expires, bool revoked)
		{
			if (this.Handler != null)
			{
				this.Handler.OnUpdate(keyId, fingerprint, algorithm, length, flags, usage, created, expires, revoked);
			}
		}

		/// <summary>
		/// All log text passes through here, reaching Handler.OnClosed when a Handler exists and
		/// going nowhere otherwise.
		/// </summary>
		public void Emit(string text)
		{
			if (this.Handler != null)
			{
				this.Handler.OnClosed(text);
			}
		}

		/// <summary>
		/// Opcodes matching RunCommand's cases. Most public wrappers pass the literal numbers
		/// rather than these names, so changing a value means updating both the wrapper and the
		/// switch.
		/// </summary>
		private const int ListKeysOp = 0;

		private const int SaveKeyringOp = 1;

		private const int ImportKeyOp = 2;

		private const int DeleteKeyOp = 3;

		private const int CreateKeyOp = 4;

		private const int AddUserIdOp = 5;

		private const int ExportSecretKeyOp = 6;

		private const int SignUserIdOp = 7;

		private const int SetExpirationOp = 8;

		private const int ChangePassphraseOp = 9;

		private const int ExportPublicKeyOp = 10;

		private const int ListSignaturesOp = 11;

		private const int ListSubkeysOp = 12;

		private const int ResetOp = 13;

		private const int LoadKeyringOp = 14;

		private const int VerifyPassphraseOp = 15;

		private const int ImportBinaryKeyOp = 16;

		private const int RevokeKeyOp = 17;

		private const int AddRevokerOp = 18;

		/// <summary>
		/// Replaced only through SetCurrentKey or the constructor, so it stays wired to this
		/// handler as monitor and options.
		/// </summary>
		private PgpKey2 currentKey;

		/// <summary>
		/// Holds the armored revocation certificate that DoRevokeKey returns; reset by each revoke,
		/// reset and initialisation.
		/// </summary>
		private ByteBuffer3 revocationOutput;

		/// <summary>
		/// Default 1024. It drives the CreateKey key size, the fallback for the fourth CreateKey
		/// argument and the auto-hash bit size.
		/// </summary>
		private int keyLength;

		private int validityDays;

		/// <summary>
		/// Holds the secret keyring file name, default "secring.gpg", used when loading, saving and
		/// importing keyrings.
		/// </summary>
		private ByteBuffer3 secretKeyringFile;

		/// <summary>
		/// Reason text passed to RevokeKey; reset by InitializeDefaults but not by DoReset.
		/// </summary>
		private ByteBuffer3 revocationReason;

		/// <summary>
		/// Holds the key encryption name (First), the public key algorithm name (Second), the fifth
		/// CreateKey argument (Position), the import-all flag (IsEnabled) and the auto-hash flag
		/// (IsMarked).
		/// </summary>
		private UserFormState state;
	}
}

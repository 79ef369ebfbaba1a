/*
 * Keeps an in-memory list of PGP key entries and moves them to and from armored or binary key data
 * and files, and lets callers import, create, delete or look up keys. Loading goes through
 * LoadKeyFiles or LoadKeysFromData into LoadKeys, which decodes armor when needed, parses packets
 * with PgpKey.ReadKeys and hands them to CombineKeys. CombineKeys folds packets that share an id
 * into one entry. Saving runs the reverse path through SaveKeysToFile and WriteKeys. Every report
 * goes to state.Handler only once SetListener has set one, so a fresh ring stays silent.
 */
using System.Collections;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class KeyRing : ConnectionBase
	{
		/// <summary>
		/// Bit flags that WriteKeys tests one at a time; SaveKeyring combines them as 3 when a
		/// single file holds both parts.
		/// </summary>
		private const int PublicKeys = 1;
		private const int SecretKeys = 2;
		/// <summary>
		/// IPgpKey entries in load or creation order; FindKey searches front to back and its
		/// wildcard case returns the first entry, so this order matters.
		/// </summary>
		private NamespaceList keys;
		/// <summary>
		/// Passed to PgpKey.ReadKeys on every load; false until SetStrictMode changes it.
		/// </summary>
		private bool strictMode;
		/// <summary>
		/// Handler receives all reports, and Context is the buffer that ToString rebuilds on each
		/// call.
		/// </summary>
		private Cookie.StateHolder state;
		/// <summary>
		/// Handler starts null, so nothing is reported until SetListener is called; a temporary
		/// ring built here during import therefore reports nothing.
		/// </summary>
		internal KeyRing()
		{

			state = new Cookie.StateHolder();
			keys = new NamespaceList();

			ByteBuffer2 context = new ByteBuffer2();
			state.Context = context;
			TransportBase handler = null;
			state.Handler = handler;
			strictMode = false;
			this.GetDnTag();
		}
		/// <summary>
		/// When DL accepts the three names, DJ joins path with each file name and both files are
		/// read into the same list; otherwise path itself is read as one key file. A file is read
		/// only when qP is true and qJ false, and a skipped file is reported instead of raising.
		/// </summary>
		public void LoadKeyFiles(string path, string publicKeyFile, string secretKeyFile)
		{
			ByteBuffer2 filePath = new ByteBuffer2();
			ByteBuffer2 fileData = new ByteBuffer2();
			ByteBuffer2 message = new ByteBuffer2();
			message.i("Starting to load keys from \"");
			message.O(path);
			message.O("\", secret key file name \"");
			message.O(secretKeyFile);
			message.O("\", public key file name \"");
			message.O(publicKeyFile);
			message.O("\"");
			this.ReportVerbose(message.Q());
			this.GetDnTag();
			bool condition = !CryptoHelper.DL(path, publicKeyFile, secretKeyFile);
			if (!condition)
			{
				CryptoHelper.DJ(path, publicKeyFile, filePath);
				condition = !CryptoHelper.qP(filePath.Q()) || CryptoHelper.qJ(filePath.Q());
				if (!condition)
				{
					message.i("Starting to load all public keys from \"");
					message.O(filePath.Q());
					message.O("\"");
					this.ReportVerbose(message.Q());
					CryptoHelper.S(filePath.Q(), fileData);
					this.LoadKeys(fileData);
				}
				else
				{
					message.i("Public keys file \"");
					message.O(filePath.Q());
					message.O("\" not existed");
					this.ReportVerbose(message.Q());
				}
				CryptoHelper.DJ(path, secretKeyFile, filePath);
				condition = !CryptoHelper.qP(filePath.Q()) || CryptoHelper.qJ(filePath.Q());
				if (!condition)
				{
					message.i("Starting to load all secret keys from \"");
					message.O(filePath.Q());
					message.O("\"");
					this.ReportVerbose(message.Q());
					CryptoHelper.S(filePath.Q(), fileData);
					this.LoadKeys(fileData);
				}
				else
				{
					message.i("Secret keys file \"");
					message.O(filePath.Q());
					message.O("\" not existed");
					this.ReportVerbose(message.Q());
				}
			}
			else
			{
				CryptoHelper.S(path, fileData);
				this.LoadKeys(fileData);
			}
			// The count is checked only after both files are processed, so keys from either file
			// alone are enough to avoid this message.
			condition = keys.ItemCount() > 0;
			if (!condition)
			{
				this.ReportInfo("No key found in keyring");
			}
		}
		/// <summary>
		/// The first length bytes of data go into a new buffer that LoadKeys then works on;
		/// GetDnTag runs first, as in LoadKeyFiles.
		/// </summary>
		public void LoadKeysFromData(byte[] data, int length)
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			this.ReportVerbose("Starting to load keys from data");
			this.GetDnTag();
			buffer.X(data, length);
			this.LoadKeys(buffer);
		}
		/// <summary>
		/// Returns the ring's own list rather than a copy, so a caller that changes it changes the
		/// ring.
		/// </summary>
		public NamespaceList GetKeys()
		{
			ArrayList list = keys;
			return list as NamespaceList;
		}
		/// <summary>
		/// Passing null turns all reports off again, because each report helper checks Handler
		/// first.
		/// </summary>
		public void SetListener(TransportBase listener)
		{
			KeyRing keyRing = this;
			ChannelBase channel = listener;
			keyRing.state.Handler = channel as TransportBase;
		}
		public bool GetStrictMode()
		{
			bool strict = strictMode;
			return strict;
		}
		public void SetStrictMode(bool strict)
		{
			strictMode = strict;
		}
		/// <summary>
		/// Throws 115 only when both files count as missing; one present file is enough. In the
		/// split case a file counts as present when qP is true and qJ false. When DL rejects the
		/// names, only path is tested with qP, and both flags follow that result.
		/// </summary>
		public void CheckKeyringFiles(string path, string publicKeyFile, string secretKeyFile)
		{
			ByteBuffer2 filePath = new ByteBuffer2();
			ByteBuffer2 message = new ByteBuffer2();
			bool publicMissing = false;
			bool secretMissing = false;
			message.i("Starting to check keyring file \"");
			message.O(path);
			message.O("\", secret key file name \"");
			message.O(secretKeyFile);
			message.O("\", public key file name \"");
			message.O(publicKeyFile);
			message.O("\"");
			this.ReportVerbose(message.Q());
			bool condition = !CryptoHelper.DL(path, publicKeyFile, secretKeyFile);
			if (!condition)
			{
				CryptoHelper.DJ(path, publicKeyFile, filePath);
				condition = (CryptoHelper.qP(filePath.Q()) && !CryptoHelper.qJ(filePath.Q()));
				if (!condition)
				{
					publicMissing = true;
				}
				message.i("Public keys file \"");
				message.O(filePath.Q());
				message.O("\" ");
				message.O((publicMissing) ? "not existed" : "OK");
				this.ReportInfo(message.Q());
				CryptoHelper.DJ(path, secretKeyFile, filePath);
				message.i("Secret keys file \"");
				message.O(filePath.Q());
				condition = (CryptoHelper.qP(filePath.Q()) && !CryptoHelper.qJ(filePath.Q()));
				if (!condition)
				{
					secretMissing = true;
				}
				message.i("Secret keys file \"");
				message.O(filePath.Q());
				message.O("\" ");
				message.O((secretMissing) ? "not existed" : "OK");
				this.ReportInfo(message.Q());
			}
			else
			{
				condition = CryptoHelper.qP(path);
				if (!condition)
				{
					secretMissing = true;
					publicMissing = true;
				}
			}
			condition = (!publicMissing || !secretMissing);
			if (!condition)
			{
				throw new PgpException(115, "Invalid Keyring file path");
			}
		}
		/// <summary>
		/// Writes public then secret keys to two files when DL accepts the names, else all parts to
		/// path in one file. An IOException from any write comes out as PgpException 116.
		/// </summary>
		public void SaveKeyring(string path, string publicKeyFile, string secretKeyFile)
		{
			ByteBuffer2 message = new ByteBuffer2();
			message.i("Starting to save current keyring to \"");
			message.O(path);
			message.O("\"");
			this.ReportVerbose(message.Q());
			try
			{
				bool condition = !CryptoHelper.DL(path, publicKeyFile, secretKeyFile);
				if (!condition)
				{
					ByteBuffer2 filePath = new ByteBuffer2();
					CryptoHelper.DJ(path, publicKeyFile, filePath);
					this.SaveKeysToFile(filePath.Q(), PublicKeys);
					CryptoHelper.DJ(path, secretKeyFile, filePath);
					this.SaveKeysToFile(filePath.Q(), SecretKeys);
				}
				else
				{
					this.SaveKeysToFile(path, PublicKeys | SecretKeys);
				}
				this.ReportVerbose("Finished saving current keyring");
			}
			catch (IOException ex)
			{
				throw new PgpException(116, AtomFeed.ConcatValues<string, string>("Save keyring error: ", PgpException.Y(ex), 885, 844));
			}
		}
		/// <summary>
		/// When importAll is set and keyId fails the S/jj test, every key in the source files is
		/// read through a temporary KeyRing and merged; CheckKeyringFiles runs first, so two
		/// missing files raise 115 before anything loads. Otherwise h reads a single IPgpKey using
		/// keyId, and that key is merged.
		/// </summary>
		public void ImportKeyFromFile(string path, string publicKeyFile, string secretKeyFile, ByteBuffer2 keyId, bool importAll)
		{
			ByteBuffer2 message = new ByteBuffer2();
			message.i("Starting to import key \"");
			message.O(keyId.Q());
			message.O("\" from file \"");
			message.O(path);
			message.O("\", secret key file name \"");
			message.O(secretKeyFile);
			message.O("\", public key file name \"");
			message.O(publicKeyFile);
			message.O("\"");
			this.ReportVerbose(message.Q());
			bool condition = !importAll || (keyId.S() != 0 && !keyId.jj("*"));
			if (!condition)
			{
				KeyRing source = new KeyRing();
				source.CheckKeyringFiles(path, publicKeyFile, secretKeyFile);
				source.LoadKeyFiles(path, publicKeyFile, secretKeyFile);
				NamespaceList sourceKeys = source.GetKeys();
				for (int j = 0; j < sourceKeys.ItemCount(); j++)
				{
					IPgpKey key = (IPgpKey)sourceKeys.GetItemAt(j);
					// The test is repeated on every pass because keyId goes through K and key.X
					// inside the loop, so a value set for one key can change the branch for the
					// next.
					condition = (keyId.S() != 0 && !keyId.jj("*"));
					if (!condition)
					{
						keyId.K();
						key.X(keyId);
					}
					// MergeKey can throw 114 partway through, leaving the earlier keys already
					// merged.
					this.MergeKey(key, keyId);
				}
			}
			else
			{
				IPgpKey newKey = new IPgpKey();
				newKey.h(path, publicKeyFile, secretKeyFile, keyId.Q());
				this.MergeKey(newKey, keyId);
			}
			this.ReportVerbose("Finished key importing");
		}
		/// <summary>
		/// Follows the same flow as ImportKeyFromFile with data in place of files. The all-keys
		/// branch loads through LoadKeysFromData with no file check, and the single-key branch
		/// reads the key with e.
		/// </summary>
		public void ImportKeyFromData(byte[] data, int length, ByteBuffer2 keyId, bool importAll)
		{
			ByteBuffer2 message = new ByteBuffer2();
			message.i("Starting to import key \"");
			message.O(keyId.Q());
			message.O("\" from data (length = ");
			message.S(length);
			message.O(")");
			this.ReportVerbose(message.Q());
			bool condition = !importAll || (keyId.S() != 0 && !keyId.jj("*"));
			if (!condition)
			{
				KeyRing source = new KeyRing();
				source.LoadKeysFromData(data, length);
				NamespaceList sourceKeys = source.GetKeys();
				for (int j = 0; j < sourceKeys.ItemCount(); j++)
				{
					IPgpKey key = (IPgpKey)sourceKeys.GetItemAt(j);
					condition = (keyId.S() != 0 && !keyId.jj("*"));
					if (!condition)
					{
						keyId.K();
						key.X(keyId);
					}
					this.MergeKey(key, keyId);
				}
			}
			else
			{
				IPgpKey newKey = new IPgpKey();
				newKey.e(data, length, keyId.Q());
				this.MergeKey(newKey, keyId);
			}
			this.ReportVerbose("Finished key importing");
		}
		/// <summary>
		/// Throws 114 when FindKey finds nothing. Because FindKey returns the first entry for an id
		/// it treats as '*', such an id deletes whichever key is first in the list.
		/// </summary>
		public void DeleteKey(string keyId)
		{
			ByteBuffer2 message = new ByteBuffer2();
			message.i("Starting to delete key \"");
			message.O(keyId);
			message.O("\"");
			this.ReportVerbose(message.Q());
			ConnectionBase found = this.FindKey(keyId);
			bool condition = !(found as IPgpKey == null);
			if (!condition)
			{
				throw new PgpException(114, CryptoHelper.qW(114));
			}
			this.ReportKey(found as IPgpKey, true, true);
			LineReader.RemoveItem(keys, found as IPgpKey, 'Ϟ', '·');
			this.ReportVerbose("The key is deleted");
		}
		/// <summary>
		/// Checks run in this order and the first failure throws: userId by u (121), passphrase by
		/// qr (122), keyFlags bit 0x02 (124, so 0x01 fails and 0x03 passes), signature algorithm
		/// (126), symmetric algorithm (125), public-key algorithm (109). Nothing is added unless
		/// all checks pass and IPgpKey.X succeeds.
		/// </summary>
		public IPgpKey CreateKey(string userId, string passphrase, int keyLength, int subKeyLength, int keyFlags, string signatureAlgorithm, string symmetricAlgorithm, string publicKeyAlgorithm, int validityTime)
		{
			bool legacyRsa = false;
			ByteBuffer2 message = new ByteBuffer2();
			message.i("UserId: ");
			message.O(userId);
			message.O(", KeyLength: ");
			message.S(keyLength);
			message.O(", SubKeyLength: ");
			message.S(subKeyLength);
			message.O(", KeyFlags: ");
			message.S(keyFlags);
			message.O(", Signature algorithm: ");
			message.O(signatureAlgorithm);
			message.O(", Symmetric algorithm: ");
			message.O(symmetricAlgorithm);
			message.O(", Public Key algorithm: ");
			message.O(publicKeyAlgorithm);
			message.S(keyLength);
			message.O(", Validity Time: ");
			message.S(validityTime);
			message.O(" sec");
			this.ReportInfo(message.Q());
			bool condition = CryptoHelper.u(userId);
			if (!condition)
			{
				throw new PgpException(121, CryptoHelper.qW(121));
			}
			condition = !CryptoHelper.qr(passphrase);
			if (!condition)
			{
				throw new PgpException(122, CryptoHelper.qW(122));
			}
			condition = (keyFlags & 2) != 0;
			if (!condition)
			{
				throw new PgpException(124, "Key must support signing. KeyUsage flag must include 0x02.");
			}
			condition = CryptoHelper.DB(PgpConstants.SignatureTypes, 7, CryptoHelper.qy(signatureAlgorithm));
			if (!condition)
			{
				message.i("Unsupported hash: ");
				message.O(signatureAlgorithm);
				message.O(".");
				throw new PgpException(126, message.Q());
			}
			condition = CryptoHelper.DB(PgpConstants.CipherAlgorithms, 8, CryptoHelper.ql(symmetricAlgorithm));
			if (!condition)
			{
				message.i("Unsupported symmetric algorithm: ");
				message.O(symmetricAlgorithm);
				message.O(".");
				throw new PgpException(125, message.Q());
			}
			// The name goes through u in the message buffer before the comparison. A match swaps
			// publicKeyAlgorithm to RSA for the lookup below and sets legacyRsa, which is the only
			// place the distinction is kept.
			message.i(publicKeyAlgorithm);
			message.u();
			condition = !message.jj("RSA-LEGACY");
			if (!condition)
			{
				publicKeyAlgorithm = "RSA";
				legacyRsa = true;
			}
			condition = CryptoHelper.DB(PgpConstants.HashAlgorithms, 3, CryptoHelper.qO(publicKeyAlgorithm));
			if (!condition)
			{
				message.i("Unsupported public key algorithm: ");
				message.O(publicKeyAlgorithm);
				message.O(".");
				throw new PgpException(109, message.Q());
			}
			IPgpKey result;
			try
			{
				// A CryptographicException here becomes PgpException 124; the key is added to the
				// list only after it has been created and reported.
				ConnectionBase created = IPgpKey.X(userId, passphrase, keyFlags, CryptoHelper.qy(signatureAlgorithm), CryptoHelper.ql(symmetricAlgorithm), CryptoHelper.qO(publicKeyAlgorithm), keyLength, subKeyLength, validityTime, legacyRsa);
				this.ReportVerbose("The key is created");
				this.ReportKey(created as IPgpKey, true, true);
				DavLockEntry.AddAndGetIndex(keys, created as IPgpKey, 'ȋ', 539);
				result = (created as IPgpKey);
			}
			catch (CryptographicException ex)
			{
				throw new PgpException(ex, 124, "Cannot create key.");
			}
			return result;
		}
		public void GetDnTag()
		{
			HashWriter.ClearArrayList(keys, 461, 430);
		}
		/// <summary>
		/// Mode 1 and mode 2 are labelled public and secret, and any other value, such as 3, is
		/// labelled both. WriteKeys fills data before FileDataSink is created, so a failure while
		/// serializing never opens the file.
		/// </summary>
		private void SaveKeysToFile(string path, int mode)
		{
			ByteBuffer2 data = new ByteBuffer2();
			ByteBuffer2 message = new ByteBuffer2();
			message.i("Starting to save all ");
			switch (mode)
			{
				case PublicKeys:
					message.O("public");
					break;
				case SecretKeys:
					message.O("secret");
					break;
				default:
					message.O("public and secret");
					break;
			}
			message.O(" keys to \"");
			message.O(path);
			message.O("\"");
			this.ReportVerbose(message.Q());
			this.WriteKeys(mode, data);
			FileDataSink sink = null;
			try
			{
				sink = new FileDataSink(path);
				sink.px(data.j());
			}
			finally
			{
				// The sink is finished in finally even when px throws. An IOException from pT is
				// caught so it cannot replace an exception already in flight.
				bool condition = sink != null;
				if (condition)
				{
					try
					{
						sink.pT();
					}
					catch (IOException)
					{
					}
				}
			}
		}
		/// <summary>
		/// For each key in list order, bit 1 adds its xv packet when Uo holds and bit 2 adds its xD
		/// packet when Ux holds. Mode 3 therefore writes each key's public packet directly before
		/// its secret one.
		/// </summary>
		private void WriteKeys(int mode, ByteBuffer2 output)
		{
			NamespaceList packets = new NamespaceList();
			ByteBuffer2 message = new ByteBuffer2();
			for (int i = 0; i < keys.ItemCount(); i++)
			{
				ConnectionBase entry = (IPgpKey)keys.GetItemAt(i);
				message.i("Saving key: ");
				((IPgpKey)entry).X(message);
				this.ReportVerbose(message.Q());
				bool condition = (mode & PublicKeys) != 0;
				if (condition)
				{
					this.ReportKey((IPgpKey)entry, true, false);
					condition = ((IPgpKey)entry).Uo();
					if (condition)
					{
						DavLockEntry.AddAndGetIndex(packets, ((IPgpKey)entry).xv(), 'Ö', 198);
					}
				}
				condition = ((mode & SecretKeys) != 0);
				if (condition)
				{
					this.ReportKey((IPgpKey)entry, false, true);
					condition = ((IPgpKey)entry).Ux();
					if (condition)
					{
						DavLockEntry.AddAndGetIndex(packets, ((IPgpKey)entry).xD(), 'Ĺ', 297);
					}
				}
			}
			PgpKey.WriteArmoredKeyRing(packets, output);
		}
		/// <summary>
		/// Null or empty data is skipped. When X accepts the first byte, ParseLines decodes one
		/// block at a time until data's S reaches 0, and each block's output is appended to
		/// decoded. decoded then goes to data.jX before ReadKeys reads data.
		/// </summary>
		private void LoadKeys(ByteBuffer2 data)
		{
			bool condition = data != null && data.S() > 0;
			if (condition)
			{
				condition = CryptoHelper.X(data.j()[0]);
				if (condition)
				{
					this.ReportInfo("Key file is ASCII armored, starting to decode");
					IHashSource armored = new ArmoredStream();
					ByteBuffer2 decoded = new ByteBuffer2();
					do
					{
						((ArmoredStream)armored).ParseLines(data, true);
						decoded.f(((ArmoredStream)armored).GetOutputBytes(), ((ArmoredStream)armored).GetOutputLength());
					}
					while (data.S() > 0);
					data.jX(decoded);
				}
				NamespaceList packets = new NamespaceList();
				this.ReportInfo("Starting to decode PGP keys");
				FormVariableList errors = new FormVariableList();
				PgpKey.ReadKeys(data.j(), data.S(), packets, this.strictMode, errors);
				// Errors are forwarded one by one as code 117 through E only when a handler is
				// set; without one they are not passed on and loading continues.
				condition = errors.r() > 0 && this.state.Handler != null;
				if (condition)
				{
					for (int i = 0; i < errors.r(); i++)
					{
						this.state.Handler.E(117, errors.a(i));
					}
				}
				this.ReportInfo("Starting to combine public and secret keys");
				this.CombineKeys(packets);
			}
		}
		/// <summary>
		/// Each packet either starts a new entry or joins the entry that FindKey returns for the id
		/// from WriteKeyDetails. A public packet and a secret packet with the same id thus end up
		/// in one IPgpKey whichever comes first, the secret one through aF and the public one
		/// through ab.
		/// </summary>
		private void CombineKeys(NamespaceList packets)
		{
			bool condition = packets != null && packets.ItemCount() > 0;
			if (condition)
			{
				ByteBuffer2 keyId = new ByteBuffer2();
				for (int i = 0; i < packets.ItemCount(); i++)
				{
					PgpKey packet = (PgpKey)packets.GetItemAt(i);
					object key = null;
					// A packet for which IsRevocationOnly holds always gets a new entry of its own
					// and is never matched to an existing key.
					condition = packet.IsRevocationOnly();
					if (condition)
					{
						this.ReportInfo("Found a revocation certification");
						key = new IPgpKey();
						DavLockEntry.AddAndGetIndex(this.keys, (IPgpKey)key, '́', 849);
						((IPgpKey)key).ab(packet);
					}
					else
					{
						keyId.K();
						packet.WriteKeyDetails(keyId);
						key = this.FindKey(keyId.Q());
						condition = ((IPgpKey)key == null);
						if (condition)
						{
							key = new IPgpKey();
							DavLockEntry.AddAndGetIndex(this.keys, key as IPgpKey, 'ß', 207);
						}
						condition = packet.HasSecretKey();
						if (condition)
						{
							((IPgpKey)key).aF(packet);
							this.ReportKey((IPgpKey)key, false, true);
						}
						else
						{
							((IPgpKey)key).ab(packet);
							this.ReportKey((IPgpKey)key, true, false);
						}
					}
				}
			}
		}
		/// <summary>
		/// The lookup uses the id from key.C, not keyId. If an entry exists and UT holds, an is
		/// applied; otherwise each part the key has is copied in and ad receives a mask of those
		/// parts, for example 1 for a public part only and 3 for both. With no entry, a UT key
		/// throws 114 and any other key is appended.
		/// </summary>
		private void MergeKey(IPgpKey key, ByteBuffer2 keyId)
		{
			ByteBuffer2 id = new ByteBuffer2();
			key.C(id);
			ConnectionBase existing = this.FindKey(id.Q());
			bool condition = !(existing as IPgpKey == null);
			if (condition)
			{
				condition = key.UT();
				if (condition)
				{
					((IPgpKey)existing).an(key);
				}
				else
				{
					int parts = 0;
					condition = key.Uo();
					if (condition)
					{
						parts |= 1;
						(existing as IPgpKey).ab(key.xv());
					}
					condition = key.Ux();
					if (condition)
					{
						parts |= 2;
						(existing as IPgpKey).aF(key.xD());
					}
					((IPgpKey)existing).ad(parts);
				}
			}
			else
			{
				condition = key.UT();
				if (condition)
				{
					throw new PgpException(114, "Cannot find the key to revoke.");
				}
				DavLockEntry.AddAndGetIndex(this.keys, key, 'Ƹ', 424);
			}
		}
		/// <summary>
		/// All three report helpers do nothing while Handler is null; verbose text goes to
		/// Unregister, info text to Close and key events to Apply.
		/// </summary>
		private void ReportVerbose(string message)
		{
			bool condition = this.state.Handler != null;
			if (condition)
			{
				this.state.Handler.Unregister(message);
			}
		}
		private void ReportInfo(string message)
		{
			bool condition = this.state.Handler != null;
			if (condition)
			{
				this.state.Handler.Close(message);
			}
		}
		private void ReportKey(IPgpKey key, bool includePublic, bool includeSecret)
		{
			bool condition = this.state.Handler != null;
			if (condition)
			{
				this.state.Handler.Apply(key, includePublic, includeSecret);
			}
		}
		/// <summary>
		/// Returns null for an empty list. An id for which qr holds becomes '*', and an id passing
		/// jj("*") returns the first entry without matching. Otherwise each entry is tried with at
		/// and then aX, and the first match is returned.
		/// </summary>
		internal IPgpKey FindKey(string keyId)
		{
			ByteBuffer2 message = new ByteBuffer2();
			message.i("Trying find key \"");
			message.O(keyId);
			message.O("\"");
			this.ReportVerbose(message.Q());
			bool condition = this.keys == null || this.keys.ItemCount() <= 0;
			IPgpKey result;
			if (condition)
			{
				result = null;
			}
			else
			{
				condition = CryptoHelper.qr(keyId);
				if (condition)
				{
					keyId = "*";
				}
				ByteBuffer2 pattern = new ByteBuffer2();
				pattern.i(keyId);
				condition = pattern.jj("*");
				if (condition)
				{
					result = (IPgpKey)this.keys.GetItemAt(0);
				}
				else
				{
					for (int i = 0; i < this.keys.ItemCount(); i++)
					{
						IPgpKey key = (IPgpKey)this.keys.GetItemAt(i);
						condition = (key.at(keyId) || key.aX(keyId));
						if (condition)
						{
							this.ReportInfo("Key is found");
							return key;
						}
					}
					this.ReportInfo("Cannot find specified key");
					result = null;
				}
			}
			return result;
		}
		/// <summary>
		/// Passes the shared Context buffer through K and then appends each key's text in list
		/// order.
		/// </summary>
		public override string ToString()
		{
			this.state.Context.K();
			for (int i = 0; i < this.keys.ItemCount(); i++)
			{
				this.state.Context.O(PrimaryChannel.ConvertToString<object>((IPgpKey)this.keys.GetItemAt(i), 458, 'Ɓ'));
			}
			object text = this.state.Context.Q();
			return text as string;
		}
		internal sealed class KeyBlock
		{
			internal byte[] Bytes;
			internal ByteBuffer3 Owner;
			internal int Offset;
			internal bool IsComplete;
			internal KeyBlock()
			{
			}
		}
	}
}

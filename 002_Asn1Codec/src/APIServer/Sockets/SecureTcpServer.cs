using kwo170n;
using System;
using System.IO;
using Asn1Codec;
using ComponentBase = Asn1Codec.TextProcessorBase;
using ComponentException = Asn1Codec.OpmlException;
using ServerException = Asn1Codec.AgentWrapperException;
using ServerConnection = Asn1Codec.SocketClient;
using RequestHandler = Asn1Codec.RequestObject;

namespace APIServer.Sockets
{
	internal class SecureTcpServer : ComponentBase, ITcpServerEvents, IDisposable
	{
		public const int SslAutomatic = 0;
		public const int SslImplicit = 1;
		public const int SslExplicit = 2;
		public const int SslNone = 3;

		private TcpServerCore core;
		private ITcpServerListener listener;

		public SecureTcpServer() : this(null)
		{
		}

		public SecureTcpServer(ITcpServerListener listener) : base(new object())
		{
			core = null;
			this.listener = listener;
			try
			{
				core = new TcpServerCore(this, this);
				core.SetDefaultEol(new byte[0]);
				core.SetDefaultIdleTimeout(0);
				core.SetDefaultMaxLineLength(2048);
				core.SetDefaultSingleLineMode(false);
				core.SetDefaultTimeout(0);
				core.SetKeepAlive(false);
				core.SetLinger(true);
				core.SetLocalPort(0);
				core.SetSslAuthenticateClients(false);
				core.SetSslStartMode(SslNone);
			}
			catch (ComponentException)
			{
			}
		}

		public void Dispose()
		{
			if (core != null)
			{
				core.Dispose();
				core = null;
			}
		}

		public void SetListener(ITcpServerListener listener)
		{
			this.listener = listener;
		}

		public int GetConnectionBacklog()
		{
			return core.GetConnectionBacklog();
		}

		public void SetConnectionBacklog(int value)
		{
			try
			{
				core.SetConnectionBacklog(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public object[] GetConnectionIds()
		{
			object[] ids = new object[core.GetConnections().Keys.Count];
			core.GetConnections().Keys.CopyTo(ids, 0);
			return ids;
		}

		public bool GetAcceptData(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetAcceptData();
		}

		public void SetAcceptData(object connectionId, bool value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetAcceptData(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public int GetBytesSent(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetBytesSent();
		}

		public bool GetConnected(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetConnected();
		}

		public void SetConnected(object connectionId, bool value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetConnected(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public string GetConnectionId(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetConnectionId();
		}

		public void SetDataToSend(object connectionId, byte[] value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetDataToSend(value != null ? (byte[])value.Clone() : null);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetDataToSend(object connectionId, byte[] value, int offset, int length)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetDataToSend(ByteConvert.Range(value, offset, length));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetDataToSend(object connectionId, string value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetDataToSend(ByteConvert.FromString(value));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public byte[] GetEol(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetEol();
		}

		public void SetEol(object connectionId, byte[] value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetEol(value != null ? (byte[])value.Clone() : null);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetEol(object connectionId, byte[] value, int offset, int length)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetEol(ByteConvert.Range(value, offset, length));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetEol(object connectionId, string value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetEol(ByteConvert.FromString(value));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public int GetIdleTimeout(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetIdleTimeout();
		}

		public void SetIdleTimeout(object connectionId, int value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetIdleTimeout(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public string GetLocalAddress(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetLocalAddress();
		}

		public int GetMaxLineLength(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetMaxLineLength();
		}

		public void SetMaxLineLength(object connectionId, int value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetMaxLineLength(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public bool GetReadyToSend(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetReadyToSend();
		}

		public int GetRecordLength(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetRecordLength();
		}

		public void SetRecordLength(object connectionId, int value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetRecordLength(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public string GetRemoteHost(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetRemoteHost();
		}

		public int GetRemotePort(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetRemotePort();
		}

		public bool GetSingleLineMode(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetSingleLineMode();
		}

		public void SetSingleLineMode(object connectionId, bool value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetSingleLineMode(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public int GetTimeout(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetTimeout();
		}

		public void SetTimeout(object connectionId, int value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetTimeout(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetUploadStream(object connectionId, Stream value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetUploadStream(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public byte[] GetUserData(object connectionId)
		{
			return ((ServerConnection)core.GetConnections()[connectionId]).GetUserData();
		}

		public void SetUserData(object connectionId, byte[] value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetUserData(value != null ? (byte[])value.Clone() : null);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetUserData(object connectionId, byte[] value, int offset, int length)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetUserData(ByteConvert.Range(value, offset, length));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetUserData(object connectionId, string value)
		{
			try
			{
				((ServerConnection)core.GetConnections()[connectionId]).SetUserData(ByteConvert.FromString(value));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public byte[] GetDefaultEol()
		{
			return core.GetDefaultEol();
		}

		public void SetDefaultEol(byte[] value)
		{
			try
			{
				core.SetDefaultEol(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetDefaultEol(byte[] value, int offset, int length)
		{
			try
			{
				core.SetDefaultEol(ByteConvert.Range(value, offset, length));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetDefaultEol(string value)
		{
			try
			{
				core.SetDefaultEol(TextCodec.Encode(value, core.GetCodePage()));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public int GetDefaultIdleTimeout()
		{
			return core.GetDefaultIdleTimeout();
		}

		public void SetDefaultIdleTimeout(int value)
		{
			try
			{
				core.SetDefaultIdleTimeout(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public int GetDefaultMaxLineLength()
		{
			return core.GetDefaultMaxLineLength();
		}

		public void SetDefaultMaxLineLength(int value)
		{
			try
			{
				core.SetDefaultMaxLineLength(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public bool GetDefaultSingleLineMode()
		{
			return core.GetDefaultSingleLineMode();
		}

		public void SetDefaultSingleLineMode(bool value)
		{
			try
			{
				core.SetDefaultSingleLineMode(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public int GetDefaultTimeout()
		{
			return core.GetDefaultTimeout();
		}

		public void SetDefaultTimeout(int value)
		{
			try
			{
				core.SetDefaultTimeout(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public bool GetKeepAlive()
		{
			return core.GetKeepAlive();
		}

		public void SetKeepAlive(bool value)
		{
			try
			{
				core.SetKeepAlive(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public bool GetLinger()
		{
			return core.GetLinger();
		}

		public void SetLinger(bool value)
		{
			try
			{
				core.SetLinger(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public bool GetListening()
		{
			return core.GetListening();
		}

		public void SetListening(bool value)
		{
			try
			{
				core.SetListening(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public string GetLocalHost()
		{
			return core.GetLocalHost();
		}

		public void SetLocalHost(string value)
		{
			try
			{
				core.SetLocalHost(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public int GetLocalPort()
		{
			return core.GetLocalPort();
		}

		public void SetLocalPort(int value)
		{
			try
			{
				core.SetLocalPort(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public bool GetSslAuthenticateClients()
		{
			return core.GetSslAuthenticateClients();
		}

		public void SetSslAuthenticateClients(bool value)
		{
			try
			{
				core.SetSslAuthenticateClients(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void ClearSslCert()
		{
			try
			{
				core.SetSslCert(null);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert()
		{
			try
			{
				core.SetSslCert(new Certificate());
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(bool value)
		{
			try
			{
				core.SetSslCert(new Certificate(value));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(string encoded)
		{
			try
			{
				core.SetSslCert(new Certificate(encoded));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(string encoded, bool value)
		{
			try
			{
				core.SetSslCert(new Certificate(encoded, value));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(byte[] encoded)
		{
			try
			{
				core.SetSslCert(new Certificate(encoded != null ? (byte[])encoded.Clone() : null));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(byte[] encoded, bool value)
		{
			try
			{
				core.SetSslCert(new Certificate(encoded != null ? (byte[])encoded.Clone() : null, value));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(int storeType, string store, string storePassword, string subject)
		{
			try
			{
				core.SetSslCert(new Certificate(storeType, store, storePassword, subject));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(int storeType, string store, string storePassword, string subject, bool value)
		{
			try
			{
				core.SetSslCert(new Certificate(storeType, store, storePassword, subject, value));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(int storeType, string store, string storePassword, byte[] encoded)
		{
			try
			{
				core.SetSslCert(new Certificate(storeType, store, storePassword, encoded != null ? (byte[])encoded.Clone() : null));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(int storeType, string store, string storePassword, byte[] encoded, bool value)
		{
			try
			{
				core.SetSslCert(new Certificate(storeType, store, storePassword, encoded != null ? (byte[])encoded.Clone() : null, value));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(int storeType, byte[] store, string storePassword, string subject)
		{
			try
			{
				core.SetSslCert(new Certificate(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(int storeType, byte[] store, string storePassword, string subject, bool value)
		{
			try
			{
				core.SetSslCert(new Certificate(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject, value));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(int storeType, byte[] store, string storePassword, byte[] encoded)
		{
			try
			{
				core.SetSslCert(new Certificate(storeType, store != null ? (byte[])store.Clone() : null, storePassword, encoded != null ? (byte[])encoded.Clone() : null));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCert(int storeType, byte[] store, string storePassword, byte[] encoded, bool value)
		{
			try
			{
				core.SetSslCert(new Certificate(storeType, store != null ? (byte[])store.Clone() : null, storePassword, encoded != null ? (byte[])encoded.Clone() : null, value));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public string GetSslCertEffectiveDate()
		{
			return core.GetSslCert().GetEffectiveDate();
		}

		public byte[] GetSslCertEncoded()
		{
			return core.GetSslCert().GetEncoded();
		}

		public void SetSslCertEncoded(byte[] value)
		{
			try
			{
				core.GetSslCert().SetEncoded(value != null ? (byte[])value.Clone() : null);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCertEncoded(byte[] value, int offset, int length)
		{
			try
			{
				core.GetSslCert().SetEncoded(ByteConvert.Range(value, offset, length));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCertEncoded(string value)
		{
			try
			{
				core.GetSslCert().SetEncoded(ByteConvert.FromString(value));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public string GetSslCertExpirationDate()
		{
			return core.GetSslCert().GetExpirationDate();
		}

		public string GetSslCertExtendedKeyUsage()
		{
			return core.GetSslCert().GetExtendedKeyUsage();
		}

		public void SetSslCertExtendedKeyUsage(string value)
		{
			try
			{
				core.GetSslCert().SetExtendedKeyUsage(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public string GetSslCertFingerprintSha1()
		{
			return core.GetSslCert().GetFingerprintSha1();
		}

		public string GetSslCertFingerprintSha256()
		{
			return core.GetSslCert().GetFingerprintSha256();
		}

		public string GetSslCertIssuer()
		{
			return core.GetSslCert().GetIssuer();
		}

		public bool GetSslCertPrivateKeyAvailable()
		{
			return core.GetSslCert().GetPrivateKeyAvailable();
		}

		public string GetSslCertPrivateKeyContainer()
		{
			return core.GetSslCert().GetPrivateKeyContainer();
		}

		public string GetSslCertPublicKey()
		{
			return core.GetSslCert().GetPublicKey();
		}

		public string GetSslCertPublicKeyAlgorithm()
		{
			return core.GetSslCert().GetPublicKeyAlgorithm();
		}

		public void SetSslCertPublicKeyAlgorithm(string value)
		{
			try
			{
				core.GetSslCert().SetPublicKeyAlgorithm(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public int GetSslCertPublicKeyLength()
		{
			return core.GetSslCert().GetPublicKeyLength();
		}

		public string GetSslCertSerialNumber()
		{
			return core.GetSslCert().GetSerialNumber();
		}

		public string GetSslCertSignatureAlgorithm()
		{
			return core.GetSslCert().GetSignatureAlgorithm();
		}

		public byte[] GetSslCertStore()
		{
			return core.GetSslCert().GetStore();
		}

		public void SetSslCertStore(byte[] value)
		{
			try
			{
				core.GetSslCert().SetStore(value != null ? (byte[])value.Clone() : null);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCertStore(byte[] value, int offset, int length)
		{
			try
			{
				core.GetSslCert().SetStore(ByteConvert.Range(value, offset, length));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCertStore(string value)
		{
			try
			{
				core.GetSslCert().SetStore(ByteConvert.FromString(value));
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public string GetSslCertStorePassword()
		{
			return core.GetSslCert().GetStorePassword();
		}

		public void SetSslCertStorePassword(string value)
		{
			try
			{
				core.GetSslCert().SetStorePassword(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public int GetSslCertStoreType()
		{
			return core.GetSslCert().GetStoreType();
		}

		public string GetSslCertStoreTypeName()
		{
			try
			{
				int value = GetSslCertStoreType();
				switch (value)
				{
					case 0:
						return "USER";
					case 1:
						return "MACHINE";
					case 2:
						return "PFXFILE";
					case 3:
						return "PFXBLOB";
					case 4:
						return "JKSFILE";
					case 5:
						return "JKSBLOB";
					case 6:
						return "PEMKEY_FILE";
					case 7:
						return "PEMKEY_BLOB";
					case 8:
						return "PUBLIC_KEY_FILE";
					case 9:
						return "PUBLIC_KEY_BLOB";
					case 10:
						return "SSHPUBLIC_KEY_BLOB";
					case 11:
						return "P7BFILE";
					case 12:
						return "P7BBLOB";
					case 13:
						return "SSHPUBLIC_KEY_FILE";
					case 14:
						return "PPKFILE";
					case 15:
						return "PPKBLOB";
					case 16:
						return "XMLFILE";
					case 17:
						return "XMLBLOB";
					default:
						throw new ComponentException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCertStoreType(int value)
		{
			try
			{
				core.GetSslCert().SetStoreType(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslCertStoreType(string value)
		{
			try
			{
				if (value == null)
				{
					throw new ComponentException("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
					case "USER":
						SetSslCertStoreType(0);
						return;
					case "MACHINE":
						SetSslCertStoreType(1);
						return;
					case "PFXFILE":
						SetSslCertStoreType(2);
						return;
					case "PFXBLOB":
						SetSslCertStoreType(3);
						return;
					case "JKSFILE":
						SetSslCertStoreType(4);
						return;
					case "JKSBLOB":
						SetSslCertStoreType(5);
						return;
					case "PEMKEY_FILE":
						SetSslCertStoreType(6);
						return;
					case "PEMKEY_BLOB":
						SetSslCertStoreType(7);
						return;
					case "PUBLIC_KEY_FILE":
						SetSslCertStoreType(8);
						return;
					case "PUBLIC_KEY_BLOB":
						SetSslCertStoreType(9);
						return;
					case "SSHPUBLIC_KEY_BLOB":
						SetSslCertStoreType(10);
						return;
					case "P7BFILE":
						SetSslCertStoreType(11);
						return;
					case "P7BBLOB":
						SetSslCertStoreType(12);
						return;
					case "SSHPUBLIC_KEY_FILE":
						SetSslCertStoreType(13);
						return;
					case "PPKFILE":
						SetSslCertStoreType(14);
						return;
					case "PPKBLOB":
						SetSslCertStoreType(15);
						return;
					case "XMLFILE":
						SetSslCertStoreType(16);
						return;
					case "XMLBLOB":
						SetSslCertStoreType(17);
						return;
				}
				throw new ComponentException("The Enum string value '" + value + "' is invalid.");
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public string GetSslCertSubject()
		{
			return core.GetSslCert().GetSubject();
		}

		public void SetSslCertSubject(string value)
		{
			try
			{
				core.GetSslCert().SetSubject(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public string GetSslCertSubjectAltNames()
		{
			return core.GetSslCert().GetSubjectAltNames();
		}

		public string GetSslCertThumbprintMd5()
		{
			return core.GetSslCert().GetThumbprintMd5();
		}

		public string GetSslCertThumbprintSha1()
		{
			return core.GetSslCert().GetThumbprintSha1();
		}

		public string GetSslCertThumbprintSha256()
		{
			return core.GetSslCert().GetThumbprintSha256();
		}

		public string GetSslCertUsage()
		{
			return core.GetSslCert().GetUsage();
		}

		public void SetSslCertUsage(string value)
		{
			try
			{
				core.GetSslCert().SetUsage(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public int GetSslCertUsageFlags()
		{
			return core.GetSslCert().GetUsageFlags();
		}

		public void SetSslCertUsageFlags(int value)
		{
			try
			{
				core.GetSslCert().SetUsageFlags(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public string GetSslCertVersion()
		{
			return core.GetSslCert().GetVersion();
		}

		public bool GetSslEnabled()
		{
			return core.GetSslEnabled();
		}

		public void SetSslEnabled(bool value)
		{
			try
			{
				core.SetSslEnabled(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public int GetSslStartMode()
		{
			return core.GetSslStartMode();
		}

		public string GetSslStartModeName()
		{
			try
			{
				int value = GetSslStartMode();
				switch (value)
				{
					case SslAutomatic:
						return "AUTOMATIC";
					case SslImplicit:
						return "IMPLICIT";
					case SslExplicit:
						return "EXPLICIT";
					case SslNone:
						return "NONE";
					default:
						throw new ComponentException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslStartMode(int value)
		{
			try
			{
				core.SetSslStartMode(value);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SetSslStartMode(string value)
		{
			try
			{
				if (value == null)
				{
					throw new ComponentException("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
					case "AUTOMATIC":
						SetSslStartMode(SslAutomatic);
						return;
					case "IMPLICIT":
						SetSslStartMode(SslImplicit);
						return;
					case "EXPLICIT":
						SetSslStartMode(SslExplicit);
						return;
					case "NONE":
						SetSslStartMode(SslNone);
						return;
				}
				throw new ComponentException("The Enum string value '" + value + "' is invalid.");
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public string Config(string configurationString)
		{
			try
			{
				return core.Config(configurationString);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void Disconnect(string connectionId)
		{
			try
			{
				core.Disconnect(connectionId);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void DoEvents()
		{
			try
			{
				core.DoEvents();
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void Interrupt(string connectionId)
		{
			try
			{
				core.Interrupt(connectionId);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void Reset()
		{
			try
			{
				core.Reset();
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void Send(string connectionId, byte[] data)
		{
			try
			{
				core.Send(connectionId, data);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SendFile(string connectionId, string fileName)
		{
			try
			{
				core.SendFile(connectionId, fileName);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void SendLine(string connectionId, string text)
		{
			try
			{
				core.SendLine(connectionId, text);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void Shutdown()
		{
			try
			{
				core.Shutdown();
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public void StartSsl(string connectionId)
		{
			try
			{
				core.StartSsl(connectionId);
			}
			catch (ComponentException ex)
			{
				throw new ServerException(ex);
			}
		}

		public virtual void Connected(string connectionId, int statusCode, string description)
		{
			if (listener != null)
			{
				listener.Connected(connectionId, statusCode, description);
			}
		}

		public virtual void ConnectionRequest(string address, int port, bool[] accept)
		{
			if (listener != null)
			{
				listener.ConnectionRequest(address, port, accept);
			}
		}

		public virtual void DataIn(string connectionId, byte[] text, bool eol)
		{
			if (listener != null)
			{
				listener.DataIn(connectionId, text, eol);
			}
		}

		public virtual void Disconnected(string connectionId, int statusCode, string description)
		{
			if (listener != null)
			{
				listener.Disconnected(connectionId, statusCode, description);
			}
		}

		public virtual void Error(string connectionId, int errorCode, string description)
		{
			if (listener != null)
			{
				listener.Error(connectionId, errorCode, description);
			}
		}

		public virtual void ReadyToSend(string connectionId)
		{
			if (listener != null)
			{
				listener.ReadyToSend(connectionId);
			}
		}

		public virtual void SslClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (listener != null)
			{
				listener.SslClientAuthentication(connectionId, certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		public virtual void SslStatus(string connectionId, string message)
		{
			if (listener != null)
			{
				listener.SslStatus(connectionId, message);
			}
		}

		internal sealed class RequestContext
		{
			internal RequestHandler Handler;
			internal string Name;
			internal string Value;
			internal PairMap<string, string> Parameters;

			internal RequestContext()
			{
			}
		}
	}
}

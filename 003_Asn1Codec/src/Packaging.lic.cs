/*
 * Declares the callback and service interfaces that connect transfer, certificate, key and logging
 * components, and builds a block-cipher transform stack on top of ICryptoTransform.
 * CipherTransformBase holds the shared state: the block size, a working block, the running
 * chaining vector and a two-block pending buffer. CipherModeTransform fills in ECB, CBC,
 * full-block and one-byte feedback modes, ciphertext stealing and final-block padding.
 * UInt32KeyCipher expands a key once and supplies the single-block EncryptBlock that every mode
 * calls. Callers feed data through TransformBlock and finish with TransformFinalBlock, which
 * resets the chaining vector and pending count so the object can be reused with the same IV.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// Because it extends IFileSink, any implementer must also provide SetLinesFromText and
	/// VerifyRecord alongside these transfer and connection callbacks.
	/// </summary>
	internal interface IStreamHandlerA : IFileSink
	{
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnHeader(string field, string value);
		/// <summary>
		/// Arrays are reference types, so a handler can write a decision into accept and the caller
		/// reads it back after the call returns.
		/// </summary>
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnLog(int logLevel, string message, string logType);
		void OnEntry(string name, string type, string size, string modified, string owner, string permissions);
		void OnAttribute(string name, string value);
		void OnStartTransfer(int direction);
		/// <summary>
		/// Each transfer callback carries the direction, a running byte total, a percentage and the
		/// bytes for that step.
		/// </summary>
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
	}
	/// <summary>
	/// Has nearly the same callbacks as IStreamHandlerA but adds OnReadyToSend and drops the entry,
	/// attribute and transfer-free members, so the two are not interchangeable.
	/// </summary>
	internal interface IStreamHandlerB : IFileSink
	{
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnHeader(string field, string value);
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnEndTransfer(int direction);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnStartTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void OnReadyToSend(int direction);
		void OnError(int errorCode, string description);
		void OnLog(int logLevel, string message, string logType);
	}
	/// <summary>
	/// Does not extend IFileSink, so implementers need only these four connection and error
	/// callbacks.
	/// </summary>
	internal interface IEventSinkA
	{
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnError(int errorCode, string description);
	}
	internal interface IDataReader
	{
		void SetSslProvider(string provider);
		string GetSslProviderName();
		void SetSslCipherStrength(int strength);
		int GetSslCipherStrength();
		void SetSslEnabledProtocols(int protocols);
		int GetSslEnabledProtocols();
		void SetSslSecurityFlags(int flags);
		int GetSslSecurityFlags();
		void OnBlockingChanged(bool blocking);
		bool GetDefaultSslFlag();
		bool IsSslStarted();
		bool IsConnected();
		void SetSslCertificate(ByteSource certificate);
		ByteSource GetSslCertificate();
	}
	/// <summary>
	/// Base contract shared by many of the handler interfaces here and passed to
	/// IStreamAdapter.SetLogger.
	/// </summary>
	internal interface IFileSink
	{
		void SetLinesFromText(string text);
		/// <summary>
		/// As with the other bool[] parameters, accept is the way a handler hands a verdict back to
		/// the caller.
		/// </summary>
		void VerifyRecord(byte[] data, string subject, string issuer, string status, bool[] accept);
	}
	/// <summary>
	/// Unlike the stream handlers, its OnTransfer takes an extra endOfData flag, and logging goes
	/// through OnLogMessage with a numeric level.
	/// </summary>
	internal interface IFileHandlerA : IFileSink
	{
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnHeader(string field, string value);
		void OnFileProgress(int direction, string name, int percentDone);
		void OnError(int errorCode, string description);
		void OnStartTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool endOfData);
		void OnEndTransfer(int direction);
		void OnLogMessage(int level, string message);
	}
	internal interface IRecordWriter2 : IFileSink
	{
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnConnected(int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnIdle();
		void OnError(int errorCode, string description);
		void OnMessageInfo(string messageId, string sender, string recipient, string subject, int size, int flags, int priority, string date, int[] parts);
		void OnProgress(string name, int current, int total, string message);
		void OnPacket(int id, byte[] data, int offset, int length, string source, string destination, int flags);
	}
	internal interface IBufferWriter2
	{
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnError(int errorCode, string description);
		void OnDataIn(byte[] data, bool endOfLine);
		void OnDataOut(byte[] data, bool endOfLine);
	}
	internal interface IProgressReporter
	{
		void OnError(int errorCode, string description);
		void OnProgress(int current, int total, string message);
		void OnStatus(string name, int code, int current, int total, string source, string target, string message);
	}
	/// <summary>
	/// Builds on IBlockSender instead of IFileSink, so it has no SetLinesFromText or VerifyRecord
	/// requirement from here.
	/// </summary>
	internal interface IFileStore : IBlockSender
	{
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		/// <summary>
		/// overwrite is a writable array, so the handler can change the caller's overwrite choice
		/// for an existing file.
		/// </summary>
		void OnFileExists(string fileName, int size, bool[] overwrite);
		void OnFileData(string fileName, byte[] data, bool last);
		void OnFileError(string fileName, int code, string description);
		void OnFileStatus(string fileName, int code, string description);
		void OnFileComplete(string fileName);
	}
	internal interface IStatusReporter
	{
		void OnError(int errorCode, string description);
		void OnStatus(int code, string host, string address, int port, int timeout, int retries, string message, bool success);
	}
	internal interface IValueHolder
	{
		void SetValue(object value);
		object GetValue();
		string GetName();
		int GetIndex();
	}
	internal interface IArchiveHandler : IFileSink
	{
		void OnEntry(string name, string path, string[] keys, string[] values);
		void OnHeaders(string[] names, string[] values);
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnHeader(string field, string value);
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnLog(int logLevel, string message, string logType);
		void OnStartTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
	internal interface IMessageSink2
	{
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnError(int errorCode, string description);
		void OnReadyToSend(int code);
	}
	internal interface IFileEventSink : IFileSink
	{
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnHeader(string field, string value);
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnItemAdded(string name);
		void OnItemRemoved(string name);
		void OnItemChanged(string name);
		void OnItemRenamed(string name);
		void OnStartTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
	internal interface IDataChannel : IFileSink
	{
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnConnected(int statusCode, string description);
		void OnError(int errorCode, string description);
	}
	/// <summary>
	/// The smallest sink, and the only member every error-capable interface here repeats with the
	/// same signature.
	/// </summary>
	internal interface IErrorSink
	{
		void OnError(int errorCode, string description);
	}
	internal interface IStateSink
	{
		void OnError(int errorCode, string description);
		void OnStateChanged(int state);
	}
	internal interface IConnectionInfoSink
	{
		void OnError(int errorCode, string description);
		void OnConnectionInfo(int connectionId, string host, int port, string user, string password, string domain, string protocol, bool secure, byte[] data, string description, int flags);
	}
	internal interface IFileSinkExtended : IFileSink
	{
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnPrompt(string text);
		void OnConnected(int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone);
		void OnStartTransfer(int direction);
		void OnError(int errorCode, string description);
	}
	internal interface IDirectoryHandler : IFileSink
	{
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnHeader(string field, string value);
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnLog(int logLevel, string message, string logType);
		void OnCreated(string path);
		void OnDeleted(string path);
		void OnEntry(string path, string name, string value, bool isCollection);
		void OnLocked(string path);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnProperties(string path, string[] values);
		void OnUnlocked(string path);
		void OnChanged(string path);
		void OnRemoved(string path);
		void OnRenamed(string oldPath, string newPath);
		void OnPropertyEntry(string path, string name, string value, bool isCollection);
		void OnCopied(string source, string destination);
		void OnStartTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
	internal interface IPacketSink : IFileSink
	{
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnError(int errorCode, string description);
		void OnMessageIn(int id, string sender, int code, string text);
		void OnMessageOut(int id, string sender, int code, string text);
		void OnLog(int logLevel, string message, string logType);
		void OnMessageStatus(int id, string sender, int code, string text, bool[] accept);
		void OnAcknowledged(int id, string text);
		void OnRejected(int id, string text);
		void OnPacket(int id, string sender, int code, string recipient, string text, byte[] data);
	}
	internal interface IChunkWriter2 : IFileSink
	{
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnHeader(string field, string value);
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone);
		void OnStartTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnLog(int logLevel, string message, string logType);
	}
	internal interface ILogSink
	{
		void OnError(int errorCode, string description);
		void OnInfo(string message);
		void OnWarning(string message);
		void OnDebug(string message);
		void OnTrace(string message);
		void OnDetail(string message);
	}
	internal interface IDocumentHandler : IFileSink
	{
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnHeader(string field, string value);
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnLog(int logLevel, string message, string logType);
		void OnEndTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void OnStartTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnNamespace(string prefix, string uri);
		void OnEntry(int index, string id, string title, string link, string author, string summary, string content, string published, string updated, string category);
	}
	internal interface IBlockWriter2
	{
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnError(int errorCode, string description);
		void OnDataIn(byte[] data, bool endOfLine);
		void OnDataOut(byte[] data, bool endOfLine);
	}
	internal interface IStreamFlusher
	{
		void OnData(byte[] data, string source, int length);
		void OnError(int errorCode, string description);
		void OnFlush();
	}
	internal interface ITransferHandler : IFileSink
	{
		void OnPrompt(string text);
		void OnCommand(string from, string to, string subject, string text);
		void OnAuthorize(string user, string password, bool accepted);
		void OnConnected(int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnHeader(string field, string value);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnStartTransfer(int direction);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnLog(int logLevel, string message, string logType);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
	internal interface IBufferHandler
	{
		void OnReadyToSend(int code);
		void OnError(int errorCode, string description);
		void OnDataIn(int id, string text, byte[] data);
	}
	internal interface ISessionHandler : IFileSink
	{
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnFileProgress(string fileName, long bytesTransferred, long totalBytes, bool complete);
		void OnListing(long size, string name, string owner, string group, string permissions, string modified, long created, long accessed, string type);
		void OnSize(long size, string name);
		void OnHeader(string field, string value);
		void OnConnected(int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool endOfData);
		void OnStartTransfer(int direction);
		void OnError(int errorCode, string description);
	}
	internal interface IRequestHandler : IFileSink
	{
		void OnReadyToSend(int code);
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDataIn(byte[] data);
		void OnDisconnected(int statusCode, string description);
		void OnStartTransfer(int direction);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnIdle();
		void OnDataOut(byte[] data);
		void OnReadyToReceive(int code);
		void OnTimeout(int code);
	}
	/// <summary>
	/// Certificate-store operations; FindCertificate is overloaded so a lookup can use either a
	/// thumbprint byte array or a subject string.
	/// </summary>
	internal interface INetworkService
	{
		void AddCertificate(string storeName, int storeType, int flags, int keyUsage, ByteSource certificate, TableInfo2 profile, EntryList extensions, string subject, int validity, string password);
		void CopyCertificates(CertificateManager store);
		void RemoveCertificates(string subject);
		TableInfo2 FindCertificate(string storeName, byte[] thumbprint);
		TableInfo2 FindCertificate(string storeName, string subject);
		byte[] ExportPfx(string password);
		ByteSource[] GetCertificateChain(string subject);
		/// <summary>
		/// The handle is nint, so it is pointer-sized and matches SetHandle below.
		/// </summary>
		nint GetHandle();
		int GetInvalidHandle();
		string ExportPrivateKeyPem(string subject, string password);
		bool HasPrivateKeyCertificate(string subject);
		string GetKeyContainerName(string subject);
		KeyInfo ExportPrivateKey(string subject, string password);
		string ExportPublicKeyPem(string subject, byte[] thumbprint);
		KeyData2 ExportPublicKey(string subject, byte[] thumbprint);
		void ImportPfx(string fileName, string password, string storeName, int flags);
		void InstallCspKeyCertificate(byte[] data, string password, string storeName, int flags);
		void AddPrivateKeyCertificate(string storeName, int storeType, int flags, int keyUsage, ByteSource certificate, TableInfo2 profile, EntryList extensions, string subject, int validity, string password);
		void OpenStore(int storeType, byte[] data, string storeName);
		void CloseStore();
		void SetHandle(nint handle);
		string CreateCertificateRequest(byte[] data, long serialNumber, int keyLength, int validity, string subject);
	}
	internal interface IAddressSink
	{
		void ReportMessage(int code, string message);
	}
	/// <summary>
	/// Record-level stream contract: reading pending data, writing plain or typed records, and
	/// session, host and renegotiation settings.
	/// </summary>
	internal interface IStreamAdapter
	{
		bool HasPendingData();
		int ReadPending(byte[] buffer, int offset, int count);
		void WriteData(byte[] buffer, int offset, int count);
		void WriteRecord(byte[] buffer, int offset, int count, int recordType);
		object GetSessionObject();
		object GetEmptyState();
		void Shutdown(IByteStream stream);
		void SetAllowedHost(string host);
		void SetHostNameFilter(string filter);
		void SetRenegotiable(bool value);
		void SetCertificate(ByteSource certificate);
		void SetSessionObject(object session);
		void SetRecordLimit(int limit);
		void SetSessionCache(EntryCache cache);
		void SetSessionResume(bool value);
		void SetRenegotiation(bool value);
		/// <summary>
		/// Takes an IFileSink, so any of the IFileSink-derived handlers above can receive its
		/// output.
		/// </summary>
		void SetLogger(IFileSink logger);
		void CloseConnection();
		void SetTrustPolicy(bool value);
	}
	internal interface IPermissionChecker
	{
		bool IsQueued(FileNode encoder, string name);
	}
	internal interface IPathHandler
	{
		void ForwardEntity(string text);
		void WriteAttribute(string text);
		void WriteStartElement(string prefix, string localName, string namespaceUri, bool isEmpty);
		void WriteEvdeFen(string text);
		void ReportMessage(int code, string message);
		void WriteArray(string name, string[] values);
		void ForwardComment(string text);
		void WriteComment(string text);
		void AddProcessingInstruction(string text);
		void WriteDeclaration(string name, string value);
		void WriteEntity(string prefix, string localName, string namespaceUri, bool isEmpty);
		void WriteAttributeValue(string name, string value);
	}
	internal interface IKeyProvider
	{
		byte[] EncodeKey();
	}
	/// <summary>
	/// Each IEncryptorSource also supplies GetModulus through IDecryptorSource and EncodeKey
	/// through IKeyProvider, besides whatever KeyInfo requires.
	/// </summary>
	internal interface IEncryptorSource : KeyInfo, IKeyProvider, IDecryptorSource
	{
		BigNumber2 GetPublicExponent();
	}
	internal interface IDecryptorSource
	{
		BigNumber2 GetModulus();
	}
	/// <summary>
	/// Listing KeyInfo, IKeyProvider and IDecryptorSource again is redundant, since
	/// IEncryptorSource already brings them in; implementers add six more BigNumber2 getters on top
	/// of the modulus and public exponent.
	/// </summary>
	internal interface ITransformFactory : IEncryptorSource, KeyInfo, IKeyProvider, IDecryptorSource
	{
		BigNumber2 GetPrivateExponent();
		BigNumber2 GetPrime1();
		BigNumber2 GetPrime2();
		BigNumber2 GetExponent1();
		BigNumber2 GetExponent2();
		BigNumber2 GetCoefficient();
	}
	/// <summary>
	/// Combines KeyData2 with the same modulus and EncodeKey members, adding one extra value
	/// through GetPublicValue.
	/// </summary>
	internal interface IDecryptorFactory : KeyData2, IKeyProvider, IDecryptorSource
	{
		BigNumber2 GetPublicValue();
	}
	internal interface IInterfaceInfo
	{
		string[] GetNames();
		bool IsActive();
	}
	internal abstract partial class CipherTransformBase : ICryptoTransform, IDisposable
	{
		/// <summary>
		/// inputSize and outputSize become the block sizes that every mode loop steps by; mode and
		/// padding pick the path taken later in TransformCore and TransformFinalBlock.
		/// </summary>
		protected CipherTransformBase(byte[] iv, int inputSize, int outputSize, CipherMode mode, PaddingMode padding)
		{
			// Every field is first set to a neutral default, then the block below overwrites the
			// ones that depend on the arguments, so the second block is the state that actually
			// takes effect.
			canReuseTransform = false;
			canTransformMultipleBlocks = false;
			inputBlockSize = 0;
			outputBlockSize = 0;
			workBlock = null;
			initVector = null;
			cipherMode = CipherMode.ECB;
			paddingMode = PaddingMode.None;
			passThrough = false;
			pendingBuffer = null;
			pendingCount = 0;
			chainingEnabled = true;
			disposed = false;

			inputBlockSize = inputSize;
			outputBlockSize = outputSize;
			cipherMode = mode;
			paddingMode = padding;
			// The IV is cloned so that the chaining modes, which write back into initVector after
			// each call, never change the caller's array.
			initVector = ((iv != null) ? (byte[])iv.Clone() : null);
			// workBlock holds exactly one block; EncryptBlock works on it in place.
			workBlock = new byte[inputBlockSize];
			// Two blocks of room, because TransformBuffered keeps at most 2 * inputBlockSize bytes
			// back for ciphertext stealing.
			pendingBuffer = new byte[inputBlockSize * 2];
			pendingCount = 0;
			chainingEnabled = true;
		}

		public virtual bool GetCanReuseTransform() => canReuseTransform;

		public virtual bool GetCanTransformMultipleBlocks() => canTransformMultipleBlocks;

		public virtual int GetInputBlockSize() => inputBlockSize;

		public virtual int GetOutputBlockSize() => outputBlockSize;

		/// <summary>
		/// For OFB and CFB this chooses between full-block feedback (true, the default) and
		/// one-byte feedback (false); the other modes ignore it.
		/// </summary>
		public void SetChainingEnabled(bool enabled) {chainingEnabled = enabled;}

		/// <summary>
		/// The ICryptoTransform properties route through virtual getters, so a subclass overrides
		/// one method to change both.
		/// </summary>
		public virtual bool CanReuseTransform => GetCanReuseTransform();

		public virtual bool CanTransformMultipleBlocks => GetCanTransformMultipleBlocks();

		public virtual int InputBlockSize => GetInputBlockSize();

		public virtual int OutputBlockSize => GetOutputBlockSize();

		/// <summary>
		/// Sets disposed only on the first call; later calls, from Dispose or the finalizer, do
		/// nothing.
		/// </summary>
		protected virtual void ReleaseResources(bool disposing)
		{
			if (!disposed) { disposed = true; }
		}

		~CipherTransformBase() { ReleaseResources(false); }

		public void Dispose() { ReleaseResources(true); }

		/// <summary>
		/// Processes as much input as the mode allows and returns the count written; for ECB and
		/// CBC that is whole blocks only, and for CTS it may be less because bytes are held back.
		/// </summary>
		public int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			int bytesProcessed;
			// Output is checked against inputCount as well, since each direct mode writes one
			// output byte per input byte.
			if (!(inputOffset + inputCount <= input.Length)) { throw new Exception("Input offset and length combination goes beyond bounds of array."); }
			if (!(outputOffset + inputCount <= output.Length)) { throw new Exception("Output offset and length combination goes beyond bounds of array."); }
			// When passThrough is set, the whole span goes through EncryptStream as one unit
			// regardless of mode or block size.
			if (passThrough)
			{
				EncryptStream(input, inputOffset, inputCount, output, outputOffset);
				bytesProcessed = inputCount;
			}
			else
			{
				// Block modes drop any trailing partial block: with 16-byte blocks and 40 input
				// bytes, inputCount becomes 32 and the last 8 bytes are neither used nor reported.
				// CFB and OFB keep every byte.
				if (!(cipherMode == CipherMode.CFB || cipherMode == CipherMode.OFB)) { inputCount = inputCount / inputBlockSize * inputBlockSize; }
				bytesProcessed = TransformCore(input, inputOffset, inputCount, output, outputOffset);
			}
			return bytesProcessed;
		}

		/// <summary>
		/// Dispatches on cipherMode; every branch except CTS writes inputCount bytes and returns
		/// inputCount.
		/// </summary>
		public int TransformCore(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			if (cipherMode == CipherMode.ECB) { EncryptEcb(input, inputOffset, inputCount, output, outputOffset); }
			else if (cipherMode == CipherMode.CBC) { EncryptCbc(input, inputOffset, inputCount, output, outputOffset); }
			else if (cipherMode == CipherMode.OFB)
			{
				// OFB with chaining uses full-block keystream feedback; without chaining it runs
				// EncryptCfb, which feeds back one keystream byte per step.
				if (chainingEnabled) { EncryptOfb(input, inputOffset, inputCount, output, outputOffset); } else { EncryptCfb(input, inputOffset, inputCount, output, outputOffset); }
			}
			else if (cipherMode == CipherMode.CFB)
			{
				// CFB with chaining runs DecryptOfb, which feeds each full block of output back;
				// without chaining it runs DecryptCfb, which feeds back one output byte per step.
				if (chainingEnabled) { DecryptOfb(input, inputOffset, inputCount, output, outputOffset); } else { DecryptCfb(input, inputOffset, inputCount, output, outputOffset); }
			}
			else if (cipherMode == CipherMode.CTS)
			{
				// CTS returns only the bytes actually emitted, since TransformBuffered keeps the
				// tail for the final block.
				return TransformBuffered(input, inputOffset, inputCount, output, outputOffset);
			}
			return inputCount;
		}

		/// <summary>
		/// Encrypts with CBC all but the last 17 to 32 bytes of the pending plus new data, and
		/// keeps that tail in pendingBuffer so EncryptCts can steal from it; it returns the number
		/// of bytes written.
		/// </summary>
		protected int TransformBuffered(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			int numWholeBlocksInBytes = 0;
			// Adds whole blocks until at most two blocks remain. With 16-byte blocks, 0 pending
			// and 40 new bytes: 40 > 32 so n = 16, then 24 > 32 fails, so 16 bytes are encrypted
			// and 24 kept.
			while (pendingCount + inputCount - numWholeBlocksInBytes > 2 * inputBlockSize) { numWholeBlocksInBytes += inputBlockSize; }
			if (numWholeBlocksInBytes > 0)
			{
				byte[] tmp = new byte[pendingCount + inputCount];
				Array.Copy(pendingBuffer, 0, tmp, 0, pendingCount);
				Array.Copy(input, inputOffset, tmp, pendingCount, inputCount);
				// EncryptCbc starts from and updates initVector, so chaining carries across
				// successive calls.
				EncryptCbc(tmp, 0, numWholeBlocksInBytes, output, outputOffset);
				// The remainder, at most 2 * inputBlockSize bytes, moves to the front of
				// pendingBuffer.
				pendingCount = tmp.Length - numWholeBlocksInBytes;
				Array.Copy(tmp, numWholeBlocksInBytes, pendingBuffer, 0, pendingCount);
			}
			else
			{
				/* Save the bytes we got here for next time. */
				Array.Copy(input, inputOffset, pendingBuffer, pendingCount, inputCount);
				// Here the total is at most two blocks, so it still fits in pendingBuffer.
				pendingCount += inputCount;
			}
			return numWholeBlocksInBytes;
		}
	}
	/// <summary>
	/// Supplies the mode loops, CTS and padding on top of CipherTransformBase; a subclass only has
	/// to provide EncryptBlock, which transforms workBlock in place.
	/// </summary>
	internal abstract class CipherModeTransform : CipherTransformBase
	{
		/// <summary>
		/// Untouched copy of the IV, used to restore initVector after each final block.
		/// </summary>
		private readonly byte[] startVector;

		protected CipherModeTransform(byte[] iv, int inputSize, int outputSize, CipherMode mode, PaddingMode padding) : base(iv, inputSize, outputSize, mode, padding) { startVector = ((iv != null) ? (byte[])iv.Clone() : null); }

		/// <summary>
		/// Runs after every TransformFinalBlock except pass-through, so the next message starts
		/// from the original IV with an empty pending buffer.
		/// </summary>
		private void ResetChainState()
		{
			initVector = ((startVector != null) ? (byte[])startVector.Clone() : null);
			pendingCount = 0;
		}

		/// <summary>
		/// Each block is copied into workBlock, transformed and copied out; the loop relies on
		/// inputCount being a whole number of blocks, which TransformBlock and TransformFinalBlock
		/// arrange.
		/// </summary>
		protected override void EncryptEcb(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			while (inputCount > 0)
			{
				Array.Copy(input, inputOffset, workBlock, 0, inputBlockSize);
				inputOffset += inputBlockSize;
				EncryptBlock();
				Array.Copy(workBlock, 0, output, outputOffset, inputBlockSize);
				outputOffset += inputBlockSize;
				inputCount -= inputBlockSize;
			}
		}

		/// <summary>
		/// Each plaintext block is XORed into workBlock, which holds the previous ciphertext (the
		/// IV at first), then encrypted in place.
		/// </summary>
		protected override void EncryptCbc(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			Array.Copy(initVector, 0, workBlock, 0, inputBlockSize);
			while (inputCount > 0)
			{
				for (int i1 = 0; i1 < inputBlockSize;)
				{
					workBlock[i1] ^= input[inputOffset++];
					++i1;
				}
				EncryptBlock();
				Array.Copy(workBlock, 0, output, outputOffset, inputBlockSize);
				outputOffset += inputBlockSize;
				inputCount -= inputBlockSize;
			}
			// The last ciphertext block becomes the chaining value for the next call.
			Array.Copy(workBlock, 0, initVector, 0, inputBlockSize);
		}

		/// <summary>
		/// Full-block OFB: the register is encrypted repeatedly and XORed with the input; the input
		/// never enters the register, so output length equals input length.
		/// </summary>
		protected override void EncryptOfb(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			Array.Copy(initVector, 0, workBlock, 0, inputBlockSize);
			while (inputCount > 0)
			{
				EncryptBlock();
				// Lets the last step use only part of a keystream block, so lengths that are not
				// block multiples work.
				int n = Math.Min(inputCount, inputBlockSize);
				for (int t = 0; t < n;)
				{
					output[outputOffset++] = (byte)(workBlock[t] ^ input[inputOffset++]);
					++t;
					--inputCount;
				}
			}
			// The last keystream block is saved, so a following call continues the keystream and
			// does not restart it.
			Array.Copy(workBlock, 0, initVector, 0, inputBlockSize);
		}

		/// <summary>
		/// One-byte feedback of the keystream: each step encrypts the register, uses its first
		/// byte, and shifts that keystream byte into the register.
		/// </summary>
		protected override void EncryptCfb(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			Array.Copy(initVector, 0, workBlock, 0, inputBlockSize);
			byte[] temp = new byte[inputBlockSize];
			while (inputCount > 0)
			{
				// temp keeps the register before encryption, because EncryptBlock overwrites
				// workBlock in place.
				Array.Copy(workBlock, 0, temp, 0, inputBlockSize);
				EncryptBlock();
				output[outputOffset++] = (byte)(workBlock[0] ^ input[inputOffset++]);
				--inputCount;
				// The new register is the old one shifted left by one byte with the keystream byte
				// appended at the end; the last byte is written first because the copy below fills
				// only positions 0 to inputBlockSize - 2.
				workBlock[inputBlockSize - 1] = workBlock[0];
				Array.Copy(temp, 1, workBlock, 0, inputBlockSize - 1);
			}
			Array.Copy(workBlock, 0, initVector, 0, inputBlockSize);
		}

		/// <summary>
		/// One-byte feedback of the output: the same shift as EncryptCfb, except that the byte fed
		/// back is the produced output byte, not the raw keystream byte.
		/// </summary>
		protected override void DecryptCfb(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			Array.Copy(initVector, 0, workBlock, 0, inputBlockSize);
			byte[] temp = new byte[inputBlockSize];
			while (inputCount > 0)
			{
				Array.Copy(workBlock, 0, temp, 0, inputBlockSize);
				EncryptBlock();
				byte abyte = (byte)(workBlock[0] ^ input[inputOffset++]);
				// Writing the output byte into the last slot before the shift means the register's
				// new tail is the output byte.
				workBlock[inputBlockSize - 1] = abyte;
				output[outputOffset++] = abyte;
				--inputCount;
				Array.Copy(temp, 1, workBlock, 0, inputBlockSize - 1);
			}
			Array.Copy(workBlock, 0, initVector, 0, inputBlockSize);
		}

		/// <summary>
		/// Full-block feedback of the output: each output byte replaces its keystream byte in
		/// workBlock, so the next block is encrypted from the previous output.
		/// </summary>
		protected override void DecryptOfb(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			Array.Copy(initVector, 0, workBlock, 0, inputBlockSize);
			while (inputCount > 0)
			{
				EncryptBlock();
				int n = Math.Min(inputCount, inputBlockSize);
				for (int t = 0; t < n;)
				{
					byte temp = (byte)(workBlock[t] ^ input[inputOffset++]);
					// Writing the result back into workBlock is what makes the next EncryptBlock
					// chain on the output and not on the keystream.
					workBlock[t] = temp;
					output[outputOffset++] = temp;
					++t;
					--inputCount;
				}
			}
			Array.Copy(workBlock, 0, initVector, 0, inputBlockSize);
		}

		/// <summary>
		/// Resizes workBlock to the span length when needed and runs EncryptBlock once on the whole
		/// span.
		/// </summary>
		protected override void EncryptStream(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			if (workBlock == null || workBlock.Length != inputCount) { workBlock = new byte[inputCount]; }
			Array.Copy(input, inputOffset, workBlock, 0, inputCount);
			EncryptBlock();
			Array.Copy(workBlock, 0, output, outputOffset, inputCount);
		}

		/// <summary>
		/// Ciphertext stealing over the final data: buffered CBC output, then the last two blocks
		/// swapped, with the final one cut to the plaintext's true length, so output length equals
		/// total input length.
		/// </summary>
		protected override byte[] EncryptCts(byte[] input, int inputOffset, int inputCount)
		{
			byte[] tempOutputBuffer = new byte[inputCount + pendingCount];
			int numOut = TransformBuffered(input, inputOffset, inputCount, tempOutputBuffer, 0);
			// After buffering, pendingCount is between 1 and 2 * inputBlockSize; it must exceed
			// one block. With 16-byte blocks and only 10 bytes in total this throws.
			if (!(pendingCount > inputBlockSize)) { throw new Exception("CTS require the plaintext to be longer than one block."); }
			var D2 = new byte[inputBlockSize];
			// D2 is the CBC encryption of the first held-back block, chained from the current
			// initVector.
			EncryptCbc(pendingBuffer, 0, inputBlockSize, D2, 0);
			var val = pendingCount;
			// The unused tail of pendingBuffer is zeroed, so the second held-back block is
			// zero-padded to a full block.
			while (val < pendingBuffer.Length)
			{
				pendingBuffer[val] = 0;
				++val;
			}
			var D3 = new byte[inputBlockSize];
			// EncryptCbc wrote D2 into initVector, so D3 is chained from D2.
			EncryptCbc(pendingBuffer, inputBlockSize, inputBlockSize, D3, 0);
			// With numOut = 16 and pendingCount = 20, D4 is 36 bytes: the 16 buffered bytes, all
			// 16 of D3, then the first 4 bytes of D2.
			var D4 = new byte[numOut + pendingCount];
			Array.Copy(tempOutputBuffer, 0, D4, 0, numOut);
			Array.Copy(D3, 0, D4, numOut, D3.Length);
			Array.Copy(D2, 0, D4, numOut + D3.Length, pendingCount - inputBlockSize);
			return D4;
		}

		/// <summary>
		/// Default does nothing; a subclass can override it to accept an IV and tag.
		/// </summary>
		public virtual void SetIvAndTagLength(byte[] iv, byte[] tag, int tagLength) { }

		/// <summary>
		/// Encrypts the last piece of a message, applying padding for ECB and CBC, and then resets
		/// the chaining state.
		/// </summary>
		public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int inputCount)
		{
			if (!(inputOffset + inputCount <= input.Length)) { throw new Exception("Offset and length combination goes beyond bounds of array."); }
			// The pass-through path returns as many bytes as it was given and does not reset
			// chaining state.
			if (passThrough)
			{
				var result = new byte[inputCount];
				EncryptStream(input, inputOffset, inputCount, result, 0);
				return result;
			}
			else
			{
				// CTS keeps its own length rules and skips padding entirely.
				if (cipherMode == CipherMode.CTS)
				{ var ctsResult = EncryptCts(input, inputOffset, inputCount); ResetChainState(); return ctsResult; }
				else
				{
					// With padding other than None or Zeros and input that is already block-aligned,
					// missingBits equals the full block size, so a whole block of padding is
					// added, as in PKCS7.
					int partialBlock = inputCount % inputBlockSize;
					if (!(cipherMode == CipherMode.CFB || cipherMode == CipherMode.OFB))
					{
						// With PaddingMode.None a partial block is an error for block modes: 20
						// bytes with 16-byte blocks throws, while 32 bytes passes.
						if (!(partialBlock <= 0 || paddingMode != PaddingMode.None)) { throw new Exception("Length is not a multiple of InputBlockSize and Padding is set to None."); }
						if (!(paddingMode == PaddingMode.None))
						{
							// Zeros is the one padding mode that adds nothing to aligned input;
							// otherwise missingBits runs from 1 to inputBlockSize. With 16-byte
							// blocks and 20 bytes it is 12.
							var missingBits = (paddingMode == PaddingMode.Zeros && partialBlock == 0) ? 0 : inputBlockSize - partialBlock;
							if (missingBits > 0)
							{
								var tmp = new byte[inputCount + missingBits];
								Array.Copy(input, inputOffset, tmp, 0, inputCount);
								byte padByte = 0;
								switch (paddingMode)
								{
									case PaddingMode.PKCS7:
									case PaddingMode.ANSIX923:
									case PaddingMode.ISO10126:
										// For PKCS7, ANSIX923 and ISO10126 the pad value is the
										// number of bytes added, for example 12 in the 20-byte
										// case.
										padByte = (byte)missingBits;
										break;
									case PaddingMode.Zeros:
										padByte = 0;
										break;
								}
								// The random block is only read for ISO10126, indexed by position
								// modulo the block size.
								byte[] D7 = CryptoHelper.GenerateRandomBytes(inputBlockSize);
								int testVar44 = inputCount;
								while (testVar44 < inputCount + missingBits)
								{
									var thevar = padByte;
									// Every byte except the last gets the mode's filler (pad count
									// for PKCS7, zero for ANSIX923, random for ISO10126); the last
									// byte always keeps padByte, so three of the modes end with
									// the pad count.
									if (testVar44 < inputCount + missingBits - 1)
									{
										if (paddingMode == PaddingMode.ANSIX923)
										{ thevar = 0; }
										if (paddingMode == PaddingMode.ISO10126)
										{ thevar = D7[testVar44 % inputBlockSize]; }
									}
									tmp[testVar44] = thevar;
									++testVar44;
								}
								// From here on the padded copy replaces the caller's input, so
								// TransformCore sees a whole number of blocks.
								input = tmp; inputOffset = 0; inputCount += missingBits;
							}
						}
					}
					// For CFB and OFB no padding happens and the output is exactly inputCount
					// bytes, even for a partial final block.
					var buf = new byte[inputCount];
					TransformCore(input, inputOffset, inputCount, buf, 0);
					// Reset after the final block, so the same object can encrypt another message
					// from the original IV.
					ResetChainState();
					return buf;
				}
			}
		}
	}
	internal sealed partial class UInt32KeyCipher : CipherModeTransform
	{
		/// <summary>
		/// Fixes both block sizes at 16 bytes and builds the key schedule once, which every later
		/// EncryptBlock call reuses.
		/// </summary>
		internal UInt32KeyCipher(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding)
		{
			keySchedule = new uint[64];
			roundCount = 10;

			// The round count returned by ExpandKey overwrites the 10 set just above, so the key
			// passed in decides it.
			roundCount = AesAlgorithm.ExpandKey(key, keySchedule, new uint[64]);

			// Reuse is safe to report because TransformFinalBlock restores the IV and clears
			// pending data after each message.
			this.canReuseTransform = true; this.canTransformMultipleBlocks = true;
		}

		/// <summary>
		/// Encrypts the single 16-byte workBlock in place with the stored schedule; every mode in
		/// CipherModeTransform uses only this forward direction.
		/// </summary>
		protected override void EncryptBlock() { AesAlgorithm.EncryptBlock(this.workBlock, keySchedule, roundCount); }
	}

}

/*
 * Declares the listener and service contracts used across the codec, two Stream adapters and the
 * shared base of the block cipher transforms. Most of the public interfaces are event callbacks
 * that report errors, progress, connection and transfer state, headers, certificates or parsed
 * items. The internal interfaces cover packet input and output, checksums, RSA and DSA key
 * material, file operations and the request and feed pipeline. ReadOnlyStreamAdapter and
 * WriteOnlyStreamAdapter wrap an OutputStream so it can be used as a .NET Stream in one direction,
 * and throw NotSupportedException for the rest. CipherTransformBase implements ICryptoTransform:
 * TransformBlock checks bounds and trims input to whole blocks where the mode needs that, and
 * TransformBlocks picks a routine by CipherMode, with CTS keeping a tail of up to two blocks
 * between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using MelmeTro;

namespace Asn1Codec {
	/// <summary>
	/// Error and progress callback pair: an error arrives as a numeric code plus text, and progress
	/// as a running byte count plus a percentage.
	/// </summary>
	public interface CryptoListener {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	/// <summary>
	/// Has the same members as CryptoListener, but C# treats interfaces with equal members as
	/// distinct types, so an object implementing one cannot be passed where another is expected.
	/// </summary>
	public interface ProgressListenerBase {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	public interface CipherNotifierBase {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	/// <summary>
	/// Reports a header as three strings and parameters as name and value pairs, with no progress
	/// callback.
	/// </summary>
	public interface CryptoHostBase {
		void OnError(int errorCode, string description);
		void OnHeader(string field, string value, string extra);
		void OnParameter(string name, string value);
	}

	public interface ICipherSink {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	public interface ICipherCallback {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	public interface IErrorProgressSink {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	public interface ICipherListener {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	public interface CipherListener2 {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	/// <summary>
	/// Error-only contract, for code that has no progress to report.
	/// </summary>
	public interface IErrorSink {
		void OnError(int errorCode, string description);
	}

	public interface PasswordSource {
		void OnError(int errorCode, string description);
	}

	public interface IProgressListener {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	public interface CryptoBase {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	/// <summary>
	/// OnTransfer takes a bool array instead of a bool; arrays are passed by reference, so an
	/// element the listener sets stays visible to the caller after the call returns.
	/// </summary>
	public interface XmlSecurityBase {
		void OnError(int errorCode, string description);
		void OnNotify(string text, bool isFinal);
		void OnLog(string message);
		void OnTransfer(long bytesProcessed, int percentDone, int direction, bool[] cancel);
	}

	/// <summary>
	/// WriteByte takes an int, and Write takes a count with no offset, so the bytes written always
	/// start at index 0 of the buffer.
	/// </summary>
	internal interface IPacketWriter {
		void Finish(bool close);
		void Flush();
		void WriteByte(int value);
		void Write(byte[] buffer, int count);
	}

	/// <summary>
	/// Header parameters carry an extra int kind next to the name and value, while claims are plain
	/// name and value pairs.
	/// </summary>
	public interface IJwsListener {
		void OnError(int errorCode, string description);
		void OnHeaderParam(string name, string value, int kind);
		void OnClaim(string name, string value);
	}

	public interface IProgressListener2 {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	public interface ProgressListener2 {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	public interface IRandomSource {
		void OnError(int errorCode, string description);
	}

	public interface ProgressListener3 {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone);
	}

	/// <summary>
	/// Same members as IJwsListener, as a separate type.
	/// </summary>
	public interface CryptoContextBase {
		void OnError(int errorCode, string description);
		void OnHeaderParam(string name, string value, int kind);
		void OnClaim(string name, string value);
	}

	/// <summary>
	/// Read has no offset parameter, so data is placed from index 0 of the buffer; GetAvailable
	/// reports how much can be read.
	/// </summary>
	internal interface IPacketSource {
		int GetAvailable();
		int ReadByte();
		int Read(byte[] buffer, int count);
	}

	public interface IStoreEvents {
		void OnStatus(string name, int statusCode, string description);
		void OnError(int errorCode, string description);
		void OnTransfer(long bytesProcessed, int percentDone, int direction, bool[] cancel);
		void OnLog(string message);
	}

	/// <summary>
	/// Broad set of connection events: lifecycle, status lines, headers, resources, redirects,
	/// cookies, logging, TLS server authentication and transfer progress with the raw bytes. The
	/// bool arrays in OnRedirect and OnSSLServerAuthentication work as in XmlSecurityBase, so an
	/// element set by the listener stays visible to the caller.
	/// </summary>
	public interface ISettingsOwner {
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnResource(string name, string value, string type, string location);
		void OnHeader(string field, string value);
		void OnParameter(string name, string value);
		void OnLog(int logLevel, string message, string logType);
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSSLStatus(string message);
		void OnStartTransfer(int direction);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}

	/// <summary>
	/// Certificates are delivered in encoded form together with their subject, issuer and serial
	/// number as strings, and key status is reported per alias.
	/// </summary>
	public interface IKeyStoreListener {
		void OnCertificate(byte[] certEncoded, string subject, string issuer, string serialNumber, int keyType, int flags);
		void OnCertificateEntry(byte[] certEncoded, string subject, string issuer, string serialNumber, bool hasPrivateKey);
		void OnError(int errorCode, string description);
		void OnKeyStatus(string alias, int statusCode, string description, int kind);
		void OnLog(string message);
	}

	public interface ConnectionHandle2 {
		void OnError(int errorCode, string description);
		void OnEndpoint(int index, string address, int port, string description, bool isActive);
	}

	/// <summary>
	/// Adds directory listing entries and a per-direction protocol trail to the transfer and TLS
	/// callbacks.
	/// </summary>
	public interface ExecutionState {
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnPITrail(int direction, string message);
		void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSSLStatus(string message);
		void OnStartTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}

	/// <summary>
	/// Has the members of ISettingsOwner except OnResource and OnParameter.
	/// </summary>
	public interface SessionState3 {
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnHeader(string field, string value);
		void OnLog(int logLevel, string message, string logType);
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSSLStatus(string message);
		void OnStartTransfer(int direction);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}

	public interface IBufferOwner {
		void OnError(int errorCode, string description);
		void OnProgress(long bytesProcessed, int percentDone, int direction, bool[] cancel);
		void OnNotify(string text, bool isFinal);
		void OnLog(string message);
	}

	/// <summary>
	/// Unlike ExecutionState, its OnTransfer carries no data bytes, and it has no directory listing
	/// callback.
	/// </summary>
	public interface ResourceBase2 {
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnPITrail(int direction, string message);
		void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSSLStatus(string message);
		void OnStartTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone);
	}

	public interface IConnectionObserver {
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnStartTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}

	/// <summary>
	/// Same members as SessionState3, as a separate type.
	/// </summary>
	public interface MessageBase {
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnHeader(string field, string value);
		void OnLog(int logLevel, string message, string logType);
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSSLStatus(string message);
		void OnStartTransfer(int direction);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}

	/// <summary>
	/// Adds channel-tagged data with an end-of-message flag and a ready-to-send signal to the
	/// connection callbacks.
	/// </summary>
	public interface IEventListener2 {
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnData(int channel, byte[] data, bool endOfMessage);
		void OnDisconnected(int statusCode, string description);
		void OnError(int errorCode, string description);
		void OnHeader(string field, string value);
		void OnReadyToSend();
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSSLStatus(string message);
	}

	/// <summary>
	/// The SessionState3 member set plus OnSignal.
	/// </summary>
	public interface IConnectionEvents {
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnHeader(string field, string value);
		void OnLog(int logLevel, string message, string logType);
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSSLStatus(string message);
		void OnStartTransfer(int direction);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void OnSignal(int code);
	}

	/// <summary>
	/// The SessionState3 member set plus OnItem and OnParameter.
	/// </summary>
	public interface RecordListener {
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnItem(string name, string value, string type, string date, string path, string extra);
		void OnDisconnected(int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnHeader(string field, string value);
		void OnLog(int logLevel, string message, string logType);
		void OnRedirect(string location, bool[] accept);
		void OnParameter(string name, string value);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSSLStatus(string message);
		void OnStartTransfer(int direction);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}

	public interface CertificateListener {
		void OnCertificate(byte[] certEncoded, string subject, int index);
		void OnError(int errorCode, string description);
		void OnComplete();
	}

	public interface WhoisListener {
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnError(int errorCode, string description);
	}

	/// <summary>
	/// OnResponse carries an isLast flag, so a listener can tell the final response of a batch
	/// without a separate completion callback.
	/// </summary>
	public interface ConnectionListener2 {
		void OnError(int errorCode, string description);
		void OnResponse(int index, string host, string address, int port, int status, int time, string description, bool isLast);
	}

	/// <summary>
	/// Besides single headers, OnHeaders and OnMessage pass names and values as two separate string
	/// arrays.
	/// </summary>
	public interface IEventListener3 {
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnHeader(string field, string value);
		void OnHeaders(string[] names, string[] values);
		void OnLog(int logLevel, string message, string logType);
		void OnRedirect(string location, bool[] accept);
		void OnMessage(string id, string type, string[] names, string[] values);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSSLStatus(string message);
		void OnStartTransfer(int direction);
		void OnStatus(string httpVersion, int statusCode, string description);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}

	public interface LayoutRef {
		void OnError(int errorCode, string description);
	}

	/// <summary>
	/// The transfer callback carries an endOfLine flag, and entries and notices are keyed by a long
	/// id.
	/// </summary>
	public interface IEventSink3 {
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnEndTransfer(int direction);
		void OnError(int errorCode, string description);
		void OnFileInfo(string name, long size, long time, bool isDirectory);
		void OnEntry(long id, string name, string type, string owner, string group, string path, long size, long time, string extra);
		void OnNotice(long id, string text);
		void OnParameter(string name, string value);
		void OnPITrail(int direction, string message);
		void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSSLStatus(string message);
		void OnStartTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool endOfLine);
	}

	public interface FeedListener {
		void OnError(int errorCode, string description);
		void OnData(int index, string name, byte[] data);
		void OnComplete(int count);
	}

	public interface IListener {
		void OnError(int errorCode, string description);
		void OnComplete(int code);
	}

	/// <summary>
	/// Requests, responses and confirmations are reported by index and name; OnConfirm takes a bool
	/// array like the other accept parameters.
	/// </summary>
	public interface IEventSink4 {
		void OnConnected(int statusCode, string description);
		void OnConnectionStatus(string connectionEvent, int statusCode, string description);
		void OnDisconnected(int statusCode, string description);
		void OnError(int errorCode, string description);
		void OnReceived(int index, string name, int code, string type, string description, byte[] data);
		void OnLog(int logLevel, string message, string logType);
		void OnRequest(int index, string name, int code, string description);
		void OnResponse(int index, string name, int code, string description);
		void OnConfirm(int index, string name, int code, string description, bool[] accept);
		void OnWarning(int code, string description);
		void OnInfo(int code, string description);
		void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSSLStatus(string message);
	}

	/// <summary>
	/// Saves and loads arrays of ObjectHashtable under a string key.
	/// </summary>
	internal interface IHashtableStore {
		ObjectHashtable[] Load(string key);
		void Save(string key, ObjectHashtable[] values);
	}

	internal delegate void ContextAction(RequestContext context);

	/// <summary>
	/// Returns a bool, so the handler can signal to its caller how the exception was dealt with.
	/// </summary>
	internal delegate bool ErrorHandler(MelmeTro.MIRORELException exception, RequestContext context);

	internal interface CursorOptions {
		void SetPosition(int position);
	}

	internal interface IConditional {
		void Apply(PathNode2 node);
	}

	internal interface ResponseWriter3 {
		FeedElement Parse(RequestContext context, HttpRequestWrapper request);
	}

	internal interface StoreBase {
		void Load(string path);
		void Execute(RequestContext context, bool includeOutput);
		OperationInfo GetInfo(RequestContext context);
	}

	/// <summary>
	/// The same element can either run directly against a RequestContext or write itself into a
	/// CodeBuilder.
	/// </summary>
	internal interface ElementBase {
		void Execute(RequestContext context);
		void Compile(CodeBuilder builder);
	}

	internal interface Executor {
		void Execute(RequestContext context);
	}

	/// <summary>
	/// Extends ArchiveOptions and adds code-and-values reporting.
	/// </summary>
	internal interface ProgressHandler : ArchiveOptions {
		void Report(int code, string[] values);
	}

	/// <summary>
	/// Holds a single untyped value with a name and an integer kind.
	/// </summary>
	internal interface IValueHolder {
		void SetValue(object value);
		object GetValue();
		string GetName();
		int GetKind();
	}

	/// <summary>
	/// Update takes an offset and a count, so only a slice of the buffer is fed in; the result is
	/// available both as a byte digest and as a long value.
	/// </summary>
	internal interface Checksum {
		void Update(byte[] buffer, int offset, int count);
		byte[] GetDigest();
		long GetValue();
	}

	/// <summary>
	/// Streaming callbacks for markup-style content: elements, attributes, text, comments,
	/// processing instructions, doctype and namespace declarations, plus indexed and array values.
	/// </summary>
	internal interface IItemSink {
		void OnStartElement(string name);
		void OnEndElement(string name);
		void ReadInfoElement(string name, string prefix, string namespaceUri, bool isEmpty);
		void OnText(string text);
		void OnIndexedValue(int index, string value);
		void OnArrayValue(string name, string[] values);
		void OnComment(string text);
		void OnProcessingInstruction(string text);
		void OnDocType(string text);
		void OnNamespaceDeclaration(string prefix, string namespaceUri);
		void OnStartAttribute(string name, string prefix, string namespaceUri, bool isEmpty);
		void OnEndAttribute(string name, string value);
	}

	internal interface CertificateBase {
		string[] GetNames();
		bool IsValid();
	}

	internal interface IStatusSink {
		void OnStatus(int code, string message);
		void OnComplete(int code);
	}

	internal interface IItemWriter {
		void WriteStart(string name);
		void WriteEnd(string name);
		void WriteIndexed(int index, string value);
		void WriteText(string text);
		void WriteComment(string text);
	}

	/// <summary>
	/// Write takes an offset and a count, unlike IPacketWriter; entries are named, can be tested
	/// for with HasEntry, and are framed by Begin and End.
	/// </summary>
	internal interface BufferSinkBase {
		void SetFinal(bool isFinal);
		void Write(byte[] buffer, int offset, int count);
		void SetLevel(int level);
		void Begin();
		void End();
		void SetName(string name);
		bool HasEntry(string name);
		void Flush();
		bool IsFinished();
	}

	/// <summary>
	/// The modulus comes from KeyParameterBase and the encoded form from PublicKeyBase; this
	/// interface adds only the public exponent.
	/// </summary>
	internal interface RsaPublicKey2 : IPublicKey2, PublicKeyBase, KeyParameterBase {
		BigNumber GetPublicExponent();
	}

	internal interface KeyParameterBase {
		BigNumber GetModulus();
	}

	internal interface PublicKeyBase {
		byte[] GetEncoded();
	}

	internal interface FileService : MelmeTro.MIRORELFileService {
		/// <summary>Moves a file (the move operation calls it).</summary>
		void CopyTo(string source, string destination, string flags);
		void Rename(string path, string flags);
		void ReplaceFile(string path, string flags);
		ServerInfo[] ListFiles(string path, string mask, string type);
		bool FileExists(string path, string flags);
		string ReadText(string path, string flags);
		string GetMimeType(string path);
		/// <summary>Copies a file (the copy operation calls it).</summary>
		void MoveTo(string source, string destination, string flags);
	}

	internal interface DateBound {
		void WriteEntry(RequestContext context, FeedElement element);
	}

	internal interface FeedStage : DateBound {
		void SetResponseHeaders(RequestContext context);
		void WriteError(RequestContext context, MelmeTro.MIRORELException exception);
		void CompleteWriting(RequestContext context);
	}

	internal interface DsaPublicKey : DsaKeyBase3, IPublicKey2, PublicKeyBase {
		BigNumber GetY();
	}

	/// <summary>
	/// The three DSA domain values, with P and Q the primes and G the generator.
	/// </summary>
	internal interface DsaDomainParameters {
		BigNumber GetP();
		BigNumber GetQ();
		BigNumber GetG();
	}

	/// <summary>
	/// An RSA private key in Chinese Remainder Theorem form: both primes, the two prime exponents
	/// and the coefficient, next to the modulus and public exponent.
	/// </summary>
	internal interface RsaCrtKey : RsaPrivateKey2, PrivateKeyBase, PublicKeyBase, KeyParameterBase {
		BigNumber GetPublicExponent();
		BigNumber GetPrimeP();
		BigNumber GetPrimeQ();
		BigNumber GetExponentP();
		BigNumber GetExponentQ();
		BigNumber GetCoefficient();
	}

	/// <summary>
	/// X is the DSA private value, and the domain values come through DsaKeyBase3.
	/// </summary>
	internal interface DsaPrivateKey2 : DsaKeyBase3, PrivateKeyBase, PublicKeyBase {
		BigNumber GetX();
	}

	internal interface RsaPrivateKey2 : PrivateKeyBase, PublicKeyBase, KeyParameterBase {
		BigNumber GetPrivateExponent();
	}

	internal interface DsaKeyBase3 {
		DsaDomainParameters GetParameters();
	}

	internal interface IKeyLength {
		int GetKeySize();
	}

	public partial class ReadOnlyStreamAdapter : Stream {
		/// <summary>
		/// The adapter does not check the stream for null; after Close or Dispose the field is
		/// null, so a later Flush, Read or ReadByte throws NullReferenceException.
		/// </summary>
		internal ReadOnlyStreamAdapter(OutputStream stream) {
			source=stream;
		}

		/// <summary>
		/// The capability flags are fixed: readable, not writable, not seekable.
		/// </summary>
		public override bool CanRead {
			get {
				const bool result=true;
				return result;
			}
		}

		public override bool CanWrite {
			get {
				const bool result=false;
				return result;
			}
		}

		public override bool CanSeek {
			get {
				const bool result=false;
				return result;
			}
		}

		public override long Length {
			get {
				throw new NotSupportedException("Length property not supported.");
			}
		}

		/// <summary>
		/// Both accessors throw, since the adapter keeps no position.
		/// </summary>
		public override long Position {
			get {
				throw new NotSupportedException("Position property not supported.");
			}
			set {
				throw new NotSupportedException("Length property not supported.");
			}
		}

		/// <summary>
		/// The null check makes a second Close do nothing instead of closing the wrapped stream
		/// again.
		/// </summary>
		public override void Close() {
			if (source!=null) {
				source.Close();
				source=null;
			}
		}

		/// <summary>
		/// Releases the wrapped stream in the same guarded way as Close, then lets Stream finish
		/// its own disposal.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (source!=null) {
				source.Close();
				source=null;
			}
			base.Dispose(disposing);
		}

		public override void Flush() {
			source.X();
		}

		/// <summary>
		/// A return of -1 from the wrapped call is reported as 0, which Stream callers read as end
		/// of stream. For example, -1 gives 0, and 512 gives 512.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count) {
			int read=source.n(buffer, offset, count);
			int result;
			if (read==-1) {
				result=0;
			}
			else {
				result=read;
			}
			return result;
		}

		/// <summary>
		/// The value is passed through unchanged, so it is not remapped the way Read remaps -1.
		/// </summary>
		public override int ReadByte() {
			int value=source.u();
			return value;
		}

		public override long Seek(long offset, SeekOrigin origin) {
			throw new NotSupportedException("Seeking not supported.");
		}

		public override void SetLength(long value) {
			throw new NotSupportedException("SetLength not supported.");
		}

		public override void Write(byte[] buffer, int offset, int count) {
			throw new NotSupportedException("Write not supported.");
		}

		public override void WriteByte(byte value) {
			throw new NotSupportedException("Write not supported.");
		}
	}

	public partial class WriteOnlyStreamAdapter : Stream {
		/// <summary>
		/// Mirror of ReadOnlyStreamAdapter for writing; the same null-after-close behaviour applies
		/// to Flush, Write and WriteByte.
		/// </summary>
		internal WriteOnlyStreamAdapter(OutputStream stream) {
			target=stream;
		}

		public override bool CanRead {
			get {
				const bool result=false;
				return result;
			}
		}

		/// <summary>
		/// The capability flags are fixed: writable, not readable, not seekable.
		/// </summary>
		public override bool CanWrite {
			get {
				const bool result=true;
				return result;
			}
		}

		public override bool CanSeek {
			get {
				const bool result=false;
				return result;
			}
		}

		public override long Length {
			get {
				throw new NotSupportedException("Length property not supported.");
			}
		}

		public override long Position {
			get {
				throw new NotSupportedException("Position property not supported.");
			}
			set {
				throw new NotSupportedException("Length property not supported.");
			}
		}

		/// <summary>
		/// Guarded like the read-side Close, so repeated calls close the wrapped stream once at
		/// most.
		/// </summary>
		public override void Close() {
			if (target!=null) {
				target.Close();
				target=null;
			}
		}

		protected override void Dispose(bool disposing) {
			if (target!=null) {
				target.Close();
				target=null;
			}
			base.Dispose(disposing);
		}

		public override void Flush() {
			target.X();
		}

		public override int Read(byte[] buffer, int offset, int count) {
			throw new NotSupportedException("Reading not supported.");
		}

		public override int ReadByte() {
			throw new NotSupportedException("Reading not supported.");
		}

		public override long Seek(long offset, SeekOrigin origin) {
			throw new NotSupportedException("Seeking not supported.");
		}

		public override void SetLength(long value) {
			throw new NotSupportedException("SetLength not supported.");
		}

		/// <summary>
		/// Forwards offset and count unchanged, so Stream-style slices reach the wrapped stream as
		/// given.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count) {
			target.Write(buffer, offset, count);
		}

		public override void WriteByte(byte value) {
			target.u(value);
		}
	}

	internal abstract partial class CipherTransformBase : ICryptoTransform, IDisposable {
		/// <summary>
		/// Stores the block size, feedback size, mode and padding, sets up the IV and the CTS carry
		/// buffer, and starts in encrypting mode.
		/// </summary>
		protected CipherTransformBase(byte[] key, int blockLength, int feedbackLength, CipherMode cipherMode, PaddingMode paddingMode) {
			W=new execmodel.Debug.AssertState();
			ato=false;
			atp=false;
			blockSize=0;
			feedbackSize=0;
			iv=null;
			att=null;
			mode=CipherMode.ECB;
			padding=PaddingMode.None;
			atw=false;
			lastBlockBuffer=null;
			bufferedCount=0;
			isEncrypting=true;
			// Dispose tests and then sets IsEnabled on W, so it starts false here.
			bool enabled=false;
			W.IsEnabled=enabled;
			blockSize=blockLength;
			feedbackSize=feedbackLength;
			mode=cipherMode;
			padding=paddingMode;
			// A null key leaves both att and startIv null.
			att=key!=null?(byte[])EncryptingStream.CloneValue<Array>(key, 592, 535):null;
			// Array.Clone gives startIv its own array, separate from att.
			startIv=att!=null?(byte[])att.Clone():null;
			// A new byte array starts zeroed, so the working IV is all zeros until a subclass or
			// caller fills it.
			iv=new byte[blockSize];
			// Twice the block size, because TransformCts never keeps more than 2*blockSize bytes
			// between calls.
			lastBlockBuffer=new byte[blockSize*2];
			bufferedCount=0;
			isEncrypting=true;
		}

		/// <summary>
		/// Both flags are set false in the constructor; the properties read them through these
		/// virtual getters, so a subclass can override the getters.
		/// </summary>
		public virtual bool GetCanReuseTransform() {
			return ato;
		}

		public virtual bool GetCanTransformMultipleBlocks() {
			return atp;
		}

		public virtual int GetBlockSize() {
			return blockSize;
		}

		public virtual int GetFeedbackSize() {
			return feedbackSize;
		}

		/// <summary>
		/// Only the OFB and CFB branches of TransformBlocks read this flag, so the caller must set
		/// it before transforming in those modes; ECB, CBC and CTS dispatch the same way either
		/// way.
		/// </summary>
		public void SetEncrypting(bool encrypting) {
			isEncrypting=encrypting;
		}

		public virtual bool CanReuseTransform {
			get {
				return GetCanReuseTransform();
			}
		}

		public virtual bool CanTransformMultipleBlocks {
			get {
				return GetCanTransformMultipleBlocks();
			}
		}

		/// <summary>
		/// InputBlockSize reports blockSize, while OutputBlockSize below reports feedbackSize.
		/// </summary>
		public virtual int InputBlockSize {
			get {
				return GetBlockSize();
			}
		}

		public virtual int OutputBlockSize {
			get {
				return GetFeedbackSize();
			}
		}

		/// <summary>
		/// Runs its body only while IsEnabled is false and then sets it, so later calls, including
		/// the finalizer's, skip the body.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (!W.IsEnabled) {
				CipherTransformBase transform=this;
				bool disposed=true;
				transform.W.IsEnabled=disposed;
			}
		}

		/// <summary>
		/// Uses Dispose(false), so the finalizer path passes disposing as false.
		/// </summary>
		~CipherTransformBase() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
		}

		public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

		/// <summary>
		/// Returns how many bytes were written to outputBuffer, which can be fewer than inputCount.
		/// </summary>
		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			int result;
			// Both checks use inputCount, because each mode writes as many output bytes as it
			// reads.
			if (!(inputOffset+inputCount<=inputBuffer.Length)) {
				throw new Exception("Input offset and length combination goes beyond bounds of array.");
			}
			if (!(outputOffset+inputCount<=outputBuffer.Length)) {
				throw new Exception("Output offset and length combination goes beyond bounds of array.");
			}
			// On this path the full inputCount is reported as processed, whatever the mode.
			if (atw) {
				X(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				result=inputCount;
			}
			else {
				// CFB and OFB take any length, while other modes are cut down to whole blocks.
				// With blockSize 16 and inputCount 40, only 32 bytes are transformed and 32 is
				// returned; the caller must pass the other 8 bytes again later.
				if (!(mode==CipherMode.CFB||mode==CipherMode.OFB)) {
					inputCount=inputCount/blockSize*blockSize;
				}
				result=TransformBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			return result;
		}

		/// <summary>
		/// Chooses the routine by mode and returns inputCount, except for CTS, which returns its
		/// own count of bytes written.
		/// </summary>
		public int TransformBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			if (mode==CipherMode.ECB) {
				G(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			else {
				if (mode==CipherMode.CBC) {
					n(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
				else {
					if (mode==CipherMode.OFB) {
						if (isEncrypting) {
							A(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
						}
						else {
							j(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
						}
					}
					else {
						if (mode==CipherMode.CFB) {
							if (isEncrypting) {
								u(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
							}
							else {
								y(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
							}
						}
						else {
							// CTS holds back its tail, so the returned value can be smaller than
							// inputCount, down to zero.
							if (mode==CipherMode.CTS) {
								return TransformCts(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
							}
						}
					}
				}
			}
			return inputCount;
		}

		/// <summary>
		/// Ciphertext stealing needs the last two blocks at the end, so this keeps at most
		/// 2*blockSize bytes held in lastBlockBuffer and runs the CBC routine only on what lies
		/// before them. The return value is the number of bytes written to outputBuffer.
		/// </summary>
		protected int TransformCts(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			int processed=0;
			// Moves forward one block at a time while more than two blocks would remain held.
			// Example with blockSize 16, bufferedCount 0 and inputCount 40: 40 > 32 gives
			// processed 16, then 24 > 32 fails, so 16 bytes are written and 24 are kept.
			while (bufferedCount+inputCount-processed>2*blockSize) {
				processed+=blockSize;
			}
			if (processed>0) {
				// The earlier held bytes come first, followed by the new input.
				byte[] combined=new byte[bufferedCount+inputCount];
				Clock.c(lastBlockBuffer, 0, combined, 0, bufferedCount);
				Clock.c(inputBuffer, inputOffset, combined, bufferedCount, inputCount);
				n(combined, 0, processed, outputBuffer, outputOffset);
				// With the numbers above, 40 - 16 = 24 bytes move to the front of lastBlockBuffer,
				// which stays within its 2*blockSize length.
				bufferedCount=combined.Length-processed;
				Clock.c(combined, processed, lastBlockBuffer, 0, bufferedCount);
			}
			else {
				// Nothing is output yet; the input is added after the held bytes. For example,
				// with bufferedCount 10 and inputCount 20, the total of 30 is not over 32, so
				// bufferedCount becomes 30 and 0 is returned.
				Clock.c(inputBuffer, inputOffset, lastBlockBuffer, bufferedCount, inputCount);
				bufferedCount+=inputCount;
			}
			return processed;
		}
	}
}

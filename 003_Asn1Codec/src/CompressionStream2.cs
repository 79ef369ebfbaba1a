/*
 * Presents a ZIP output stream as a buffered stream by forwarding each write, entry, setting and
 * close call to Core. The two argument-taking constructors build Core over a BufferedStreamWriter
 * that wraps the given mediator and byte sink; one of them also passes a temporary coder. The
 * parameterless constructor leaves Core unassigned, so Core must be set before any forwarding
 * method is called. A few static helpers wrap single framework calls.
 */
namespace Asn1Codec {
	using System.IO;
	using System.Globalization;
	using System.Net;


	internal sealed class CompressionStream2 : BufferedStreamBase, IChannelWriter {
		
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct ConnectionState {
			internal DeferredValues Context;
			internal TimeZoneComponent ReadBuffer;
			internal TimeZoneComponent WriteBuffer;
			internal NamespaceList SendNames;
			internal NamespaceList ReceiveNames;
			internal string Host;
			internal string UserName;
			internal string Password;
			internal string Protocol;
			internal string Cipher;
			internal int Port;
			internal bool UseTls;
			internal string Label;
			internal string Token;
			internal string Nonce;
			internal string Realm;
			internal string Path;
			internal string Query;
			internal string Scheme;
			internal string Origin;
			internal string Agent;
			internal int Timeout;
			internal int Retries;
			internal string Message;
			internal ByteBuffer2 Owner;
		}
		
		protected internal ZipOutputStream Core;
		
		public CompressionStream2() {
			
		}
		
		public void SetArchiveSize(long size) {
			Core.SetArchiveSize(size);
		}

		public CompressionStream2(BufferedStreamBase mediator, CoderBase tempStream, string fileName, IByteSink transferObservable) {
			Core = new ZipOutputStream(new BufferedStreamWriter(mediator, transferObservable), tempStream, fileName);
		}

		public CompressionStream2(BufferedStreamBase mediator, string fileName, IByteSink observable) {
			Core = new ZipOutputStream(new BufferedStreamWriter(mediator, observable), fileName);
		}

		public void SetZip64(bool enable) {
			Core.SetZip64(enable);
		}

		public void SetCompressionLevel(int level) {
			Core.SetCompressionLevel(level);
		}

		/// <summary>
		/// Sets the auto-flush flag on the channel that Core exposes through IStreamHolder.
		/// </summary>
		public void SetBuffered(bool autoFlush) {
			((IStreamHolder)Core).Channel.SetAutoFlush(autoFlush);
		}

		public void PutEntry(ZipEntry entry) {
			Core.PutEntry(entry);
		}

		public void CloseEntry() {
			Core.CloseEntry();
		}

		public override void WriteRange(byte[] buffer, int offset, int count) {
			Core.Write(buffer, offset, count);
		}

		/// <summary>
		/// Wraps the byte in a new one-element array, so each call allocates; writing many bytes
		/// one at a time costs more than a single WriteRange.
		/// </summary>
		public override void Write(int b) {
			byte[] buf = new byte[1];
			buf[0] = (byte)b;
			WriteRange(buf, 0, 1);
		}

		public void Finish() {
			Core.Finish();
		}

		public override void Close() {
			Core.Close();
		}

		public void SetComment(string comment) {
			Core.SetComment(comment);
		}
		
		/// <summary>
		/// Suspends layout on the given control.
		/// </summary>
		internal static void SuspendControl<T0>(T0 control, int state, char key) where T0:System.Windows.Forms.Control {
			control.SuspendLayout();
		}
		
		/// <summary>
		/// Returns the invariant culture.
		/// </summary>
		internal static System.Globalization.CultureInfo GetCulture(char state, short key) {
			return System.Globalization.CultureInfo.InvariantCulture as System.Globalization.CultureInfo;
			
		}
		
		/// <summary>
		/// Returns the raw address bytes of the given address.
		/// </summary>
		internal static byte[] GetAddressBytesOf<T0>(T0 address, short state, char key) where T0:System.Net.IPAddress {
			byte[] addr = address.GetAddressBytes();
			
			return addr as byte[];
		}
		
		/// <summary>
		/// Returns the filter's buffer for the given security buffer, or null when that result is
		/// not a byte array.
		/// </summary>
		internal static byte[] GetBufferBytes(nsoftware.Sys.Internal.Public.SecBuffer buffer, short state, short key) {
			object buf = null;
			
			buf = nsoftware.Sys.Internal.Public.SSLSockFilter.GetBuffer(buffer);
			
			return buf as byte[];
		}
		
	}
}

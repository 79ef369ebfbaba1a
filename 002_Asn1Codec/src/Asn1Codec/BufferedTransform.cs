/*
 * Wraps a Poly1305Stream held in mac and exposes its properties and operations as getters, setters
 * and calls that each forward to one member of the stream. Setters and operations catch
 * OpmlException and rethrow it as CryptoWrapperException, while getters pass straight through. The
 * stream receives this object for both constructor arguments, so its error and progress events
 * come back through the explicit ProgressListener2 members and the virtual notifiers, and reach
 * the listener only when one is set. Byte segments are cut with BufferHelper.SubArray, and text is
 * encoded with the stream's own charset before being stored.
 */
using System;
using System.Text;
using System.Data;
using System.IO;

using System.Configuration.Provider;
using System.Data.Common;
using System.Web.SessionState;
using System.IO.Compression;
using MelmeTro;
namespace Asn1Codec {
  public class BufferedTransform : ProgressListener2, IDisposable {
		/// <summary>
		/// The explicit members keep the stream's callbacks off the public surface. Both route
		/// through the virtual notifiers below, so a subclass can act on an event before the
		/// listener sees it.
		/// </summary>
		void ProgressListener2.OnError(int p0, string p1) { this.NotifyProgressText(p0, p1); }
		void ProgressListener2.OnProgress(long p0, int p1) { this.NotifyProgressCount(p0, p1); }
		private ProgressListenerBase listener;
		private Poly1305Stream mac;

		public BufferedTransform() : this(null) {
		}
		public BufferedTransform(ProgressListenerBase listener) {
			this.listener = listener;
			try {
				// Defaults are applied in order. An OpmlException from any step is caught and
				// discarded, so construction does not fail on it, but every step after the failing
				// one is skipped.
				mac = new Poly1305Stream(this, this);
				mac.SetCloseInputStream(true);
				mac.SetFileName("");
				mac.SetTag(new byte[0]);
				mac.SetKey(new byte[0]);
			} catch (OpmlException) {
			}
		}
		public void Dispose() {
			// Clearing the field makes a repeated Dispose call do nothing.
			if (mac != null) {
				mac.Dispose();
				mac = null;
			}
		}
		public void SetListener(ProgressListenerBase val) {
			listener = val;
		}
		public bool IsComplete() {
			return mac.IsCloseInputStream();
		}
		public void SetEnabled(bool val) {
			try {
				mac.SetCloseInputStream(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public String GetText() {
			return mac.GetError();
		}
		public void SetText(String val) {
			try {
				mac.SetFileName(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public byte[] GetBytes() {
			return mac.GetTag();
		}
		public void SetBytes(byte[] val) {
			try {
				mac.SetTag(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetBytesSegment(byte[] val, int offset, int count) {
			try {
				mac.SetTag(BufferHelper.SubArray(val, offset, count));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		/// <summary>
		/// The string is turned into bytes with whatever charset the stream reports at call time,
		/// so the same string can store different bytes under a different charset.
		/// </summary>
		public void SetEncodedText(String val) {
			try {
				mac.SetTag(TextBytes.GetBytes(val, mac.GetCharset()));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public byte[] GetBuffer() {
			return mac.GetKey();
		}
		public void AppendBytes(byte[] val) {
			try {
				mac.SetKey(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void AppendBytesSegment(byte[] val, int offset, int count) {
			try {
				mac.SetKey(BufferHelper.SubArray(val, offset, count));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void AppendText(String val) {
			try {
				mac.SetKey(TextBytes.GetBytes(val, mac.GetCharset()));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public byte[] ReadBytes() {
			return mac.ComputeMac();
		}
		public void Flush() {
			try {
				mac.ProcessStream();
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		/// <summary>
		/// The ProcessChunk result is cast directly, so a result of another type throws
		/// InvalidCastException outside the catch, while null is returned as null.
		/// </summary>
		public byte[] TransformBytes(byte[] bs, bool fromBase64String) {
			Object v;
			try {
				v = mac.ProcessChunk(bs, fromBase64String);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
			return (byte[]) v;
		}
		public String ConvertText(string str) {
			object v;
			try {
				v = mac.QueryProperty(str);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
			return (String) v;
		}
		/// <summary>
		/// Only the call's effects and any exception it raises matter here; its return value is
		/// discarded.
		/// </summary>
		public void Complete() {
			try {
				mac.IsWindowsPlatform();
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetStream(Stream s) {
			try {
				// The explicit cast throws InvalidCastException for any stream that is not a
				// StreamAdapter, and a null stream is passed through as null.
				mac.SetInputStream((StreamAdapter) s);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public virtual void NotifyProgressText(int p0, String p1) {
			if (listener != null) {listener.OnError(p0, p1);}
		}
		public virtual void NotifyProgressCount(long p0, int p1) {
			if (listener != null) {listener.OnProgress(p0, p1);}
		}
		internal sealed class Snapshot {
			internal int Offset;
			internal ExecutionContext Context;
			internal Snapshot() {
			}
		}
  }
}

/*
 * Wraps an IndentingXmlWriter behind the IOutputOptions methods. The constructor builds the writer
 * around this object and seeds three settings. Then almost every public method casts the stored
 * writer and forwards exactly one call to it. An OpmlException from a forwarded call is rethrown
 * as AgentWrapperException, while other exceptions pass through as they are. Error reports come
 * back through OnErrorReported and go to an optional IScriptHandler that SetHandler can replace.
 */
using System;
using System.Text;

using EvdeFen.Sql;

namespace Asn1Codec {
	#pragma warning disable 467

	using System;
	using System.Resources;

	public class ScriptClient : IOutputOptions, IDisposable {
		private IScriptHandler handler;
		/// <summary>
		/// The writer is typed as object and cast at each use. It stays null if the
		/// IndentingXmlWriter constructor throws, and Dispose sets it back to null.
		/// </summary>
		private System.Object writer = null;
		
		public ScriptClient() : this(null) {
		}
		
		public ScriptClient(IScriptHandler scriptHandler) {
			handler = scriptHandler;
			try {
				// The client is passed as both constructor arguments. The next three calls seed
				// the writer through the same methods that Write, Append and Prepend use. An
				// OpmlException here is swallowed, so construction still succeeds and keeps
				// whatever settings were applied before the failure.
				this.writer = new IndentingXmlWriter(this, this);
				((IndentingXmlWriter)writer).ParseInteger("\r\n");
				((IndentingXmlWriter)writer).ToCharSequence("\t");
				((IndentingXmlWriter)writer).SetRecordFile("");
			}
			catch (OpmlException ) {
			}
		}
		
		public void Dispose() {
			// The type test is false for null, so a second Dispose, or one after a failed
			// construction, does nothing.
			if ((writer is IndentingXmlWriter)) {
				((IndentingXmlWriter)writer).Dispose();
				writer = null;
			}
		}
		
		public void SetHandler(IScriptHandler scriptHandler) {
			this.handler = scriptHandler;
		}
		

		public string GetText() {
			return ((IndentingXmlWriter)this.writer).GetError();
		}
		

		public void Write(string value) {
			try {
				((IndentingXmlWriter)writer).ParseInteger(value);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				// ex is always an OpmlException here, so the as-cast never gives null and the
				// wrapper gets the original exception. Every forwarding method below repeats this
				// pattern.
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		public string ReadChars() {
			System.Collections.Generic.IEnumerable<char> result = ((IndentingXmlWriter)this.writer).GetIndentChars();
			// The as-cast returns null when the writer's character sequence is not actually a
			// string instance.
			return result as string;
		}
		

		public void Append(string value) {
			try {
				((IndentingXmlWriter)writer).ToCharSequence(value);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		public byte[] ReadBytes() {
			return ((IndentingXmlWriter)this.writer).GetBytes();
		}
		

		public string Snapshot() {
			System.ICloneable result = ((IndentingXmlWriter)this.writer).IsSecurityBypassed();
			
			// Unlike ReadChars, this uses a hard cast, so a non-string result throws
			// InvalidCastException. GetText, ReadChars, ReadBytes and Snapshot have no try block,
			// so writer exceptions from them are not wrapped.
			return (string)result;
		}
		

		public void Prepend(string value) {
			try {
				((IndentingXmlWriter)writer).SetRecordFile(value);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		public void Flush() {
			try {
				((IndentingXmlWriter)writer).GetSyncRoot();
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		public string Evaluate(string value) {
			System.IConvertible result;
			try {
				result = ((IndentingXmlWriter)this.writer).QueryProperty(value);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
			// The cast comes after the try block, so a non-string result surfaces as
			// InvalidCastException rather than AgentWrapperException.
			return (string)result;
		}
		

		public void Reset() {
			try {
				((IndentingXmlWriter)writer).WriteEndAttribute();
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		public void Close() {
			try {
				((IndentingXmlWriter)writer).GetRecordFile();
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		/// <summary>
		/// The stream must really be a StreamAdapter. Any other stream fails the cast with
		/// InvalidCastException, which the OpmlException handler does not catch.
		/// </summary>
		public void Load(System.IO.Stream stream) {
			try {
				((IndentingXmlWriter)writer).SetBaseStream((StreamAdapter)stream);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		public void Set(string name, string value) {
			try {
				((IndentingXmlWriter)writer).WriteStartAttribute(name, value);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		public void Replace(string prefix, string name, string value) {
			try {
				((IndentingXmlWriter)writer).WriteOrReplaceAttribute(prefix, name, value);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		/// <summary>
		/// From here on, each method forwards to a writer call with a different name: Remove to
		/// SetCharset, Delete to WriteComment, Emit to ParseNumber, Skip to WriteString.
		/// </summary>
		public void Remove(string value) {
			try {
				((IndentingXmlWriter)writer).SetCharset(value);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		public void Delete(string value) {
			try {
				((IndentingXmlWriter)writer).WriteComment(value);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		public void Insert(string prefix, string name, string value) {
			try {
				((IndentingXmlWriter)writer).WriteAttributeString(prefix, name, value);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		public void Emit(string text) {
			try {
				((IndentingXmlWriter)writer).ParseNumber(text);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		public void Skip(string value) {
			try {
				((IndentingXmlWriter)writer).WriteString(value);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		

		public void Format(string name, bool value, bool standalone) {
			try {
				((IndentingXmlWriter)writer).WriteStartDocument(name, value, standalone);
			}
			catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
	

		public virtual void OnErrorReported(int index , string line)
		{
			// While no handler is set, reports are dropped. The field is read on every call, so
			// SetHandler takes effect from the next report.
			if(handler != null)
            handler.HandleMessage(index, line);
		}
	
	}
}

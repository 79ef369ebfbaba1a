/*
 * Reads one item from a file into the current context. Exec checks the "file" input and that the
 * file can be reached, asks FeedFormatHandler.CreateHandler for the handler named by the "format"
 * input, then opens the file as text and lets that handler parse it into the context. Info returns
 * a fixed markup string that describes the operation's inputs and outputs.
 */
using System;
using System.IO;
using MelmeTro;
using Ciphers;

namespace MelmeTro.BeldeVio {
	/// <summary>
	/// This operation retrieves an item from a file.
	/// </summary>
	public partial class ReadItem : MIRORELOperation {
		public string Info() {
			// The format values listed here are the same five names that CreateHandler recognises.
			return "<mirorel:info desc='Reads an mirorel item from a file.'>" 
				 + Asn1Codec.MirorelSupport.MirorelNamespaceDecl 
				 + "<input name=file desc='The path of the file from which to read the item.' required='true'/>"
				 + "<input name=format desc='The format of the file.' values='XML,JSON,RSS,ATOM,VCARD' def='XML'/>"
				 + "<input name=cardpropertyonly desc='Indicates whether to output vCard pre-defined properties only.' def='false'/>"
				 + "<input name=params:* desc='Specifies parameters for a vCard properties. For example, params:tel@type=WORK.' />"
				 + "<output name=* desc='The output varies depends on the file.'/>"
				 + "</mirorel:info>";
		}

		public void Exec(MIRORELContext ctx) {
			string file = ctx.GetInput("file");
			// A null path and an empty path are both rejected with the same error.
			if ((file == null) || file.Equals("")==true) {
				throw new MIRORELException("mirorel:read", "The file name cannot be null.");
			}

			Asn1Codec.FileItem info = new Asn1Codec.FileItem(file);
			// The file is checked before the handler is created, so a missing file is reported
			// before an unsupported format.
			if (info.IsAccessible() == false) {
				throw new MIRORELException("mirorel:read", "Unable to find the file specified.");
			}
			
			// CreateHandler throws on an unknown format; otherwise it returns a shared handler
			// that has already been initialized and bound to ctx.
			FeedFormatHandler read = FeedFormatHandler.CreateHandler(ctx);  // The actual reader of the file.
			ByteStreamReader fileStream = null;
			StreamReader reader = null;
			try {
				fileStream = new ByteStreamReader(file);
				reader = new StreamReader((Stream)fileStream, BlockSizeReader.I('Γ', 967));
				read.ReadFrom(reader);
			}
			catch (Exception) {
					// Any exception raised while opening or parsing, including errors thrown by
					// ReadFrom, is replaced by this one message.
					throw new MIRORELException("mirorel:read", "Unable to open the file.");	
			}
			finally {
				// Errors during cleanup are discarded so that they do not replace the outcome of
				// the read.
				try {
					if (reader != null) {
						reader.Close();
					}
					if (fileStream != null) {
						fileStream.Flush();
					}
				}
				catch (Exception) { }
			}
		}
	}

}

/*
 * Specializes the MIME part as an attachment that always ends up with an "attachment" disposition
 * and gets its content from a path or an input stream. When a stream is present, the attachment
 * name is also used as the file name, so ApplyFileName can derive the content type from its
 * extension.
 */
using MelmeTro;

namespace kwo170n
{
	internal sealed class MimeSourceAttachment : MimeSource
	{
		public MimeSourceAttachment() : this("", "", null, "")
		{
		}
		
		public MimeSourceAttachment(string path) : this(path, "", null, "")
		{
		}
		
		public MimeSourceAttachment(string attachmentName, string path) : this(path, attachmentName, null, "")
		{
		}
		
		public MimeSourceAttachment(string attachmentName, StreamWrapperBase stream) : this("", attachmentName, stream, "")
		{
		}
		
		public MimeSourceAttachment(string attachmentName, StreamWrapperBase stream, string encoding) : this("", attachmentName, stream, encoding)
		{
		}
		
		/// <summary>
		/// Steps run in the order encoding, path, name, stream, then disposition. The encoding is
		/// therefore in place before SetInputStream checks it, and the final SetDisposition
		/// replaces the one set by SetFile.
		/// </summary>
		public MimeSourceAttachment(string path, string attachmentName, StreamWrapperBase stream, string encoding)
		{
			if (aR.h<string>(encoding, '϶', 'Γ') > 0)
			{
				SetTransferEncoding(encoding);
			}
			
			if (aR.h<string>(path, 'ǉ', 'Ƭ') > 0)
			{
				SetPath(path);
			}
			
			if (aR.h<string>(attachmentName, 'F', '#') > 0)
			{
				SetName(attachmentName);
			}
			
			if (stream != null)
			{
				this.SetStream(stream);
			}
			SetDisposition("attachment");
		}
		
		public string GetPath()
		{
			string value = this.GetFile();
			return value;
		}
		
		public StreamWrapperBase GetStream()
		{
			StreamWrapperBase value = this.GetInputStream();
			return value;
		}
		
		/// <summary>
		/// With a stream attached, the name doubles as the file name, which can also set the
		/// content type and encoding from its extension.
		/// </summary>
		public override void SetName(string value)
		{
			base.SetName(value);
			
			if (this.GetStream() != null)
			{
				this.SetFileName(value);
			}
		}
		
		public void SetPath(string path)
		{
			SetFile(path);
		}
		
		/// <summary>
		/// The file name is taken from the current name before the stream is stored. A null stream
		/// still clears the input stream and may set base64.
		/// </summary>
		public void SetStream(StreamWrapperBase stream)
		{
			if (stream != null)
			{
				SetFileName(GetName());
			}
			SetInputStream(stream);
		}

		/// <summary>
		/// Shallow copy, like the base class: lists, data and streams are shared with the original.
		/// </summary>
		public override object Clone()
		{
			object copy = MemberwiseClone();
			return copy;
		}
	}
}

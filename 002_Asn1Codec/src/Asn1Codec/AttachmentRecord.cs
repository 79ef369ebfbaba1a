/*
 * Builds a MIME part marked as an attachment, with every shorter constructor chaining into the
 * four-argument one, which skips empty strings and a null body. The file name follows the part
 * name whenever a body is present: SetName copies the name when a body already exists, and
 * AttachBody copies the current name when a body arrives, so either call order ends with matching
 * names.
 */
using Asn1Codec;

namespace Asn1Codec
{
	internal sealed class AttachmentRecord : MimePart
	{
		public AttachmentRecord() : this("", "", (StreamAdapter)null, "")
		{
		}

		public AttachmentRecord(string title) : this(title, "", (StreamAdapter)null, "")
		{
		}

		public AttachmentRecord(string name, string title) : this(title, name, (StreamAdapter)null, "")
		{
		}

		public AttachmentRecord(string name, StreamAdapter body) : this("", name, body, "")
		{
		}

		public AttachmentRecord(string name, StreamAdapter body, string encoding) : this("", name, body, encoding)
		{
		}

		public AttachmentRecord(string title, string name, StreamAdapter body, string encoding)
		{
			bool isEmpty = ValueHelper.MeasureStringLength(encoding, 458, 479) <= 0;
			if (!isEmpty)
			{
				SetTransferEncodingName(encoding);
			}
			isEmpty = ValueHelper.MeasureStringLength(title, 955, 942) <= 0;
			if (!isEmpty)
			{
				SetTitle(title);
			}
			// The name is applied before the body so that AttachBody can copy it into the file
			// name.
			isEmpty = ValueHelper.MeasureStringLength(name, 790, 771) <= 0;
			if (!isEmpty)
			{
				SetName(name);
			}
			isEmpty = body == null;
			if (!isEmpty)
			{
				this.AttachBody(body);
			}
			SetDisposition("attachment");
		}

		public string GetDisposition()
		{
			return GetSourceText();
		}

		public StreamAdapter GetBody2()
		{
			return GetInputSource();
		}

		public override void SetName(string name)
		{
			base.SetName(name);
			bool noBody = GetBody2() == null;
			if (!noBody)
			{
				SetFileName(name);
			}
		}

		public void SetTitle(string title)
		{
			SetSource(title);
		}

		public void AttachBody(StreamAdapter body)
		{
			bool noBody = body == null;
			if (!noBody)
			{
				SetFileName(GetName());
			}
			// A null body still clears the stored source but keeps the earlier file name.
			SetInputSource(body);
		}

		public override object Clone()
		{
			// The copy is shallow, so the clone and the original share the same body stream
			// object.
			return MemberwiseClone();
		}
	}
}

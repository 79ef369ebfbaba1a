/*
 * Streams a feed through a MIRORELFeedFormatter and writes each piece to the response as soon as
 * it exists. SetResponseHeaders sends the FeedStart text for the current item, WriteEntry sends
 * the FormatItem text for each entry, and CompleteWriting sends the FeedEnd text. An empty or
 * non-string result writes nothing. Errors are rethrown instead of rendered.
 */
using MelmeTro;
using System;

namespace Asn1Codec {
	internal sealed class XmlFeedFormatter: FeedStage, 
		DateBound {
		private const string ContentType = "application/xml";
		private TextBuilder buffer;
		private MirorelItemAttributes.FormatterHolder holder;

		/// <summary>
		/// The holder's formatter is cleared and then set to qv, which every later call uses.
		/// </summary>
		public XmlFeedFormatter(MIRORELFeedFormatter qv) {
			object a_formatter = null;
			this.holder.Formatter = (MIRORELFeedFormatter) a_formatter;

			this.buffer = new TextBuilder();

			object n = qv;
			this.holder.Formatter = (n as MIRORELFeedFormatter);
		}

		public void WriteEntry(RequestContext ot, FeedElement @in) {
			object mirorelItem = new AttributeItem(@in);
			(mirorelItem as AttributeItem).SetRawValues(false);

			object l = this.holder.Formatter.FormatItem((MIRORELItem) (mirorelItem));

			if (!(l is string) ||
				((string) (l)).Equals("")) {
				return;
			}

			this.buffer.Append((l as string));

			this.WriteBuffer(ot);
		}

		public void CompleteWriting(RequestContext c) {
			object l = this.holder.Formatter.FeedEnd();

			if (!(l is string) ||
				((string) (l)).Equals("")) {
				return;
			}

			this.buffer.Append((string) (l));

			this.WriteBuffer(c);
		}

		/// <summary>
		/// Resets buffer after each write so each piece is sent only once, and turns any failure
		/// into MIRORELException.
		/// </summary>
		private void WriteBuffer(RequestContext ot) {
			object cs;

			try {
				cs = PemEncodingHelper.EncodeWithSpecialCharset(this.buffer.ToString());

				if (ot.source != null) {
					ot.source.u((byte[]) cs);
					ot.source.X();
				}

				this.buffer = new TextBuilder();
			} catch (Exception e) {
				throw new MIRORELException("mirorel:repsonse", "Unable to write" +
					" to the" + " response." + "The write failed because of" +
					" the following error." + MimeCodecException.GetExceptionText(e));
			}
		}

		public void WriteError(RequestContext carousel, MIRORELException pedigree) {
			throw pedigree;
		}

		public void SetResponseHeaders(RequestContext qq) {
			object l = this.holder.Formatter.FeedStart(
				(MIRORELItem) new AttributeItem(qq.PeekItem()), (string[]) null);

			if ((string) l == null || ((string) (l)).Equals("")) {
				return;
			}

			this.buffer.Append((string) l);

			this.WriteBuffer(qq);
		}
	}
}

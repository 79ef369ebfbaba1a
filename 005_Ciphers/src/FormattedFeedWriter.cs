/*
 * Writes a feed by passing each part through a formatter and sending each result straight to the
 * response. `SetResponseHeaders`, `WriteEntry` and `CompleteWriting` route to `WriteFeedStart`,
 * `WriteItem` and `WriteFeedEnd`, so the formatter is asked for the start, each item and the end
 * in that order. Each non-empty string result is appended to a buffer and flushed at once. Errors
 * are not written into the output.
 */
namespace Ciphers
{
	using System;

	using MelmeTro;
	using MelmeTro.FeedOps;
	using MelmeTro.BeldeVio;

	internal sealed class FormattedFeedWriter : IFeedHandler, IMetadataHandler
	{
		private const string ContentType = "application/xml";
		private TextBuilder contentsVar;
		private RipemdAlgorithm.RipemdFeed holder;

		/// <summary>
		/// The formatter is kept inside a holder object and is reached through it on every write.
		/// </summary>
		public FormattedFeedWriter(MIRORELFeedFormatter formatter)
		{
			this.holder = new RipemdAlgorithm.RipemdFeed();

			this.holder.Formatter = null;
			this.holder.Formatter = formatter;

			contentsVar = new TextBuilder();
		}

		public void WriteItem(FeedContext context, AnnotationSource entry)
		{
			ItemAccessor wrapper = new ItemAccessor(entry);

			// Items are wrapped with formatting turned off before the formatter sees them.
			wrapper.SetFormat(false);

			var text = this.holder.Formatter.FormatItem(wrapper);

			// A null or non-string result is skipped, and so is a string that compares equal to
			// the empty string; in both cases nothing is flushed.
			if ((text is string) && !ObjectStack.AreStringsEqual<string, string>(text as string, "", 77, 51))
			{
				this.contentsVar.AppendString((string)text);
				SendToResponse(context);
			}
		}

		public void WriteFeedEnd(FeedContext context)
		{
			var end = this.holder.Formatter.FeedEnd();

			if ((end is string) && !ObjectStack.AreStringsEqual<string, string>(end as string, "", 316, 322))
			{
				this.contentsVar.AppendString(end as string);
				SendToResponse(context);
			}
		}

		/// <summary>
		/// Converts the buffer to text, encodes it and writes and finishes the content stream when
		/// one exists. The buffer is then replaced, so each flush sends only what was appended
		/// since the last one, and the text is discarded even without a stream. Any failure is
		/// rethrown with code "mirorel:repsonse" and the original message appended.
		/// </summary>
		private void SendToResponse(FeedContext context)
		{
			byte[] data;

			try
			{
				data = Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(MIRORELItemSorter.ConvertToString<object>(contentsVar, 434, 429));

				if (context.Content != null)
				{
					context.Content.Write(data);
					context.Content.Finish();
				}

				this.contentsVar = new TextBuilder();
			}
			catch (Exception err)
			{
				throw new MIRORELException("mirorel:repsonse",
					ListFeeds.ConcatStrings<string, string>("Unable to write to the response.The write failed because of the following error.", CodecException.GetMessage(err), 307, 328));
			}
		}

		public void WriteError(FeedContext context, MIRORELException error)
		{
			// The error is rethrown to the caller instead of being rendered into the feed.
			throw error;
		}

		public void WriteFeedStart(FeedContext context)
		{
			// The formatter gets the context's current item, wrapped, and a null list of names.
			var start = this.holder.Formatter.FeedStart(new ItemAccessor(context.GetCurrentItem()), (string[])null);
			if ((start is string) && !ObjectStack.AreStringsEqual<string, string>(start as string, "", 711, 697))
			{
				this.contentsVar.AppendString(start as string);
				SendToResponse(context);
			}
		}

		internal static System.Data.Common.DbTransaction GetTransaction<T0>(T0 command, int seed, char key) where T0 : System.Data.Common.DbCommand
		{
			return command.Transaction;
		}
		void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
		{
			WriteItem(context, item);
		}

		void IFeedHandler.SetResponseHeaders(FeedContext context)
		{
			WriteFeedStart(context);
		}

		void IFeedHandler.CompleteWriting(FeedContext context)
		{
			WriteFeedEnd(context);
		}
	}
}

/*
 * Splits a string into tokens at a separator character that can be changed, and ignores separators
 * inside double quotes. position and length mark the current token, so each ReadToken continues
 * after the previous token and its separator. ReadRemainder returns everything after the last
 * token read. SetText resets the cursor and must be called before reading.
 */
namespace Asn1Codec
{
	internal sealed class TokenReader
	{
		private char separator;
		private int position;
		private int length;
		private FtpSession.ScratchHolder holder;

		public TokenReader()
		{
			holder = new FtpSession.ScratchHolder();
			separator = ':';
			position = 0;
			length = 0;
		}

		public void SetText(string text)
		{
			position = 0;
			length = 0;
			holder.Payload = text;
		}

		public void SetSeparator(char value)
		{
			separator = value;
		}

		public bool HasMore()
		{
			if (StringChecks.c(holder.Payload))
			{
				return false;
			}
			return position + length < ValueHelper.MeasureStringLength(holder.Payload);
		}

		public string ReadToken()
		{
			string token = "";
			bool quoted = false;
			// The previous token's length already includes its trailing separator, so adding it
			// skips both.
			position += length;
			length = 0;

			while (position + length < ValueHelper.MeasureStringLength(holder.Payload))
			{
				char ch = ColumnVisitor.ReadCharAt(holder.Payload, position + length);
				if (ch == '"')
				{
					quoted = !quoted;
				}

				if (ch == separator && !quoted)
				{
					// Two separators in a row give an empty token "" instead of being skipped.
					// Quote characters stay in the token.
					if (length > 0)
					{
						// For "a:b:c" with ':', this returns "a" and leaves length at 2, so
						// ReadRemainder then gives "b:c".
						token = ByteConverter.Substring(holder.Payload, position, position + length);
					}
					length++;
					return token;
				}
				length++;
			}

			if (length > 0)
			{
				token = ByteConverter.Substring(holder.Payload, position, position + length);
			}
			return token;
		}

		public string ReadRemainder()
		{
			if (position + length >= ValueHelper.MeasureStringLength(holder.Payload))
			{
				return "";
			}
			return ByteConverter.SubstringFrom(holder.Payload, position + length);
		}
	}
}

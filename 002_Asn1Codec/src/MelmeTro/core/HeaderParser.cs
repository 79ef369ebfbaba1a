/*
 * Splits a block of CRLF-separated header lines and reports each one to a HeaderHandler through
 * SetHeader and AddParameter. One Tokenizer kept in HeaderState is re-pointed at each line in
 * turn.
 */
using kwo170n;
using System;

namespace MelmeTro.Core
{
	internal sealed class HeaderParser
	{
		private HeaderState state = new HeaderState();

		public HeaderParser(HeaderHandler handler)
		{
			state.Handler = handler;
			state.Tokenizer = new Tokenizer();
		}

		public void Parse(string headers)
		{
			// Unfolds continuation lines by removing each CRLF followed by a space before the
			// lines are split.
			headers = headers.Replace("\r\n ", "");
			int start = 0;
			int end = 0;

			while ( start < headers.Length )
			{
				end = headers.IndexOf("\r\n", start);

				if ( end == -1 )
				{
					end = headers.Length;
				}

				string line = headers.Substring(start, end - start);
				line = line.Trim();

				ParseLine(line);

				// Skips the two-character CRLF separator.
				start = end + 2;
			}
		}

		private void ParseLine(string line)
		{
			state.Tokenizer.SetDelimiter(':');
			state.Tokenizer.SetText(line);
			string first = state.Tokenizer.Next();

			string rest = state.Tokenizer.Rest();
			state.Tokenizer.SetDelimiter(';');
			// The first ':' token is split again on ';': its first piece is the header name paired
			// with the text after the colon, and the remaining pieces become name=value
			// parameters.
			state.Tokenizer.SetText(first);

			if ( state.Handler != null )
			{
				if ( state.Tokenizer.HasMore() )
				{
					state.Handler.SetHeader(state.Tokenizer.Next(), rest);
				}

				while ( state.Tokenizer.HasMore() )
				{
					Pair parameter = SplitPair(state.Tokenizer.Next(), '=');

					state.Handler.AddParameter(parameter.Name, parameter.GetValue());
				}
			}
		}

		private Pair SplitPair(string text, char delimiter)
		{
			Tokenizer tokenizer = new Tokenizer();
			Pair pair = new Pair();

			tokenizer.SetDelimiter(delimiter);
			tokenizer.SetText(text);

			if ( tokenizer.HasMore() )
			{
				pair.Name = tokenizer.Next();
			}

			// The value is everything after the first delimiter, e.g. q=1 gives name q and value
			// 1.
			pair.Value = tokenizer.Rest();

			return pair;
		}
	}
}

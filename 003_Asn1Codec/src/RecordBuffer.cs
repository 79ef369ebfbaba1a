/*
 * Holds a record's string fields, a document text builder and the last certificate bytes passed
 * in. Setters fill title, author, summary and token. VerifyRecord stores the certificate bytes and
 * three caller values, then checks the record's set fields against them. It reports success only
 * by setting the first element of the caller's flag array.
 */
namespace Asn1Codec
{
	internal sealed class RecordBuffer : IFileSink
	{
		internal sealed class Frame
		{
			internal ByteBuffer2 Head;

			internal ByteBuffer2 Tail;

			internal int Length;

			internal bool IsOpen;

			internal bool IsClosed;

			internal Frame()
			{
			}
		}

		internal sealed class Chunk
		{
			internal byte[] Bytes;

			internal StreamAdapter Origin;

			internal long Offset;

			internal Chunk()
			{
			}
		}

		private byte[] data;

		private string fallback;

		private RecordData record;

		/// <summary>
		/// Every string field starts as an empty string, not null.
		/// </summary>
		public RecordBuffer()
		{
			record = new RecordData();
			record.s = new TextBuilder2();
			record.b = "";
			record.o = "";
			record.r = "";
			record.M = "";
			record.y = "";
			record.c = "";
			record.w = "";
			fallback = "";
		}

		/// <summary>
		/// Only the document builder is replaced; the title, author, summary, token and stored
		/// certificate values are kept.
		/// </summary>
		public void Reset()
		{
			record.s = new TextBuilder2();
		}

		public string GetTitle()
		{
			return record.b;
		}

		public void SetTitle(string value)
		{
			record.b = value;
		}

		public string GetAuthor()
		{
			return record.o;
		}

		public void SetAuthor(string value)
		{
			record.o = value;
		}

		public string GetSummary()
		{
			return record.r;
		}

		public void SetSummary(string value)
		{
			record.r = value;
		}

		public string GetToken()
		{
			return record.M;
		}

		public void SetToken(string value)
		{
			record.M = value;
		}

		public byte[] GetData()
		{
			return data;
		}

		public string GetRegion()
		{
			return record.y;
		}

		public string GetCode()
		{
			return record.c;
		}

		public string GetStamp()
		{
			return record.w;
		}

		public string GetFallback()
		{
			return fallback;
		}

		public string GetDocumentText()
		{
			return record.s.ToText();
		}

		public void VerifyRecord(byte[] certificateData, string firstValue, string secondValue, string thirdValue, bool[] verified)
		{
			// These are stored before any check, so the getters reflect the latest call even when
			// verification fails or had already succeeded.
			data = certificateData;
			record.w = firstValue;
			record.y = secondValue;
			record.c = thirdValue;
			// An already-set flag skips all checks. The flag is never cleared here, only set at
			// the end.
			if (verified[0])
			{
				return;
			}
			// A record whose title, author, summary and token are all empty returns without
			// setting the flag.
			if (StringLengthHelper.LengthOf<string>(record.b, 66, 97) == 0 && StringLengthHelper.LengthOf<string>(record.o, 590, 621) == 0 && StringLengthHelper.LengthOf<string>(record.r, 952, 923) == 0 && StringLengthHelper.LengthOf<string>(record.M, 61, 30) == 0)
			{
				return;
			}
			// Each set field is compared with one argument: summary with firstValue, title with
			// secondValue and author with thirdValue. Any mismatch returns with the flag
			// unchanged.
			if (StringLengthHelper.LengthOf<string>(record.r, 468, 503) != 0 && !XmlName.AreEqual<string, string>(record.r, firstValue, 755, 644))
			{
				return;
			}
			if (StringLengthHelper.LengthOf<string>(record.b, 301, 270) != 0 && !XmlName.AreEqual<string, string>(record.b, secondValue, 954, 973))
			{
				return;
			}
			if (StringLengthHelper.LengthOf<string>(record.o, 820, 791) != 0 && !XmlName.AreEqual<string, string>(record.o, thirdValue, 887, 768))
			{
				return;
			}
			// A non-empty token must match the value read from the certificate bytes. A
			// OpmlException while reading leaves the record unverified.
			if (StringLengthHelper.LengthOf<string>(record.M, 813, 782) != 0)
			{
				try
				{
					ByteSource certificate = new ByteSource(certificateData);
					if (!record.M.Equals(certificate.Jq()))
					{
						return;
					}
				}
				catch (OpmlException)
				{
					return;
				}
			}
			// Reached only when every check above has passed.
			verified[0] = true;
		}

		public void SetLinesFromText(string text)
		{
			// The helper receives the text and a CRLF, and its result is appended to the builder
			// that GetDocumentText reads back.
			record.s.Append(AtomFeed.ConcatValues<string, string>(text, "\r\n", 19, 42));
		}
	}
}

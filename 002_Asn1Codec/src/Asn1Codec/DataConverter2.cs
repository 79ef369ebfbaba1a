/*
 * Converts encoded byte arrays to decoded bytes, and converts between FieldValue arrays and
 * encoded record data, by setting up an EncodingWriter or SessionClient2, feeding it the input and
 * reading back its output. Each entry point creates a new helper object and sends it
 * "GUIAvailable=false" first. Each option is applied only when it is non-null and non-empty, so
 * calls share no state. The table readers all end in ReadTableCore, reading either an in-memory
 * ByteArrayStream or a LockHandle opened on a file path, which is closed afterwards.
 */
using System;

// This class contains some static functions that are called by other classes
//  to convert between certain data types.
namespace Asn1Codec
{
	public partial class DataConverter2
	{
		public const int Code0 = 0;
		public const int Code1 = 1;
		public const int Code2 = 2;
		public const int Code3 = 3;
		public const int Code4 = 4;
		public const int Code5 = 5;
		public const int Code6 = 6;
		public const int Code7 = 7;
		public const int Code8 = 8;
		public const int Code9 = 9;
		public const int Code10 = 10;
		public const int Code11 = 11;

		public static byte[] DecodeBytes(byte[] encoded, int encoding)
		{
			return DecodeBytesWithOptions(encoded, encoding, null, null, null, null);
		}

		public static byte[] DecodeBytesWithOptions(byte[] encoded, int encoding, string encodingKey, string encodingMACAlgo, string encodingMAC, string encodingPassword)
		{
			// A null input returns null before any writer is created, so callers get null back
			// rather than an exception.
			if (encoded == null)
				return encoded;

			EncodingWriter uud = new EncodingWriter();
			uud.Transform("GUIAvailable=false");

			// The HMAC settings are sent only for Code10; for any other encoding, encodingKey,
			// encodingMACAlgo and encodingMAC are ignored. For example, algorithm "X" with MAC "Y"
			// sends "HMACAlgorithm=X-Y", and an empty MAC sends "HMACAlgorithm=X". An empty
			// algorithm drops the MAC as well.
			if (encoding == Code10)
			{
				if (!String.IsNullOrEmpty(encodingKey))
					uud.Transform("HMACKey=" + encodingKey);

				if (!String.IsNullOrEmpty(encodingMACAlgo))
				{
					if (String.IsNullOrEmpty(encodingMAC))
						uud.Transform("HMACAlgorithm=" + encodingMACAlgo);
					else
						uud.Transform("HMACAlgorithm=" + encodingMACAlgo + "-" + encodingMAC);
				}
			}

			// A non-empty password goes to SetFolder and also turns SetFlag on; without a
			// password, SetFlag is never called here, while DecodeBytesDirect always calls it.
			if (!String.IsNullOrEmpty(encodingPassword))
			{
				uud.SetFolder(encodingPassword);
				uud.SetFlag(true);
			}

			// The order is input, then encoding, then Reset. The Code0 check runs after Reset, so
			// for Code0 the writer has already been run before the exception is thrown and nothing
			// is returned.
			uud.WriteBytes(encoded);
			uud.SetEncoding(encoding);
			uud.Reset();
			if (encoding == Code0)
				throw new MelmeTro.MIRORELException("UUdecode", "The UUencoding is not supported.");

			return uud.ReadBytes();
		}

		/// <summary>
		/// Follows the DecodeBytesWithOptions pattern, but takes no key or password options and
		/// always calls SetFlag(true). It passes the data through WriteBuffer, Flush and GetBytes
		/// instead.
		/// </summary>
		public static byte[] DecodeBytesDirect(byte[] raw, int encoding)
		{
			if (raw == null)
				return raw;

			EncodingWriter uue = new EncodingWriter();
			uue.Transform("GUIAvailable=false");
			uue.SetFlag(true);
			uue.WriteBuffer(raw);
			uue.SetEncoding(encoding);
			uue.Flush();
			if (encoding == Code0)
				throw new MelmeTro.MIRORELException("UUdecode", "The UUencoding is not supported.");

			return uue.GetBytes();
		}

		public static EncodedData WriteRecords(FieldValue[] config)
		{
			return WriteRecordsCore(config, false, null, null);
		}

		public static EncodedData WriteRecordsNamed(FieldValue[] config, string encodingKey)
		{
			return WriteRecordsCore(config, false, encodingKey, null);
		}

		/// <summary>
		/// A null config throws on config.Length, and an empty array commits a set with no items.
		/// includeContent adds "IncludeHeaders=true", ccharSet goes to SetHost and encodingKey goes
		/// to SetUser.
		/// </summary>
		public static EncodedData WriteRecordsCore(FieldValue[] config, bool includeContent, string encodingKey, string ccharSet)
		{
			EncodedData entries = new EncodedData();
			SessionClient2 dvm = new SessionClient2();
			dvm.ReadConverted("GUIAvailable=false");
			if (includeContent)
				dvm.ReadConverted("IncludeHeaders=true");

			if (!String.IsNullOrEmpty(ccharSet))
				dvm.SetHost(ccharSet);

			if (!String.IsNullOrEmpty(encodingKey))
				dvm.SetUser(encodingKey);

			for (int index = 0; index < config.Length; index++)
			{
				// Each field gets a new blank item appended at its own index, so item i always
				// matches config[i]. GetIndex is always written; any null or empty property is
				// skipped, and the item keeps its blank value for it.
				dvm.AppendBlankItem();
				FieldValue field = config[index];

				dvm.SetItemFlags(index, field.GetIndex());
				// GetContent may load bytes from the file named by the field's Value when it holds
				// no content yet.
				if (field.GetContent() != null)
					dvm.SetItemBytes(index, field.GetContent());

				if (!String.IsNullOrEmpty(field.GetValue()))
					dvm.SetItemOwner(index, field.GetValue());

				if (!String.IsNullOrEmpty(field.GetNote()))
					dvm.SetItemChars(index, field.GetNote());

				if (!String.IsNullOrEmpty(field.GetFormat()))
					dvm.SetItemKey(index, field.GetFormat());

				if (!String.IsNullOrEmpty(field.GetLabel()))
					dvm.SetItemComment(index, field.GetLabel());

				if (!String.IsNullOrEmpty(field.GetSource()))
					dvm.SetItemNote(index, field.GetSource());

				if (!String.IsNullOrEmpty(field.GetDisplayText()))
					dvm.SetItemText(index, field.GetDisplayText());

				if (!String.IsNullOrEmpty(field.GetKey()))
					dvm.SetItemValue(index, field.GetKey());

				if (!String.IsNullOrEmpty(field.GetTag()))
					dvm.SetItemTag(index, field.GetTag());
			}
			// Commit comes after every item has been set up. The encoded bytes are then read from
			// ReadToken and the text from ReadName.
			dvm.Commit();
			entries.SetBytes(dvm.ReadToken());
			entries.SetText(dvm.ReadName());

			return entries;
		}

		public static ParsedTable ReadTable(byte[] data)
		{
			return ReadTableWithCharset(data, null);
		}

		public static ParsedTable ReadTableWithCharset(byte[] data, string key)
		{
			return ReadTableWithOptions(data, key, null);
		}

		public static ParsedTable ReadTableWithOptions(byte[] data, string key, string ccharSet)
		{
			return ReadTableFull(data, key, ccharSet, null);
		}

		public static ParsedTable ReadTableFull(byte[] data, string key, string ccharSet, string tempFilePath)
		{
			return ReadTableCore(new ByteArrayStream(data), key, ccharSet, tempFilePath);
		}

		public static ParsedTable ReadTableFromString(string file, string key, string ccharSet)
		{
			return ReadTableFromStringFull(file, key, ccharSet, null);
		}

		public static ParsedTable ReadTableFromStringFull(string file, string key, string ccharSet, string tempFilePath)
		{
			// The stream is opened before the try, so if LockHandle throws, y is never called.
			OutputStream fileStream = new LockHandle(file);
			ParsedTable retval;
			try
			{
				retval = ReadTableCore(fileStream, key, ccharSet, tempFilePath);
			}
			finally
			{
				// Any exception from y is discarded, so it cannot replace the result or the
				// exception from ReadTableCore.
				try
				{
					fileStream.y();
				}
				catch (Exception)
				{
				}
			}
			return retval;
		}

		/// <summary>
		/// Every ReadTable overload ends here, with null for each option it does not take.
		/// </summary>
		private static ParsedTable ReadTableCore(OutputStream file, string key, string ccharSet, string tempFilePath)
		{
			ParsedTable table = new ParsedTable();
			SessionClient2 dng = new SessionClient2();
			dng.ReadConverted("GUIAvailable=false");
			if (!String.IsNullOrEmpty(key))
				dng.SetName(key);

			if (!String.IsNullOrEmpty(ccharSet))
				dng.ReadConverted("CharSet=" + ccharSet);

			if (!String.IsNullOrEmpty(tempFilePath))
				dng.ReadConverted("TempFilePath=" + tempFilePath);

			// SendStream consumes the input before the items are counted; every item read below
			// depends on it.
			dng.SendStream(file);
			// The array is sized from one CountItems call, while the loop calls CountItems again
			// on each pass.
			FieldValue[] fields = new FieldValue[dng.CountItems()];
			for (int index = 0; index < dng.CountItems(); index++)
			{
				fields[index] = new FieldValue();
				FieldValue field = fields[index];
				field.SetKey(dng.ReadItemValue(index));
				field.SetOrdinal(dng.ReadItemCount(index));
				field.SetNote(dng.ReadItemChars(index));
				field.SetFormat(dng.ReadItemKey(index));
				field.SetIndex(dng.ReadItemFlags(index));
				field.SetLabel(dng.ReadItemList(index));
				field.SetSource(dng.ReadItemNote(index));
				field.SetDisplayText(dng.ReadItemText(index));
				field.SetTag(dng.ReadItemTag(index));

				// With a temp file path, each field gets its item's owner string as Value instead
				// of bytes, and GetContent can load the bytes from that path later. Without a
				// path, the bytes are stored directly and Value stays null.
				if (!String.IsNullOrEmpty(tempFilePath))
					field.SetValue(dng.ReadItemOwner(index));
				else
					field.SetContent(dng.ReadItemBytes(index));
			}
			table.SetFields(fields);
			table.SetTitle(dng.ReadHost());
			return table;
		}

		public DataConverter2()
		{
		}
	}
}

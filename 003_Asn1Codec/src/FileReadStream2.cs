/*
 * Reads bytes from one file, or from a numbered series of files when the path has a run of '?'
 * after its first character. state.name keeps the path pattern. Whenever the current file reports
 * zero length, ReadByte or GetLength calls OpenNextFile again, which closes that file and opens
 * the next number. If a later file cannot be opened, the series ends and reads return -1.
 */
namespace Asn1Codec
{
	using System;
	using System.IO;
	using nsoftware.core;

	sealed class FileReadStream2 : StreamAdapter
	{
		private EcCurve.CurveEntry state;

		public FileReadStream2(string path)
		{
			state = new EcCurve.CurveEntry();
			state.name = "";
			state.flag = false;
			state.size = 0;
			state.name = path;

			OpenNextFile(path);
		}

		/// <summary>
		/// Replaces the '?' run with state.size, padded with zeros to the run's width, and then
		/// increments size. With size 7, "log???.bin" becomes "log007.bin" and size becomes 8. A
		/// number longer than the run is kept whole.
		/// </summary>
		private void OpenNextFile(string path)
		{
			int start, width;
			string suffix;
			bool exists, allowed;
			try
			{
				if (state.v != null)
				{
					state.v.Close();
				}
			}
			catch (IOException)
			{
				throw new CryptoException(304, MessageFormatter.Format<string, string, string>("Error closing file \"", path, "\".", 88, '9'));
			}

			if (CHTTPContextWrapper.IndexOfString(path, "?", 714, '\u02E1') > 0)
			{
				state.flag = true;
				start = CHTTPContextWrapper.IndexOfString(path, "?", 659, '\u02B8');
				width = 0;
				for (int i = start; i < StringUtil.LengthOf(path, 55, 20); i++)
				{
					if (CryptoHelpers.GetCharAt(path, i, 658, 697) != '?')
					{
						break;
					}
					width++;
				}

				suffix = NumberBlock.JoinPair<object, object>("", state.size, 822, 883) as string;
				while (StringUtil.LengthOf(suffix, 734, 765) < width)
				{
					suffix = AtomFeed.ConcatValues<string, string>("0", suffix, 827, 770) as string;
				}

				path = MessageFormatter.Format<string, string, string>(PemEncodingHelper.SubstringRange(path, 0, start), suffix, PemEncodingHelper.SubstringFrom(path, start + width), 213, '\u00B4');
				state.size += 1;
			}

			exists = new FileSource2(path).b();
			// state.size is 1 after the first numbered substitution and 0 without numbering, so
			// only later files of a series skip this check.
			allowed = state.size > 1 || exists;
			if (!allowed)
			{
				throw new CryptoException(4, MessageFormatter.Format<string, string, string>("File \"", path, "\" does not exist.", 575, '\u025E'));
			}

			try
			{
				state.v = new BufferedWriteStream(new FileStreamReader(path));
			}
			catch (IOException)
			{
				// For a later file, failing to open ends the series. Clearing flag stops ReadByte
				// and GetLength from dereferencing the null stream, and size is stepped back.
				if (state.size > 1)
				{
					state.v = null;
					state.flag = false;
					state.size -= 1;
				}
				else
				{
					throw new CryptoException(4, "Cannot open file \"" + path + "\" for reading.");
				}
			}
		}

		public override int ReadByte()
		{
			int value;
			// GetLength may itself advance to the next file. If that file also reports zero
			// length, this check advances once more.
			bool hasData = !state.flag || GetLength() != 0;
			if (!hasData)
			{
				OpenNextFile(state.name);
			}

			value = state.v == null ? -1 : state.v.ReadByte();
			return value;
		}

		public override int Read(byte[] k)
		{
			int returnValue = ReadRange(k, 0, k.Length);
			return returnValue;
		}

		public override int ReadRange(byte[] buffer, int offset, int count)
		{
			bool valid;
			int value, read;
			if (buffer == null)
			{
				throw new NullReferenceException();
			}

			// The last term catches int overflow of offset + count.
			valid = offset >= 0 && offset <= buffer.Length && count >= 0 && offset + count <= buffer.Length && offset + count >= 0;
			if (!valid)
			{
				throw new Exception();
			}

			if (count == 0)
			{
				return 0;
			}

			value = ReadByte();
			if (value == -1)
			{
				// -1 is returned only when no byte could be read. After the first byte, end of
				// data or an IOException just ends the loop early.
				return -1;
			}

			buffer[offset] = (byte) value;
			read = 1;

			try
			{
				while (read < count)
				{
					value = ReadByte();
					if (value == -1)
					{
						break;
					}

					buffer[offset + read] = (byte) value;
					read++;
				}
			}
			catch (IOException)
			{
			}

			return read;
		}

		public override long Seek(long k)
		{
			long returnValue = state.v.Seek(k);
			return returnValue;
		}

		public override int GetLength()
		{
			int length;
			bool hasData = !state.flag || state.v.GetLength() != 0;
			if (!hasData)
			{
				OpenNextFile(state.name);
			}

			length = state.v == null ? 0 : state.v.GetLength();
			return length;
		}

		public override void Close()
		{
			if (state.v != null)
			{
				state.v.Close();
			}
		}

		public override bool CanRead()
		{
			bool returnValue = state.v.CanRead();
			return returnValue;
		}

		public int GetOpenAttempts()
		{
			return state.size;
		}
	}
}

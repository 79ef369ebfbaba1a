/*
 * Writes bytes to a file, or splits them over numbered files when the path has a run of '?' after
 * its first character and a positive limit is given. base.Name keeps the path pattern.
 * bytesWritten counts the bytes in the current file, and OpenNextFile resets it when it opens the
 * next file once the count reaches the limit. An existing file is refused unless overwrite is set.
 */
namespace Asn1Codec
{
	using System;
	using System.IO;
	using nsoftware.core;

	sealed class FileWriteStream : StreamAdapter
	{
		internal StreamAdapter Inner;
		private long bytesWritten;
		private ExtKeyUsageEncoder.TimeRecord splitState;

		public FileWriteStream(string path, long maxSize, bool overwrite)
		{
			Inner = null;
			splitState.IsUtc = false;
			base.Name = "";
			splitState.Ticks = 0L;
			bytesWritten = 0L;
			splitState.SequenceNumber = 0;

			// splitState.Ticks holds the per-file byte limit and IsUtc the overwrite permission; a
			// limit of zero or less, or a path without '?', disables splitting.
			splitState.Ticks = path.IndexOf("?") > 0 ? maxSize : 0L;
			base.Name = path;
			splitState.IsUtc = overwrite;

			OpenNextFile(path);
		}

		/// <summary>
		/// The '?' run is replaced by SequenceNumber padded with zeros to the run's width, so
		/// "out??.dat" gives "out00.dat" and then "out01.dat".
		/// </summary>
		private void OpenNextFile(string path)
		{
			int start, width;
			string suffix;
			bool exists, allowed;
			try
			{
				if (Inner != null)
				{
					Inner.Close();
				}
			}
			catch (IOException)
			{
				throw new CryptoException(304, MessageFormatter.Format<string, string, string>("Error closing file \"", path, "\".", 851, '\u0332'));
			}
			bytesWritten = 0L;

			if (splitState.Ticks > 0L && CHTTPContextWrapper.IndexOfString(path, "?", 652, '\u02A7') > 0)
			{
				start = CHTTPContextWrapper.IndexOfString(path, "?", 91, 'p');
				width = 0;
				for (int i = start; i < StringUtil.LengthOf(path, 483, 448); i++)
				{
					if (CryptoHelpers.GetCharAt(path, i, 384, 427) != '?')
					{
						break;
					}
					width++;
				}

				suffix = NumberBlock.JoinPair<object, object>("", splitState.SequenceNumber, 841, 780) as string;
				while (StringUtil.LengthOf(suffix, 609, 578) < width)
				{
					suffix = AtomFeed.ConcatValues<string, string>("0", suffix, 541, 548) as string;
				}

				path = MessageFormatter.Format<string, string, string>(PemEncodingHelper.SubstringRange(path, 0, start), suffix, PemEncodingHelper.SubstringFrom(path, start + width), 1018, '\u039B');
				splitState.SequenceNumber += 1;
			}

			exists = new FileSource2(path).b();
			// This check applies to every file of the series, not just the first.
			allowed = splitState.IsUtc || !exists;
			if (!allowed)
			{
				throw new CryptoException(8, "File \"" + path + "\" exists and Overwrite is set to false.");
			}

			try
			{
				Inner = new BufferedReadStream(new FileOutputStream(path));
			}
			catch (IOException)
			{
				throw new CryptoException(3, "Cannot create file \"" + path + "\".");
			}
		}

		public override void Write(string k)
		{
			Write(AesDecryptStream.EncodeString(PemEncodingHelper.GetOsMajor(), k, '\u01E6', 399));
		}

		public override void Write(long k)
		{
			Write((int) k);
		}

		public override void Write(char k)
		{
			Write((int) k);
		}

		public override void Write(byte[] k)
		{
			WriteRange(k, 0, k.Length);
		}

		public override void WriteRange(byte[] buffer, int offset, int count)
		{
			bool valid;
			int chunk;
			if (buffer == null)
			{
				throw new NullReferenceException();
			}

			// The final term rejects an offset + count that overflows int.
			valid = offset >= 0 && offset <= buffer.Length && count >= 0 && offset + count <= buffer.Length && offset + count >= 0;
			if (!valid)
			{
				throw new Exception();
			}

			while (count > 0)
			{
				chunk = count;
				if (splitState.Ticks > 0L)
				{
					// With limit 100, bytesWritten 90 and count 25, this writes 10 bytes, rolls
					// over to the next file, then writes the remaining 15 there.
					chunk = (int) EcdhKeyExchange.MinOfLongs(count, splitState.Ticks - bytesWritten, '\u0297', 703);
				}

				Inner.WriteRange(buffer, offset, chunk);
				offset += chunk;
				count -= chunk;
				bytesWritten += chunk;

				// Rolling over as soon as the limit is reached means the next file is created even
				// if no more data follows.
				if (splitState.Ticks > 0L && bytesWritten >= splitState.Ticks)
				{
					OpenNextFile(base.Name);
				}
			}
		}

		public override void Flush()
		{
			Inner.Flush();
		}

		public override void Close()
		{
			Inner.Close();
		}

		public override void Write(int k)
		{
			// Unlike WriteRange, single writes roll over lazily, just before the byte that would
			// go past the limit.
			bool withinLimit = splitState.Ticks <= 0L || bytesWritten < splitState.Ticks;
			if (!withinLimit)
			{
				OpenNextFile(base.Name);
			}

			try
			{
				Inner.Write(k);
			}
			catch (IOException)
			{
				throw new CryptoException(3, MessageFormatter.Format<string, string, string>("Cannot create file \"", base.Name, "\".", 804, '\u0345'));
			}

			// Each Write(int) call counts as one byte toward the limit. Write(long) and
			// Write(char) reach here after a cast to int.
			bytesWritten++;
		}

		/// <summary>
		/// When splitting is on, this returns the number the next file will get, one past the
		/// current file's suffix.
		/// </summary>
		public int GetSuffixIndex()
		{
			return splitState.SequenceNumber;
		}
	}
}

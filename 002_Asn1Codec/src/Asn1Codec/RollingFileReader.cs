/*
 * Reads one logical byte stream from a series of numbered files, or from a single file when the
 * path has no '?' after its first character. The constructor opens the first file, and ReadByte
 * and ReadLength move on to the next file whenever the current one reports no bytes left.
 * OpenNextFile builds each name by replacing the run of '?' with a zero-padded counter. When a
 * later file cannot be opened, the series ends quietly; failing on the first file is an error.
 * ReadBlock is built on ReadByte, so one block may span two files.
 */
using System;
using System.IO;
namespace Asn1Codec
{
	/// <summary>RollingFileReader(inputFilePath: String) -> RollingFileReader
	///  
	/// 	Read from several files in turn, numbered through the '?' characters of the input path
	/// 	</summary>
	internal sealed class RollingFileReader : StreamAdapter
	{
		/// <summary>
		/// Keeps the template path with its '?' run, so each rollover rebuilds the name from it and
		/// the current counter.
		/// </summary>
		private string filePath;
        /// <summary>
        /// Position is the number of the next file to open. IsComplete is true only while further
        /// files may follow, and false for a plain path or once the series has ended.
        /// </summary>
        private MelmeTro.Formatters.json_max.MaxState state;
		public RollingFileReader(string inputFilePath)
		{
            state = new MelmeTro.Formatters.json_max.MaxState();
			this.filePath = string.Empty;
			bool flag = false;
			state.IsComplete = flag;
			int num = 0;
			state.Position = num;
			filePath = inputFilePath;
			OpenNextFile(inputFilePath);
		}

		private void OpenNextFile(string inputFilePath)
		{
			int x;
            int fO;
            int dO;
            bool exists;
            bool flag;
			try
			{
				flag = Sibling != null;
				if (flag)
				{
					Sibling.Close();
				}
			}
			catch (IOException)
			{
				throw new OpmlException(304, "Error closing file \"" + inputFilePath + "\".");
			}
			// IndexOf > 0 ignores a '?' at index 0, so such a path is opened exactly as written.
			flag = inputFilePath.IndexOf('?') > 0;
			if (flag)
			{
                state.IsComplete = true;
				x = inputFilePath.IndexOf('?');
				fO = 0;
				dO = x;
				while (dO < inputFilePath.Length && inputFilePath[dO] == '?')
				{
					fO++;
					dO++;
				}

                // With "part???.dat" and Position 7 the name becomes "part007.dat"; a number
                // longer than the run is kept whole, so 1234 gives "part1234.dat".
                string ocstrt = state.Position.ToString();
				while (fO > ocstrt.Length)
				{
					ocstrt = "0" + ocstrt;
				}
				inputFilePath = inputFilePath.Substring(0, x) + ocstrt + inputFilePath.Substring(x + fO);
                state.Position += 1;
			}
			exists = new FileNode(inputFilePath).IsAccessible();
			// Once Position has been incremented a missing file is not reported here; the open
			// below fails, an error for the first file and the end of the series after it.
			flag = state.Position != 0 || exists;
			if (!flag)
			{
				throw new OpmlException(4, "File \"" + inputFilePath + "\" does not exist.");
			}
			try
			{
				Sibling = new ChunkedStream(new FileStreamReader(inputFilePath));
			}
			catch (IOException)
			{
				// Position > 1 means an earlier file was opened, so the series ends here. Sibling
				// becomes null, rollover stops, and Position steps back to the count of files
				// opened.
				flag = state.Position > 1;
				if (flag)
				{
					Sibling = null;
					state.IsComplete = false;
					this.state.Position--;
				}
				else
				{
					throw new OpmlException(4, "Cannot open file \"" + inputFilePath + "\" for reading.");
				}
			}
		}

		public override int ReadByte()
		{
			int result;
			// This class's ReadLength already rolls over once when the current file is drained, so
			// one call here can also pass an empty file.
			bool flag = !state.IsComplete || ReadLength() != 0;
			if (!flag)
			{
				OpenNextFile(filePath);
			}
			// After the series has ended Sibling is null, and every read returns -1.
			result = (Sibling == null) ? (-1) : Sibling.ReadByte();
			return result;
		}

		public override int Read(byte[] buffer)
		{
			return ReadBlock(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Returns 0 for a zero length, -1 only when not even the first byte is available, and
		/// otherwise the number of bytes stored.
		/// </summary>
		public override int ReadBlock(byte[] buffer, int offset, int length)
		{
			int num;
			int result;
			bool flag = buffer == null;
			if (flag)
			{
				throw new NullReferenceException();
			}
			flag = (offset < 0 || offset > buffer.Length || length < 0 || offset + length > buffer.Length || offset + length < 0);
			if (flag)
			{
				throw new Exception();
			}
			flag = length == 0;
			if (flag)
			{
				result = 0;
			}
			else
			{
				num = ReadByte();
				flag = num == -1;
				if (flag)
				{
					result = -1;
				}
				else
				{
					buffer[offset] = (byte)num;
					int i = 1;
					try
					{
						while (i < length)
						{
							num = ReadByte();
							flag = num == -1;
							if (flag)
							{
								break;
							}
							flag = buffer != null;
							if (flag)
							{
								buffer[offset + i] = (byte)num;
							}
							i++;
						}
					}
					catch (IOException)
					{
					}
					// i counts the bytes stored, also when an IOException stopped the loop early.
					result = i;
				}
			}
			return result;
		}

		public override long Seek(long offset)
		{
			return Sibling.Seek(offset);
		}

		public override int ReadLength()
		{
			int result;
			// Once the series has ended, IsComplete is false, so the null Sibling is never reached
			// before the null check below.
			bool flag = !state.IsComplete || Sibling.ReadLength() != 0;
			if (!flag)
			{
				OpenNextFile(filePath);
			}
			result = (Sibling == null) ? 0 : Sibling.ReadLength();
			return result;
		}

        public override void Close()
        {
            bool flag = Sibling != null;
            if (flag)
            {
                Sibling.Close();
            }
        }

        public override bool IsAvailable()
        {
            return Sibling != null && Sibling.IsAvailable();
        }

		/// <summary>
		/// While reading, this is the number of the next file; after the series ends, it is the
		/// count of files opened.
		/// </summary>
		public int CurrentIndex()
		{
			return state.Position;
		}
	}
}

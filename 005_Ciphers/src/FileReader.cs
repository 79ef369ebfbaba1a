using System;

namespace Ciphers
{
	/// <summary> Reads a file and, when its name holds '?' wildcards, continues with
	/// the following numbered parts once the current one is exhausted.
	/// </summary>
	internal sealed class FileReader:StreamWrapper
	{
		private ListAccess.fs.HeaderState partState;

		public FileReader(System.String s)
		{
			this.partState = new ListAccess.fs.HeaderState();
			Path = "";
			// Numbering stays off until a '?' is found in the name.
			this.partState.h = false;
			this.Attempts = 0;
			Path = s;
			OpenNextPart(s);
		}

		private void  OpenNextPart(System.String s)
		{
			try
			{
				if (this.InnerStream != null)
				{
					this.InnerStream.Flush();
				}
			}
			catch (System.IO.IOException e)
			{
				throw new CodecException(ComponentBase.ErrorCloseFile, System.String.Concat("Error closing file \"", s, "\"."));
			}
			
			// Uses the same '?' run and zero-padding rule as SplitFileWriter, so parts written
			// there are read back in order starting at 0.
			if (CatchKeyword.CompareText<string, string>(s, "?", 670, 682) > 0)
			{
				this.partState.h = true;
				System.Int32 i = 0;
				
				System.Int32 start = CatchKeyword.CompareText<string, string>(s, "?", 558, 538);
				System.Int32 j = start;
				for (; j < AtomFeedWriter3.GetStringLength<string>(s, 'ź', 262); j++)
				{
					if (KeyParser.GetCharAt<string>(s, j, 462, 'ǈ') == '?')
					{
						i++;
					}
					else
					{
						break;
					}
				}
				
				System.IComparable wildExpand = Sha256Hash.ConcatPair<object, object>("", this.Attempts, 'ñ', '\u0086');
				while (i > AtomFeedWriter3.GetStringLength<string>((string) wildExpand, 'ĉ', 373))
				{
					wildExpand = ("0" + wildExpand);
				}
				
				s = (ByteConverter.Substring(s, 0, start) + wildExpand + ByteConverter.SubstringFromIndex(s, (start + i)));
				this.Attempts++;
			}
			
			bool fileExists;
			fileExists = new Asn1Codec.FileItem(s).IsAccessible();
			// Attempts is already incremented for a wildcard name, so the missing-file check only
			// guards plain names.
			if ((this.Attempts == 0) && (!fileExists))
			{
				throw new CodecException(4, System.String.Concat("File \"", s, "\" does not exist."));
			}
			
			try
			{
				this.InnerStream = new ByteStreamReader(s);
			}
			catch (System.IO.IOException e)
			{
				// Failing to open a later part is treated as the end of the sequence, not an
				// error; InnerStream becomes null and reads return -1.
				if (this.Attempts > 1)
				{
					// then mark the "last" part as being reached
					this.InnerStream = null;
					this.partState.h = false;
					this.Attempts--;
				}
				else
				{
					throw new CodecException(4, "Cannot open file \"" + s + "\" for reading.");
				}
			}
		}

		/// <summary> Read a byte from the disk.
		/// </summary>
		public override int ReadByte()
		{
			int data;
			// When the current part is exhausted the next one is opened before reading, so reads
			// cross part boundaries transparently.
			if (this.partState.h && (this.Available() == 0))
			{
				// then move to the next part of the file
				OpenNextPart(Path);
			}

			data = (this.InnerStream == null)?- 1:this.InnerStream.ReadByte();
			return data;
		}

		/// <summary> Read bytes from the disk.
		/// </summary>
		public override int Read(byte[] b)
		{
			int tempReadByteArray;
			tempReadByteArray = ReadBlock(b, 0, b.Length);
			return tempReadByteArray;
		}
		
		/// <summary> Read bytes from the disk.
		/// </summary>
		public override int ReadBlock(byte[] b, int ofs, int len)
		{
			System.Int32 c;
			System.Int32 i;
			
			if (b == null)
			{
				throw new System.NullReferenceException();
			}
			else if (((ofs < 0) || (ofs > b.Length) || (len < 0) || ((ofs + len) > b.Length) || ((ofs + len) < 0)))
			{
				throw new System.Exception();
			}
			else if (len == 0)
			{
				return 0;
			}

			// The first byte is read separately so an empty source returns -1 rather than 0.
			c = ReadByte();
			if (c == (- 1))
			{
				return - 1;
			}
			b[ofs] = (byte) c;
			i = 1;

			// An IOException midway returns the bytes read so far instead of failing the whole
			// block.
			try
			{
				for (; i < len; i++)
				{
					c = ReadByte();
					if (c == -1)
					{
						break;
					}
					if (b != null)
					{
						b[ofs + i] = (byte) c;
					}
				}
			}
			catch (System.IO.IOException e)
			{
			}
			return i;
		}
		
		public override long Seek(long len)
		{
			long tempSkip;
			// Seeking stays within the current part and never crosses into another.
			tempSkip = (this.InnerStream.Seek(len));
			return tempSkip;
		}
		
		/// <summary> Returns the number of bytes available in the current part, moving on
		/// to the next part when the current one is exhausted.
		/// </summary>
		public override int Available()
		{
			int tempLength2;
			// Throws if the last part was already passed, since InnerStream is then null.
			if (this.partState.h && (this.InnerStream.Available() == 0))
			{
				// then move to the next part of the file
				OpenNextPart(Path);
			}

			tempLength2 = (this.InnerStream == null)?0:this.InnerStream.Available();
			return tempLength2;
		}

		/// <summary> Close the file descriptor after having read all the data from the file.
		/// </summary>
		public override void  Flush()
		{
			if (this.InnerStream != null)
			{
				this.InnerStream.Flush();
			}
		}
		
		public override bool CanRead()
		{
			bool tempIsAvailable;
			tempIsAvailable = (this.InnerStream != null) && (this.InnerStream.CanRead());
			return tempIsAvailable;
		}

		public int GetRetryCount()
		{
			int tempGetPart;
			tempGetPart = this.Attempts;
			return tempGetPart;
		}
	}
}

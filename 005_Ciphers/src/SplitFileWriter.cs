using System;

namespace Ciphers
{
	///<summary>
	/// Writes to a file and, when a maximum size is set, continues in a new
	/// numbered part each time that size is reached.
	///</summary>
	internal sealed partial class SplitFileWriter:StreamWrapper
	{
		internal new StreamWrapper InnerStream;
		private long maxSize;
		private AssemblyResolver.PositionCounter written;

		private void  OpenNextPart(System.String d)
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
				// The original IOException is dropped; only the part name and close code reach the
				// caller.
				throw new CodecException(ComponentBase.ErrorCloseFile, System.String.Concat("Error closing file \"", d, "\"."));
			}
			
			// The byte count restarts for each part, so the size limit applies per part, not per
			// file.
			this.written.P = 0;
			
			// Numbering only applies with a positive limit and a '?' after the first character;
			// without a '?' the constructor keeps no limit, so one part takes all.
			if ((this.maxSize > 0) && (CatchKeyword.CompareText<string, string>(d, "?", 618, 606) > 0))
			{
				System.Int32 i = 0;
				System.Int32 start = CatchKeyword.CompareText<string, string>(d, "?", 496, 452);
				System.Int32 j = start;
				// Counts the run of consecutive '?' characters; later '?' groups are left as they
				// are.
				for (; j < AtomFeedWriter3.GetStringLength<string>(d, 'B', 62); j++)
				{
					if (KeyParser.GetCharAt<string>(d, j, 13, '\u000B') == '?')
					{
						i++;
					}
					else
					{
						break;
					}
				}
				
				System.IComparable wildExpand = Sha256Hash.ConcatPair<object, object>("", this.RenameCount, 'Η', 'Ϡ');
                
				// Left-pads the part number to the wildcard width, so "out??.txt" with part 3
				// becomes "out03.txt"; numbers wider than the run are not truncated.
				while (i > AtomFeedWriter3.GetStringLength<string>((string) wildExpand, 'ư', 460))
				{
					wildExpand = ("0" + wildExpand);
				}
				
				d = (ByteConverter.Substring(d, 0, start) + wildExpand + ByteConverter.SubstringFromIndex(d, (start + i)));
				// The counter advances only after the name is built, so the first part is numbered
				// 0.
				this.RenameCount++;
			}
			bool fileExists;
			fileExists = new Asn1Codec.FileItem(d).IsAccessible();
			
			// The existence check covers every part, so a leftover part from an earlier run stops
			// the write midway.
			if ((Overwrite == false) && fileExists)
			{
				throw new CodecException(8, "File \"" + d + "\" exists and Overwrite is set to false.");
			}
			
			try
			{
				this.InnerStream = new FileStreamWrapper(d);
			}
			catch (System.IO.IOException e)
			{
				throw new CodecException(3, "Cannot create file \"" + d + "\".");
			}
		}
		public SplitFileWriter(System.String name, long maxsize, bool lOverwrite):base()
		{
			written = new AssemblyResolver.PositionCounter();
			this.InnerStream = null;
			// Fields are reset before being assigned so OpenNextPart sees a consistent state when
			// called from the constructor.
			Overwrite = false;
			FileName = "";
			maxSize = 0;
			System.Int64 tempAux = 0L;
			written.P = System.Convert.ToInt64(tempAux);
			RenameCount = 0;
			maxSize = name.IndexOf("?") > 0 ? maxsize : 0;
			FileName = name;
			Overwrite = lOverwrite;
			// The first part is opened at once, so a bad name fails in the constructor.
			OpenNextPart(name);
		}

		/// <summary> Writes a string to the stream. Note, that in this stream data is actually being
		/// written to disk when this function is called.
		/// 
		/// 
		/// </summary>
		public override void  Write(System.String s)
		{
			Write(CacheKeywordHandler.GetEncodedBytes<string, System.Text.Encoding>(EncodingUtilities.GetDotNetVersionString(), s, 236, 204));
		}

		/// <summary> Writes a long to the disk as a single byte, passed on as an int.
		/// </summary>
		public override void  Write(long v)
		{
			Write((System.Int32) v);
		}
		
		/// <summary> Writes a char to the disk.
		/// </summary>
		public override void  Write(char v)
		{
			Write((System.Int32) v);
		}
		
		/// <summary> Writes a byte array to the disk.
		/// 
		/// </summary>
		public override void  Write(byte[] b)
		{
			WriteRange(b, 0, b.Length);
		}
		
		/// <summary> Writes a byte array to the disk.
		/// 
		/// </summary>
		public override void  WriteRange(byte[] b, int ofs, int len)
		{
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
				return ;
			}
			while (len > 0)
			{
				int toWrite = len;
				if (maxSize > 0)
				{
					// Each chunk is capped at the room left in the current part, so no part
					// exceeds maxSize.
					toWrite = (int)
                        Tokenizer.O(len, (maxSize - written.P), 584, 523);
				}
				this.InnerStream.WriteRange(b, ofs, toWrite);
				ofs += toWrite;
				len -= toWrite;
				SplitFileWriter tempAux = this;
				tempAux.written.P = tempAux.written.P + toWrite;
				// A new part is opened as soon as the limit is reached, even if no more data
				// follows, which can leave an empty last part.
				if ((maxSize > 0) && (written.P >= maxSize))
				{
					OpenNextPart(FileName);
				}
			}
		}
		
		/// <summary> Flushes the data buffers.
		/// 
		/// </summary>
		public override void  Finish()
		{
			this.InnerStream.Finish();
		}
		
		/// <summary> Closes this output stream and releases any system resources associated
		/// with the stream.
		/// </summary>
		public override void  Flush()
		{
			this.InnerStream.Flush();
		}
		
		/// <summary> Writes a byte to the disk.
		/// 
		/// </summary>
		public override void  Write(int b)
		{
			// The following code checks to see if we have reached the maxsize on the
			// file, if so we open the next part.
			if ((maxSize > 0) && (written.P >= maxSize))
			{
				OpenNextPart(FileName);
			}
			try
			{
				this.InnerStream.Write(b);
			}
			catch (System.IO.IOException e)
			{
				throw new CodecException(3, "Cannot create file \"" + FileName + "\".");
			}
			SplitFileWriter tempAux = this;
			tempAux.written.P = tempAux.written.P + 1;
		}
		
		public int GetRenameCount()
		{
			int tempGetPart;
			tempGetPart = RenameCount;
			return tempGetPart;
		}
	}
}

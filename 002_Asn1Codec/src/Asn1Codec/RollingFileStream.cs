/*
 * Writes one logical byte stream across numbered files, starting a new file each time the current
 * one reaches the size limit. The limit applies only when the output path has a '?' after its
 * first character; otherwise every byte goes to one file. Each write path counts the bytes written
 * into Digest and calls OpenNextFile when the limit is reached. OpenNextFile closes the old file,
 * resets the count, builds the next name from the template, and refuses to replace an existing
 * file unless overwrite is set.
 */
using System;
using System.Text;
using System.IO;
namespace Asn1Codec
{
	/// <summary>RollingFileStream(outputFilePath: String, fileSize: Int64, overwrite: Boolean) -> RollingFileStream
	///  
	/// 	Write to several files, numbered through the '?' characters of the output path.
	///  
	/// 	A new file is started when the current file hits the size.
	/// 	</summary>
	internal sealed class RollingFileStream : StreamAdapter
	{
		/// <summary>
		/// Stream for the current file, replaced at each rollover.
		/// </summary>
		internal StreamAdapter Inner;

		private bool overwrite;

		/// <summary>
		/// Zero means no limit and no numbering.
		/// </summary>
		private long maxFileSize;

		/// <summary>
		/// y holds the template path and a holds the number the next file will get.
		/// </summary>
		private OutputWindow.CommandInfo fileInfo;

		public RollingFileStream(string path, long fileSize, bool overwrite)
		{
			fileInfo = new OutputWindow.CommandInfo();
			Inner = null;
			this.overwrite = false;
			this.fileInfo.y = string.Empty;
			maxFileSize = 0L;
			Digest = 0L;
			fileInfo.a = 0;
			maxFileSize = path.IndexOf('?') > 0 ? fileSize : 0L;
			this.fileInfo.y = path;
			this.overwrite = overwrite;
			OpenNextFile(path);
		}

		private void OpenNextFile(string path)
		{
			int start;
			int count;
			int index;
			bool exists;
			bool flag;
			try
			{
				flag = Inner != null;
				if (flag)
				{
					Inner.Close();
				}
			}
			catch (IOException)
			{
				throw new OpmlException(304, "Error closing file \"" + path + "\".");
			}
			// Digest counts the bytes in the current file, so it restarts at zero for each new
			// one.
			this.Digest = 0L;
			// Numbering applies only when a size limit is set and the path has a '?' after its
			// first character; without a '?' the constructor keeps no limit, so one file takes all.
			flag = maxFileSize > 0L && path.IndexOf('?') > 0;
			if (flag)
			{
				start = path.IndexOf('?');
				count = 0;
				index = start;
				while (index < path.Length && path[index] == '?')
				{
					count++;
					index++;
				}

				// With "log??.bin" and a = 4 the name becomes "log04.bin".
				string number = fileInfo.a.ToString();
				while (count > number.Length)
				{
					number = "0" + number;
				}
				path = path.Substring(0, start) + number + path.Substring(start + count);
				fileInfo.a += 1;
			}
			exists = new FileNode(path).IsAccessible();
			flag = overwrite || !exists;
			if (!flag)
			{
				throw new OpmlException(8, "File \"" + path + "\" exists and Overwrite is set to false.");
			}
			try
			{
				this.Inner = new ByteTable(new FileOutputStream(path));
			}
			catch (IOException)
			{
				throw new OpmlException(3, "Cannot create file \"" + path + "\".");
			}
		}

		public override void WriteString(string value)
		{
			WriteBytes(BufferHelper.M().GetBytes(value));
		}

		/// <summary>
		/// WriteLong and WriteChar both go through WriteByte, so each counts as one byte toward the
		/// limit.
		/// </summary>
		public override void WriteLong(long value)
		{
			WriteByte((int)value);
		}

		public override void WriteChar(char value)
		{
			WriteByte((int)value);
		}

		public override void WriteBytes(byte[] buffer)
		{
			WriteRange(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Splits the range so that no file goes past the limit, opening files in turn as the range
		/// is written.
		/// </summary>
		public override void WriteRange(byte[] buffer, int offset, int length)
		{
			int chunk;
			bool flag = buffer == null;
			if (flag)
			{
				throw new NullReferenceException();
			}
			flag = offset < 0 || offset > buffer.Length || length < 0 || offset + length > buffer.Length || offset + length < 0;
			if (flag)
			{
				throw new Exception();
			}
			while (length > 0)
			{
				chunk = length;
				if (maxFileSize > 0L)
				{
					// With a limit of 100, Digest 90 and length 25, 10 bytes end this file, the
					// next file opens, and the remaining 15 bytes start it.
					chunk = (int)Math.Min((long)length, maxFileSize - Digest);
				}
				Inner.WriteRange(buffer, offset, chunk);
				offset += chunk;
				length -= chunk;
				Digest += chunk;
				// Filling a file exactly opens the next one at once, even if no further bytes
				// follow.
				flag = maxFileSize > 0L && Digest >= maxFileSize;
				if (flag)
				{
					OpenNextFile(fileInfo.y);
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

		public override void WriteByte(int value)
		{
			// Single bytes check the limit before writing, so a full file is replaced only when
			// another byte arrives.
			bool flag = maxFileSize > 0L && Digest >= maxFileSize;
			if (flag)
			{
				OpenNextFile(fileInfo.y);
			}
			try
			{
				Inner.WriteByte(value);
			}
			catch (IOException)
			{
				throw new OpmlException(3, "Cannot create file \"" + fileInfo.y + "\".");
			}
			Digest++;
		}

		/// <summary>
		/// Equals the count of numbered files opened so far, since a is raised after each one.
		/// </summary>
		public int FileIndex()
		{
			return fileInfo.a;
		}

		internal sealed class FileState
		{
			internal ColumnInfoCollection Payload;

			internal FileState()
			{
			}
		}
	}
}

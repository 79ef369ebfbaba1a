/*
 * Wraps a StreamAdapter source in one of three read filters. ProgressStream passes reads through
 * unchanged and, under a shared lock, reports how far it has read through a known length as an
 * integer scaled into a start..end range. DelimitedStream buffers its source in Scratch and
 * searches the buffer for a boundary byte pattern. It hands back data only up to that pattern and
 * returns -2 when the boundary itself is reached, so a caller can switch to a new boundary with
 * SetBoundary and keep reading. LimitedStream seeks its source to a start offset and then yields
 * at most a given number of bytes.
 */
using System.IO;
using System.Reflection;
namespace Asn1Codec
{
	internal sealed class ProgressStream : StreamAdapter
	{
		/// <summary>
		/// Bytes that must be read between two notifications; Position counts bytes read so far and
		/// StreamLength holds the position at the last notification.
		/// </summary>
		private long reportInterval;

		private object progressLock;

		private global::MelmeTro.unauth_rst.TickHolder lengthHolder;

		internal ProgressStream(StreamAdapter source, long length, int startValue, int endValue, MimeMultipartWriter writer, object syncRoot)
		{
			lengthHolder = new global::MelmeTro.unauth_rst.TickHolder();
			Position = 0L;
			StreamLength = 0L;
			Successor = source;
			long aj = length;
			lengthHolder.Ticks = aj;
			Mark = startValue;
			Remaining = endValue;
			Codec = writer;
			progressLock = syncRoot;
			// Gives one notification per step of the output range: for a length of 1,000,000 and
			// range 0..100 the interval is 10,000 bytes; an empty or reversed range falls back to
			// 1,000,000.
			reportInterval = (endValue > startValue) ? (lengthHolder.Ticks / (endValue - startValue)) : 1000000L;
		}

		/// <summary>
		/// Adds count to Position and, once more than reportInterval bytes have passed since the
		/// last report, sends Mark plus the read share of the range; with Mark 0, Remaining 100,
		/// length 1,000,000 and Position 25,000 the value sent is 25.
		/// </summary>
		private void UpdateProgress(int count)
		{
			Position += count;
			if (Position - StreamLength > reportInterval)
			{
				object thisLock;
				ItemForwarder.EnterLock<object>(thisLock = progressLock, '\u001B', 115);
				try
				{
					// A zero length would divide by zero, so then only the last-reported position
					// is advanced.
					bool v = lengthHolder.Ticks != 0L;
					if (v)
					{
						Codec.NotifyHandlerIndex(Mark + (int)(Position * (Remaining - Mark) / lengthHolder.Ticks));
					}
					StreamLength = Position;
				}
				finally
				{
					global::MelmeTro.ApiOps.Delete.ExitMonitor<object>(thisLock, 826, 818);
				}
			}
		}

		public override int ReadByte()
		{
			int num = Successor.ReadByte();
			this.UpdateProgress(1);
			return num;
		}

		public override int Read(byte[] buffer)
		{
			int num = Successor.Read(buffer);
			this.UpdateProgress(num);
			return num;
		}

		public override int ReadBlock(byte[] buffer, int offset, int count)
		{
			int num = Successor.ReadBlock(buffer, offset, count);
			this.UpdateProgress(num);
			return num;
		}

		public override long Seek(long offset)
		{
			long num = base.Seek(offset);
			Position += offset;
			return num;
		}

		public override void Close()
		{
			Successor.Close();
		}

		/// <summary>
		/// Returns the manifest resource stream of the assembly named by resourceName.
		/// </summary>
		internal static Stream OpenEmbeddedResource<T0, T1>(T1 assembly, T0 resourceName, char padChar, int padValue) where T0 : class where T1 : Assembly
		{
			return assembly.GetManifestResourceStream(resourceName as string);
		}
	}
	internal sealed partial class DelimitedStream : StreamAdapter
	{
		/// <summary>
		/// Initial size of Scratch and the chunk size used by ReadAllText, ReadAllBytes and
		/// DrainToBoundary.
		/// </summary>
		private const int BufferSize = 20000;

		/// <summary>
		/// Total bytes taken from the source, used with dataLength and cursor.r to derive
		/// positions.
		/// </summary>
		private int totalRead;

		/// <summary>
		/// Index in Scratch where the next boundary starts, or dataLength + 1 when none is
		/// buffered.
		/// </summary>
		private int boundaryIndex;

		/// <summary>
		/// Index past which a boundary could straddle the buffer end, so reading beyond it needs a
		/// refill first.
		/// </summary>
		private int refillIndex;

		private int dataLength;

		/// <summary>
		/// An IOException caught while filling the buffer; the next ReadByte or ReadBlock rethrows
		/// it.
		/// </summary>
		internal IOException ReadError;

		/// <summary>
		/// Set when a read stops at a boundary; only SetBoundary clears it.
		/// </summary>
		private bool atBoundary;

		private bool requireLineEnd;

		/// <summary>
		/// cursor.r is the read index into Scratch, cursor.k the source and cursor.I the boundary
		/// bytes.
		/// </summary>
		private ConfigReader2.ReadCursor cursor;

		internal DelimitedStream(StreamAdapter source, byte[] boundary)
		{
			// IsFinished stays true until the source reports end with -1; once it is false, reads
			// only drain the buffer.
			IsFinished = true;
			base.Mode = DelimitedStream.BufferSize;
			totalRead = 0;
			int z = 0;
			cursor.r = z;
			// An index cursor.r cannot reach, so the first read takes the refill path at
			// refillIndex 0.
			this.boundaryIndex = 20001;
			refillIndex = 0;
			dataLength = 0;
			base.Scratch = new byte[DelimitedStream.BufferSize];
			ReadError = null;
			this.atBoundary = false;
			requireLineEnd = false;
			object value = source;
			cursor.k = (StreamAdapter)value;
			object value2 = boundary;
			cursor.I = (value2 as byte[]);
		}

		/// <summary>
		/// Searches Scratch from cursor.r to dataLength for cursor.I and records where it starts.
		/// With requireLineEnd, a match followed by a byte other than '-', CR, LF, space or tab is
		/// skipped and the search continues past it; a match ending exactly at dataLength is
		/// accepted.
		/// </summary>
		private void FindBoundary()
		{
			// With 20,000 buffered bytes and a 40-byte boundary this is 19,961, one past the last
			// index at which a whole boundary still fits.
			refillIndex = dataLength - cursor.I.Length + 1;
			int num = cursor.r;
			while (true)
			{
				num = ByteBuilder.FindIndex(Scratch, cursor.I, num, dataLength);
				bool flag = this.requireLineEnd && num != -1 && dataLength > num + cursor.I.Length;
				if (flag)
				{
					byte b = Scratch[num + cursor.I.Length];
					bool flag2 = b != 45 && b != 13 && b != 10 && b != 32 && b != 9;
					if (flag2)
					{
						num += cursor.I.Length;
						continue;
					}
				}
				break;
			}
			this.boundaryIndex = ((num != -1) ? num : (dataLength + 1));
		}

		public void SetRequireLineEnd(bool value)
		{
			this.requireLineEnd = value;
		}

		/// <summary>
		/// Switches to a new boundary and rescans from the current read position, refilling first
		/// when the unread bytes are fewer than the boundary length.
		/// </summary>
		internal void SetBoundary(byte[] boundary)
		{
			this.atBoundary = false;
			cursor.I = boundary;
			bool flag = cursor.r + boundary.Length > this.dataLength;
			if (flag)
			{
				this.Refill();
			}
			this.FindBoundary();
		}

		/// <summary>
		/// Moves the unread bytes to the front of Scratch, shifts refillIndex by the same amount
		/// and fills the rest of the buffer from the source, up to Mode bytes in all.
		/// </summary>
		private void Refill()
		{
			int num = this.dataLength - cursor.r;
			ArrayCopier2.CopyArray(Scratch, cursor.r, Scratch, 0, num);
			this.refillIndex -= cursor.r;
			cursor.r = 0;
			try
			{
				int num2 = cursor.k.ReadBlock(Scratch, num, Mode - num);
				// A -1 from the source marks its end; dataLength then covers only the moved bytes.
				this.IsFinished = (num2 != -1);
				bool flag = IsFinished;
				if (!flag)
				{
					num2 = 0;
				}
				dataLength = num + num2;
				totalRead += num2;
			}
			catch (IOException ex)
			{
				// The error is stored rather than thrown, so it surfaces on the next read call.
				this.ReadError = ex;
			}
		}

		/// <summary>
		/// Works like Refill but first replaces Scratch with a size-byte buffer that becomes the
		/// new Mode; a count of 30,000 with a 40-byte boundary gives a 30,040-byte buffer.
		/// </summary>
		private void Grow(int size)
		{
			int num = this.dataLength - cursor.r;
			byte[] value = Scratch;
			Scratch = new byte[Mode = size];
			ArrayCopier2.CopyArray(value, cursor.r, Scratch, 0, num);
			cursor.r = 0;
			try
			{
				int num2 = cursor.k.ReadBlock(Scratch, num, size - num);
				this.IsFinished = (num2 != -1);
				bool flag = IsFinished;
				if (!flag)
				{
					num2 = 0;
				}
				dataLength = num + num2;
				totalRead += num2;
			}
			catch (IOException ex)
			{
				this.ReadError = ex;
			}
		}

		/// <summary>
		/// Returns the next byte, or -2 when cursor.r reaches the boundary; in that case the
		/// boundary bytes are stepped over, the next boundary is searched for and atBoundary is
		/// set. At refillIndex the buffer is refilled and the read retried.
		/// </summary>
		public override int ReadByte()
		{
			int result;
			bool flag = this.ReadError != null;
			if (flag)
			{
				throw this.ReadError;
			}
			if (!this.IsFinished)
			{
				// After the source has ended no boundary check is made; -1 is returned once the
				// buffer is empty.
				result = ((cursor.r >= this.dataLength) ? -1 : Scratch[cursor.r++]);
				return result;
			}
			flag = (cursor.r == this.boundaryIndex);
			if (flag)
			{
				cursor.r += cursor.I.Length;
				this.FindBoundary();
				this.atBoundary = true;
				result = -2;
				return result;
			}
			flag = (cursor.r == this.refillIndex);
			if (flag)
			{
				this.Refill();
				this.FindBoundary();
				result = this.ReadByte();
				return result;
			}
			result = Scratch[cursor.r++];
			return result;
		}

		public bool IsAtBoundary()
		{
			return this.atBoundary;
		}

		/// <summary>
		/// Copies up to count bytes but never past a boundary: a request that would cross it
		/// returns only the bytes before it, and the next call returns -2 and steps over the
		/// boundary.
		/// </summary>
		public override int ReadBlock(byte[] buffer, int offset, int count)
		{
			int result;
			bool flag = this.ReadError != null;
			if (flag)
			{
				throw this.ReadError;
			}
			if (!this.IsFinished)
			{
				int num = (count < this.dataLength - cursor.r) ? count : (this.dataLength - cursor.r);
				flag = (num == 0);
				if (flag)
				{
					result = -1;
				}
				else
				{
					ArrayCopier2.CopyArray(Scratch, cursor.r, buffer, offset, num);
					cursor.r += num;
					result = num;
				}
				return result;
			}
			flag = (cursor.r == this.boundaryIndex);
			if (flag)
			{
				cursor.r += cursor.I.Length;
				this.FindBoundary();
				this.atBoundary = true;
				result = -2;
				return result;
			}
			// With cursor.r 100, boundaryIndex 150 and count 500, 50 bytes are copied and cursor.r
			// stops at 150; the dataLength test keeps the not-found value dataLength + 1 from
			// matching.
			flag = (cursor.r + count >= this.boundaryIndex && this.boundaryIndex < this.dataLength);
			if (flag)
			{
				int num2 = this.boundaryIndex - cursor.r;
				ArrayCopier2.CopyArray(Scratch, cursor.r, buffer, offset, num2);
				cursor.r = this.boundaryIndex;
				result = num2;
				return result;
			}
			// The request plus a possible boundary does not fit in the buffered data, so the
			// buffer is enlarged before retrying.
			flag = (cursor.r + count + cursor.I.Length > this.dataLength);
			if (flag)
			{
				this.Grow(count + cursor.I.Length);
				this.FindBoundary();
				result = this.ReadBlock(buffer, offset, count);
				return result;
			}
			// The read would pass refillIndex, where a boundary could still start unseen, so the
			// buffer is refilled and rescanned first.
			flag = (cursor.r + count > this.refillIndex);
			if (flag)
			{
				this.Refill();
				this.FindBoundary();
				result = this.ReadBlock(buffer, offset, count);
				return result;
			}
			ArrayCopier2.CopyArray(Scratch, cursor.r, buffer, offset, count);
			cursor.r += count;
			result = count;
			return result;
		}

		/// <summary>
		/// Collects bytes until Read gives a negative result and converts them with encoder; an
		/// IOException is wrapped in OpmlException.
		/// </summary>
		internal string ReadAllText(MimeHeaderEncoder encoder)
		{
			byte[] array = new byte[DelimitedStream.BufferSize];
			ByteBuilder builder = new ByteBuilder();
			object right;
			try
			{
				int num;
				while ((num = this.Read(array)) >= 0)
				{
					builder.AppendSegment(array, 0, num);
				}
				right = encoder.BytesToText(builder.ToArray());
			}
			catch (IOException ex)
			{
				throw new OpmlException(ex);
			}
			return right as string;
		}

		/// <summary>
		/// Uses the same loop as ReadAllText and returns the raw bytes.
		/// </summary>
		internal byte[] ReadAllBytes()
		{
			byte[] array = new byte[DelimitedStream.BufferSize];
			ByteBuilder builder = new ByteBuilder();
			byte[] result;
			try
			{
				int num;
				while ((num = this.Read(array)) >= 0)
				{
					builder.AppendSegment(array, 0, num);
				}
				result = builder.ToArray();
			}
			catch (IOException ex)
			{
				throw new OpmlException(ex);
			}
			return result;
		}

		/// <summary>
		/// Bytes taken from the source minus those still unread in Scratch; 50,000 taken with
		/// dataLength 20,000 and cursor.r 5,000 gives 35,000.
		/// </summary>
		internal long GetPosition()
		{
			long result = this.totalRead - (this.dataLength - cursor.r);
			return result;
		}

		/// <summary>
		/// Returns totalRead, which includes buffered bytes not yet handed out.
		/// </summary>
		internal long ToArray()
		{
			return this.totalRead;
		}

		/// <summary>
		/// Reads and discards data until a negative result and returns true only when it stopped at
		/// a boundary (-2), not at end of data.
		/// </summary>
		internal bool DrainToBoundary()
		{
			byte[] array = new byte[DelimitedStream.BufferSize];
			int num;
			try
			{
				do
				{
					num = this.Read(array);
				}
				while (num >= 0);
			}
			catch (IOException)
			{
				throw new OpmlException(305, "Could not read file.");
			}
			return num == -2;
		}

		public override void Close()
		{
			cursor.k.Close();
		}
	}
	internal sealed class LimitedStream : StreamAdapter
	{
		/// <summary>
		/// Bytes still allowed; -1 means there is no limit.
		/// </summary>
		private long remainingBytes;

		private IOException pendingError = null;

		private bool closeInner = true;

		private Keccak256Hash.RequestHolder innerHolder = new Keccak256Hash.RequestHolder();

		internal LimitedStream(StreamAdapter source, long start, long length) : this(source, start, length, true)
		{
		}

		/// <summary>
		/// Seeks the source to start; a failed or short seek is stored in pendingError and thrown
		/// by the first ReadByte rather than by the constructor.
		/// </summary>
		internal LimitedStream(StreamAdapter source, long start, long length, bool closeSource)
		{
			object value = source;
			this.innerHolder.Request = (StreamAdapter)value;
			try
			{
				bool flag = source.Seek(start) == start;
				if (!flag)
				{
					this.pendingError = new IOException();
				}
			}
			catch (IOException ex)
			{
				this.pendingError = ex;
			}
			this.remainingBytes = length;
			this.closeInner = closeSource;
		}

		/// <summary>
		/// Reads from the current source position without seeking, and closeInner keeps its default
		/// of true.
		/// </summary>
		internal LimitedStream(StreamAdapter source, long length)
		{
			object value = source;
			this.innerHolder.Request = value as StreamAdapter;
			this.remainingBytes = length;
		}

		/// <summary>
		/// Clamps v so the copy stays inside n, then reads byte by byte through ReadByte so the
		/// limit applies; returns -1 only when nothing was read for a non-zero request.
		/// </summary>
		public override int ReadBlock(byte[] n, int o, int v)
		{
			bool bcmp = o + v > n.Length;
			if (bcmp)
			{
				v = n.Length - o;
			}
			int num = 0;
			while (num < v)
			{
				int num2 = this.ReadByte();
				bool bcmp2 = num2 == -1;
				if (bcmp2)
				{
					break;
				}
				n[o++] = (byte)num2;
				num++;
			}
			return (num == 0 && v > 0) ? -1 : num;
		}

		public override int ReadByte()
		{
			int result;
			bool bcmp = this.pendingError != null;
			if (bcmp)
			{
				throw this.pendingError;
			}
			if (this.remainingBytes == -1L)
			{
				result = this.innerHolder.Request.ReadByte();
			}
			else if (this.remainingBytes > 0L)
			{
				this.remainingBytes -= 1L;
				result = this.innerHolder.Request.ReadByte();
			}
			else
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Closes the source only when closeSource was true.
		/// </summary>
		public override void Close()
		{
			bool arg_0B_0 = !this.closeInner;
			if (!arg_0B_0)
			{
				this.innerHolder.Request.Close();
			}
		}

		internal sealed class StreamState
		{
			internal EncryptionKeys Source;

			internal Crc32Algorithm Owner;

			internal StreamState()
			{
			}
		}
	}
}

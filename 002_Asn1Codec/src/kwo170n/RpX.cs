/*
 * Reads from a source stream through a buffer while watching for a boundary byte sequence. Each
 * boundary is reported as -2 and its bytes are skipped. The buffer starts at 20000 bytes: E is the
 * read position, dataEnd the end of valid data, t the last index from which a whole boundary still
 * fits, and boundaryPosition the next match or dataEnd+1. Reads refill or grow the buffer on
 * reaching these limits, then rescan with FindBoundary. X, L and B drain up to the next boundary
 * or the end.
 */
#pragma warning disable
using System;
using System.IO;

namespace kwo170n
{
	internal sealed class RpX : StreamWrapperBase
	{
			private int totalRead;
		
			private int boundaryPosition;
		
			private int dataEnd;
		
			private byte[] buffer;
		
			internal IOException Q;
		
			private bool strictBoundary;

			private RkM.v state;
		
			/// <summary>
			/// boundaryPosition 20001 and t 0 make the first read take the refill branch, which
			/// loads data and scans it before any byte is returned.
			/// </summary>
			internal RpX(StreamWrapperBase source, byte[] boundary)
		{
				state = new RkM.v();
				S = true;
				state.K = 20000;
				totalRead = 0;
				state.E = 0;
				boundaryPosition = 20001;
				state.t = 0;
				dataEnd = 0;
				buffer = new byte[20000];
				Q = null;
				state.R = false;
				strictBoundary = false;
				state.f = source as StreamWrapperBase;
				state.l = boundary as byte[];
		}
		
		/// <summary>
		/// t marks where a match could straddle the buffer end, so a refill happens before it can
		/// be missed. In strict mode a match counts only when the next byte is '-', CR, LF, space
		/// or tab, or when the match ends at dataEnd; otherwise the search resumes after it.
		/// </summary>
		private void FindBoundary()
		{
			int position;
			byte next;
			
			state.t = dataEnd - state.l.Length + 1;
			position = state.E;
			while (true)
			{
				position = ByteArrayBuilder.C(buffer, state.l, position, dataEnd);
				if (!strictBoundary || position == - 1 || !(dataEnd > position + state.l.Length))
					break;
				next = buffer[position + state.l.Length];
				if (next == (int) ('-') || next == (int) ('\r') || next == (int) ('\n') || next == (int) (' ') || next == (int) ('\t'))
					break;
				position += state.l.Length;
			}
			boundaryPosition = position != - 1?position:dataEnd + 1;
		}
		public  void a(bool strict)
		{
				strictBoundary = strict;
		}
		
		/// <summary>
		/// Switches to a new boundary. It refills first when fewer bytes than the boundary length
		/// remain after E, so the scan can see a whole match.
		/// </summary>
		internal  void m(byte[] boundary)
		{
				state.R = false;
				state.l = boundary as byte[];
			
			if (state.E + boundary.Length > dataEnd)
				Refill();
			
			FindBoundary();
		}
		
		/// <summary>
		/// Afterwards the kept unread bytes count as the start of the buffer, t shifts down by E,
		/// and the source is asked for up to K - kept more. A -1 from the source clears S; an
		/// IOException is stored in Q and thrown by the next read.
		/// </summary>
		private  void  Refill()
		{
			int kept = dataEnd - state.E;
			int read;
			RMO.y(buffer, state.E, buffer, 0, kept);
			state.t -= state.E;
			state.E = 0;
			try
			{
				read = state.f.cY(buffer, kept, state.K - kept);
				S = (read != - 1);
				if (!S)
					read = 0;
				dataEnd = kept + read;
				totalRead += read;
			}
			catch (IOException e)
			{
				Q = e;
			}
		}
		
		/// <summary>
		/// Like Refill, but with a new buffer of exactly size bytes; cY uses it when a request plus
		/// a boundary would not fit in the data held.
		/// </summary>
		private  void  Grow(int size)
		{
			int kept = dataEnd - state.E;
			byte[] previous = buffer;
			int read;
			state.K = size;
			buffer = new byte[size];
			RMO.y(previous, state.E, buffer, 0, kept);
			state.E = 0;
			try
			{
				read = state.f.cY(buffer, kept, size - kept);
				S = (read != - 1);
				if (!S)
					read = 0;
				dataEnd = kept + read;
				totalRead += read;
			}
			catch (IOException e)
			{
				Q = e;
			}
		}
		
		public override int bM()
		{
			int result;
			
			if (Q != null)
				throw Q;
			// After the source has ended, the buffered rest is served byte by byte, then -1.
			if (!S)
			{
				if (state.E >= dataEnd)
					result = - 1;
				else
					result = buffer[state.E++];
			}
			else if (state.E == boundaryPosition)
			{
					// At a boundary the read position jumps past its bytes and -2 is returned; R
					// stays true until m() sets a new boundary.
					state.E += state.l.Length;
                FindBoundary();
				state.R = true;
				result = - 2;
			}
			else if (state.E == state.t)
			{
				// Reaching t means a boundary might straddle the buffer end, so it refills,
				// rescans and retries.
				Refill();
				FindBoundary();
				result = bM();
			}
			else
				result = buffer[state.E++];
			
			return result;
		}
		
		public bool a()
		{
			bool reached = state.R;
			return reached;
		}
		
		public override int cY(byte[] data, int offset, int count)
		{
			int available;
			
			if (Q != null)
				throw Q;
			
			if (!S)
			{
				available = count < dataEnd - state.E?count:dataEnd - state.E;
				if (available == 0)
					return - 1;
				RMO.y(buffer, state.E, data, offset, available);
				state.E += available;
				return available;
			}
			if (state.E == boundaryPosition)
			{
					state.E += state.l.Length;
                FindBoundary();
				state.R = true;
				return - 2;
			}
			// A boundary inside the requested range ends the copy just before it, so the next call
			// returns -2.
			if (state.E + count >= boundaryPosition && boundaryPosition < dataEnd)
			{
				int untilBoundary = boundaryPosition - state.E;
				RMO.y(buffer, state.E, data, offset, untilBoundary);
				state.E = boundaryPosition;
				return untilBoundary;
			}
			// The request plus one boundary exceeds the held data, so it grows the buffer to count
			// + boundary length and retries.
			if (state.E + count + state.l.Length > dataEnd)
			{
				Grow(count + state.l.Length);
				FindBoundary();
				return cY(data, offset, count);
			}
			if (state.E + count > state.t)
			{
				Refill();
				FindBoundary();
				return cY(data, offset, count);
			}
			RMO.y(buffer, state.E, data, offset, count);
			state.E += count;
			return count;
		}
		
		/// <summary>
		/// Reads through jR until it returns a negative count, that is the next boundary or the
		/// end, then returns decoder.K's result as a string; an IOException becomes a
		/// CodedException.
		/// </summary>
		internal System.String X(Rjn decoder)
		{
			byte[] chunk = new byte[20000];
			ByteArrayBuilder collected = new ByteArrayBuilder();
			int count;
			object result;
			
			try
			{
				while ((count = jR(chunk)) >= 0)
					collected.B(chunk, 0, count);
				result = decoder.K(collected.D());
			}
			catch (IOException e)
			{
				throw new CodedException((Exception) e);
			}
			return (System.String) result;
		}
		
		internal byte[] L()
		{
			byte[] chunk = new byte[20000];
			ByteArrayBuilder collected = new ByteArrayBuilder();
			int count;
			object result;
			
			try
			{
				while ((count = jR(chunk)) >= 0)
					collected.B(chunk, 0, count);
				result = collected.D();
			}
			catch (IOException e)
			{
				throw new CodedException((Exception) e);
			}
			return (System.Byte[]) result;
		}
		
		internal long C()
		{
			// Bytes consumed from the source so far, boundaries included: for example, totalRead
			// 30000, dataEnd 12000 and E 2000 give 20000.
			long position = totalRead - (dataEnd - state.E);
			return position;
		}
		
		internal long m()
		{
			long total = totalRead;
			return total;
		}
		
		internal bool B()
		{
			byte[] chunk = new byte[20000];
			int count;
			
			try
			{
				do
				{
					count = jR(chunk);
				}
				while (count >= 0);
			}
			catch (IOException)
			{
				throw new CodedException(305, "Could not read file.");
			}
			// True means draining stopped on a boundary (-2); false means it stopped at the end
			// (-1).
			bool atBoundary = (count == - 2);
			return atBoundary;
		}
		
		public override void bF()
		{
			state.f.bF();
		}
	}
}

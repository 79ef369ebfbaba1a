using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace Asn1Codec
{
	/// <summary>
	/// Writes the trace records and the bytes sent and received
	/// </summary>
	internal sealed class TraceLogWriter
	{
		// Underlying stream
		private Stream stream;
		// Writer of the record lines
		private StreamWriter writer;
		/// <summary>
		/// Shared empty parameter list for records that carry no name=value pairs.
		/// </summary>
		private readonly string[] NoParams = { };

		/// <summary>
		/// Specify stream to write the trace to
		/// </summary>
		/// <param name="target"></param>
		internal TraceLogWriter(Stream target)
		{
			stream = target;
			// Record lines go through this writer, while WriteData writes bytes straight to the
			// stream, so the writer must not hold back buffered text when the bytes are written.
			writer = new StreamWriter(target);
			// Lines end in "\r\n" on every platform: the reader skips two bytes after each data chunk.
			writer.NewLine = "\r\n";
			ConnectionSettings4.ConfigureWriter<StreamWriter>(writer, true, 825, 818);
		}

		/// <summary>
		/// Closes the underlying stream
		/// </summary>
		internal void CloseStream()
		{
			stream.Close();
		}
		/// <summary>
		/// Write the start of a call:
		/// Time=Time
		/// ThreadId=Thread id
		/// Method=Name
		/// </summary>
		/// <param name="method"></param>
		internal void BeginCall(string method)
		{
			WriteEntry(method, NoParams);
		}
		/// <summary>
		/// Write the start of a call:
		/// Time=Time
		/// ThreadId=Thread id
		/// Method=Name
		/// Names and values of the parameters in alternate indexes
		/// </summary>
		/// <param name="method"></param>
		/// <param name="parameters"></param>
		internal void WriteEntry(string method, string[] parameters)
		{
			// One line per record: Time, ThreadId and Method joined by '|', then the parameter
			// pairs.
			object line = new StringBuilder().Append("Time=").Append(DistinguishedNameWrapper.GetCurrentTime(318, 'Ŷ')).Append("|ThreadId=").Append(RdnSequenceElement.GetHashCodeOf<object>(EncodingPacketBuffer.GetCurrentThread(291, 376), 831, 867)).Append("|Method=").Append(method);
			// Parameters are read two at a time as name then value; an odd count makes the last
			// read go past the end.
			for (int index = 0; index < parameters.Length;)
			{
				((StringBuilder)line).Append('|').Append(parameters[index++]).Append('=').Append(parameters[index++]);
			}
			this.writer.WriteLine(((StringBuilder)line).ToString());
		}

		/// <summary>
		/// Write the successful end of a call
		/// </summary>
		/// <param name="method"></param>
		internal void LogSuccess(string method)
		{
			this.WriteRecord(method, null, NoParams);
		}

		/// <summary>
		/// Write the successful end of a call with its details
		/// </summary>
		/// <param name="method"></param>
		/// <param name="parameters"></param>
		internal void LogDetails(string method, string[] parameters)
		{
			this.WriteRecord(method, null, parameters);
		}


		/// <summary>
		/// Write error to stream
		/// </summary>
		/// <param name="method"></param>
		/// <param name="error"></param>
		internal void LogError(string method, Exception error)
		{
			this.WriteRecord(method, error, NoParams);
		}

		/// <summary>
		/// Write the end of a call with its exception and details
		/// </summary>
		/// <param name="method"></param>
		/// <param name="error"></param>
		/// <param name="parameters"></param>
		internal void WriteRecord(string method, Exception error, string[] parameters)
		{
			// Same layout as WriteEntry plus an Exception field, "null" on success; a reader tells
			// failed calls apart by this field.
			object line = new StringBuilder().Append("Time=").Append(DistinguishedNameWrapper.GetCurrentTime(707, 'ʋ')).Append("|ThreadId=").Append(RdnSequenceElement.GetHashCodeOf<object>(EncodingPacketBuffer.GetCurrentThread(838, 797), 785, 845)).Append("|Method=").Append(method);
			((StringBuilder)line).Append("|Exception=").Append((error == null) ?
				"null" : ValueHelper2.ConvertToString<object>(RssPanelEventArgs.GetExceptionType<Exception>(error, 863, 770), '˭', 718));
			// Socket errors also get their error code after a ':'.
			if (error is SocketException)
			{
				((StringBuilder)line).Append(':').Append(
				ElementReader.ReadErrorCode<ExternalException>((SocketException)error, 'Ē', 263));
			}
			for (int index = 0; index < parameters.Length;
			)
			{
				((StringBuilder)line).Append('|').Append(parameters[index++]).Append('=').Append(parameters[index++]);
			}
			this.writer.WriteLine(((StringBuilder)line).ToString());
		}

		/// <summary>
		/// Write data to stream
		/// </summary>
		/// <param name="data"></param>
		/// <param name="offset"></param>
		/// <param name="length"></param>
		internal void WriteData(byte[] data, int offset, int length)
		{
			// The data bytes follow the record line whose DataChunkSize gives their count; the
			// line break after them is what the reader skips with its 2-byte seek.
			ChunkWriter.WriteChunks<Stream>(this.stream, data, offset, length, 741, 700);
			this.writer.WriteLine();
		}
	}
}

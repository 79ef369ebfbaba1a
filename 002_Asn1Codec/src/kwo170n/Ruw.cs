/*
 * Reads lines until none remain, splits each into fields, and for lines with a DataChunkSize field
 * reads that many bytes from the stream into the result list, tagged 1 for EndReceive and 2
 * otherwise. A failed Connect or BeginConnect is passed over once; a second one ends reading.
 */
using System;
using System.Collections;
using System.IO;

namespace kwo170n
{
	internal sealed class Ruw : Ruj
	{
		/// <summary>
		/// Starts true and is cleared by the first failed connect line, so only that one is
		/// tolerated.
		/// </summary>
		private bool firstMessage;

		private YO.W splitSettings;

		internal Ruw(Stream stream) : base(stream)
		{
			this.splitSettings = new YO.W();
			this.splitSettings.f = (char[])MelmeTro.AppOps.WebEnd.j<string>("|", 531, 578);
			this.firstMessage = true;
		}

		internal ArrayList ReadChunks()
		{
			ArrayList chunks = new ArrayList();
			for (;;)
			{
				string line = t.P() as string;
				if (line == null)
				{
					break;
				}
				string[] fields = (string[])StringSplitProxy.g<string>(line, this.splitSettings.f, 262, 'ũ');
				string method = Ruj.w("Method", fields);
				bool isFailedConnect = (StringEqualsProxy.Q<string, string>(method, "Connect", 469, 495) || StringEqualsProxy.Q<string, string>(method, "BeginConnect", 165, 159)) && Ruj.w("Exception", fields) != null;
				if (isFailedConnect)
				{
					if (!this.firstMessage)
					{
						break;
					}
					this.firstMessage = false;
				}
				string chunkSize = Ruj.w("DataChunkSize", fields);
				if (chunkSize != null)
				{
					var size = aR.h<string>(chunkSize, 'Å', '£');
					// A negative size, or one larger than the bytes left, stops reading rather
					// than over-reading the stream.
					if (size < 0 || size > this.R.Length - this.R.Position)
					{
						break;
					}
					byte[] buffer = new byte[size];
					M.y<Stream>(this.R, buffer, 0, buffer.Length, 'ȏ', 578);
					// Moves two bytes past the payload before the next line is read.
					Oa.C<Stream>(this.R, 2L, SeekOrigin.Current, 986, 997);
					chunks.Add(new Rup(StringEqualsProxy.Q<string, string>("EndReceive", method, 506, 448) ? 1 : 2, buffer));
				}
			}
			return chunks;
		}
	}
}

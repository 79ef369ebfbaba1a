/*
 * Wraps a source stream so that reads first return a header block and then the source's bytes,
 * while each byte handed out is fed to an optional hash chosen by an algorithm code. FillBuffer
 * pulls each block from the source into the shared Payload buffer and hashes it. The first empty
 * read finalizes the digest once and, if a title was set, writes an AsyncMDNVerificationData file
 * holding the MIC from ComputeMic. SetHeaders must therefore be called before the source is read
 * to its end.
 */
using PageState = MelmeTro.help.odata.pg_RSBunset_rst.PageState;
using System;
using System.IO;
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal sealed class DigestEncoder : StreamAdapter
	{
		private int hashAlgorithm;
		private int position;
		private bool finished;
		private string mdnOptions;
		private string fileName;
		private PageState state;
		public DigestEncoder(StreamAdapter source, string headers, int algorithm)
		{
			this.state = new PageState();
			this.hashAlgorithm = 0;
			base.Shift = 0;
			this.finished = false;
			this.state.Payload = new byte[65536];
			this.state.KeyBytes = null;
			this.state.Title = "";
			this.mdnOptions = "";
			this.fileName = "";
			base.Name = "";
			this.state.Source = null;
			this.state.Owner = null;
			this.state.Source = source;
			this.hashAlgorithm = algorithm;
			this.InitializeDigest();
			// Headers are made to end in a blank line. Text already ending in \r\n gets one more,
			// other text gets two, and null or empty headers are left as they are.
			if (!string.IsNullOrEmpty(headers) && !headers.EndsWith("\r\n\r\n"))
			{
				if (headers.EndsWith("\r\n"))
				{
					headers = headers + "\r\n";
				}
				else
				{
					headers = headers + "\r\n\r\n";
				}
			}
			byte[] array = BufferHelper.Ux(headers);
			this.UpdateDigest(array);
			// The header bytes are hashed and preloaded into Payload with Shift set to their
			// length, so the first reads return them before FillBuffer touches the source.
			ArrayCopier2.CopyArray(array, 0, this.state.Payload, 0, array.Length);
			base.Shift = array.Length;
		}
		public void SetHeaders(string n, string o, string z, string ac)
		{
			this.state.Title = n;
			this.mdnOptions = o;
			this.fileName = z;
			base.Name = ac;
		}
		public byte[] Digest2()
		{
			return this.state.KeyBytes;
		}
		public byte[] DigestCopy()
		{
			byte[] ktb = this.state.KeyBytes;
			return (ktb != null) ? BufferHelper.h(ktb, false) : null;
		}
		public override int ReadByte()
		{
			int result;
			if (this.position >= base.Shift)
			{
				this.FillBuffer();
			}
			// Shift at zero or below means FillBuffer saw the end of the source, which reads as
			// -1.
			if (base.Shift <= 0)
			{
				result = -1;
			}
			else
			{
				result = (int)this.state.Payload[this.position++];
			}
			return result;
		}
		public override int Read(byte[] n)
		{
			return this.ReadBlock(n, 0, n.Length);
		}
		public override int ReadBlock(byte[] n, int o, int z)
		{
			int result;
			// The first byte goes through ReadByte so that an exhausted stream yields -1 instead
			// of 0. Afterwards whole runs are copied: asking for 10 bytes with 3 left in Payload
			// takes 1 byte here, copies 2, refills and copies the remaining 7.
			int num = this.ReadByte();
			if (num == -1)
			{
				result = -1;
			}
			else
			{
				n[o] = (byte)num;
				int num2 = 1;
				while (num2 < z)
				{
					if (this.position >= base.Shift)
					{
						this.FillBuffer();
					}
					if (base.Shift <= 0)
					{
						break;
					}
					int num3 = Math.Min(z - num2, base.Shift - this.position);
					Array.Copy(this.state.Payload, this.position, n, o + num2, num3);
					num2 += num3;
					this.position += num3;
				}
				result = num2;
			}
			return result;
		}
		public override int ReadLength()
		{
			// Reports only the source's count. Header or block bytes still waiting in Payload are
			// not included.
			return this.state.Source.ReadLength();
		}
		public override void Close()
		{
			this.state.Source.Close();
		}
		private void FillBuffer()
		{
			base.Shift = this.state.Source.ReadBlock(this.state.Payload, 0, this.state.Payload.Length);
			this.position = 0;
			if (base.Shift <= 0)
			{
				this.FinishDigest();
			}
			else
			{
				this.UpdateDigest(this.state.Payload, 0, base.Shift);
			}
		}
		private void InitializeDigest()
		{
			try
			{
				// Code 1 maps to sha1, 2 to md5 (skipped when SessionBase.FipsCompliant), 3 to
				// sha-224, 4 to sha-256, 5 to sha-384 and 6 to sha-512. Any other code leaves
				// Owner null, so nothing is hashed and KeyBytes stays null.
				if (this.hashAlgorithm == 2 && !SessionBase.FipsCompliant)
				{
					this.state.Owner = new HashComputer("md5");
				}
				if (this.hashAlgorithm == 1)
				{
					this.state.Owner = new HashComputer("sha1");
				}
				if (this.hashAlgorithm == 4)
				{
					this.state.Owner = new HashComputer("sha-256");
				}
				if (this.hashAlgorithm == 5)
				{
					this.state.Owner = new HashComputer("sha-384");
				}
				if (this.hashAlgorithm == 6)
				{
					this.state.Owner = new HashComputer("sha-512");
				}
				if (this.hashAlgorithm == 3)
				{
					this.state.Owner = new HashComputer("sha-224");
				}
				if (this.state.Owner != null)
				{
					this.state.Owner.InitializeAlgorithm();
				}
			}
			catch (Exception ex)
			{
				throw new OpmlException(220, "Unknown crypto error: " + OpmlException.GetErrorText(ex));
			}
		}
		private void UpdateDigest(byte[] n)
		{
			if (this.state.Owner != null)
			{
				this.state.Owner.AppendData(n);
			}
		}
		private void UpdateDigest(byte[] n, int o, int z)
		{
			if (this.state.Owner != null)
			{
				this.state.Owner.AppendRange(n, o, z);
			}
		}
		private void FinishDigest()
		{
			// The finished flag keeps a second end-of-stream read from finalizing the hash or
			// writing the file again.
			if (!this.finished)
			{
				this.finished = true;
				if (this.state.Owner != null)
				{
					this.state.KeyBytes = (this.state.Owner.FinalizeHash());
				}
				// The verification file is written only when Title no longer equals the empty
				// string set in the constructor.
				if (!MelmeTro.unauth_rst.StringsEqual<string, string>(this.state.Title, "", 726, 683))
				{
					TextBuilder2 xCu = new TextBuilder2();
					xCu.Append("<AsyncMDNVerificationData>\n");
					xCu.Append("<OriginalContentMIC>" + this.ComputeMic() + "</OriginalContentMIC>\n");
					xCu.Append("<OriginalMDNOptions>" + this.mdnOptions + "</OriginalMDNOptions>\n");
					if (!BufferHelper.IsNullOrEmpty(base.Name))
					{
						xCu.Append("<CustomData>" + base.Name + "</CustomData>\n");
					}
					xCu.Append("</AsyncMDNVerificationData>\n");
					FileNode fileNode = new FileNode(this.state.Title, this.fileName);
					byte[] sUq = BufferHelper.Ux(xCu.ToText());
					FileOutputStream xXl = null;
					try
					{
						xXl = new FileOutputStream(fileNode);
						xXl.WriteRange(sUq, 0, sUq.Length);
					}
					catch (IOException ex)
					{
						throw new OpmlException(ex, 614, OpmlException.GetErrorText(ex));
					}
					finally
					{
						try
						{
							if (xXl != null)
							{
								xXl.Close();
							}
						}
						catch (IOException)
						{
						}
					}
				}
			}
		}
		public string ComputeMic()
		{
			object result = "";
			// With no digest the MIC is empty. Otherwise it is the BufferHelper.Us text of
			// DigestCopy followed by the algorithm name and \r\n; for example, code 4 appends ",
			// sha-256\r\n".
			if (this.state.KeyBytes != null)
			{
				result = (string)result + BufferHelper.Us(this.DigestCopy());
				if (this.hashAlgorithm == 2)
				{
					result = (string)result + ", md5\r\n";
				}
				else
				{
					if (this.hashAlgorithm == 1)
					{
						result = (string)result + ", sha1\r\n";
					}
					else
					{
						if (this.hashAlgorithm == 4)
						{
							result = (string)result + ", sha-256\r\n";
						}
						else
						{
							if (this.hashAlgorithm == 5)
							{
								result = (string)result + ", sha-384\r\n";
							}
							else
							{
								if (this.hashAlgorithm == 6)
								{
									result = (string)result + ", sha-512\r\n";
								}
								else
								{
									if (this.hashAlgorithm == 3)
									{
										result = (string)result + ", sha-224\r\n";
									}
								}
							}
						}
					}
				}
			}
			return (string)result;
		}
	}
}

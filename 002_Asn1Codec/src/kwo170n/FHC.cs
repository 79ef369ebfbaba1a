using System;

namespace kwo170n
{
	
	// Zip output stream supporting compression, traditional PKZIP and
	// WinZip AES encryption, and Zip64 records.
	internal sealed class FHC : FvX, FRE
	{
		public const int x = 1;
		
		public const int y = 2;
		
		public const int k = 4;
		
		public const int F = 8;
		
		public const int s = 2048;
		
		private void  CreateEncryptionHeader(byte[] password, long crc, int time, bool useTime)
		{
			jkx = new FHH(password);
			// Random encryption header; the last bytes are used for password verification.
			zipCryptoHeader = new byte[12];
			using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
			{
				rng.GetBytes(zipCryptoHeader);
			}
			// The last header byte carries either the time or the CRC high byte, which is what the
			// reader checks the password against.
			if (useTime)
			{
				zipCryptoHeader[11] = (byte) (time >> 8);
			}
			else
			{
				zipCryptoHeader[10] = (byte) (crc >> 16);
				zipCryptoHeader[11] = (byte) (crc >> 24);
			}
			
			int i = 0;
			while (i < 12)
			{
				// Each header byte is encrypted, and the key state is updated with its plain
				// value.
				byte temp = (byte) (zipCryptoHeader[i] ^ jkx.P());
				jkx.Q(zipCryptoHeader[i]);
				zipCryptoHeader[i] = temp;
				
				i++;
			}
		}
		
		private bool useZip64;
		
		public void w(string comment)
		{
			this.state.w = (string) comment;
		}
		public void Q(bool enabled)
		{
			useZip64 = enabled;
		}

		internal byte[] zipCryptoHeader;
		
		// Uncompressed bytes written for the current entry.
		internal long entryUncompressedBytes;
		
		private void  WriteChunked(byte[] buffer, int offset, int count)
		{
			// write in 1000-byte chunks:
			while (count > 0)
			{
				// bzip2 data is pushed through the compressor 1000 bytes at a time, with a flush
				// after each chunk.
				int len = count < 1000?count:1000;
				
				base.S.v(buffer, offset, len);
				base.S.Yk(null, 0, 0);
				
				offset += len;
				count -= len;
			}
		}
		
		// Offset of the next local header.
		internal long t;
		
		// Name of the encoding for entry names and comments.
		internal string H;
		
		private MelmeTro.AppOps.DeleteAppLogs.c state;
		public FHC(IArchiveOutput output, string encoding):base(output)
		{
			useZip64 = false;
			state.w = "";
			jky = null;
			state.F = null;
			state.R = new ObjectVector();
			base.t = new RjT();
			entryUncompressedBytes = 0L;
			t = 0L;
			H = "";
			H = encoding;
		}
		
		public FHC(IArchiveOutput output, Fva settings, string encoding):base(output, settings)
		{
			useZip64 = false;
			state.w = "";
			jky = null;
			state.F = null;
			state.R = new ObjectVector();
			base.t = new RjT();
			entryUncompressedBytes = 0L;
			t = 0L;
			H = "";
			H = encoding;
			
			if ((object) settings is FvQ)
			{
				((FvQ) (object) settings).zW(this);
			}
		}
		
		public void C(FHp[] entries)
		{
			int i = 0;
			while (i < entries.Length)
			{
				ListAddProxy.R<object, System.Collections.ArrayList>(state.R, entries[i], 521, 618);
				i++;
			}
		}
		
		public void N(long offset)
		{
			t = offset;
		}
		
		private int GetFlags(FHp entry)
		{
			int retval;
			
			// Flags set on the entry are used as they are; otherwise they are worked out from
			// encryption, descriptor use, encoding and deflate level.
			if (entry.Wg() != -1)
			{
				retval = entry.Wg();
			}
			else
			{
				retval = 0;
				if (entry.Q())
				{
					retval |= 1;
				}
				
				if (A.zj())
				{
					retval |= 8;
				}
				// Bit 11: Language encoding flag (EFS)
				if (!TextByteUtil.ca(H))
				{
					retval |= 1 << 11;
				}
				
				if (entry.B() == 8 || entry.B() == 9)
				{
					if (entry.y() == 1)
					{
						// Bits 1 and 2 encode the deflate level for methods 8 and 9.
						retval |= 6;
					}
					else if (entry.y() == 2)
					{
						retval |= 4;
					}
					else if (entry.y() == 6)
					{
						retval |= 2;
					}
				}
			}
			
			return retval;
		}
		
		public void S()
		{
			if (A is FHu)
			{
				((FHu) (object) A).zs("restore");
			}
		}
		
		public void B()
		{
			state.F = null;
			if (A is FHu)
			{
				// Rewinds output to the "restore" mark, cuts the file there and finishes the
				// archive without the entry that was in progress.
				if (!((FHu) (object) A).zh("restore"))
				{
					throw new CodedException(199, "Unable to restore file.");
				}
				((FHu) (object) A).r();
				
				this.zY();
				return ;
			}
			throw new CodedException(199, "No restore point marked.");
		}

		public void K(FHp b)
		{
			if (state.R == null)
			{
				throw new CodedException(199, "Can't put another zip entry -- stream was finished!");
			}
			int method = b.B();
			// Stored entries take their compressed size from their uncompressed size.
			if (method == 0)
			{
				b.H(b.J());
			}
			
			if (state.F != null)
			{
				// Finish off the current zip entry, if there're existing onces.
				this.E();
			}
			
			b.tH(t);
			
			b.L(method);
			
			base.Q(67324752);
			f(b.WZ()); // version needed to extract
			// general purpose bit flag
			f(GetFlags(b)); 
			// compression method
			f(b.m());
			// lastModifiedTime & lastModifiedDate
			base.Q((int) b.rr());
			
			// The position of the CRC and size fields is recorded so N can go back and write the
			// real values.
			A.zs("descriptor");
			base.Q((int) (0)); // crc-32, unknown, descriptor will contain this
			base.Q((int) (0)); // compressed size, unknown, descriptor will contain this
			base.Q((int) (0)); // uncompressed size, unknown, descriptor will contain this
			
			byte[] name = (byte[]) this.EncodeString(b.D());
			if (b.P())
			{
				b.rW();
			}
			
			int qlen = b.WS().Length;
			// Zip64 entries reserve 20 bytes for an extra field: 4 bytes of header and two 8-byte
			// sizes.
			int bhlen = (b.r()) ? 20 : 0;
			// file name length
			f(((byte[]) name).Length); 
			// extra field length, including the zip64 extra field
			f(qlen + bhlen);
			
			A.YU(name, 0, ((byte[]) name).Length);
			if (b.r())
			{
				A.zs("zip64header");
				base.Q((int) (0));
				w((long) (0));
				w((long) (0));
			}
			
			A.YU(b.WS(), 0, qlen);
			
			entryUncompressedBytes = 0;
			state.F = b;
			base.t.i();
			// Methods 8, 98 and 12 use a compressor, which is reset here for each new entry.
			switch (method)
			{
				case 8: 
				case 98: 
				case 12: 
					base.S.zR();
					break;
				
				default: 
					break;
				
			}
			
			// Set up encryption when the entry is password protected.
			if (b.Q())
			{
				if (b.P())
				{
					if (jky == null)
					{
						jky = new Fdu();
					}
					// The key object is created once and reused for later AES entries, each with a
					// fresh random salt; an entry-level value, when one is set, replaces u.
					jky.f(false);
					
					if (b.Wm() != null && b.Wm().Length > 0)
					{
						jky.u = b.Wm();
						jky.f(true);
					}
					
					// The AES filter wraps the output so all entry data from here on is encrypted.
					// E unwraps it again.
					A = new FHM(A, b.WB(), b.WC(), jky);
					
					// jkx is cleared so stored data does not also get the traditional encryption.
					jkx = null;
				}
				else
				{
					CreateEncryptionHeader(b.WC(), b.g(), b.rr(), b.S());
					A.YU(zipCryptoHeader, 0, zipCryptoHeader.Length);
				}
			}
			else
			{
				jkx = null;
			}
		}
		
		public void E()
		{
			if (state.F == null)
			{
				throw new CodedException(199, "current entry is null");
			}
			
			if (state.F.B() == 8 || state.F.B() == 98 || state.F.B() == 12)
			{
				base.zY();
			}
			
			// Compressed entries take their size from the compressor; stored entries use the bytes
			// written.
			long compressedSize = (state.F.B() == 8 || state.F.B() == 98 || state.F.B() == 12)?base.S.r():entryUncompressedBytes;
			if (state.F.WC().Length > 0 && state.F.Q())
			{
				if (!state.F.P())
				{
					if (state.F.S())
					{
						// AES entries get CRC 0; traditional entries add the 12-byte header to the
						// compressed size.
						state.F.Q(base.t.Mo());
					}
					compressedSize += zipCryptoHeader.Length;
				}
				else
				{
					FHM aesStream = (FHM) A;
					A = aesStream.u();
					compressedSize += aesStream.K();
					state.F.Q(0L);
				}
			}
			else
			{
				state.F.Q(base.t.Mo());
			}
			
			state.F.f(entryUncompressedBytes);
			state.F.H(compressedSize);

			t += compressedSize;
			
			// Local file header 30 bytes
			// + Filename
			// + Extra data
			t += 30 + this.EncodeString(state.F.D()).Length + state.F.WS().Length + ((state.F.r()) ? 20 : 0);

			this.N();
			
			ListAddProxy.R<object, System.Collections.ArrayList>(state.R, state.F, 989, 958);
			state.F = null;
		}
		
		public void N()
		{
			// Either go back and fill in the local header, or write a data descriptor.
			bool canPatchHeader = A.zh("descriptor");
			long compressedSize = state.F.f();
			entryUncompressedBytes = state.F.J();
			// A data descriptor is written when the header can't be patched or when the entry's S
			// flag is set.
			if (state.F.S() || !canPatchHeader)
			{
				if (canPatchHeader)
				{
					A.zd();
				}
				base.Q(0x08074b50);
				base.Q((int) (state.F.g()));
				if (useZip64)
				{
					w(compressedSize);
					w(entryUncompressedBytes);
				}
				else
				{
					base.Q((int) (compressedSize));
					base.Q((int) (entryUncompressedBytes));
				}
				t += 16;
				if (useZip64)
				{
					t += 8;
				}
				A.zq();
				// Descriptor length is 16 bytes, or 24 with Zip64 sizes.
				state.F.ML((useZip64)?24:16);
			}
			else if (canPatchHeader)
			{
				base.Q((int) (state.F.g()));
				
				// For Zip64 the 32-bit fields hold 0xFFFFFFFF and the real sizes go into the
				// reserved extra field. Uncompressed size comes first there.
				if (state.F.r())
				{
					// the sizes go into the zip64 extra field
					base.Q(unchecked((int) 0xFFFFFFFF));
					base.Q(unchecked((int) 0xFFFFFFFF));
					A.zd();
					A.zh("zip64header");
					f(1);
					// extra data length
					f(16);
					w(entryUncompressedBytes);
					w(compressedSize);
				}
				else
				{
					base.Q((int) (compressedSize));
					base.Q((int) (entryUncompressedBytes));
				}
				A.zd();
			}
		}
		
		public override void Yt(byte[] b, int c, int e)
		{
			if (state.F == null)
			{
				throw new CodedException(199, "current entry is null");
			}
			
			// The CRC covers plain data, except for traditional encryption that checks the time,
			// where E takes the CRC after the fact.
			if (state.F.WC().Length == 0 || state.F.S())
			{
				base.t.cG(b, c, e);
			}
			
			if (state.F.B() == 0)
			{
				if (state.F.Z())
				{
					// encrypt the data before writing it
					for (int i = c; i < (c + e); i++)
					{
						byte temp = (byte) (b[i] ^ jkx.P());
						jkx.Q(b[i]);
						b[i] = temp;
					}
				}
				A.YU(b, c, e);
			}
			else if (state.F.B() == 12) // bzip2 handling
			{
				WriteChunked(b, c, e);
			}
			else
			{
				base.Yt(b, c, e);
			}
			entryUncompressedBytes += e;
		}
		
		public void YI(byte[] buffer, int offset, int count)
		{
			try
			{
				this.T(buffer, count);
			}
			catch (Exception)
			{
			}
		}
		
		private byte[] EncodeString(string value)
		{
			byte[] result;
			try
			{
				if (StringEqualsProxy.Q<string, string>(H, "", 120, 66))
				{
					result = (byte[]) TextByteUtil.HP(value);
				}
				else
				{
					result = (byte[]) TextByteUtil.BK(value, H);
				}
			}
			catch (CodedException)
			{
				throw new System.IO.IOException("Invalid encoding " + H + ".");
			}
			
			return result;
		}
		
		private void  RequireZip64(FHp entry)
		{
			if (!entry.r())
			{
				throw new System.IO.IOException("Expected to be writing Zip64 format archive.");
			}
			if (!useZip64)
			{
				throw new System.IO.IOException("Expected to be writing Zip64 format archive.");
			}
		}
		
		public void K(int b, int c)
		{
			// write Zip64 end of central directory record
			base.Q(0x06064b50);
			// record size as size of remaining bytes in the record
			w(44);
			// Version made by
			f(45);
			// Version needed to extract
			f(45); 
			// only single volume archive support now
			// number of this disk
			w((long) (0)); 
			// total number of entries on this disk
			w((long) (b)); 
			// total number of entries in the central directory
			w((long) (b)); 
			// size of the central directory
			w((long) (c)); 
			// start of the central direcotry 
			w((long) (t)); 
			// Write Zip64 end of central directory locator
			base.Q(0x07064b50);
			// number of the disk with the start of the zip64 end of directory record
			base.Q((int) (0));
			// start of the zip64 end directory record
			w(t + c);
			// total number of disk
			base.Q((int) (1));
		}
		
		/// <summary>
		/// Nothing happens once state.R is null, so finishing more than once is harmless.
		/// </summary>
		public override void  zY()
		{
			if (state.R == null)
			{
				return ;
			}
			
			if (state.F != null)
			{
				this.E();
			}
			
			byte[] archiveComment = this.EncodeString(state.w);
			
			int CENSIZE = 0;
			for (int i = 0; i < state.R.v(); i++)
			{
				FHp entry = (FHp) state.R.r(i);
				int sizefield = 0;
				
				// write central directory entry
				base.Q(0x2014b50);
				f(((FHp) entry).WZ()); // version made by
				// version needed to extract
				f(((FHp) entry).WZ());
				// general purpose bit flag
				f(GetFlags((FHp) entry));
				// compression method
				f((short) ((FHp) entry).m());
				// last modified time & last modified date
				base.Q((int) entry.rr());
				// crc-32
				base.Q((int) entry.g());
				// compressed size
				long compressedSize = ((FHp) entry).f();
				// Each field over the limit sets its 32-bit slot to -1 and adds 8 bytes to the
				// Zip64 extra field.
				if (compressedSize > ZipFormatConstants.a)
				{
					RequireZip64((FHp) entry);
					base.Q(-1);
					sizefield += 8;
				}
				else
				{
					base.Q((int) compressedSize);
				}
				// uncompressed size
				long size = ((FHp) entry).J();
				if (size > ZipFormatConstants.a)
				{
					RequireZip64((FHp) entry);
					base.Q(-1);
					sizefield += 8;
				}
				else
				{
					base.Q((int) size);
				}
				// relative offset of local header
				long headerOffset = ((FHp) entry).Wf();
				if (headerOffset > ZipFormatConstants.a)
				{
					RequireZip64((FHp) entry);
					sizefield += 8;
				}
				
				if (sizefield > 0)
				{
					// zip64 extra field header
					sizefield += 4;
				}
				// size of the "file name"
				byte[] name = this.EncodeString(entry.D());
				f(((byte[]) name).Length);
				// size of the "extra" area
				byte[] extra = entry.WS();
				f(((byte[]) extra).Length + sizefield);

				// size of the "comment" field
				byte[] comment = this.EncodeString(entry.WK());
				f(((byte[]) comment).Length);
				
				// disk number start
				f(0);
				// internal file attributes
				f((short) ((entry.WP())?1:0));
				
				// A name ending in "/" must have attribute bit 0x10 set.
				if (FRC.F<string, string>(entry.D(), "/", 422, 412) && (((FHp)entry).WQ() & 0x10) == 0)
				{
					// Directory entries must carry the directory attribute.
					throw new System.IO.IOException("Mismatch in directory attribute.");
				}
				
				// external file attributes
				base.Q(((FHp) entry).WQ());
				// relative offset of local header 
				if (headerOffset > ZipFormatConstants.a)
				{
					base.Q(-1);
				}
				else
				{
					base.Q((int) headerOffset);
				}
				
				A.YU(name, 0, ((byte[]) name).Length);
				
				if (sizefield > 0)
				{
					// write the Zip64 extended information extra field
					f(1);
					f(sizefield - 4); // extra data length
					
					// The Zip64 values are written in a fixed order: uncompressed size, compressed
					// size, then header offset.
					if (size > ZipFormatConstants.a)
					{
						w(size);
					}
					
					if (compressedSize > ZipFormatConstants.a)
					{
						w(compressedSize);
					}
					if (headerOffset > ZipFormatConstants.a)
					{
						w(headerOffset);
					}
				}
				
				A.YU(extra, 0, ((byte[]) extra).Length);
				A.YU((byte[]) comment, 0, ((byte[]) comment).Length);
				
				CENSIZE += 46 + ((byte[]) name).Length + sizefield + ((byte[]) extra).Length + ((byte[]) comment).Length;
			}

			if (useZip64)
			{
				this.K(state.R.v(), CENSIZE);
			}

			// Write Zip End of directory
			base.Q(0x06054b50);
			f(0);
			f(0);
			// From 65534 entries on, the 16-bit count is written as 0xFFFF.
			short entries = (short) ((state.R.v() >= 65534) ? (- 1) : state.R.v());
			// entries in this disk
			f((short) entries);
			// entries
			f((short) entries);
			// size of central directory
			base.Q((int) CENSIZE);
			int centralDirStartPos = (t > ZipFormatConstants.joc) ? (- 1) : (int) t;
			// Offset of central directory
			base.Q((int) centralDirStartPos);
			// Write Comment of the zipfile.
			f(((byte[]) archiveComment).Length);
			A.YU((byte[]) archiveComment, 0, ((byte[]) archiveComment).Length);
			// Write out any pending data.
			A.zq();
			// Clearing the list marks the stream as finished; K rejects any further entries.
			state.R = null;
		}

		public override void zk()
		{
			try
			{
				this.zY();
			}
			finally
			{
				A.zG();
			}
		}
	}
}

namespace kwo170n
{
	/// <summary>
	/// Public-facing zip output stream; every call is passed on to the FHC it creates.
	/// </summary>
	internal sealed class FHZ : StreamWrapperBase, FHQ
	{
		internal sealed class o
		{
			internal int e;
			internal Og K;
		}
		
		protected internal FHC e;
		public FHZ()
		{
			
		}
		public void zd(long offset)
		{
			e.N(offset);
		}
		/// <summary>
		/// Creates a new Zip output stream with the specified encoding.
		/// </summary>
		/// <param name="output">
		/// The output stream where the Zip archive will be written.
		/// </param> 
		/// <param name="settings">
		/// The settings of the archive.
		/// </param>
		/// <param name="encoding">
		/// The encoding of entry names and comments.
		/// </param>
		/// <param name="handler">
		/// The handler passed on to the underlying stream.
		/// </param>
		public FHZ(StreamWrapperBase output, Fva settings, string encoding, FRE handler)
		{
			e = new FHC(new Fpk(output, handler), settings, encoding);
		}
		/// <summary>
		/// Creates a new Zip output stream with the specified encoding.
		/// </summary>
		/// <param name="output">
		/// The output stream where the Zip archive will be written.
		/// </param> 
		/// <param name="encoding">
		/// The encoding of entry names and comments.
		/// </param>
		/// <param name="handler">
		/// The handler passed on to the underlying stream.
		/// </param>
		public FHZ(StreamWrapperBase output, string encoding, FRE handler)
		{
			e = new FHC(new Fpk(output, handler), encoding);
		}
		public void zn(bool enabled)
		{
			e.Q(enabled);
		}
		public void zp(int value)
		{
			e.T(value);
		}
		public void zq(bool value)
		{
			// Passes a flag to the underlying output, which some outputs ignore.
			e.A.zj(value);
		}
		/// <summary>
		/// Starts a new entry.
		/// </summary>
		/// <param name="entry">
		/// The entry to write.
		/// </param>
		public void zo(FHp entry)
		{
			e.K(entry);
		}
		/// <summary>
		/// Ends the current Zip stream entry.
		/// </summary>
		public void zn()
		{
			e.E();
		}
		public override void ck(byte[] buffer, int offset, int count)
		{
			e.Yt(buffer, offset, count);
		}
		/// <summary>
		/// Writes the next byte of uncompressed data to the current entry in the output stream.
		/// </summary>
		/// <param name="value">
		/// The byte to be written.
		/// </param>
		public override void jY(int value)
		{
			ck(new byte[]{(byte) value}, 0, 1);
		}
		/// <summary>
		/// Finishes writing the Contents of the Zip output Stream without Closing
		/// The underlying Stream.
		/// Use this if you wish to leave the backing stream Open.
		/// </summary>
		public void zo()
		{
			e.zY();
		}
		/// <summary>
		/// Writes the central directory if that is still pending, then closes the underlying output
		/// even if that step fails.
		/// </summary>
		public override void bF()
		{
			e.zk();
		}
		/// <summary>
		/// Sets the archive comment.
		/// </summary>
		/// <param name="comment">The comment.</param>
		public void zG(string comment)
		{
			e.w(comment);
		}
	}
}

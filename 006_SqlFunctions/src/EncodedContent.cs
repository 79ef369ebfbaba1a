namespace	SqlFunctions
{
	/// <summary>
	/// Holds encoded bytes and the length still open for an indefinite-length trailer.
	/// </summary>
	
	sealed class EncodedContent
	{
		internal byte[] Bytes;

		
		/// <summary>
		/// Bytes still to come from open indefinite-length end markers; 0 means the encoding is
		/// complete.
		/// </summary>
		internal int TrailerLength = 0;
	}
}

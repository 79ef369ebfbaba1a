namespace Asn1Codec
{
	internal partial class StreamAdapter
	{
		/// <summary>The length of the stream underneath (an upload's size for its percent done); IOException when it
		/// has none that can be known.</summary>
		public virtual long GetLength()
		{
			if (BaseStream == null || !BaseStream.CanSeek)
				throw new System.IO.IOException("The stream's length is not known.");
			return BaseStream.Length;
		}
	}
}

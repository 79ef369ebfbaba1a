using System.IO;

namespace Asn1Codec
{

	/// <summary>
	/// Reads a recorded trace file
	/// </summary>
	internal partial class TraceParser
	{
		// Input stream
		internal Stream baseStream = null;
		// Line reader over the input stream
		internal LineReader lineReader;
		// Whether the first connect is still to be read
		internal bool firstChunk = false;

		internal TraceParser(Stream input)
		{
			this.baseStream = input;
			this.lineReader = new LineReader(input);
		}
		/// <summary>
		/// Closes the underlying stream
		/// </summary>
		internal void CloseStream()
		{
			this.baseStream.Close();
		}

		/// <summary>
		/// Returns the value of the key from the name=value pairs, null if it is missing
		/// </summary>
		/// <param name="key"></param>
		/// <param name="pairs"></param>
		/// <returns></returns>
		internal static string FindHeaderValue(string key, string[] pairs)
		{
			// Appending '=' keeps e.g. "Method" from matching a pair starting "MethodX".
			key = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(key, "=", 378, 'Ń');
			foreach (string pair in pairs)
			{
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(pair, key, 28, 52))
				{
					// Returns the text after "key=", so a key that is a prefix of another needs
					// the '=' to match exactly.
					return SyncStatusTable.SubstringFrom<string>(pair, ValueHelper.MeasureStringLength<string>(key, 967, 978), 892, 881);
				}
			}
			return null;
		}
	}
}

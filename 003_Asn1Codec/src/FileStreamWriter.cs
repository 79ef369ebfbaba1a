/*
 * Opens a file for writing through chained constructors that fill in defaults, ending in one that
 * chooses append or create mode and wraps any failure in an IOException. Two static helpers look
 * up a MAC address and set dial option flags.
 */
namespace Asn1Codec
{
	using System;

	internal sealed class FileStreamWriter : StreamBase
	{
		internal FileStreamWriter(FileSource source) : this(source.Ag(), false)
		{
		}

		internal FileStreamWriter(FileSource source, bool append) : this(source.Ab(), append)
		{
		}

		internal FileStreamWriter(string path) : this(path, false)
		{
		}

		internal FileStreamWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
		{
		}

		internal FileStreamWriter(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				// Append keeps existing contents, otherwise Create starts the file anew; shorter
				// constructors pass FileShare.None.
				this.stream = FileSource.O(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				throw new System.IO.IOException(AttributeCodec.ExtractErrorMessage(ex, 902, 980), ex);
			}
		}

		internal static string FindMacAddress<T0, T1>(T1 first, T0 second, short reserved, char marker) where T0 : class where T1 : class
		{
			IComparable<string> comparable;
			try
			{
				// A non-string argument fails its cast here, is caught below, and yields null.
				comparable = nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetMacAddress((string)((object)first), (string)((object)second));
			}
			catch (Exception)
			{
				comparable = null;
			}
			return comparable as string;
		}

		internal static void SetDialOptions<T0>(T0 extensions, int options, char marker, int reserved) where T0 : nsoftware.Sys.Internal.Public.RASDIALEXTENSIONS
		{
			((nsoftware.Sys.Internal.Public.RASDIALEXTENSIONS)extensions).dwfOptions = options;
		}
	}
}

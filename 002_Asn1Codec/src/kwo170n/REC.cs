/*
 * Configures the REM extendable output for 256 bits with a 168-byte block.
 */
namespace kwo170n;

internal sealed class REC : REM
	{
public REC()
		{
			HashSizeValue = 256;
			gct = 168;
			R = 128;
		}

		/// <summary>
		/// Formats value with format, which must be a string at run time; key and check are
		/// ignored.
		/// </summary>
		internal static string q<T0>(ref long value, T0 format, int key, int check) where T0 : class
		{
			return value.ToString((string)(object)format);
		}
	}

/*
 * Configures the REM extendable output for 512 bits with a 136-byte block.
 */
namespace kwo170n;

internal sealed class REi : REM
	{
public REi()
		{
			HashSizeValue = 512;
			gct = 136;
			R = 256;
		}

		/// <summary>
		/// Loads an assembly by name, which must be a string at run time; key and check are
		/// ignored.
		/// </summary>
		internal static System.Reflection.Assembly Y<T0>(T0 assemblyName, char key, short check) where T0 : class
		{
			return System.Reflection.Assembly.Load((string)(object)assemblyName);
		}
	}

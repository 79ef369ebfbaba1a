using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;

namespace Ciphers
{
	internal sealed partial class EcKeySpec
	{
        /// <summary>
        /// Uses the string != operator, which compares contents rather than references.
        /// </summary>
        internal static bool IsNotEqual<T0, T1>(T0 first_, T1 second_, int salt_, int seed_) where T0 : class where T1 : class {
            return (string)(object)first_ != (string)(object)second_;
        }
	}
}

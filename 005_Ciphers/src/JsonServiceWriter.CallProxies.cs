using MelmeTro;
using System.Web;

namespace Ciphers
{
	internal sealed partial class JsonServiceWriter
	{
        internal static bool IsUpperCaseRule(char c, int key1, int key2)
        {
            return char.IsUpper(c);
        }
	}
}

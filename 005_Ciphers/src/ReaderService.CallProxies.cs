using MelmeTro;
using System.ComponentModel.Design;
using System.IO;
using System.Resources;
using System.Web.SessionState;

namespace Ciphers
{
	internal sealed partial class ReaderService
	{
    internal static string ReadToEnd<T0>(T0 reader, int key1, int key2) where T0 : System.IO.TextReader
    {
        return reader.ReadToEnd();
    }
	}
}

/*
 * Declares a public single handler that takes an int code and a data string.
 */
using MelmeTro;

namespace Asn1Codec
{
    public interface IScriptHandler
   {
     void HandleMessage(int code, string data);
    }
}

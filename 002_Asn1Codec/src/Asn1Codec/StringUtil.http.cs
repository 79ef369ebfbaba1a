using MelmeTro;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>The integer value of an input (timeout, proxy and firewall ports); another value is an error of the component's code ("http:input").</summary>
        internal static int e(MIRORELContext context, string name, string component)
        {
            string value = context.GetInput(name);
            int number;
            if (!int.TryParse(value, out number))
            {
                throw new MIRORELException(component + ":input", "The input " + name + " must be a whole number: " + value + ".");
            }
            return number;
        }
    }
}

/*
 * Exception for a mirorel:break, carrying a fixed code and message plus the element's file
 * location.
 */
namespace SqlFunctions
{
    internal sealed class BreakOutsideLoopException : LocatedMirorelException
    {
        public BreakOutsideLoopException(XmlElementNode element) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", element)
        {
        }
    }
}

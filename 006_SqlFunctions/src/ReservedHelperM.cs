/*
 * Declares an internal class with nothing but an empty public constructor.
 */
namespace SqlFunctions
{
    internal class ReservedHelperM
    {
        public ReservedHelperM()
        {
        }
    }
}

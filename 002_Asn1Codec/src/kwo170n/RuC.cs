/*
 * Constructs a RuQ in mode 3 and passes both arguments through unchanged.
 */
namespace kwo170n
{
    internal sealed class RuC : RuQ
    {
        public RuC(object ab, object ac) : base(ab, ac, 3)
        {
        }
    }
}

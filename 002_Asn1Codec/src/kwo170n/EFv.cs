/*
 * EFS subclass whose constructors run the EFS setup and parsing, then set w to INSERT again. The
 * nested adj holds three nkH fields.
 */
namespace kwo170n
{
    public class EFv : EFS
    {
        public EFv(njv context)
        : base(context)
        {
            w = "INSERT";
        }

        public EFv(EgS parser, njv context)
        : base(parser, context)
        {
            w = "INSERT";
        }

        internal sealed class adj
        {
            internal nkH x;
            internal nkH y;
            internal nkH k;

            internal adj()
            {
            }
        }
    }
}

/*
 * A subtype of EjC that adds nothing; each constructor passes its arguments straight to the base.
 */
namespace kwo170n
{
    internal class Eji: EjC
    {
        public Eji(int code): base(code) { }
        public Eji(int code, string message): base(code, message) { }
        public Eji(string message): base(message) { }
    }
}

/*
 * An EjC subtype whose constructors pass code and message unchanged to the base.
 */
namespace kwo170n
{
    internal class Eju: EjC
    {
        /// <summary>
        /// With no arguments, code 0 is passed to the base.
        /// </summary>
        public Eju(): base(0) { }
        public Eju(int code): base(code) { }
        public Eju(int code, string message) : base(code, message) { }
        public Eju(string message): base(message) { }
    }
}

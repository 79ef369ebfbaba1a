/*
 * Wraps a single EMS created in the constructor. Gl, Gx and f all forward to that same instance,
 * so every call acts on one shared object.
 */
namespace kwo170n
{
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EMQ
    {
        private EMS target = null;
        public EMQ()
        {
            this.target = new EMS();
        }

        public void Gl(int value)
        {
            this.target.P(value);
        }

        public ECw f()
        {
            return this.target.f();
        }

        public void Gx(string value)
        {
            this.target.u(value);
        }
    }
}

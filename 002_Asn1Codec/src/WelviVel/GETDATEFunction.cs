/*
 * Returns whatever a new CurDateFunction evaluates to for the same arguments, creating that
 * function on every call.
 */
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class GETDATEFunction : NativeFunction
    {
        public GETDATEFunction() : base("GETDATE", 6, 0, 0)
        { }

        public override object Evaluate(object[] args)
        {
            Validate(args);
            NativeFunction half = new CurDateFunction();
            return ((CurDateFunction)half).Evaluate(args);
        }
    }
}

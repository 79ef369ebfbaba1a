/*
 * Returns the result of a new CurTimestampFunction evaluated with the same arguments after this
 * function's own Validate call.
 */
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class GETUTCDATEFunction : NativeFunction
    {
        public GETUTCDATEFunction() : base("GETUTCDATE", 6, 0, 0)
        { }

        public override object Evaluate(object[] args)
        {
            Validate(args);
            object function = new CurTimestampFunction();
            return ((CurTimestampFunction)function).Evaluate(args);
        }
    }
}

/*
 * Decides whether two StatementTable values match: a null on either side counts as a match;
 * otherwise StringTools.Fb is tried on one side's f() against the other's N(), both ways.
 */
namespace kwo170n
{
    internal sealed class FieldComparer : Edi
    {
        public bool cY(StatementTable source, StatementTable target)
        {
            bool forward, backward, same;
            if (source == null || target == null) same = true;
            else
            {
                forward = (StringTools.Fb(source.f(), target.N()));
                backward = (StringTools.Fb(target.f(), source.N()));
                same = forward || backward;
            }
            return same;
        }
    }
}

/*
 * Decides whether two ERj columns match: their no() tables must first pass FieldComparer.cY, then
 * StringTools.Fb must hold between one column's f() and the other's P(), in either direction.
 */
namespace kwo170n
{
    internal sealed class ColumnComparer : EdC
    {
        public bool cR(ERj source, ERj target)
        {
            var fieldComparer = new FieldComparer();
            bool forward, backward, same;
            if (!fieldComparer.cY(source.no(), target.no())) same = false;
            else
            {
                forward = (StringTools.Fb(source.f(), target.P()));
                backward = (StringTools.Fb(target.f(), source.P()));
                same = forward || backward;
            }
            return same;
        }
    }
}

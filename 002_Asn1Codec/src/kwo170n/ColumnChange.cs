/*
 * Records how one source column differs from its cached counterpart as a set of bits. The three
 * change flags are distinct bits that are OR-ed together, and Has is true when any bit of its
 * argument is set.
 */
using System;

namespace kwo170n
{
    internal sealed class ColumnChange : object
    {
        public const int None = 0;
        public const int SizeChanged = 1;
        public const int TypeChanged = 2;
        public const int NameChanged = 4;
        public ColumnDescription Source;
        public ColumnDescription Cached;
        public int Flags;
        public ColumnChange(ColumnDescription source, ColumnDescription cached, int flags)
        {
            Source = source;
            Cached = cached;
            Flags = flags;
        }
        public bool Has(int flag)
        {
            bool result = (Flags & flag) > 0;
            return result;
        }
    }
}

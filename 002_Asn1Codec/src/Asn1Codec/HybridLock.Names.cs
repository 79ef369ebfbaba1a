namespace Asn1Codec
{
    public partial class HybridLock
    {
        // The names the scripted data access calls around reading a table's schema script (o, r)
        // and around writing one (l, Q).
        internal void o() { AcquireReadLock(); }
        internal void r() { ReleaseReadLock(); }
        internal void l() { AcquireWriteLock(); }
        internal void Q() { ReleaseWriteLock(); }
    }
}

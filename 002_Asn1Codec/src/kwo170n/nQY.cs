/*
 * Keeps a process-wide registry of nQa entries keyed by their string id R, with one entry per
 * owner object. C registers an entry or reuses an existing one. Q returns copies filtered by user
 * and id, and P, N and i read or change an entry's K flag and o counter by id. Every public method
 * except J takes the lock on the registry. Lookups go through Find, which takes the lock again;
 * the lock is reentrant, so the nesting is allowed.
 */
using System.Collections;

namespace kwo170n
{
  internal class nQY
  {
    private static nn<string, nQa> registry = new nn<string, nQa>();

    public static string C(nLX md, EHa kg)
    {
      lock ((object) nQY.registry)
      {
        // J matches the owner by reference, so a second call with the same owner returns the
        // existing id instead of adding a duplicate.
        nQa entry = nQY.J((nLO) md);
        if (entry == null)
        {
          entry = new nQa(md, kg);
          nQY.registry.t(entry.R, entry);
        }
        return entry.R;
      }
    }

    public static nQa[] Q(string user, string id)
    {
      lock ((object) nQY.registry)
      {
        object local1 = (object) new ng<nQa>();
        if (!StringTools.jd(id))
        {
          nQa entry = nQY.Find(id);
          // Entries are returned as P() copies, so changing K or o on a result leaves the
          // registered entry untouched.
          if (entry != null && (user == null || StringTools.Fb(entry.v, user)))
            ((ng<nQa>) local1).Add(entry.P());
        }
        else
        {
          object local2 = nQY.registry.c();
          while (((a) local2).l())
          {
            nQa entry = nQY.registry.e((string) ((a) local2).A());
            // An entry is skipped when a user is given and differs from entry.v, or when an id is
            // given and differs from R.
            if (user != null && !StringTools.Fb(user, entry.v) || !StringTools.jd(id) && !StringTools.Fb(id, entry.R))
              continue;
            ((ng<nQa>) local1).Add(entry.P());
          }
        }
        object local3 = (object) ((ng<nQa>) local1).m();
        return (nQa[]) local3;
      }
    }

    public static bool P(string id)
    {
      if (id != null)
      {
        lock ((object) nQY.registry)
        {
          object obj = (object) nQY.Find(id);
          if (obj is nQa)
            return (obj as nQa).K;
        }
      }
      return false;
    }

    public static void N(string id, bool flag)
    {
      if (id == null)
        return;
      lock ((object) nQY.registry)
      {
        object local = (object) nQY.Find(id);
        if (!(local is nQa))
          return;
        (local as nQa).K = flag;
      }
    }

    public static void i(string id, long amount)
    {
      if (id == null)
        return;
      lock ((object) nQY.registry)
      {
        object local = (object) nQY.Find(id);
        if (!(local is nQa))
          return;
        (local as nQa).o += amount;
      }
    }

    public static void y(string id)
    {
      lock ((object) nQY.registry)
      {
        if (!OrdinalKeyList.b<object, Hashtable>((nn<string, nQa>) nQY.registry, id, 474, 'Ǟ'))
          return;
        nQY.registry.K(id);
      }
    }

    public static nQa J(nLO owner)
    {
      // J takes no lock itself; C calls it while holding the registry lock.
      object local = nQY.registry.c();
      while (((a) local).l())
      {
        nQa entry = nQY.registry.e((string) ((a) local).A());
        if ((object) owner == (object) entry.y())
          return entry;
      }
      return (nQa) null;
    }

    private static nQa Find(string id)
    {
      lock ((object) nQY.registry)
      {
        object local;
        if (!OrdinalKeyList.b<object, Hashtable>((nn<string, nQa>) nQY.registry, id, 97, 'e'))
          local = (object) null;
        else
          local = nQY.registry.e(id);
        return (nQa) local;
      }
    }
  }
}

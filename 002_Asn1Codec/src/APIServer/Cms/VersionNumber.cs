using kwo170n;
using System.Collections;
using System.Threading;

namespace APIServer.Cms
{
    internal sealed class VersionNumber : IntegerElement
    {
        public VersionNumber()
        {
        }

        internal static bool MonitorWait<TTarget>(TTarget target, int timeout, char checkA, char checkB)
        {
            bool signalled = false;
            if ((checkB ^ checkA) - 91 == 0)
            {
                signalled = Monitor.Wait(target, timeout);
            }
            return signalled;
        }

        internal static object GetSortedListValue<TKey, TList>(TList list, TKey key, char checkA, short checkB) where TList : SortedList
        {
            object value = null;
            if ((checkB ^ checkA) - 37 == 0)
            {
                value = list[key];
            }
            return value;
        }

        internal sealed class Scope
        {
            internal Scope()
            {
            }
        }
    }
}

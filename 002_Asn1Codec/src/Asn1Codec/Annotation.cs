/*
 * Holds a label plus a type and value pair, with the pair kept in a nested NameValuePair field and
 * the label in its own field. Clone makes a shallow member-wise copy, so the copy shares the same
 * string references. A static helper signals threads waiting on a monitor, choosing between waking
 * one or all of them from a computed selector.
 */
using System;
using System.Threading;

namespace Asn1Codec
{
    internal sealed partial class Annotation : KeyBase
    {
        private string label;

        public Annotation()
        {
        }

        public Annotation(string first, string label, string second)
        {
            this.values.Type = first;
            this.label = label;
            this.values.Value = second;
        }

        public string GetLabel()
        {
            return this.label;
        }

        public string GetFirstValue()
        {
            return this.values.Type;
        }

        public string GetSecondValue()
        {
            return this.values.Value;
        }

        private RdnSequence.NameValuePair values;

        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        internal static void PulseWaiters<T0>(T0 target, int key, char salt)
        {
            // A selector of 0 wakes every waiting thread, 1 wakes a single one, and any other
            // value returns without signalling; Monitor.Pulse and PulseAll throw
            // SynchronizationLockException unless the caller holds the lock on target.
            int selector = (key ^ salt) - 90;
            if (selector == 0)
            {
                Monitor.PulseAll((object)target);
            }
            else if (selector == 1)
            {
                Monitor.Pulse((object)target);
            }
        }

    }
}

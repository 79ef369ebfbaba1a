/*
 * Holds one property as a namespace, name, integer status, value, tag and detail, with a getter
 * and a setter for each part. The three shorter constructors chain into the six-argument one,
 * which fills unset parts with empty strings, status 0 and the namespace "DAV:". Clone builds a
 * fresh data record so that copies do not share one.
 */
using System;
using System.Threading;

namespace kwo170n
{
    internal sealed class DavProperty : RdE
    {
        private const string DefaultNamespace = "DAV:";

        /// <summary>
        /// Chains to the full constructor, so a default property has namespace "DAV:", an empty
        /// name, value, detail and tag, and status 0.
        /// </summary>
        public DavProperty() : this("DAV:", "", 0, "", "", "") { }

        public DavProperty(string name) : this("DAV:", name, 0, "", "", "") { }

        public DavProperty(string nameSpace, string name) : this(nameSpace, name, 0, "", "", "") { }

        /// <summary>
        /// Each instance gets its own record from this initializer, which runs before the full
        /// constructor body writes into it.
        /// </summary>
        private niC.adb data = new niC.adb();

        /// <summary>
        /// Name, namespace, status, value and tag live in the data record, while the detail
        /// text goes to the inherited E member.
        /// </summary>
        public DavProperty(string nameSpace, string name, int status, string value, string detail, string tag)
            {
            data.C = nameSpace;
            data.i = name;
            data.l = status;
            data.j = value;
            E = detail;
            data.k = tag;

        }

        public string GetTag()
        {
            string result;
            result = data.k;
            return result;
        }

        public string GetName()
        {
            string result;
            result = Convert.ToString(data.i);
            return result;
        }

        public string GetNamespace()
        {
            string result;
            result = data.C;
            return result;
        }

        public int GetStatus()
        {
            int result;
            result = data.l;
            return result;
        }

        public string GetValue()
        {
            string result;
            result = data.j;
            return result;
        }

        public string GetDetail()
        {
            string result;
            result = Convert.ToString(E);
            return result;
        }


        public void SetTag(string value)
        {
            data.k = Convert.ToString(value);
        }

        public void SetName(string value)
        {
            data.i = Convert.ToString(value);
        }


        public void SetNamespace(string value)
        {
            data.C = value;
        }

        /// <summary>
        /// No range check: any int is stored and is returned by GetStatus unchanged.
        /// </summary>
        public void SetStatus(int value)
        {
            data.l = value;
        }

        public void SetValue(string value)
        {
            data.j = Convert.ToString(value);
        }


        public void SetDetail(string value)
        {
            E = value;
        }


        /// <summary>
        /// The clone gets its own copy of the data record, so a setter on one is not seen by the
        /// other.
        /// </summary>
        public override object Clone()
        {
            // MemberwiseClone copies the fields shallowly, so at this point the copy still points
            // at this instance's data record.
            object result;
            result = base.MemberwiseClone();
            DavProperty copy = (DavProperty)result;
            // Without this line, both objects would write into one record; the five strings and
            // the int are then copied over, and because strings are immutable, sharing them is
            // harmless.
            copy.data = new niC.adb();
            copy.data.C = data.C;
            copy.data.i = data.i;
            copy.data.l = data.l;
            copy.data.j = data.j;
            copy.data.k = data.k;
            // result and copy are the same object, so returning result hands back the adjusted
            // clone.
            return result;
        }

        /// <summary>
        /// Plain holder that pairs a Mutex with an Owned flag and has no logic of its own.
        /// </summary>
        internal sealed class MutexState
        {
            internal Mutex Mutex;
            internal bool Owned;

            internal MutexState()
            {
            }
        }

        /// <summary>
        /// Plain holder that groups an FFR owner with a source and a target GrowableByteBuffer.
        /// </summary>
        internal sealed class LinkState
        {
            internal FFR Owner;
            internal GrowableByteBuffer Source;
            internal GrowableByteBuffer Target;

            internal LinkState()
            {
            }
        }
    }
}

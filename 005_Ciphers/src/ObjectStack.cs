/*
 * Implements a last-in, first-out stack of objects on a list kept inside a holder, with the end of
 * the list as the top. Pop and Peek throw a CodecException with a fixed error code on an empty
 * stack. PeekAt reads by depth from the top without that check. Two plain field containers and a
 * key-gated radix conversion helper are nested alongside.
 */
using System;
using System.Collections;

namespace Ciphers
{
    internal sealed partial class ObjectStack
    {
        public const int EmptyStackErrorCode = 3501;

        private Sha384Hash.Holder holder = new Sha384Hash.Holder();

        public void Push(object e)
        {
            FinallyElement.AppendItem<object, ArrayList>(holder.Context, e, 508, 'ƹ');
        }

        public object Pop()
        {
            if (IsEmpty())
            {
                throw new CodecException(ObjectStack.EmptyStackErrorCode, "Stack is empty.");
            }
            // Reads the top element before removing it. Both indexes use Count() - 1 taken while
            // the element is still present.
            object obj2 = holder.Context.Get(Count() - 1);
            holder.Context.RemoveAtIndex(Count() - 1);
            return obj2;
        }

        public object Peek()
        {
            if (IsEmpty())
            {
                throw new CodecException(ObjectStack.EmptyStackErrorCode, "Stack is empty.");
            }
            object obj2 = holder.Context.Get(Count() - 1);
            return obj2;
        }

        public int Count()
        {
            int result = holder.Context.GetCount();
            return result;
        }

        public bool IsEmpty()
        {
            bool result = Count() == 0;
            return result;
        }

        public void Clear()
        {
            ArrayListHelper.f<ArrayList>(holder.Context, 518, 525);
        }

        public object PeekAt(int e)
        {
            // Depth zero is the top. With three items, PeekAt(1) reads index 3 - 1 - 1 = 1. No
            // empty or range check is made here.
            object result = holder.Context.Get(this.Count() - e - 1);
            return result;
        }

        public ObjectStack()
        {
            // Push, Pop, Peek, Count, Clear and PeekAt all read holder.Context, so this list must
            // be assigned before any of them runs.
            holder.Context = new ObjectList();
        }


        internal static string ToRadixString(long value, int radix, int key1, char key2)
        {
            // Converts only when the keys XOR to the expected constant, and returns null
            // otherwise.
            if ((key2 ^ key1) - 78 == 0)
            {
                return Convert.ToString(value, radix);
            }
            return null;
        }

        internal sealed class Descriptor
        {
            internal string Title;

            internal string Label;

            internal string[] Tags;

            internal Descriptor()
            {
            }
        }

        internal sealed class ConnectionState2
        {
            internal bool IsOpen;

            internal bool IsSecure;

            internal bool IsReady;

            internal bool IsClosed;

            internal int FirstIndex;

            internal int SecondIndex;

            internal int ThirdIndex;

            internal int FourthIndex;

            internal string HostName;

            internal string UserName;

            internal byte[] Token;

            internal object State;

            internal nsoftware.Sys.Internal.Public.SecHandle Handle;

            internal IConnectionEvents Session;

            internal ConnectionState2()
            {
            }
        }
    }
}

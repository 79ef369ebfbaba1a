/*
 * Extends ArrayList with short-named helpers for size, resizing, last-element access, emptiness,
 * indexed reads and removal. The mutators are virtual, so Rdw can override them to make matching
 * calls on an XML node. Clone and ToString are overridden so that copies stay ObjectVector and
 * printing gives a bracketed, comma-separated list.
 */
using Eii = nsoftware.Sys.Internal.Public.SecHandle;
using System;
using System.Collections;
using System.Text;

namespace kwo170n
{
    /// <summary>
    /// An ArrayList with some additional methods.
    /// </summary>
    internal class ObjectVector : ArrayList 
    {
        public ObjectVector() : base() {}
        public ObjectVector(ICollection content) : base(content) {}
        public ObjectVector(int initialCapacity) : base(initialCapacity) {}

        internal int v() {
            return Count;
        }

        internal void P(int b) {
            // Sets the count to exactly b. With 5 elements, P(3) removes the last two and P(7)
            // appends two nulls.
            if (b < v()) {
                RemoveRange(b, v() - b);
            } else {
                while (b > Count) {
                    Add(null);
                }
            }
        }

        internal virtual void Yo(object obj, int index) {
            RowTransformEventArgs.y<object, ArrayList>(this, index, obj, 'R', '%');
        }
        
        internal virtual void u(object x) {
            Add(x);
        }
        
        internal virtual void L(ICollection csr) {
            base.AddRange(csr);
        }

        internal virtual void Yq(int index, object value) {
            Yo(value, index);
        }
        
        internal virtual void f(Object x, int idx) {
            Insert(idx, x);
        }
        
        // Returns the latest element.
        //
        internal Object g() {
            // Throws a plain Exception when the vector is empty instead of returning null.
            if (v() == 0) {
                throw new Exception();
            }
            return base[v()-1];
        }
        
        // Tells if empty
        //
        internal bool S() {
            if (v() == 0) {
                return true;
            }
            return false;
        }
        
        internal Object i(int idx) {
            return base[idx];
        }

        internal Object r(int i) {
            return base[i];
        }

        internal virtual bool jx(object a) 
        {
            // Removes only the first element equal to a and reports whether one was found.
            int i = IndexOf(a);
            bool found = i != -1;
            if (found == true) 
            {
                RemoveAt(IndexOf(a));
            }
            return found;
        }

        internal virtual void je(int idx) {
            RemoveAt(idx);
        }

		// Lists the elements, separated by commas, between brackets.
		//
		public override String ToString() {
			StringBuilder os = new StringBuilder();
			os.Append('[');
			for (int i=0; i<Count; i++) {
				if (i>0) {
					os.Append(", ");
				}
				// Each element must be non-null here, since its ToString is called directly.
				os.Append(this[i].ToString());
			}
			os.Append(']');

			return os.ToString();
		}

        // Overridden to return an ObjectVector instead of an ArrayList.
        //
        public override object Clone() {
            // Copies the element references into a new ObjectVector, so the elements themselves
            // are shared with the original.
            return new ObjectVector(this);
        }

        internal sealed class h {
            internal h() {
            }
			internal String H;
			internal Eii F;
			internal bool g;
			internal nint u;
        }
    }
}

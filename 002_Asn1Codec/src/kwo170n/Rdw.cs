/*
 * An ObjectVector of AtomFeedEntry objects tied to one RaF node, i. Each mutating override first
 * makes a matching call on i, passing the entry's f() value or a position, and then changes the
 * list. X changes the list alone. List positions map to child positions through FirstEntryIndex.
 */
namespace kwo170n
{
    // The collection is always in sync with the Atom.
    //
    internal sealed class Rdw : ObjectVector, System.ICloneable 
    {
        internal RaF i;

        internal Rdw(RaF pdata) {
            this.i = pdata;
        }

		// Returns the position of the first entry element, or 0 if there is none.
		//
		private int FirstEntryIndex() {
			// With children title, id, entry, entry, the result is 2, so list index 1 maps to
			// child 3. With no entry child, the offset is 0.
			int i=0;
			int xn = this.i.T();
			for (; i<xn; i++) {
				if (StringEqualsProxy.Q<string, string>(this.i.FG(i).J(), "entry", 980, 1006)) {
					break;
				}
			}
			if (i == xn) {
				i = 0;
			}
			return i;
		}

        public void v(RaF  pdata) 
        {
            this.i = pdata;
        }

        internal override void Yq(int pos, object val) {
			int num = FirstEntryIndex();
            this.i.w(((AtomFeedEntry)val).f(), num+pos);
            base.Yq(pos, val);
        }
        
        public override int Add(object obj) {
            this.i.E(((AtomFeedEntry)obj).f());
            return base.Add(obj);
        }

        public void X(object val) {
            base.Add(val);
        }
        
        public override void Clear() {
            while (this.i.FJ("entry") != null) {
                this.i.FR("entry");
            }
            base.Clear();
        }

        internal override bool jx(object a) {
            this.i.FF(((AtomFeedEntry)a).f());
            return base.jx(a);
        }

        internal override void je(int idx) {
            int pos = FirstEntryIndex();
            this.i.Fh(pos + idx);
            base.je(idx);
        }

        internal override void Yo(object obj, int index) {
            int num = FirstEntryIndex();
            this.i.w(((AtomFeedEntry)obj).f(), num+index);
            base.Yo(obj, index);
        }
    }
}

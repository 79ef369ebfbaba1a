/*
 * Base for visitable nodes that keep a fixed parent link and route Accept to the subclass's
 * OnAccept. A null visitor makes Accept do nothing.
 */
using System;

namespace execmodel {
    public abstract class Element<P> : IElement<P> {
        private IElement<P> S;

        protected abstract void OnAccept<R>(IVisitor<R, P> visitor);

        public Element(IElement<P> parent) {
            S = parent;
        }

        public void Accept<R>(IVisitor<R, P> visitor) {
            try {
                if (visitor != null) {
                    OnAccept(visitor);
                }
            } catch (Exception e) {
                throw e;
            }
        }

        public IElement<P> Parent() {
            return S;
        }
    }
}

/*
 * Turns a text of sync blocks into nBw objects by acting as the handler of a vY parser. x receives
 * element starts, lk receives text and l receives element ends. A state code moves from Idle to
 * Sync, then to Before or After, then to Column once a table element opens. The first error found
 * is kept in state.f, later start and end callbacks then do nothing, and v throws it after
 * parsing.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace WelviVel
{
    internal class nBj : vM
    {
        private const int Idle = 0;
        private const int Before = 1;
        private const int After = 2;
        private const int Column = 3;
        private const int Sync = 4;
        private const string IsUpsertAttribute = "isupsert";
        private vY parser;
        private string action;
        private string currentColumn;
        private Zv.Q state = new Zv.Q();

        public nBj(string action)
        {
            this.action = null;
            currentColumn = "";
            state.P = "";
            state.W = new ng<nBw>();
            state.h = null;
            parser = new vY(this, new object());
            parser.fa();
            parser.Q("CacheContent=false");
            state.t = Idle;
            this.action = action;
        }

        /// <summary>
        /// Parses the action text given to the constructor, then throws the first recorded error or
        /// returns the blocks in document order.
        /// </summary>
        public nBw[] v()
        {
            parser.aa(action);
            if (state.f != null)
            {
                throw state.f;
            }
            return state.W.p(typeof(nBw)) as nBw[];
        }

        public void lk(string endName)
        {
            if (state.t == Column)
            {
                // Text is kept only in Column state, and each call replaces state.P rather than
                // appending to it.
                state.P = StringTools.jg(endName);
            }
        }

        public void lt(string value)
        {

        }

        public void l(string ns, string name, string xsdType, bool nilValue)
        {
            if (state.f != null)
                return;
            var nameOnly = StripPrefix(name);
            // Closing the current column element stores the collected text under that column's
            // name.
            if (state.t == Column && Ek.p(nameOnly, currentColumn))
            {
                if (state.D != null)
                    state.D.Add(new nBY(currentColumn, state.P));
            }
            else if (Ek.p(nameOnly, "after"))
            {
                // Closing after clears the block's current change, so the next before or after
                // opens a new one; closing before keeps it, so a following after fills the same
                // change.
                if (state.h != null)
                    state.h.h = null;
                state.t = After;
            }
            else if (Ek.p(nameOnly, "before"))
            {
                state.t = Before;
            }
            else if (Ek.p(nameOnly, "sync"))
            {
                state.h = null;
                state.D = null;
                state.t = Idle;
            }
        }

        public void lU(string endName)
        {

        }

        public void R(int index, string name)
        {

        }

        public void Y(string tableName, string[] columnNames)
        {

        }

        public void lW(string value)
        {

        }

        public void lp(string value)
        {

        }

        public void ln(string value)
        {

        }

        public void k(string name, string xsdType)
        {

        }

        public void x(string ns, string name, string xsdType, bool nilValue)
        {
            if (state.f != null)
                return;
            var nameOnly = StripPrefix(name);
            if (Ek.p(nameOnly, "after"))
            {
                // An after that follows a before reuses that change, so the pair becomes one
                // update; a lone after gets a new change.
                if (state.h.h == null)
                {
                    state.h.h = state.h.u();
                }
                state.t = After;
                // The isupsert attribute turns the change into an upsert; if reading an attribute
                // throws, it is ignored and the scan goes on.
                if (!state.h.h.e)
                {
                    for (var i = 0; i < parser.g(); i++)
                    {
                        try
                        {
                            if (StringTools.Fb(parser.Q(i), IsUpsertAttribute) && StringTools.FV(StringTools.jg(parser.O(i)), false))
                            {
                                state.h.h.e = true;
                                break;
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
            else if (Ek.p(nameOnly, "before"))
            {
                // Before always opens a new change, so it must come first in a before/after pair.
                state.h.h = state.h.u();
                state.t = Before;
            }
            else if (Ek.p(nameOnly, "sync"))
            {
                state.h = new nBw();
                state.W.Add(state.h);
                state.t = Sync;
            }
            else if (state.t == After || state.t == Before)
            {
                // Any other element under before or after names the table; without a current
                // change an error is recorded and this element is skipped.
                if (state.h.h == null)
                {
                    state.f = new System.Exception(SystemCertificateStore.B(new object[] { "The <before> and <after> blocks must be contained in <sync> blocks. More than one set of " +
                        "<before> and <after> blocks must appear in pairs. Error Position: (", parser.Hp, ",", parser.fl(), ")." }, 'ƶ', 402));
                    return;
                }
                nBa a = state.h.h;
                var oldName = a.n;
                // The first table element names the change; a later one with a different name
                // records an error, but its attributes are still read.
                if (aR.h<string>(oldName, 'ʯ', 'ˊ') == 0)
                {
                    a.n = nameOnly;
                }
                else if (!Ek.p(oldName, nameOnly))
                {
                    state.f = new System.Exception(SystemCertificateStore.B(new object[] { "The table name does not match. Expected: [", oldName, "]. Error Position: (", parser.Hp, ",", parser.fl(), ")." }, 'ř', 381));
                }
                // Attributes on the table element become columns directly, in the after or before
                // list of the enclosing block.
                state.D = state.t == After ? a.S : a.R;
                for (var i = 0; i < parser.g(); i++)
                {
                    state.D.Add(new nBY(parser.Q(i), StringTools.jg(parser.O(i))));
                }
                state.t = Column;
            }
            else if (state.t == Column)
            {
                currentColumn = nameOnly;
                state.P = "";
            }
            else
            {
                // Unknown elements are ignored at the top level but recorded as an error inside a
                // sync block.
                if (state.t != Idle)
                {
                    state.f = new System.Exception(string.Concat("Unexpected element encountered: [", name, "]"));
                }
            }
        }

        public void t(string prefix, string uri)
        {

        }

        /// <summary>
        /// Drops a namespace prefix: when a ':' is found only the text after it is kept, so x:after
        /// compares as after.
        /// </summary>
        private static string StripPrefix(string name)
        {
            var idx = StringIndexOfProxy.V<string>(name, ':', 'Ɋ', 519);
            if (idx > -1)
            {
                return Ek.n(name, idx + 1);
            }
            return name;
        }
    }
}

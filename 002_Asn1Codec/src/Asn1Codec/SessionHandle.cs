/*
 * SessionHandle passes its three constructors straight to SessionBase2. It also adds a generic
 * helper that either disposes a component or leaves it alone, based on a state picked from two
 * integer inputs, and a nested holder for a StringBuilder.
 */
using System.ComponentModel;
using System.Text;
using MelmeTro.help.odata;

namespace Asn1Codec {
    public class SessionHandle : SessionBase2 {
        public SessionHandle(int value) : base(value) {
        }

        public SessionHandle(int value, string text) : base(value, text) {
        }

        public SessionHandle(string text) : base(text) {
        }

        internal static void DisposeComponent<T>(T component, int key, int salt) where T : MarshalByValueComponent {
            byte[] table = CalviLia_p_Tables_rst.d;
            int[] lookup = TextRecord.IntLookup;
            int state;
            // The branch depends only on whether key XOR salt equals 21, and each branch reads its
            // starting state from a different shared table.
            if ((key ^ salt) - 21 == 0) {
                state = lookup[114] - 26446;
            } else {
                state = table[37] - 5;
            }
            while (true) {
                // Every listed case returns, so the loop ends on its first pass whenever the state
                // matches one of them.
                switch (state) {
                    case 0:
                    case 4:
                    case 7:
                        component.Dispose();
                        return;
                    case 1:
                    case 2:
                    case 3:
                    case 5:
                        return;
                }
            }
        }

        internal sealed class TextSink {
            internal StringBuilder Output;

            internal TextSink() {
            }
        }
    }
}

/*
 * Implements IODataEvents with empty virtual handlers, so a subclass overrides only the events it
 * needs and the rest are ignored. Two static helpers set a control's AutoSize and join strings
 * with a separator.
 */
using System.Windows.Forms;

namespace kwo170n
{
    internal abstract class FaM : IODataEvents
    {
        /// <summary>
        /// Each handler does nothing by default, so an event without an override is silently
        /// dropped.
        /// </summary>
        public virtual void de(int b, string c) { }

        public virtual void dc(int b, string c) { }

        public virtual void llA(int b) { }

        public virtual void lll(string b) { }

        public virtual void eq(string b, string c, string e, string f) { }

        public virtual void dI(int b, string c) { }

        public virtual void dR(string b, string c) { }

        public virtual void kW(int b, string c, string e) { }

        public virtual void kp(string b, string c, bool e) { }

        public virtual void lY(string b, string c, string e, string f, string h, bool j) { }

        public virtual void xW(byte[] b, string c, string e, string f, bool[] h) { }

        public virtual void llx(string b) { }

        public virtual void lle(int b) { }

        public virtual void kn(string b, int c, string e) { }

        public virtual void eG(int b, long c, int e, byte[] f) { }

        internal static void R<TControl>(TControl control, bool autoSize, int keyA, int keyB)
            where TControl : Control
        {
            control.AutoSize = autoSize;
        }

        internal static string v<TSeparator>(TSeparator separator, string[] values, int keyA, char keyB)
            where TSeparator : class
        {
            // A separator that is not a string becomes null through as, and string.Join treats
            // null as empty, so {"a","b"} joins to "ab".
            return string.Join(separator as string, values);
        }
    }
}

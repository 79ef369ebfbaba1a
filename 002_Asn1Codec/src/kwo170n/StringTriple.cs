/*
 * Stores three strings, keeping the second inside an EdY.SharedText member, and offers getters,
 * setters, a shallow clone, a field-by-field copy and a comparison. Copy and AreEqual accept any
 * object. Copy builds a fresh instance and fills it only from a StringTriple. AreEqual treats null
 * as a triple of empty strings and then compares the three values in order.
 */
namespace kwo170n
{
    /// <summary>
    /// Holds three strings; the second lives inside an EdY.SharedText instance rather than a plain field,
    /// so copying rules differ per value.
    /// </summary>
    internal sealed class StringTriple
    {
        private string first;
        private string third;
        public StringTriple() : this("", "", "") { }
        public StringTriple(string first, string second) : this(first, second, "") { }

        /// <summary>
        /// This initializer runs before any constructor body, so the assignment to F in the
        /// three-argument constructor works on every construction path, including the chained ones.
        /// </summary>
        EdY.SharedText secondHolder = new EdY.SharedText();
        public StringTriple(string first, string second, string third)
        {
            this.first = first;
            this.secondHolder.F = second;
            this.third = third;
        }
        public string GetFirst()
        {
            return this.first as string;
        }
        public string GetSecond()
        {
            return this.secondHolder.F as string;
        }
        public string GetThird()
        {
            return this.third as string;
        }
        public void SetFirst(string value)
        {
            this.first = value;
        }
        public void SetSecond(string value)
        {
            this.secondHolder.F = value as string;
        }
        public void SetThird(string value)
        {
            this.third = value;
        }
        public object Clone()
        {
            return base.MemberwiseClone();
        }
        public static StringTriple Copy(object source)
        {
            object obj;
            if (source == null)
            {
                obj = null;
            }
            else
            {
                // A source that is not a StringTriple yields this empty triple ("", "", "") rather
                // than null or an exception.
                obj = new StringTriple(); if (source is StringTriple)
                {
                    // The second value is copied into the new instance's own holder; the source's
                    // holder is not reused.
                    StringTriple original = (StringTriple)source;
                    (obj as StringTriple).first = original.first;
                    ((StringTriple)obj).secondHolder.F = original.secondHolder.F;
                    ((StringTriple)obj).third = original.third;
                }
                obj = (obj as StringTriple);
            }
            return (StringTriple)obj;
        }
        public static bool AreEqual(object left, object right)
        {
            object obj;
            // A null argument stands in as an empty triple, so AreEqual(null, new StringTriple())
            // compares three empty strings on each side. A non-null argument of another type fails
            // the cast.
            if (left != null)
            {
                obj = (StringTriple)left;
            }
            else
            {
                obj = new StringTriple();
            }
            object obj2;
            if (right != null)
            {
                obj2 = (StringTriple)right;
            }
            else
            {
                obj2 = new StringTriple();
            }
            // This is true only when all three Q calls return true, and evaluation stops at the
            // first false.
            return (StringEqualsProxy.Q<string, string>(((StringTriple)obj).first, ((StringTriple)obj2).first, 605, 615) && StringEqualsProxy.Q<string, string>(((StringTriple)obj).secondHolder.F, ((StringTriple)obj2).secondHolder.F, 781, 823) && StringEqualsProxy.Q<string, string>((obj as StringTriple).third, ((StringTriple)obj2).third, 136, 178));
        }
    }
}

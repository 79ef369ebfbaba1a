using System;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;

namespace kwo170n
{
    internal sealed class Rak : RdE
    {
        internal string R;

        internal string S;

        internal string attributePrefix;

        internal string A;

        public Rak(string name, string namespaceUri, string prefix, string value)
        {
            R = name;
            S = namespaceUri;
            attributePrefix = prefix;
            A = value;
        }

        public Rak()
        {
            R = "";
            S = "";
            attributePrefix = "";
            A = "";
        }

        public string y()
        {
            return R;
        }

        public string D()
        {
            return S;
        }

        public void T(string namespaceUri)
        {
            S = namespaceUri;
        }

        public string X()
        {
            return attributePrefix;
        }

        public string C()
        {
            return A;
        }

        public bool B(string name)
        {
            if (MelmeTro.OdataOps.DeleteTable.t<string, string>(name, ":", 778, 832) > 0)
            {
                return StringEqualsProxy.Q<string, string>(name, RvB.J<string, string, string>(attributePrefix, ":", R, 'ͼ', 842), 739, 729);
            }
            return name.Equals(R);
        }

        public override bool Equals(object obj)
        {
            if (obj is string)
            {
                return B((string)obj);
            }
            if (obj is Rak)
            {
                Rak other = (Rak)obj;
                return StringEqualsProxy.Q<string, string>(S, other.S, 854, 876) && StringEqualsProxy.Q<string, string>(R, other.R, 378, 320);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            Riw builder = new Riw();
            if (aR.h<string>(attributePrefix, 'τ', 'Ρ') > 0)
            {
                builder.Fz(TwoPartConcatProxy.B<string, string>(attributePrefix, ":", '\u0087', 151));
            }
            char quote = MelmeTro.OdataOps.DeleteTable.t<string, string>(A, "\"", 123, 49) >= 0 ? '\'' : '"';
            builder.Fz(string.Concat(new object[] { R, "=", quote, A, quote }));
            return builder.B() as string;
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}

/*
 * Holds an override flag and two strings for one entry, filled either through the accessors or
 * from an RaF element. The RaF constructor sets jjg when the element's a() value equals
 * "Override". It then walks every attribute in Table.p: an "Extension" or "PartName" attribute
 * sets C, and a "ContentType" attribute sets x, so when one of these appears twice the later value
 * wins. i() builds a new FSH carrying the same three values.
 */
using kwo170n;
namespace WelviVel
{
    internal sealed class FSH
    {
        // Instance fields
        public bool jjg;
        public string C;
        public string x;

        public FSH()
        {
        }

        public FSH(RaF Table)
        {
            if (StringEqualsProxy.Q<string, string>(Table.a(), "Override", 131, 185))
            {
                this.jjg = true;
            }
            int index = 0;
            while (index < Table.p.v())
            {
                Rak attribute = (Rak) Table.p.r(index);
                if (StringEqualsProxy.Q<string, string>(attribute.R, "Extension", 467, 489) || StringEqualsProxy.Q<string, string>(attribute.R, "PartName", 729, 739))
                {
                    this.C = attribute.C();
                }
                else if (StringEqualsProxy.Q<string, string>(attribute.R, "ContentType", 700, 646))
                {
                    this.x = attribute.C();
                }
                index++;
            }
        }

        public bool m()
        {
            return this.jjg;
        }

        public void f(bool value)
        {
            this.jjg = value;
        }

        public string r()
        {
            return this.C;
        }

        public void g(string value)
        {
            this.C = value;
        }

        public string a()
        {
            return this.x;
        }

        public void y(string value)
        {
            this.x = value;
        }

        public object i()
        {
            object copy = new FSH();
            ((FSH) copy).f(this.jjg);
            ((FSH) copy).g(this.C);
            ((FSH) copy).y(this.x);
            return copy;
        }
    }
}

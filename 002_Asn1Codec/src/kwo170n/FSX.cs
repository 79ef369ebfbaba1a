using System;
using System.Collections;
using System.IO;

namespace kwo170n
{
    internal sealed class FSX : FSO
    {
        private void InitializeJarMarker()
        {
            this.archiveOptions.e = new byte[]
            {
                254,
                202,
                0,
                0
            };
        }

        public FSX(object source, object options) : base(source, options)
        {
            this.InitializeJarMarker();
            base.u("UTF-8");
            bool flag = source is FvZ;
            if (flag)
            {
                this.archiveEvents = (FvZ)source;
            }
        }

        private byte[] CreateDefaultManifest()
        {
            return TextByteUtil.HP("Manifest-Version: 1.0\n\n");
        }

        public string O()
        {
            return this.manifest;
        }

        public void Q(string value)
        {
            bool flag = base.w == 2;
            if (flag)
            {
                this.X(125, "Component is busy.");
            }
            this.manifest = this.Fv(value);
        }

        protected internal override void Vs()
        {
            ListAddProxy.R<object, ArrayList>(this.i, new FSM(), 505, 410);
        }

        public override void VG()
        {
            bool flag = this.T();
            if (flag)
            {
                this.X(125, "Component is busy.");
            }
            int num = -1;
            int num2 = -1;
            for (int i = 0; i < this.i.v() && (num == -1 || num2 == -1); i++)
            {
                string entryName = ((FSM)this.i.i(i)).B();
                bool flag2 = StringEqualsProxy.Q<string, string>(ResultColumn.F<string>(entryName, 361, '\u0154'), "META-INF/", 991, 997);
                if (flag2)
                {
                    num = i;
                }
                else
                {
                    flag2 = StringEqualsProxy.Q<string, string>(ResultColumn.F<string>(entryName, 32, '\u001D'), "/META-INF/", 600, 610);
                    if (flag2)
                    {
                        num = i;
                    }
                    else
                    {
                        flag2 = (StringEqualsProxy.Q<string, string>(ResultColumn.F<string>(entryName, 387, '\u01BE'), "META-INF/MANIFEST.MF", 274, 296) || StringEqualsProxy.Q<string, string>(ResultColumn.F<string>(entryName, 770, '\u033F'), "/META-INF/MANIFEST.MF", 961, 1019));
                        if (flag2)
                        {
                            num2 = i;
                        }
                    }
                }
            }
            bool flag3 = num2 == -1;
            if (flag3)
            {
                this.i.Yq(0, new FSM());
                ((FSM)this.i.i(0)).S("META-INF/MANIFEST.MF");
                ((FSM)this.i.i(0)).P(this.manifest);
                ((FSM)this.i.i(0)).m(32);
                ((FSM)this.i.i(0)).C("");
                num2 = 0;
            }
            bool flag4 = num == -1;
            if (flag4)
            {
                this.i.Yq(0, new FSM());
                ((FSM)this.i.i(0)).S("META-INF/");
                ((FSM)this.i.i(0)).P("");
                ((FSM)this.i.i(0)).m(16);
                ((FSM)this.i.i(0)).C("");
                num2++;
            }
            bool flag5 = !StringEqualsProxy.Q<string, string>(this.manifest, "", 612, 606);
            if (flag5)
            {
                ((FSM)this.i.i(num2)).P(this.manifest);
            }
            this.metaInfPending = true;
            FSX fsx = this;
            bool flag6 = ((FSM)this.i.i(num2)).yF().Equals("");
            fsx.archiveOptions.K = flag6;
            base.VG();
        }

        public override void Vd()
        {
            base.Vd();
            this.manifest = "";
            for (int i = 0; i < this.i.v(); i++)
            {
                IComparable comparable = ResultColumn.F<string>(((FSM)this.i.i(i)).B(), 449, '\u01FC');
                bool flag = StringEqualsProxy.Q<string, string>((string)comparable, "META-INF/MANIFEST.MF", 820, 782) || StringEqualsProxy.Q<string, string>((string)comparable, "/META-INF/MANIFEST.MF", 25, 35);
                if (flag)
                {
                    this.manifest = ((FSM)this.i.i(i)).yF();
                    break;
                }
            }
        }

        protected internal override void np(int index, FHQ output)
        {
            IComparable comparable = ResultColumn.F<string>(((FSM)this.i.i(index)).B(), 977, '\u03EC');
            bool flag = this.metaInfPending;
            if (flag)
            {
                flag = StringEqualsProxy.Q<string, string>((string)comparable, "META-INF/", 953, 899);
                if (flag)
                {
                    this.metaInfPending = false;
                    v(index, new bool[1]);
                    FHp fhp = new FHp("META-INF/");
                    fhp.ty(this.archiveOptions.e);
                    fhp.L(8);
                    fhp.rh();
                    fhp.tE(16);
                    output.zo(fhp);
                    output.zn();
                    base.Z(index);
                    return;
                }
            }
            flag = this.archiveOptions.K;
            if (flag)
            {
                flag = StringEqualsProxy.Q<string, string>((string)comparable, "META-INF/MANIFEST.MF", 701, 647);
                if (flag)
                {
                    v(index, new bool[1]);
                    this.archiveOptions.K = false;
                    FHp fhp2 = new FHp("META-INF/MANIFEST.MF");
                    fhp2.L(8);
                    fhp2.rh();
                    output.zo(fhp2);
                    byte[] array = this.CreateDefaultManifest();
                    output.ck(array, 0, array.Length);
                    output.zn();
                    base.Z(index);
                    return;
                }
            }
            base.np(index, output);
        }

        protected internal override void zI(int index)
        {
            IEquatable<string> equatable = ResultColumn.F<string>(((FSM)this.i.i(index)).B(), 485, '\u01D8');
            bool flag = (StringEqualsProxy.Q<string, string>((string)equatable, "META-INF/MANIFEST.MF", 914, 936) || StringEqualsProxy.Q<string, string>((string)equatable, "/META-INF/MANIFEST.MF", 130, 184)) && !StringEqualsProxy.Q<string, string>(this.manifest, "", 942, 916) && !base.F;
            if (flag)
            {
                try
                {
                    this.S(this.manifest, this.manifest, this.A.u(index), this.A.i(index).rD(), index);
                    return;
                }
                catch (IOException ex)
                {
                    this.X(ex);
                    return;
                }
            }
            base.zI(index);
        }

        public override void Vh()
        {
            base.Vh();
            this.Q("");
            base.u("UTF-8");
        }

        public void J(byte[] array)
        {
            this.Fw(array);
        }

        private bool metaInfPending;

        private string manifest = "";

        private aht archiveOptions = new aht();
    }
}

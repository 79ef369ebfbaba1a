/*
 * Holds a key, a binding signature in m_info.y, a list of further signatures, and a status in
 * m_info.N that X advances during verification. S must be called before the key accessors, N, u or
 * w, because the constructor leaves m_key null. K copies everything into another FRw, either
 * keeping the key's own class or rebuilding it as an FFF, and Clone uses K with a fresh target. y
 * works only on the target's signature list.
 */
using System;
using kwo170n;
using System.Collections;
using System.Security.Principal;
using System.Security;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Web.Hosting;

namespace kwo170n
{
    internal sealed class FRw : RdE, ICloneable
    {
        private FFR m_key;
        private ObjectVector m_signatures;
        private GrowableByteBuffer m_keyIdText;
        /// <summary>
        /// m_info is never given a new instance; the constructor writes its fields directly.
        /// </summary>
        private nF.u m_info;

        public FRw()
        {
            {
                this.m_info.y = new FFS();
                this.m_signatures = new ObjectVector();
                this.m_keyIdText = new GrowableByteBuffer();
                this.m_info.h = new GrowableByteBuffer();
                this.m_info.N = 1;
                ((FRS)this.m_info.y).Q();
            }

            m_key = null;
        }


        public void S(FFR key)
        {
            // A key whose u() is 7 is stored as FFd and any other as FFF. The key data is loaded
            // into the new object rather than keeping the argument.
            if (((FRS)key).u() == 7)
            {
                this.m_key = new FFd();
            }
            else
            {
                this.m_key = new FFF();
            }
            this.m_key.P(((FRS)key).v(), ((FRS)key).O());
        }


        public FFR w()
        {
            return (FFR)this.m_key;
        }


        public void D(FFS signature)
        {
            this.m_info.y.P(((FRS)signature).v(), ((FRS)signature).O());
        }


        public bool Q()
        {
            return this.m_info.y.ah();
        }


        public int C()
        {
            return this.m_info.y.ai();
        }


        public void v(FFS signature)
        {
            ListAddProxy.R<object, ArrayList>(this.m_signatures, signature, 909, 1006);
        }


        public void T(ObjectVector list)
        {
            if (!FFn.Q(this.m_info.y))
            {
                ListAddProxy.R<object, ArrayList>(list, this.m_info.y, 1005, 910);
            }

            for (int index = 0; index < this.m_signatures.v(); index++)
            {
                ListAddProxy.R<object, ArrayList>(list, (FRS)this.m_signatures.r(index), 175, 204);
            }
        }


        /// <summary>
        /// Signs with the stored key as the third argument, so S must have run first.
        /// </summary>
        public void w(FFg key, string value, int option)
        {
            this.m_info.y.N(option);

            this.m_info.y.w(key, value, this.w());
        }


        public string N()
        {
            this.m_keyIdText.D();
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.m_key.X(buffer);
            FgL.dd(buffer.w(), buffer.O(), m_keyIdText);
            return this.m_keyIdText.i() as string;
        }


        public string u()
        {
            this.m_info.h.D();
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            this.m_key.y(buffer);


            FgL.dd(buffer.w(), buffer.O(), this.m_info.h);

            return this.m_info.h.i() as string;
        }

        public int K()
        {
            return this.m_key.u();
        }


        public int a()
        {
            return this.m_key.v();
        }


        public long D()
        {
            return this.m_key.B();
        }


        public int E()
        {
            return this.m_info.y.aL();
        }


        public void X(FFR key)
        {
            // Statuses 2 and 4 end the check early. If FFn.Q reports true for the binding
            // signature, the status becomes 4 without any verification.
            if (this.m_info.N == 2 || this.m_info.N == 4)
            {
                return;
            }

            if (FFn.Q(this.m_info.y))
            {
                this.m_info.N = 4;
                return;
            }
            GrowableByteBuffer keyId = new GrowableByteBuffer();
            key.X(keyId);
            // The binding signature must verify with the given key. Of the others, only
            // signatures whose 8-byte value matches the given key's ID are checked; all others
            // are passed over.
            if (!this.m_info.y.D(key, (FRS)this.m_key))
            {
                throw new CodedException(119, "Subkey signature is not valid!");
            }
            for (int index = 0; index < this.m_signatures.v(); index++)
            {
                FFS signature = (FFS)this.m_signatures.r(index);
                if (keyId.X(signature.ab(), 8))
                {
                    if (!signature.D(key, (FRS)this.m_key))
                    {
                        throw new CodedException(119, "Subkey signature is not valid!");
                    }
                }
            }

            // Reached only when every checked signature verified. Unlike FRa.m, no outcome here
            // sets status 0.
            this.m_info.N = 2;
        }


        /// <summary>
        /// Returns true when any extra signature reports L() of 40; an empty list gives false.
        /// </summary>
        public bool g()
        {
            for (int index = 0; index < this.m_signatures.v(); index++)
            {
                if (((FFS)this.m_signatures.r(index)).L() == 40)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// The target list is first passed to RXH.a. This object's entries are then appended
        /// without constructing new FFS objects, unlike K.
        /// </summary>
        public void y(FRw target)
        {
            {
                ObjectVector targetSignatures = target.m_signatures;
                ObjectVector sourceSignatures = this.m_signatures;

                RXH.a<ArrayList>(targetSignatures, 722, 686);
                for (int index = 0; index < sourceSignatures.v(); index++)
                {
                    ListAddProxy.R<object, ArrayList>(targetSignatures, (FRS)sourceSignatures.r(index), 513, 610);
                }
            }
        }


        public override object Clone()
        {
            FRw result = new FRw();

            K(result, false);

            return result;
        }


        /// <summary>
        /// Copies the status first. The key is rebuilt as an FFF when publicOnly is set or the
        /// key's u() is not 7; only a class-7 key with publicOnly false keeps its data via S. Extra
        /// signatures are appended, not replaced, so a target that already holds some ends up with
        /// both sets.
        /// </summary>
        public void K(FRw target, bool publicOnly)
        {
            {
                target.m_info.N = this.m_info.N;
                if (this.m_key != null)
                {
                    if (publicOnly || ((FRS)this.m_key).u() != 7)
                    {
                        FFF publicKey = new FFF();
                        // Uses zx() as the second argument, where every other load in these
                        // classes passes O().
                        publicKey.P(((FRS)this.m_key).v(), this.m_key.zx());
                        target.S(publicKey);
                    }
                    else
                    {
                        target.S(this.m_key);
                    }
                }
                target.D(this.m_info.y);
                for (int index = 0; index < this.m_signatures.v(); index++)
                {
                    FFS source = (FFS)this.m_signatures.r(index);
                    FFS signature = new FFS();
                    signature.P(((FRS)source).v(), ((FRS)source).O());
                    ListAddProxy.R<object, ArrayList>(target.m_signatures, signature, 744, 651);
                }
            }
        }


        #region Methods
        /// <summary>
        /// Runs Regex.Matches only when check ^ key equals 116. Any other pair returns null without
        /// touching the input.
        /// </summary>
        internal static System.Text.RegularExpressions.MatchCollection j<T0, T1>(T1 value, T0 pattern, System.Text.RegularExpressions.RegexOptions options, int check, char key) where T0 : class where T1 : class
        {
            if (((check ^ key) - 116) != 0)
            {
                return null;
            }

            return System.Text.RegularExpressions.Regex.Matches((string)(object)value, (string)(object)pattern, options);
        }
        #endregion


        internal sealed class akq
        {
            internal byte[] o;

            internal ushort W;

            internal byte[] r;

            internal akq()
            {
            }
        }
    }
}

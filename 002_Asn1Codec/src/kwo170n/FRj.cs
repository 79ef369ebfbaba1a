/*
 * Holds a user ID with one primary signature and a list of further signatures. Each extra
 * signature is paired by index with a trust byte in m_info.D and a string in m_info.X. r decides
 * whether an incoming signature replaces the primary or joins the list. K creates or updates the
 * primary for signing, and ti verifies the primary against the user ID. Most accessors return
 * fixed defaults while FFn.Q reports true for the primary, and Clone copies every signature, trust
 * byte and string into new storage.
 */
using System;
using kwo170n;
using System.Collections;
using System.Security.Principal;
using System.Security;
using System.Windows.Forms;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Web.Hosting;

namespace kwo170n
{
    internal sealed class FRj : Asn1Codec.KeyBase, ICloneable
    {
        private int m_status;
        private FFS m_signature;
        /// <summary>
        /// Runs parallel to m_info.D and m_info.X: entry n of each belongs to the same signature,
        /// because D appends to all three together.
        /// </summary>
        private ObjectVector m_signatures;
        private RLa.aif m_info;

        public FRj()
        {
            m_info = new RLa.aif();
            m_info.y = new FRC();

            m_signature = new FFS();
            m_signatures = new ObjectVector();
            m_info.D = new GrowableByteBuffer();
            m_info.X = new Fpv();
            m_info.C = new GrowableByteBuffer();
            m_status = 1;
            ((FRS)m_signature).Q();
        }


        /// <summary>
        /// Loading a user ID resets the status to 1, which discards any earlier verification
        /// result.
        /// </summary>
        public void P(FRC userId)
        {
            m_info.y.P(userId.v(), userId.O());
            m_status = 1;
        }


        public FRC N()
        {
            return m_info.y as FRC;
        }


        public string u()
        {
            return m_info.y.T();
        }


        public int w()
        {
            return false == FFn.Q(m_signature) ? m_signature.aL() : 0;
        }


        /// <summary>
        /// When FFn.Q reports true, the whole 8-entry OpenPgpConstants.k table is written instead
        /// of data from the signature. L and i below do the same with 7 and 4 entries of their own
        /// tables.
        /// </summary>
        public void u(GrowableByteBuffer buffer)
        {

            if (FFn.Q(m_signature) == false)
            {
                m_signature.Z(buffer);
            }
            else
            {
                buffer.u(OpenPgpConstants.k, 8);
            }
        }


        public void L(GrowableByteBuffer buffer)
        {

            if (FFn.Q(m_signature) == false)
            {
                m_signature.hf(buffer);
            }
            else
            {
                buffer.u(OpenPgpConstants.HashAlgorithmIds, 7);
            }
        }


        public void i(GrowableByteBuffer buffer)
        {

            if (FFn.Q(m_signature) == false)
            {
                m_signature.hg(buffer);
            }
            else
            {
                buffer.u(OpenPgpConstants.CompressionAlgorithmIds, 4);
            }
        }


        public int J()
        {
            return false == FFn.Q(m_signature) ? m_signature.ai() : 0;
        }


        public int D()
        {
            return false == FFn.Q(m_signature) ? m_signature.aW() : 0;
        }


        public bool S()
        {
            return false == FFn.Q(m_signature) && m_signature.ah();
        }


        /// <summary>
        /// Worked with aa() values. If the current primary is 200 and the incoming one is 100, Q is
        /// true, so the incoming signature is appended via D with status as its trust byte and
        /// m_status is left alone. If the incoming one is 300, it overwrites the primary in place
        /// and sets m_status.
        /// </summary>
        public void r(FFS signature, int status)
        {

            if (FFn.Q(m_signature) == false && Q(signature) == true)
            {
                D(signature, status);
            }
            else
            {
                m_status = status;

                m_signature.P(((FRS)signature).v(), ((FRS)signature).O());
            }
        }


        /// <summary>
        /// Trust is masked to its low byte, so 300 is stored as 44. The empty string keeps m_info.X
        /// the same length as the signature list.
        /// </summary>
        public void D(FFS signature, int trust)
        {
            FFS copy = new FFS();
            copy.P(((FRS)signature).v(), ((FRS)signature).O());
            ListAddProxy.R<object, ArrayList>(m_signatures, copy, 1003, 904);

            m_info.D.SA((byte)(trust & 0xff));
            m_info.X.C("");
        }


        public bool r(FRj other)
        {
            return Q(other.m_signature);
        }


        /// <summary>
        /// Returns true only when FFn.Q is false for the primary and either FFn.Q is true for the
        /// argument or the primary's aa() is strictly greater. Equal aa() values give false.
        /// </summary>
        public bool Q(FFS signature)
        {
            return false == FFn.Q(m_signature)
                   ?
                   false == FFn.Q(signature)
                   ?
                   m_signature.aa() > signature.aa()
                   :
                   true
                   :
                   false;
        }


        /// <summary>
        /// Adds the primary first, when FFn.Q is false for it, then the extra signatures in
        /// insertion order.
        /// </summary>
        public void y(ObjectVector list)
        {

            if (FFn.Q(m_signature) == false)
            {
                ListAddProxy.R<object, ArrayList>(list, m_signature, 191, 220);
            }

            for (int index = 0; index < m_signatures.v(); index++)
            {
                ListAddProxy.R<object, ArrayList>(list, (FRS)m_signatures.r(index), 422, 453);
            }
        }


        public void K(FFg key, string value, int option)
        {

            // Initialises the primary on first use and marks it as status 2, so a later ti call
            // returns without verifying it.
            if (FFn.Q(m_signature) == true)
            {
                m_signature.g(0x13);
                m_signature.E(0x13);
                m_signature.i(0xf);
                m_signature.S(OpenPgpConstants.HashAlgorithmIds[0]);

                m_status = 2;
            }

            m_signature.N(option);
            m_signature.w(key, value, m_info.y);
        }


        public bool P()
        {
            return false == FFn.Q(m_signature);
        }


        public long O()
        {
            return false == FFn.Q(m_signature)
                   ?
                   m_signature.aa()
                   :
                   FgL.r();
        }


        public int i()
        {
            return false == FFn.Q(m_signature)
                   ?
                   m_signature.i()
                   :
                   1;
        }


        public int a()
        {
            return false == FFn.Q(m_signature)
                   ?
                   m_signature.f()
                   :
                   2;
        }


        public int f()
        {
            return m_signatures.v();
        }


        /// <summary>
        /// The index is checked against the signature list. The trust and string accessors below
        /// check against their own lists, which D keeps at the same length.
        /// </summary>
        public FFS f(int index)
        {
            if (index < 0 || index >= m_signatures.v())
            {
                throw new CodedException(508, "Invalid index, should not happen!");
            }

            return (FFS)m_signatures.r(index);
        }


        public int H(int index)
        {
            if (index < 0 || index >= m_info.D.O())
            {
                throw new CodedException(508, "Invalid index, should not happen!");
            }

            return m_info.D.w()[index];
        }


        public void B(int index, int value)
        {
            if (index < 0 || index >= m_info.D.O())
            {
                throw new CodedException(508, "Invalid index, should not happen!");
            }

            m_info.D.Q(index, (byte)(value & 0xff));
        }


        /// <summary>
        /// Reuses m_info.C, so the returned string is rebuilt on each call from the first 8 ab()
        /// bytes of the indexed signature.
        /// </summary>
        public string E(int index)
        {
            m_info.C.D();

            FFS signature = f(index);
            FgL.dd(signature.ab(), 8, m_info.C);
            return m_info.C.i() as string;
        }


        public string a(int index)
        {
            if (index < 0 || index >= m_info.X.r())
            {
                throw new CodedException(508, "Invalid index, should not happen!");
            }

            return m_info.X.w(index) as string;
        }


        public void y(int index, string value)
        {
            if (index < 0 || index >= m_info.X.r())
            {
                throw new CodedException(508, "Invalid index, should not happen!");
            }

            m_info.X.D(index, value);
        }


        public long w(int index)
        {
            FFS signature = f(index);

            return signature.aa();
        }


        public int tP(int index)
        {
            FFS signature = f(index);

            return signature.L();
        }


        public int tu(int index)
        {
            FFS signature = f(index);

            return signature.i();
        }


        public int tL(int index)
        {
            FFS signature = f(index);

            return signature.f();
        }


        public void ti(FFR key)
        {

            // Unlike FRa.m, there is no key ID match here. Any key that reaches the check is used,
            // and a failing check throws instead of setting status 0.
            if (m_status == 2 || m_status == 4)
            {
                return;
            }


            if (FFn.Q(m_signature) == true)
            {
                m_status = 4;

                return;
            }

            if (m_signature.D(key, (FRS)m_info.y) == false)
            {
                throw new CodedException(119, "UserId signature is not valid!");
            }

            m_status = 2;
        }


        public override object Clone()
        {
            // P runs before r, so the status that r sets is not reset to 1 afterwards.
            FRj copy = new FRj();
            copy.P(m_info.y);
            copy.r(m_signature, m_status);

            int index;
            for (index = 0; index < m_signatures.v(); index++)
            {
                FFS signature = new FFS();
                FFS source = (FFS)m_signatures.r(index);
                signature.P(((FRS)source).v(), ((FRS)source).O());
                ListAddProxy.R<object, ArrayList>(copy.m_signatures, signature, 35, 64);
            }

            // Trust bytes and strings are copied entry by entry, keeping them aligned with the
            // copied signatures.
            copy.m_info.D.g(m_info.D.w(), m_info.D.O());

            for (index = 0; index < m_info.X.r(); index++)
            {
                copy.m_info.X.S(m_info.X.w(index), m_info.X.a(index));
            }

            copy.m_info.C.g(m_info.C.w(), m_info.C.O());
            return copy;
        }
    }
}

/*
 * Abstract SymmetricAlgorithm base that adds virtual Get and Set methods for block size, feedback
 * size, key size, IV and key, and overrides Mode so CTS can be selected. The Mode setter stores
 * every value in ModeValue, which ManagedBlockCipher passes on to the transforms it creates.
 */
using System;
using System.Runtime.CompilerServices;

namespace kwo170n
{
    internal abstract class ManagedSymmetricAlgorithm : System.Security.Cryptography.SymmetricAlgorithm
    {
        internal byte[] state;
        internal int stateLength;
        internal long counter;
        internal int position;
        public virtual int GetBlockSize()
        {
            int actual = RSQ.j<System.Security.Cryptography.SymmetricAlgorithm>(this, 'Ä', 166);
            return actual;
        }

        public virtual void SetBlockSize(int value)
        {
            nSM.R<System.Security.Cryptography.SymmetricAlgorithm>(this, value, 925, 1014);
        }
        public virtual int GetFeedbackSize()
        {
            int actual = Ld.j<System.Security.Cryptography.SymmetricAlgorithm>(this, 215, 'É');
            return actual;
        }

        public virtual void SetFeedbackSize(int value)
        {
            RnB.f<System.Security.Cryptography.SymmetricAlgorithm>(this, value, 716, 670);
        }
        public virtual int GetKeySize()
        {
            int actual = FYu.d<System.Security.Cryptography.SymmetricAlgorithm>(this, 112, 46);
            return actual;
        }

        public virtual void SetKeySize(int value)
        {
            nSM.R<System.Security.Cryptography.SymmetricAlgorithm>(this, value, 907, 999);
        }
        public virtual byte[] GetIV()
        {
            System.Array actual = EYp.U<System.Security.Cryptography.SymmetricAlgorithm>(this, 81, 109);
            return (byte[])actual;
        }

        /// <summary>
        /// Assigns through the base IV property rather than writing IVValue, so the base class's
        /// own handling of a new IV applies; SetKey does the same through Key.
        /// </summary>
        public virtual void SetIV(byte[] value)
        {
            IV = (byte[])ndF.T<System.Array>(value, 'ə', 'ɣ');
        }
        public virtual byte[] GetKey()
        {
            System.Array actual = Eup.b<System.Security.Cryptography.SymmetricAlgorithm>(this, 664, 668);
            return (byte[])actual;
        }

        public virtual void SetKey(byte[] value)
        {
            Key = (byte[])ndF.T<System.Array>(value, '˟', '˥');
        }
        public override System.Security.Cryptography.CipherMode Mode
        {
            get
            {
                System.Security.Cryptography.CipherMode result = base.Mode;
                return result;
            }
            set
            {
                // The CipherMode values CBC (1) through CFB (4) and CTS (5) skip the base setter
                // and go straight into ModeValue, so CTS is stored without passing through
                // base.Mode; any other number goes through base.Mode first.
                bool flag = value == System.Security.Cryptography.CipherMode.CTS || (int)value >= 1 && !(4 < (int)value);
                if (!flag)
                {
                    base.Mode = value;
                }
                ModeValue = value;
            }
        }

        protected ManagedSymmetricAlgorithm()
        {
        }
    }
}

/*
 * Stores the parameters of non-RSA keys. DsaKeySpec keeps the DSA values p, q, g and x, and
 * EcKeySpec keeps four EC values; each returns its arguments unchanged, in constructor order,
 * through numbered getters. Alongside them sit thin wrappers over DataTable, Path and
 * WindowsIdentity, a two-int struct and an empty class.
 */
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;

namespace Ciphers {
    internal sealed partial class DsaKeySpec : AlgorithmParams {
        private CipherKey firstValue = null;
        private CipherKey thirdValue = null;
        private CipherKey fourthValue = null;
        private EventQueue.StateHolder secondHolder;
        /// <summary>
        /// The getters map by position: GetFirstValue returns p_, GetSecondValue q_, GetThirdValue
        /// g_ and GetFourthValue x_.
        /// </summary>
        public DsaKeySpec(CipherKey p_, CipherKey q_, CipherKey g_, CipherKey x_) {
            firstValue = p_;
            secondHolder.snapshot = q_;
            thirdValue = g_;
            fourthValue = x_;
        }
        public CipherKey GetFirstValue() {
            return firstValue;
        }
        public CipherKey GetSecondValue() {
            return secondHolder.snapshot;
        }
        public CipherKey GetThirdValue() {
            return thirdValue;
        }
        public CipherKey GetFourthValue() {
            return fourthValue;
        }

        internal static DataColumnCollection GetColumns<T0>(T0 table_, char salt_, short seed_)
                where T0 : DataTable {
            return table_.Columns;
        }

        /// <summary>
        /// The branch is chosen by (selector_ ^ seed_) - 46: 0 gives the path root, 1 the file name
        /// without extension, and anything else null. For example, selector_ 'a' (97) with seed_ 79
        /// gives 97 ^ 79 = 46, which is case 0. A non-string path_ makes the cast throw.
        /// </summary>
        internal static string GetPathPart<T0>(T0 path_, char selector_, int seed_) where T0 : class {
            switch ((selector_ ^ seed_) - 46) {
                case 0:
                    return Path.GetPathRoot((string)(object)path_);
                case 1:
                    return Path.GetFileNameWithoutExtension((string)(object)path_);
                default:
                    return null;
            }
        }
    }

    internal sealed partial class EcKeySpec : AlgorithmParams {
        private Asn1BitStringElement.ElementGroup values;

        /// <summary>
        /// The arguments are kept by position, so GetFirstEcValue through GetFourthEcValue return
        /// first_ through fourth_.
        /// </summary>
        public EcKeySpec(CipherKey first_, CipherKey second_, CipherKey third_, CipherKey fourth_) {
            values = new Asn1BitStringElement.ElementGroup();
            values.FirstElement = first_;
            values.SecondElement = second_;
            values.ThirdElement = third_;
            values.FourthElement = fourth_;
        }

        public CipherKey GetFirstEcValue() {
            return values.FirstElement;
        }

        public CipherKey GetSecondEcValue() {
            return values.SecondElement;
        }

        public CipherKey GetThirdEcValue() {
            return values.ThirdElement;
        }

        public CipherKey GetFourthEcValue() {
            return values.FourthElement;
        }


        internal static WindowsIdentity GetCurrentIdentity(short salt_, short seed_) {
            return WindowsIdentity.GetCurrent();
        }

        /// <summary>
        /// LayoutKind.Auto lets the runtime choose the field order, so the memory layout of this
        /// struct cannot be relied on, for example in interop.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct CoordinatePair {
            internal int first, second;
        }

        internal sealed class NoStateHolder {
            internal NoStateHolder() {
            }
        }
    }
}

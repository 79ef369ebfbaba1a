/*
 * Wraps a byte array as a System.ComponentModel.License whose LicenseKey is the result of S.P over
 * the whole array, or an empty string when the array is null. Dispose drops the array, so any
 * later LicenseKey call returns an empty string.
 */
using System.ComponentModel;

namespace Asn1Codec
{
    internal sealed class EmbeddedLicense : License
    {
        private byte[] data;

        public EmbeddedLicense(byte[] s)
        {
            this.data = s;
        }
        public override string LicenseKey
        {
            get
            {
                string res;
                if (this.data == null)
                {
                    res = "";
                }
                else
                {
                    res = S.P(this.data, 0, this.data.Length);
                }
                return res;
            }
        }
        public override void Dispose()
        {
            this.data = null;
            return;
        }
        internal sealed class EmptyMarkerA
        {
            internal EmptyMarkerA()
            {
            }
        }
        internal sealed class EmptyMarkerB
        {
            internal EmptyMarkerB()
            {
            }
        }
    }
}

/*
 * Holds one directory entry: the name in the inherited f, a date value, a size and a directory
 * flag, read through y, P, a and L. Clone returns a shallow memberwise copy.
 */
namespace kwo170n
{
    internal sealed class RLT : Asn1Codec.KeyBase
    {
        private long m_date;

        private nMY.acq m_info;

        public RLT(string name, long date, long size, bool isDirectory)
        {
            f = name;
            m_date = date;
            m_info.T = size;
            m_info.B = isDirectory;
        }

        public RLT()
        {
            f = "";
            m_date = 0;
            m_info.T = 0;
            m_info.B = false;
        }

        public string y()
        {
            return f;
        }

        public long P()
        {
            return m_date;
        }

        public long a()
        {
            return m_info.T;
        }

        public bool L()
        {
            return m_info.B;
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}

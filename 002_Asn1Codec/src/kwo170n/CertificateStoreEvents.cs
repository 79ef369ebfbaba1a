/*
 * Gives ICertificateStoreEvents an abstract base whose five callbacks are virtual and have empty
 * bodies. A subclass overrides only the callbacks it needs, and calls to the others do nothing.
 */
namespace kwo170n
{
    internal abstract class CertificateStoreEvents : ICertificateStoreEvents
    {
        public virtual void le(byte[] byteEntry, string entryName, string entryInformationPacket, string entryType, int entryRows, int tableCount)
        {
        }

        public virtual void xA(byte[] byteEntry, string entryName, string entryType, string entryN, bool entryChecked)
        {
        }

        public virtual void GA(int method, string meta)
        {
        }

        public virtual void eY(string name, int code, string message, int status)
        {
        }

        public virtual void lAY(string message)
        {
        }
    }
}

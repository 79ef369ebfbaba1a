/*
 * Extends FYp with eight virtual methods whose bodies are empty, so a subclass overrides only the
 * ones it needs and calls to the rest do nothing. FYT itself declares no fields and no
 * constructor.
 */
namespace kwo170n
{
    internal abstract class FYT : FYp
    {
        public virtual void YV(string sendAddress, int fromAddress, string favoriteAddress)
        {
        }

        public virtual void lAk(int code)
        {
        }

        public virtual void Gx(int method, string meta)
        {
        }

        public virtual void Ge(int method, string meta)
        {
        }

        public virtual void xx(byte[] byteEntry, string entryName, string entryType, string entryInformationPacket, bool[] errorKeyChars)
        {
        }

        public virtual void lAt(string meta)
        {
        }

        public virtual void lAU(int code)
        {
        }

        public virtual void Yz(int code, long workType, int workName)
        {
        }
    }
}

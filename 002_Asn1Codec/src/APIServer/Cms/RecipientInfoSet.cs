using kwo170n;
namespace APIServer.Cms
{
    internal sealed partial class RecipientInfoSet : SetOfElement
    {
        public RecipientInfoSet()
        {
            x = 49;
        }

        public override void GF(RdF output)
        {
            object encoder = new RdF();
            for (int index = 0; index < K.v(); index++)
            {
                if (!(K.r(index) is KeyTransRecipientInfo))
                {
                    throw new CodedException(222, "Type validation error in RDNSequence.");
                }
                ((KeyTransRecipientInfo)K.r(index)).GF(encoder as RdF);
            }
            (encoder as RdF).Hc(x);
            output.HY((encoder as RdF).Jt());
        }

        protected internal override BerElement jF()
        {
            object item = new KeyTransRecipientInfo();
            return item as BerElement;
        }
    }
}

using kwo170n;
namespace APIServer.Cms
{
    internal sealed partial class RecipientInfoSet : CollectionElement
    {
        public RecipientInfoSet()
        {
            x = 49;
        }

        public override void GF(BerEncodingBuffer output)
        {
            object encoder = new BerEncodingBuffer();
            for (int index = 0; index < K.v(); index++)
            {
                if (!(K.r(index) is KeyTransRecipientInfo))
                {
                    throw new CodedException(222, "Type validation error in RDNSequence.");
                }
                ((KeyTransRecipientInfo)K.r(index)).GF(encoder as BerEncodingBuffer);
            }
            (encoder as BerEncodingBuffer).Hc(x);
            output.HY((encoder as BerEncodingBuffer).Jt());
        }

        protected internal override BerElement jF()
        {
            return new KeyTransRecipientInfo() as BerElement;
        }
    }
}

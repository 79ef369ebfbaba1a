/*
 * Extends CryptoStreamProcessor, built with 0, so that changing the mode id also adjusts the key
 * size. ApplyMode stores the id through SetAlgorithmId and reinitializes the algorithm. It then
 * calls GetPaddingIndex, which looks up the current id and calls SetKeySize. The current id is
 * read back through base.GetError, which GetKeySize also returns.
 */
using System.Security.Cryptography;
using MelmeTro;

namespace Asn1Codec
{
    internal sealed class KeySizeSelector : CryptoStreamProcessor
    {
        public KeySizeSelector(object source, object parent)
            : base(source, parent, 0)
        {
        }

        public void ApplyMode(int mode)
        {
            // Nothing happens when the id is already current, so the key size is not reset.
            if (base.GetError() != mode)
            {
                base.SetAlgorithmId(mode);
                base.InitializeAlgorithm();
                this.GetPaddingIndex();
            }
        }

        public int GetKeySize()
        {
            return base.GetError();
        }

        protected internal override string ApplyConfigProperty(IConfigReader reader)
        {
            if (reader.r("TeaAlgorithm"))
            {
                if (reader.i())
                {
                    return (string)ColumnVisitor.ConcatToString<object, object>("", (object)this.GetTeaVariant(), 752, 700);
                }
                else
                {
                    this.ApplyTeaVariant(reader.c());
                }
            }
            else
            {
                return base.ApplyConfigProperty(reader);
            }

            return "";
        }

        public void GetPaddingIndex()
        {
            int algorithm = this.GetKeySize();
            switch (algorithm)
            {
                case 1:
                {
                    this.SetKeySize(448);
                }

                break;
                case 5:
                {
                    this.SetKeySize(128);
                }

                break;
                case 6:
                {
                    this.SetKeySize(2048);
                }

                break;
                case 8:
                {
                    this.SetKeySize(192);
                }

                break;
                case 7:
                    break;
            }
        }
    }
}

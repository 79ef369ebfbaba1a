/*
 * Maps an algorithm number to a key size and adds one named setting to the base cipher engine.
 * SetKeySize2 acts only on a real change: it stores the algorithm, runs InitializeAlgorithm and
 * then GetSaltString, so the key size is chosen after initialization.
 */
namespace Asn1Codec
{
    internal sealed class CipherKeySize : CipherEngine
    {
        public CipherKeySize(object owner, object context) : base(owner, context, 0)
        {
        }

        public void SetKeySize2(int algorithm)
        {
            if (this.GetAlgorithm() != algorithm)
            {
                this.SetAlgorithm(algorithm);
                this.InitializeAlgorithm();
                this.GetSaltString();
            }
        }

        public int GetKeySize2()
        {
            int result = this.GetAlgorithm();
            return result;
        }

        /// <summary>
        /// Handles only TeaAlgorithm. When t() is true the current TEA variant comes back as text;
        /// otherwise the variant is set from C() and an empty string is returned. Other names go to
        /// the base class.
        /// </summary>
        protected internal override string ApplySetting(IConfigReader setting)
        {
            object result;
            if (setting.X("TeaAlgorithm"))
            {
                if (setting.t())
                {
                    result = NumberBlock.ToStringValue<object, object>("", (object)this.GetTeaVariant(), 598, 531);
                }
                else
                {
                    this.SetTeaVariant(setting.C());
                    result = "";
                }
            }
            else
            {
                result = base.ApplySetting(setting);
            }
            return result as string;
        }

        /// <summary>
        /// Sets the key size despite its name: algorithm 1 gives 448, 5 gives 128, 6 gives 2048 and
        /// 8 gives 192. Any other number leaves the key size unchanged.
        /// </summary>
        public void GetSaltString()
        {
            int algorithm = this.GetKeySize2();
            if (algorithm != 1)
            {
                if (algorithm != 5)
                {
                    if (algorithm != 6)
                    {
                        if (algorithm == 8)
                        {
                            this.SetKeySize(192);
                        }
                    }
                    else
                    {
                        this.SetKeySize(2048);
                    }
                }
                else
                {
                    this.SetKeySize(128);
                }
            }
            else
            {
                this.SetKeySize(448);
            }
        }
    }
}

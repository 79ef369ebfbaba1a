/*
 * Subclasses CryptoStreamProcessor and passes 11 as the third constructor argument. It keeps its
 * own tag bytes in tagState.Session rather than the base tag. SetAuthTag passes its data to that
 * buffer, and GetAuthTag reads from it first. ValidateSettings moves the buffer's content to the
 * base class when BodyOnly is false. The static wrapper forwards to CryptVerifyMessageSignature.
 */
namespace Asn1Codec
{
    using System;

    internal sealed class VerifyStream : CryptoStreamProcessor
    {
        private MelmeTro.help.odata.pg_op_dblistsps_rst.HelpPageState tagState;

        internal static bool VerifyMessageSignature(ref nsoftware.Sys.Internal.Public.CRYPT_VERIFY_MESSAGE_PARA verifyPara, uint signerIndex, byte[] signedBlob, ref int decodedLength, IntPtr decoded, int key, char check)
        {
            return nsoftware.Sys.Internal.Public.SystemCrypto.CryptVerifyMessageSignature(ref verifyPara, signerIndex, signedBlob, ref decodedLength, decoded);
        }

        public override void ResetSession()
        {
            base.ResetSession();
            this.tagState.Session.l();
        }

        /// <summary>
        /// Order: if tagState.Session.Q() is positive, its r() is returned. Otherwise, in buffered
        /// mode, GetAuthTagText goes through BufferHelper.Ux, and only then is the base tag used.
        /// </summary>
        public override byte[] GetAuthTag()
        {
            if (this.tagState.Session.Q() > 0)
            {
                return this.tagState.Session.r();
            }
            if (this.GetBufferedMode())
            {
                return BufferHelper.Ux(this.GetAuthTagText());
            }
            return base.GetAuthTag();
        }

        /// <summary>
        /// Otherwise the local tag goes to the base class, as text through SetAuthTagFromHex in
        /// buffered mode or as bytes through base.SetAuthTag. The base call is needed because this
        /// class's own SetAuthTag would only put the bytes back into tagState.Session.
        /// </summary>
        protected internal override void ValidateSettings(bool BodyOnly)
        {
            if (BodyOnly)
            {
                this.tagState.Session.l();
            }
            else if (this.GetBufferedMode())
            {
                this.SetAuthTagFromHex(this.tagState.Session.o());
            }
            else
            {
                base.SetAuthTag(this.tagState.Session.r());
            }
        }

        public override void SetAuthTag(byte[] Data)
        {
            this.tagState.Session.F(Data);
        }

        public VerifyStream(object parentObj, object parent) : base(parentObj, parent, 11)
        {
            this.tagState = new MelmeTro.help.odata.pg_op_dblistsps_rst.HelpPageState();
            object obj2 = new ByteBuffer3();
            this.tagState.Session = (ByteBuffer3) obj2;
        }
    }
}

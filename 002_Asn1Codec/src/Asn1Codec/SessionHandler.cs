/*
 * Runs a line-mode listener that turns incoming text starting with "GET " into client callbacks.
 * Open first runs the stop routine IsSslEnabled, then sets the port and optional host and enables
 * reading. It then picks certificate mode 0 or plain mode 3 from the client's settings. RaiseData
 * forwards data only while the private enabled flag is set, and among this class's members only
 * StopInternal can set that flag to true.
 */
using System;
namespace Asn1Codec {
   internal sealed class SessionHandler : SecureServer {
      private execmodel.Debug.AssertState enabledState;

      public SessionHandler(OAuthClient ac, object ad) : base(ac, ad) {
         enabledState = new execmodel.Debug.AssertState();
         protocolHandler = null;
         this.enabledState.IsEnabled = false;
         protocolHandler = ac;
         SetSingleLineMode(true);
         SetSendBufferSize(SessionBase.DefaultBufferSize);
      }

      public void StopInternal(bool ac) {
         this.enabledState.IsEnabled = ac;
      }

      public bool AcquireMasterThread() {
         return this.enabledState.IsEnabled;
      }

      public void Open(string bx, int ad) {
         // This call clears the enabled flag, so RaiseData drops input after Open until
         // StopInternal(true) is called.
         IsSslEnabled();
         CloseForReconnect();
         SetLocalPort(ad);
         if (!BufferHelper.IsNullOrEmpty(bx)) {
            SetLocalHost(bx);
         }

         this.BooleanToDigit(true);
         Activate(true);
         SetReadEnabled(true);
         if (protocolHandler.IsSslEnabled()) {
            SetOwner(new CertificateHolder(protocolHandler.GetSslCertStoreType(), protocolHandler.GetSslCertStore(), protocolHandler.GetSslCertStorePassword(), protocolHandler.GetSslCertSubject()));
            SetConnectionMode(0);
         } else {
            SetOwner((CertificateHolder)null);
            SetConnectionMode(3);
         }
      }

      public void IsSslEnabled() {
         this.enabledState.IsEnabled = false;
         SetReadEnabled(false);
         ProcessConnection(false, false);
         // Polls every 20 ms until the base reports idle, letting the client check its deadline on
         // each pass.
         while (!IsIdle()) {
            protocolHandler.WaitUntilDeadline();
            WaitForMilliseconds(20);
         }

         Activate(false);
      }

      protected internal override void RaiseData(string bx, byte[] ad, bool af) {
         if (this.enabledState.IsEnabled && ad.Length > 0) {
            string string4 = BufferHelper.UI(ad);
            if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(string4, "GET ", 996, 972)) {
               // Cuts the text starting at index 4, bounded by the IndexFinder result, and hands
               // it to the client with bx.
               string string3 = BufferHelper.o(string4, 4, IndexFinder.o<string, string>(string4, " ", 155, '½'));
               protocolHandler.HandleCallback(bx, string3);
            }
         }
      }

      protected internal override bool HasFreeSlot() {
         return true;
      }

      protected internal override void RaiseAuthenticating(string bx, int ad, bool[] af) {
         af[0] = true;
      }
   }
}

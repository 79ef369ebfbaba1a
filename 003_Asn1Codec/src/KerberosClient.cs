/*
 * Wraps one Kerberos object held in a context and forwards each instance call to a static helper,
 * passing that object plus two fixed numeric arguments. All instance methods share this one object
 * per client. The static methods forward the same way but read no instance state.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec{

  internal sealed class KerberosClient {
    /// <summary>
    /// Set only in the constructor; its KerberosTicket is the first argument of every instance
    /// call.
    /// </summary>
    private SignedDataEncoder2.KerberosContext context;

    public KerberosClient() {
      this.context = new SignedDataEncoder2.KerberosContext();
      Kerberos initial = null;
      this.context.KerberosTicket = initial;
      // The later assignment wins, so the ticket is not left null after construction.
      this.context.KerberosTicket = new Kerberos();
    }
    public void Connect() {
      ConnectionRunner.P(this.context.KerberosTicket, 60, 61);
    }
    /// <summary>
    /// Static, so the flag goes straight to the helper without touching any client's ticket.
    /// </summary>
    public static void ApplyOption(bool enabled) {
      PrivateKeyEntry.ApplyKerberosCache(enabled, 756, 737);
    }
    public static bool ReadOption() {
      bool result = ContentInfoSequence.CheckCachedCredentials(227, 254);
      return result;
    }
    public static void RaiseAlert() {
      VersionedDataSequence.ClearCredentialCache('\u01DF', 423);
    }
    public static int ReadCount() {
      int count = RdnSequence.QueryNativeStatus(544, '\u024F');
      return count;
    }
    public static void ApplyLimit(int limit) {
      ArchiveCompressor.ApplyCredentialExpiry(limit, 749, 670);
    }
    public bool IsConnected() {
      bool connected = KerberosChecker.IsKerberosTarget(this.context.KerberosTicket, 289, 264);
      return connected;
    }
    public void SetTarget(string target) {
      HostLookup.ApplyProtocol(this.context.KerberosTicket, target, 918, 916);
    }
    public void SetCredentials(string user, string password, string domain) {
      PrivateKeyEntry.SetKerberosCredentials(this.context.KerberosTicket, user, password, domain, 475, '\u01AA');
    }
    public void SetStringFlag(string value, bool flag) {
      RssItem.InitCredentials(this.context.KerberosTicket, value, flag, 301, '\u0150');
    }
    public string GetRealm() {
      // The as-cast yields null, rather than throwing, when the helper returns something other
      // than a string.
      return ClampHelper.g(this.context.KerberosTicket, '\u01C2', 435) as string;
    }
    public System.IntPtr GetHandle() {
      System.IntPtr handle = HandleReader.U(this.context.KerberosTicket, 37, 23);
      return handle;
    }
    public void SetHandle(System.IntPtr handle) {
      HandleWriter.e(this.context.KerberosTicket, handle, '\0', 70);
    }
    public bool ProcessToken(string target, bool first, bool mutual, byte[] input, out byte[] output) {
      // The output array is filled by the helper's out argument, and the helper's bool is returned
      // unchanged.
      bool result = BitInputBuffer.l(this.context.KerberosTicket, target, first, mutual, input, out output, 500, 440);
      return result;
    }
    public byte[] ReadTicket(byte[] data) {
      // A result that is not a byte array comes back as null because of the as-cast.
      return SubjectAltNameSequence.SignData(this.context.KerberosTicket, data, 654, 720) as byte[];
    }
    public void SendTicket(byte[] data, byte[] signature) {
      SignedDataEncoder2.VerifyKerberosSignature(this.context.KerberosTicket, data, signature, '\u03E9', 899);
    }
    public string LookupPrincipal(string name) {
      // Unlike GetRealm, this cast throws InvalidCastException for a non-string result, though a
      // null result passes through as null.
      return (string)EntryAttributes.s(this.context.KerberosTicket, name, '\u03D1', 985);
    }

    internal sealed class PendingBatches {
      /// <summary>
      /// The constructor leaves this null until a caller assigns a list.
      /// </summary>
      internal System.Collections.Generic.List<System.Collections.Generic.List<NameValueAttribute>> Batches;
      internal PendingBatches() {
      }
    }
  }
}

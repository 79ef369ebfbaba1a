namespace Asn1Codec {
  /// <summary>
  /// The listener of the RC2 component SymmetricCipher4 (ProgressObserver is its empty base):
  /// the status and progress its NotifyStatus and NotifyProgress hand on.
  /// </summary>
  public interface CipherProgressListener {
    void ReportStatus(int code, string text);
    void ReportTotal(long count, int percent);
  }
}

namespace Asn1Codec {
  public interface CipherProgressListener {
    void ReportStatus(int code, string text);
    void ReportTotal(long count, int percent);
  }
}

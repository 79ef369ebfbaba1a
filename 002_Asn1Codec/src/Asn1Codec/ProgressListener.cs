using System;

using MelmeTro;
namespace Asn1Codec {
  /// <summary>
  /// Both callbacks are empty by default, so a subclass overrides only the notices it needs.
  /// </summary>
  public abstract class ProgressListener : ProgressListenerBase {
		public virtual void ReportCount(long p0, int p1) {}
		public virtual void ReportProgress(int p0, String p1) {}
		protected ProgressListener() {}
  }
}

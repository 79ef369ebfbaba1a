/*
 * Routes ProgressListenerBase error and progress callbacks to ReportProgress and ReportCount,
 * which do nothing unless a subclass overrides them.
 */
using System;

using MelmeTro;
namespace Asn1Codec {
  public abstract class ProgressListener : ProgressListenerBase {
		void ProgressListenerBase.OnError(int p0, string p1) { this.ReportProgress(p0, p1); }
		void ProgressListenerBase.OnProgress(long p0, int p1) { this.ReportCount(p0, p1); }
		public virtual void ReportCount(long p0, int p1) {}
		public virtual void ReportProgress(int p0, String p1) {}
		protected ProgressListener() {}
  }
}

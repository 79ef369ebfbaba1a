/*
 * Routes CipherListener2 error and progress callbacks to ReportStatus and ReportCount, which are
 * empty hooks a subclass overrides to receive them.
 */
using System;

using MelmeTro;
namespace Asn1Codec {
  public abstract class ProgressNotifier2 : CipherListener2 {
		void CipherListener2.OnError(int p0, string p1) { this.ReportStatus(p0, p1); }
		void CipherListener2.OnProgress(long p0, int p1) { this.ReportCount(p0, p1); }
		public virtual void ReportCount(long p0, int p1) {}
		public virtual void ReportStatus(int p0, String p1) {}
		protected ProgressNotifier2() {}
  }
}

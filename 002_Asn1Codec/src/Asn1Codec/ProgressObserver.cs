/*
 * Supplies empty ReportTotal and ReportStatus hooks, so a subclass overrides only the events it
 * needs.
 */
using System;

using MelmeTro;
namespace Asn1Codec {
  public abstract class ProgressObserver : CipherProgressListener {
		public virtual void ReportTotal(long p0, int p1) {}
		public virtual void ReportStatus(int p0, String p1) {}
		protected ProgressObserver() {}
  }
}

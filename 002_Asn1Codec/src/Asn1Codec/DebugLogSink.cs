/*
 * Forwards debug text to the given log service under the "Debug" label, silently dropping it when
 * the service is null.
 */
using System;



namespace Asn1Codec {
    internal sealed class DebugLogSink:ConnectionOptions3 {
        internal MelmeTro.MIRORELLogService logService=null;
        internal DebugLogSink(MelmeTro.MIRORELLogService c) {
            this.logService=c;
        }
        public void LogDebug(String c) {
            bool d=this.logService==null;
            if(!d) {
                this.logService.Log("Debug",c);
            }
        }
    }
}

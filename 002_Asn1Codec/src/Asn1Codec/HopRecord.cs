using System;

namespace Asn1Codec {
    /// <summary>
    /// Holds one hop of a trace. Address, latency and host name live in the state object, which
    /// Clone copies for the clone.
    /// </summary>
    internal sealed class HopRecord : ICloneable {

        private execmodel.ConditionExecutor.ConditionState state = new execmodel.ConditionExecutor.ConditionState();

        public HopRecord(string address, string targetText, int latency) {
            state.Name = address;
            target = targetText;
            state.Position = latency;
        }
        internal long sendTime = 0;
        public HopRecord() {
            state.Name = "";
            target = "";
            state.Position = 0;
            hopIndex = 0;
            state.Alias = "";
        }
        private string target;
        public string GetAddress() {
            return state.Name;
        }
        public string GetTarget() {
            return target;
        }
        private int hopIndex;
        public int GetLatency() {
            return state.Position;
        }
        public int GetHopIndex() {
            return hopIndex;
        }
        public string GetHostName() {
            return state.Alias;
        }
        public void SetAddress(string value) {
            state.Name = value;
        }
        public void SetTarget(string value) {
            target = value;
        }
        public void SetLatency(int value) {
            state.Position = value;
        }
        public void SetHopIndex(int value) {
            hopIndex = value;
        }
        public void SetHostName(string value) {
            state.Alias = value;
        }
        /// <summary>
        /// The clone gets its own copy of the state object, so setting the address, latency or
        /// host name on the clone leaves the original as it was.
        /// </summary>
        public object Clone()
        {
          HopRecord copy = (HopRecord)MemberwiseClone();
          copy.state = state.Copy();
          return copy;
        }
    }
}

/*
 * Relays server events to a ByteLookupTablesB target kept in a SequenceHolder, and does nothing
 * further for any event when that target is null. The prompt, log and reconnect overrides only
 * pass their arguments unchanged to the target. The connection-error, status and closed raisers
 * first run the base implementation, then forward to the target, then write a level-3 log line
 * through the target's G, built by TextValue2.JoinStrings. OnErrorReported runs the base and logs
 * but calls no other target handler.
 */
namespace Asn1Codec
{
    internal sealed class ServerEventForwarder : ServerEventBase
    {
        /// <summary>
        /// Holds the target; its Sequence stays null when the constructor receives null, which
        /// turns every override into a no-op apart from the base calls.
        /// </summary>
        private readonly DsaKeyFromSequence.SequenceHolder holder;

        public ServerEventForwarder(ByteLookupTablesB target, object first, object second) : base(first, second)
        {
            holder = new DsaKeyFromSequence.SequenceHolder();

            IGatewayEventSink sink = target;
            // Casting the sink back with as yields the same target reference, or null when target
            // is null, so no exception is thrown here.
            holder.Sequence = sink as ByteLookupTablesB;
        }

        protected internal override void OnHostKeyPrompt(byte[] data, string text1, string text2, string text3, string text4, string text5, bool[] flags)
        {
            // With no target the prompt is dropped; the flags array is passed by reference, so any
            // values the target writes into it reach the caller.
            bool hasTarget = holder.Sequence != null;
            if (hasTarget)
            {
                holder.Sequence.D(data, text1, text2, text3, text4, text5, flags);
            }
        }

        protected internal override void LogMessage(string message)
        {
            bool hasTarget = holder.Sequence != null;
            if (hasTarget)
            {
                holder.Sequence.Uw(message);
            }
        }

        protected internal override void OnKeyboardPrompt(string text1, string text2, string text3, string[] items, bool flag)
        {
            bool hasTarget = holder.Sequence != null;
            if (hasTarget)
            {
                holder.Sequence.y(text1, text2, text3, items, flag);
            }
        }

        protected internal override void OnReconnectAttempt(string name, int value1, int value2, int value3, int value4, int value5, int value6, int value7, bool[] flags)
        {
            bool hasTarget = holder.Sequence != null;
            if (hasTarget)
            {
                holder.Sequence.p(name, value1, value2, value3, value4, value5, value6, value7, flags);
            }
        }

        public override void RaiseConnectionError(int code, string description)
        {
            // The base call comes first, so base behaviour runs even when there is no target, and
            // it runs before the target sees the event.
            base.RaiseConnectionError(code, description);
            bool hasTarget = holder.Sequence != null;
            if (hasTarget)
            {
                holder.Sequence.pv(code, description);
                ByteLookupTablesB target = holder.Sequence;
                int level = 3;
                // The parts alternate labels and values, and code is boxed as an int; JoinStrings
                // receives the array together with its own extra arguments.
                object parts = new object[]{"FireConnected code:", code, " description:", description};
                target.G(level, TextValue2.JoinStrings((object[])parts, 41, '8'));
            }
        }

        public override void RaiseStatus(string connectionEvent, int statusCode, string description, string connectionInfo)
        {
            base.RaiseStatus(connectionEvent, statusCode, description, connectionInfo);
            bool hasTarget = holder.Sequence != null;
            if (hasTarget)
            {
                holder.Sequence.DT(connectionEvent, statusCode, description);
                ByteLookupTablesB target = holder.Sequence;
                int level = 3;
                object parts = new object[]{"FireConnectionStatus connectionEvent:", connectionEvent, " statusCode:", statusCode, " description:", description, " connectionInfo:", connectionInfo};
                target.G(level, TextValue2.JoinStrings((object[])parts, 331, 'Ś'));
            }
        }

        public override void RaiseClosed(int code, string description)
        {
            base.RaiseClosed(code, description);
            bool hasTarget = holder.Sequence != null;
            if (hasTarget)
            {
                holder.Sequence.pD(code, description);
                ByteLookupTablesB target = holder.Sequence;
                int level = 3;
                object parts = new object[]{"FireDisConnected code:", code, " description:", description};
                target.G(level, TextValue2.JoinStrings((object[])parts, 1004, 'Ͻ'));
            }
        }

        public override void OnErrorReported(int code, string description)
        {
            // Unlike the other raisers, no target handler is called here, so the error reaches the
            // target only as a level-3 log line.
            base.OnErrorReported(code, description);
            bool hasTarget = holder.Sequence != null;
            if (hasTarget)
            {
                ByteLookupTablesB target = holder.Sequence;
                int level = 3;
                object parts = new object[]{"FireError code:", code, " description:", description};
                target.G(level, TextValue2.JoinStrings((object[])parts, 97, 'p'));
            }
        }
    }
}

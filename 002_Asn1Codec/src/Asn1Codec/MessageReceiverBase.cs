/*
 * Defines an abstract Asn1Value subtype whose virtual callbacks for status, errors, warnings,
 * info, sessions, completed requests, data, resets, files and messages all have empty bodies. A
 * subclass overrides only the notifications it wants, and the rest are silently ignored.
 */
namespace Asn1Codec
{
    /// <summary>
    /// Abstract and without fields, so it adds no state to Asn1Value and is used only through a
    /// subclass.
    /// </summary>
    public abstract class MessageReceiverBase : Asn1Value
    {
        public virtual void OnStatusChanged(int status, string description)
        {
        }
        public virtual void OnErrorReported(string source, int code, string message)
        {
        }
        public virtual void OnWarningRaised(int code, string message)
        {
        }
        public virtual void OnInfoReported(int code, string message)
        {
        }
        public virtual void OnSessionStarted(string name, string user, string address, string protocol, int port, int timeout, int flags, string details, int[] options)
        {
        }
        public virtual void OnRequestCompleted(string id, int status, int length, string message)
        {
        }
        public virtual void OnDataReceived(int channel, byte[] buffer, int offset, int count, string source, string target, int flags)
        {
        }
        public virtual void OnReset()
        {
        }
        public virtual void OnFileReceived(byte[] data, string fileName, string contentType, string path, bool[] accepted)
        {
        }
        /// <summary>
        /// Like every callback here, the base body does nothing, so an override need not call it.
        /// </summary>
        public virtual void OnMessageReceived(string message)
        {
        }
    }
}

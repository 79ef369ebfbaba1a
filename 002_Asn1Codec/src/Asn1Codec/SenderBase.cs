/*
 * Declares an abstract sender base with internal buffer, session, handler and counter fields,
 * leaving connecting, authenticating, subscribing, dispatching and routing to subclasses.
 */
namespace Asn1Codec {
	using MelmeTro;

	internal abstract partial class SenderBase : KeyOptions {

        internal ByteBuffer3 Outbox;
        internal KeyringManager Session;
        internal ByteBuffer3 Header;
        internal int RetryCount6;
        internal ByteBuffer3 Payload;
        internal int Sequence;
        internal ByteBuffer3 Footer;
        internal int Length;
        internal ChannelBase2 Handler;

		public abstract void SetUser(string AuthMode);

		public abstract void SendMessage(string AuthMode, string OAuthClientId, string OAuthClientSecret, int CallbackURL, int Verifier, string OAuthAccessToken, string OAuthRefreshToken, string ExpiresIn, bool ReturnURL);

        /// <summary>
        /// Returns the same key type that Route takes as its first argument.
        /// </summary>
        public abstract PgpKey2 FindEndpoint(string FilterStatement);

		public abstract void Connect(string FilterStatement, string Token, string RefreshToken, string Verifier, string OAuthToken, string AuthMode, int ExpiresIn, int ExpiresAt);

		public abstract void Disconnect(string OAuthClientId);

		public abstract void Authenticate(string VALS);

		public abstract void Subscribe(string Verifier);

		public abstract void Dispatch(EntryList stat);

		/// <summary>
		/// Overloads Dispatch; the compiler picks between the EntryList and OpenPgpPacket versions
		/// by the argument's static type.
		/// </summary>
		public abstract void Dispatch(OpenPgpPacket parsed);

		public abstract void Route(PgpKey2 result, bool useLastHeartBeatTime, bool limitCount);
        /// <summary>
        /// Passes its argument unchanged to the KeyOptions constructor and sets none of the fields
        /// declared here.
        /// </summary>
        public SenderBase(object ac):base(ac) {
        }
    }
}

/*
 * Joins authorization id, user and password with NUL characters and, when T is not -1, passes the
 * text through TextByteUtil.J with that mode.
 */
namespace kwo170n
{
	internal sealed class SaslPlainMechanism : SaslMechanism
	{
		internal static int[] S;

		public override string cj(string user, string password, string authorizationId)
		{
			object message = authorizationId + '\0' + user + '\0' + password;
			if (base.T != -1)
			{
				message = TextByteUtil.J(base.T, message as string);
			}
			return message as string;
		}
	}
}

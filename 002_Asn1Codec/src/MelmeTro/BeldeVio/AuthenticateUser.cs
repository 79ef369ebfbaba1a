/*
 * Defines an operation that checks the username and password inputs and, on success, installs a
 * principal for that user on the current HTTP context.
 */
using MelmeTro;

namespace MelmeTro.BeldeVio
{
	/// <summary>
	/// Authenticates the user name and password given in the request
	/// and, when they are valid, attaches the user to the current HTTP context.
	/// </summary>
	public class AuthenticateUser : MIRORELOperation 
	{
		public string Info()
		{
			// The description marks both inputs as required, matching the two values Exec reads.
			return Asn1Codec.MessageFormatter.Concat<string, string, string>("<mirorel:info desc='This authenticates a given user in the request.'>" , Asn1Codec.MirorelSupport.MirorelNamespaceDecl , "<input name='username' desc='The user name to authenticate.' required='true' /><input name='password' desc='The user password to authenticate.' required='true' /></mirorel:info>", '˩', 709);
		}

		public void Exec(MIRORELContext mirorelContext)
		{
			if (Asn1Codec.TableInfoCollection.ValidateCredentials<string, string>(mirorelContext.GetInput("username"), mirorelContext.GetInput("password"), 540, 519)) 
			{ 
				// The identity reuses the same two inputs, and the principal gets an empty role
				// list.
				var iden = new System.Net.HttpListenerBasicIdentity(mirorelContext.GetInput("username"), mirorelContext.GetInput("password"));
				var prin = new System.Security.Principal.GenericPrincipal(iden, new string[] { });
				Asn1Codec.HttpContextHelper.SetUser<System.Security.Principal.IPrincipal, System.Web.HttpContext>(Asn1Codec.CertificateSequence.GetHttpContext('ʲ', 667), prin, 638, 'ɺ');
			}
			else
			{
				// When validation fails, nothing is attached to the context and the caller gets
				// this exception instead.
				throw new MIRORELException("mirorelAuthenticateUser", "User credentials were not validated.");
			}
		}
	}
}

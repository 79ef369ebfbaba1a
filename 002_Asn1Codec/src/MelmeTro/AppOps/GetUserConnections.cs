/*
 * Looks up one user connection by the username and connectionname inputs. When a UserConnection is
 * found, it pushes a single item with the user name, connection name and connection string. When
 * none is found, nothing is pushed and no error is raised.
 */
namespace MelmeTro.AppOps
{
	/// <summary>
	/// 사용자 연결 정보를 반환하는 MIROREL operation 구현.
	/// </summary>
	public class GetUserConnections : Asn1Codec.OracleSchemaBuilder, MelmeTro.MIRORELOperation
	{
		#region Membmers
		/// <summary>
		/// 사용자 연결을 찾아 MIRORELItem에 push한다.
		/// </summary>
		public void Exec(MIRORELContext context)
		{
			var user = Asn1Codec.UserConnection.Find(context, context.GetInput("username"), context.GetInput("connectionname"));
			// The type test also rejects null, so a missing match gives an empty result.
			if ((user is Asn1Codec.UserConnection))
			{
				context.SetOutput("username", user.GetUserName());
				context.SetOutput("connectionname", user.GetConnectionName());
				context.SetOutput("connectionstring", user.GetConnectionString());
				context.PushItem();
			}
		}
		/// <summary>
		/// 인터페이스 정보(MIRORELOperation)을 반환.
		/// </summary>
		public System.String Info()
		{
			// Declares both inputs as required, along with the three outputs that Exec sets.
			System.ICloneable info = "<mirorel:info desc='Get the user connection.'>"
				 + "<input name='username' description='The user identifier.' required='true'/>"
				 + "<input name='connectionname' description='The connection name.' required='true'/>"
				 + "<output name='username' description='The user identifier.'/>"
				 + "<output name='connectionname' description='The token for the user.'/>"
				 + "<output name='connectionstring' description='The HTTP methods that are allowed by this user.'/>"
				 + "</mirorel:info>";
			return (System.String)info;
		}
		#endregion
		#region Ctor
		/// <summary>
		/// 아무짓도 안함.
		/// </summary>
		public GetUserConnections()
		{
		}
		#endregion
	}
}

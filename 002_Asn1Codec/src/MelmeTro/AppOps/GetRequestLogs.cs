namespace MelmeTro.AppOps
{
	/// <summary>
	/// 요청에 대한 로그를 반환.
	/// </summary>
	public class GetRequestLogs : Asn1Codec.OracleSchemaBuilder, MelmeTro.MIRORELOperation
	{
		#region MIRORELOperation
		/// <summary>
		/// db를 체크하여 MIRORELItem 개수 만큼 push.
		/// </summary>
		public void Exec(MIRORELContext context)
		{
			// "id" is passed as the key column, and comps_1 maps columns to the types used when
			// reading values.
			Asn1Codec.TypedStack<string> appRequestColumns;
			Asn1Codec.TypedHashtable<string, string> comps_1 = new Asn1Codec.TypedHashtable<string, string>();
			comps_1.Put("timestamp", "datetime");
			comps_1.Put("id", "int");
			comps_1.Put("bytes", "long");
			appRequestColumns = new Asn1Codec.TypedStack<string>();
			appRequestColumns.Add("id");
			// Exec and QueryRequests both map "id" to int, so the two paths
			// type columns the same way.
			ExecuteODataSelect(context, "requests", "app_requests", appRequestColumns, comps_1);
		}
		/// <summary>
		/// 요청 로그를 조회하여 목록으로 반환.
		/// </summary>
		public static Asn1Codec.TypedStack<MelmeTro.MIRORELItem> QueryRequests(MIRORELContext context, string select, string filter, string top, string skip, string orderBy)
		{
			MelmeTro.AppOps.GetRequestLogs op = new MelmeTro.AppOps.GetRequestLogs();
			// The static helper builds its own instance and initialises it first, since
			// SelectItems relies on the base class state.
			op.EnsureInitialized(context);
			Asn1Codec.TypedHashtable<string, string> comps_1 = new Asn1Codec.TypedHashtable<string, string>();
			comps_1.Put("timestamp", "datetime");
			comps_1.Put("id", "int");
			comps_1.Put("bytes", "long");
			Asn1Codec.TypedStack<string> appRequestColumns_1 = new Asn1Codec.TypedStack<string>();
			appRequestColumns_1.Add("id");
			// Returns null if SelectItems yields anything other than a TypedStack of MIRORELItem.
			return op.SelectItems(context, "app_requests", "app_requests", select, filter, top, skip, orderBy, appRequestColumns_1, comps_1);
		}
		/// <summary>
		/// 결과물 정의.
		/// </summary>
		public System.String Info()
		{
			System.IComparable info = "<mirorel:info desc='Gets the request log.'>"
				 + "<input name='select' desc='Selected column'/>"
				 + "<input name='filter' desc='Filter'/>"
				 + "<input name='top' desc='top'/>"
				 + "<input name='skip' desc='skip'/>"
				 + "<input name='orderby' desc='orderby'/>"
				 + "<output name='id' description='The Id of the request.'/>"
				 + "<output name='url' description='The URL of the request.'/>"
				 + "<output name='timestamp' description='The time when the request was handled.'/>"
				 + "<output name='method' description='The HTTP method.'/>"
				 + "<output name='user' description='The user.'/>"
				 + "<output name='remoteip' description='The remote IP address from the request.'/>"
				 + "<output name='script' description='The remote script.'/>"
				 + "<output name='bytes' description='The size of the request.'/>"
				 + "</mirorel:info>";
			return (System.String)info;
		}
		#endregion
		#region Ctor
		/// <summary>
		/// 아무짓도 안함.
		/// </summary>
		public GetRequestLogs()
		{
		}
		#endregion
	}
}

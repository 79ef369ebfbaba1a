/*
 * Builds a map of UserAccount objects keyed by a value derived from each user name, then pushes
 * one item per entry with the account's name, token, flags, limits and a count. A non-empty
 * userName input looks up only that account. Otherwise the meta item's OData attributes drive a
 * parameterised select over app_users. That select may be preceded by a count query and followed
 * by adding user names found in app_requests as bare accounts. Storage opened for the select is
 * closed in finally, and failures in the listing path are wrapped in a MIRORELException.
 */
namespace MelmeTro.AppOps
{
	/// <summary>
	/// db를 조회하여 (userName,authToken,method,active) 한 레코드씩 push한다.
	/// </summary>
	public class GetUsers : Asn1Codec.OracleSchemaBuilder, MelmeTro.MIRORELOperation
	{
		#region MIRORELOperation
		/// <summary>
		/// 사용자 목록을 조회하여 한 레코드씩 push한다.
		/// </summary>
		public void Exec(MIRORELContext context)
		{
			var result = new Asn1Codec.ObjectHashtable();
			System.Boolean includeExternalUsers = Asn1Codec.StringUtil.ToBoolean(context.GetInput("includeExternalUsers"), false);
			// Stays -1 unless a count was requested; when set, it is the count written with each
			// row in the listing path.
			System.Int32 cnt = -1;
			// A direct name lookup skips counting, paging and external users. An unknown name
			// leaves the map empty, so nothing is pushed.
			if (!Asn1Codec.StringUtil.IsNullOrEmpty(context.GetInput("userName")))
			{
				var user = Asn1Codec.UserAccount.FindUserByName(context, context.GetInput("userName"));
				if (user != null)
				{
					result.Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(user.GetUserName(), 909, 954), user);
				}
			}
			else
			{
				var item = context.GetMetaItem();
				EvdeFen.OData.ODataParser parsed = null;
				string filter = item.GetAttr("odata:filter");
				System.String top = "";
				System.String skip = "";
				// top and skip are kept only when they parse to a non-negative number: "10" is
				// kept, while "-1" or "abc" leave the value empty.
				if (Asn1Codec.StringUtil.ToInt(item.GetAttr("odata:top"), -1) > -1)
				{
					top = item.GetAttr("odata:top");
				}
				if (Asn1Codec.StringUtil.ToInt(item.GetAttr("odata:skip"), -1) > -1)
				{
					skip = item.GetAttr("odata:skip");
				}
				var orderBy = Asn1Codec.StringUtil.rj(item.GetAttr("odata:orderby"), "username asc");
				var navigation = Asn1Codec.StringUtil.rj(item.GetAttr("odata:navigation"), "app_users");
				try
				{
					if (Asn1Codec.DatabaseConnector.IsCountRequested(context))
					{
						// The count query reuses the filter but has no top, skip or ordering, so
						// cnt is the filtered total, not the page size.
						var countParsed = EvdeFen.OData.ODataParser.ParseSelect("app_users/$count", "app_users", null, filter, null, null, null, (Asn1Codec.TypedStack<string>)null, (Asn1Codec.TypedHashtable<string, string>)null);
						var countStatement = Asn1Codec.DatabaseConnector.BuildSql(countParsed.Statement);
						cnt = Asn1Codec.UserAccount.CountUsers(context, countStatement, callGetParameterCollection(countParsed));
						// A count-only request pushes a single item that holds just the count, and
						// returns before any rows are loaded.
						if (Asn1Codec.DatabaseConnector.IsCountOnly(context))
						{
							context.SetOutput("count", "" + cnt);
							context.PushItem();
							return;
						}
					}
					parsed = EvdeFen.OData.ODataParser.ParseSelect(navigation, "app_users", "*", filter, top, skip, orderBy, (Asn1Codec.TypedStack<string>)null, (Asn1Codec.TypedHashtable<string, string>)null);
					var statement = Asn1Codec.DatabaseConnector.BuildSql(parsed.Statement);
					System.Object item1 = null;
					// The storage is created for the context's port id and is closed in finally
					// even if the query throws.
					var storage = Asn1Codec.DatabaseConnector.CreateStorage(context, Asn1Codec.DatabaseConnector.GetPortId(context));
					try
					{
						storage.Open();
						// Only a DatabaseSettingsStorage runs the parsed statement. Any other
						// storage loads all users without the statement, so filter, paging and
						// ordering are not passed to it.
						if (((object)storage is Asn1Codec.DatabaseSettingsStorage))
						{
							item1 = Asn1Codec.UserAccount.QueryUsers((Asn1Codec.DatabaseSettingsStorage)(object)storage, statement, callGetParameterCollection(parsed));
						}
						else
						{
							item1 = Asn1Codec.UserAccount.LoadAllUsers(storage);
						}
					}
					finally
					{ storage.Close(); }
					// A null, differently typed or empty result adds nothing.
					if ((item1 is Asn1Codec.TypedStack<Asn1Codec.UserAccount>) && (((Asn1Codec.TypedStack<Asn1Codec.UserAccount>)item1).GetCount() > 0))
					{
						foreach (Asn1Codec.UserAccount u in (Asn1Codec.TypedStack<Asn1Codec.UserAccount>)item1)
						{
							result.Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(u.GetUserName(), 777, 830), u);
						}
					}

					if (includeExternalUsers)
					{
						// Initialises the inherited state before Connection is used below.
						this.EnsureInitialized(context);
						Asn1Codec.DataNode users = null;
						string filter1 = context.GetInput("externalUsersFilter");
						// With externalUsersFilter set, the user column of app_requests is
						// selected through the OData parser, reusing top and skip, and the
						// parameters are bound on Connection. Without it, every distinct user is
						// read.
						if (!Asn1Codec.StringUtil.IsNullOrEmpty(filter1))
						{
							parsed = EvdeFen.OData.ODataParser.ParseSelect("app_requests", "app_requests", "user", filter1, top, skip, "user asc", (Asn1Codec.TypedStack<string>)null, (Asn1Codec.TypedHashtable<string, string>)null);
							statement = Asn1Codec.DatabaseConnector.BuildSql(parsed.Statement);
							Asn1Codec.DatabaseConnector.BindParameters(Connection, parsed.ParameterNames, parsed.ParameterValues, parsed.ParameterTypeMap);
						}
						else
						{
							statement = "SELECT DISTINCT [user] FROM app_requests";
						}
						try
						{
							users = Connection.QueryRows(statement);
							while (users.Read())
							{
								// Column 0 holds the user name. Null or empty names are skipped.
								var username = (System.String)users.GetValue(0);
								if (!Asn1Codec.StringUtil.IsNullOrEmpty(username))
								{
									// An external user becomes a new account with only the name
									// set; its other fields are whatever a new UserAccount holds.
									var extUser = (new Asn1Codec.UserAccount());
									extUser.SetUserName(username);
									if (!(result.ContainsKey(MelmeTro.includes.infoModal_rst.GetPathPart<string>(extUser.GetUserName(), 6, 49))))
									{
										result.Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(extUser.GetUserName(), 143, 184), extUser);
									}
								}
							}
						}
						finally { if (users != null) users.Close(); }
					}
				}
				catch (System.Exception e) { throw new MIRORELException("GetUser", Asn1Codec.MimeCodecException.GetExceptionText(e)); }
			}
			if (result.GetCount() > 0)
			{
				// One item is pushed for each stored account, in the order the key list enumerates
				// them.
				var keys = result.GetKeyList();
				while (keys.HasNext())
				{
					var user = ((Asn1Codec.UserAccount)result.Get(keys.Next()));
					context.SetOutput("username", user.GetUserName());
					context.SetOutput("authtoken", user.GetAuthToken());
					context.SetOutput("active", Asn1Codec.StringUtil.BoolToString(user.IsActive()));
					context.SetOutput("method", user.GetMethod());
					context.SetOutput("maxrequest", Asn1Codec.StringUtil.RG(user.GetMaxRequest()));
					context.SetOutput("maxconcurrent", Asn1Codec.StringUtil.RG(user.GetMaxConcurrent()));
					context.SetOutput("isgroup", Asn1Codec.StringUtil.BoolToString(user.IsGroup()));
					// Every row repeats the requested total when a count was computed, otherwise the
					// number of users in the map, which includes external users.
					context.SetOutput("count", (cnt > -1 ? cnt : result.GetCount()) + "");
					context.PushItem();
				}
			}
		}
		/// <summary>
		/// 결과물 정의.
		/// </summary>
		public System.String Info()
		{
			var info = "<mirorel:info desc='Gets the users.'>"
			 + "<input name='username' description='The user identifier.'/>"
			 + "<input name='includeExternalUsers' def='false' description=''/>"
			 + "<input name='externalUsersFilter' def='' description=''/>"
			 + "<output name='username' description='The user identifier.'/>"
			 + "<output name='authtoken' description='The token for the user.'/>"
			 + "<output name='method' description='The HTTP methods that are allowed by this user.'/>"
			 + "<output name='active' description='The user active state.'/>"
			 + "<output name='maxrequest' description='The HTTP methods that are allowed by this user.'/>"
			 + "<output name='maxconcurrent' description='The HTTP methods that are allowed by this user.'/>"
			 + "<output name='isgroup' description='The user is group or not.'/>"
			 + "</mirorel:info>";
			return info;
		}
		/// <summary>
		/// Turns the parser's parameter values into positional query parameters named "1", "2" and
		/// so on, in index order, each set to data type 16. If either the names or the values are
		/// null, an empty collection is returned.
		/// </summary>
		private EvdeFen.Sql.QueryParameterCollection callGetParameterCollection(EvdeFen.OData.ODataParser parsed)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.QueryParameter> collParam = new EvdeFen.Sql.QueryParameterCollection();
			if ((parsed.ParameterNames != null) && (parsed.ParameterValues != null))
			{
				// The loop is bounded by the name count and reads the value at the same index, so
				// the value list must hold at least as many entries as the name list.
				for (var i = 0; i < parsed.ParameterNames.GetCount(); i++)
				{
					EvdeFen.Sql.QueryParameter param;
					(param = new EvdeFen.Sql.QueryParameter((i + 1) + "", parsed.ParameterValues.ReadAt(i).Value)).SetDataType(16);
					collParam.Add(param);
				}
			}
			return (EvdeFen.Sql.QueryParameterCollection)collParam;
		}
		#endregion
		#region Ctor
		/// <summary>
		/// 아무짓도 안함.
		/// </summary>
		public GetUsers()
		{
		}
		#endregion
	}
}

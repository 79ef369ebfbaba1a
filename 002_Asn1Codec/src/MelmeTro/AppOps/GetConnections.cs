/*
 * Reads the stored "Connections" entries through an ApiSession storage and exposes them in two
 * ways: Exec pushes one output item per connection, and BuildConnectionInfo returns a single
 * hashtable. The array made from each entry value with the '|' character is read as provider name,
 * connection string and, when there is a third element, the master flag. Any other element count
 * is logged as invalid. Both paths open the storage before loading, close it in finally and wrap
 * any failure in a MIRORELException. The static helpers find a DriverInfo by provider name or by
 * driver class, either to get the provider class or to rebuild a connection string.
 */
namespace MelmeTro.AppOps
{
	/// <summary>
	/// 데이터 연결 정보를 반환하는 MIROREL operation 구현.
	/// </summary>
	public class GetConnections : MelmeTro.MIRORELOperation
	{
		#region MIRORELOperation 멤버

		/// <summary>
		/// 연결 정보를 한 건씩 push.
		/// </summary>
		public void Exec(MIRORELContext context)
		{
			string[] data;
			Asn1Codec.ArrayListEnumerator ee;
			Asn1Codec.TypedHashtable<string, string> conns;
			string connFilter = Asn1Codec.StringUtil.rj(context.GetInput("name"), "");
			// A new storage is created on each call. It is used as an ApiSession and is closed in
			// finally only when it is one.
			object storage = Asn1Codec.DatabaseConnector.CreateStorage(context);
			try
			{
				(storage as Asn1Codec.ApiSession).Open();
				// Loads all stored connections as a map from connection name to its info string.
				conns = ((Asn1Codec.ApiSession)storage).LoadFiltered("Connections", false);
				ee = Asn1Codec.StringUtil.Fl<string, string>(conns);
				while (ee.HasNext())
				{
					string connName = (string)ee.Next();
					string cinfo = conns.Get2(connName);
					data = Asn1Codec.StringUtil.x(cinfo, false, '|', true);
					// An empty connFilter lets every connection through. Otherwise only the entry
					// whose name matches it is written.
					if (!Asn1Codec.StringUtil.IsNullOrEmpty(connFilter) && !Asn1Codec.StringUtil.AreEqual(connFilter, connName))
					{
						continue;
					}
					// Two parts mean no master flag was stored, so ismaster defaults to "false".
					// With three parts the third value is passed through as given.
					if (data.Length == 2)
					{
						context.SetOutput("name", connName);
						context.SetOutput("providername", data[0]);
						context.SetOutput("providerclass", GetProviderClass(data[0]));
						context.SetOutput("connectionstring", data[1]);
						context.SetOutput("ismaster", "false");
					}
					else if (data.Length == 3)
					{
						context.SetOutput("name", connName);
						context.SetOutput("providername", data[0]);
						context.SetOutput("providerclass", GetProviderClass(data[0]));
						context.SetOutput("connectionstring", data[1]);
						context.SetOutput("ismaster", data[2]);
					}
					else
					{
						((MelmeTro.MIRORELLogService)context.GetService("log.service")).LogError("Invalid connection info: " + cinfo);
					}
					// One item is pushed for each connection that passes the filter.
					context.PushItem();
				}
			}
			catch (System.Exception e) { throw new MIRORELException("GetConnections", Asn1Codec.MimeCodecException.GetExceptionText(e)); }
			finally { if ((storage as Asn1Codec.ApiSession) != null) (storage as Asn1Codec.ApiSession).Close(); }
		}
		/// <summary>
		/// 연결 정보를 한 Record로 반환하는 함수.
		/// </summary>
		public static Asn1Codec.TypedHashtable<string, string> BuildConnectionInfo(MIRORELContext context, string connFilter)
		{
			Asn1Codec.TypedHashtable<string, string> Result = new Asn1Codec.TypedHashtable<string, string>();
			object storage = Asn1Codec.DatabaseConnector.CreateStorage(context);
			try
			{
				((Asn1Codec.ApiSession)storage).Open();
				Asn1Codec.TypedHashtable<string, string> conns = (storage as Asn1Codec.ApiSession).LoadFiltered("Connections", false);
				// conncount is the total loaded before filtering: five stored connections with a
				// filter that matches one still give "5", and an empty store gives "0".
				Result.Put("conncount", "" + conns.GetCount());
				Asn1Codec.ArrayListEnumerator ee = Asn1Codec.StringUtil.Fl<string, string>(conns);
				while (ee.HasNext())
				{
					string connName = (string)ee.Next();
					string cinfo = conns.Get2(connName);
					string[] data = Asn1Codec.StringUtil.x(cinfo, false, '|', true);
					if (!Asn1Codec.StringUtil.IsNullOrEmpty(connFilter) && !Asn1Codec.StringUtil.AreEqual(connFilter, connName))
					{
						continue;
					}
					// Every matching entry writes the same keys, so with an empty filter the
					// values of the last enumerated connection remain.
					if (data.Length == 2)
					{
						Result.Put("connectionstring", data[1]);
						Result.Put("providername", GetProviderClass(data[0]));
						Result.Put("ismaster", "false");
					}
					else if (data.Length == 3)
					{
						Result.Put("connectionstring", data[1]);
						Result.Put("providername", GetProviderClass(data[0]));
						Result.Put("ismaster", data[2]);
					}
					else
					{
						((MelmeTro.MIRORELLogService)context.GetService("log.service")).LogError("Invalid connection info: " + cinfo);
					}

				}
			}
			catch (System.Exception e) { throw new MIRORELException("GetConnections", Asn1Codec.MimeCodecException.GetExceptionText(e)); }
			finally { if ((storage as Asn1Codec.ApiSession) != null) (storage as Asn1Codec.ApiSession).Close(); }
			return Result;
		}
		/// <summary>
		/// 드라이버 클래스에 맞춰 연결 문자열 값을 변환한다.
		/// <para>드라이버가 없으면 input을 반환.</para>
		/// </summary>
		public static string ResolveValue(string input, string driverClass)
		{
			// The lookup passes only the driver class and type 2, with no driver name.
			Asn1Codec.DriverInfo driver = Asn1Codec.DriverInfo.FindDriver(null, 2, driverClass);
			string result;
			if (driver != null)
			{
				// The parse and build modes are the reverse of those in ResolveLabel: here 4 then
				// 1, there 1 then 4.
				Asn1Codec.TypedHashtable<string, string> parts = driver.ParseConnectionUrl(input, null, 4);
				result = driver.BuildConnectionString(parts, null, 1, null);
			}
			else
			{
				result = input;
			}
			return result;
		}
		/// <summary>
		/// 드라이버 클래스에 맞춰 연결 문자열의 표시값을 만든다.
		/// <para>드라이버가 없으면 input을 반환.</para>
		/// </summary>
		public static string ResolveLabel(string input, string driverClass)
		{
			Asn1Codec.DriverInfo driver = Asn1Codec.DriverInfo.FindDriver(null, 2, driverClass);
			string result;
			if (driver != null)
			{
				Asn1Codec.TypedHashtable<string, string> parts = driver.ParseConnectionUrl(input, null, 1);
				result = driver.BuildConnectionString(parts, null, 4, null);
			}
			else
			{
				result = input;
			}
			return result;
		}
		/// <summary>
		/// Provider명에 해당하는 드라이버 클래스명을 반환.
		/// </summary>
		public static System.String GetProviderClass(string input)
		{
			System.Object a = input;
			// Looks the driver up by provider name with an empty class. When none is found, the
			// provider name itself is returned.
			System.Object driver = Asn1Codec.DriverInfo.FindDriver(input, 2, "");
			if ((driver as Asn1Codec.DriverInfo) != null)
				a = Asn1Codec.StringUtil.rj(((Asn1Codec.DriverInfo)driver).GetDriverClass(), (string)a);
			return (string)a;
		}
		/// <summary>
		/// 결과물 정의.
		/// </summary>
		public System.String Info()
		{
			// Describes the single name filter input and the outputs that Exec writes for each
			// item.
			System.Object a = "<mirorel:info desc='Gets the data connections.'>"
				 + "<input name='name' description='Name of the data connection.'/>"
				 + "<output name='name' description='Name of the data connection.'/>"
				 + "<output name='providername' description='The name of ADO.NET provider for the data connection.'/>"
				 + "<output name='providerclass' description='The class name of ADO.NET provider for the data connection.'/>"
				 + "<output name='connectionstring' description='The connection string for the data connection.'/>"
				 + "<output name='isMaster' description='Master connection.'/>"
				 + "</mirorel:info>";
			return ((System.String)a);
		}

		#endregion

		#region Ctor
		/// <summary>
		/// 아무짓도 안함.
		/// </summary>
		public GetConnections()
		{
		}
		#endregion
	}
}

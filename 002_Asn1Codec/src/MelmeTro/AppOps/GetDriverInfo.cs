/*
 * Answers a driver query in one of two modes. When both a driver name and a driver class are
 * given, it writes the single matching DriverInfo using the ConnectionStringType input, or throws
 * if there is no match. Otherwise it lists every driver of the requested type, sorts them by name
 * through this class's own IComparer implementation, and writes only those whose TestConnection
 * succeeds.
 */
namespace MelmeTro.AppOps
{
	/// <summary>
	///  드라이버 정보를 반환.
	/// </summary>
	public partial class GetDriverInfo : MelmeTro.MIRORELOperation, System.Collections.IComparer
	{
		#region MIRORELOperation 멤버

		/// <summary>
		///  DriverName, DriverType, DriverClass 인자 값을 받아 그에 일치하는 드라이버 정보를 반환.
		/// </summary>
		public void Exec(MIRORELContext context)
		{
			string driverName = context.GetInput("DriverName");
			int driverType = Asn1Codec.DriverInfo.ParseDriverType(context.GetInput("DriverType"));
			string driverClass = context.GetInput("DriverClass");
			// If either the name or the class is empty, the listing path runs, so giving only one
			// of them still returns the list for the whole type.
			if (!(Asn1Codec.StringUtil.IsNullOrEmpty(driverName) || Asn1Codec.StringUtil.IsNullOrEmpty(driverClass)))
			{
				System.Object driver = Asn1Codec.DriverInfo.FindDriver(driverName, driverType, driverClass);
				if (driver != null)
				{
					((Asn1Codec.DriverInfo)driver).WriteDriverInfo(context, context.GetInput("ConnectionStringType"), true);
				}
				else
				{
					throw new MelmeTro.MIRORELException("GetDriverInfo", ("Can't find the " + Asn1Codec.DriverInfo.DriverTypeName(driverType) + " driverInfo for [DriverName=" + driverName + ", DriverClass=" + driverClass + "]."));
				}
			}
			else
			{
				System.Object driverInfos = Asn1Codec.DriverInfo.GetDriversByType(driverType);
				if ((driverInfos != null) && (((System.Collections.Generic.ICollection<Asn1Codec.DriverInfo>)driverInfos).Count > 0))
				{
					// The drivers are copied into a list so they can be sorted with this Compare
					// without changing the order of the collection that GetDriversByType returned.
					System.Object list = new Asn1Codec.TypedStack<Asn1Codec.DriverInfo>(((System.Collections.Generic.ICollection<Asn1Codec.DriverInfo>)driverInfos).Count);
					foreach (Asn1Codec.DriverInfo item in ((System.Collections.Generic.ICollection<Asn1Codec.DriverInfo>)driverInfos))
					{
						((System.Collections.ArrayList)list).Add(item);
					}
					((System.Collections.ArrayList)list).Sort(this);
					foreach (Asn1Codec.DriverInfo driverInfo in (System.Collections.ArrayList)list)
					{
						// Drivers that fail TestConnection are skipped. If none pass,
						// WriteDriverInfo is never called and no output is written.
						if (driverInfo.TestConnection())
						{
							driverInfo.WriteDriverInfo(context, null, false);
						}
					}
				}
			}
		}

		#endregion

		#region IComparer 멤버
		/// <summary>
		/// 드라이버명 순서 대로 정렬.
		/// </summary>
		public int Compare(object x, object y)
		{
			// Compares driver names using the current culture. An argument that is not a
			// DriverInfo makes the cast throw InvalidCastException.
			int result = System.String.Compare(((Asn1Codec.DriverInfo)x).GetDriverName(), ((Asn1Codec.DriverInfo)y).GetDriverName(), System.StringComparison.CurrentCulture);
			return result;
		}
		#endregion

		/// <summary>
		/// 결과물에 대한 정의
		/// </summary>
		public System.String Info()
		{
			System.Object info = "<mirorel:info desc='Get driver info.'>"
				 + "<input name=DriverName            desc='The driver name.'/>"
				 + "<input name=DriverType            desc='The driver type.' values='JDBC,ADONET,ODBC'/>"
				 + "<input name=DriverClass           desc='The driver class.'/>"
				 + "<input name=ConnectionStringType  desc='The connection string type.'/>"
				 + "</mirorel:info>";
			return (System.String)info;
		}
		#region Ctor
		/// <summary>
		/// 아무짓도 안함.
		/// </summary>
		public GetDriverInfo()
		{
		}
		#endregion
	}
}

using System;
namespace Asn1Codec
{
#pragma warning disable 1591, 1574, 618, 114

	#region JdbcDriverInfo
	
	public partial class JdbcDriverInfo : Asn1Codec.DriverInfo
	{
		#region Constructors
		public JdbcDriverInfo(string id, string className, string urlPrefix, string urlSuffix, Asn1Codec.TypedStack<Asn1Codec.ConnectionSettings4> properties) : base(id, 1, className, properties)
		{
			SetUrlPrefix(urlPrefix);
			SetUrlSuffix(urlSuffix);
		}
		#endregion
		
		#region Methods
	    protected override void InitializeProperties()
		{
			throw new MelmeTro.MIRORELException("InitProperties", "Unsupported to load driver dynamically for JDBCDriverInfo.");
		}
		
		protected override Asn1Codec.DriverInfo CloneDriver()
		{
		    // Only the driver name and class go to the constructor; every other value comes in
		    // through CopyAllFrom.
		    object var0 = new JdbcDriverInfo(driverName, driverClass, null, null, null).CopyAllFrom(this);
		    return var0 as Asn1Codec.DriverInfo;
		}
		#endregion
	}
	#endregion
	
#pragma warning restore 1591
}

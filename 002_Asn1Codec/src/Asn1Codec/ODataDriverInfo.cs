using System;

namespace Asn1Codec
{
	/// <summary>
	/// A driver of the vendor's own data providers (JDBC URL prefix and suffix, or an ADO.NET
	/// provider class), registered with the properties it is given.
	/// </summary>
	public class ODataDriverInfo : DriverInfo
	{
		public ODataDriverInfo(string name, int type, string driverClass, string urlPrefix, string urlSuffix, TypedStack<ConnectionSettings4> properties) : base(name, type, driverClass, properties)
		{
			SetUrlPrefix(urlPrefix);
			SetUrlSuffix(urlSuffix);
		}

		public ODataDriverInfo(string name, int type, string driverClass, TypedStack<ConnectionSettings4> properties) : base(name, type, driverClass, properties)
		{
		}

		public static DriverInfo CreateDriverInfo(string name, int type, string driverClass, string urlPrefix, string urlSuffix)
		{
			return new ODataDriverInfo(name, type, driverClass, urlPrefix, urlSuffix, null);
		}

		protected override void InitializeProperties()
		{
			throw new MelmeTro.MIRORELException("InitProperties", "Unsupported to load driver dynamically for ODataDriverInfo.");
		}

		protected override DriverInfo CloneDriver()
		{
			return new ODataDriverInfo(driverName, driverType, driverClass, null, null, null).CopyAllFrom(this);
		}
	}
}

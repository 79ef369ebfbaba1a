/*
 * Exposes a connection's properties by name. "_hashcode", "connectionobject" and
 * "_defaultlocation" map to the connection tag, the connection string and a location fallback; all
 * other names go straight to the connection's property store. Writes are accepted only for names
 * passing HasPrefix with "_" other than "_hashcode". GetPropertyNames adds "connectionobject" to
 * the listed names.
 */
using System;
using System.Collections.Concurrent;
using System.Xml.XPath;

namespace Asn1Codec
{
	public class ConnectionPropertyAccessor : global::Asn1Codec.SpecialItem
	{

		internal global::Asn1Codec.ApiServerConnectionBase connection;

		public ConnectionPropertyAccessor(global::Asn1Codec.ApiServerConnectionBase connection)
		{
			this.connection = connection;
		}

		public string GetProperty(string name)
		{
			object value = null;
			System.IComparable<string> result;
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "_hashcode", 77, 48)) {
				value = this.connection.GetConnectionTag();
			} else if (global::Asn1Codec.ByteConverter.EqualsOrdinalIgnoreCase(name, "connectionobject")) {
				value = this.connection.GetConnectionString(false);
			} else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "_defaultlocation", 731, 678)) {
				value = this.connection.GetConnectionProperty("Location");
				// When Location is null or MeasureStringLength gives 0 or less, the full name of
				// the settings path is used instead; an exception there leaves the original value
				// in place.
				if ((string)value == null || global::Asn1Codec.ValueHelper.MeasureStringLength<string>(value as string, 0, 21) <= 0) {
					try {
						value = new global::Asn1Codec.FileItem(this.connection.GetSettingsPath()).GetFullName();
					} catch (Exception) {
					}
				}
			} else {
				value = this.connection.GetConnectionProperty(name);
			}
			// Any non-string value comes back as null.
			result = value as string;
			return (object)result as string;
		}

		public string SetProperty(string name, string value)
		{
			System.IEquatable<string> result;
			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "_", 780, 804) && !MelmeTro.unauth_rst.StringsEqual<string, string>(name, "_hashcode", 474, 423)) {
				// Accepted names are stored on the connection, and the value is echoed back;
				// rejected names return null.
				this.connection.StoreConnectionProperty(name, (object)value);
				result = value;
			} else {
				result = null;
			}
			return (object)result as string;
		}

		public string[] GetPropertyNames()
		{
			object names = this.connection.ListConnectionPropertyNames();
			((TypedList<string>)names).Add("connectionobject");
			System.Array array = (names as TypedList<string>).ToArrayOf(typeof(string));
			return (object)array as string[];
		}

		public string GetConnectionKey()
		{
			System.IEquatable<string> key = "_connection";
			return (object)key as string;
		}
	}
}

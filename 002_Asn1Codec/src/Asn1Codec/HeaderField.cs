/*
 * One header name/value pair whose name and value can each be read and replaced. The value is kept
 * in a ScratchHolder's Payload rather than in a plain field.
 */
namespace Asn1Codec
{
	internal sealed partial class HeaderField
	{
		private string name;

		private FtpSession.ScratchHolder valueHolder;

		public HeaderField(string str_Name, string str_Value)
		{
			this.valueHolder = new FtpSession.ScratchHolder();
			this.name = "";
			this.valueHolder.Payload = "";
			this.name = str_Name;
			this.valueHolder.Payload = str_Value;
		}

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string str_Name)
		{
			this.name = str_Name;
		}

		public string GetValue()
		{
			return this.valueHolder.Payload;
		}

		public void SetValue(string str_Value)
		{
			this.valueHolder.Payload = str_Value;
		}
	}
}

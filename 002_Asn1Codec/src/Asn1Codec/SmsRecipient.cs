namespace Asn1Codec
{
	// One destination of SmsGateway's engine: the address and its kind (0 = an SME address, else a distribution list name).
	internal sealed class SmsRecipient
	{
		private string address;
		private int type;

		public SmsRecipient() : this("", 0)
		{
		}

		public SmsRecipient(string address) : this(address, 0)
		{
		}

		public SmsRecipient(string address, int type)
		{
			this.address = address;
			this.type = type;
		}

		public string g()
		{
			return address;
		}

		public void r(string value)
		{
			address = value;
		}

		public int h()
		{
			return type;
		}

		public void F(int value)
		{
			type = value;
		}
	}
}

/*
 * Base for the network components; it forwards incoming data, errors and resets to an IData owner
 * when the constructor received one. Data and resets are forwarded only while no listener is set,
 * but errors always go through. The two bind methods copy through BindHelper unless bindType and
 * bindIndex are both zero. They call the base first when saving data to the location, and last
 * when saving the location to data.
 */
using System;
namespace WelviVel
{
	internal class PropertyFace : DataPropertyFace
	{
		private IData owner;

		internal string lastError;

		internal int status;

		internal bool ready;

		internal bool busy;

		internal Session session;

		internal Transport transport;

		internal byte[] buffer;

		internal int bufferStart;

		internal int bufferEnd;

		internal ProxyInfo proxy;

		internal string localHost;

		internal string description;

		internal int option1;

		internal int option2;

		internal int option3;

		internal int option4;

		internal PropertyFace(object owner, object context): base(context)
		{
			if (owner is IData)
			{
				this.owner = (IData) owner;
			}
		}

		protected override string getString()
		{
			return "";
		}

		protected override void saveBindFromDataToLocation()
		{
			base.saveBindFromDataToLocation();
			if (!(bindType == 0 && bindIndex == 0))
			{
				BindHelper.Copy(null, DynamicValue, ref bindValue, bindType, ref bindData, bindIndex);
			}
		}

		protected override void saveBindFromLocationToData()
		{
			if (!(bindType == 0 && bindIndex == 0))
			{
				BindHelper.Copy(DynamicValue, null, ref bindValue, bindType, ref bindData, bindIndex);
			}
			base.saveBindFromLocationToData();
		}

		protected internal override string getDataString(IStorable data)
		{
			string result;
			// Entries flagged "UseConnection" yield Connection() as text. If the entry does not
			// exist, its location is marked dirty and an empty string is returned.
			if (data.HasValue("UseConnection"))
			{
				if (!data.Exists())
				{
					Dirty(data.GetLocation());
					result = "";
				}
				else
				{
					result = string.Concat("", Connection());
				}
			}
			else
			{
				result = base.getDataString(data);
			}
			return result;
		}

		public override void OnDataIn(byte[] data, string host, int port)
		{
			if (owner != null && listener == null)
			{
				owner.DataIn(data, host, port);
			}
		}

		public override void OnError(int code, string message)
		{
			if (owner != null)
			{
				owner.Error(code, message);
			}
		}

		public override void Reset()
		{
			if (owner != null && listener == null)
			{
				owner.Reset();
			}
		}

		internal static string getScheme<T>(T builder, int key, char check) where T : UriBuilder
		{
			// The builder's Scheme is returned only when check XOR key equals 99; otherwise the
			// result is null.
			if (((check ^ key) - 99) == 0)
			{
				return builder.Scheme;
			}
			return null;
		}
	}
}

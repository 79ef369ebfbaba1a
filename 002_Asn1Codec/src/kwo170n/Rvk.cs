using System;
using System.Data.SqlClient;

namespace kwo170n
{
	internal sealed class Rvk : RSZ
	{
		/// <summary>
		/// Unwraps an outer structure whose algorithm element names the curve, then parses the
		/// inner private key with that curve name.
		/// </summary>
		public Rvk(byte[] data, string password)
		{
			BerEncodingBuffer reader = new BerEncodingBuffer(data);
			try
			{
				reader.S();
				reader.WJ();
			}
			catch (Exception)
			{
				string message = "Error decoding key: password was incorrect.";
				throw new CodedException(280, message);
			}
			byte[] element = reader.WL();
			if ((reader.i() & 16) == 16)
			{
				BerEncodingBuffer algorithmReader = new BerEncodingBuffer(element);
				algorithmReader.WS();
				string curveName = null;
				if ((algorithmReader.tv() & 16) == 16)
				{
					e = RSZ.y(algorithmReader.WL());
					curveName = EZO.K(RSu.w(e));
				}
				else
				{
					curveName = algorithmReader.WS();
					e = RSu.g(curveName);
				}
				// The inner key bytes follow the algorithm element.
				element = reader.WL();
				this.Q(element, password, curveName);
			}
		}
	}
}

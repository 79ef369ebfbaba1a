using System;

namespace kwo170n
{
	internal sealed class Rvn : RSu
	{
		/// <summary>
		/// Reads a public key structure whose algorithm identifier must be the EC public key
		/// identifier.
		/// </summary>
		public Rvn(byte[] data, string password)
		{
			BerEncodingBuffer reader = new BerEncodingBuffer(data);
			try
			{
				reader.S();
			}
			catch (Exception)
			{
				throw new CodedException(280, "Error decoding key: password was incorrect.");
			}
			BerEncodingBuffer algorithmReader = reader.WQ();
			if (!StringEqualsProxy.Q<string, string>("1.2.840.10045.2.1", algorithmReader.WS(), 13, 55))
			{
				throw new CodedException(280, "Unknown EC public key format.");
			}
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
			// The public point follows the algorithm element and needs the curve name to decode.
			F = RSu.f(reader.WO(), curveName);
			this.E(password);
		}
	}
}

using System;
using System.Data.SqlClient;

namespace kwo170n
{
	internal class RSZ : RSu
	{
		protected internal RSZ()
		{
		}

		public RSZ(byte[] data, string password)
		{
			this.Q(data, password, null);
		}

		/// <summary>
		/// Decodes explicit curve parameters: a version, a field whose prime is the second element,
		/// a curve with coefficients a and b and an optional seed, an encoded base point, the order
		/// and an optional cofactor.
		/// </summary>
		protected internal static RFC y(byte[] data)
		{
			RFC result = null;
			BerEncodingBuffer reader = new BerEncodingBuffer(data);
			reader.WJ();
			BerEncodingBuffer fieldReader = new BerEncodingBuffer(reader.WL());
			fieldReader.Wa();
			Asn1Codec.BigNumber prime = new Asn1Codec.BigNumber(1, fieldReader.WL());
			Rgn field = new Rgn(prime);
			BerEncodingBuffer curveReader = new BerEncodingBuffer(reader.WL());
			Asn1Codec.BigNumber coefficientA = new Asn1Codec.BigNumber(1, curveReader.WL());
			Asn1Codec.BigNumber coefficientB = new Asn1Codec.BigNumber(1, curveReader.WL());
			byte[] seed = null;
			if (!curveReader.v())
			{
				seed = curveReader.WO();
			}
			RFZ curve = new RFZ(field, coefficientA, coefficientB, seed);
			byte[] encodedPoint = reader.WL();
			// The point is one prefix byte followed by equal-length x and y, so a 65-byte point
			// gives two 32-byte coordinates.
			int coordinateLength = (encodedPoint.Length - 1) / 2;
			byte[] x = new byte[coordinateLength];
			byte[] y = new byte[coordinateLength];
			EZO.B(encodedPoint, ref x, ref y);
			RFM generator = new RFM(new Asn1Codec.BigNumber(1, x), new Asn1Codec.BigNumber(1, y));
			Asn1Codec.BigNumber order = new Asn1Codec.BigNumber(1, reader.WL());
			// The cofactor defaults to 1 when the trailing element is absent.
			int cofactor = 1;
			if (!reader.v())
			{
				cofactor = reader.WJ();
			}
			result = new RFC(curve, generator, order, cofactor);
			return result;
		}

		/// <summary>
		/// Reads a private key structure; a read failure on the header or private value is reported
		/// as a wrong password because decryption yields unparseable bytes.
		/// </summary>
		protected internal void Q(byte[] data, string password, string curveName)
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
			try
			{
				o = new Asn1Codec.BigNumber(1, reader.WL());
			}
			catch (Exception)
			{
				string message2 = "Error decoding key: password was incorrect.";
				throw new CodedException(280, message2);
			}
			object element = null;
			if (!reader.v())
			{
				element = reader.WL();
			}
			// Context tag 0 carries the curve parameters, either explicit (a nested structure) or
			// a named curve.
			if (element is byte[] && (reader.i() & 32) == 32 && (reader.i() & 15) == 0)
			{
				BerEncodingBuffer parameterReader = new BerEncodingBuffer((byte[])element);
				if ((parameterReader.tv() & 16) == 16)
				{
					e = RSZ.y(parameterReader.WL());
					curveName = EZO.K(RSu.w(e));
				}
				else
				{
					curveName = parameterReader.WS();
					e = RSu.g(curveName);
				}
				// Advances to the next element so the optional public key tag can be checked.
				if (!reader.v())
				{
					element = reader.WL();
				}
			}
			// Context tag 1 carries the public point, decoded with the curve name found above.
			if ((byte[])element != null && (reader.i() & 32) == 32 && (reader.i() & 15) == 1)
			{
				BerEncodingBuffer publicKeyReader = new BerEncodingBuffer(element as byte[]);
				F = RSu.f(publicKeyReader.WO(), curveName);
			}
			// Runs last so the curve, private value and point are all set before it.
			this.E(password);
		}

		internal static bool T<T0, T1>(T0 value, T1 prefix, StringComparison comparison, int key, short salt) where T0 : class where T1 : class
		{
			if ((key ^ salt) - 120 != 0)
			{
				return false;
			}
			return ((string)(object)value).StartsWith((string)(object)prefix, comparison);
		}

		internal static int c(ref DateTime date, int value, short key)
		{
			switch ((key ^ value) - 120)
			{
			case 0:
				return date.Month;
			case 1:
				return date.Day;
			default:
				return value;
			}
		}
	}
}

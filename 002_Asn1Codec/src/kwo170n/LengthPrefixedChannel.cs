using System;
using System.Globalization;
using kwo170n;

namespace kwo170n
{
	/// <summary>
	/// Frames outgoing data with a two-byte length prefix and reassembles incoming
	/// length-prefixed data, handing each received chunk to the owning connection.
	/// </summary>
	internal sealed partial class LengthPrefixedChannel : EYn, Ewa {

		private int bytesRemaining;
		private jR.y myTransmission = new jR.y();
		
		/// <summary>
		/// Binds the channel to its connection and query.
		/// </summary>
		public LengthPrefixedChannel(RvC c, RdL l) {
			myTransmission.x = (c as RvC);
			myTransmission.bwp = (RdL)l;
			bytesRemaining = 0;
			myTransmission.k = 0;
		}
		
		/// <summary>
		/// Sends a message prefixed with its two-byte length.
		/// </summary>
		/// <param name="data">Data to send.</param>
		public void T(byte[] data) {
			bytesRemaining = 0;
			myTransmission.k = 0;
			
			ByteArrayBuilder o = new ByteArrayBuilder();
			o.r((byte)(data.Length >> 8 & 255));
			o.r((byte)(data.Length & 255));
			o.m(data);
			myTransmission.bwp.FU(o.D());
		}
		
		/// <summary>
		/// Not used by this channel.
		/// </summary>
		/// <param name="port">Ignored.</param>
		/// <param name="server">Ignored.</param>
		public void Io(int port, string server) {
		}
		
		/// <summary>
		/// Not used by this channel.
		/// </summary>
		/// <param name="host">Ignored.</param>
		/// <param name="port">Ignored.</param>
		/// <param name="ourHost">Ignored.</param>
		public void el(string host, int port, string ourHost) {
		}
		
		/// <summary>
		/// Not used by this channel.
		/// </summary>
		/// <param name="message">Ignored.</param>
		public void nU(string message) {
		}
		
		/// <summary>
		/// Not used by this channel.
		/// </summary>
		public void j(byte[] address, string format, string message, string level, bool[] flags) {
		}
		
		/// <summary>
		/// Callback to receive and process incoming data.  Reads 2 bytes of message
		/// length, then passes the following data on until that length is reached.
		/// </summary>
		/// <param name="data">Incoming data.</param>
		/// <param name="flag">Ignored.</param>
		public void Iq(byte[] data, bool flag) {
			//read in first 2 bytes; this gives receipt length
			int i;
			for(i = 0; myTransmission.k < 2 && i < data.Length; i++) {
				myTransmission.k++;
				bytesRemaining |= ((255 & data[i]) << (8 * (2 - myTransmission.k)));
			}
			if(myTransmission.k == 2 && i < data.Length) {
				//Drop the length prefix.
				if(i > 0) {
					byte[] n = new byte[data.Length - i];
					Array.Copy(data, i, n, 0, n.Length);
					data = n;
				}
				myTransmission.x.cW(data, myTransmission.bwp.mV(), myTransmission.bwp.mK());
				bytesRemaining -= data.Length;
				
				if(bytesRemaining <= 0) {
					try {
						myTransmission.bwp.v(false, false);
					} catch (CodedException) {}
				}
			}
		}
		
		/// <summary>
		/// Not used by this channel.
		/// </summary>
		public void IG(int index, string value) {
		}
		
		/// <summary>
		/// Passes the call on to the owning connection.
		/// </summary>
		public void Id(int code, string value) {
			myTransmission.x.YI(code, value);
		}
		
		/// <summary>
		/// Not used by this channel.
		/// </summary>
		public void qp() {
		}

	}
}

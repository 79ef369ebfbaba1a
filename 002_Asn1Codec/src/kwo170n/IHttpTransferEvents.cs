namespace kwo170n
{
	/// <summary>
	/// Events of an HTTP transfer, as Ead, EQa, HttpTransferEvents and Wn receive them.
	/// </summary>
	internal interface IHttpTransferEvents
	{
		void F(byte[] result, string vers, string httpMessage, string msg, bool[] retry);

		void I(string name, string _value, string expires, string domain, string _path, bool secure);

		void RI(int arg, string msg);

		void RR(int code, string text);

		void RY(string dataReceivedPath, string message);

		void Rc(int code, string text);

		void Rk(string url, bool[] responses);

		void eU(string senderPath, int perc, string message);

		void eW(int a, string b, string c);

		void ep(string vers, int code, string msg);

		void le(int arg0, long finished, int total, byte[] cResult);

		void oI(string msg);

		void oR(int arg);

		void oc(int arg);
	}
}

using System.Net;

namespace SqlFunctions
{
	// <summary>
	// Converts the string value into a QR code.
	// @attr googleqrcode
	// @param The optional width of the output. Default is 150.
	// @param The optional height of the output. Default is 150.
	// @param The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.
	// @returns QR Code that encodes the specified attribute value.
	// </summary>
	internal class QrCodeFormatter : RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | googleqrcode([integer_width][, integer_height][, encoding])]' desc='Returns a QR code that encodes the attribute value.'>" +
				"<ns prefix='Graphic'    name='http://www.formatters.example/formatters/graphics' />" +
				"<input name='width'  desc='The optional width of the output. Default is 400.' default='400' />" +
				"<input name='height' desc='The optional height of the output. Default is 600.' default='600' />" +
				"<input name='encoding' desc='The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.' />" +
				"<output desc='Google-o-meter chart pointing to the specified attr value.'/>" +
				"</mirorel:info>"; }


		/// <summary>
		/// The argument order is width, height, encoding. Without arguments the image is 150 by 150
		/// with UTF-8 encoding. One img tag is made for each value.
		/// </summary>
		public string Format(string[] values, string[] args) {
			string result = "";
			string encoding = "UTF-8";
			string width = "150";
			string height = "150";
			if (args.Length > 0) width = args[0];
			if (args.Length > 1) height = args[1];
			if (args.Length > 2) encoding = args[2];

			for (int index = 0; index < values.Length; index++) {
				result += "<img src='";
				result += WebUtility.HtmlEncode("http://chart.apis.google.com/chart?chs=" + width + "x" + height + "&cht=qr&chl=" + WebUtility.UrlEncode(values[index]) + "&choe=" + encoding + "");
				result += "'>";
			}
			return result;
		}
	}
}

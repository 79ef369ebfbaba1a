using System.Net;

namespace SqlFunctions
{
	// <summary>
	// Converts the integer value into a Google-o-meter chart.
	// @attr googlemeter
	// @param The optional chart label.
	// @param The optional width of the chart. Default is 225.
	// @param The optional height of the chart. Default is 125.
	// @returns Google-o-meter chart pointing to the specified attr value.
	// </summary>
	internal class GoogleMeterFormatter : RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | googlemeter([label][, integer_width][, integer_height])]' desc='Returns a Google-o-meter chart pointing to the specified attribute value.'>" +
				"<ns prefix='Graphic'    name='http://www.formatters.example/formatters/graphics' />" +
				"<input name='label'  desc='The optional chart label.' default='' />" +
				"<input name='width'  desc='The optional width of the chart. Default is 400.' default='400' />" +
				"<input name='height' desc='The optional height of the chart. Default is 600.' default='600' />" +
				"<output desc='Google-o-meter chart pointing to the specified attr value.'/>" +
				"</mirorel:info>"; }


		/// <summary>
		/// The defaults here are 225 by 125, which differ from the 400 and 600 stated in
		/// GetDescription. Every value in the list produces its own img tag.
		/// </summary>
		public string Format(string[] values, string[] args) {
			string result = "";
			string width = "225";
			string height = "125";
			if (args.Length > 1) width = args[1];
			if (args.Length > 2) height = args[2];
			for (int index = 0; index < values.Length; index++) {
				string label = values[index] + "%";
				// When a label argument is given, it replaces the percent label on every chart, so
				// all the images share it.
				if (args.Length > 0) label = args[0];

				result += "<img src='";
				// Values go into the query without URL encoding; the label is URL-encoded. The whole URL is
				// HTML-encoded, so each & is written as &amp; inside the attribute.
				result += WebUtility.HtmlEncode("http://chart.apis.google.com/chart?chs=" + width + "x" + height + "&cht=gom&chd=t:" + values[index] + "&chl=" + WebUtility.UrlEncode(label) + "");
				result += "'>";
			}
			return result;
		}
	}
}

using MelmeTro;

using MelmeTro.Formatters;
using Asn1Codec;

namespace MelmeTro.TimerOps
{
    /// <summary>
    /// Stop a timer task.
	/// <ns prefix=timer name=http://www.melmetro.com/ns?TimerOps/v1/>
	/// <input   name='url'            required='true' desc='The url to be requested when the interval elapsed.' />
    /// <output  name='result'         desc='True if stop timer successfully. Otherwise, false.' />
    /// </summary>

	public class Stop:MIRORELOperation
	{
		public string Info()
		{
			return "<mirorel:info desc='Stop a timer task.'>" +
				"<ns prefix=timer name=http://www.melmetro.com/ns?TimerOps/v1/>" +
				"<input   name='url'            required='true' desc='The url to be requested when the interval elapsed.' />" +
				"<output  name='result'         desc='True if stop timer successfully. Otherwise, false.' />" +
				"</mirorel:info>";
		}

		public void Exec(MIRORELContext c)
		{
			object url = c.GetInput("url");
			bool result = false;

			try
			{
				TimerHelper.RemoveTimer((string)url);

				result = true;
			}
			finally
			{
				c.SetOutput("result", TimerHelper.BoolToText(result));
				c.PushItem("Stop Timer"
					, "Stop gets " + url + ".");
			}
		}
	}
}

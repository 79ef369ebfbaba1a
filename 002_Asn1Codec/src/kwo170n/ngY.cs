/*
 * Sorts feed entries by their "info:type" value into column, summary and parameter collections.
 * Entries without that value, and "data" entries, become ngj records keyed in t by StringTools.KI
 * of the name converted with CO.Fu. A "summary" entry overwrites the five summary strings. "input"
 * and "output" entries become ngw records appended to T. Type tests for "summary", "input" and
 * "output" use StringTools.Fg, while "data" uses StringEqualsProxy.
 */
using System.Collections;
namespace kwo170n
{
	internal sealed class ngY : IItemCallback
	{
		public void kx(IScriptItem b)
		{
			IFeedElement zc = (IFeedElement)((nnQ)(object)b).L();
			if (zc.xU("info:type", false) == null)
			{
				object obj = new ngj();
				((ngj)obj).f = CO.Fu(zc.xW("columnname", false));
				((ngj)obj).K = zc.xW("datatype", false);
				((ngj)obj).t = zc.xW("description", false);
				((ngj)obj).R = zc.xW("iskey", false);
				// A later entry with the same converted name goes through t.R again under the same
				// key.
				this.t.R(StringTools.KI(((ngj)obj).f), (ngj)obj);
			}
			else if (StringTools.Fg(zc.xW("info:type", false), "summary"))
			{
				this.cyp = zc.xW("info:title", false);
				this.B = zc.xW("info:connection", false);
				this.x = zc.xW("info:description", false);
				this.L = zc.xW("info:properties", false);
				this.d = zc.xW("info:methods", false);
			}
			else if (StringEqualsProxy.Q<string, string>(zc.xW("info:type", false), "data", 469, 495))
			{
				object obj = new ngj();
				((ngj)obj).f = CO.Fu(zc.xW("info:name", false));
				((ngj)obj).l = zc.xW("info:alias", false);
				((ngj)obj).K = zc.xW("info:datatype", false);
				((ngj)obj).E = zc.xW("info:columnsize", false);
				((ngj)obj).t = zc.xW("info:description", false);
				((ngj)obj).R = zc.xW("info:iskey", false);
				((ngj)obj).I = zc.xW("info:value", false);
				((ngj)obj).b = zc.xW("info:isreadonly", false);
				((ngj)obj).h = zc.xW("info:isnullable", false);
				this.t.R(StringTools.KI(((ngj)obj).f), (ngj)obj);
			}
			else if (StringTools.Fg(zc.xW("info:type", false), "input") || StringTools.Fg(zc.xW("info:type", false), "output"))
			{
				object obj = new ngw();
				((ngw)obj).b = zc.xW("info:name", false);
				((ngw)obj).a = zc.xW("info:description", false);
				((ngw)obj).L = zc.xW("info:required", false);
				((ngw)obj).h = zc.xW("info:type", false);
				((ngw)obj).i = zc.xW("info:default", false);
				// A parameter without a name is dropped. Named ones get "" for a missing
				// description or type and "false" for a missing required flag, so readers of T see
				// no nulls in those fields.
				if (((ngw)obj).b != null)
				{
					if (((ngw)obj).a == null)
					{
						((ngw)obj).a = "";
					}
					if (((ngw)obj).L == null)
					{
						((ngw)obj).L = "false";
					}
					if (((ngw)obj).h == null)
					{
						((ngw)obj).h = "";
					}
					if (((ngw)obj).a == null)
					{
						((ngw)obj).a = "";
					}
					ListAddProxy.R<object, ArrayList>(this.T, (ngw)obj, 104, 11);
				}
			}
		}

		public nk t = new nk();

		public p T = new p();

		/// <summary>
		/// These start empty and keep that value until a "summary" entry arrives.
		/// </summary>
		public string cyp = "";

		public string B = "";

		public string x = "";

		public string L = "";

		public string d = "";
	}
}

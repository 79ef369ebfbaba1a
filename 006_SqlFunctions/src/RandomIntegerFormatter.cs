using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// RandomIntegerFormatter returns a random integer with a maximum of the parameter value.
	/// </summary>
    internal class RandomIntegerFormatter : ExtendedFormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([integer_value])]' desc='Returns a random integer between 0 and the parameter value.'>";
			info += "<ns prefix=Math             name=http://www.scriptvendor.example/formatters/math />";
			info += "<input name='value' desc='The optional value that limits the highest possible random integer. Default is 100.' default='100' />";
			info += "<output desc='A random integer between 0 and the specified value.'/>";
			info += "</mirorel:info>";

			return info;
		}

		public override string Format(string value, string[] parameters) {
			
			int max = 100;
			if (parameters != null && parameters.Length > 0) {
				max = Utilities.ParseInt(parameters[0], 100);
			}

			// The upper bound of Random.Next is exclusive, so the result ranges from 0 to max-1. A
			// max of 0 gives 0, and a negative max throws ArgumentOutOfRangeException.
			string result = Utilities.IntToString(random.Next(0, max));
			return result;
		}

		/// <summary>
		/// One generator is shared by all instances, so rapid calls do not repeat seeds.
		/// </summary>
		private static Random random = new Random();
	}

	/// <summary>
	/// RandomIntegerCache returns a random integer with a maximum of the parameter value.
	/// </summary>
	internal class RandomIntegerCache : RandomIntegerFormatter {
		internal static int[] CachedValues;
	}
}

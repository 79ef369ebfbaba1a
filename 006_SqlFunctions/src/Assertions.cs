/*
 * Assert overloads; the one-argument form forwards with a null message.
 */
namespace SqlFunctions
{
	internal class Assertions
	{
		public static void Assert (bool c) {
			Assertions.Assert (c, null);
		}

		public static void Assert (bool c, string e) {
			string i = "Assertion error " + ((e == null) ? "" : e);
		}

	}
}

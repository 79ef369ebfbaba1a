using System;


namespace SqlFunctions
{
	/// <summary>
	/// Read once at type load time.
	/// </summary>
	internal class LineEndings
	{
		/// <summary> Determines the line separator to use for the platform.</summary>
		public static string NewLine = System.Environment.NewLine;
	}
}

namespace kwo170n
{
	public partial class OptionSet
	{
		/// <summary>
		/// The option as an int with a default, as v(key) reads it without one.
		/// </summary>
		public int v(OptionKey key, int defaultValue)
		{
			return GetInt(key, defaultValue);
		}

		/// <summary>
		/// Holder of two texts and a level its users keep behind one field (a log listener's
		/// connection id or path, its path, and its verbosity or length limit).
		/// </summary>
		internal sealed class t
		{
			internal string v;
			internal string P;
			internal int drz;
		}
	}
}

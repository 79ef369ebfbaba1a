namespace kwo170n
{
	/// <summary>
	/// A value formatter of the script language: [attr | name(params)]. Iq gives its help,
	/// lW formats the attribute values with the call's parameters.
	/// </summary>
	public interface iw
	{
		string Iq();

		string lW(string[] values, string[] parameters);
	}
}

namespace kwo170n
{
	/// <summary>
	/// Looks up the translation of a message for a language.
	/// </summary>
	public interface ILocalizer
	{
		string GetLocalizedString(string language, string text);
	}
}

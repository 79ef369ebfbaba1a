namespace Ciphers
{
	/// <summary>
	/// Translates a message text into a language.
	/// </summary>
	internal interface MessageSource
	{
		string Translate(string language, string text);
	}
}

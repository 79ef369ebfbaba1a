namespace Ciphers
{
	/// <summary>
	/// Receives the JSON reader's events: a value's text, the end of a named value, a parse error,
	/// the text between tokens and the start of a tag.
	/// </summary>
	internal interface IJsonEventSink
	{
		void AppendText(string text);

		void EndValue(string name);

		void SetError(int code, string message);

		void OnEndTag(string name);

		void OnStartTag(string name);
	}
}

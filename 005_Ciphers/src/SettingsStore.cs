namespace Ciphers
{
	/// <summary>
	/// Receives the properties and parameters SettingsParser reads from a vCard-style text.
	/// </summary>
	internal interface SettingsStore
	{
		void AddProperty(string name, string value);
		void AddParameter(string name, string value);
	}
}

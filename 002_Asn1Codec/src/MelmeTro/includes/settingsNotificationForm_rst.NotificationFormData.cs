namespace MelmeTro.includes {
internal sealed partial class settingsNotificationForm_rst {
	/// <summary>
	/// The fallback provider names a connection provider tries, in order, after its own.
	/// </summary>
	internal sealed class NotificationFormData {
		internal string[] Values;
		internal NotificationFormData() {
		}
	}
}
}

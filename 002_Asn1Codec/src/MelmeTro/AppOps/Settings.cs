using Asn1Codec;

namespace MelmeTro.AppOps
{
	/// <summary>
	/// The application settings (the settings store's Application section) as one item: the
	/// settings the input names as "settings:name", or all of them by name where none is named.
	/// </summary>
	public class Settings : MIRORELOperation
	{
		public string Info()
		{
			return "<mirorel:info desc='Gets the application settings.'><output name='*' description='The settings: those named by the input attributes settings:name, or all of them.'/></mirorel:info>";
		}

		public void Exec(MIRORELContext context)
		{
			ApiSession storage = DatabaseConnector.CreateStorage(context);
			TypedHashtable<string, string> settings;
			// The _settings item (SettingsConnection) asks with action GET or GETIFNEW and reads the
			// settings as "settings:name"; with action SET it writes the "settings:name" inputs.
			string action = context.GetInput("action");
			string[] names = context.GetInputItem().ListAttrs("settings:*");
			try
			{
				storage.Open();
				if (StringUtil.EqualsIgnoreCase(action, "SET"))
				{
					foreach (string name in names)
					{
						storage.Update("Application", StringUtil.ToKeyName(name.Substring("settings:".Length)), context.GetInputItem().GetAttr(name));
					}
					return;
				}
				settings = storage.Load("Application");
			}
			catch (System.Exception e)
			{
				throw new MIRORELException("Settings", MimeCodecException.GetExceptionText(e));
			}
			finally
			{
				storage.Close();
			}
			if (names.Length > 0)
			{
				foreach (string name in names)
				{
					context.SetOutput(name, settings.Get2(StringUtil.ToKeyName(name.Substring("settings:".Length))));
				}
			}
			else
			{
				ArrayListEnumerator keys = StringUtil.Fl<string, string>(settings);
				while (keys.HasNext())
				{
					string key = (string)keys.Next();
					context.SetOutput(action == null ? key : "settings:" + key, settings.Get2(key));
				}
			}
			context.PushItem();
		}
	}
}

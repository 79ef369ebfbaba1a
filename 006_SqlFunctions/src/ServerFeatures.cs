using System;

namespace SqlFunctions
{
	internal sealed class ServerFeatures
	{
		internal static bool IsDesktopServer()
		{
			CacheManager sess = NullContextFactory.CreateEmptyContext();
			// A desktop server is recognised by the prefix of its SERVER_SOFTWARE value; with no
			// context this is false.
			if (sess != null && sess.E().Q("SERVER_SOFTWARE").StartsWith("MelmeTro Desktop Server"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Feature switches by number: 1 is on except on a desktop server, 9 only on a desktop
		/// server, 2, 3, 4, 5, 7, 8, 10 and 12 always, and any other number never.
		/// </summary>
		internal static bool IsFeatureEnabled(int i)
		{
			bool connectorTextPrefilled = false;
			switch (i)
			{
				case 1:
					if (IsDesktopServer())
					{
						connectorTextPrefilled = false;
					}
					else
					{
						connectorTextPrefilled = true;
					}
					break;
				case 2:
					connectorTextPrefilled = true;
					break;
				case 8:
					connectorTextPrefilled = true;
					break;
				case 3:
					connectorTextPrefilled = true;
					break;
				case 4:
					connectorTextPrefilled = true;
					break;
				case 5:
					connectorTextPrefilled = true;
					break;
				case 7:
					connectorTextPrefilled = true;
					break;
				case 10:
					connectorTextPrefilled = true;
					break;
				case 12:
					connectorTextPrefilled = true;
					break;
				case 9:
					if (IsDesktopServer())
					{
						connectorTextPrefilled = true;
					}
					else
					{
						connectorTextPrefilled = false;
					}
					break;
				default:
					connectorTextPrefilled = false;
					break;
			}
			return connectorTextPrefilled;
		}
	}
}

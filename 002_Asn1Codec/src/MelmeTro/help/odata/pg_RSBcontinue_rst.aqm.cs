namespace MelmeTro.help.odata
{
	internal partial class pg_RSBcontinue_rst
	{
		/// <summary>The values of a firewall setting (FirewallSettings2 keeps them here).</summary>
		internal sealed class aqm
		{
			/// <summary>Connected: settings that change the connection are refused.</summary>
			internal bool H;
			/// <summary>Authorization.</summary>
			internal string K;
			/// <summary>Host.</summary>
			internal string f;
			/// <summary>Password.</summary>
			internal string m;
			/// <summary>Firewall type.</summary>
			internal int q;
			/// <summary>Auto-detect.</summary>
			internal bool p;
			/// <summary>Domain.</summary>
			internal string G;
			/// <summary>Realm.</summary>
			internal string b;
			/// <summary>Enabled.</summary>
			internal bool Y;
		}
	}
}

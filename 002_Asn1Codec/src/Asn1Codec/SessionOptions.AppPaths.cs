namespace Asn1Codec
{
	internal sealed partial class SessionOptions
	{
		/// <summary>The application's bin folder: mirorel:import looks for a relative library there first.</summary>
		public string AppBin = null;

		/// <summary>The application's root folder (the _about item's approot).</summary>
		public string AppRoot = null;

		/// <summary>The application-relative path of the script being run; log entries name it.</summary>
		public string ScriptPath = null;
	}
}

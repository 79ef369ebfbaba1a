namespace Asn1Codec
{
	internal sealed partial class RequestContext
	{
		/// <summary>The folders the request's engine was made with, so that a timer can make an engine like it.</summary>
		public EngineFolders EngineSettings { get { return new EngineFolders(host.GetConfigPath(), host.GetServiceName()); } }

		internal sealed class EngineFolders
		{
			/// <summary>The engine's home folder.</summary>
			public readonly string Path;
			/// <summary>The engine's library folder.</summary>
			public readonly string Config;

			public EngineFolders(string path, string config)
			{
				Path = path;
				Config = config;
			}
		}
	}
}

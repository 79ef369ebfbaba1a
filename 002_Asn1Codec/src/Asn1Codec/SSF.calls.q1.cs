namespace Asn1Codec
{
	internal static partial class SSF
	{
		/// <summary>Tells a compiled page the folder and path of the script it was compiled from.</summary>
		internal static void h(RequestContext context, IMirorelPage page, string directory, string path)
		{
			CompiledPage.SetLocation(context, page, directory, path);
		}
	}
}

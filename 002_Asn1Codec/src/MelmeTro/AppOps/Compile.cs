/*
 * Compiles script files under a request's audience directory into .java files in a chosen output
 * directory. Exec finds the root and the file service, then CompileDirectory walks the listing
 * recursively. Each script is rendered with the requested encoding and language and written to an
 * output name derived from the script name. The run stops if that output name already exists.
 */
using System;

namespace MelmeTro.AppOps
{
	public partial class Compile: MIRORELOperation
	{
		public string Info()
		{
			object obj = "<mirorel:info desc='Compiles scripts.'><input name='outputdirectory' description='The output directory.' req='true'/><input name='encoding' description='The incoming file encoding.'/><input name='language' description='The output file language.'/></mirorel:info>";
			return (obj as string);
		}
		public void Exec(MIRORELContext context)
		{
			try {
				object obj = (context as Asn1Codec.OperationContext).GetSource();
				MIRORELFileService fileService = (Asn1Codec.FileService)context.GetService("file.service");
				// The walk starts at the output settings' Audience with an empty relative path.
				// Any failure is rethrown as a MIRORELException tagged compile.
				this.CompileDirectory(context, (obj as Asn1Codec.RequestContext).GetOutputSettings().Audience, "", (Asn1Codec.FileService)fileService);
			} catch (Exception e) {
				System.Runtime.InteropServices._Exception exception = e;
				throw new MIRORELException("compile", Asn1Codec.OperationDispatcher.GetExceptionMessage((object)exception as Exception, '¢', 141));
			}
		}
		private void CompileDirectory(MIRORELContext context, string rootPath, string relativePath, Asn1Codec.FileService fileService)
		{
			object obj = (context as Asn1Codec.OperationContext).GetSource();
			IComparable comparable = new Asn1Codec.FileItem(rootPath, relativePath).GetPathOrDefault();
			object obj2 = fileService.ListFiles((object)comparable as string, "*", "all");
			if (obj2 as Asn1Codec.ServerInfo[] != null) {
				for (int i = 0; i < (obj2 as Asn1Codec.ServerInfo[]).Length; i++) {
					object obj3 = (obj2 as Asn1Codec.ServerInfo[])[i];
					// Entries whose Token is not file are treated as directories and walked
					// recursively, with the relative path extended by their Host.
					if (unauth_rst.StringsEqual((obj3 as Asn1Codec.ServerInfo).Token, "file", 197, 184)) {
						// Only .mirorel, .rst, .rsd and .rsc files are compiled; other files are
						// skipped.
						if (Asn1Codec.AuthenticatedAesStream.CheckSuffix((obj3 as Asn1Codec.ServerInfo).Host, ".mirorel", 401, 430) || Asn1Codec.AuthenticatedAesStream.CheckSuffix(((Asn1Codec.ServerInfo)obj3).Host, ".rst", 1015, 968) || Asn1Codec.AuthenticatedAesStream.CheckSuffix((obj3 as Asn1Codec.ServerInfo).Host, ".rsd", 550, 537) || Asn1Codec.AuthenticatedAesStream.CheckSuffix((obj3 as Asn1Codec.ServerInfo).Host, ".rsc", 174, 145)) {
							// The output name replaces '.' and '-' with '_' and appends .java, so
							// my-page.rst becomes my_page_rst.java.
							object obj4 = new Asn1Codec.FileItem(context.GetInput("outputdirectory"), MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(Asn1Codec.ItemCollector2.ReplaceText(Asn1Codec.ItemCollector2.ReplaceText(((Asn1Codec.ServerInfo)obj3).Host, ".", "_", 549, 621), "-", "_", 346, 274), ".java", 812, '̕'));
							// An output that IsAccessible reports stops the whole run. Two sources
							// that map to one name, such as a-b.rst and a_b.rst, therefore cannot
							// both be compiled into the same output directory.
							if (((Asn1Codec.FileItem)obj4).IsAccessible()) {
								throw new Exception(Asn1Codec.MessageFormatter.y("Duplicate file detected. The file ", ((Asn1Codec.FileItem)obj4).GetDirectoryName(), " could not be written.", '¿', 147));
							}
							// The script is rendered from its path relative to the root. The
							// result, passed through StringUtil.cJ, is then given to StringUtil.t
							// with the output path.
							Asn1Codec.StringUtil.t(context, Asn1Codec.StringUtil.cJ((obj as Asn1Codec.RequestContext).Render(new Asn1Codec.FileItem(relativePath, ((Asn1Codec.ServerInfo)obj3).Host).GetOriginalPath(), context.GetInput("encoding"), context.GetInput("language"))), ((Asn1Codec.FileItem)obj4).GetPathOrDefault(), true, false);
						}
					} else {
						this.CompileDirectory(context, rootPath, new Asn1Codec.FileItem(relativePath, ((Asn1Codec.ServerInfo)obj3).Host).GetOriginalPath(), fileService);
					}
				}
			}
		}
	}
}

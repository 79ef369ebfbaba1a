/*
 * Lists feed scripts found on disk. Exec maps the path input to a directory, parses the recurse
 * and listinfo flags into fields, and works out a base URL. listFiles then enumerates the .mirorel
 * and .rsd files in that directory, handing each to Utilities2.SetOutputs together with the shared
 * context and the infoxml flag. When recurse is true, listFiles calls itself for every
 * subdirectory, so the files of a directory are emitted before those of its subdirectories.
 */
using System;

namespace MelmeTro.BeldeVio {
	public partial class ListFeeds : MIRORELOperation {
		#region OperationDescription

		public string Info(){
			return "\r\n\t\t\t\t<mirorel:info desc='Lists the feeds currently installed in MelmeTro.' treatas='list'>\r\n                    " +
				Asn1Codec.MirorelSupport.MirorelNamespaceDecl + Asn1Codec.MirorelSupport.RfcNamespaceDecl +
				"\r\n                    <input name=recurse desc='To selectively recurse through sub-directories.' default='false' values='true, false'/>\r\n" +
				"                    <input name=listinfo desc='To optionally list the info of the script.' def='true' values='false, true'/>\r\n" +
				"                    <input name=path desc='List the feeds at the path specified. Ideally you should leave the default unchanged so that the path changes as you drop the .mirorel in different directories.' def='.'/>\r\n" +
				"                    <input name=siteurl desc='The operation will use the siteURL to form the complete URL to be advertized for the scripts.'/>\r\n" +
				"                    <output name=title desc='The title of the script.'/> \r\n" +
				"                    <output name=description desc='The description of the script.'/>     \r\n" +
				"                    <output name=url desc='The URL of the script.'/>    \r\n" +
				"                    <output name=infourl desc='The URL of the info (meta-data) of the script.'/>\r\n" +
				"                    <output name=cdate desc='The date on which this feed was created.'/> \r\n" +
				"                    <output name=mdate desc='The date on which this feed was modified.'/>\r\n" +
				"                    <output name=filename desc='The filename of the script.'/>\r\n" +
				"                    <output name=infoxml desc='The metadata for the feed.'/>     \r\n" +
				"               </mirorel:info>";
		}

		#endregion OperationDescription

		string baseURL = null, Connector = null;
		bool recurse = false, infoxml = false; 
		MIRORELContext _mirorelContext = null;

		public void Exec(MIRORELContext mirorelContext)
		{
			// Stored so that listFiles, which receives only a path, can pass the context on.
			_mirorelContext = mirorelContext;
			object path = mirorelContext.MapPath(mirorelContext.GetInput("path"));
			recurse = execmodel.SelectStatement.ParseBoolFlag<string>(mirorelContext.GetInput("recurse"), '\u012D', 281);
			infoxml = execmodel.SelectStatement.ParseBoolFlag<string>(mirorelContext.GetInput("listinfo"), '\u0172', 326);
			baseURL = mirorelContext.GetInput("baseURL");
            object opCtx = ((Asn1Codec.OperationContext)mirorelContext).GetSource();
			// Without a baseURL input, the base is taken from the current HTTP request if there is
			// one; outside a web request baseURL stays null.
			if (baseURL == null){
				if (Asn1Codec.CertificateSequence.GetHttpContext('\u0367', 846) != null){
					System.Web.HttpRequest httpRequest = Asn1Codec.CertificateSequence.GetHttpContext('\u0182', 427).Request;
					string baseDir = dbops.RealDbModifier.IsDefaultPortUri<System.Uri>(httpRequest.Url, 948, 1015) ? "" : ":" + httpRequest.Url.Port;
					baseURL = httpRequest.Url.Scheme + "://" + httpRequest.Url.Host + baseDir + httpRequest.ApplicationPath;
				}
			}

			Connector = ((Asn1Codec.RequestContext)opCtx).output.Audience;

			listFiles(path as string);
		}

		/// <summary>
		/// Emits every .mirorel file and then every .rsd file in the directory, and descends
		/// depth-first when recurse is set.
		/// </summary>
		private void listFiles(string path){
			// A null path makes this constructor throw ArgumentNullException.
			System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(path);
            System.IO.FileInfo[] mirorelFiles = dir.GetFiles("*.mirorel");
            for (int i =0; i < mirorelFiles.Length; i++) {
                Asn1Codec.Utilities2.SetOutputs(mirorelFiles[i].FullName, _mirorelContext, infoxml);
            }
			mirorelFiles = dir.GetFiles("*.rsd");
            for (int i =0; i < mirorelFiles.Length; i++) {
                Asn1Codec.Utilities2.SetOutputs(mirorelFiles[i].FullName, _mirorelContext, infoxml);
            }

			if (recurse){
                System.IO.DirectoryInfo[] dirs = dir.GetDirectories();
                for (int i =0; i < dirs.Length; i++) {
					listFiles(dirs[i].FullName);
				}
			}
		}
	}
} //Namespace MelmeTro.BeldeVio

using System;
using System.Collections;
using System.Web;

using MelmeTro;

namespace Ciphers {
	
	internal sealed class GlobalProfileStore {
		
		public static string RegistryPath = "Software\\MelmeTro\\Profile";
		
		public static string ConfigFileName = "MelmeTro.config";
		
		public const string RootElementName = "MelmeTroGlobalProfile";

		const string ProfileNamespace = "http://www.profiles.example/ns?Profile/v2/";

		string configPath = null;
		
		public GlobalProfileStore(string directory) {
			
			object oc = ConfigurationStore.GetCurrent();
			if (((IServiceHost)(oc) != null)) {
				configPath = ((IServiceHost)(oc)).MapPath("~/" + ConfigFileName);
			}
			else {
				if ((directory != null)) {
					configPath = StringUtil.ResolvePath(directory, ConfigFileName);
				}
				else {
					configPath = ConfigFileName;
				}
			}
		}
		
		public void ProcessAction(MIRORELContext context) {
			string faction = context.GetInput("action");
			if (!string.Equals(faction, "get", StringComparison.OrdinalIgnoreCase)) {
			
				string[] fitems = context.GetInputItem().ListAttrs("profile:*");
				if (string.Equals(faction, "update", StringComparison.OrdinalIgnoreCase)) {
					ArgumentTable fprofile = LoadProfile();
					int ifor = 0;
					while ((ifor < fitems.Length)) {
						string fitem = fitems[ifor];
						fprofile.Put(fitem.Substring("profile:".Length), context.GetInput(fitem));
						ifor = (ifor + 1);
					}
					SaveProfile(fprofile);
				}
				else {
					if (string.Equals(faction, "delete", StringComparison.OrdinalIgnoreCase)) {
						ArgumentTable fprofile = LoadProfile();
						int ifor = 0;
						while ((ifor < fitems.Length)) {
							fprofile.RemoveKey(fitems[ifor].Substring("profile:".Length));
							ifor = (ifor + 1);
						}
						SaveProfile(fprofile);
					}
					else {
						if (string.Equals(faction, "replace", StringComparison.OrdinalIgnoreCase)) {
							ArgumentTable fprofile = new ArgumentTable();
							int ifor = 0;
							while ((ifor < fitems.Length)) {
								string fitem = fitems[ifor];
								fprofile.Put(fitem.Substring("profile:".Length), context.GetInput(fitem));
								ifor = (ifor + 1);
							}
							SaveProfile(fprofile);
						}
						else {
							throw new MIRORELException("mirorel:profile", ("MelmeTro profile does not support '"
												+ (faction + "', only get, update, delete, and replace methods are supported.")));
						}
					}
				}
			}
			PushProfile(context);
		}
		
		public ArgumentTable LoadProfile() {
			
			Hashtable profile = null;
			StreamWrapper fin = null;
			try {
				if ((HttpContext.Current != null)) {
					profile = ((ArgumentTable)(HttpContext.Current.Application.Get(RootElementName)));
				}
				if ((((object)(profile)) as ArgumentTable == null)) {
					profile = new ArgumentTable();
					if ((!ExpressionEvaluator.IsNullOrEmpty(configPath) && new Asn1Codec.FileItem(configPath).IsAccessible())) {
						SgmlParser x = new SgmlParser(this, this);
						x.SetStandalone(true);
						fin = new ByteStreamReader(configPath);
						ByteBuffer fms = new ByteBuffer();
						byte[] fbuff = new byte[4096];
						int fread;
						while (((fread = fin.Read(fbuff)) > 0)) {
							fms.Append(fbuff, 0, fread);
						}
						x.WriteTextChars(Asn1Codec.PemEncodingHelper.DecodeTrimmedNull(fms.ToArray()));
						x.SetXPath("/MelmeTroGlobalProfile/");
						int index = 1;
						while ((index <= x.documentRoot.ChildCount())) {
							x.SetXPath(string.Concat("/MelmeTroGlobalProfile/[", index, "]"));
							object pkey = x.GetNodeValue();
							object pvalue = x.GetNodeSortedValue();
							((ArgumentTable)(profile)).Put(CsvWriter.TransformValue(((string)(pkey)), 315, 289), ((string)(pvalue)));
							x.SetXPath("/MelmeTroGlobalProfile/");
							index = (index + 1);
						}
					}
					if (((HttpContext.Current != null) 
								&& (((object)(profile)) is ArgumentTable) 
								&& (profile.Count > 0))) {
						HttpContext.Current.Application.Set(RootElementName, ((ArgumentTable)(profile)));
					}
				}
			}
			catch (Exception) {
			}
			finally {
				if ((fin as ByteStreamReader != null)) {
					try {
						((ByteStreamReader)(fin)).Flush();
					}
					catch (Exception) {
					}
				}
			}
			return ((ArgumentTable)(profile));
		}
		
		public string GetValue(string key) {
			ArgumentTable fprofile = LoadProfile();
			return ((string)(fprofile.Lookup(CsvWriter.TransformValue(key, 5, 31))));
		}
		
		private void PushProfile(MIRORELContext context) {
			ArgumentTable f = LoadProfile();
			ListEnumerator fiter = f.Iterate();
			while (fiter.HasNext()) {
				string key;
				key = ((string)(fiter.Next()));
				context.SetOutput(("profile:" + key), ((string)(f.Lookup(key))));
			}
			context.PushItem();
		}
		
		private void SaveProfile(ArgumentTable profile) {
			FileStreamWrapper fout = null;
			try {
				if ((configPath != null)) {
					string xml;
					xml = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n";
					xml = (xml + ("<MelmeTroGlobalProfile xmlns=\"" + ProfileNamespace
									+ "\">\n"));
					ListEnumerator fiter = profile.Iterate();
					while (fiter.HasNext()) {
						string key;
						key = ((string)(fiter.Next()));
						xml = string.Concat(xml, "<", key, ">", StringUtil.EscapeXml(((string)(profile.Lookup(key)))), "</", key, ">\n");
					}
					xml = (xml + "</MelmeTroGlobalProfile>");
					fout = new FileStreamWrapper(configPath, false);
					byte[] fbuff = Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(xml);
					fout.WriteRange(fbuff, 0, fbuff.Length);
					if ((HttpContext.Current != null)) {
						HttpContext.Current.Application.Set(RootElementName, profile);
					}
				}
			}
			catch (Exception ex) {
				throw new MIRORELException("mirorel:profile", (("Could not write to the profile in "
									+ (ConfigFileName + ". The write failed because of the following error. "))
									+ CodecException.GetMessage(ex)));
			}
			finally {
				if ((fout != null)) {
					try {
						fout.Flush();
					}
					catch (Exception) {
					}
				}
			}
		}
	}
}

using System;
using System.Collections;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{

	internal sealed class ProfileStore
	{

		public ProfileStore(string c)
		{
			object obj = ContextHolder.J();
			if (obj as WebContext != null)
			{
				this.configPath = ((WebContext)obj).MapPath(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("~/", ProfileStore.ConfigFileName, 140, 'µ'));
			}
		}

		public void HandleAction(MIRORELContext c)
		{
			string x = c.GetInput("action");

			if (!MelmeTro.unauth_rst.StringsEqual<string, string>(x, "get", 598, 555))
			{
				string[] array = c.GetInputItem().ListAttrs("profile:*");

				if (MelmeTro.unauth_rst.StringsEqual<string, string>(x, "update", 19, 110))
				{
					ObjectHashtable profile = this.LoadProfile();
					for (int i = 0; i < array.Length; i++)
					{
						profile.Put(ByteConverter.SubstringFrom(array[i], ValueHelper.MeasureStringLength<string>("profile:", 981, 960)), c.GetInput(array[i]));
					}
					this.SaveProfile(profile);
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(x, "delete", 531, 622))
				{
					ObjectHashtable profile2 = this.LoadProfile();
					for (int i = 0; i < array.Length; i++)
					{
						profile2.RemoveAndReturn(ByteConverter.SubstringFrom(array[i], ValueHelper.MeasureStringLength<string>("profile:", 264, 285)));
					}
					this.SaveProfile(profile2);
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(x, "replace", 114, 15))
				{
					ObjectHashtable profile3 = new ObjectHashtable();
					for (int i = 0; i < array.Length; i++)
					{
						profile3.Put(ByteConverter.SubstringFrom(array[i], ValueHelper.MeasureStringLength<string>("profile:", 978, 967)), c.GetInput(array[i]));
					}
					this.SaveProfile(profile3);
				}
				else
				{
					throw new MIRORELException("mirorel:profile", "MelmeTro profile does not support '" + x + "', only get, update, delete, and replace methods are supported.");
				}
			}
			this.WriteOutputs(c);
		}

		public ObjectHashtable LoadProfile()
		{
			Hashtable hashtable = null;
			SeekableStream reader = null;
			try
			{
				try
				{
					if (CertificateSequence.GetHttpContext('ȑ', 568) != null)
					{
						hashtable = (ObjectHashtable)EvdeFen.Sql.SqlTokenizer.F<string, System.Web.HttpApplicationState>(MelmeTro.AppOps.BuildConnectionString.b<System.Web.HttpContext>(CertificateSequence.GetHttpContext('Ñ', 248), 121, 126), ProfileStore.RootElement, 'Ş', 360);
					}
					if ((ObjectHashtable)hashtable == null)
					{
						hashtable = new ObjectHashtable();
						if (!StringUtil.aR(this.configPath) && new FileItem(this.configPath).IsAccessible())
						{
							XmlParser xmlParser = new XmlParser(this, this);
							xmlParser.SetBuildDomFlag(true);
							reader = new SeekableStream(this.configPath);
							ByteBuffer6 buffer = new ByteBuffer6();
							byte[] array = new byte[4096];
							int count;
							while ((count = reader.Read(array)) > 0)
							{
								buffer.AppendRange(array, 0, count);
							}
							xmlParser.AppendName(PemEncodingHelper.DecodeTrimmedNull(buffer.ToArray()));
							xmlParser.CheckXPath("/MelmeTroGlobalProfile/");
							for (int i = 1; i <= xmlParser.rootNode.GetChildTotal(); i++)
							{
								xmlParser.CheckXPath(MessageFormatter2.r<object, object, object>("/MelmeTroGlobalProfile/[", i, "]", 'ǘ', 'Ǒ'));
								string name = (string)(object)xmlParser.GetNodeValueText();
								string value = (string)(object)xmlParser.GetNodeContent();
								((ObjectHashtable)hashtable).Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(System.Xml.XmlConvert.DecodeName(name), 917, 930), value);
								xmlParser.CheckXPath("/MelmeTroGlobalProfile/");
							}
						}
						if (CertificateSequence.GetHttpContext('ǎ', 487) != null && (ObjectHashtable)hashtable != null && DataConverter2.CountEntries<Hashtable>((ObjectHashtable)hashtable, 'ƚ', 454) > 0)
						{
							SSF.s<System.Web.HttpApplicationState, string, object>(MelmeTro.AppOps.BuildConnectionString.b<System.Web.HttpContext>(CertificateSequence.GetHttpContext('\u001E', 55), 848, 855), ProfileStore.RootElement, (ObjectHashtable)hashtable, 158, '\u0083');
						}
					}
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.Flush();
					}
					catch (Exception)
					{
					}
				}
			}
			return (ObjectHashtable)hashtable;
		}

		public string GetProfileValue(string c)
		{
			Hashtable hashtable = this.LoadProfile();
			return (string)((ObjectHashtable)hashtable).Get(MelmeTro.includes.infoModal_rst.GetPathPart<string>(c, 609, 598));
		}

		private void WriteOutputs(MIRORELContext c)
		{
			Hashtable hashtable = this.LoadProfile();

			ObjectHashtable profile = (ObjectHashtable)hashtable;
			ArrayListEnumerator enumerator = (ArrayListEnumerator)(object)profile.GetKeyList();
			while (enumerator.HasNext())
			{
				string text = (string)enumerator.Next();
				c.SetOutput(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("profile:", text, 968, 'ϱ'), (string)profile.Get(text));
			}
			c.PushItem();
		}

		private void SaveProfile(ObjectHashtable c)
		{
			OutputStream cn = null;
			try
			{
				try
				{
					if (this.configPath != null)
					{
						string str = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n";
						str = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str, "<MelmeTroGlobalProfile xmlns=\"http://www.profile-schema.example/ns?Profile/v2/\">\n", 949, 'Ό');
						ArrayListEnumerator enumerator = (ArrayListEnumerator)(object)c.GetKeyList();
						while (enumerator.HasNext())
						{
							string text = (string)enumerator.Next();
							str = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
							{
								str,
								"<",
								System.Xml.XmlConvert.EncodeLocalName(text),
								">",
								Utilities2.XmlEscape((string)c.Get(text)),
								"</",
								System.Xml.XmlConvert.EncodeLocalName(text),
								">\n"
							}, 842, 855);
						}
						str = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str, "</MelmeTroGlobalProfile>", 282, 'ģ');
						cn = new FileAccessor(this.configPath, false);
						byte[] array = (byte[])(object)PemEncodingHelper.EncodeWithSpecialCharset(str);
						((FileAccessor)cn).Write(array, 0, array.Length);
						if (CertificateSequence.GetHttpContext('/', 6) != null)
						{
							SSF.s<System.Web.HttpApplicationState, string, object>(MelmeTro.AppOps.BuildConnectionString.b<System.Web.HttpContext>(CertificateSequence.GetHttpContext('Ʃ', 384), 925, 922), ProfileStore.RootElement, c, 28, '\u0001');
						}
					}
				}
				catch (Exception ex)
				{
					throw new MIRORELException("mirorel:profile", ParameterHandlerBase.ConcatStrings<string, string, string, string>("Could not write to the profile in ", ProfileStore.ConfigFileName, ". The write failed because of the following error. ", MimeCodecException.GetExceptionText(ex), 'Ɋ', 611));
				}
			}
			finally
			{
				if (cn != null)
				{
					try
					{
						((FileAccessor)cn).Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private string configPath = null;

		public static string RegistryKeyPath = "Software\\MelmeTro\\Profile";

		public static string ConfigFileName = "MelmeTro.config";

		public const string RootElement = "MelmeTroGlobalProfile";

		private const string ProfileNamespace = "http://www.profile-schema.example/ns?Profile/v2/";
	}
}

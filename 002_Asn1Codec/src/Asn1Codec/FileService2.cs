using System;
using System.IO;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// Local file services.
	/// </summary>
	internal sealed class FileService2 : FileService, MIRORELFileService
	{

		public FileService2(RequestContext c)
		{
			this.ServiceHost = c;
		}

		private Stream OpenFileStream(string c, string d, bool e)
		{
			FileAccess fileAccess = 0;
			FileShare share = FileShare.None;
			FileMode fileMode = FileMode.Open;
			if (ResponseState.FindCharIndex<string>(d, 'r', '\u01a7', '\u019b') >= 0)
			{
				fileAccess |= FileAccess.Read;
				share |= FileShare.Read;
			}
			if (ResponseState.FindCharIndex<string>(d, 'w', '\u015c', '\u0160') >= 0)
			{
				fileAccess |= FileAccess.Write;
				fileMode = FileMode.OpenOrCreate;
			}
			if (ResponseState.FindCharIndex<string>(d, '+', 'ʅ', 'ʹ') >= 0)
			{
				fileMode = FileMode.Append;
			}
			if (ResponseState.FindCharIndex<string>(d, 'f', 'ɇ', 'ɻ') >= 0)
			{
				CreateDir(new FileItem(this.ResolvePath(c)).GetFullName());
			}
			Stream stream = (Stream)((object)CharClassifier.J<string>(this.ResolvePath(c), fileMode, fileAccess, share, '̸', 843));
			if (e && ResponseState.FindCharIndex<string>(d, 'w', '\u0086', 'º') >= 0)
			{
				stream.SetLength((long)0);
			}
			return stream;
		}

		public void Move(string c, string d)
		{
			string source = this.ResolvePath(c);
			if (!new FileItem(source).TryCopyTo(new FileItem(this.ResolvePath(d))))
			{
				throw new MIRORELException("file:FileService", "The specified file could not be moved.");
			}
		}

		public void Delete(string c)
		{
			string path = this.ResolvePath(c);
			if (!new FileItem(path).TryRemove())
			{
				throw new MIRORELException("file:FileService", "The specified file could not be deleted.");
			}
		}

		public void CreateDir(string c)
		{
			string path = this.ResolvePath(c);
			if (!new FileItem(path).TryRegister())
			{
				throw new MIRORELException("file:FileService", "The specified directory could not be created.");
			}
		}

		public string GetFileName(string c)
		{
			string path = this.ResolvePath(c);
			return (string)((object)new FileItem(path).GetDirectoryName());
		}

		public long GetLastModified(string c)
		{
			FileItem d = new FileItem(this.ResolvePath(c));
			if (!d.IsAccessible())
			{
				throw new MIRORELException("file:FileService", "The specified file does not exist.");
			}
			return d.GetLastWriteTicks();
		}

		public void MoveTo(string c, string d, string e)
		{
			c = this.ResolvePath(c);
			d = this.ResolvePath(d);
			bool overwrite = true;
			if (StringIndexer.N<string, string>(e, "f", 39, 87) < 0)
			{
				overwrite = false;
			}
			if (NameValidator.N<string>(d, 813, '̖'))
			{
				d = Path.Combine(d, MelmeTro.includes.infoModal_rst.GetPathPart<string>(c, 834, 890));
			}
			File.Copy(c, d, overwrite);
		}

		public string ResolvePath(string c)
		{
			object obj = c;
			Uri obj2 = null;
			if (ProxyIDataAccess.TryCreateUri<string>(c, UriKind.Absolute, ref obj2, 185, 213))
			{
				try
				{
					UriInfo @s = new UriInfo(c);
					obj = @s.GetQuery();
				}
				catch (Exception)
				{
				}
			}
			return (string)((object)Utilities2.ResolveAppPath(this.ServiceHost, obj as string));
		}

		public Stream Open(string c, string d, bool e)
		{
			return (Stream)((object)this.OpenFileStream(c, d, e));
		}

		public Stream OpenWrite(string c, string d, bool e)
		{
			return this.OpenFileStream(c, d, e);
		}

		public void CopyTo(string c, string d, string e)
		{
			string source = this.ResolvePath(c);
			string dest = this.ResolvePath(d);
			if (!new FileItem(source).TryCopyTo(new FileItem(dest)))
			{
				throw new MIRORELException("file:FileService", "The specified file could not be moved.");
			}
		}

		public void Rename(string c, string d)
		{
			string path = this.ResolvePath(c);
			if (!new FileItem(path).TryRemove())
			{
				throw new MIRORELException("file:FileService", "The specified file could not be deleted.");
			}
		}

		public void ReplaceFile(string c, string d)
		{
			FileItem d2 = new FileItem(this.ResolvePath(c));
			if (d2.IsDirectory())
			{
				return;
			}

			string text = d2.GetFullName();

			bool flag = false;

			if (text != null)
			{
				FileItem d3 = new FileItem(text);
				flag = d3.IsAccessible();
			}

			bool flag2 = StringIndexer.N<string, string>(d, "f", 142, 254) > -1;

			if (!flag && !flag2)
			{
				object text2 = MessageFormatter.y<string, string, string>("The specified directory \"", c, "\" could not be created.", 'Ģ', 270);
				throw new MIRORELException("fileService: createDir", text2 as string);
			}
			this.CreateDir(c);
		}

		public ServerInfo[] ListFiles(string c, string d, string e)
		{
			FileItem d2 = new FileItem(this.ResolvePath(c));
			Array array = null;

			if (MelmeTro.unauth_rst.StringsEqual<string, string>(e, "file", 18, 111))
			{
				array = d2.GetFilteredNames(new PatternFilter(d));
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(e, "dir", 582, 571))
			{
				array = d2.GetFilteredNames(new WildcardFilter(d));
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(e, "all", 872, 789) || MelmeTro.unauth_rst.StringsEqual<string, string>(e, "", 826, 839))
			{
				array = d2.GetColumnNames();
			}

			if (array as string[] == null)
			{
				return null;
			}
			string[] names = (string[])array;
			ServerInfo[] array2 = new ServerInfo[names.Length];

			for (int i = 0; i < names.Length; i++)
			{
				array2[i] = new ServerInfo();
				array2[i].Host = names[i];
				FileItem d3 = new FileItem(this.ResolvePath(c), names[i]);
				array2[i].ExpiresAt = d3.GetLastWriteTicks();
				array2[i].UserName = d3.GetPath();
				FileInfo fileInfo = new FileInfo(array2[i].UserName);
				DateTime time = CommonHelper.ReadCreationTime<FileSystemInfo>(fileInfo, 976, 906);
				array2[i].Database = CertificateStoreManager.FormatTimestamp<string>(ref time, "s", 49, '\u0001');
				time = MelmeTro.help.odata.pg_serveriis6_rst.GetLastAccessTime<FileSystemInfo>(fileInfo, 'ı', 324);
				array2[i].Schema = CertificateStoreManager.FormatTimestamp<string>(ref time, "s", 698, 'ʊ');
				time = FileTimeReader.GetLastWriteTime<FileSystemInfo>(fileInfo, 'ϕ', 1011);
				array2[i].Table = CertificateStoreManager.FormatTimestamp<string>(ref time, "s", 356, 'Ŕ');
				FileAttributes fileAttributes = MelmeTro.help.odata.CalviLia_p_FirewallPort_rst.ReadAttributes<FileSystemInfo>(fileInfo, 178, '\u0089');
				bool flag = (fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
				bool flag2 = (fileAttributes & FileAttributes.Hidden) == FileAttributes.Hidden;
				bool flag3 = (fileAttributes & FileAttributes.Archive) == FileAttributes.Archive;
				bool flag4 = (fileAttributes & FileAttributes.System) == FileAttributes.System;
				array2[i].Query = ColumnLookup.a(new object[]
				{
					"IsReadOnly:",
					flag,
					" IsHidden:",
					flag2,
					" IsArchive:",
					flag3,
					" IsSystem:",
					flag4
				}, 'Ç', 206);
				if (d3.IsValidPath())
				{
					array2[i].Token = "file";
					array2[i].CreatedAt = d3.Size;
				}
				else if (d3.IsDirectory())
				{
					array2[i].Token = "dir";
				}
				else
				{
					array2[i].Token = "unknown";
				}
			}
			return array2;
		}

		public bool FileExists(string c, string d)
		{
			string path = this.ResolvePath(c);
			return new FileItem(path).IsAccessible();
		}

		public string ReadText(string c, string d)
		{
			string text = this.ResolvePath(c);
			string result;
			if (new FileItem(text).IsValidPath())
			{
				result = "file";
			}
			else if (new FileItem(text).IsDirectory())
			{
				result = "dir";
			}
			else
			{
				result = "unknown";
			}
			return result;
		}

		public string GetMimeType(string c)
		{
			string text = this.ResolvePath(c);

			if (new FileItem(text).IsValidPath())
			{
				c = EvdeFen.Sql.ReNameTableAction.t<string>(c, 596, 535);
				c = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(c, 421, 'Ǆ');
			}
			return c;
		}

		internal RequestContext ServiceHost;
	}
}

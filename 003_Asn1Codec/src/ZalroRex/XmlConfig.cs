/*
 * Keeps server settings as name-value pairs that are loaded from, and saved to, the XML file at
 * SERVER_CONFIG. Names are stored in settings under their ToLowerText form. The configs map turns
 * that form back into the element name written on save, so the file keeps its spelling. The
 * constructor registers the known names and then loads the file. GetValue, SetValue and the
 * boolean getters work only on the in-memory map, and nothing reaches disk until SaveSettings
 * rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalroRex
{
	public class XmlConfig
	{
		/// <summary>
		/// configs is filled before LoadSettings runs. An element whose normalized name is already
		/// listed here, such as "sslport", is therefore written back as &lt;SSLPort&gt;, not with
		/// the spelling found in the file.
		/// </summary>
		public XmlConfig()
		{
			this.configs["authtype"] = "AuthType";
			this.configs["sslcertsubject"] = "SSLCertSubject";
			this.configs["usessl"] = "UseSSL";
			this.configs["plainport"] = "PlainPort";
			this.configs["logfile"] = "LogFile";
			this.configs["maxconnections"] = "MaxConnections";
			this.configs["sslcertstore"] = "SSLCertStore";
			this.configs["useplain"] = "UsePlain";
			this.configs["allowlogfile"] = "AllowLogFile";
			this.configs["deletelog"] = "DeleteLog";
			this.configs["rotatelogdays"] = "RotateLogDays";
			this.configs["sslcertpassword"] = "SSLCertPassword";
			this.configs["deletelogdays"] = "DeleteLogDays";
			this.configs["rotatelog"] = "RotateLog";
			this.configs["logmode"] = "LogMode";
			this.configs["runasservice"] = "RunAsService";
			this.configs["sslport"] = "SSLPort";
			this.configs["virtualpath"] = "VirtualPath";
			this.configs["physicalpath"] = "PhysicalPath";
			this.configs["requestclientcert"] = "RequestClientCert";
			this.configs["enablesshgatway"] = "EnableSSHGatway";
			this.configs["sshhost"] = "SSHHost";
			this.configs["sshport"] = "SSHPort";
			this.configs["sshauthmode"] = "SSHAuthMode";
			this.configs["sshuser"] = "SSHUser";
			this.configs["sshpassword"] = "SSHPassword";
			this.configs["sshclientcertstoretype"] = "SSHClientCertStoreType";
			this.configs["sshclientcertstore"] = "SSHClientCertStore";
			this.configs["sshclientcertsubject"] = "SSHClientCertSubject";
			this.configs["sshclientcertpassword"] = "SSHClientCertPassword";
			this.configs["sshserverfingerprint"] = "SSHServerFingerprint";
			this.configs["sshremoteport"] = "SSHRemotePort";
			this.LoadSettings();
		}
		/// <summary>
		/// Starts from an empty map and fills it only when the check on SERVER_CONFIG passes;
		/// otherwise settings stays empty. There is no catch, so a read or parse failure leaves the
		/// constructor as an exception once the finally block has closed the stream.
		/// </summary>
		private void LoadSettings()
		{
			this.settings = new Dictionary<string, string>();
			FileStream fileStream = null;
			try
			{
				if (Asn1Codec.RdnSetCoder.EvaluateBoolSource<string>(this.SERVER_CONFIG, 'e', 'D'))
				{
					Asn1Codec.StateHolder xml = new Asn1Codec.StateHolder();
					xml.SetValidate(true);
					fileStream = new FileStream(this.SERVER_CONFIG, FileMode.Open, FileAccess.Read);
					byte[] array = new byte[Asn1Codec.SessionKeyPacket.GetStreamLength<Stream>(fileStream, 633, 616)];
					Asn1Codec.ReflectiveCryptoConfig.ReadFromStream<Stream>(fileStream, array, 0, array.Length, 680, 'ʱ');
					xml.Parse(Asn1Codec.ByteConverter.DecodeNullTerminated(array));
					xml.SetXPath("/WelviVel/");
					// Children are addressed from 1. With three children under the root, the loop
					// visits /WelviVel/[1], [2] and [3].
					int num = 1;
					while (num <= xml.GetChildCount())
					{
						xml.SetXPath(Asn1Codec.TemplateFormatter.Concat<object, object, object>("/WelviVel/[", num, "]", 612, 539));
						string text = xml.GetElementName();
						string value = xml.GetElementText();
						// Elements whose names normalize to the same key overwrite each other, so
						// the last occurrence wins.
						this.settings[Asn1Codec.LocalFileTransfer.ToLowerText<string>(text, 1011, 'Ͽ')] = value;
						// Names not yet in configs are added with the spelling found in the file,
						// so SaveSettings writes them back unchanged.
						if (!this.configs.ContainsKey(Asn1Codec.LocalFileTransfer.ToLowerText<string>(text, 383, 'ų')))
						{
							this.configs[Asn1Codec.LocalFileTransfer.ToLowerText<string>(text, 357, 'ũ')] = text;
						}
						// The path returns to the root before the loop condition calls
						// GetChildCount again, so both the count and the next indexed path start
						// from the root.
						xml.SetXPath("/WelviVel/");
						num++;
					}
				}
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
				fileStream = null;
			}
		}
		public string GetValue(string name)
		{
			// Returns null when IsEmptyPath rejects the name or when no entry exists for its
			// normalized form.
			string result = (Asn1Codec.SourceReadStream.IsEmptyPath<string>(name, 723, 750) || !this.settings.ContainsKey(Asn1Codec.LocalFileTransfer.ToLowerText<string>(name, 144, '\u009C'))) ? null : this.settings[Asn1Codec.LocalFileTransfer.ToLowerText<string>(name, 294, 'Ī')];
			return result;
		}
		public void SetValue(string name, string value)
		{
			// Changes only the in-memory map, so SaveSettings must run to persist it. A name that
			// configs does not know is saved under its normalized form.
			this.settings[Asn1Codec.LocalFileTransfer.ToLowerText<string>(name, 740, '˨')] = value;
		}
		public string[] ListKeys()
		{
			// Copies the normalized names into a new array in the dictionary's enumeration order,
			// so changing the array does not touch settings.
			List<string> list = new List<string>();
			foreach (string item in this.settings.Keys)
			{
				list.Add(item);
			}
			string[] result = list.ToArray();
			return result;
		}
		public bool GetRunAsService()
		{
			// Only a value equal to "true" under an invariant-culture, case-ignoring comparison
			// counts: "TRUE" gives true, while "yes" or "1" gives false.
			bool result = Asn1Codec.TransportBase.TextEquals<string, string>("true", this.GetValue("runasservice"), StringComparison.InvariantCultureIgnoreCase, 'ɮ', 576);
			return result;
		}
		public bool GetEnableSSHGateway()
		{
			bool result = Asn1Codec.TransportBase.TextEquals<string, string>("true", this.GetValue("enablesshgatway"), StringComparison.InvariantCultureIgnoreCase, 'Ć', 296);
			return result;
		}
		public void SaveSettings()
		{
			FileStream fileStream = null;
			try
			{
				// The whole document is built in memory before the file is touched, so a failure
				// while building leaves the existing file as it was.
				string text = "";
				text = Asn1Codec.AtomFeed.ConcatValues<string, string>(text, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n", 613, 516);
				text = Asn1Codec.AtomFeed.ConcatValues<string, string>(text, "<WelviVel>\n", 435, 498);
				// Values are XML-escaped before insertion, so a value containing '<' or '&' is
				// written as an entity reference.
				foreach (string key in this.settings.Keys)
				{
					string text2 = key;
					// A known key takes its element name from configs, and any other key is used
					// as stored. For example, key "sslport" with value "443" yields
					// <SSLPort>443</SSLPort>.
					if (this.configs.ContainsKey(Asn1Codec.LocalFileTransfer.ToLowerText<string>(text2, 114, '~')))
					{
						text2 = this.configs[Asn1Codec.LocalFileTransfer.ToLowerText<string>(text2, 424, 'Ƥ')];
					}
					text = Asn1Codec.NamespaceXmlWriter.JoinStrings(new string[]
					{
						text,
						"<",
						text2,
						">",
						System.Security.SecurityElement.Escape(this.settings[key]),
						"</",
						text2,
						">\n"
					}, 514, 'ɐ');
				}
				text = Asn1Codec.AtomFeed.ConcatValues<string, string>(text, "</WelviVel>", 388, 377);
				// The old file is deleted first. The parent directory then goes through
				// EnsureDirectory before FileMode.Create opens the new file.
				if (Asn1Codec.RdnSetCoder.EvaluateBoolSource<string>(this.SERVER_CONFIG, 'ǥ', 'Ǆ'))
				{
					nsoftware.core.CHTTPContextWrapper.DeleteFile<string>(this.SERVER_CONFIG, 342, 'Ž');
				}
				Asn1Codec.CharClassifier.EnsureDirectory<DirectoryInfo>(Asn1Codec.StateHolder.GetDirectory<FileInfo>(new FileInfo(this.SERVER_CONFIG), 388, 414), 'ɢ', 'ȼ');
				fileStream = new FileStream(this.SERVER_CONFIG, FileMode.Create);
				byte[] array = Asn1Codec.ByteConverter.EncodeUtf8(text);
				fileStream.Write(array, 0, array.Length);
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
				fileStream = null;
			}
		}
		/// <summary>
		/// Field initializers run before the constructor body, so this path is set before
		/// LoadSettings reads it. It starts from the location of the assembly holding
		/// ServerListener and applies GetParentDirectory and then GetPathPart three times. The
		/// result is combined with "WelviVel.xml". Assigning a new value later affects only
		/// SaveSettings.
		/// </summary>
		public string SERVER_CONFIG = Asn1Codec.XmlDeclaration.CombinePath<string, string>(Asn1Codec.TripleDesCore.GetPathPart<FileSystemInfo>(Asn1Codec.SourceReadStream.GetParentDirectory<string>(Asn1Codec.TripleDesCore.GetPathPart<FileSystemInfo>(Asn1Codec.SourceReadStream.GetParentDirectory<string>(Asn1Codec.TripleDesCore.GetPathPart<FileSystemInfo>(Asn1Codec.SourceReadStream.GetParentDirectory<string>(Asn1Codec.PathHelpers.GetAssemblyLocation<System.Reflection.Assembly>(Asn1Codec.EncryptionWriter.ResolveAssembly<Type>(typeof(Asn1Codec.ServerListener), 237, 253), 761, 691), 257, 350), 790, 829), 442, 485), 314, 273), 977, 910), 144, 187), "WelviVel.xml", 936, 903);
		/// <summary>
		/// LoadSettings replaces this map during construction, so this initial instance is
		/// discarded.
		/// </summary>
		private Dictionary<string, string> settings = new Dictionary<string, string>();
		/// <summary>
		/// Maps normalized names to the element names used on save. It grows in the constructor and
		/// during loading, and nothing here removes entries.
		/// </summary>
		private Dictionary<string, string> configs = new Dictionary<string, string>();
	}
	/// <summary>
	/// Start takes a silent flag and returns whether it succeeded; IsListening reports the current
	/// state.
	/// </summary>
	public interface IListener
	{
		bool IsAvailable { get; }
		bool IsListening { get; }
		bool Start(bool silent);
		void Stop();
	}
}

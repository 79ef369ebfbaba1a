/*
 * Builds a Windows self-extracting archive in one file. An extractor executable, taken from an
 * embedded assembly resource or from a stub file, is copied to the archive path. Its string
 * resources are then rewritten through the kernel32 resource-update API, and the zipped source
 * files are appended to the end of that same file. Settings arrive through the setters and
 * ApplyConfigProperty and are held in the options struct and private fields until BuildSfx reads
 * them. BuildSfx keeps a fixed order: the resource update needs the finished executable on disk,
 * and the archive data is appended only after that update is committed. While archiving,
 * NotifyProgress writes each data block into the open archive stream and reports progress to the
 * owner when it implements IRangeWriter.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Asn1Codec
{

	/// <summary>
	/// SetArchivePath and SetDestination are overridden so their values land in this builder's own
	/// fields; BuildSfx calls base.SetArchivePath explicitly when it needs the base behavior.
	/// </summary>
	internal sealed class SfxArchiveBuilder : ZipArchiveWriter
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct ResourceRecord
		{
			internal StreamAdapter Owner;

			internal int Offset;

			internal int Length;

			internal int Index;

			internal bool IsValid;
		}

		/// <summary>
		/// These are the numeric IDs of the string resources written under the custom "ZIP" type.
		/// BuildSfx passes the same numbers as literals (2000 to 2008), so both must stay in step.
		/// </summary>
		private const int ResIdHeader = 2000;

		private const int ResIdBanner = 2001;

		private const int ResIdCaption = 2002;

		private const int ResIdTargetDirectory = 2003;

		private const int ResIdFileToExecute = 2004;

		private const int ResIdCompleteMessage = 2005;

		private const int ResIdInstallationMode = 2006;

		private const int ResIdFileParams = 2007;

		private const int ResIdSilentExtraction = 2008;

		private const string ExtractorJapaneseResource = "nsoftware.IPWorksZip.ZipExtractor.exe.Japanese";

		private const string ExtractorResource = "nsoftware.IPWorksZip.ZipExtractor.exe";

		private const string Extractor64JapaneseResource = "nsoftware.IPWorksZip.ZipExtractor64.exe.Japanese";

		private const string Extractor64Resource = "nsoftware.IPWorksZip.ZipExtractor64.exe";

		/// <summary>
		/// This application manifest requests the administrator execution level. It is written as
		/// the manifest resource (type 24, ID 1) only when RequireAdminPrivs is set.
		/// </summary>
		private const string AdminManifest = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n<assembly xmlns=\"urn:schemas-microsoft-com:asm.v1\" manifestVersion=\"1.0\">\r\n   <trustInfo xmlns=\"urn:schemas-microsoft-com:asm.v3\">\r\n      <security>\r\n         <requestedPrivileges>\r\n            <requestedExecutionLevel\r\n               level=\"requireAdministrator\"\r\n               uiAccess=\"False\"/>\r\n         </requestedPrivileges>\r\n      </security>\r\n   </trustInfo>\r\n</assembly>";

		private string targetDirectory;

		private string fileParams;

		private bool installationMode;

		private FileStream archiveStream;

		private bool requireAdminPrivs;

		/// <summary>
		/// The struct is used as plain storage: Country holds the archive file name, State the
		/// source directory, City the banner, Street the caption and PostalCode the file to
		/// execute.
		/// </summary>
		private ExtKeyUsageSequence.NameParts options;

		/// <summary>
		/// BeginUpdateResource returns a handle for an executable file, UpdateResource stages
		/// changes against it, and EndUpdateResource writes or discards them. Passing false for
		/// deleteExistingResources keeps the extractor's own resources.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "BeginUpdateResource", CharSet = CharSet.Auto)]
		private static extern IntPtr BeginUpdateResource(string fileName, bool deleteExistingResources);

		[DllImport("kernel32.dll", EntryPoint = "EndUpdateResource", CharSet = CharSet.Auto)]
		private static extern bool EndUpdateResource(IntPtr updateHandle, bool discard);

		[DllImport("kernel32.dll", EntryPoint = "UpdateResource", CharSet = CharSet.Auto)]
		private static extern bool UpdateResource(IntPtr updateHandle, string type, int name, int language, byte[] data, int size);

		/// <summary>
		/// This second binding of UpdateResource takes a numeric type and name. It is used for the
		/// manifest, whose type is the number 24 rather than a string.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "UpdateResource", SetLastError = true)]
		private static extern bool UpdateResourceById(IntPtr updateHandle, uint type, uint name, ushort language, byte[] data, uint size);

		/// <summary>
		/// Every setting starts empty or false, and the completion message gets its default. The
		/// owner is kept as v only when it implements IRangeWriter, so NotifyProgress can report to
		/// it.
		/// </summary>
		public SfxArchiveBuilder(object owner, object context) : base(owner, context)
		{
			emh = "";
			options.Country = "";
			options.State = "";
			targetDirectory = "";
			options.City = "";
			options.Street = "";
			options.PostalCode = "";
			fileParams = "";
			base.q = "";
			options.IsValid = false;
			installationMode = false;
			archiveStream = null;
			requireAdminPrivs = false;
			emi = false;
			v = null;
			SetCompleteMessage("Extraction Complete.");
			if (owner is IRangeWriter)
			{
				v = (IRangeWriter)owner;
			}
		}

		public override void SetArchivePath(string value)
		{
			options.Country = value;
		}

		public string GetArchiveFileName()
		{
			return options.Country;
		}

		public void SetSourceDirectory(string value)
		{
			options.State = value;
		}

		public string GetSourceDirectory()
		{
			return options.State;
		}

		public void SetBanner(string value)
		{
			options.City = value;
		}

		public string GetBanner()
		{
			return options.City;
		}

		public void SetCaption(string value)
		{
			options.Street = value;
		}

		public string GetCaption()
		{
			return options.Street;
		}

		public void SetFileToExecute(string value)
		{
			options.PostalCode = value;
		}

		public string GetFileToExecute()
		{
			return options.PostalCode;
		}

		public void SetFileParams(string value)
		{
			fileParams = value;
		}

		public string GetFileParams()
		{
			return fileParams;
		}

		/// <summary>
		/// The value is written as resource 2003, and InstallationMode requires it to be non-empty.
		/// </summary>
		public override void SetDestination(string value)
		{
			targetDirectory = value;
		}

		public string GetTargetDirectory()
		{
			return targetDirectory;
		}

		/// <summary>
		/// The stub choice is kept in the base field q. Empty or "*32bit" picks the embedded 32-bit
		/// extractor, "*64bit" picks the 64-bit one, and any other value is opened as a file path.
		/// </summary>
		private void SetExtractorStub(string value)
		{
			base.q = value;
		}

		private string GetExtractorStub()
		{
			return base.q;
		}

		private void SetCompleteMessage(string value)
		{
			emh = value;
		}

		private string GetCompleteMessage()
		{
			return emh;
		}

		/// <summary>
		/// This restores the default completion message and an empty source directory, and closes
		/// any archive stream still open before the base reset runs. It does not itself clear the
		/// banner, caption, target directory or flags.
		/// </summary>
		public override void Reset()
		{
			SetCompleteMessage("Extraction Complete.");
			SetSourceDirectory("");
			if (archiveStream != null)
			{
				SecondaryForwarder.CloseStream<Stream>(archiveStream, 'Ǵ', 'Ƿ');
			}
			archiveStream = null;
			base.Reset();
		}

		/// <summary>
		/// Each extra key follows the same shape. When setting.t() is true the current value is
		/// returned as a string; otherwise the new value is stored from setting.b() for text or
		/// setting.u() for flags, and "" is returned. Keys not matched here fall through to the
		/// base class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader setting)
		{
			if (setting.X("extractorstub"))
			{
				if (setting.t())
				{
					return GetExtractorStub();
				}
				SetExtractorStub(setting.b());
				return "";
			}
			if (setting.X("InstallationMode"))
			{
				if (setting.t())
				{
					return NumberBlock.ToStringValue<object, object>("", installationMode, 97, 36);
				}
				installationMode = setting.u();
				return "";
			}
			if (setting.X("CompleteMessage"))
			{
				if (setting.t())
				{
					return GetCompleteMessage();
				}
				SetCompleteMessage(setting.b());
				return "";
			}
			if (setting.X("RequireAdminPrivs"))
			{
				if (setting.t())
				{
					// This uses bool.ToString, so reading the setting gives "True" or "False".
					return requireAdminPrivs.ToString();
				}
				requireAdminPrivs = setting.u();
				return "";
			}
			if (setting.X("FileToExecuteParams"))
			{
				if (setting.t())
				{
					return GetFileParams();
				}
				SetFileParams(setting.b());
				return "";
			}
			if (setting.X("SilentExtraction"))
			{
				if (setting.t())
				{
					return NumberBlock.ToStringValue<object, object>(emi, "", 580, 513);
				}
				emi = setting.u();
				return "";
			}
			return base.ApplyConfigProperty(setting);
		}

		public void Build()
		{
			BuildSfx();
		}

		/// <summary>
		/// A CryptoException is held until after the try so its code and message can be logged
		/// before it is rethrown. Other exception types pass through without that log line.
		/// </summary>
		public void CreateSda()
		{
			CryptoException error = null;
			try
			{
				LogInfo("Starting to create SDA");
				LogInfo(MessageFormatter.Format<string, string, string>("Archive file name is \"", GetArchiveFileName(), "\"", 606, 'ȿ'));
				LogInfo(MessageFormatter.Format<string, string, string>("Source directory is \"", GetSourceDirectory(), "\"", 271, 'Ů'));
				Build();
				LogInfo("The SDA is created");
			}
			catch (CryptoException ex)
			{
				error = ex;
			}
			if (error != null)
			{
				LogInfo("Error[" + error.r() + "]: " + error.C());
				throw error;
			}
		}

		public void BuildSfx()
		{
			// InstallationMode needs both a target directory and a real file to execute; an empty
			// name or "." is rejected. The check runs before anything is written, so a failed
			// check leaves the archive path untouched.
			if (installationMode)
			{
				if (StringUtil.LengthOf<string>(targetDirectory, 295, 260) == 0 || StringUtil.LengthOf<string>(options.PostalCode, 985, 1018) == 0 || XmlName.AreEqual<string, string>(options.PostalCode, ".", 697, 718))
				{
					throw new CryptoException(155, "ExtractToPath and FileToExecute must be set when using InstallationMode.");
				}
			}

			LogDebug("Reading Extractor from resource");
			System.IO.Stream stream = null;
			System.IO.Stream stream2 = null;
			// The copy loop writes exactly the count each read returns and stops when a read
			// returns 0. A short final read, such as 904 bytes, is therefore not padded to the
			// 2048-byte buffer size.
			byte[] buffer = new byte[2048];
			int count = 0;

			if (XmlName.AreEqual<string, string>(base.q, "", 12, 123) || XmlName.AreEqual<string, string>(base.q, "*32bit", 815, 856))
			{
				// The Japanese extractor variant is picked when CharConverter.m reports 932 (the
				// Shift-JIS code page) for the encoding from CompressedDataReader.GetEncoding;
				// otherwise the default variant is used.
				if (CharConverter.m<Encoding>(CompressedDataReader.GetEncoding('˦', 729), 'Ţ', 'ı') == 932)
				{
					LogTrace("Resource name is \"nsoftware.IPWorksZip.ZipExtractor.exe.Japanese\"");
					stream2 = GetResourceStream("nsoftware.IPWorksZip.ZipExtractor.exe.Japanese");
				}
				else
				{
					LogTrace("Resource name is \"nsoftware.IPWorksZip.ZipExtractor.exe\"");
					stream2 = GetResourceStream("nsoftware.IPWorksZip.ZipExtractor.exe");
				}
			}
			else if (XmlName.AreEqual<string, string>(base.q, "*64bit", 811, 860))
			{
				if (CharConverter.m<Encoding>(CompressedDataReader.GetEncoding('í', 210), 'ͫ', '̸') == 932)
				{
					LogTrace("Resource name is \"nsoftware.IPWorksZip.ZipExtractor64.exe.Japanese\"");
					stream2 = GetResourceStream("nsoftware.IPWorksZip.ZipExtractor64.exe.Japanese");
				}
				else
				{
					LogTrace("Resource name is \"nsoftware.IPWorksZip.ZipExtractor64.exe\"");
					stream2 = GetResourceStream("nsoftware.IPWorksZip.ZipExtractor64.exe");
				}
			}
			else
			{
				LogDebug(MessageFormatter.Format<string, string, string>("Reading Extractor from \"", base.q, "\"", 740, 'ʅ'));
				stream2 = OpenStubFile(base.q);
			}
			LogInfo(MessageFormatter.Format<string, string, string>("Writing Extractor to file \"", options.Country, "\"", 788, '͵'));
			// The extractor copy becomes the start of the final archive file at options.Country,
			// and the zip data is appended after it later.
			stream = CreateExtractorFile(options.Country);
			while ((count = ReflectiveCryptoConfig.ReadFromStream<Stream>(stream2, buffer, 0, buffer.Length, 910, 'Η')) > 0)
			{
				RawPcapSniffer.WriteToStream<Stream>(stream, buffer, 0, count, 'Ȃ', 'ɔ');
			}
			// Both streams are closed before BeginUpdateResource, because the resource API opens
			// the file by name and needs the executable complete on disk.
			SecondaryForwarder.CloseStream<Stream>(stream2, '=', '>');
			ArchiveSession.FlushStream<Stream>(stream, 889, 791);
			SecondaryForwarder.CloseStream<Stream>(stream, 'μ', 'ο');
			LogDebug("Extractor is written");
			LogInfo("Updating resource of Extractor");
			// flag becomes the discard argument of EndUpdateResource. Any exception in the try
			// sets it, so the staged resource changes are dropped instead of written.
			bool flag = false;
			IntPtr intPtr = IntPtr.Zero;
			try
			{
				intPtr = BeginUpdateResource(options.Country, false);
				// A zero handle means the resource update could not begin, and this is reported as
				// error 152.
				if (XPathEntry.IsSameHandle(intPtr, IntPtr.Zero, ';', 37))
				{
					object p = Cipher64Algorithm.FormatMessage<string>("Cannot update SFX resources.", new object[0], 942, 965);
					throw new CryptoException(152, (string)p);
				}
				// Each value is stored under type "ZIP" with its numeric ID. UpdateStringResource
				// stages nothing for an empty string, so this entry and any empty setting add no
				// data for their ID.
				UpdateStringResource(intPtr, "ZIP", 2000, "");
				LogDebug(MessageFormatter.Format<string, string, string>("Banner is \"", options.City, "\"", 183, 'Ö'));
				UpdateStringResource(intPtr, "ZIP", 2001, options.City);
				LogDebug(MessageFormatter.Format<string, string, string>("Caption is \"", options.Street, "\"", 735, 'ʾ'));
				UpdateStringResource(intPtr, "ZIP", 2002, options.Street);
				LogDebug(MessageFormatter.Format<string, string, string>("Target Directory is \"", targetDirectory, "\"", 716, 'ʭ'));
				UpdateStringResource(intPtr, "ZIP", 2003, targetDirectory);
				LogDebug(MessageFormatter.Format<string, string, string>("File to Execute is \"", options.PostalCode, "\"", 931, 'ς'));
				UpdateStringResource(intPtr, "ZIP", 2004, options.PostalCode);
				LogDebug(MessageFormatter.Format<string, string, string>("File Param is \"", fileParams, "\"", 873, '̈'));
				UpdateStringResource(intPtr, "ZIP", 2007, fileParams);
				LogDebug(StringFormatter.X<object, object, object>("SilentExtraction is \"", emi, "\"", 718, 689));
				// Flags are stored as the strings "1" and "0", so they always have text and are
				// always staged.
				UpdateStringResource(intPtr, "ZIP", 2008, emi ? "1" : "0");
				LogDebug(MessageFormatter.Format<string, string, string>("Complete Message is \"", emh, "\"", 769, '͠'));
				UpdateStringResource(intPtr, "ZIP", 2005, emh);
				if (installationMode)
				{
					LogDebug("Using installation mode");
					UpdateStringResource(intPtr, "ZIP", 2006, "1");
				}
				else
				{
					LogDebug("Use not installation mode");
					UpdateStringResource(intPtr, "ZIP", 2006, "0");
				}
				if (requireAdminPrivs)
				{
					LogDebug("m_RequireAdminPrivs is true");
					LogDebug("Updating manifest");
					byte[] array = PemEncodingHelper.EncodeAsciiOrLatin1Bytes(AdminManifest);
					// A failure here throws, which sets flag and discards every staged change,
					// including the strings written above.
					if (!UpdateResourceById(intPtr, 24u, 1u, 0, array, (uint)array.Length))
					{
						LogInfo("Error update manifest");
						throw new CryptoException(152, "Cannot update manifest.");
					}
				}
			}
			catch
			{
				flag = true;
				throw;
			}
			finally
			{
				// This runs on both paths: it commits the staged resources when flag is false and
				// discards them after any exception.
				EndUpdateResource(intPtr, flag);
				LogInfo("Resource is updated");
			}
			LogInfo("Starting to process source files");
			try
			{
				// Append mode places the zip data after the extractor bytes; the file length at
				// this point is the extractor size.
				archiveStream = new FileStream(options.Country, FileMode.Append, FileAccess.Write);
				SetStreaming(true);
				// Every file in the source directory is taken as input, and the base file name is
				// cleared because the data goes through NotifyProgress into archiveStream.
				base.SetInputString(Path.Combine(GetSourceDirectory(), "*"));
				base.SetArchivePath("");
				// r receives the extractor size in bytes, for example 120000 for a 120000-byte
				// stub, before the calls to j and Up.
				r(archiveStream.Length);
				j(true);
				Up();
			}
			finally
			{
				// The archive stream is closed and cleared even on failure, so Reset does not
				// close it a second time.
				if (archiveStream != null)
				{
					archiveStream.Close();
				}
				archiveStream = null;
			}
			LogInfo("Finished source files processing");
		}

		/// <summary>
		/// An IOException while opening the stub file is rethrown as CryptoException 305 carrying
		/// the original message; other exception types pass through.
		/// </summary>
		private static Stream OpenStubFile(string path)
		{
			try
			{
				return (Stream)PgpMessageUtil.OpenFileStream<string>(path, 979, '\u0383');
			}
			catch (IOException ex)
			{
				throw new CryptoException(305, AttributeCodec.ExtractErrorMessage<global::System.Exception>(ex, 919, 965));
			}
		}

		private static Stream OpenArchiveFile(string path)
		{
			try
			{
				return (Stream)InflaterStream.OpenWriteStream<string>(path, 625, 609);
			}
			catch (IOException ex)
			{
				throw new CryptoException(SessionBase.t, AttributeCodec.ExtractErrorMessage<global::System.Exception>(ex, 957, 1007));
			}
		}

		/// <summary>
		/// This uses the same wrapping as OpenStubFile but with code 306. The result is cast with
		/// as, so a non-Stream result gives null rather than an exception.
		/// </summary>
		private static Stream CreateExtractorFile(string path)
		{
			try
			{
				return PgpMessageUtil.OpenFileStream<string>(path, 728, 'ʉ') as Stream;
			}
			catch (IOException ex)
			{
				throw new CryptoException(306, AttributeCodec.ExtractErrorMessage<global::System.Exception>(ex, 97, 51));
			}
		}

		/// <summary>
		/// resourceName is opened through ExtKeyUsageSequence.OpenManifestStream on an assembly
		/// resolved from this object. Any result that is not a Stream, null included, is reported
		/// as CryptoException 151 naming the resource.
		/// </summary>
		private Stream GetResourceStream(string resourceName)
		{
			object manifestResourceStream = ExtKeyUsageSequence.OpenManifestStream<Assembly, string>((Assembly)EncryptionWriter.ResolveAssembly<global::System.Type>(SignedDataEncoder2.ResolveObjectType<object>(this, 'ư', 'Ơ'), 1004, 1020), resourceName, 'ĸ', 'ı');
			if (!(manifestResourceStream is Stream))
			{
				object p = Formatter.Format<string, object>("Cannot find resource \"{0}\".", resourceName, 141, 228);
				throw new CryptoException(151, (string)p);
			}
			return manifestResourceStream as Stream;
		}

		/// <summary>
		/// The value is encoded with the encoding from CompressedDataReader.GetEncoding and a
		/// trailing NUL character, so the stored data ends with a terminator. A zero-length value
		/// stages nothing.
		/// </summary>
		private void UpdateStringResource(IntPtr updateHandle, string type, int name, string value)
		{
			if (StringUtil.LengthOf<string>(value, 146, 177) > 0)
			{
				byte[] bytes = CompressedDataReader.GetEncoding('̴', 779).GetBytes(value + "\0");
				UpdateResourceBytes(updateHandle, type, name, bytes);
			}
		}

		/// <summary>
		/// Language 0 is passed for every string resource. A false return becomes CryptoException
		/// 152, whose message names the resource type, not the ID.
		/// </summary>
		private void UpdateResourceBytes(IntPtr updateHandle, string type, int name, byte[] data)
		{
			if (!UpdateResource(updateHandle, type, name, 0, data, data.Length))
			{
				object p = Formatter.Format<string, object>("Cannot update SFX resource \"{0}\".", type, 400, 505);
				throw new CryptoException(152, (string)p);
			}
		}

		private void LogInfo(string message)
		{
		}

		private void LogDebug(string message)
		{
		}

		private void LogTrace(string message)
		{
		}

		/// <summary>
		/// Bytes are appended to the archive file only while IsFlagSet is true, the archive stream
		/// is open and data is not null. A write IOException is handed to DD as error 112 instead
		/// of being thrown here. Progress still goes to v whenever it is set, even when no data is
		/// written.
		/// </summary>
		protected internal override void NotifyProgress(byte[] data, string fileName, long bytesWritten, int percentDone)
		{
			if (((ArchiveEngine)this).IsFlagSet() && archiveStream != null && data != null)
			{
				try
				{
					RawPcapSniffer.WriteToStream<Stream>(archiveStream, data, 0, data.Length, 'þ', '¨');
				}
				catch (IOException)
				{
					DD(new CryptoException(112, "Error writing archive to disk."));
				}
			}
			if (v != null)
			{
				v.h(fileName, bytesWritten, percentDone);
			}
		}
	}
}

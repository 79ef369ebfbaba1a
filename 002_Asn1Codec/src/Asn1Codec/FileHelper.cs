/*
 * Static helpers shared by the file operations: they create directories, copy and move files, read
 * and write text in a named encoding, pass a string through an encode-and-decode step, and produce
 * a sortable timestamp. Failures are turned into the operation exception type with a readable
 * message. ThrowError and ThrowWrapped always throw, so a call to either ends the caller's path.
 * MoveFile builds on CopyFileInternal and then removes the source.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Asn1Codec
{
	internal sealed class FileHelper
	{
		public const string RootTag = "mirorel:file";
		/// <summary>
		/// The standard "s" specifier writes year-month-day, then T, then hour:minute:second, so
		/// timestamps in this form sort correctly as plain text.
		/// </summary>
		public const string SortableFormat = "s";
		public const string FileNamespaceDecl = "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>";
		public const string ForceInputDecl = "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>";

		public static void CreateDirectory(string path)
		{
			// The message is built before the attempt so the catch block can use it. It is only
			// used when the caught exception is not already the operation exception type.
			string message = "The specified directory \"" + path + "\" could not be created.";
			try
			{
				MelmeTro.includes.header_rst.CreateDirectory(path);
			}
			catch (Exception e)
			{
				ThrowWrapped(e, message);
			}
		}

		public static void CopyFileInternal(string source, string destination, bool overwrite)
		{
			// When N(destination) is true, the source's bare file name is appended to destination,
			// so source x/a.txt copied to d lands at d combined with a.txt. Otherwise destination
			// is taken as the full target path.
			if (NameValidator.N(destination))
			{
				destination = MelmeTro.help.odata.pg_apiusers_rst.CombinePath(destination, Path.GetFileName(source));
			}
			// File.Copy throws IOException when the target exists and overwrite is false.
			File.Copy(source, destination, overwrite);
		}

		public static void MoveFile(string source, string destination, bool overwrite)
		{
			// The copy comes first and the delete second. If the copy throws, the source stays in
			// place. If the delete fails, the copy remains and an error names the source.
			CopyFileInternal(source, destination, overwrite);
			FileItem file = new FileItem(source);
			if (!file.TryRemove())
			{
				ThrowError("The specified file \"" + file.GetPathOrDefault() + "\" could not be deleted.");
			}
		}

		public static string GetErrorMessage(Exception e)
		{
			return OperationDispatcher.GetExceptionMessage(e);
		}

		public static void WriteFile(string path, string data, bool append, string encoding)
		{
			// A null or empty encoding leaves encodingName null, and the bytes are then encoded
			// with whatever ResolveEncoding returns.
			string encodingName = encoding == null || MelmeTro.unauth_rst.StringsEqual(encoding, "") ? null : MelmeTro.unauth_rst.NormalizeName(encoding);
			Stream stream = null;
			try
			{
				byte[] bytes;
				// FileMode.Create makes a new file or empties an existing one. Truncate needs an
				// existing file and empties it. Append opens or creates the file and writes at its
				// end.
				if (!PathChecker.P(path))
				{
					stream = new FileStream(path, FileMode.Create);
				}
				else
				{
					stream = new FileStream(path, append ? FileMode.Append : FileMode.Truncate);
				}

				if (encodingName != null)
				{
					bytes = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes(KeyStoreWrapper.GetEncoding(encodingName), data);
				}
				else
				{
					bytes = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes(CompressionStream2.ResolveEncoding(), data);
				}
				stream.Write(bytes, 0, bytes.Length);
			}
			finally
			{
				// Closing in finally releases the file even when encoding or writing throws.
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		public static string ReadAllText(string path, string encoding)
		{
			// Unlike WriteFile, a null or empty encoding here falls back to UTF-8.
			string encodingName = encoding == null || MelmeTro.unauth_rst.StringsEqual(encoding, "") ? "UTF-8" : MelmeTro.unauth_rst.NormalizeName(encoding);
			StreamReader reader = new StreamReader(path, KeyStoreWrapper.GetEncoding(encodingName));
			string text = ReaderHelper.F(reader);
			reader.Close();
			return text;
		}

		public static string CurrentTimestamp()
		{
			return DateTimeValue.CreateNow().FormatWith("s");
		}

		public static void ThrowError(string message)
		{
			throw new MelmeTro.MIRORELException(null, message);
		}

		public static void ThrowWrapped(Exception e, string message)
		{
			// An exception that is already the operation type is rethrown as it is, so its own
			// message wins. Any other exception is replaced by the given message, and its details
			// are dropped.
			if (e is MelmeTro.MIRORELException)
			{
				throw (MelmeTro.MIRORELException)e;
			}
			throw new MelmeTro.MIRORELException(null, message);
		}

		/// <summary>
		/// Encodes the text with the named encoding and decodes the bytes with the same one, so the
		/// result is the text as it comes back from a round trip through that encoding.
		/// </summary>
		public static string ReadTextFile(string text, string encoding)
		{
			Encoding enc = KeyStoreWrapper.GetEncoding(encoding);
			byte[] bytes = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes(enc, text);
			return DecodeBytes(bytes, encoding);
		}

		public static string DecodeBytes(byte[] bytes, string encoding)
		{
			Encoding enc = KeyStoreWrapper.GetEncoding(encoding);
			return CronMoment.DecodeText(enc, bytes);
		}

		internal static IPAddress GetPacketAddress(ref IPPacketInformation info)
		{
			return info.Address;
		}

		internal static IPAddress GetPacketAddress(ref IPPacketInformation info, int key1, int key2)
		{
			return info.Address;
		}
	}
}

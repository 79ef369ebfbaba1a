/*
 * Static file helpers used by the file operations: directory creation, copy, move, whole-file read
 * and write with an optional encoding, and encoding round trips. Failures are reported as
 * OpException through the two Fail overloads, which pass an existing OpException on as it is and
 * replace any other exception with a message of their own.
 */
using System;
using System.IO;
using System.Text;

namespace MelmeTro.Core
{
	internal sealed class FileOps
	{
		public const string Prefix = "mirorel:file";
		public const string SettingKey = "s";
		public const string NamespaceDeclaration = "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>";
		public const string ForceInput = "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>";

		public static void CreateDirectory(string path)
		{
			string message = String.Concat("The specified directory \"", path, "\" could not be created.");

			try
			{
				Directory.CreateDirectory(path);
			}
			catch ( Exception e )
			{
				Fail(e, message);
			}
		}

		public static void CopyFile(string source, string destination, bool overwrite)
		{
			// Copying into an existing directory keeps the source name, e.g. source a/b.txt with
			// destination out becomes out/b.txt.
			if ( Directory.Exists(destination) )
			{
				destination = Path.Combine(destination, Path.GetFileName(source));
			}

			File.Copy(source, destination, overwrite);
		}

		public static void MoveFile(string source, string destination, bool overwrite)
		{
			// The copy is made first, so if deleting the source fails the exception is raised with
			// both copies present.
			CopyFile(source, destination, overwrite);

			FileItem file = new FileItem(source);

			if ( !file.Delete() )
			{
				Fail(String.Concat("The specified file \"", file.GetPath(), "\" could not be deleted."));
			}
		}

		public static string GetErrorMessage(Exception e)
		{
			return e.Message;
		}

		public static void WriteFile(string path, string text, bool append, string encoding)
		{
			// An empty or null encoding means UTF-8; other names are lower-cased before lookup.
			string charset = encoding == null || encoding == "" ? null : encoding.ToLower();
			FileStream stream = null;

			try
			{
				if ( !File.Exists(path) )
				{
					stream = new FileStream(path, FileMode.Create);
				}
				else
				{
					// Existing files are appended to or truncated; FileMode.Create is used only
					// when the file is missing.
					stream = new FileStream(path, append ? FileMode.Append : FileMode.Truncate);
				}

				byte[] data;

				if ( charset != null )
				{
					data = Encoding.GetEncoding(charset).GetBytes(text);
				}
				else
				{
					data = Encoding.UTF8.GetBytes(text);
				}

				stream.Write(data, 0, data.Length);
			}
			finally
			{
				// Closes the stream even when encoding or writing throws.
				if ( stream != null )
				{
					stream.Close();
				}
			}
		}

		public static string ReadFile(string path, string encoding)
		{
			string charset = encoding == null || encoding == "" ? "UTF-8" : encoding.ToLower();
			StreamReader reader = new StreamReader(path, Encoding.GetEncoding(charset));
			string text = reader.ReadToEnd();

			reader.Close();

			return text;
		}

		public static string GetSetting()
		{
			return ServerContext.Current().GetValue(SettingKey);
		}

		public static void Fail(string message)
		{
			throw new OpException(null, message);
		}

		public static void Fail(Exception e, string message)
		{
			if ( e is OpException )
			{
				throw (OpException)e;
			}

			// The original exception is replaced, so its details are not carried into the
			// OpException.
			throw new OpException(null, message);
		}

		public static string Transcode(string text, string encoding)
		{
			// Encodes and decodes with the same encoding, so characters the encoding cannot
			// represent come back as its fallback replacement.
			Encoding charset = Encoding.GetEncoding(encoding);
			byte[] data = charset.GetBytes(text);

			return Decode(data, encoding);
		}

		public static string Decode(byte[] data, string encoding)
		{
			Encoding charset = Encoding.GetEncoding(encoding);

			return charset.GetString(data);
		}
	}
}

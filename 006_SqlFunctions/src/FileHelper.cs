/*
 * Static helpers shared by the file operations for error messages, timestamps, raising named
 * errors and encoding round trips.
 */
namespace SqlFunctions
{
	using System;

	internal sealed class FileHelper
	{
		public static string GetMessage(Exception exception)
		{
			string ret = exception.Message;
			return ret;
		}

		public static string GetTimestamp()
		{
			return DateValue.CreateNow().Format("s");
		}

		public static void ThrowError(string msg)
		{
			throw new NamedException(null, msg);
		}

		public static void RethrowAsFileError(Exception exception, string msg)
		{
			// An existing named error passes through unchanged so its own message wins; any other
			// exception is replaced by one carrying msg.
			if (exception is NamedException)
			{
				throw (NamedException) exception;
			}
			else
			{
				throw new NamedException(null, msg);
			}
		}

		public static string Transcode(string source, string encoding)
		{
			// Encodes and decodes with the same encoding, so characters that encoding cannot
			// represent come back as its replacement character.
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding(encoding);

			byte[] sourceToBytes = enc.GetBytes(source);

			string ret = DecodeBytes(sourceToBytes, encoding);

			return ret;
		}

		public static string DecodeBytes(byte[] data, string encoding)
		{
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding(encoding);

			string ret = enc.GetString(data);

			return ret;
		}
	}
}

/*
 * Holds the three values of an XML declaration: the version, the encoding (kept in a
 * DocumentSettings object) and the standalone flag. Both constructors start from "1.0", "utf-8"
 * and true. The setters turn null into an empty string.
 */
using System;
using nsoftware.Sys.Internal.Public;
using MelmeTro;
using System.IO;

namespace Asn1Codec {
	#region Internal Classes 


	sealed class XmlDeclaration : ConnectionBase
	{
		public XmlDeclaration()
		{
			settings = new CharAppender.DocumentSettings();
			version = "1.0";
			settings.M = "utf-8";
			standalone = true;
		}

		/// <summary>
		/// Sets the defaults and then overwrites them with the arguments. Unlike the setters, it
		/// stores a null argument as given.
		/// </summary>
		public XmlDeclaration(string sV1, string ss, bool z)
		{
			settings = new CharAppender.DocumentSettings();
			version = "1.0";
			settings.M = "utf-8";
			standalone = true;
			
			version = sV1;
			settings.M = ss;
			standalone = z;
		}

		/// <summary>
		/// Goes through the setters, so the encoding is stored in the same settings object.
		/// </summary>
		public void Reset()
		{
			version = "1.0";
			SetEncoding("utf-8");
			SetStandalone(true);
		}

		public string GetVersion()
		{
			return version;
		}

		public void SetVersion(string sV1)
		{
			version = (sV1 == null ? "" : sV1);
		}

		public string GetEncoding()
		{
			return settings.M;
		}

		public void SetEncoding(string ss)
		{
			settings.M = (ss == null ? "" : ss);
		}

		public bool IsStandalone()
		{
			return standalone;
		}

		public void SetStandalone(bool z)
		{
			standalone = z;
		}
		
		public bool IsVersionEmpty()
		{
			return string.IsNullOrEmpty(version);
		}
		
		private string version;
		private bool standalone;
		private CharAppender.DocumentSettings settings;
		
		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares the settings object, and SetEncoding on
		/// one copy changes the encoding of both.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}

		internal static string CombinePath<T0, T1>(T1 first, T0 second, short code, int check) where T0 : class where T1 : class
		{
			return Path.Combine(first as string, second as string);
		}

		internal static int ReadLastError(int code, short check)
		{
			return NSSystem.GetLastError();
		}

		internal static void AddCertificate(IntPtr store, IntPtr certificate, int flags, char code, int check)
		{
			CertLib.AddCertificateToStore(store, certificate, flags);
		}
	}
	#endregion

}

/*
 * Static holder of line-break, separator and runtime values, inherited by classes such as
 * CloneableBase. The static constructor fills every string and byte array before first use,
 * derives NewLineBytes from Environment.NewLine, and builds RuntimeTag from the runtime's major
 * version, such as "DN4" on version 4. It then calls ConfigurationSettings.GetConfig and ignores
 * any exception from it.
 */
using System;
using System.Configuration;

namespace	SqlFunctions
{
	/// <summary>
	/// Shared line-break, separator and runtime constants.
	/// </summary>
	
	class Platform2
	{
		
		public	static	string	GetNewLine()
		{
            string value = Environment.NewLine;
			return	value;
		}

        
        public static	string	GetRuntimeTag()
		{
            string value = "DN" + Environment.Version.Major;
			return	value;
		}

        public static int GetOsMajorVersion()
        {
            int value = Environment.OSVersion.Version.Major;
            return value;
        }


		
        public static byte[] Empty = new byte[0];

	
		public static char[] EmptyChars = new char[0];
		
		public	static	string	CarriageReturn;
	
		public	static	string	LineFeed;
		
		public	static	string	Colon;
	
		public	static	string	CrLf;
		
		public	static	byte[]	CarriageReturnByte;
	
		public	static	byte[]	LineFeedByte;
		
		public	static	byte[]	SpaceByte;
	
		public	static	byte[]	TabByte;
		
		public	static	byte[]	CrLfBytes;
	
		public	static	byte[]	DoubleCrLfBytes;
	
		public	static	string	NewLine;
		
		public	static	byte[]	NewLineBytes;
		
		public	static	string	RuntimeTag;

		static Platform2()
		{
			CarriageReturn = string.Concat(new object[] { '\r' });
			LineFeed = string.Concat(new object[] { '\n' });
			Colon = string.Concat(new object[] { ':' });
			CrLf = CarriageReturn + LineFeed;
			CarriageReturnByte = new byte[] { 13 };
			LineFeedByte = new byte[] { 10 };
			SpaceByte = new byte[] { 32 };
			TabByte = new byte[] { 9 };
			CrLfBytes = new byte[] { 13, 10 };
			DoubleCrLfBytes = new byte[] { 13, 10, 13, 10 };
			NewLine = GetNewLine();
			NewLineBytes = ByteUtils.wy(NewLine);
			RuntimeTag = GetRuntimeTag();
			// The returned section is discarded, and any exception is swallowed, so a
			// configuration error does not abort this static constructor.
			try
			{
				ConfigurationSettings.GetConfig("");
			}
			catch (Exception)
			{
			}
		}

	}
}

/*
 * Turns a listing header and its data rows into file details. Parse splits the header on spaces
 * and semicolons into an ordered list of column names and keeps the raw header text. ParseRow then
 * pairs each token of a row with the column at the same position and fills the name, time and size
 * fields that the getters return. The constructor runs Parse, so ParseRow can be called straight
 * after construction.
 */
using System;
using System.Runtime.InteropServices;


namespace Asn1Codec
{
	internal sealed partial class ListingParser
	{
		private String _workingDir;
		private long _fileSize;
		private HmacMd5.ListingOptions _fileinfo;


		internal ListingParser(String dir)
		{
			_fileinfo = new HmacMd5.ListingOptions();
			_fileinfo.procedures = null;
			_workingDir = null;
			_fileinfo.isEnabled = false;
			_fileSize = 0;
			_fileinfo.firstName = "";
			_fileinfo.secondName = "";
			Parse(dir);
		}


		public String GetListingText()
		{
			return _workingDir;
		}


		public void Parse(String dir)
		{
			EntryList list = new EntryList();

			var token = new StringTokenizer(dir, " ;");
			while (token.HasMoreTokens())
			{
				String fileName = token.NextToken();
				// Each column name is normalized before it is stored, so ParseRow compares its
				// fixed names against the normalized form.
				fileName = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(fileName, 262, 'Ť');
				list.Add(fileName);
			}

			// The order of this array sets which row token goes to which field in ParseRow.
			this._fileinfo.procedures = (String[])list.ToArray(typeof(String));
			_workingDir = dir;
		}


		public bool HasHeader()
		{
			return _fileinfo.isEnabled;
		}


		public long GetFileSize()
		{
			return _fileSize;
		}


		public String GetFileTime()
		{
			return _fileinfo.firstName;
		}


		public String GetFileName()
		{
			return _fileinfo.secondName;
		}


		/// <summary>
		/// The loop stops at whichever runs out first, columns or tokens, so extra tokens are
		/// ignored and missing ones leave fields unchanged. Columns with other names still use up a
		/// token.
		/// </summary>
		public void ParseRow(String objInfo)
		{
			var token = new StringTokenizer(objInfo, " ;");
			int i = 0;

			while (i < _fileinfo.procedures.Length && token.HasMoreTokens())
			{
				String childName = token.NextToken();
				if (BufferHelper.EqualsOrdinal(_fileinfo.procedures[i], "filename"))
				{
					_fileinfo.secondName = childName;
				}
				else if (BufferHelper.EqualsOrdinal(_fileinfo.procedures[i], "filetime"))
				{
					if (_fileinfo.firstName.Length > 0)
					{
						// Several filetime columns are joined with spaces, e.g. tokens "Jan" and
						// "5" give "Jan 5".
						_fileinfo.firstName = _fileinfo.firstName + " ";
					}
					_fileinfo.firstName = _fileinfo.firstName + childName;
				}
				else if (BufferHelper.EqualsOrdinal(_fileinfo.procedures[i], "filesize"))
				{
					// long.Parse throws if the size token is not an integer.
					_fileSize = long.Parse(childName);
				}

				++i;
			}
		}


		[StructLayout(LayoutKind.Auto)]
		internal struct HashState
		{
			internal uint[] words;
			internal uint[] counts;
			internal uint[] digest;
			internal byte[] block;
			internal byte[] output;
		}
	}
}

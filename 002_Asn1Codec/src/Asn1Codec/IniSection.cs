using System;
using System.Collections;

using Asn1Codec;

namespace Asn1Codec
{
	/// <summary>
	/// :: Section ::
	/// This class holds the lines of one section of an INI file, which
	/// starts with a header of the form
	/// 
	/// [Section Key]
	/// 
	/// </summary>
	internal sealed class IniSection
	{

        #region Fields

        // A caching mechanism for faster look-ups...
        private TypedHashtable<string, int> keyIndex;

		// Stores lines that contain the pairs.
		private TypedStack<IniEntry> entries;

		// The section name
		private FtpSession.ScratchHolder sectionName;

		#endregion

		#region Constructor

		/// <summary>
		/// A null name marks the default section, which Render writes without a header.
		/// </summary>
		public IniSection(string name)
		{
			sectionName = new FtpSession.ScratchHolder();
			sectionName.Payload = null;

			keyIndex = new TypedHashtable<string, int>();
			entries = new TypedStack<IniEntry>();

			sectionName.Payload = name;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Gets the name of the section.
		/// </summary>
		/// <returns>A string in a section.  Can be null if at default header.</returns>
		public string Name()
		{
			return sectionName.Payload;
		}

		/// <summary>
		/// Gets the keys of the section that match a pattern.
		/// </summary>
		/// <param name="pattern">The pattern to check. If empty or "*", all keys are returned.</param>
		/// <returns>A <code>TypedStack</code>.</returns>
		public TypedStack<string> GetKeys(string pattern)
		{
			TypedStack<string> keys = new TypedStack<string>();
			for (int x = 0; x < entries.GetCount(); x++)
			{
				IniEntry entry = entries.ReadAt(x);
				// Only key/value entries are listed; comments and blank lines are skipped.
				if (entry.Kind == IniEntry.KeyValue)
				{
					// An empty pattern or "*" matches everything; otherwise both the key and the
					// pattern are normalised before the wildcard match.
					if (StringUtil.aR(pattern) || MelmeTro.unauth_rst.StringsEqual<string, string>(pattern, "*", 516, 633) || WildcardMatcher.MatchPattern(MelmeTro.includes.infoModal_rst.GetPathPart<string>(entry.Key, 445, 394), MelmeTro.includes.infoModal_rst.GetPathPart<string>(pattern, 1006, 985)))
						EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(keys, entry.Key, 657, 'ʇ');
				}
			}
			return keys;
		}

		/// <summary>
		/// Checks if a keypair exists.
		/// </summary>
		/// <param name="key">The keypair's key to check.</param>
		/// <returns>boolean</returns>
		public bool HasKey(string key)
		{
			if (key == null) {
				key = "";
			}
			return MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(keyIndex, MelmeTro.includes.infoModal_rst.GetPathPart<string>(key, 392, 447), 1015, 968);
		}

		/// <summary>
		/// Gets the value of a keypair.  If the keypair doesn't exist, null is returned.
		/// </summary>
		/// <param name="key">The keypair's key to check.</param>
		/// <returns>The keypair's value. Can be null.</returns>
		public string GetValue(string key)
		{
			string value;
			if (key == null) {
				key = "";
			}
			key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(key, 273, 294);
			if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(keyIndex, key, 973, 1010)) {
				// keyIndex holds positions in entries, so it must be kept in step whenever entries
				// are inserted or deleted.
				value = entries.ReadAt(keyIndex.Get2(key)).Value;
			} else {
				value = null;
			}
			return value;
		}


		/// <summary>
		/// Sets the value of a keypair within the section. A new keypair is placed
		/// before any trailing blank lines. A null value removes the keypair.
		/// </summary>
		/// <param name="key">The keypair's key.</param>
		/// <param name="value">The keypair's value.  Can be null.</param>
		public void SetValue(string key, string value)
		{
			if (key == null) {
				key = "";
			}
			string lookup = MelmeTro.includes.infoModal_rst.GetPathPart<string>(key, 492, 475);
			IniEntry entry = null;
			int position;
			if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(keyIndex, lookup, 896, 959))
			{
				if (value != null) {
					entry = new IniEntry();
					entry.Kind = IniEntry.KeyValue;
					entry.Key = key;
					entry.Value = value;
					// A new key goes after the last non-blank entry, so blank lines at the end of
					// the section stay after it; with entries [key, blank, blank] it is inserted
					// at position 1.
					position = entries.GetCount() - 1;
					while (position >= 0 && entries.ReadAt(position).Kind == IniEntry.Blank)
						position--;
					keyIndex.Put(lookup, position + 1);
					// An insertion before existing blank lines only moves blank entries, which
					// have no index, so no stored position needs changing.
					entries.InsertItem(entry, position + 1);
				}
			}
			else
			{
				position = keyIndex.Get2(lookup);
				if (value == null) {
					// Deleting moves later entries down, so indexed positions after it are lowered
					// by one below.
					entries.DeleteAt(position);
					keyIndex.RemoveAndReturn(lookup);
					object keys = StringUtil.Fl<string, int>(keyIndex);
					while (((ArrayListEnumerator)keys).HasNext()) {
						string other = (string)((ArrayListEnumerator)keys).Next();
						int otherPosition = keyIndex.Get2(other);
						if (otherPosition > position)
							keyIndex.Put(other, otherPosition - 1);
					}
				} else {
					entry = entries.ReadAt(position);
				}
			}
			if (value != null) {
				// For a new entry this repeats the value it already has; for an existing one it
				// replaces the value while keeping the key spelling and position.
				entry.Value = value;
			}
		}

		public void AddComment(string comment)
		{
			IniEntry entry;
			if (comment == null)
				return;

			// Comments are stored with their "; " prefix so Render writes them unchanged and
			// ParseLine reads them back as comments.
			comment = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("; ", comment, 52, '\r');
			entry = new IniEntry();
			entry.Kind = IniEntry.Comment;
			entry.Value = comment;

			// Comments are appended at the end, after any trailing blank lines, unlike new keys.
			entries.Add(entry);
		}

		public string Render()
		{
			TextBuilder text = new TextBuilder();

			// The default section has no header, so its lines are written at the top of the file
			// as they are.
			if (!StringUtil.aR(sectionName.Payload)) { // Write this but only if we have a Section name (if not blank line then it's start of file!)
				text.Append(IniDelimiters.SectionOpen).Append(sectionName.Payload).Append(IniDelimiters.SectionClose);
				text.Append(StringUtil.ebs);
			}

			IniEntry entry = null;
			for (int a = 0; a < entries.GetCount(); a++) {
				// Write the Key that belongs to this Section.
				entry = entries.ReadAt(a);

				if (entry.Kind != IniEntry.KeyValue) {
					// Comments and blank lines are written as they are.
					text.Append(entry.Value);
				}
				else {
					// Both key and value are escaped so that ParseLine and Unescape read them back
					// the same; a key with no value is written alone with no separator.
					text.Append(IniFile.Escape(entry.Key));
					if (entry.Value != null)
					{
						text.Append(" ").Append(IniDelimiters.EqualsSign);
						// An empty value is written as "key =" with nothing after it.
						if (ValueHelper.MeasureStringLength<string>(entry.Value, 435, 422) > 0)
						{
							text.Append(" ").Append(IniFile.Escape(entry.Value));
						}
					}
				}
				text.Append(StringUtil.ebs);	// EOL
			}
			// End the section with a blank line unless it already ends with one
			if (entry != null && entry.Kind != IniEntry.Blank) {
				// Ensures a blank line between sections; a section with no entries gets only its
				// header line.
				text.Append(StringUtil.ebs);	// EOL
			}
			return ValueHelper2.ConvertToString<object>(text, 'Ñ', 242);
		}

		/// <summary>
		/// Splits up a line and stores the appropriate values.
		/// </summary>
		/// <param name="line">A string.</param>
		public void ParseLine(string line)
		{
			// Trimming means indentation is lost and a value's own outer whitespace only survives
			// when quoted.
			line = StringUtil.aI(line);
			IniEntry entry = new IniEntry();
			if (StringUtil.aR(line)) {
				entry.Kind = IniEntry.Blank;
				entry.Value = line;
			}
			else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(line, ";", 439, 415) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(line, "#", 888, 848)) {
				entry.Kind = IniEntry.Comment;
				entry.Value = line;
			}
			else {
				entry.Kind = IniEntry.KeyValue;
				bool quoted = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(line, "\"", 398, 422) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(line, "'", 924, 948);
				// The first character is only used as the closing quote when the line starts with
				// a quote.
				char quote = ColumnVisitor.ReadCharAt<string>(line, 0, '\u0013', '|');
				int end = quoted ? 1 : 0;
				for (; end < ValueHelper.MeasureStringLength<string>(line, 46, 59); end++)
				{
					char current = ColumnVisitor.ReadCharAt<string>(line, end, '̈', 'ͧ');
					// A backslash skips the next character, so an escaped "=" or ":" does not end
					// the key.
					if (current == '\\' && (end < ValueHelper.MeasureStringLength<string>(line, 500, 481) - 1))
					{
						end++;
						continue;
					}
					if (quoted && current == quote)
					{
						quoted = false;
						continue;
					}
					// The key ends at the first unquoted "=" or ":"; if neither appears, the whole
					// line is the key and the value stays null.
					if (!quoted && (current == '=' || current == ':'))
					{
						break;
					}
				}
				entry.Key = IniFile.Unescape(StringUtil.aI(ByteConverter.Substring(line, 0, end)));
				if (end < ValueHelper.MeasureStringLength<string>(line, 330, 351))
				{
					// Everything after the first separator is the value, so further "=" or ":"
					// characters belong to the value.
					entry.Value = IniFile.Unescape(StringUtil.aI(ByteConverter.SubstringFrom(line, end + 1)));
				}
				// The index key here is lower-cased, while lookups use GetPathPart; a repeated key
				// points the index at its last occurrence.
				keyIndex.Put(entry.Key.ToLower(), entries.GetCount());
			}
			entries.Add(entry);
		}

		#endregion
	}
}

using System;
using System.Collections;
using System.IO;

using Asn1Codec;

namespace Asn1Codec {

    /**
	 * This class represents an entire INI file.
	 * 
	 * Keys that come before the first section header belong to the default
	 * section, which has no name. Lines beginning with a semicolon or a hash
	 * are comments.
	 * 
	 * :: Format ::
	 * 
	 * # Sample INI File
	 * Key=Value
	 * Key2=Value2
	 * 
	 * [Section]
	 * thisKey="Value"
	 */
	public class IniFile {

        // Maps each section name to its position in the section list.
		private TypedHashtable<string, int> sectionIndex = new TypedHashtable<string, int>();
		/// <summary>
		/// Sections in file order; position 0 is always the unnamed default section, which
		/// ReadStream relies on for keys before the first header.
		/// </summary>
		private TypedStack<IniSection> sections = new TypedStack<IniSection>();

        /**
		 * Constructor to initialize and we create our default section object.
		 */
		public IniFile() {
			// The default section is registered under the empty name before it is added, so its
			// index is the current count, 0 here.
			sectionIndex.Put("", sections.GetCount());
			EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(sections, new IniSection(null), 776, '̞');
		}

		/// <summary>
		/// Gets the names of all sections, including the unnamed default section.
		/// </summary>
		/// <returns>A <code>TypedStack</code> of all section names.</returns>
		public TypedStack<string> GetSectionNames() {
			TypedStack<string> names = new TypedStack<string>();
            // The default section is included, so the first name returned is null rather than a
            // header name.
            for (int position = 0; position < sections.GetCount(); ++position)
            {
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(names, sections.ReadAt(position).Name(), 941, 'λ');
            }
            return names;
        }

		/// <summary>
		/// Gets all keys of a section.
		/// </summary>
		/// <param name="section">The section name.</param>
		/// <returns>A <code>TypedStack</code>, or null if the section does not exist.</returns>
		public TypedStack<string> GetKeys(string section) {
			// A null pattern returns every key of the section.
			return GetKeysFiltered(section, null);
		}

		/// <summary>
		/// Gets the keys of a section that match a pattern.
		/// </summary>
		/// <param name="section">The section name. If null, the default section will be chosen.</param>
		/// <param name="pattern">The pattern to match the keys against. If empty or "*", all keys are returned.</param>
		/// <returns>A <code>TypedStack</code>, or null if the section does not exist.</returns>
		public TypedStack<string> GetKeysFiltered(string section, string pattern) {
		    TypedStack<string> keys;
            if (section == null) {
				section = "";
			}
			// Section lookups go through GetPathPart on both insert and lookup, so every method
			// must normalise the name the same way or entries will not be found.
			section = MelmeTro.includes.infoModal_rst.GetPathPart<string>(section, 674, 661);
			if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(sectionIndex, section, 995, 988)) {
				 // sectionIndex holds a list position, so it must stay in step with sections after
				 // any removal.
				 keys = sections.ReadAt(sectionIndex.Get2(section)).GetKeys(pattern);
			} else {
				 keys = null;
			}
			return keys;
		}

		/// <summary>
		/// Checks if a section exists.
		/// </summary>
		/// <param name="section">The section name.</param>
		/// <returns>boolean</returns>
		public bool HasSection(string section) {
			bool found;
            if (section == null) {
				section = "";
			}
			// A null section is treated as the default section, the same as in the other lookups.
			found = MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(sectionIndex, MelmeTro.includes.infoModal_rst.GetPathPart<string>(section, 830, 777), 412, 419);
			return found;
		}

		/// <summary>
		/// Checks if a key exists in a particular section.
		/// </summary>
		/// <param name="section">The section name.</param>
		/// <param name="key">The key to check.</param>
		/// <returns>boolean</returns>
		public bool HasKey(string section, string key) {
		    bool found;
            if (section == null) {
				section = "";
			}
			section = MelmeTro.includes.infoModal_rst.GetPathPart<string>(section, 947, 900);
			if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(sectionIndex, section, 148, 171)) {
                found = false;
			} else {
				 // Key lookup inside the section does its own normalisation of the key.
				 found = sections.ReadAt(sectionIndex.Get2(section)).HasKey(key);
			}
			return found;
		}

		/// <summary>
		/// Gets a value from the given section. If the section or key doesn't exist, null is returned.
		/// </summary>
		/// <param name="section">The section name.</param>
		/// <param name="key">The key.</param>
		/// <returns>A value.</returns>
		public string GetValue(string section, string key) {
		    object value;
            if (section == null) {
				section = "";
			}
			section = MelmeTro.includes.infoModal_rst.GetPathPart<string>(section, 793, 814);
			if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(sectionIndex, section, 988, 995)) {
				 value = sections.ReadAt(sectionIndex.Get2(section)).GetValue(key);
			} else {
				 value = null;
			}
			// Returns null both when the section is missing and when the key is missing.
			return value as string;
		}

		/// <summary>
		/// Sets the value of a key in the given section. Creates the section if it
		/// does not exist. A null value removes the key.
		/// </summary>
		/// <param name="section">The section name.</param>
		/// <param name="key">The key.</param>
		/// <param name="value">The value. Can be null.</param>
		public void SetValue(string section, string key, string value) {
		    object target;
            if (section == null) {
				section = "";
			}
			// The original spelling of the name is kept for the section header, while the
			// normalised form is only used as the index key.
			string lookup = MelmeTro.includes.infoModal_rst.GetPathPart<string>(section, 958, 905);

			target = null;
			if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(sectionIndex, lookup, 320, 383)) {
				target = sections.ReadAt(sectionIndex.Get2(lookup));
			} else {
				// Removing a key from a missing section must not create an empty section, so a new
				// section is only made for a non-null value.
				if (value != null) {
					target = new IniSection(section);
					// Register the position before adding, since the new section takes index
					// GetCount().
					sectionIndex.Put(lookup, sections.GetCount());
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(sections, target as IniSection, 640, 'ʖ');
				}
			}

			// target stays null when a value is removed from a missing section, and then nothing
			// happens.
			if (target as IniSection != null) {
				(target as IniSection).SetValue(key, value);
			}
		}

		/// <summary>
		/// Removes a key from the given section.
		/// </summary>
		/// <param name="section">The section name.</param>
		/// <param name="key">The key.</param>
		public void RemoveValue(string section, string key) {
			// A null value is the removal signal understood by IniSection.SetValue.
			SetValue(section, key, null);
		}

		/// <summary>
		/// Removes a section and all of its keys.
		/// </summary>
		/// <param name="section">The section name.</param>
		public void RemoveSection(string section) {
		    int position;
		    object names;
		    string name;
			int otherPosition;
            if (section == null) {
				section = "";
			}
			section = MelmeTro.includes.infoModal_rst.GetPathPart<string>(section, 234, 221);
			if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(sectionIndex, section, 161, 158)) {
				 // The default section can be removed too, since it is stored under the empty name
				 // like any other.
				 position = sectionIndex.Get2(section);

				sectionIndex.RemoveAndReturn(section);
				 // Deleting from the list shifts every later section down by one, so the stored
				 // positions are fixed below.
				 sections.DeleteAt(position);

				names = StringUtil.Fl<string, int>(sectionIndex);
				while (((ArrayListEnumerator)names).HasNext()) {
					name = (string)((ArrayListEnumerator)names).Next();
					otherPosition = sectionIndex.Get2(name);
					// Only positions after the removed one move; for example removing position 1
					// of sections 0,1,2,3 turns 2 into 1 and 3 into 2.
					if (otherPosition > position)
						sectionIndex.Put(name, otherPosition - 1);
				}
			}
		}

		/// <summary>
		/// Adds a comment line to a section. Creates the section if it does not exist.
		/// </summary>
		/// <param name="section">The section name.</param>
		/// <param name="comment">The comment text.</param>
		public void AddSectionComment(string section, string comment) {
			string lookup;
			object target;
            // A null comment is ignored and does not create the section.
            if (comment == null) return;

			if (section == null) {
				section = "";
			}
			lookup = MelmeTro.includes.infoModal_rst.GetPathPart<string>(section, 806, 785);
			target = null;
			if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(sectionIndex, lookup, 885, 842)) {
				 target = sections.ReadAt(sectionIndex.Get2(lookup));
			} else {
				// Unlike SetValue, adding a comment always creates a missing section.
				target = new IniSection(section);
				sectionIndex.Put(lookup, sections.GetCount());
				EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(sections, (IniSection) target, 100, 'r');
			}

			if (target as IniSection != null) {
				((IniSection)target).AddComment(comment);
			}
		}

		/// <summary>
		/// Saves the INI file to the disk, but does it safely.
		/// </summary>
		/// <param name="fileName">The path to the file to save.</param>
		public void SafeSave(string fileName) {
			// The content is written next to the target under a ".tmp" name first, so a reader
			// never sees a half-written file; LoadWithRetry waits on this same name.
			string output = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(fileName, ".tmp", 253, 'Ä');
			// Any stale temporary file from an earlier attempt is cleared before writing.
			StringUtil.RY(output);

			Save(output);

			int retries = 0;
			while (true) {
				try	{
					// The old file is cleared before the move, since the move is checked for
					// success and reported as a failure otherwise.
					StringUtil.RY(fileName);
					if (!StringUtil.z(output, fileName)) {
						throw new MelmeTro.MIRORELException("safeSave", ParameterHandlerBase.ConcatStrings<string, string, string, string>("Can't move file from ", output, " to ", fileName, '̛', 818));
					}
					break;
				} catch (MelmeTro.MIRORELException e) {
					retries++;
					// Up to five attempts with a 10 ms pause between them, about 40 ms of waiting
					// before the last failure is rethrown.
					if (retries < 5) {
						try	{
							// A failure of the pause itself is ignored so that the retry loop
							// still runs.
							MelmeTro.Formatters.degrees.DelayWithState(10, 197, '¥');
						} catch (System.Exception e2) {
						}
						continue;
					}
					// After the fifth failure the temporary file is left in place and the
					// exception reaches the caller.
					throw;
				}
			}
		}

		/// <summary>
		/// Saves the INI file to a file.
		/// </summary>
		/// <param name="fileName">The path to the file to save.</param>
		public void Save(string fileName) {
			WriteFile(null, fileName);
		}

        /// <summary>
        /// Saves the INI file to a file.
        /// </summary>
        /// <param name="context">the <code>MIRORELContext</code></param>
        /// <param name="fileName">The path to the file to save.</param>
        public void WriteFile(MelmeTro.MIRORELContext context, string fileName)
        {
            // An empty or null file name is rejected before any file is opened.
            if (StringUtil.aR(fileName)) throw new LocalizedException("Filename must be set.");

            object os = null;
            // Without a context the file is opened directly; with one, the stream comes from the
            // context.
            if (context == null)
            {
                try { os = new FileAccessor(fileName); }
                catch (System.IO.FileNotFoundException e) { throw new LocalizedException(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot open file: ", StringUtil.cP(e), 650, 'ʳ')); }
            }
            else {
				os = StringUtil.K(context, fileName, true);
			}
            try
            {
				WriteTo((OutputStream) os);
            } finally {
                // The stream is closed even when writing fails; an error while closing is
                // swallowed so it does not hide the write error.
                if (os as OutputStream != null) {
                    try {
						(os as OutputStream).y();
                    } catch (System.IO.IOException e) { }
                }
            }
        }


        internal void WriteTo(OutputStream output)
        {
			if (output == null) {
				throw new LocalizedException("OutputStream is null.");
			}

            // Sections are written in list order, so the default section always comes first and
            // its keys stay before the first header.
            for (int position = 0; position < sections.GetCount(); position++)
            {
                // Each section is encoded as UTF-8, the same encoding ReadStream decodes with.
                byte[] line = StringUtil.FO(sections.ReadAt(position).Render(), "utf-8") as byte[];
                if (line != null)
                {
                    try { output.u(line); }
                    catch (System.IO.IOException e) { throw new LocalizedException(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Write error: ", StringUtil.cP(e), 912, 'Ω')); }
                }
            }
		}


        // ----------------------------------------------------------------
        // Static methods to load data.
        // ----------------------------------------------------------------

        /// <summary>
        /// Waits briefly while the temporary file of a pending save exists, then loads the file.
        /// </summary>
        /// <param name="path">The path to the file to load.</param>
        /// <returns>An <code>IniFile</code> object.</returns>
        public static IniFile LoadWithRetry(string path) {
            // This must match the temporary name built by SafeSave.
            string pendingFile = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(path, ".tmp", 21, ',');

            // Waits in 10 ms steps while the temporary file exists, at most 10 times (about 100
            // ms); after that it loads whatever is at the path.
            for (int waited = 0; StringUtil.P(pendingFile) && waited < 100; waited += 10)
            {
                try {
                    MelmeTro.Formatters.degrees.DelayWithState(10, 963, 'Σ');
                }
                catch (System.Exception e) {
                    // A failure of the pause aborts the load instead of reading a file that may be
                    // mid-save.
                    throw new MelmeTro.MIRORELException("SafeLoad", StringUtil.cP(e), e);
                }
            }
            return Load(path);
        }

        /// <summary>
        /// Loads a file.
        /// </summary>
        /// <param name="path">The path to the file to load.</param>
        /// <returns>An <code>IniFile</code> object.</returns>
        /// <exception cref="LocalizedException"/>
        public static IniFile Load(string path) {
			return LoadFrom(null, path);
		}

		/// <summary>
		/// Loads a file.
		/// </summary>
		/// <param name="context">the <code>MIRORELContext</code></param>
		/// <param name="path">The path to the file to load.</param>
		/// <returns>An <code>IniFile</code> object.</returns>
		/// <exception cref="LocalizedException"/>
		public static IniFile LoadFrom(MelmeTro.MIRORELContext context, string path)
		{
            // Both an empty name and a missing file raise LocalizedException before anything is
            // opened.
            if (StringUtil.aR(path)) throw new LocalizedException("Filename must be set.");
            if (!StringUtil.FileExists(path)) throw new LocalizedException(MessageFormatter.y<string, string, string>("\"", path, "\" does not exist.", 'Ɠ', 447));

            object input = null;
            if (context == null) {
				try { input = new LockHandle(path); } 
				catch (System.IO.FileNotFoundException e) { throw new LocalizedException(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot open file: ", StringUtil.cP(e), 833, '\u0378')); }
            } else {
				input = StringUtil.h(context, path);
			}
            try {
                return ReadStream(input as OutputStream);
            } finally {
                if (input as OutputStream != null) {
                    try {
                        (input as OutputStream).y();
                    } catch (System.IO.IOException e) { }
                }
            }
        }



        /// <summary>
        /// Loads an INI file from a stream.
        /// </summary>
        /// <param name="input">The stream to load from.</param>
        /// <returns>An <code>IniFile</code> object.</returns>
        internal static IniFile ReadStream(OutputStream input) {
			if (input == null) { 
				throw new LocalizedException("InputStream is null.");
			}

			// The new IniFile already holds the default section, which collects every line before
			// the first header.
			IniFile ini = new IniFile();
			string text = StringUtil.Fz(StringUtil.B(input), "utf-8");
			// Splitting on "\n" only; a trailing "\r" from CRLF files is removed by the per-line
			// call below.
			string[] lines = StringUtil.gy(text, false, "\n") as string[];

			IniSection section = ini.sections.ReadAt(0);
			for (int x = 0; x < lines.Length; x++) {
				string line = StringUtil.aI(lines[x]);

				// A header must start with "[" and end with "]" after trimming; any other line,
				// even one containing brackets, is parsed as an entry.
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(line, "[", 325, 365) && AuthenticatedAesStream.CheckSuffix<string, string>(line, "]", 645, 698)) {
					// The name is the text between the brackets, kept as written; only the index
					// key is normalised.
					string name = ByteConverter.Substring(line, 1, ValueHelper.MeasureStringLength<string>(line, 487, 498) - 1);

					section = new IniSection(name);
					// A repeated header adds a second section and points the index at the later
					// one, so lookups reach only the last section of that name.
					ini.sectionIndex.Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 429, 410), ini.sections.GetCount());
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(ini.sections, section, 150, '\u0080');
					
				} else {
					// Every non-header line, including comments and blanks, belongs to the most
					// recent section.
					section.ParseLine(line);
				}
			}

			return ini;
		}


        #region Formats
        public static string Escape(string value)
        {
            // An empty or null value renders as an empty string with no quotes.
            if (StringUtil.aR(value)) return "";

            char current = '\0';
            TextBuilder buffer = new TextBuilder();
            // Quotes are needed when trimming would change the value (leading or trailing
            // whitespace) or when it holds a comment marker, a separator or a quote character,
            // since ParseLine would otherwise cut or strip it.
            bool addQuotes = (ValueHelper.MeasureStringLength<string>(StringUtil.aI(value), 122, 111) != ValueHelper.MeasureStringLength<string>(value, 771, 790))
                || DsaSubjectKey.ContainsText<string, string>(value, ";", 449, 422)
                || DsaSubjectKey.ContainsText<string, string>(value, "#", 859, 828)
                || DsaSubjectKey.ContainsText<string, string>(value, "=", 205, 170)
                || DsaSubjectKey.ContainsText<string, string>(value, ":", 1018, 925)
                || DsaSubjectKey.ContainsText<string, string>(value, "\"", 126, 25)
                || DsaSubjectKey.ContainsText<string, string>(value, "'", 27, 124);

            if (addQuotes) buffer.Append('"');

            for (int i = 0; i < value.Length; i++)
            {
                current = ColumnVisitor.ReadCharAt<string>(value, i, '̅', 'ͪ');
                switch (current)
                {
                    case '"':
                        // Inside quotes a double quote is escaped so it does not end the quoted
                        // span; unquoted values never contain one, since a double quote forces
                        // quoting.
                        if (addQuotes) buffer.Append('\\');
                        buffer.Append(current);
                        break;
                    case '\\':
                        buffer.Append("\\\\");
                        break;
                    case '\b':
                        buffer.Append("\\b");
                        break;
                    case '\t':
                        buffer.Append("\\t");
                        break;
                    case '\n':
                        buffer.Append("\\n");
                        break;
                    case '\f':
                        buffer.Append("\\f");
                        break;
                    case '\r':
                        buffer.Append("\\r");
                        break;
                    case '\0':
                        buffer.Append("\\0");
                        break;
                    default:
                        // Printable characters pass through, but C1 controls (128 to 159) and the
                        // 8192 to 8447 range are written as \x escapes.
                        if (current >= ' ' && (current < 128 || current >= 160) && (current < 8192 || current >= 8448))
                        {
                            buffer.Append(current);
                        }
                        else {
                            // Pad with zeros and keep the last four hex digits, so for example
                            // character 5 becomes "\x0005", which is the fixed width Unescape
                            // reads.
                            string s = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("000", StringUtil.gJ(current, 4, false), 987, 'Ϣ');
                            buffer.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("\\x", ByteConverter.SubstringFrom(s, ValueHelper.MeasureStringLength<string>(s, 192, 213) - 4), 177, '\u0088'));
                        }
                        break;
                }
            }

            if (addQuotes) buffer.Append('"');

            return buffer.ToString();
        }

        public static string Unescape(string strval)
        {
            TextBuilder v = new TextBuilder();
            string result;

            if (strval == null)
            {
                // A null input gives the text of an empty builder rather than null.
                result = ValueHelper2.ConvertToString<object>(v, 'Ŧ', 325);
            }
            else
            {
                // if quotes are supplied, remove them
                if ((MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(strval, "\"", 559, 519) && AuthenticatedAesStream.CheckSuffix<string, string>(strval, "\"", 816, 783))
                    || (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(strval, "'", 81, 121) && AuthenticatedAesStream.CheckSuffix<string, string>(strval, "'", 655, 688)))
                {
                    // Only one matching pair of outer quotes is removed; a lone quote at one end
                    // stays.
                    strval = ByteConverter.Substring(strval, 1, ValueHelper.MeasureStringLength<string>(strval, 786, 775) - 1);
                }

                int c = 0;
                for (; c < strval.Length; c++)
                {
                    char d = ColumnVisitor.ReadCharAt<string>(strval, c, 'Q', '>');

                    // A backslash as the last character has nothing to escape, so it is kept as a
                    // literal.
                    if (d == '\\' && (c < ValueHelper.MeasureStringLength<string>(strval, 401, 388) - 1))
                    { // at least one more char...
                        char n = ColumnVisitor.ReadCharAt<string>(strval, c + 1, '˄', 'ʫ');
                        switch (n)
                        {
                            case '=':
                            case ':':
                            case ';':
                            case '#':
                            case 'b':
                            case '0':
                            case 't':
                            case 'f':
                            case 'n':
                            case 'r':
                            case '\\':
                            case '\'':
                            case '"':
                                // known escape char, add it and move on:
                                switch (n)
                                {
                                    case 'b':
                                        v.Append('\b');
                                        break;
                                    case '0':
                                        v.Append('\0');
                                        break;
                                    case 't':
                                        v.Append('\t');
                                        break;
                                    case 'f':
                                        v.Append('\f');
                                        break;
                                    case 'n':
                                        v.Append('\n');
                                        break;
                                    case 'r':
                                        v.Append('\r');
                                        break;
                                    default:
                                        v.Append(n);
                                        break;
                                }
                                // Skip the escaped character, which was consumed together with the
                                // backslash.
                                c++;
                                break;
                            default:
                                // A \x escape needs four more characters after the x, so the check
                                // requires at least c + 5 to be inside the string.
                                if ((n == 'x') && (c < ValueHelper.MeasureStringLength<string>(strval, 989, 968) - 5))
                                {
                                    char d1 = ColumnVisitor.ReadCharAt<string>(strval, c + 2, 'Ǚ', 'ƶ');
                                    char d2 = ColumnVisitor.ReadCharAt<string>(strval, c + 3, '\u0012', '}');
                                    char d3 = ColumnVisitor.ReadCharAt<string>(strval, c + 4, 'r', '\u001D');
                                    char d4 = ColumnVisitor.ReadCharAt<string>(strval, c + 5, 'ˢ', 'ʍ');
                                    if (IsHexDigit(d1) && IsHexDigit(d2) && IsHexDigit(d3) && IsHexDigit(d4))
                                    {
                                        // Four hex digits give one 16-bit character; for example
                                        // "\x00e9" gives 0xE9.
                                        char d5 = (char)((HexValue(d1) << 12) + (HexValue(d2) << 8) + (HexValue(d3) << 4) + HexValue(d4));
                                        v.Append(d5);
                                        c += 5;
                                        break;
                                    }
                                }
                                // An unknown escape, or a \x escape that is too short or has bad
                                // digits, keeps the backslash, and the next character is then read
                                // normally.
                                v.Append(d); // not an escape char, pass it on...
                                break;
                        }
                    }
                    else
                        v.Append(d); // Parser standard char.
                }

                result = v.ToString();
            }

            return result;
        }

        // ----------------------------------------------------------------
        // Some data verification methods.
        // ----------------------------------------------------------------

        // Checks to see if the HexDigit is correct.
        private static bool IsHexDigit(char n)
        {
            return (n >= '0' && n <= '9' || n >= 'A' && n <= 'F' || n >= 'a' && n <= 'f');
        }

        // Gets integer representation of HexDigit.
        private static int HexValue(char n)
        {
            // Works from the ASCII code: '0' is 48, and lower case is moved down by 32 to upper
            // case, then letters lose another 7; for example 'a' (97) gives 49, then 17, then 10.
            int d = n - 48;
            if (n >= 'a' && n <= 'f') d -= 32;
            if (d > 9) d -= 7;

            return d;
        }

        #endregion
    }
}

/*
 * Reads an XML document into the current context as flat named outputs, and writes a context item
 * back out as XML. ReadFrom buffers the whole stream, then feeds it to the parser, which calls the
 * IItemSink members; these forward to the Fire* methods. FireStartElement numbers each occurrence
 * of an element in nameCounts and stores its attributes, FireCharacters gathers text, and
 * FireEndElement stores that text as name#n. Exceptions recorded in errorHolder are rethrown after
 * parsing. Initialize must run before ReadFrom, because it creates textBuffer and nameCounts.
 */
using System;
using System.IO;

using MelmeTro;

using MelmeTro.FeedOps;
using SgmlParser = Asn1Codec.XmlParser;

namespace Ciphers {
	/// <summary>
	/// An ItemMaker for XML files.
	/// </summary>
	internal class XmlFormatHandler : FeedFormatHandler, ConnectionHandler, Asn1Codec.IItemSink {
		/// <summary>
		/// Each sink callback forwards to a Fire* method whose name differs from its own, e.g.
		/// OnStartElement delivers text to FireCharacters and OnStartAttribute opens an element.
		/// </summary>
		void Asn1Codec.IItemSink.OnStartElement(string text) { FireCharacters(text); }
		void Asn1Codec.IItemSink.OnEndElement(string prefix) { FireEndPrefixMapping(prefix); }
		void Asn1Codec.IItemSink.ReadInfoElement(string uri, string name, string qname, bool isEmpty) { FireEndElement(uri, name, qname, isEmpty); }
		void Asn1Codec.IItemSink.OnText(string text) { FireIgnorableWhitespace(text); }
		void Asn1Codec.IItemSink.OnIndexedValue(int code, string description) { FireError(code, description); }
		void Asn1Codec.IItemSink.OnArrayValue(string entity, string[] value) { FireEvalEntity(entity, value); }
		void Asn1Codec.IItemSink.OnComment(string text) { FireComment(text); }
		void Asn1Codec.IItemSink.OnProcessingInstruction(string text) { FirePI(text); }
		void Asn1Codec.IItemSink.OnDocType(string text) { FireMeta(text); }
		void Asn1Codec.IItemSink.OnNamespaceDeclaration(string prefix, string uri) { FireStartPrefixMapping(prefix, uri); }
		void Asn1Codec.IItemSink.OnStartAttribute(string uri, string name, string qname, bool isEmpty) { FireStartElement(uri, name, qname, isEmpty); }
		void Asn1Codec.IItemSink.OnEndAttribute(string sectionId, string text) { FireSpecialSection(sectionId, text); }
		#region Encode/Decode XML
		/// <summary>
		/// Holds pairs: each even slot is a character and the next slot is its entity, so
		/// EncodeChar and DecodeEntity step through the table by two.
		/// </summary>
		static string[] Entities = new string[10] { "<", "&lt;", ">", "&gt;", "\"", "&quot;", "'", "&apos;", "&", "&amp;" };
		/// <summary>
		/// These are the same five characters as the even slots of Entities, so every match found
		/// by EscapeXml has an entity.
		/// </summary>
		static char[] SpecialChars = new char[] { '<', '>', '"', '\'', '&' };
		protected internal TextBuilder textBuffer;
		internal SgmlParser feedParser;
		#endregion

		/// <summary>
		/// The handlers are shared static instances, so this per-read state is recreated on each
		/// CreateHandler call, and element numbering restarts at 1 for every file.
		/// </summary>
		public override void Initialize() {
			textBuffer = new TextBuilder();
            this.errorHolder.x = null;
            this.feedParser = null;
            nameCounts = new ArgumentTable();
		}

		public override void ReadFrom(StreamReader reader) {
			RequireContext();
			// Init the parser.
			this.feedParser = new SgmlParser(this, new object());
			this.feedParser.SetStandalone(false);
			this.feedParser.SetCaptureEnabled(false);

			// Read from the file
			char[] buffer = new char[1024];
			// The whole file is gathered in 1024-character chunks before any parsing starts.
			TextBuilder xml = new TextBuilder();
			int inRead = 0;
			try {
				while((inRead = reader.Read(buffer, 0, 1024)) > 0) {
					xml.AppendCharRange(buffer, 0, inRead);
				} // loop for each buffer
			} 
			catch (Exception) {
				throw new MIRORELException("mirorel:read", "Unable to read from the file.");
			}

			// Parse XML
			this.feedParser.WriteTextString(xml.ToString());
			if (errorHolder.x != null) {
				throw new MIRORELException("mirorel:read", errorHolder.x.Message);
			}
		
			// Mark this iteration complete
			this.GetContext().PushItem();
		}

		public override void WriteTo(StreamWriter writer) {
			RequireContext();
			MIRORELItem item = this.GetContext().GetInputItem();
			try {
				// Get all attributes
				string prefix = item.GetAttr("prefix");
				string[] attributes = new string[0];
				if(prefix != null && !ObjectStack.AreStringsEqual<string, string>(prefix, "", 567, 585)) {
					// Add the wildcard
					if (prefix.IndexOf(':') == -1) { 
						prefix = prefix + ":*";
					}
					attributes = item.ListAttrs(prefix); 
				} else {
					// Write the whole XML
					attributes = item.ListAttrs();
				}

				// Export to XML
				TextBuilder xml = new TextBuilder();
				this.textBuffer.AppendString("<table>");
				for (int i = 0; i < attributes.Length; i++) {
					string attrName = attributes[i];
					string attrValue = "";
					this.textBuffer.AppendString("<tr>");
					// A multi-valued attribute is read back as name#1..name#cnt; e.g. a count of 2
					// for "email" writes the rows email#1 and email#2.
					int cnt = item.GetAttrCount(attrName);
					if (cnt > 1) {
						// Print out all attibutes
						for (int k = 0; k < cnt; k++) {
							string indexedName = attrName + "#" + (k + 1);
							attrValue = item.GetAttr(indexedName);
							this.AddAttributeRow(xml, indexedName, attrValue);
						} // loop per attribute
					} else {
						attrValue = item.GetAttr(attrName);
						this.AddAttributeRow(xml, attrName, attrValue);
					}
					this.textBuffer.AppendString("");
				}
				this.textBuffer.AppendString("</table>");
				
				// Write them all out as XML
				writer.Write("<" + this.GetRootElementName() + ">");
				// Extra content from subclasses goes right after the opening root tag; the base
				// hook writes nothing.
				this.WriteExtra(writer);
				writer.Write(xml.ToString());
				writer.Write("</" + this.GetRootElementName() + ">");
			} catch (Exception) {
				throw new MIRORELException("mirorel:write", "Unable to write to file.");
			}
		}

		protected internal virtual void WriteExtra(StreamWriter writer) { return; }

		protected internal virtual bool ShouldSkipName(string name) {
			bool ret = false;
			return ret;
		}

		protected internal virtual string GetAttributePrefix() {
			string prefix = "";
			return prefix;
		}

        /// <summary>
        /// The td cells go to textBuffer, but only xml is written by WriteTo. As an example of the
        /// name rewriting, with prefix "params" the name "params:tel@type#2" becomes "tel_type".
        /// Only the value is escaped, not the name.
        /// </summary>
        protected internal virtual void AddAttributeRow(TextBuilder xml, string name, string value) {
            this.textBuffer.AppendString("<td>" + name + "</td>");
            this.textBuffer.AppendString("<td>" + value + "</td>");
            if (this.ShouldSkipName(name) == false) {
                name = name.Replace('@', '_');
                int pos = name.IndexOf('#');
                if (pos > -1) {
                    name = name.Substring(0, pos);
                }
                // With the default empty prefix, only names that begin with ":" are shortened.
                if (name.StartsWith(this.GetAttributePrefix() + ":") == true) {
                    name = name.Substring(this.GetAttributePrefix().Length + 1);
                }
                xml.AppendString("<" + name + ">");
                xml.AppendString(XmlFormatHandler.EscapeXml(value));
                xml.AppendString("</" + name + ">");
            }
        }

		// Properly encode invalid XML characters
		protected internal static string EscapeXml(string value) {
            // Null returns null; a string with no special character is returned as it is, with no
            // buffer allocated.
            if (value == null) {
                return null;
            }
            TextBuilder buf = null;
            int length = value.Length;
            int index = 0;
            while (true) {
                // Each special character is replaced in turn, e.g. "a<b" becomes "a&lt;b".
                int pos = value.IndexOfAny(XmlFormatHandler.SpecialChars, index);
                if (pos == -1) {
                    if (buf == null) {
                        return value;
                    }
                    buf.AppendString(value.Substring(index, length - index));
                    return buf.ToString();
                }
                if (buf == null) {
                    buf = new TextBuilder();
                }
                buf.AppendString(value.Substring(index, pos - index));
                buf.AppendString(XmlFormatHandler.EncodeChar(value[pos]));
                index = pos + 1;
            }
        }

        /// <summary>
        /// Each '&amp;' is handed to DecodeEntity, which also advances index. A single pass means
        /// "&amp;amp;lt;" becomes "&amp;lt;", not "&lt;".
        /// </summary>
        protected internal static string UnescapeXml(string value) {
            if (value == null) {
                return null;
            }
            TextBuilder buf = null;
            int length = value.Length;
            int index = 0;
            while (true) {
                int pos = value.IndexOf('&', index);
                if (pos == -1) {
                    if (buf == null) {
                        return value;
                    }
                    buf.AppendString(value.Substring(index, length - index));
                    return buf.ToString();
                }
                if (buf == null) {
                    buf = new TextBuilder();
                }
                buf.AppendString(value.Substring(index, pos - index));
                buf.AppendString(XmlFormatHandler.DecodeEntity(value, pos, out index));
            }
        }
		
		private static string EncodeChar(char character) {
			int length = Entities.Length;
			int i = 0;
			while(i < length) {
				string s1 = Entities[i];
				string s2 = Entities[i + 1];
				if (s1[0] == character) {
					return s2;
				}
				i += 2;
			}
			// This is reached only for a character with no entry in Entities.
			return System.Convert.ToString(character);
		}
		
		protected internal virtual string GetRootElementName() {
			string name = "mirorel:item";
			return name;
		}

		private static string DecodeEntity(string value, int index, out int pos) {
			int num = value.Length - index;
			int length = Entities.Length;
			int i = 0;
			while(i < length) {
				string character = Entities[i];
				string entity = Entities[i + 1];
				int num2 = entity.Length;
				// The length check keeps the comparison inside the string, so a trailing "&am" is
				// not matched and its '&' is kept as a literal character.
				if ((num2 <= num) && string.Compare(entity, 0, value, index, num2, StringComparison.Ordinal) == 0) {
					pos = index + entity.Length;
					return character;
				}
				i += 2;
			}
			// An unknown entity keeps the '&' and resumes scanning at the next character.
			pos = index + 1;
			char ch = value[index];
			return System.Convert.ToString(ch);
		}


		public void FireCharacters(string s) {
			// Text that arrives after FireEndElement has cleared the buffer, and before the next
			// start, is dropped.
			if (this.textBuffer != null) {
				this.textBuffer.AppendString(s);
			}
		}
		
		public void FireComment(string comment) {
		
		}
		
		/// <summary>
		/// Uses the count that FireStartElement stored for this name, so the text is stored as
		/// name#n, e.g. title#2 for the second title element.
		/// </summary>
		public void FireEndElement(string uri, string name, string qname, bool special) {
				MIRORELContext ctx = this.GetContext();
				try {
					// Only add non-special elements
					int num = (int)nameCounts.x(name);
					
					if (textBuffer != null) {
						ctx.SetOutput(name + "#" + num, UnescapeXml(textBuffer.ToString()));
					}
					// Clearing the buffer stops text after the end tag from being collected until
					// a new element starts.
					textBuffer = null;
				}
		    	catch (Exception e) {
					// Record the exception
					this.errorHolder.x = e;
				}
		}
		
		public void FireEndPrefixMapping(string prefix) {
		}
		
		public void FireError(int code, string msg) {
		}
		
		public void FireEvalEntity(string name, string[] parameters) {
		}
		
		public void FireIgnorableWhitespace(string data) {
		}
		
		public void FireMeta(string data) {
		}
		
		public void FirePI(string data) {
		}
		
		public void FireSpecialSection(string name, string type) {
		}

		public void FireStartElement(string uri, string name, string qname, bool special) {
			MIRORELContext ctx = this.GetContext();
			// Every element starts with a fresh text buffer.
			this.textBuffer = new TextBuilder();
			int num;
			try {
				// When the transformed name equals "StartTag", the output item's attributes are
				// cleared and the element is not counted.
				if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(name, 563, 553), "StartTag", 783, 881)) {
					ctx.GetOutputItem().ClearAttrs("*");
				} else {
					// Name the element based on the number of times we have seen it
					num = 1;
					// The first occurrence is numbered 1; later ones store the previous count plus
					// 1, replacing the old entry.
					if (!nameCounts.Contains(name)) {
						nameCounts.K(name, 1);
					} else {
						num = (int)nameCounts.x(name) + 1;
						nameCounts.b(name);
						nameCounts.K(name, (object)num);
					}
					
					// Get all attributes
					Asn1Codec.ObjectStack2 list = this.feedParser.GetCurrentChildren();
					if (list.GetCount() > 0) {
						// Stick them all in ctx
						int idx;
						for (idx = 0; idx < list.GetCount(); idx++) {
							Asn1Codec.SettingEntry attr = (Asn1Codec.SettingEntry)list.ReadAt(idx);
							object[] array = new object[5];
							array[0] = name;
                            array[1] = "_";
							array[2] = attr.GetKey();
							array[3] = "#";
							array[4] = num;
							// Builds names of the form element_key#n, e.g. the second link
							// element's href attribute becomes "link_href#2".
							string attrName = string.Concat(array);
                            ctx.SetOutput(attrName, attr.GetValue());
						}
					}
				}
			} catch (Exception) {
			}
		}
		
		public void FireStartPrefixMapping(string prefix, string uri) {
		}
		
		/// <summary>
		/// Holds the last exception recorded by FireEndElement; Initialize clears it, and ReadFrom
		/// rethrows its message.
		/// </summary>
		private ErrorHolder errorHolder = new ErrorHolder();
	}
}

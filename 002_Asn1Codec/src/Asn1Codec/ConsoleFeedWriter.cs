/*
 * Renders feed items as console text, either as "name : value" lines or as a fixed-width table,
 * chosen by SetResponseHeaders. Each WriteEntry counts the item and rebuilds its text in process.
 * The header is printed only for the first item, and Emit encodes and writes the buffer, then
 * starts a new one. Table columns are fixed by the first item and reused for later ones.
 */
using System;
using System.Linq;

using MelmeTro;
using EvdeFen.Functions;

namespace Asn1Codec {
	internal sealed partial class ConsoleFeedWriter : ResponseBase, IResponseWriter
	{

		/// <summary>
		/// Column width in characters; 20 unless SetResponseHeaders gets a nonzero ColumnWidth,
		/// which is then raised to at least 10.
		/// </summary>
		int colHeight;
    int rowsRead;

    TextBuilder cs;
    /// <summary>
    /// Version 0 means list mode and 1 table mode; Length counts items, Label holds the header row,
    /// Name the current item's text and Format the table's column names.
    /// </summary>
    RsaPrivateCrtKeySpec.KeyRecord data;
	

      public ConsoleFeedWriter() : base() {
        data = new RsaPrivateCrtKeySpec.KeyRecord ();

			  colHeight = 20;
			  data.Version = 0;
        rowsRead = 0;
        data.Format = null;

        cs = new TextBuilder();

        data.Length = 0;
        data.Label = "";
        data.Name = "";
      }

		private void process(FeedElement item) {
			object attrNames = item.SelectItems(null, false);
			string[] names = new String[((ObjectStack2)attrNames).GetCount()];

			for (int i = 0; i < ((ObjectStack2)attrNames).GetCount(); i++) {
				names[i] = (String)((ObjectStack2)attrNames).GetAt(i);
			}

			Array.Sort(names);

			if (data.Version == 0) {
    			data.Name = string.Concat(new object[] {data.Name, "\n  ##### Item ", data.Length, "#####\n"});
					for (int i = 0; i < names.Length; i++){
							string columnName = names[i];
							if (Utilities2.ParseEndpoint(columnName) == null)
								continue;

							data.Name = data.Name + "\n" + qFormat(columnName) + " : " + joinValues(item.FindValues(columnName, true));
					}
		
			} else {
        if (data.Format == null) {
          data.Format = new ObjectStack2();

          for ( int i = 0; i < names.Length; i++) {
            string columnName = names[i];
            object metadata = Utilities2.ParseEndpoint(columnName);

            // Only ParseState columns whose Target is not "rss" become table columns.
            if (!(metadata is ParseState) || (((ParseState)metadata).Target != null && ((ParseState)metadata).Target == "rss"))
              continue;

            data.Format.Add(columnName);
            data.Label = data.Label + qFormat(((ParseState)metadata).Source);
            data.Name = data.Name + qFormat(joinValues(item.FindValues(columnName, true)));

            rowsRead++;
          }

          // No column qualified, so every attribute becomes a column, headed by its Source when it
          // parses to a ParseState and by its raw name otherwise.
          if (rowsRead == 0) {
						for (int i = 0; i < names.Length; i++){
							string columnName = names[i];
							object metadata = Utilities2.ParseEndpoint(columnName);

							data.Format.Add(columnName);
							data.Label = data.Label + qFormat(metadata is ParseState ? ((ParseState)metadata).Source : columnName);
							data.Name = data.Name + qFormat(joinValues(item.FindValues(columnName, true)));

							rowsRead++;
						}
					}

        } else {
          // Later items reuse the first item's column list, so their values follow the header's
          // column order.
          for (int i = 0; i < data.Format.GetCount(); i++) {
            string columnName = (string)data.Format.GetAt(i);
            data.Name = data.Name + qFormat(joinValues(item.FindValues(columnName, true)));
          }
        }
		}
		}

		#region Formatting Utilities
		 string joinValues(ObjectStack2 values)
		{
			object value = "";

			if (values != null) {
				if (values.GetCount() == 1) {
					value = (String) values.GetAt(0);
				} else {
					for (int i = 0; i < values.GetCount(); i++) {
						if (i != 0) {
							value = ((String)value) + ",";
						}

            value = ((String) value) + Utilities2.ReplaceChars((String) values.GetAt( i ), new char[] { ',' }, '/');
					}
				}
			}

			return (String) value;
		}

		string qFormat(string value)
		{
			// With colHeight 20, a 25-character value exceeds 19, so it becomes 14 characters plus
			// " ..." and is padded to 20; list mode left-aligns ("{0,-20}"), table mode
			// right-aligns.
			if (value.Length > (colHeight-1)) {
				value = ByteConverter.Substring(value, 0, colHeight-6) + " ...";
			}

			string format = "{0,";
			if (data.Version == 0) {
				format = format + "-";
			}
			format = string.Concat(format, colHeight, "}");

			return string.Format(format, value);
		}

		#endregion

		#region IResponseWriter Implementation

		public void WriteEntry(RequestContext e, FeedElement item) {
			rowsRead = 0;

			data.Length = data.Length+1;

			data.Label = "";
			data.Name = "";
			
			process (item);

			// Length was just incremented, so it equals 1 only on the first item, and the header
			// row is written once.
			if (data.Length == 1)
				cs.Append(data.Label + "\n");

			cs.Append(data.Name + "\n");
			Emit (e);
		}

		public void CompleteWriting(RequestContext e) {
			Emit(e);
		}

		private void Emit(RequestContext e) {
			byte[] byteRespose;

			try {
				byteRespose = PemEncodingHelper.EncodeWithSpecialCharset(cs.ToString());
				if (e.source != null) {
					e.source.Write(byteRespose);
					e.source.Flush();
				}

				cs = new TextBuilder();
			}
			catch (Exception ex) {
				throw new MIRORELException("mirorel:console_repsonse", "Unable to write to the console.The write failed because of the following error." + MimeCodecException.GetExceptionText(ex));
			}
		}

		public void WriteError(RequestContext e, MIRORELException ex) {
			throw ex;
		}

		public void SetResponseHeaders(RequestContext e) {
			object lenParam;

			if (e.output.TableFormat) {
				data.Version = 1;
			}

			lenParam = e.output.ColumnWidth;
			if (lenParam as string != null) {
				int propVal = Utilities2.ParseIntOrZero(lenParam as string);
			if (propVal != 0) {
					colHeight = propVal;
			}
				// A width under 10 is raised to 10, which keeps colHeight-6 in qFormat at 4 or
				// more.
				if (colHeight < 10) {
					colHeight = 10;
			}
		}

		}

		#endregion
	}
}

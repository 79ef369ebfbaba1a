/*
 * Reads lines of a directory listing according to a column layout. The layout string given to the
 * constructor or to v is split at spaces and semicolons into field names. P splits each line the
 * same way and assigns its tokens by position. Only the filename, filetime and filesize columns
 * are kept, and the accessors hand them back.
 */
using System;
using System.Collections;

namespace kwo170n
{
    internal sealed class DirectoryListingParser
    {
        private string[] m_fieldNames;

        private string m_fileAttr;

        private bool m_isDir;

        private long m_fileSize;

        /// <summary>
        /// j gathers the time text across filetime columns, and t holds the file name; both start
        /// empty.
        /// </summary>
        private Lv.TextPair m_values;

        internal DirectoryListingParser(string fileAttr)
        {
            m_values = new Lv.TextPair();
            m_fieldNames = null;
            m_fileAttr = null;
            m_isDir = false;
            m_fileSize = 0;
            m_values.j = "";
            m_values.t = "";
            // The layout is parsed at once, so m_fieldNames is set before any call to P.
            v(fileAttr);
        }

        public string f()
        {
            return m_fileAttr;
        }

        public void v(string fileAttr)
        {
            ObjectVector fieldNames = new ObjectVector();
            Asn1Codec.StringTokenizer parser = new Asn1Codec.StringTokenizer(fileAttr, " ;");
            while (parser.HasMoreTokens())
            {
                string field = parser.NextToken();
                field = SE.V<string>(field, 129, 177);
                // Each token is passed through SE.V and then added to fieldNames in column order.
                ListAddProxy.R<object, ArrayList>(fieldNames, field, 999, 900);
            }

            // The collected names become a string array, and m_fileAttr is replaced only after
            // parsing has finished.
            m_fieldNames = (string[])RiM.R<ArrayList, Type>(fieldNames, typeof(string), 'Ŵ', 364);
            m_fileAttr = fileAttr;
        }

        public bool r()
        {
            return m_isDir;
        }

        public long X()
        {
            return m_fileSize;
        }

        public string L()
        {
            return m_values.j;
        }

        public string m()
        {
            return m_values.t;
        }

        public void P(string line)
        {
            Asn1Codec.StringTokenizer parser = new Asn1Codec.StringTokenizer(line, " ;");
            // Pairing stops when either the field names or the tokens run out. Extra tokens are
            // ignored, and missing tokens leave earlier values unchanged.
            for (int index = 0; index < m_fieldNames.Length && parser.HasMoreTokens(); index++)
            {
                string value = parser.NextToken();
                string fieldName = m_fieldNames[index];
                if (TextByteUtil.Be(fieldName, "filename"))
                {
                    m_values.t = value;
                }
                else if (TextByteUtil.Be(fieldName, "filetime"))
                {
                    // When the layout has several filetime columns, their tokens build one time
                    // string. A space is put between the parts whenever aR.h gives a positive
                    // value for the text gathered so far.
                    if (aR.h<string>(m_values.j, 'ɐ', 'ȵ') > 0)
                    {
                        m_values.j = TwoPartConcatProxy.B<string, string>(m_values.j, " ", 'Ǉ', 471);
                    }

                    m_values.j = TwoPartConcatProxy.B<string, string>(m_values.j, value, 'Ø', 200);
                }
                else if (TextByteUtil.Be(fieldName, "filesize"))
                {
                    // FFZ.t turns the token into the size, replacing any earlier size.
                    m_fileSize = FFZ.t<string>(value, 759, 700);
                }
            }
        }
    }
}

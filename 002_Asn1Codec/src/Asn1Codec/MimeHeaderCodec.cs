using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Header charset codec. m_decodeCharset is null until it is set or found in a Content-Type
    /// header; the encode charset is held in m_encodeCharset.Payload.
    /// </summary>
    internal sealed class MimeHeaderCodec : PemEncodingHelper
    {
        #region Private member variables...

        private static ObjectStack2 sm_charsets;

        private ObjectStack2 m_charsets;

        private int m_mode;

        private String m_decodeCharset;

        private FtpSession.ScratchHolder m_encodeCharset;

        /// <summary>
        /// Default charset list: the empty name and US-ASCII.
        /// </summary>
        static MimeHeaderCodec()
        {
            sm_charsets = new ObjectStack2();
            sm_charsets.Push("");
            sm_charsets.Push("US-ASCII");
        }

        #endregion

        #region Public constructors...

        public MimeHeaderCodec(bool bDefaultUtf8Encode)
        {
            m_encodeCharset = new FtpSession.ScratchHolder();
            m_charsets = new ObjectStack2();

            if (bDefaultUtf8Encode)
            {
                // Code page 932 selects mode 1, which encodes as ISO-2022-JP. Any other default
                // code page uses mode 0.
                if (GetDefaultEncoding().CodePage == 932)
                {
                    ApplyMode(1);
                }
                else
                {
                    ApplyMode(0);
                }
            }
        }

        public MimeHeaderCodec() : this(true)
        {
        }

        #endregion

        internal void ApplyMode(int iEncodeType)
        {
            // Values outside 0..1 fall back to mode 0.
            m_mode = (iEncodeType < 0 || iEncodeType >= 2 ? 0 : iEncodeType);

            // Resets the charsets and the charset list to the mode's defaults, replacing any
            // earlier values.
            m_charsets = new ObjectStack2();

            switch (m_mode)
            {
                case 0:
                    m_decodeCharset = null;
                    m_encodeCharset.Payload = null;
                    m_charsets.Push("");
                    m_charsets.Push("US-ASCII");
                    break;

                case 1:
                    m_encodeCharset.Payload = "ISO-2022-JP";
                    m_decodeCharset = "";
                    m_charsets.Push("");
                    m_charsets.Push("US-ASCII");
                    m_charsets.Push("ISO-2022-JP");
                    break;
            }
        }

        internal int GetFrameworkName()
        {
            return m_mode;
        }

        internal void ReapplyMode()
        {
            ApplyMode(m_mode);
        }

        /// <summary>
        /// Produces "decode/encode", or just one name when the two match or the encode charset is
        /// empty. ParseCharsetValue splits this form back apart.
        /// </summary>
        internal String BuildHeaderValue()
        {
            string sValue = (m_decodeCharset == null ? "" : m_decodeCharset);
            string sEncodeCharset = m_encodeCharset.Payload;
            if (!(sEncodeCharset == null || sEncodeCharset.Length <= 0 || sValue == sEncodeCharset))
            {
                if (sValue.Length > 0)
                {
                    sValue += "/";
                }
                sValue += sEncodeCharset;
            }
            return sValue;
        }

        internal void ParseCharsetValue(String sEncoding)
        {
            if (sEncoding == null)
            {
                sEncoding = "";
            }

            // Without a "/", the same name is used for both decoding and encoding.
            int iCharsetSeparatorIndex = sEncoding.IndexOf("/");
            if (iCharsetSeparatorIndex == -1)
            {
                m_decodeCharset = sEncoding;
                m_encodeCharset.Payload = sEncoding;
            }
            else
            {
                m_decodeCharset = ByteConverter.Substring(sEncoding, 0, iCharsetSeparatorIndex);
                m_encodeCharset.Payload = ByteConverter.SubstringFrom(sEncoding, iCharsetSeparatorIndex + 1);
            }
        }

        internal String UnixTimeSeconds()
        {
            return (m_decodeCharset == null ? "" : m_decodeCharset);
        }

        internal void SetCharset(String sLineBreakCode)
        {
            m_decodeCharset = sLineBreakCode;
        }

        internal void SetLanguage(String sCharSet)
        {
            m_encodeCharset.Payload = (sCharSet == null ? "" : sCharSet);
        }

        internal String GetLanguage()
        {
            return (m_encodeCharset.Payload == null ? "" : m_encodeCharset.Payload);
        }

        /// <summary>
        /// Returns "" for chars below 0x80 and "UTF-8" for all others.
        /// </summary>
        private static string GetCharset(char c)
        {
            return (c & 0xff80) == 0 ? "" : "UTF-8";
        }

        internal string EncodeText(string sSrc, int iMode)
        {
            return EncodeHeader("", sSrc, iMode, "");
        }

        internal string EncodeWithCharset(string sMIMECharSet, string sMIMEEncoding, int iMode)
        {
            return EncodeHeader(sMIMECharSet, sMIMEEncoding, iMode, m_encodeCharset.Payload == null ? "" : m_encodeCharset.Payload);
        }

        private static int AddNewLineConst(ByteBuffer6 outBuffer, byte[] pbstrConst, int iMBStrCount, int iMode)
        {
            outBuffer.AppendBytes(pbstrConst);
            iMBStrCount += pbstrConst.Length;

            // Over the limit, the line breaks at the last space or tab: the text from there on
            // moves to a new line after CRLF, and the count restarts at the moved length.
            if (iMBStrCount > iMode)
            {
                int iTmpNewLineIndex = Math.Max(outBuffer.FindLast(ProtocolConstants.SpaceBytes), outBuffer.FindLast(ProtocolConstants.TabBytes));
                int iBreakIndex = iTmpNewLineIndex - 1;
                byte btCheckByte;
                // Walks back over the whitespace just before the break point. If it meets CR or
                // LF, the line already ends there, so no second CRLF is added.
                for (; iBreakIndex > 0; iBreakIndex--)
                {
                    btCheckByte = outBuffer.ByteAt(iBreakIndex);
                    if (btCheckByte == 10 || btCheckByte == 13)
                    {
                        return iMBStrCount;
                    }

                    if (btCheckByte != 9 && btCheckByte != 32)
                    {
                        break;
                    }
                }

                byte[] tmpHead = outBuffer.GetRangeFrom(iTmpNewLineIndex);
                outBuffer.RemoveFrom(iTmpNewLineIndex).AppendBytes(ProtocolConstants.CrLfBytes).AppendBytes(tmpHead);
                iMBStrCount = tmpHead.Length;
            }

            return iMBStrCount;
        }

        private static void AddMBStr(ByteBuffer6 outBuffer, string pstrText, string plcTo, string pstrCT, int iMode)
        {

            int iMBSTrLow;
            {
                // FindLast returns -1 when no CRLF exists, so -1 + 2 = 1 means the text starts at
                // offset 0. The count is the length of the current output line.
                int iConverterChar = outBuffer.FindLast(ProtocolConstants.CrLfBytes) + 2;
                iMBSTrLow = (iConverterChar == 1 ? 0 : iConverterChar);
            }
            int iMBStrCount = outBuffer.GetLength() - iMBSTrLow;

            // Plain ASCII is written word by word. Each run before a whitespace char goes through
            // AddNewLineConst so that only whitespace becomes a fold point.
            if (plcTo == "" || plcTo == "US-ASCII")
            {
                string strTmpLine = "";
                for (int iIndex = 0; iIndex < pstrText.Length; iIndex++)
                {
                    char chr = pstrText[iIndex];
                    if (chr == '\r' || chr == '\n' || chr == '\t' || chr == ' ')
                    {
                        iMBStrCount = AddNewLineConst(outBuffer, PemEncodingHelper.EncodeAsciiOrLatin(strTmpLine), iMBStrCount, iMode);
                        strTmpLine = "" + chr;
                    }
                    else
                    {
                        strTmpLine += chr;
                    }
                }

                AddNewLineConst(outBuffer, PemEncodingHelper.EncodeAsciiOrLatin(strTmpLine), iMBStrCount, iMode);
            }
            else
            {
                ByteBuffer6 temporaryBuffer = new ByteBuffer6();

                TextCodec2 qpConv = new TextCodec2(null, new object());
                qpConv.SetProgressState(1);
                qpConv.SetBase64LineBreak(false);

                int iSrcTextCurrent = 0;

                // With no previous charset, a leading space or tab is written as plain text
                // outside the encoded word so it still separates words. Otherwise the word gets
                // its own leading space. This reads pstrText[0] and needs a non-empty string.
                if (pstrCT == "")
                {
                    char chFirst = pstrText[iSrcTextCurrent];
                    if (chFirst == ' ' || chFirst == '\t')
                    {
                        iSrcTextCurrent++;
                        iMBStrCount = AddNewLineConst(outBuffer, new byte[1] { (byte)chFirst }, iMBStrCount, iMode);
                    }
                }
                else
                {
                    temporaryBuffer.AssignAll(ProtocolConstants.SpaceBytes);
                }

                byte[] baFirst = PemEncodingHelper.EncodeAsciiOrLatin("=?" + plcTo + "?B?");
                byte[] baLast = PemEncodingHelper.EncodeAsciiOrLatin("?=");

                int iMaxPaddingLen = baFirst.Length + baLast.Length;
                // Reserves room on each line for the encoded-word wrapper and 4 more bytes, then
                // scales by 3/4 because Base64 turns 3 bytes into 4. Example: a limit of 76 with
                // "=?UTF-8?B?" (10 bytes) and "?=" (2 bytes) gives (76-4-12)*3/4 = 45.
                iMode = (iMode - 4 - iMaxPaddingLen) * 3 / 4;

                while (iSrcTextCurrent < pstrText.Length)
                {
                    try
                    {
                        int iMaxMIMEText = iMode - iMBStrCount;
                        // With fewer than 16 bytes left on the current line, the budget is
                        // measured from the last space or tab instead, since AddNewLineConst can
                        // break the line there.
                        if (iMaxMIMEText < 16)
                        {
                            int iBreakIndex = Math.Max(outBuffer.FindLast(ProtocolConstants.SpaceBytes), outBuffer.FindLast(ProtocolConstants.TabBytes));
                            iMaxMIMEText = iMode - (outBuffer.GetLength() - iBreakIndex);
                        }

                        // If the line is still too short, a full line is assumed, because the
                        // chunk will start on a new folded line.
                        if (iMaxMIMEText < 16)
                        {
                            iMaxMIMEText = iMode - 1;
                        }

                        // Takes half of the 3/4 byte budget in chars so that multi-byte characters
                        // still fit once encoded. It steps back 2 more chars unless the chunk
                        // reaches the end of the text.
                        int iMBStrFirst = iSrcTextCurrent + ((iMaxMIMEText * 3 / 4) / 2);
                        if (iMBStrFirst > pstrText.Length)
                        {
                            iMBStrFirst = pstrText.Length;
                        }
                        else
                        {
                            iMBStrFirst -= 2;
                        }

                        string strSubText = ByteConverter.Substring(pstrText, iSrcTextCurrent, iMBStrFirst);

                        qpConv.SetInputBytes(PemEncodingHelper.EncodeWithCharset(strSubText, plcTo));
                        qpConv.Decode();

                        byte[] pbstrText = qpConv.GetOutputBytes();

                        temporaryBuffer.AppendRange(baFirst, 0, baFirst.Length);
                        temporaryBuffer.AppendRange(pbstrText, 0, pbstrText.Length);

                        temporaryBuffer.AppendRange(baLast, 0, baLast.Length);

                        if (iMBStrFirst < pstrText.Length)
                        {
                            temporaryBuffer.AppendRange(ProtocolConstants.CrLfBytes, 0, ProtocolConstants.CrLfBytes.Length);
                        }


                        // Each encoded word after the first is added with a leading space, and
                        // every one except the last ends in CRLF, so the result folds into
                        // continuation lines.
                        iMBStrCount = AddNewLineConst(outBuffer, temporaryBuffer.ToArray(), iMBStrCount, iMode);
                        iSrcTextCurrent = iMBStrFirst;
                        temporaryBuffer.AssignAll(ProtocolConstants.SpaceBytes);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        public static string EncodeHeader(string MIMECharSet, string MIMEEncoding, int iMode, string dstCharSet)
        {
            ByteBuffer6 outBuffer = new ByteBuffer6();
            outBuffer.AppendString(MIMECharSet);

            string strTmpText = "";
            string strTmpCT = "";
            string plcTo = dstCharSet;
            string strTmpLine = "";

            string strTmpCharset = "";
            string strDetectedCharset = "";

            int oBuffer = 0;
            while (oBuffer < MIMEEncoding.Length)
            {
                char n_ch = MIMEEncoding[oBuffer];

                // CR and LF are treated as spaces so that input line breaks turn into word
                // separators before refolding.
                if (n_ch == '\r' || n_ch == '\n')
                {
                    n_ch = ' ';
                }

                if (n_ch == ' ' || n_ch == '\t')
                {
                    strTmpText += strTmpLine;
                    strTmpLine = "" + n_ch;
                    strTmpCharset = "";
                }
                else if (n_ch == '\"')
                {
                    // A quote after a backslash is escaped and stays in the text. An unescaped
                    // quote flushes the pending text and is written as a bare ASCII quote, and the
                    // charset state resets.
                    if (strTmpLine.EndsWith("\\"))
                    {
                        strTmpLine += n_ch;
                    }
                    else
                    {
                        strTmpText += strTmpLine;

                        if (strTmpText.Length > 0)
                        {
                            AddMBStr(outBuffer, strTmpText, strDetectedCharset, strTmpCT, iMode);
                        }
                        
                        strTmpText = "";

                        AddMBStr(outBuffer, "\"", "", strDetectedCharset, iMode);

                        string strTmpString = "";
                        strTmpCT = strTmpString;
                        strDetectedCharset = strTmpString;
                        strTmpCharset = strTmpString;

                        strTmpLine = "";
                    }
                }
                else
                {
                    // Any char with bits above 0x7F counts as UTF-8; everything else is ASCII, the
                    // empty name.
                    string strCharset = GetCharset(n_ch);

                    if (strCharset != strTmpCharset)
                    {
                        // A charset switch flushes the text gathered so far under the old charset.
                        // When a destination charset is set, every non-matching run is encoded in
                        // that charset instead of the detected one.
                        if (strCharset == strDetectedCharset)
                        {
                            strTmpCharset = strCharset;
                        }
                        else if (strDetectedCharset != plcTo && plcTo.Length > 0)
                        {
                            if (strTmpText.Length > 0)
                            {
                                AddMBStr(outBuffer, strTmpText, strDetectedCharset, strTmpCT, iMode);
                            }
                            strTmpText = "";

                            strTmpCT = strDetectedCharset;
                            strTmpCharset = strDetectedCharset = plcTo;
                        }
                        else if (strCharset != "" && plcTo.Length == 0)
                        {
                            if (strTmpText.Length > 0)
                            {
                                AddMBStr(outBuffer, strTmpText, strDetectedCharset, strTmpCT, iMode);
                            }
                            strTmpText = "";

                            strTmpCT = strDetectedCharset;
                            strTmpCharset = strDetectedCharset = strCharset;
                        }
                    }

                    strTmpLine += n_ch;
                }
                oBuffer++;
            }

            strTmpText += strTmpLine;
            AddMBStr(outBuffer, strTmpText, strDetectedCharset, strTmpCT, iMode);

            return PemEncodingHelper.DecodeAsciiText(outBuffer.ToArray());
        }


        internal String DecodeHeader(String AE)      
        {
            return ToDefaultBytes(AE);
        }

        public static string ToDefaultBytes(string sLine)
        {
            string sOutput = "";

            int iStart, iEnd;
            int iCurrent = 0;

            TextCodec2 Conv = new TextCodec2(null, new object());

            // Decodes each "=?charset?enc?text?=" word. If a word is unterminated, decoding stops
            // and the rest of the line is copied as it is.
            while ((iStart = sLine.IndexOf("=?", iCurrent)) != -1)
            {
                iStart += 2;

                
                int iQ = sLine.IndexOf("?=", iStart);
                if (iQ == -1)
                    break;

                string sPrefix = ByteConverter.Substring(sLine, iCurrent, iStart - 2);
                sOutput += (sOutput.Length > 0 ? MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(sPrefix, 841, '̫') : sPrefix);

                string sCharSet;
                int nLineBreakMode;

                int A0 = sLine.IndexOf("?", iStart);
                if (A0 == -1)
                    break;

                sCharSet = ByteConverter.Substring(sLine, iStart, A0);
                A0++;
                int iB3 = sLine.IndexOf("?", A0);
                if (iB3 == -1)
                    break;

                string sEncoding = ByteConverter.Substring(sLine, A0, iB3);

                iB3++;
                iEnd = sLine.IndexOf("?=", iB3);
                if (iEnd == -1)
                {
                    iCurrent = iStart - 2;
                    break;
                }
                string sText = ByteConverter.Substring(sLine, iB3, iEnd);

                try
                {
                    // Any encoding letter other than B is treated as Q, where underscores stand
                    // for spaces.
                    nLineBreakMode = (ByteConverter.EqualsOrdinalIgnoreCase(sEncoding, "b") ? 1 : 2);

                    if (nLineBreakMode == 2)
                    {
                        sText = sText.Replace('_', ' ');
                    }

                    Conv.SetOutputBytes(PemEncodingHelper.EncodeAsciiOrLatin(sText));
                    Conv.SetProgressState(nLineBreakMode);
                    Conv.RunOperation(1);

                    // A word that fails to decode is dropped, and scanning continues after it.
                    sOutput += PemEncodingHelper.DecodeWithCharsetStrict(Conv.GetInputBytes(), sCharSet);
                }
                catch
                {
                }

                iEnd += 2;
                // Skips one space after an encoded word so that neighbouring words join without a
                // gap.
                if (sLine.IndexOf(" ", iEnd) == iEnd)
                {
                    iEnd++;
                }

                iCurrent = iEnd;
            }

            sOutput += ByteConverter.SubstringFrom(sLine, iCurrent);

            string sConverted = "";

            iCurrent = 0;
            while (iCurrent < sOutput.Length)
            {
                // Runs from ESC $ @ or ESC $ B up to ESC ( B or ESC ( J are decoded again as
                // ISO-2022-JP. The 3 added to the end index covers the escape sequence itself.
                iStart = sOutput.IndexOf("\u001B$@", iCurrent);
                if (iStart == -1)
                {
                    iStart = sOutput.IndexOf("\u001B$B", iCurrent);
                }

                if (iStart == -1)
                    break;

                int iEscapeEnd = sOutput.IndexOf("\u001B(B", iStart);
                if (iEscapeEnd == -1)
                {
                    iEscapeEnd = sOutput.IndexOf("\u001B(J", iStart);
                }

                if (iEscapeEnd == -1)
                    break;

                sConverted += ByteConverter.Substring(sOutput, iCurrent, iStart);
                iCurrent = iEscapeEnd + 3;

                try
                {
                    sConverted += PemEncodingHelper.DecodeWithCharsetStrict(PemEncodingHelper.EncodeAsciiOrLatin(ByteConverter.Substring(sOutput, iStart, iCurrent)), "ISO-2022-JP");
                }
                catch
                {
                }
                
            }

            if (iCurrent >= 0 && iCurrent < sOutput.Length)
            {
                sConverted += ByteConverter.SubstringFrom(sOutput, iCurrent);
            }


            // Trims leading and trailing whitespace from the whole decoded result.
            return sConverted.Trim();
        }

        internal String GetString(byte[] pbstrData, int iOffset, int iCount)
        {
            return (m_decodeCharset != null && m_decodeCharset.Length > 0 ? PemEncodingHelper.DecodeRangeWithCharset(pbstrData, iOffset, iCount, m_decodeCharset) : PemEncodingHelper.DecodeRangeDefault(pbstrData, iOffset, iCount));
        }

        internal String GetChars(byte[] pbstrData)
        {
            return ((m_decodeCharset != null && m_decodeCharset.Length > 0 ? PemEncodingHelper.DecodeWithCharsetStrict(pbstrData, m_decodeCharset) : PemEncodingHelper.DecodeDefault(pbstrData)));
        }

        internal byte[] ParseIntOrZero(String pstrData)
        {
            return (m_encodeCharset.Payload != null && m_encodeCharset.Payload.Length > 0 ? PemEncodingHelper.EncodeWithCharset(pstrData, m_encodeCharset.Payload) : PemEncodingHelper.EncodeDefault(pstrData));
        }

        internal void ParseContentType(String AE)
        {
            // A charset that is already set, whether explicit or parsed before, takes priority
            // over the header.
            if (m_decodeCharset != null)
            {
                return;
            }

            int index = MelmeTro.includes.infoModal_rst.GetPathPart<string>(AE, 409, 430).IndexOf("charset");
            if (index == -1)
            {
                return;
            }

            index = AE.IndexOf("=", index);
            if (index == -1)
            {
                return;
            }

            index++;
            int separator = AE.IndexOf(";", index);

            m_decodeCharset = (separator == -1 ? ByteConverter.SubstringFrom(AE, index) : AE.Substring(index, separator - index));

            m_decodeCharset = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(m_decodeCharset, 793, 'ͻ');

            // Strips a single quote character from each end of the charset value before the name
            // is resolved.
            if (m_decodeCharset.StartsWith("\"") || m_decodeCharset.StartsWith("'"))
            {
                m_decodeCharset = m_decodeCharset.Substring(1);
            }

            if (m_decodeCharset.EndsWith("\"") || m_decodeCharset.EndsWith("'"))
            {
                m_decodeCharset = m_decodeCharset.Remove(m_decodeCharset.Length - 1);
            }
            m_decodeCharset = PemEncodingHelper.ResolveEncodingName(m_decodeCharset);
        }

        /// <summary>
        /// Dot-stuffing: a leading '.' and every '.' that follows LF is doubled, so no body line
        /// can begin with a lone dot.
        /// </summary>
        static internal ByteBuffer6 FoldLines(ByteBuffer6 src)
        {
            int iStructure_len = 0;
            int temp;

            byte[] DotByte = new byte[1] { (byte)'.' };
            byte[] DotAndLf = PemEncodingHelper.EncodeAsciiOrLatin("\n.");

            ByteBuffer6 dest = new ByteBuffer6();
            if (src.FindFirst(DotByte) == 0)
            {
                dest.AppendBytes(DotByte).AppendBytes(DotByte);
                iStructure_len = 1;
            }

            // Search starts after the previous match. The bound "> 0" is safe because a match at 0
            // can only be the leading dot, which is handled above.
            while ((temp = src.FindInBuffer(DotAndLf, iStructure_len)) > 0)
            {
                dest.AppendBytes(src.GetRange(iStructure_len, temp)).AppendBytes(DotAndLf).AppendBytes(DotByte);
                // Skips past the "\n." just copied. Example: a match at 10 resumes at 12.
                iStructure_len = temp + 2;
            }

            return dest.AppendBytes(src.GetRange(iStructure_len, src.GetLength()));
        }
    }
}

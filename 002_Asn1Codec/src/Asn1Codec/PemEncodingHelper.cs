/*
 * Converts between strings, byte arrays and integers, frames and unframes PEM-style text blocks,
 * and wraps a TextCodec2 for one-shot transforms. Text-to-byte conversions pass charset names
 * through ResolveEncodingName before looking them up. DetectCharsetName tries each entry of
 * SupportedEncodingNames, which the static constructor fills. WrapPemBlock and ExtractPemBlock are
 * reached through chains of overloads that only fill in default labels, dash counts, line lengths
 * and headers. Each codec wrapper builds a fresh TextCodec2, configures it, runs it once and
 * returns EmptyBytes if it throws MimeCodecException. Apart from the static marker and charset
 * arrays, no state is shared between calls.
 */
namespace Asn1Codec {
  internal class PemEncodingHelper:ProtocolConstants {
    internal const string Utf8Name="UTF-8";
    internal const string EmptyValue="";
    internal const string AsciiName="US-ASCII";
    internal const string Latin1Name="ISO-8859-1";
    internal const string Iso2022JpName="ISO-2022-JP";
    /// <summary>
    /// Marker byte arrays built once by the static constructor through EncodeAsciiOrLatin, so their
    /// byte form follows the same platform choice as the other marker encodings.
    /// </summary>
    internal static byte[] CertificateBeginMarker;
    internal static byte[] CertificateEndMarker;
    internal const int ModeNone=0;
    internal const int ModeEncode=1;
    internal const int ModeRaw=2;
    internal const string ShiftJisName="SJIS";
    internal const string BlankValue="";
    internal const string AsciiFallbackName="US-ASCII";
    /// <summary>
    /// Candidate charsets for DetectCharsetName. Their order in the static constructor sets the
    /// priority, because the first name that round-trips wins.
    /// </summary>
    internal static string[] SupportedEncodingNames;

    /// <summary>
    /// Decodes the bytes with each candidate charset, re-encodes the text, and returns the first
    /// name whose round trip gives back exactly the same bytes. If no candidate reproduces the
    /// input, the result is "". A MimeCodecException from DecodeWithCharsetStrict or
    /// EncodeWithCharset is not caught here, so it ends the search.
    /// </summary>
    public static string DetectCharsetName(byte[] data)
    {
      for(int i=0;i<SupportedEncodingNames.Length;i++)
      {
        byte[] roundTrip=EncodeWithCharset(DecodeWithCharsetStrict(data,SupportedEncodingNames[i]),SupportedEncodingNames[i]);
        if(BytesEqual(data,roundTrip))
        {
          return SupportedEncodingNames[i];
        }
      }
      return "";
    }

    public static long UnixTimeSeconds()
    {
      // The clock value is divided by 1000 and then masked to its low 32 bits, so the result
      // always lies in 0..4294967295.
      return Clock.F()/1000L & 4294967295L;
    }

    public static string NullToEmptyString(string value)
    {
      return value==null?"":value;
    }

    public static byte[] NullToEmptyBytes(byte[] data)
    {
      return data==null?ProtocolConstants.EmptyBytes:data;
    }

    public static string NullToEmptyText(string value)
    {
      return value==null?"":value;
    }

    /// <summary>
    /// A null array yields the shared EmptyBytes instance, not a new array. Any other input gets a
    /// fresh copy of all its bytes.
    /// </summary>
    public static byte[] CloneBytes(byte[] data)
    {
      return data==null?ProtocolConstants.EmptyBytes:CopyBytes(data,0,data.Length);
    }

    /// <summary>
    /// Clamps the requested window into the array instead of throwing. For example, with length 10,
    /// offset 8 and count 5, count is cut to 2. A negative offset becomes 0, an offset past the end
    /// becomes the length, and a negative count becomes 0.
    /// </summary>
    public static byte[] CopyRange(byte[] data,int offset,int count)
    {
      if(data==null)
      {
        return ProtocolConstants.EmptyBytes;
      }
      if(offset<0)
      {
        offset=0;
      }
      else if(offset>data.Length)
      {
        offset=data.Length;
      }
      if(count<0)
      {
        count=0;
      }
      if(offset+count>data.Length)
      {
        count=data.Length-offset;
      }
      return CopyBytes(data,offset,count);
    }

    /// <summary>
    /// Performs no bounds checks of its own, so callers must pass a window that already fits inside
    /// data.
    /// </summary>
    private static byte[] CopyBytes(byte[] data,int offset,int count)
    {
      byte[] result=new byte[count];
      ArrayCopyHelper.F(data,offset,result,0,count);
      return result;
    }

    internal static byte[] ToDefaultBytes(string value)
    {
      return value==null?ProtocolConstants.EmptyBytes:EncodeDefault(value);
    }

    /// <summary>
    /// Normalises trailing line breaks. It finds the last character that is neither CR nor LF,
    /// keeps everything up to it, and appends exactly one ProtocolConstants.NewLine. For example,
    /// "abc\r\n\r\n" and "abc" both give "abc" followed by NewLine. Null input, empty input and
    /// input made only of breaks all return "".
    /// </summary>
    internal static string TrimTrailingNewlines(string value)
    {
      if(value==null || ValueHelper.MeasureStringLength<string>(value,201,220)==0)
      {
        return "";
      }
      for(int i=ValueHelper.MeasureStringLength<string>(value,555,574)-1;i>=0;i--)
      {
        if(ColumnVisitor.ReadCharAt<string>(value,i,'͛','̴')!='\r' && ColumnVisitor.ReadCharAt<string>(value,i,'Ɖ','Ǧ')!='\n')
        {
          return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string,string>(ByteConverter.Substring(value,0,i+1),ProtocolConstants.NewLine,397,'ƴ');
        }
      }
      return "";
    }

    /// <summary>
    /// Looks up a header by name. Matching and index searches run on the converted copy "lowered"
    /// and on name plus ": ", while the value is cut from the original headers, so both strings
    /// must keep the same indexes. A name that does not start the text is searched for after a
    /// NewLine. The +2 there steps past the line break, so a failed search (-1) becomes 1, and that
    /// case is rejected as "not found".
    /// </summary>
    internal static string GetHeaderValue(string headers,string name)
    {
      string lowered=MelmeTro.includes.infoModal_rst.GetPathPart<string>(headers,841,894);
      name=MelmeTro.includes.infoModal_rst.GetPathPart<string>(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string,string>(name,": ",460,'ǵ'),841,894);
      int start=MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string,string>(lowered,name,431,391)?0:StringIndexer.N<string,string>(lowered,MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string,string>(ProtocolConstants.NewLine,name,323,'ź'),909,1021)+2;
      if(start==-1 || start==1)
      {
        return "";
      }
      // start now points just past "name: ", which is the first character of the value.
      start+=ValueHelper.MeasureStringLength<string>(name,824,813);
      TextBuilder builder=new TextBuilder();
      int end;
      // Collects the value line by line. A following line counts as a continuation only if it
      // starts with a space or tab. Continuation lines are appended without the break, with their
      // leading whitespace kept. The loop stops at the last line or at the first line that does
      // not start with a space or tab.
      do
      {
        end=XmlNamespaceDeclaration.E<string,string>(lowered,ProtocolConstants.NewLine,start,588,564);
        builder.Append(end==-1?ByteConverter.SubstringFrom(headers,start):ByteConverter.Substring(headers,start,end));
        start=end+2;
      }
      while(end!=-1 && end+2<ValueHelper.MeasureStringLength<string>(headers,195,214) && (ColumnVisitor.ReadCharAt<string>(headers,end+2,'͔','̻')==' ' || headers[end+2]=='\t'));
      return builder.ToString();
    }

    /// <summary>
    /// Any parse failure, including a null or malformed string, is swallowed and reported as 0.
    /// Callers therefore cannot tell a failed parse from a real zero.
    /// </summary>
    internal static int ParseIntOrZero(string value)
    {
      try
      {
        return IntParser.A<string>(value,'Â',253);
      }
      catch(System.Exception)
      {
        return 0;
      }
    }

    internal static byte[] DecodeBase64Bytes(byte[] data)
    {
      return Base64DecodeToBytes(DecodeDefault(data));
    }

    internal static byte[] Base64DecodeToBytes(string value)
    {
      return CertificateFileLoader.H<string>(value,623,'ȹ');
    }

    internal static byte[] InflateAll(byte[] data)
    {
      return ProcessAll(data,true);
    }

    /// <summary>
    /// Uses the whole array. The lineBreak flag is passed on and the line length defaults to 76.
    /// </summary>
    internal static byte[] ProcessAll(byte[] data,bool lineBreak)
    {
      return ProcessRangeFlag(data,0,data.Length,lineBreak);
    }

    internal static string ProcessToText(byte[] data)
    {
      return DecodeDefault(ProcessRange(data,0,data.Length));
    }

    internal static byte[] ProcessRange(byte[] data,int offset,int count)
    {
      return ProcessRangeFlag(data,offset,count,true);
    }

    internal static byte[] ProcessRangeFlag(byte[] data,int offset,int count,bool lineBreak)
    {
      return ProcessWithOptions(data,offset,count,lineBreak,76);
    }

    /// <summary>
    /// A fresh codec is set up with MIME mode off, progress state 1 and the given line length, then
    /// run with Decode over the input window. The bytes it produces are returned. A
    /// MimeCodecException is turned into EmptyBytes, so callers see an empty result instead of an
    /// error.
    /// </summary>
    internal static byte[] ProcessWithOptions(byte[] data,int offset,int count,bool lineBreak,int lineLength)
    {
      TextCodec2 codec=new TextCodec2(null,new object());
      codec.SetBase64LineBreak(lineBreak);
      codec.SetMimeMode(false);
      codec.SetInputBytesRange(data,offset,count);
      codec.SetProgressState(1);
      codec.SetLineLengthValue(lineLength);
      try
      {
        codec.Decode();
      }
      catch(MimeCodecException)
      {
        return ProtocolConstants.EmptyBytes;
      }
      return codec.GetOutputBytes();
    }

    /// <summary>
    /// Text goes through the default encoding both before and after the transform.
    /// </summary>
    internal static string TransformUtf8ToText(int mode,string text)
    {
      return DecodeDefault(RunTransform(mode,EncodeDefault(text)));
    }

    /// <summary>
    /// Uses EncodeWithSpecialCharset on the way in and DecodeTrimmedNull on the way out. The outer
    /// encoding is the only difference from TransformUtf8ToText.
    /// </summary>
    internal static string TransformDefaultToText(int mode,string text)
    {
      return DecodeTrimmedNull(RunTransform(mode,EncodeWithSpecialCharset(text)));
    }

    internal static byte[] RunTransform(int mode,byte[] data)
    {
      return RunTransformRange(mode,data,0,data.Length);
    }

    /// <summary>
    /// Runs the codec in the opposite direction to RunTransformFull. The data is loaded with
    /// SetOutputBytesRange, Encode is called, and the result is read back with GetInputBytes. The
    /// mode value is passed as the progress state, and a codec failure yields EmptyBytes.
    /// </summary>
    internal static byte[] RunTransformRange(int mode,byte[] data,int offset,int count)
    {
      TextCodec2 codec=new TextCodec2(null,new object());
      codec.SetHandleProgress(false);
      codec.SetOutputBytesRange(data,offset,count);
      codec.SetProgressState(mode);
      try
      {
        codec.Encode();
      }
      catch(MimeCodecException)
      {
        return ProtocolConstants.EmptyBytes;
      }
      return codec.GetInputBytes();
    }

    public static string TransformUtf8Text(int mode,string text)
    {
      return DecodeDefault(RunTransformAll(mode,EncodeDefault(text)));
    }

    internal static string TransformLatin1Text(int mode,string text)
    {
      return DecodeTrimmedNull(RunTransformAll(mode,EncodeWithSpecialCharset(text)));
    }

    /// <summary>
    /// Same as TransformUtf8Text, but every "\r\n" is then removed, so a result spread over several
    /// lines comes back as one line.
    /// </summary>
    internal static string TransformAndStripBreaks(int mode,string text)
    {
      string decoded=DecodeDefault(RunTransformAll(mode,EncodeDefault(text)));
      return ItemCollector2.ReplaceText<string,string,string>(decoded,"\r\n","",857,785);
    }

    internal static string TransformAndStripBreaksAlt(int mode,string text)
    {
      string decoded=DecodeTrimmedNull(RunTransformAll(mode,EncodeWithSpecialCharset(text)));
      return ItemCollector2.ReplaceText<string,string,string>(decoded,"\r\n","",217,145);
    }

    internal static string TransformWithFlag(int mode,string text,bool mime)
    {
      return DecodeDefault(RunTransformWithFlag(mode,EncodeDefault(text),mime));
    }

    internal static string TransformWithFlagLatin1(int mode,string text,bool mime)
    {
      return DecodeTrimmedNull(RunTransformWithFlag(mode,EncodeWithSpecialCharset(text),mime));
    }

    internal static byte[] RunTransformAll(int mode,byte[] data)
    {
      return RunTransformFull(mode,data,0,data.Length,false);
    }

    internal static byte[] RunTransformWithFlag(int mode,byte[] data,bool mime)
    {
      return RunTransformFull(mode,data,0,data.Length,mime);
    }

    internal static byte[] RunTransformSegment(int mode,byte[] data,int offset,int count)
    {
      return RunTransformFull(mode,data,offset,count,false);
    }

    /// <summary>
    /// Common worker for the RunTransform* decode wrappers. The codec's encode hash flag is
    /// cleared, MIME mode is set from the argument and mode becomes the progress state before
    /// Decode runs. A MimeCodecException returns EmptyBytes.
    /// </summary>
    internal static byte[] RunTransformFull(int mode,byte[] data,int offset,int count,bool mime)
    {
      TextCodec2 codec=new TextCodec2(null,new object());
      codec.SetEncodeHashFlag(false);
      codec.SetMimeMode(mime);
      codec.SetInputBytesRange(data,offset,count);
      codec.SetProgressState(mode);
      try
      {
        codec.Decode();
      }
      catch(MimeCodecException)
      {
        return ProtocolConstants.EmptyBytes;
      }
      return codec.GetOutputBytes();
    }

    /// <summary>
    /// Reads count bytes starting at offset as an unsigned value. For the bytes 01 02, big-endian
    /// gives 0x0102 and little-endian gives 0x0201. No range check is made on data, and only counts
    /// up to 4 fit in the int result.
    /// </summary>
    internal static int ReadUnsignedInt(byte[] data,int offset,int count,bool littleEndian)
    {
      int value=0;
      if(littleEndian)
      {
        for(int i=0;i<count;i++)
        {
          value|=(data[offset++] & 255) << 8*i;
        }
      }
      else
      {
        while(count-- > 0)
        {
          value=value << 8 | data[offset++] & 255;
        }
      }
      return value;
    }

    internal static int ReadUnsignedIntBE(byte[] data,int offset,int count)
    {
      return ReadUnsignedInt(data,offset,count,false);
    }

    /// <summary>
    /// The same big-endian accumulation into a long. It holds up to 8 bytes before earlier bytes
    /// are shifted out.
    /// </summary>
    internal static long ReadLongBE(byte[] data,int offset,int count)
    {
      long value=0L;
      while(count-- > 0)
      {
        value=value << 8 | data[offset++] & 255;
      }
      return value;
    }

    /// <summary>
    /// Zero is accepted, and only a negative result reaches the default message. If parsing throws,
    /// the message is replaced with one carrying the exception text. Both failure paths throw
    /// MimeCodecException with code 202.
    /// </summary>
    internal static int ParsePositiveInt(string value)
    {
      string message=MessageFormatter.y<string,string,string>("Invalid argument: could not parse a positive integer value from \"",value,"\".",'6',26);
      try
      {
        int result=IntParser.A<string>(value,'Ό',947);
        if(result>=0)
        {
          return result;
        }
      }
      catch(System.Exception ex)
      {
        message=MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string,string>("Error parsing positive integer: ",MimeCodecException.GetExceptionText(ex),716,'˵');
      }
      throw new MimeCodecException(202,message);
    }

    /// <summary>
    /// The input is passed through NormalizeValue before parsing. Unlike ParseIntOrZero, a failure
    /// is raised as MimeCodecException 202 instead of being turned into 0.
    /// </summary>
    internal static int ParseIntFromField(string value)
    {
      try
      {
        return IntParser.A<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(value,831,'͝'),'ͤ',859);
      }
      catch(System.Exception ex)
      {
        string message=MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string,string>("Error parsing integer: ",MimeCodecException.GetExceptionText(ex),761,'ˀ');
        throw new MimeCodecException(202,message);
      }
    }

    /// <summary>
    /// Finds the smallest byte count that holds the value by checking its top byte and dropping it
    /// while it is zero, keeping at least one byte. It then writes the bytes lowest first. For
    /// example, 0x1234 gives 34 12, 0 gives a single 00, and any negative value keeps all 4 bytes.
    /// </summary>
    internal static byte[] IntToMinimalBytes(int value)
    {
      int length=4;
      uint mask=4278190080u;
      while(length>1 && ((long)mask & value)==0L)
      {
        length--;
        mask>>=8;
      }
      byte[] result=new byte[length];
      for(int i=0;i<length;i++)
      {
        result[i]=(byte)value;
        value>>=8;
      }
      return result;
    }

    /// <summary>
    /// The length is bounded by 4 through MinimumOf. The low bytes are written from the end
    /// backwards, so bytes above the length are dropped. For example, 0x010203 with length 2 gives
    /// 02 03.
    /// </summary>
    internal static byte[] IntToBytesBigEndian(int value,int length)
    {
      length=MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(length,4,426,'Ɩ');
      byte[] result=new byte[length];
      for(int i=0;i<length;i++)
      {
        result[length-i-1]=(byte)(value & 255);
        value>>=8;
      }
      return result;
    }

    /// <summary>
    /// count is bounded both by 4 and by the bytes left after offset, so reading near the end of
    /// the array returns a shorter value instead of throwing.
    /// </summary>
    internal static int ReadIntSlice(byte[] data,int offset,int count)
    {
      count=MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count,4,382,'ł');
      count=MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count,data.Length-offset,315,'ć');
      int value=0;
      for(int i=offset;i<offset+count;i++)
      {
        value=value << 8 | data[i] & 255;
      }
      return value;
    }

    /// <summary>
    /// Always gives two characters. Short hex text is padded with a leading "0", so 10 becomes "0"
    /// plus its single digit. Longer text keeps only its first two characters, so 0x1AB keeps "1A"
    /// and a negative int keeps the top byte of its eight-digit form. Any exception becomes
    /// MimeCodecException "Invalid argument."
    /// </summary>
    internal static string ToHexPair(int value)
    {
      try
      {
        string hex=MelmeTro.unauth_rst.NormalizeName<string>(FormatHex(value),297,383);
        if(ValueHelper.MeasureStringLength<string>(hex,344,333)>2)
        {
          return ByteConverter.Substring(hex,0,2);
        }
        if(ValueHelper.MeasureStringLength<string>(hex,379,366)<2)
        {
          return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string,string>("0",hex,84,'m');
        }
        return hex;
      }
      catch(System.Exception)
      {
        throw new MimeCodecException(202,"Invalid argument.");
      }
    }

    internal static string HexJoinSpaces(byte[] data)
    {
      return JoinHexBytes(data," ");
    }

    /// <summary>
    /// Each byte becomes a two-character pair, and the separator goes only between pairs, never
    /// after the last one. A null array gives "" and an empty array gives an empty string.
    /// </summary>
    internal static string JoinHexBytes(byte[] data,string separator)
    {
      if(data==null)
      {
        return "";
      }
      TextBuilder builder=new TextBuilder();
      for(int i=0;i<data.Length;i++)
      {
        builder.Append(ToHexPair(data[i]));
        if(i<data.Length-1)
        {
          builder.Append(separator);
        }
      }
      return ValueHelper2.ConvertToString<object>(builder,'í',206);
    }

    public static byte[] ExtractCertificate(byte[] data)
    {
      return ExtractPemBlock(data,"CERTIFICATE");
    }

    internal static byte[] WrapCertificatePem(byte[] data)
    {
      return WrapPemLabel(data,"CERTIFICATE");
    }

    internal static byte[] WrapPemLabel(byte[] data,string label)
    {
      return WrapPemWithLines(data,label,5);
    }

    internal static byte[] WrapPemWithLines(byte[] data,string label,int dashCount)
    {
      return WrapPemWithHeaders(data,label,dashCount,"");
    }

    /// <summary>
    /// Fills in the defaults of a 72-character line length while passing the caller's headers on.
    /// </summary>
    internal static byte[] WrapPemWithHeaders(byte[] data,string label,int dashCount,string headers)
    {
      return WrapPemBlock(data,label,dashCount,72,headers);
    }

    /// <summary>
    /// Builds the BEGIN line, the optional headers, the body and the END line. Null or empty data
    /// returns EmptyBytes with no markers at all. When dashCount is below 5, spaces fill the gap
    /// inside each dash run, so dashCount 3 gives "---  BEGIN X  ---". The label is passed through
    /// NormalizeName before use.
    /// </summary>
    internal static byte[] WrapPemBlock(byte[] data,string label,int dashCount,int lineLength,string headers)
    {
      if(data==null || data.Length==0)
      {
        return ProtocolConstants.EmptyBytes;
      }
      if(headers==null)
      {
        headers="";
      }
      else if(ValueHelper.MeasureStringLength<string>(headers,288,309)>0 && !AuthenticatedAesStream.CheckSuffix<string,string>(headers,"\r\n",672,671))
      {
        headers=MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string,string>(headers,"\r\n",170,'\u0093');
      }
      string dashes="";
      string spaces="";
      for(int i=0;i<dashCount;i++)
      {
        dashes=ColumnVisitor.ConcatToString<object,object>(dashes,'-',752,700);
      }
      for(int i=dashCount;i<5;i++)
      {
        spaces=ColumnVisitor.ConcatToString<object,object>(spaces,' ',88,20);
      }
      string[] beginParts=new string[]{dashes,spaces,"BEGIN ",MelmeTro.unauth_rst.NormalizeName<string>(label,171,253),spaces,dashes,"\r\n"};
      byte[] begin=EncodeAsciiOrLatin(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(beginParts,344,325));
      string[] endParts=new string[]{dashes,spaces,"END ",MelmeTro.unauth_rst.NormalizeName<string>(label,567,609),spaces,dashes,"\r\n"};
      byte[] end=EncodeAsciiOrLatin(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(endParts,1010,1007));
      // Input with a byte above 127 in its first 5000 bytes is run through the codec first, with
      // progress state 1 and the requested line length. Any other input is framed exactly as
      // given.
      if(ContainsNonAscii(data))
      {
        TextCodec2 codec=new TextCodec2(null,new object());
        codec.SetInputBytesRange(data,0,data.Length);
        codec.SetProgressState(1);
        codec.SetLineLengthValue(lineLength);
        codec.Decode();
        data=codec.GetOutputBytes();
      }
      // A CRLF is added only when the body does not already end with one, so the END marker always
      // starts a new line without leaving an empty line before it.
      byte[] lineEnd=ByteBuffer6.EndsWithBytes(data,ProtocolConstants.CrLfBytes)?ProtocolConstants.EmptyBytes:ProtocolConstants.CrLfBytes;
      return new ByteBuffer6().AppendBytes(begin).AppendString(headers).AppendBytes(data).AppendBytes(lineEnd).AppendBytes(end).ToArray();
    }

    /// <summary>
    /// Only the first 5000 bytes are checked, so a high byte further on is not seen. An empty array
    /// returns false.
    /// </summary>
    internal static bool ContainsNonAscii(byte[] data)
    {
      int limit=MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(5000,data.Length,64,'|');
      for(int i=0;i<limit;i++)
      {
        if(data[i]>127)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Finds the payload between "-----BEGIN label-----" and "-----END label-----" and decodes it.
    /// If the BEGIN marker is missing, the bytes are read as text in the default encoding and
    /// treated as a file path. If that file is accessible, its contents replace the data and the
    /// search runs again.
    /// </summary>
    internal static byte[] ExtractPemBlock(byte[] data,string label)
    {
      if(data==null || data.Length==0)
      {
        return ProtocolConstants.EmptyBytes;
      }
      byte[] begin=EncodeAsciiOrLatin(MessageFormatter.y<string,string,string>("-----BEGIN ",MelmeTro.unauth_rst.NormalizeName<string>(label,910,984),"-----",'ȗ',571));
      byte[] end=EncodeAsciiOrLatin(MessageFormatter.y<string,string,string>("-----END ",MelmeTro.unauth_rst.NormalizeName<string>(label,21,67),"-----",'F',106));
      ByteBuffer6 buffer=new ByteBuffer6();
      buffer.AssignAll(data);
      int start=buffer.FindFirst(begin);
      if(start==-1)
      {
        FileItem file=new FileItem(DecodeDefault(data));
        if(file.IsAccessible())
        {
          try
          {
            LockHandle reader=new LockHandle(file.GetPath());
            // The buffer is sized from file.Size and filled by repeated reads until a read returns
            // nothing, because a single read may return fewer bytes than requested.
            data=new byte[(int)file.Size];
            int read;
            int offset=0;
            while((read=reader.n(data,offset,data.Length-offset))>0)
            {
              offset+=read;
            }
            reader.Close();
            buffer.AssignAll(data);
          }
          catch(System.IO.IOException)
          {
            return ProtocolConstants.EmptyBytes;
          }
        }
        start=buffer.FindFirst(begin);
      }
      // Without a BEGIN marker the payload is taken from the start of the data. Without an END
      // marker after it, the payload runs to the end of the data. This means unframed base64 text
      // is still decoded.
      if(start>=0)
      {
        start+=begin.Length;
      }
      else
      {
        start=0;
      }
      int stop=buffer.FindInBuffer(end,start);
      if(stop<start)
      {
        stop=data.Length;
      }
      data=CopyRange(data,start,stop-start);
      // Only payloads that look like text, meaning no byte above 127 in the first 5000, are passed
      // to DecodeBase64Bytes. Binary payloads are returned as they are.
      if(!ContainsNonAscii(data))
      {
        data=DecodeBase64Bytes(data);
      }
      return data;
    }

    /// <summary>
    /// Compares the extracted certificate payloads, not the raw input. A framed copy and a copy
    /// without markers can therefore compare equal.
    /// </summary>
    internal static bool CertificatesEqual(byte[] first,byte[] second)
    {
      return ByteBuffer6.ContentEquals(ExtractCertificate(first),ExtractCertificate(second));
    }

    /// <summary>
    /// Two nulls count as equal, and a single null is never equal to anything. Otherwise the arrays
    /// must match in length and in every byte.
    /// </summary>
    internal static bool BytesEqual(byte[] first,byte[] second)
    {
      if(first==null && second==null)
      {
        return true;
      }
      if(first==null || second==null || first.Length!=second.Length)
      {
        return false;
      }
      for(int i=0;i<first.Length;i++)
      {
        if(first[i]!=second[i])
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Turns every CR, LF, CRLF or LFCR into one "\r\n". It replaces each run of spaces and tabs
    /// that follows ordinary text with a single space. For example, "a  \tb" becomes "a b". Spaces
    /// and tabs at the start, or right after a line break, are dropped, so "a\r\n  b" becomes
    /// "a\r\nb".
    /// </summary>
    internal static string CollapseWhitespace(string text)
    {
      TextBuilder builder=new TextBuilder();
      char previous='\0';
      for(int i=0;i<ValueHelper.MeasureStringLength<string>(text,35,54);i++)
      {
        char current=ColumnVisitor.ReadCharAt<string>(text,i,'ʿ','ː');
        switch(current)
        {
          case '\n':
            if(previous=='\r')
            {
              previous='\0';
              continue;
            }
            builder.Append("\r\n");
            break;
          case '\r':
            if(previous=='\n')
            {
              previous='\0';
              continue;
            }
            builder.Append("\r\n");
            break;
          case '\t':
          case ' ':
            if(previous!='\n' && previous!='\r' && previous!='\0')
            {
              builder.Append(' ');
            }
            // previous is reset so that further spaces in the same run add nothing. Only the first
            // whitespace after text produces a space.
            previous='\0';
            continue;
          default:
            builder.Append(current);
            break;
        }
        previous=current;
      }
      return builder.ToString();
    }

    /// <summary>
    /// Strips from both ends any character found in chars, leaving inner characters alone. For
    /// example, "--ab-" with {'-'} gives start 2 and end 3, and so "ab". Null or empty text gives
    /// "", and a null or empty set returns the text unchanged.
    /// </summary>
    public static string TrimAny(string text,char[] chars)
    {
      if(IsNullOrZeroLength(text))
      {
        return "";
      }
      if(chars==null || chars.Length==0)
      {
        return text;
      }
      // If every character is in the trim set, start stays 0 and end stays -1, so the result is
      // empty.
      int start=0;
      for(int i=0;i<ValueHelper.MeasureStringLength<string>(text,798,779);i++)
      {
        char current=ColumnVisitor.ReadCharAt<string>(text,i,'˺','ʕ');
        bool found=false;
        for(int j=0;j<chars.Length;j++)
        {
          if(current==chars[j])
          {
            found=true;
            break;
          }
        }
        if(!found)
        {
          start=i;
          break;
        }
      }
      int end=-1;
      for(int i=ValueHelper.MeasureStringLength<string>(text,242,231)-1;i>=0;i--)
      {
        char current=ColumnVisitor.ReadCharAt<string>(text,i,'ė','Ÿ');
        bool found=false;
        for(int j=0;j<chars.Length;j++)
        {
          if(current==chars[j])
          {
            found=true;
            break;
          }
        }
        if(!found)
        {
          end=i;
          break;
        }
      }
      return ByteConverter.Substring(text,start,end+1);
    }

    /// <summary>
    /// Adds the missing amount to reach the next multiple. For example, 10 with multiple 4 has
    /// remainder 2 and gives 12, while 12 stays 12. A multiple of 0 makes the % throw
    /// DivideByZeroException.
    /// </summary>
    public static int RoundUpToMultiple(int value,int multiple)
    {
      int remainder=value % multiple;
      return remainder==0?value:value+(multiple-remainder);
    }

    public static string JoinWithSeparator(string separator,string[] values)
    {
      return JoinRange(separator,values,0,values!=null?values.Length:0);
    }

    /// <summary>
    /// A null array gives "". count is bounded by the elements left after start, so asking for too
    /// many stops at the end of the array.
    /// </summary>
    public static string JoinRange(string separator,string[] values,int start,int count)
    {
      if(values==null)
      {
        return "";
      }
      count=MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count,values.Length-start,394,'ƶ');
      TextBuilder builder=new TextBuilder();
      // The loop runs from start up to start+count. The separator is skipped only before the
      // first element.
      int first=start;
      count+=start;
      for(;start<count;start++)
      {
        if(start!=first)
        {
          builder.Append(separator);
        }
        builder.Append(values[start]);
      }
      return ValueHelper2.ConvertToString<object>(builder,'ã',192);
    }

    /// <summary>
    /// Splits on any one character from separators, not on the whole separators string. Empty
    /// segments are kept only when keepEmpty is set. A trailing separator never adds a final empty
    /// segment, so "a,,b," with "," gives ["a","b"], or ["a","","b"] with keepEmpty. Null or empty
    /// text gives an empty array.
    /// </summary>
    public static string[] SplitString(string text,string separators,bool trim,bool keepEmpty)
    {
      if(text==null || ValueHelper.MeasureStringLength<string>(text,986,975)==0)
      {
        return new string[0];
      }
      char[] textChars=CharArrays.i<string>(text,'˨','ʅ');
      char[] separatorChars=CharArrays.i<string>(separators,'ǉ','Ƥ');
      ObjectStack2 parts=new ObjectStack2();
      int segmentStart=0;
      for(int i=0;i<textChars.Length;i++)
      {
        for(int j=0;j<separatorChars.Length;j++)
        {
          if(textChars[i]==separatorChars[j])
          {
            int from=segmentStart;
            int to=i;
            // With trim on, characters at either end of the segment for which
            // EcCurve.IsValidCharacter holds are stripped. The stripping stops when from meets to,
            // so a segment made only of such characters becomes empty.
            if(trim)
            {
              while(from<to && EcCurve.IsValidCharacter(textChars[from],420,'Ƕ'))
              {
                from++;
              }
              while(from<to && EcCurve.IsValidCharacter(textChars[to-1],896,'ϒ'))
              {
                to--;
              }
            }
            if(from!=to || keepEmpty)
            {
              EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList,object>(parts,ByteConverter.Substring(text,from,to),750,'˸');
            }
            segmentStart=i+1;
            break;
          }
        }
      }
      // The text after the last separator is handled here. It is trimmed with NormalizeValue
      // instead of the loop above, and it is only added when it is non-empty or keepEmpty is set.
      if(segmentStart<ValueHelper.MeasureStringLength<string>(text,232,253))
      {
        string tail=ByteConverter.SubstringFrom(text,segmentStart);
        if(trim)
        {
          tail=MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(tail,315,'ř');
        }
        if(ValueHelper.MeasureStringLength<string>(tail,115,102)>0 || keepEmpty)
        {
          parts.Add(tail);
        }
      }
      return (string[])parts.ToArray(typeof(string));
    }

    public static string[] SplitWithOptions(string text,string separators,bool trim)
    {
      return SplitString(text,separators,trim,false);
    }

    public static string[] SplitDefault(string text,string separators)
    {
      return SplitWithOptions(text,separators,false);
    }

    /// <summary>
    /// Returns the index of the first element that ValuesEqual matches with value, or -1 if there
    /// is none.
    /// </summary>
    public static int IndexOfObject(object[] items,object value)
    {
      for(int i=0;i<items.Length;i++)
      {
        if(MelmeTro.MIRORELDataCollection.ValuesEqual<object,object>(value,items[i],130,253))
        {
          return i;
        }
      }
      return -1;
    }

    public static bool ContainsObject(object[] items,object value)
    {
      return IndexOfObject(items,value)>=0;
    }

    public static bool ContainsInBoth(object[] first,object[] second,object value)
    {
      return ContainsObject(first,value) && ContainsObject(second,value);
    }

    /// <summary>
    /// Only the first character goes through NormalizeName, and the rest of the text is appended
    /// unchanged.
    /// </summary>
    public static string CapitalizeFirstLetter(string text)
    {
      string first=ByteConverter.Substring(text,0,1);
      return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string,string>(MelmeTro.unauth_rst.NormalizeName<string>(first,532,578),ByteConverter.SubstringFrom(text,1),866,'͛');
    }

    public static long ParseLong(string text)
    {
      return ParseLongWithBase(text,10);
    }

    /// <summary>
    /// Only radix 16 selects hexadecimal parsing. Every other radix, for example 8, falls back to
    /// NumberStyles.Integer and is read as decimal.
    /// </summary>
    public static long ParseLongWithBase(string text,int radix)
    {
      return MelmeTro.ApiOps.Delete.ParseLong<string>(text,radix==16?System.Globalization.NumberStyles.HexNumber:System.Globalization.NumberStyles.Integer,187,179);
    }

    /// <summary>
    /// The value is written as size big-endian bytes, transformed with mode 8, and the result is
    /// read back as text in the default encoding.
    /// </summary>
    internal static string LongToTextFixed(long value,int size)
    {
      byte[] bytes=ToBytesOfSize(value,size);
      return DecodeDefault(RunTransformAll(8,bytes));
    }

    internal static string LongToTextFlag(long value,int size,bool flag)
    {
      return DecodeDefault(TextCodec2.EncodeBase64Bytes(ToBytesOfSize(value,size),flag));
    }

    /// <summary>
    /// Every byte must be an ASCII hex digit in either case. An empty array therefore counts as
    /// hex.
    /// </summary>
    internal static bool IsHexBytes(byte[] data)
    {
      for(int i=0;i<data.Length;i++)
      {
        int value=data[i] & 255;
        bool isHex=(value>='a' && value<='f') || (value>='A' && value<='F') || (value>='0' && value<='9');
        if(!isHex)
        {
          return false;
        }
      }
      return true;
    }

    public static char CharAt(TextBuilder builder,int index)
    {
      return builder.GetCharAt(index);
    }

    /// <summary>
    /// end is an exclusive index, and it is turned into a length as end-start before calling
    /// SubstringBetween.
    /// </summary>
    public static string SubstringBuilder(TextBuilder builder,int start,int end)
    {
      return builder.SubstringBetween(start,end-start);
    }

    public static string SubstringToEnd(TextBuilder builder,int start)
    {
      return SubstringBuilder(builder,start,builder.Length);
    }

    public static string SubstringFrom(string text,int start)
    {
      return SyncStatusTable.SubstringFrom<string>(text,start,616,613);
    }

    public static string SubstringRange(string text,int start,int end)
    {
      return Annotation.SliceText<string>(text,start,end-start,58,'`');
    }

    public static bool EqualsIgnoreCase(string first,string second)
    {
      return CompareIgnoreCase(first,second)==0;
    }

    public static int IndexOfIgnoreCase(string text,string value)
    {
      return RowCursor.O<string,string>(text,value,534,561);
    }

    public static int CompareIgnoreCase(string first,string second)
    {
      return TableNameRewriter.CompareStrings<string,string>(first,second,System.StringComparison.OrdinalIgnoreCase,684,685);
    }

    /// <summary>
    /// Any failure, whether an unknown charset or a decoding error, is swallowed and returns "".
    /// DecodeRangeWithCharset behaves differently and wraps the failure in MimeCodecException.
    /// </summary>
    internal static string DecodeWithCharset(byte[] data,string charset)
    {
      try
      {
        System.Text.Encoding encoding=KeyStoreWrapper.GetEncoding<string>(ResolveEncodingName(charset),897,920);
        return EncodingHelper.s<System.Text.Encoding>(encoding,data,0,data.Length,511,456);
      }
      catch(System.Exception)
      {
        return "";
      }
    }

    /// <summary>
    /// A null or empty charset uses the default encoding. Any other name is mapped by
    /// ResolveEncodingName before the lookup.
    /// </summary>
    internal static string DecodeRangeWithCharset(byte[] data,int offset,int count,string charset)
    {
      try
      {
        if(charset==null || ValueHelper.MeasureStringLength<string>(charset,922,911)==0)
        {
          return DecodeRangeDefault(data,offset,count);
        }
        System.Text.Encoding encoding=KeyStoreWrapper.GetEncoding<string>(ResolveEncodingName(charset),592,585);
        return EncodingHelper.s<System.Text.Encoding>(encoding,data,offset,count,975,1016);
      }
      catch(System.Exception ex)
      {
        throw new MimeCodecException(ex);
      }
    }

    /// <summary>
    /// Maps charset aliases to names used for the encoding lookup. The converted copy is compared
    /// against lowercase aliases, for example "ujis" maps to "euc-jp" and "cp932" maps to
    /// "shift_jis". Null or empty names, and names matching no alias, are returned in their
    /// original form.
    /// </summary>
    internal static string ResolveEncodingName(string name)
    {
      if(IsNullOrZeroLength(name))
      {
        return name;
      }
      string lowered=MelmeTro.includes.infoModal_rst.GetPathPart<string>(name,333,378);
      if(MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"utf8",740,665))
      {
        return "UTF-8";
      }
      if(MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"euc",335,306) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"eucjp",626,527) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"eucjpms",227,158) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"eucjp-win",660,745) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"eucjis",570,583) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"euc_jp",396,497) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"eucjp-ms",865,796) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"euc-jp-ms",854,811) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"euc-jis-2004",874,791) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"euc-jp-open",479,418) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"ujis",207,178))
      {
        return "euc-jp";
      }
      if(MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"cp932",8,117) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"ms932",654,755) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"windows-31j",775,890) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"cswindows31j",472,421) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"sjis-win",841,820) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"shift_jis-2004",778,887) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"jis_c6220-1969-jp",802,863))
      {
        return "shift_jis";
      }
      if(MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"iso-2022-jp-1",795,870) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"iso-2022-jp-2",282,359) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"iso-2022-jp-ms",512,637) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"jis",228,153) || MelmeTro.unauth_rst.StringsEqual<string,string>(lowered,"jis-ms",533,616))
      {
        return "iso-2022-jp";
      }
      if(lowered.Equals("ansi_x3.110-1983") || lowered.Equals("iso-ir-99") || lowered.Equals("csa_t500-1983") || lowered.Equals("naplps") || lowered.Equals("csiso99naplps"))
      {
        return "us-ascii";
      }
      if(lowered.Equals("8bit"))
      {
        return "ISO-8859-1";
      }
      if(lowered.Equals("cp1252"))
      {
        return "windows-1252";
      }
      if(lowered.Equals("t.101-g2") || lowered.Equals("iso-ir-128"))
      {
        return "UTF-8";
      }
      return name;
    }

    internal static string DecodeWithCharsetStrict(byte[] data,string charset)
    {
      try
      {
        return DecodeRangeWithCharset(data,0,data.Length,charset);
      }
      catch(System.Exception ex)
      {
        throw new MimeCodecException(ex);
      }
    }

    internal static string DecodeDefault(byte[] data)
    {
      return DecodeRangeDefault(data,0,data.Length);
    }

    internal static System.Text.Encoding GetDefaultEncoding()
    {
      return CompressionStream2.ResolveEncoding('ƾ',511);
    }

    internal static string DecodeRangeDefault(byte[] data,int offset,int count)
    {
      return EncodingHelper.s<System.Text.Encoding>(GetDefaultEncoding(),data,offset,count,565,514);
    }

    internal static string DecodeAsciiText(byte[] data)
    {
      return DecodeAsciiRange(data,0,data.Length);
    }

    /// <summary>
    /// On WinCE the bytes are decoded as US-ASCII, and on every other platform as ISO-8859-1.
    /// </summary>
    internal static string DecodeAsciiRange(byte[] data,int offset,int count)
    {
      if(EvdeFen.Functions.STRTODATE.i<System.OperatingSystem>(AsymmetricKeyBase3.GetOperatingSystem('Ĉ',279),302,'Ł')==System.PlatformID.WinCE)
      {
        return DecodeRangeWithCharset(data,offset,count,"US-ASCII");
      }
      return DecodeRangeWithCharset(data,offset,count,"ISO-8859-1");
    }

    /// <summary>
    /// A single trailing zero byte is dropped before decoding, so a null-terminated buffer does not
    /// leave a '\0' at the end of the text.
    /// </summary>
    internal static string DecodeTrimmedNull(byte[] data)
    {
      if(data!=null && data.Length>0 && data[data.Length-1]==0)
      {
        return DecodeUnicodeRange(data,0,data.Length-1);
      }
      return DecodeUnicodeRange(data,0,data.Length);
    }

    internal static string DecodeUnicodeRange(byte[] data,int offset,int count)
    {
      return EncodingHelper.s<System.Text.Encoding>(CryptoHelper2.SelectEncoding('Ű','ĉ'),data,offset,count,889,846);
    }

    /// <summary>
    /// A null or empty charset uses the default encoding. Any failure, including an unknown
    /// charset, is rethrown as MimeCodecException.
    /// </summary>
    internal static byte[] EncodeWithCharset(string text,string charset)
    {
      try
      {
        if(charset==null || ValueHelper.MeasureStringLength<string>(charset,539,526)==0)
        {
          return EncodeDefault(text);
        }
        return MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string,System.Text.Encoding>(KeyStoreWrapper.GetEncoding<string>(ResolveEncodingName(charset),624,617),text,11,3);
      }
      catch(System.Exception ex)
      {
        throw new MimeCodecException(ex);
      }
    }

    internal static byte[] EncodeDefault(string text)
    {
      return MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string,System.Text.Encoding>(GetDefaultEncoding(),text,410,402);
    }

    /// <summary>
    /// Makes the same platform choice as DecodeAsciiRange, so marker bytes built here match the
    /// text read back there.
    /// </summary>
    internal static byte[] EncodeAsciiOrLatin(string text)
    {
      if(EvdeFen.Functions.STRTODATE.i<System.OperatingSystem>(AsymmetricKeyBase3.GetOperatingSystem('˥',762),59,'T')==System.PlatformID.WinCE)
      {
        return EncodeWithCharset(text,"US-ASCII");
      }
      return EncodeWithCharset(text,"ISO-8859-1");
    }

    internal static byte[] EncodeWithSpecialCharset(string text)
    {
      return MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string,System.Text.Encoding>(CryptoHelper2.SelectEncoding('Ď','ŷ'),text,523,515);
    }

    internal static string FormatHex(int value)
    {
      return MelmeTro.MIRORELData.FormatNumber<string>(ref value,"X",'Ș',596);
    }

    internal static long ParseHexLong(string text)
    {
      return CacheChecker.CacheRecord.ParseInteger<string>(text,System.Globalization.NumberStyles.HexNumber,'̟',877);
    }

    internal static long ParseHexLongAlt(string text)
    {
      return MelmeTro.ApiOps.Delete.ParseLong<string>(text,System.Globalization.NumberStyles.HexNumber,742,750);
    }

    /// <summary>
    /// Appends one '\0' before converting, so the array is one character longer than the text.
    /// </summary>
    internal static char[] ToCharArrayNullTerminated(string text)
    {
      return CharArrays.i<string>(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string,string>(text,"\0",411,'Ƣ'),'ʾ','˓');
    }

    /// <summary>
    /// Reads two big-endian bytes and truncates the result to short, so 0xFF 0xFF gives -1.
    /// </summary>
    public static short ReadInt16(byte[] data,int offset)
    {
      return (short)ReadBigEndianValue(data,offset,2);
    }

    public static short ReadInt16Start(byte[] data)
    {
      return ReadInt16(data,0);
    }

    public static int ReadInt32(byte[] data,int offset)
    {
      return (int)ReadBigEndianValue(data,offset,4);
    }

    public static int ReadInt32Start(byte[] data)
    {
      return ReadInt32(data,0);
    }

    public static long ReadInt64(byte[] data,int offset)
    {
      return ReadBigEndianValue(data,offset,8);
    }

    public static long ReadInt64Start(byte[] data)
    {
      return ReadInt64(data,0);
    }

    /// <summary>
    /// Reads at most count bytes in big-endian order and stops at the end of the array. For
    /// example, {01,02} read with count 4 gives 0x0102, not 0x01020000.
    /// </summary>
    public static long ReadBigEndianValue(byte[] data,int offset,int count)
    {
      long value=0L;
      while(count>0 && offset<data.Length)
      {
        value=value << 8 | data[offset++] & 255;
        count--;
      }
      return value;
    }

    /// <summary>
    /// Combines bytes starting from the last one in the window, which makes it a little-endian
    /// read. For example, the bytes 01 02 give 0x0201. If offset+count passes the end of the array,
    /// the loop never runs and the result is 0.
    /// </summary>
    public static long ReadLastBytesValue(byte[] data,int offset,int count)
    {
      long value=0L;
      while(count>0 && offset+count<=data.Length)
      {
        value=value << 8 | data[offset+count-1] & 255;
        count--;
      }
      return value;
    }

    public static byte[] ToBytes16(short value)
    {
      return ToBytesOfSize(value,2);
    }

    public static byte[] ToBytes32(int value)
    {
      return ToBytesOfSize(value,4);
    }

    public static byte[] ToBytes64(long value)
    {
      return ToBytesOfSize(value,8);
    }

    /// <summary>
    /// A new array of size bytes is filled big-endian. Any bytes of the value above size are
    /// dropped.
    /// </summary>
    public static byte[] ToBytesOfSize(long value,int size)
    {
      byte[] result=new byte[size];
      WriteBigEndian(value,result,0,size);
      return result;
    }

    public static byte[] ToBytesOfSizeLE(long value,int size)
    {
      byte[] result=new byte[size];
      WriteLittleEndian(value,result,0,size);
      return result;
    }

    public static void WriteInt16(short value,byte[] buffer,int offset)
    {
      WriteBigEndian((long)value,buffer,offset,2);
    }

    public static void WriteInt32(int value,byte[] buffer,int offset)
    {
      WriteBigEndian((long)value,buffer,offset,4);
    }

    public static void WriteInt64(long value,byte[] buffer,int offset)
    {
      WriteBigEndian(value,buffer,offset,8);
    }

    /// <summary>
    /// Fills the window from its last byte backwards. For example, 0x0102 with count 2 gives 01 02,
    /// while the little-endian writer below gives 02 01.
    /// </summary>
    public static void WriteBigEndian(long value,byte[] buffer,int offset,int count)
    {
      for(int i=offset+count-1;i>=offset;i--)
      {
        buffer[i]=(byte)(value & 255L);
        value>>=8;
      }
    }

    public static void WriteLittleEndian(long value,byte[] buffer,int offset,int count)
    {
      int end=offset+count;
      for(int i=offset;i<end;i++)
      {
        buffer[i]=(byte)(value & 255L);
        value>>=8;
      }
    }

    /// <summary>
    /// The separator follows every element except the last, which gives the same output as
    /// JoinWithSeparator.
    /// </summary>
    public static string JoinWithLastSeparator(string[] values,string separator)
    {
      TextBuilder builder=new TextBuilder();
      for(int i=0;i<values.Length;i++)
      {
        builder.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string,string>(values[i],i<values.Length-1?separator:"",1015,'ώ'));
      }
      return ValueHelper2.ConvertToString<object>(builder,'˸',731);
    }

    public static bool IsNullOrZeroLength(string value)
    {
      return value==null || ValueHelper.MeasureStringLength<string>(value,405,384)<=0;
    }

    public static string GetTaskListText()
    {
      return MelmeTro.SchedulerOps.ListTasks.CreateGuid(87,76).ToString();
    }

    /// <summary>
    /// new Guid(byte[]) needs exactly 16 bytes and throws ArgumentException for any other length.
    /// Only null or empty input returns "".
    /// </summary>
    public static string GuidStringFromBytes(byte[] data)
    {
      if(data!=null && data.Length>0)
      {
        return new System.Guid(data).ToString();
      }
      return "";
    }

    /// <summary>
    /// Empty text gives EmptyBytes. Text that new Guid cannot parse throws FormatException.
    /// </summary>
    public static byte[] GuidBytesFromString(string text)
    {
      if(IsNullOrZeroLength(text))
      {
        return ProtocolConstants.EmptyBytes;
      }
      System.Guid guid=new System.Guid(text);
      return (byte[])GuidFormatter.E(ref guid,'Ͽ',903);
    }

    /// <summary>
    /// Neither argument may be null. The result holds first followed by second in a new array.
    /// </summary>
    public static byte[] ConcatBytes(byte[] first,byte[] second)
    {
      byte[] result=new byte[first.Length+second.Length];
      ArrayCopyHelper.F(first,0,result,0,first.Length);
      ArrayCopyHelper.F(second,0,result,first.Length,second.Length);
      return result;
    }

    public static string ReplaceDelimited(string text,string name,string delimiter,string replacement)
    {
      return ItemCollector2.ReplaceText<string,string,string>(text,MessageFormatter.y<string,string,string>(delimiter,name,delimiter,'Φ',906),replacement,425,481);
    }

    public PemEncodingHelper()
    {
    }

    /// <summary>
    /// The CERTIFICATE markers and the charset list are set here. The list order ISO-2022-JP,
    /// UTF-8, SHIFT_JIS, EUC-JP is the order in which DetectCharsetName tries them.
    /// </summary>
    static PemEncodingHelper()
    {
      CertificateBeginMarker=EncodeAsciiOrLatin("-----BEGIN CERTIFICATE-----");
      CertificateEndMarker=EncodeAsciiOrLatin("-----END CERTIFICATE-----");
      SupportedEncodingNames=new string[4];
      SupportedEncodingNames[0]="ISO-2022-JP";
      SupportedEncodingNames[1]="UTF-8";
      SupportedEncodingNames[2]="SHIFT_JIS";
      SupportedEncodingNames[3]="EUC-JP";
    }
  }
}

/*
 * Parses one proxy server entry into scheme, host and port. The scheme defaults to http, and port
 * stays 0 when it is absent or not a number.
 */
namespace Asn1Codec {
    internal sealed class ProxyEntry
    {
        internal string scheme;
        internal string host;
        internal int port;
        internal ProxyEntry(string value) {
            // An i of -1 selects the default scheme; otherwise the text before i, lower-cased,
            // becomes the scheme.
            int i = EntryAttributes.T<string>(value,'=',291,'ĺ');
            scheme = (i == -1) ? "http" : FileServer.ToLowerText<string>(ZipEntry.ExtractSubstring<string>(value,0,i,130,'¾'),921,'Ε');
            // The host starts just after i, which is position 0 when i was -1, and the ':' search
            // starts there as well.
            int startIndex = BlockCipherTransform.IndexOfChar<string>(value,':',++i,1,'&');
            if(startIndex == -1){
                host = PaddedBlock.SliceFrom<string>(value,i,'\u0011',74);
                // With no port part, port keeps its default of 0.
                return;
            }
            host = ZipEntry.ExtractSubstring<string>(value,i,startIndex - i,237,'Ñ');
            try
            {
                // Any parse failure is swallowed, so port stays 0.
                port = int.Parse(value.Substring(++startIndex));
            }
            catch
            {
            }
        }
    }
}

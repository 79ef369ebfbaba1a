using AnnotationSource = Asn1Codec.FeedElement;
using KeyedHashBase = Asn1Codec.HmacBase;
namespace Ciphers {
    using System;
    
    internal sealed partial class SequenceEncoder2 : Asn1Element {
        internal NameHolder Header = new NameHolder();
        
        internal TaggedEmpty Body = new TaggedEmpty();
        
        public SequenceEncoder2() {
            this.Tag = 48;
        }
        
        public override void Encode(BerStream output) {
            BerStream content = new BerStream();
            this.Header.Encode(content);
            this.Body.Encode(content);
            content.SetTag(this.Tag);
            output.WriteSegment(content.BuildEncoded());
        }
        
        protected internal override int ReadValue(byte[] data, int offset) {
            offset = this.Header.ReadElement(data, offset);
            if ((this.Header.IsDone == false)) {
                return offset;
            }
            offset = this.Body.ReadElement(data, offset);
            if ((this.Body.IsDone == false)) {
                return offset;
            }
            offset = this.SkipEndMarker(data, offset);
            return offset;
        }
        
        
        static internal byte[] GetRawCertData<T0>(T0 certificate, short key1, short key2) where T0 : System.Security.Cryptography.X509Certificates.X509Certificate {
            return certificate.GetRawCertData();
        }
        
        
        
        internal sealed class EncodingState {
            internal string Label;
            
            internal int Tag;
            
            internal int Index;
            
            internal int Count;
            
            internal KeyedHashBase Owner;
            
            internal byte[] Data;
            
            internal System.Security.Cryptography.SymmetricAlgorithm Algorithm;
            
            internal System.Security.Cryptography.ICryptoTransform Transform;
            
            internal byte[] Key;
        }
    }
    
    internal sealed class Rc2KeySizeEncoder : Asn1Element {
        public const int ErrorCode = 223;
        
        internal Asn1IntegerElement KeyState = new Asn1IntegerElement();
        
        internal NumericTextSegment Sequence = new NumericTextSegment();
        
        public Rc2KeySizeEncoder() {
            this.Tag = 48;
        }
        
        public void SetKeySize(int keySize) {
            switch (keySize) {
                case 40:
                    this.KeyState.IntValue = 160;
                    break;
                case 64:
                    this.KeyState.IntValue = 120;
                    break;
                case 128:
                    this.KeyState.IntValue = 58;
                    break;
                default:
                    throw new CodecException(223, "Unsupported key size for RC2.");
            }
        }
        
        public int GetKeySize() {
            switch (this.KeyState.IntValue) {
                case 160:
                    return 40;
                case 120:
                    return 64;
                case 58:
                    return 128;
                default:
                    throw new CodecException(223, "Unsupported key size for RC2.");
            }
        }
        
        public override void Encode(BerStream output) {
            BerStream content = new BerStream();
            this.KeyState.Encode(content);
            this.Sequence.Encode(content);
            content.SetTag(this.Tag);
            output.WriteSegment(content.BuildEncoded());
        }
        
        protected internal override int ReadValue(byte[] data, int offset) {
            offset = this.KeyState.ReadElement(data, offset);
            if ((this.KeyState.IsDone == false)) {
                return offset;
            }
            offset = this.Sequence.ReadElement(data, offset);
            if ((this.Sequence.IsDone == false)) {
                return offset;
            }
            offset = this.SkipEndMarker(data, offset);
            return offset;
        }
    }
    
    internal class PssSignatureEncoder : Asn1Element {
        internal Asn1ObjectIdElement Core = new Asn1ObjectIdElement();
        
        public Asn1Element Inner = new Asn1Element();
        
        private bool paddingValidated = false;
        
        public PssSignatureEncoder() {
            this.Tag = 48;
            this.Inner.SetValidateTag(false);
            this.Inner.SetBer(true);
        }
        
        public override void Encode(BerStream output) {
            BerStream content = new BerStream();
            this.Core.Encode(content);
            if ((this.Inner.GetBer() == true)) {
                this.Inner.Encode(content);
            }
            content.SetTag(this.Tag);
            output.WriteSegment(content.BuildEncoded());
        }
        
        protected internal override int ReadValue(byte[] data, int offset) {
            offset = this.Core.ReadElement(data, offset);
            if (((this.Core.IsDone && (((this.IsEndMarked == false) 
                                || ((offset + 1) < data.Length)))) == false)) {
                return offset;
            }
            if ((this.paddingValidated == false)) {
                this.ValidatePadding((this.Core.HeaderLength + this.Core.Length), data, offset);
            }
            if ((this.Inner.GetBer() == true)) {
                if ((ObjectStack.AreStringsEqual(this.Core.OidText, "1.2.840.113549.1.1.10", 760, 646) == true)) {
                    this.Inner = new OaepParameters();
                }
                offset = this.Inner.ReadElement(data, offset);
                if ((this.Inner.IsDone == false)) {
                    return offset;
                }
                this.Inner.CaptureTag();
            }
            offset = this.SkipEndMarker(data, offset);
            return offset;
        }
        
        protected internal void ValidatePadding(int length, byte[] data, int offset) {
            if ((this.IsEndMarked == true)) {
                if (((this.ReadUnsignedByte(data, offset) == 0) 
                            && (this.ReadUnsignedByte(data, (offset + 1)) == 0))) {
                    this.Inner.SetBer(false);
                }
            }
            else {
                if ((length >= this.Length)) {
                    this.Inner.SetBer(false);
                }
            }
            this.paddingValidated = true;
        }
        
        static internal char ToPaddingChar(int value, char key1, int key2) {
            return System.Convert.ToChar(value);
        }
    }
    
    internal sealed class CommandParameterAccessor : PssSignatureEncoder {
        public CommandParameterAccessor() {
        }
        
        static internal System.Data.Common.DbParameterCollection GetParameters<T0>(T0 command, short key1, int key2) where T0 : System.Data.Common.DbCommand {
            return command.Parameters;
        }
        
        static internal bool TryParseShort<T0>(T0 text, ref short result, short key1, int key2) where T0 : class {
            return short.TryParse(((string)((object)text)), out result);
        }
    }
    
    internal sealed partial class TextUtilities : PssSignatureEncoder {
        public TextUtilities() {
        }
        
        
        static internal int AbsoluteValue(int value, int key1, short key2) {
            return System.Math.Abs(value);
        }
        
        static internal System.Globalization.CompareInfo GetCompareInfo<T0>(T0 culture, int key1, int key2) where T0 : System.Globalization.CultureInfo {
            return culture.CompareInfo;
        }
        
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct EndpointPair {
            internal AnnotationSource First;
            
            internal AnnotationSource Second;
            
            internal string Label;
            
            internal ArgumentTable Source;
            
            internal XmlNamespaceDeclaration Target;
        }
    }
    
    internal sealed partial class UriPortEncoder : NumericTextSegment {
        
        public UriPortEncoder() {
        }
        
        
        static internal bool IsNotANumber(double value, char key1, int key2) {
            return double.IsNaN(value);
        }
        
        internal sealed class CipherState {
            internal byte[] InitVector;
            
            internal byte[] TagBytes;
            
            internal int Flags;
            
            internal byte[] Key;
        }
    }
    
    internal sealed class CertificateExtensionEncoder : Asn1IntegerElement {
        public CertificateExtensionEncoder() {
        }
        
        internal sealed class ExtensionValue {
            internal byte[] Data;
        }
        
        internal sealed class CertificateInfo {
            internal ObjectList Oid;
            
            internal string Name;
            
            internal string Value;
            
            internal int Version;
            
            internal long NotBefore;
            
            internal long NotAfter;
            
            internal ILogSink PublicKey;
            
            internal bool HasSignature;
        }
    }
    
    internal sealed class CertificateEncoder : Asn1Element {
        internal CertificateExtensionEncoder ExtensionEncoder = new CertificateExtensionEncoder();
        
        internal SequenceEncoder2 SubjectEncoder = new SequenceEncoder2();
        
        internal CommandParameterAccessor ParameterEncoder = new CommandParameterAccessor();
        
        internal UriPortEncoder PublicKeyEncoder = new UriPortEncoder();
        
        public CertificateEncoder() {
            this.Tag = 48;
        }
        
        public override void Encode(BerStream output) {
            BerStream content = new BerStream();
            this.ExtensionEncoder.Encode(content);
            this.SubjectEncoder.Encode(content);
            this.ParameterEncoder.Encode(content);
            this.PublicKeyEncoder.Encode(content);
            content.SetTag(this.Tag);
            output.WriteSegment(content.BuildEncoded());
        }
        
        protected internal override int ReadValue(byte[] data, int offset) {
            offset = this.ExtensionEncoder.ReadElement(data, offset);
            if ((this.ExtensionEncoder.IsDone == false)) {
                return offset;
            }
            offset = this.SubjectEncoder.ReadElement(data, offset);
            if ((this.SubjectEncoder.IsDone == false)) {
                return offset;
            }
            offset = this.ParameterEncoder.ReadElement(data, offset);
            if ((this.ParameterEncoder.IsDone == false)) {
                return offset;
            }
            offset = this.PublicKeyEncoder.ReadElement(data, offset);
            if ((this.PublicKeyEncoder.IsDone == false)) {
                return offset;
            }
            offset = this.SkipEndMarker(data, offset);
            return offset;
        }
    }
    
    internal sealed class TimeZoneOffsetReader : Asn1ObjectIdElement {
        
        public TimeZoneOffsetReader() {
        }
        
        static internal System.TimeSpan GetOffsetForTime<T0>(T0 zone, System.DateTime time, char key1, int key2) where T0 : System.TimeZone {
            return zone.GetUtcOffset(time);
        }
    }
    
    internal sealed partial class RdnSequenceEncoder : SegmentGroup {
        public RdnSequenceEncoder() {
            this.Tag = 49;
        }
        
        public override void Encode(BerStream output) {
            BerStream content = new BerStream();
            for (int index = 0; index < this.Children.GetCount(); index++) {
                if ((this.Children.Get(index) is CertificateEncoder) == false) {
                    throw new CodecException(222, "Type validation error in RDNSequence.");
                }
                ((CertificateEncoder)(this.Children.Get(index))).Encode(content);
            }
            content.SetTag(this.Tag);
            output.WriteSegment(content.BuildEncoded());
        }
        
        protected internal override Asn1Element CreateItem() {
            object item = new CertificateEncoder();
            return (item as Asn1Element);
        }
        
        static internal string GetTempIdentifier(short selector, char key) {
            switch ((selector ^ key) - 33) {
                case 0:
                    return System.Environment.MachineName;
                case 1:
                    return System.Net.Dns.GetHostName();
                case 2:
                    return System.IO.Path.GetTempFileName();
                default:
                    return null;
            }
        }
        
        
        internal sealed class UintBuffer {
            internal uint[] Words;
        }
    }
}

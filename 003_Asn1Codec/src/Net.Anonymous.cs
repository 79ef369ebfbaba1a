using System.Text;
using System.Security.Principal;


namespace Asn1Codec
{
  /// <summary>
  /// Public EC key holder that keeps the point and curve name together for encoding.
  /// </summary>
  internal sealed class PublicKeyContainer : IModelSource, KeyData2, IKeyProvider, IResolver
  {
		private EcDomainParameters domainParameters;
		private EncodedValue.PointData keyData = new EncodedValue.PointData();

		public PublicKeyContainer(EcPoint point, EcDomainParameters parameters, string curveName) {
			keyData.Point = point;
			domainParameters = parameters;
			keyData.CurveName = curveName;
		}

		public EcPoint GetW() {
			return keyData.Point;
		}

		public string GetKeyAlgorithmName() {
			return "IdEcPublicKey";
		}

		public string GetDefaultLabel() {
			return "";
		}

		public byte[] EncodeKey() {
			// The point's X and Y bytes are encoded to the curve's key size and labelled with the
			// curve name.
			int keySize = MatchAt.GetKeySize(keyData.CurveName);
			byte[] encodedPoint = MatchAt.EncodePoint(keyData.Point.GetX().ToByteArray(), keyData.Point.GetY().ToByteArray(), keySize);
			AttributeCodec codec = new AttributeCodec();
			codec.Label = keyData.CurveName;
			codec.Payload = encodedPoint;
			return (byte[])codec.GetBytes();
		}

		public EcDomainParameters GetDomainParameters() {
			return domainParameters;
		}
	}
}

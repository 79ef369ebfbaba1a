using System.Text;
using System.Security.Principal;


namespace Asn1Codec
{
  internal sealed class PublicKeyExporter : IRequestSource, KeyInfo, IKeyProvider, IResolver
  {
    protected internal BigNumber2 Key = null;

		private ReferentialAssociation.DeleteRule rule = new ReferentialAssociation.DeleteRule();

    /// <summary>
    /// The domain parameters and the curve name are stored in the rule's constraint and action
    /// fields.
    /// </summary>
    public PublicKeyExporter(BigNumber2 key, EcDomainParameters parameters, string curveName)
    {
      Key = key;
			rule.constraint = parameters;
			rule.action = curveName;
		}

    public BigNumber2 GetS() {
			return Key;
		}

		public string GetAlgorithmName() {
			return "IdEcPublicKey";
		}

		public string GetEmptyLabel() {
			return "";
		}

    /// <summary>
    /// Encodes the raw scalar bytes with the curve name as the label.
    /// </summary>
    public byte[] EncodeKey()
    {
      byte[] keyBytes = Key.ToByteArray();
      EncodedStringSequence sequence = new EncodedStringSequence();
      sequence.Label = rule.action;
      sequence.EncodedBytes = keyBytes;
      return (byte[])sequence.GetBytes();
    }

		public EcDomainParameters GetDomainParameters() {
			return rule.constraint;
		}

		internal static int CountEntries<T0>(T0 table, char key, char salt) where T0 : System.Collections.Hashtable {
			return table.Count;
		}
	}
}

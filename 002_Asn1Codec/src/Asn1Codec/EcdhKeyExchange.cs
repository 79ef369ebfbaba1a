/*
 * Performs an elliptic-curve key agreement by holding two parameter sets: the local key, generated
 * or supplied, and the peer's curve and point. A caller sets the curve first with SetCurveId or
 * SetCurveByIndex, which creates the peer parameters. It then generates or supplies the local key,
 * loads the peer point, and reads the shared secret. Two static tables translate curve ids between
 * the internal numbering and the numbering named TLS.
 */
namespace Asn1Codec
  {
  internal sealed partial class EcdhKeyExchange : KeyAgreement
    {
    public override byte[] GetPublicValueBytes()
    {
      // Emits the local key's public value from its PointY and PrivateScalar fields, the same two
      // slots that SetPublicPoint fills on the peer side.
      return (byte[])CryptoEngine.S(false, this.privateKey.PointY, this.privateKey.PrivateScalar);
    }

    public override byte[] GetPublicValuePadded()
    {
      return (byte[])this.GetPublicValueBytes();
    }

    public override void SetPrimaryValue(BigNumber context)
    {
    }

    public override void SetSecondaryValue(BigNumber context)
    {
    }

    public override void ComputeSharedSecret()
    {
    }

    /// <summary>
    /// The secret argument is ignored; a fresh key pair is drawn for the peer's curve.
    /// </summary>
    public override void GenerateRandomExponent(int secret)
    {
      this.GetRequestedBits();
    }

    public override byte[] GetSharedSecretBytes()
    {
      // Both checks need peerKey to exist already, so SetCurveId must have run first.
      if (this.privateKey == null)
      {
        throw new System.Security.Cryptography.CryptographicException("Private key is missing. Should not happen.");
      }
      if (this.privateKey.CurveType != this.peerKey.CurveType)
      {
        throw new System.Security.Cryptography.CryptographicException("Not on the same curve. Should not happen.");
      }
      return (byte[])CryptoEngine.Q(this.privateKey.PointX, this.peerKey, false);
    }

    public override byte[] GetSharedSecretTrimmed()
    {
      return this.GetSharedSecretBytes() as byte[];
    }

    public void GetRequestedBits()
    {
      // The engine is bound to the peer's curve before pL produces the key pair, so the local key
      // always matches the curve chosen earlier; a null peerKey fails here.
      object obj = CryptoHelper.CreateAsymmetricAlgorithm("ecdh");
      (obj as CryptoEngine).r(false);
      (obj as CryptoEngine).nw(this.peerKey.CurveType);
      this.privateKey = (obj as CryptoEngine).pL(true);
    }

    public void SetPrivateKey(EccParameters pb)
    {
      this.privateKey = pb;
    }

    public override void SetPeerPublicBytes(byte[] point)
    {
      // Drops one leading byte and splits the rest into two equal halves, so a 65-byte point gives
      // two 32-byte arrays.
      int num = (point.Length - 1) / 2;
      byte[] a = new byte[num];
      byte[] b = new byte[num];
      CryptoEngine.i(point, ref a, ref b);
      this.SetPublicPoint(a, b);
    }

    public void SetPublicPoint(byte[] x, byte[] y)
    {
      // x goes into PointY and y into PrivateScalar, the slots that GetPublicValueBytes reads on
      // the local key.
      this.peerKey.PointY = x;
      this.peerKey.PrivateScalar = y;
      // KeyBits takes the coordinate's byte length, so a 32-byte x gives 32, and a null x gives 0.
      this.KeyBits = ((x == null) ? 0 : x.Length);
    }

    public void SetCurveId(int dwFlags)
    {
      if (this.peerKey == null)
      {
        this.peerKey = new EccParameters();
      }
      this.peerKey.CurveType = dwFlags;
    }

    public void SetCurveByIndex(int id, bool bThis)
    {
      int ecc_curve = EcdhKeyExchange.ToTlsCurveId(id);
      this.SetCurveId(ecc_curve);
      if (bThis)
      {
        // RequestedBits keeps the original internal index, not the translated id.
        this.RequestedBits = id;
      }
    }

    public int GetCurveIndex()
    {
      return EcdhKeyExchange.ToInternalCurveId(this.peerKey.CurveType);
    }

    public static int ToInternalCurveId(int chEk)
    {
      // Inverse of ToTlsCurveId for most entries: for example, 23 maps to 0 and 0 maps back to 23.
      // Both 65281 and 65282 map to 80, but 80 maps back only to 65281.
      switch (chEk)
      {
        case 0:
          return 23;
        case 1:
          return 24;
        case 2:
          return 25;
        case 7:
          return 15;
        case 8:
          return 16;
        case 9:
          return 17;
        case 10:
          return 18;
        case 11:
          return 19;
        case 12:
          return 20;
        case 13:
          return 21;
        case 14:
          return 22;
        case 19:
          return 1;
        case 20:
          return 2;
        case 21:
          return 3;
        case 22:
          return 4;
        case 23:
          return 5;
        case 24:
          return 6;
        case 25:
          return 7;
        case 26:
          return 8;
        case 27:
          return 9;
        case 28:
          return 10;
        case 29:
          return 11;
        case 30:
          return 12;
        case 31:
          return 13;
        case 32:
          return 14;
        case 80:
          return 65281;
      }
      throw new OpmlException("Unknown ECC curve id.");
    }

    public static int ToTlsCurveId(int chKN)
    {
      switch (chKN)
      {
        case 1:
          return 19;
        case 2:
          return 20;
        case 3:
          return 21;
        case 4:
          return 22;
        case 5:
          return 23;
        case 6:
          return 24;
        case 7:
          return 25;
        case 8:
          return 26;
        case 9:
          return 27;
        case 10:
          return 28;
        case 11:
          return 29;
        case 12:
          return 30;
        case 13:
          return 31;
        case 14:
          return 32;
        case 15:
          return 7;
        case 16:
          return 8;
        case 17:
          return 9;
        case 18:
          return 10;
        case 19:
          return 11;
        case 20:
          return 12;
        case 21:
          return 13;
        case 22:
          return 14;
        case 23:
          return 0;
        case 24:
          return 1;
        case 25:
          return 2;
        case 65281:
        case 65282:
          return 80;
      }
      throw new OpmlException("Unknown TLS ECC curve id.");
    }

    /// <summary>
    /// Set by GetRequestedBits or SetPrivateKey.
    /// </summary>
    private EccParameters privateKey = null;

    /// <summary>
    /// Created only by SetCurveId, so every method that reads it depends on that call happening
    /// first.
    /// </summary>
    private EccParameters peerKey = null;
  }
}

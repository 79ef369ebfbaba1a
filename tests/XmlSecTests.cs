using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The XML writers of Asn1Codec on XmlParser: canonicalization (XmlTransform over the transform pipe
  /// and XmlPrettyWriter).
  /// </summary>
  public class XmlSecTests
  {
    [Fact]
    public void TransformWritesCanonicalXml()
    {
      var t = new Asn1Codec.XmlTransform(null, new object());
      var output = new Asn1Codec.ByteBuffer3();
      t.RunTransform("<?xml version=\"1.0\"?>\n<a  z='2' b=\"1\"><!-- c --><c/>x &amp; y</a>", "C14N", "", "", output);
      Assert.Equal("<a b=\"1\" z=\"2\"><c></c>x &amp; y</a>", output.o());
    }
  }
}

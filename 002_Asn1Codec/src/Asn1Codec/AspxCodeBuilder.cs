namespace Asn1Codec
{
    /// <summary>The code generator of ASPX pages, after its twin in 005.</summary>
    internal sealed partial class AspxCodeBuilder : CodeBuilder
    {
        public override string GetLanguageName()
        {
            return "ASPX Code Builder";
        }
    }

    /// <summary>The code generator of JSP pages, after its twin in 005.</summary>
    internal sealed partial class JspCodeBuilder : CodeBuilder
    {
        public override string GetLanguageName()
        {
            return "JSP Code Builder";
        }
    }
}

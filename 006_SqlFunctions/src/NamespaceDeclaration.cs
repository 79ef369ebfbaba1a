/*
 * Holds one XML namespace declaration as prefix, URI and rebuilt attribute text. Create builds it
 * from parts and Parse reads it from an attribute string; both clear all three fields first, so a
 * failed call leaves them null rather than keeping an earlier result.
 */
using System;

namespace SqlFunctions
{

/**
 * <p>Manages XML Namespaces.</p>
 */
internal sealed class NamespaceDeclaration
{
    /**
     * <p>The current prefix defined by the XML Namespace set.
     */
    internal String Prefix = (String)null;

    /**
     * <p>The current attribute from the set.
     */
    internal String Declaration = (String)null;

    /**
     * <p>The current URI defined by the XML Namespace set.
     */
    internal String Uri = (String)null;

    /**
     * <p>Creates a new namespace set.</p>
     */
    public NamespaceDeclaration()
    {
    }

    /**
     * <p>Creates a new namespace set and add the namespace (if so).</p>
     *
     * @param attValue a type string matching the XMLNS attribute
     * (i.e.: "xmlns:myns=http://ns.example").
     */
    public NamespaceDeclaration(String attValue)
    {
        Parse(attValue);
    }

    public String Create(String prefix, String uri)
    {
        reset();
        // A null or empty prefix or URI returns null, with the fields already cleared.
        bool validNS = prefix != (String)null && uri != (String)null && !prefix.Equals("") && !uri.Equals("");
        if (!validNS)
        {
            return (String)null;
        }
        this.Prefix = prefix;
        this.Uri = uri;
        this.Declaration = ("xmlns:" + prefix + "=\"" + uri + "\"");
        return this.Declaration;
    }

    private void reset()
    {
        this.Prefix = (String)null;
        this.Uri = (String)null;
        this.Declaration = (String)null;
    }

    public void Parse(String ns)
    {
        reset();

        //xmlns:myns="http://ns.example";
        if (ns == (String)null || ns.Equals(""))
        {
            return;
        }
        int len = ns.Length;
        // Input of six characters or fewer, or not starting with "xmlns:", leaves every field
        // null.
        if (len > 6 && StringUtil.Substring(ns, 0, 6).Equals("xmlns:"))
        {
            bool prefixFound = true;
            for (int i = 6; i < len; i++)
            {
                char ch = ns[i];
                if (ch == '=')
                {
                    // A quote right after '=' is skipped and the loop end is pulled in by one, so
                    // the closing quote of a quoted value is not copied into Uri.
                    if (i + 1 < ns.Length && ns[(i + 1)] == '"')
                    {
                        i++;
                        len--;
                    }
                    prefixFound = false;
                }
                else
                {
                    if (prefixFound)
                    {
                        if (this.Prefix == (String)null)
                        {
                            this.Prefix = "";
                        }
                        if (ch >= 'A' && ch <= 'Z')
                        {
                            this.Prefix += (char)(ch + ' ');
                        }
                        else if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
                        {
                            this.Prefix += ch;
                        }
                        else {
                            // Any prefix character other than an ASCII letter or digit stops the
                            // scan with Uri still null, so the check below clears everything.
                            break;
                        }
                    }
                    else {
                        if (this.Uri == (String)null)
                        {
                            this.Uri = "";
                        }
                        this.Uri += ch;
                    }
                }
            }
            // Both parts need at least one character; "xmlns:=x" has no prefix and is discarded.
            if (this.Prefix == (String)null || this.Uri == (String)null)
            {
                reset();
                return;
            }
            this.Declaration = ("xmlns:" + this.Prefix + "=\"" + this.Uri + "\"");
        }
    }
}
}

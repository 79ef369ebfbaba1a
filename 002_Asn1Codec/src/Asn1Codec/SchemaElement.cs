/*
 * Base for metadata schema objects. It holds a full name, a simple name, a summary, a long
 * description and a kind value. The parsing constructor takes the full name from the caller and
 * the simple name from the current node's Name attribute. For kinds below 2 it also reads the
 * Documentation Summary and LongDescription, then hands the saved path back. Subclasses pass
 * GetAnnotation to their children as the parent name, and ResolveRelativeName reduces names
 * qualified by that parent to their trailing part.
 */
using System;

namespace Asn1Codec
{
    abstract internal class SchemaElement :  KeyBase  
    {
        public const int MaxNameLength = 903;

        public const int MinNameLength = 0;

        public const int KindOne = 1;

        public const int KindTwo = 2;

        private string name;

        private string longDescription;

        private string summary;

        /// <summary>
        /// Stays 1 from the default constructor, and otherwise holds the kind passed to the parsing
        /// constructor.
        /// </summary>
        protected internal int mode;

        public const int MultiplicityNone = 0;

        public const int MultiplicityOne = 1;

        public const int MultiplicityZeroOrOne = 2;

        public const int MultiplicityMany = 3;

        /// <summary>
        /// Holds the qualified name in Payload; it is an empty string until the parsing constructor
        /// sets it.
        /// </summary>
        private FtpSession.ScratchHolder fullName;

        internal string alias;

        internal string namespaceName;

        internal string baseName;

        internal string label;

        internal string description;

        // Default constructor
        public SchemaElement() : base() 
        {
            fullName = new FtpSession.ScratchHolder();
            fullName.Payload = "";
            name = "";
            longDescription = "";
            summary = "";
            mode = 1;
        }

        // Sets all of the properties for this metadata schema object
        public SchemaElement(string qualifiedName, XmlParser parser, int kind) : base() 
        {
            fullName = new FtpSession.ScratchHolder();
            System.ICloneable current = null;
            object empty;

            empty = "";
            fullName.Payload = (string)empty;
            name = "";
            longDescription = "";
            summary = "";
            mode = 1;

            current = qualifiedName;
            fullName.Payload = (string)current;
            // Read before any Documentation child is selected, so it comes from the element's own
            // node.
            name = parser.FindAttribute("Name");

            // Kind 2 or above skips documentation, and summary and long description then stay
            // empty.
            if (kind < 2)
            {
                // Saved so the path can be handed back after the Documentation children are
                // selected.
                current = parser.GetCurrentName();
                if (parser.SelectAndSetNode(current as string + "/Documentation/Summary"))
                {
                    // Text is taken only when the child exists; otherwise summary keeps its empty
                    // value.
                    summary = parser.GetNodeNamespace();
                }

                if (parser.SelectAndSetNode(current + "/Documentation/LongDescription"))
                {
                    longDescription = parser.GetNodeNamespace();
                }

                parser.CheckXPath(current as string);

            }

            mode = kind;
        }

        // Get Full Name
        public string GetAnnotation() 
        {
            return fullName.Payload;
        }

        // Get Simple Name
        public string GetName() 
        {
            return name;
        }

        // Set Simple Name
        public void SetName(string value) 
        {
            name = value;
        }

        // Get Description
        public string GetLongDescription() 
        {
            return longDescription;
        }

        // Set Description
        public void SetLongDescription(string value) 
        {
            longDescription = value;
        }

        // Get Summary
        public string GetSummary() 
        {
            return summary;
        }

        // Set Summary
        public void SetSummary(string value) 
        {
            summary = value;
        }

        // Returns the argument with the value of the <parent> removed, if it's in the argument already.
        // For example, for parameter, Table.Column, if the parameter is Table.Column.SomeProp, then return SomeProp
        protected internal string ResolveRelativeName(string value) 
        {
            // With full name "Model.Order", the value "Model.Order.Id" loses the name's length
            // plus one separator character and gives "Id". A null, empty or unprefixed value comes
            // back unchanged.
            return ODataRequestClient.IsNullOrEmpty(value) || !MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(value, fullName.Payload, 184, 144) ? value : BufferHelper.Substring2(value, ValueHelper.MeasureStringLength<string>(fullName.Payload, 275, 262) + 1);
        }

        internal static nsoftware.Sys.Internal.Public.CERT_PUBLIC_KEY_INFO ReadPublicKeyInfo(nint handle, char check, short seed) 
        {
            return nsoftware.Sys.Internal.Public.CertLib.GetSubjectPublicKeyInfo(handle);
        }
    }
}

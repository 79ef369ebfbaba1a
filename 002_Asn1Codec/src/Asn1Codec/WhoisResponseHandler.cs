/*
 * Supplies a base class over FieldLookup whose virtual callbacks for text, comments, element start
 * and end, document start and end, attributes, whitespace and other events all have empty bodies.
 * A derived handler overrides just the ones it needs, and any callback it leaves alone does
 * nothing when it is invoked.
 */
namespace Asn1Codec
{

    public abstract partial class WhoisResponseHandler : FieldLookup
    {
        public virtual void WriteText (string line)
        {
        }

        public virtual void OnComment (string line)
        {
        }

        public virtual void EndElement (
            string name, string type, string path, bool isRequired)
        {
        }

        public virtual void OnDocumentStart (string path_header)
        {
        }

        public virtual void OnProcessingInstruction (int errorCode, string errorMessage)
        {
        }

        public virtual void OnDocumentType (string contentType, string[] headerLines)
        {
        }

        public virtual void OnEvdefenStart (string body)
        {
        }

        public virtual void OnEvdefenEnd (string fileContentPart)
        {
        }

        public virtual void OnEntityReference (string path_header)
        {
        }

        public virtual void WriteAttribute (string eventId, string data)
        {
        }

        /// <summary>
        /// StartElement and EndElement take the same four parameters, so an override can match an
        /// end to its start by name and path.
        /// </summary>
        public virtual void StartElement (string name, string type, string path, bool isRequired)
        {
        }

        public virtual void OnWhitespace (string keyValue, string valueValue)
        {
        }

        public virtual void OnDocumentEnd (string errorText)
        {
        }

        /// <summary>
        /// The class is abstract and its constructor is protected, so instances exist only as
        /// derived handlers.
        /// </summary>
        protected WhoisResponseHandler()
        {
        }
    }
}

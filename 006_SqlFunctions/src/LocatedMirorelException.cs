namespace SqlFunctions
{
    internal class LocatedMirorelException : NamedException
    {
        internal XmlElementNode Source;

        /// <summary>
        /// It is called inside the base constructor argument, before the instance exists, which is
        /// why it is static.
        /// </summary>
        private static string BuildLocation(XmlElementNode element)
        {
            string location = "";
            if (element != null && element.Document != null && element.Document.FilePath != null)
            {
                location = "\n File: " + StringHelpers2.GetFileName(element.Document.FilePath) + "\n Line: " + (element.Depth - element.Document.LineOffset);
            }
            return location;
        }

        internal string fileName = "";
        internal int lineNumber = 0;

        internal LocatedMirorelException(string code, string message, XmlElementNode element) : base(code, message, BuildLocation(element))
        {
            if (element != null && element.Document != null)
            {
                fileName = StringHelpers2.GetFileName(element.Document.FilePath);
                lineNumber = element.Depth - element.Document.LineOffset;
            }
            Source = element;
        }
    }
}

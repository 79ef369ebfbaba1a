namespace Ciphers
{
    internal sealed class ParseState
    {
        /// <summary>
        /// -1 marks that no position has been set yet.
        /// </summary>
        internal System.Int32 Position = -1;
        internal System.String Key = null;
        internal System.String Text = null;
        internal System.Boolean HasValue = false;
        internal System.String Owner = null;
        internal System.String Source = null;
        internal System.Boolean IsClosed = false;
        internal System.Boolean IsOpen = false;
        
        public ParseState()
        {
        }
    }
}

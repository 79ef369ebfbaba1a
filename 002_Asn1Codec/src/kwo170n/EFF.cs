namespace kwo170n
{
    /// <summary>
    /// Immutable holder for one definition and two entries; it only stores and returns them.
    /// </summary>
    public sealed class EFF
    {
        private readonly EdF definition;
        private readonly EdE firstEntry;
        private readonly EdE secondEntry;

        public EFF(EdF definition, EdE firstEntry, EdE secondEntry)
        {
            this.definition = definition;
            this.firstEntry = firstEntry;
            this.secondEntry = secondEntry;
        }

        public EdE Q()
        {
            return firstEntry;
        }

        public EdE J()
        {
            return secondEntry;
        }

        public EdF i()
        {
            return definition;
        }

        internal static string t<T0>(T0 control, char key, short seed) where T0 : System.Web.UI.LiteralControl
        {
            return control.Text;
        }
    }
}

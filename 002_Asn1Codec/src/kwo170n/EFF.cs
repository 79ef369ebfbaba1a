/*
 * Immutable holder that pairs an EdF definition with two ResultColumn entries, returned by i, Q
 * and J. Each field is set once in the constructor and never reassigned. The static t helper
 * returns a LiteralControl's Text.
 */
namespace kwo170n
{
    public sealed class EFF
    {
        private readonly EdF definition;
        private readonly ResultColumn firstEntry;
        private readonly ResultColumn secondEntry;

        public EFF(EdF definition, ResultColumn firstEntry, ResultColumn secondEntry)
        {
            this.definition = definition;
            this.firstEntry = firstEntry;
            this.secondEntry = secondEntry;
        }

        public ResultColumn Q()
        {
            return firstEntry;
        }

        public ResultColumn J()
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

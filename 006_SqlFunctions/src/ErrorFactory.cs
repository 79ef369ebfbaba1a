namespace SqlFunctions
{
    /// <summary>
    /// Texts and errors of the engine's general messages. No translation table of these texts
    /// exists here, so Localizer is given no translator and the texts stay as written in every
    /// culture; the arguments are filled in as by the other message catalogs.
    /// </summary>
    internal static class ErrorFactory
    {
        public static string Format(string message, params object[] args)
        {
            return Localizer.Translate(null, message, args);
        }

        public static string FormatMessage(string message, params object[] args)
        {
            return Localizer.Translate(null, message, args);
        }

        public static string f(string message, params object[] args)
        {
            return Localizer.Translate(null, message, args);
        }

        public static NamedException W(string name, string message, params object[] args)
        {
            return Localizer.CreateError(null, name, message, args);
        }

        public static NamedException Create(string name, string message, params object[] args)
        {
            return Localizer.CreateError(null, name, message, args);
        }

        public static NamedException CreateException(string name, string message, params object[] args)
        {
            return Localizer.CreateError(null, name, message, args);
        }

        public static NamedException GetError(string name, string message, params object[] args)
        {
            return Localizer.CreateError(null, name, message, args);
        }
    }
}

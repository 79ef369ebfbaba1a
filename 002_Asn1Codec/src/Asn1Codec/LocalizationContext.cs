/*
 * Turns message keys into display text for one process-wide current language and wraps the text in
 * MIRORELException. GetLocalizedMessage asks the ResourceBase for a translation only when the
 * current language differs from DefaultLanguage, then fills in insertion strings through
 * CharBuilder2.Format. CreateException and BuildException route their long message through it, and
 * SetLanguage replaces the single static language that every later call reads.
 */
using MelmeTro;
using System;
using System.Threading;

namespace Asn1Codec
{
    public class LocalizationContext
    {
        /// <summary>
        /// While currentLanguage equals this value, the provider is skipped and the key itself
        /// becomes the message text.
        /// </summary>
        public static string DefaultLanguage = "en";

        public static string FallbackLanguage = "jp";

        /// <summary>
        /// Static initializers run in textual order, so DefaultLanguage is already "en" when this
        /// copies it. Reassigning DefaultLanguage later does not change this field.
        /// </summary>
        private static string currentLanguage = DefaultLanguage;

        public static void SetLanguage(string localeStr)
        {
            var tmplocalenn = currentLanguage;
            ItemForwarder.EnterLock<object>(tmplocalenn, '\u034E', 806);
            try
            {
                currentLanguage = localeStr;
            }
            finally
            {
                Monitor.Exit(tmplocalenn);
            }
        }

        /// <summary>
        /// Fills insertionStrings into the key text through CharBuilder2.Format. When StringUtil.aR
        /// accepts the key, Format is skipped and an empty string is returned.
        /// </summary>
        private static string getMessageStringWithoutInsertionStrings(string key, object[] insertionStrings)
        {
            object localized = "";
            if (!StringUtil.aR(key))
            {
                localized = CharBuilder2.Format<string>(key, insertionStrings, '\u0191', '\u01B6');
            }

            return localized as string;
        }

        /// <summary>
        /// This method returns localized string for specified key
        /// </summary>
        /// <param name="key">The key of a localized string
        /// </param>
        public static string GetLocalizedMessage(ResourceBase provider, string key, object[] insertionStrings)
        {
            // Starts as the key, so with no provider, or with the default language, the key serves
            // as both the lookup and the result.
            object localized = key;

            if (provider != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(currentLanguage, DefaultLanguage, 919, 1002))
            {
                localized = provider.GetLocalizedString(currentLanguage, localized as string);
            }

            // resolving insertion strings
            if (insertionStrings.Length > 0)
            {
                // Reached only when there is at least one insertion. insertionStrings itself must
                // be non-null, because its Length is read unconditionally, so callers pass an
                // empty array when there is nothing to insert.
                localized = getMessageStringWithoutInsertionStrings(localized as string, insertionStrings);
            }

            return localized as string;
        }

        /// <summary>
        /// The same as BuildException, with no inner exception.
        /// </summary>
        public static MelmeTro.MIRORELException CreateException(ResourceBase provider, string shortMsg, string longMsg, object[] inserts)
        {
            return BuildException(provider, shortMsg, longMsg, null, inserts);
        }

        public static MelmeTro.MIRORELException BuildException(ResourceBase provider, string shortMsg, string longMsg, Exception innerEx, object[] inserts)
        {
            // Only the long message is localized; shortMsg goes to the exception as given.
            MelmeTro.MIRORELException ex = new MelmeTro.MIRORELException(shortMsg, GetLocalizedMessage(provider, longMsg, inserts), innerEx);
            if (innerEx != null)
            {
                // With an inner exception, the new exception and StringUtil.cx of the inner one
                // are passed to AsnIntegerEncoder.a.
                AsnIntegerEncoder.a<MelmeTro.MIRORELException, string>(ex, StringUtil.cx(innerEx), 347, 290);
            }

            return ex;
        }
    }
}

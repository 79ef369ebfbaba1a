/*
 * Builds user-facing messages and exceptions in the current language. FormatText first translates
 * the format through a MessageSource, unless none is given or the current language is
 * DefaultLanguage, and then fills in the arguments. CreateError and CreateErrorWithInner wrap that
 * text in a MIRORELException. The current language is static state shared by every caller.
 */
using System;
using MelmeTro;

namespace Ciphers
{
   internal class Locale
   {
      public static string DefaultLanguage = "en";
      
      public static string FallbackLanguage = "jp";
      
      private static string currentLanguage = DefaultLanguage;

      public static void SetCurrentLanguage(string language)
      {
         lock ( currentLanguage )
         {
            currentLanguage = language;
         }
      }

      private static string FormatArguments(string str, object[] args)
      {
         var str2 = "";
         // A null or empty format yields an empty string without calling the formatter.
         if (!ExpressionEvaluator.IsNullOrEmpty(str))
         {
            str2 = FeedNode.FormatText(str, args, 293, 293);
         }
         return str2;
      }

      public static string FormatText(MessageSource instance, string format, object[] args)
      {
         object arg = format;
         if (instance != null && !ObjectStack.AreStringsEqual(currentLanguage, Locale.DefaultLanguage, 276, 362))
         {
            arg = instance.Translate(currentLanguage, (string)arg);
         }
         // args must be non-null. When it is empty, the possibly translated format is returned as
         // is, with no placeholder substitution.
         if (args.Length > 0)
         {
            arg = FormatArguments((string)arg, args);
         }
         return (string)arg;
      }

      public static MIRORELException CreateError(MessageSource instance, string code, string format, object[] args)
      {
         Exception ex = CreateErrorWithInner(instance, code, format, null, args);
         return (MIRORELException)ex;
      }

      public static MIRORELException CreateErrorWithInner(MessageSource instance, string code, string format, Exception mex, object[] args)
      {
         string text = FormatText(instance, format, args);
         Exception ex = new MIRORELException(code, text, mex);
         // Details from the inner exception's message are attached only when an inner exception
         // exists.
         if (mex != null)
         {
            NumericTextNode.ApplyDetails((MIRORELException)ex, ExpressionEvaluator.GetMessage(mex), 568, 'ɕ');
         }
         return (MIRORELException)ex;
      }
   }
}

/*
 * Provides the shared pieces of the formatter framework and a few path and role formatters built
 * on them. Core holds ns fragments that the Info strings embed, plus fixed result strings. The two
 * abstract bases take an array of values, enforce exactly one value and pass it to the derived
 * Format(String, String[]); any exception there is rewrapped with the formatter's class name.
 * isuserinrole, torelativepath and toabsolutepath implement that single-value overload, and
 * pathmakerelative and pathtoabsolute inherit them under other names. The path formatters need a
 * current HttpContext for the application root or MapPath.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net.Sockets;
using System.Net.Security;
using System.Web;
using MelmeTro;
using System.Net.Mail;
using System.Xml.XPath;
using System.Net.Mime;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Principal;
using Asn1Codec;

namespace MelmeTro.Formatters {
    #region Base Classes (Core)

    public partial class Core {
        //////////////////////////////// Header XMLNS ///////////////////////////////////
        public const string FPATHNS    = "<ns prefix='Path'           name=http://www.melmetro.com/formatters/path />";
        /// <summary>
        /// Each constant is an ns element concatenated into an Info string; isuserinrole embeds
        /// FHTMLNS and both path formatters embed FPATHNS.
        /// </summary>
        public const string FDATENS    = "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />";
        public const string FHTMLNS    = "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />";
        public const string FMISCNS    = "<ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc />";
        public const string FMATHNS    = "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />";
        public const string FSTRINGNS  = "<ns prefix=String         name=http://www.melmetro.com/formatters/string />";
        /// <summary>
        /// FFORMATNS has the same text as FSTRINGNS, so both declare the prefix String.
        /// </summary>
        public const string FFORMATNS  = "<ns prefix=String         name=http://www.melmetro.com/formatters/string />";
        public const string FGRAPHICSNS = "<ns prefix='Graphic'    name='http://www.melmetro.com/formatters/graphics' />";
        public const string FJSON       = "<ns prefix='JSON'             name='http://www.melmetro.com/formatters/json' />";
        public const string CHARTNS    = "<ns prefix='Chart'          name='http://www.melmetro.com/ns?GChartFormatter/v1'/>";
        public const string FEEDFORMATTERS = "<ns prefix='Feed' name='http://www.melmetro.com/ns?FeedFormatter/v1'/>";

        ////////////////////// Values used by formatters /////////////////////////
        public const string TRUE = "true";
        /// <summary>
        /// String forms of the boolean and empty values formatters deal in.
        /// </summary>
        public const string FALSE = "false";
        public const string EMPTY = "";

    }
    #endregion

    #region Base Classes (SingleValueFormatter)
    public abstract partial class SingleValueFormatter {
        /// <summary>
        /// The formatter's name, as the error messages of Format name it.
        /// </summary>
        public string FormatID() {
            // Uses the same StringUtil.GetClassName call that Format puts into its exceptions.
            return StringUtil.GetClassName(this);
        }

        /// <summary>
        /// Checks the formatter parameters.  This member will ensure that the Formatter has only 1 Value
        /// and performs error checking on the Core.  This class calls the derived Format method defined
        /// in the Derived object.
        /// </summary>
        /// <param name="aval">The value being formatted.</param>
        /// <param name="param">Optional parameters to the formatter</param>
        /// <returns>A string representation of the formatted value.</returns>
        public string Format(String[] aval, String[] param) {
            try {
                // Exactly one element must be present; unlike the NotNull base, a null element is
                // passed on.
                if (aval.Length > 1) {
                    throw new MIRORELException(StringUtil.GetClassName(this), "This formatter accepts only single valued attributes.");
                }

                if (aval.Length < 1) {
                    throw new MIRORELException(StringUtil.GetClassName(this), "Attribute value is required.");
                }

                // The single value and the untouched parameters go to the derived overload.
                return Format(aval[0], param);
            } catch (System.Exception e) {
                // Every exception, including the two thrown just above, one from the derived
                // Format, or one from a null array, is rethrown with the class name and the
                // StringUtil.GetErrorMessage text.
                throw new MIRORELException(StringUtil.GetClassName(this), StringUtil.GetErrorMessage(e));
            }
        }


        /// <summary>
        /// Derived formatters must implement this method.
        /// </summary>
        /// <param name="aval">The value being formatted.</param>
        /// <param name="param">Optional parameters to the formatter</param>
        /// <returns>A string representation of the formatted value.</returns>
        public abstract String Format(String aval, String[] param);
    }
    #endregion

    #region Base Classes (SingleValueNotNullFormatter)
    public abstract partial class SingleValueNotNullFormatter {
        /// <summary>
        /// The formatter's name, as the error messages of Format name it.
        /// </summary>
        public string FormatID() {
            return StringUtil.GetClassName(this);
        }

        /// <summary>
        /// Checks the formatter parameters.  This member will ensure that the Formatter has only 1 Value
        /// and performs error checking on the Core.  This class calls the derived Format method defined
        /// in the Derived object.
        /// </summary>
        /// <param name="aval">The value being formatted.</param>
        /// <param name="param">Optional parameters to the formatter</param>
        /// <returns>A string representation of the formatted value.</returns>
        public String Format(String[] aval, String[] param) {
            // Same checks as SingleValueFormatter, with a null element also rejected.
            try {
                if (aval.Length > 1) {
                    throw new MIRORELException(StringUtil.GetClassName(this), "This formatter accepts only single valued attributes.");
                }

                // Length is tested first, so aval[0] is never read from an empty array.
                if (aval.Length < 1 || aval[0] == null) {
                    throw new MIRORELException(StringUtil.GetClassName(this), "The attribute does not exist. This formatter cannot be called with non-existent attributes.");
                }

                return Format(aval[0], param);
            } catch (System.Exception e) {
                // As in the other base, every failure is rewrapped with the class name.
                throw new MIRORELException(StringUtil.GetClassName(this), StringUtil.GetErrorMessage(e));
            }
        }

        /// <summary>
        /// Derived formatters must implement this method.
        /// </summary>
        /// <param name="aval">The value being formatted.</param>
        /// <param name="param">Optional parameters to the formatter</param>
        /// <returns>A string representation of the formatted value.</returns>
        public abstract String Format(String aval, String[] param);
    }
    #endregion

    //////////////////////////////// Misc Formatters //////////////////////////////////
    #region isuserinrole

    /// <summary>
    /// Determine if the current user is in the given Role
    /// </summary>
    /// 
    public class isuserinrole : SingleValueFormatter, MIRORELFormatter {
        /// <summary>
        /// A string containing the formatter signature..
        /// </summary>        
        public string Info() {
            // The descriptor embeds Core.FHTMLNS and names the single required role parameter.
            string InfoString =
                    "<mirorel:info title='[rss:attr | isuserinrole([role])]' desc='Checks to see if the current user is in the specified role.'>" +
                    Core.FHTMLNS +
                        "<input name='role' desc='The role to check.' required='true' />" +
                        "<output desc='The true or false string if the user is in the specified role.'/>" +
                      "</mirorel:info>";

            return InfoString;
        }
        /// <summary>
        /// Perform the Role Check.
        /// </summary>
        /// <param name="aval">The input value.  The value is ignored.</param>
        /// <param name="param">An array containing the parameters for this formatter.</param>
        /// <returns>The status (success) of the role check.</returns>
        public override String Format(String aval, String[] param) {
            // param[0] is read without a length check; with no role the IndexOutOfRangeException
            // is wrapped by the base Format.
            String role = param[0];
            String retVal = "false";

            // The check goes through the request of the current web context; aval plays no part in
            // the result.
            WebContext webContext = ContextHolder.GetCurrent();
            if (webContext.GetRequest().IsUserInRoleCheck(role)) {
                retVal = "true";
            }

            return retVal;
        }
    }
    #endregion

    #region torelativepath (pathmakerelative)

    /// <summary>
    /// Makes a file path relative to the web application root or to a given path.
    /// </summary>
    public class torelativepath : SingleValueNotNullFormatter, MIRORELFormatter {
        /// <summary>
        /// A string containing the formatter signature..
        /// </summary>        
        public string Info() {
            // The title is built from StringUtil.GetClassName(this).
            string InfoString =
                    "<mirorel:info title='[rss:attr | " + StringUtil.GetClassName(this) + "([path])]' desc='Make an absolute file path relative to the web application root.'>" +
                    Core.FPATHNS +
                        "<input name='path' desc='The path that will be used to get the relative path.'/>" +
                        "<output desc='Relative URL path.'/>" +
                "</mirorel:info>";

            return InfoString;
        }

        /// <summary>
        /// Perform the Selection and return the string representation.
        /// </summary>
        /// <param name="aval">The input value.</param>
        /// <param name="param">An array containing the parameters </param>
        /// <returns>A string representation of the formatted value.</returns>
        public override String Format(String aval, String[] param) {
            // With no parameters the path is made relative to the application root; with one it is
            // made relative to param[0].
            if (!StringUtil.IsNull(aval)) {
                if (param.Length < 1) {
                    //Make the file path relative to the web application root

                    //A valid HttpContext is required
                    if (HttpContext.Current == null)
                        throw new MIRORELException(StringUtil.GetClassName(this), "The formatter " + StringUtil.GetClassName(this) +
                                                             " can only be called from a web server containing a valid HTTP Context.");

                    // Starts empty and is filled from the request; if that read fails, the method
                    // throws instead.
                    string DocRoot = "";

                    //Get the web application root
                    try {
                        // ApplicationPath is the virtual root of the application, for example
                        // "/app".
                        DocRoot = HttpContext.Current.Request.ApplicationPath;
                    } catch (Exception) {
                        throw new MIRORELException(StringUtil.GetClassName(this), "The formatter " + StringUtil.GetClassName(this) +
                                                             " can only be called from a web server containing a valid HTTP Context.");
                    }

                    //If the input file path contains the application path remove it
                    int index = aval.IndexOf(DocRoot);

                    // The first occurrence of the root is cut out: "/app/img/a.png" with root
                    // "/app" gives "/img/a.png", and the strip below makes it "img/a.png"; only
                    // this branch converts backslashes.
                    if (index > -1) {
                        aval = aval.Substring(0, index) + aval.Substring(index + DocRoot.Length);
                        aval = aval.Replace(@"\", "/");
                    } else
                        throw new MIRORELException(StringUtil.GetClassName(this), "Path cannot be made relative to the web application root.");
                } else {
                    //Make the file path relative to the specific path.
                    try {
                        //Normalize the paths
                        String filePath = new FileItem(aval).GetPath();
                        // Both paths pass through FileItem.GetPath first, so they are compared in
                        // the same form.
                        String relativePath = new FileItem(param[0]).GetPath();

                        // When filePath does not start with the given path, aval is returned as
                        // passed in, apart from the leading "/" strip.
                        if (filePath.StartsWith(relativePath)) {
                            aval = StringUtil.Replace(filePath, relativePath, "");

                            //Normalize for root dir.
                            if (!aval.Equals("") && aval.StartsWith(FileItem.Separator))
                                aval = aval.Substring(1);
                        }
                    } catch (Exception) {
                        // Any failure in this branch is replaced by one fixed message, dropping
                        // the original one.
                        throw new MIRORELException(StringUtil.GetClassName(this), "Path cannot be made relative to the specific path.");
                    }
                }
            }

            // Applies to both branches, so a result never starts with "/".
            if (aval.StartsWith("/"))
                aval = aval.Substring(1);

            return aval;
        }
    }

    /// <summary>
    /// Same behaviour as torelativepath under another formatter name.
    /// </summary>
    public class pathmakerelative : torelativepath, MIRORELFormatter {                
    }

    #endregion

    #region toabsolutepath (pathtoabsolute)

    /// <summary>
    /// Given a web application path, this formatter figures out the path 
    /// on the server and makes it an absolute file path.
    /// </summary>
    public partial class toabsolutepath : SingleValueNotNullFormatter, MIRORELFormatter {
        /// <summary>
        /// The name is fixed, so messages and the title say toabsolutepath even when called as
        /// pathtoabsolute.
        /// </summary>
        private String CLASS_NAME = "toabsolutepath";
        /// <summary>
        /// A string containing the formatter signature..
        /// </summary>        
        public string Info() {
            string InfoString =
                    "<mirorel:info title='[rss:attr | " + CLASS_NAME + "()]' desc='Makes a relative web application file path absolute.'>" +
                    Core.FPATHNS +
                        "<output desc='Absolute file path.'/>" +
                "</mirorel:info>";

            return InfoString;
        }

        /// <summary>
        /// Perform the Selection and return the string representation.
        /// </summary>
        /// <param name="aval">The input value.</param>
        /// <param name="param">An array containing the parameters </param>
        /// <returns>A string representation of the formatted value.</returns>
        public override String Format(String aval, String[] param) {
            // The HTTP context is checked before the path is touched.
            if (HttpContext.Current == null)
                throw new MIRORELException(CLASS_NAME, "The formatter " + CLASS_NAME +
                                                     " can only be called from a web server containing a valid HTTP Context.");

            // An empty or "/"-rooted path gets a "~" prefix so Server.MapPath resolves it from the
            // application root: "/img/a.png" becomes "~/img/a.png"; other paths go to MapPath as
            // given.
            if (aval == null || aval.Length == 0 || aval.StartsWith("/"))
                aval = "~" + aval;
            try {
                return HttpContext.Current.Server.MapPath(aval);
            } catch (Exception) {
                // Any MapPath failure is reported with the same HTTP-context message as the
                // missing-context case.
                throw new MIRORELException(CLASS_NAME, "The formatter " + CLASS_NAME +
                                                     " can only be called from a web server containing a valid HTTP Context.");
            }
        }
    }



    /// <summary>
    /// Same behaviour as toabsolutepath under another formatter name.
    /// </summary>
    public class pathtoabsolute : toabsolutepath, MIRORELFormatter {
    }
    #endregion
}

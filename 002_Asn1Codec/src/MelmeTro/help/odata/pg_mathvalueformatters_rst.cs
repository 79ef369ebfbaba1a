/*
 * Serves a static English help page listing the math formatters used in the \[attr | name(...)\]
 * syntax, written into the request context as a single HTML string. Exec first decides whether a
 * frame-restriction header belongs on the response, based on the web context and the output object
 * of ctx. It then writes the page and two marker comments in a fixed order. Through IMirorelPage
 * the object reports itself as its own root keyword and hands execution to KeywordBase.B. Only
 * literals feed the output and no instance fields exist, so two instances differ in nothing.
 */
namespace MelmeTro.help.odata {
    ///<summary>
    ///The content of mirorel:help/odata/pg_mathvalueformatters.rst
    ///</summary>
    internal sealed partial class pg_mathvalueformatters_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        /// <summary>
        /// Hands three null arguments and "*" to KeywordBase; these are the only values the page
        /// passes up, and the constructor body is empty.
        /// </summary>
        public pg_mathvalueformatters_rst() : 
                base(null, null, null, "*") {
        }
        /// <summary>
        /// Overrides KeywordBase.Exec and runs its steps in this order: header check, header, body,
        /// markers. The body text never depends on ctx or on the request.
        /// </summary>
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            // Whether this returns null is tested before webCtx is used anywhere.
            Asn1Codec.WebContext webCtx = Asn1Codec.ContextHolder.J();
            // Assigned only in the guarded branch and not read anywhere else.
            Asn1Codec.ResponseWriter response;
            // The flag is true in two cases: webCtx is null, where || stops and ctx.output.V.E()
            // is never called, or E() yields a number above 1. Traced: a null webCtx gives true; a
            // non-null webCtx with E() returning 0 or 1 gives false; with 3 it gives true. Only a
            // false result leads to the header.
            bool mirorelUIFlag = (((webCtx == null) 
                        || (ctx.output.V.E() > 1)));
            // A false flag implies webCtx is non-null, since the null case always sets the flag to
            // true, so the calls below cannot dereference a null webCtx.
            if (!mirorelUIFlag) {
                // The response is looked up only when a header is to be added, so the true case
                // does no work on the web context.
                response = webCtx.GetResponse();
                // Adds X-Frame-Options: SAMEORIGIN, which tells browsers to refuse rendering this
                // page inside a frame from a different origin; placing it before the first
                // WriteOutput keeps it ahead of every piece of body text this method writes.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
// Writes the full page in one call. Each formatter gets a heading, a sentence and, where it takes
// parameters, a bullet list. Several name pairs share one description: div and divide, add and
// mathadd, pow and mathpow, round and mathround, rand and random, isgreater and greaterthan,
// isless and lessthan, modulus and mathmod, subtract and mathsub. The defaults the text states are
// 1 for add, 2 for div, multiply and pow, 2 decimal places for round, and 100 for rand. Changing
// an entry means editing this literal; keep \\[ doubled so the string still emits a backslash
// before each bracket.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n" +
                        "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n" +
                        "<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n" +
                        "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n" +
                        "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n" +
                        "  <tr id=\"whcontent\"> \r\n" +
                        "        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n" +
                        "      <div id='whsizer' style='width:280px;'>\r\n" +
                        "            \r\n" +
                        "      </div>\r\n" +
                        "    </td>\r\n" +
                        "        \r\n" +
                        "    <td > \r\n" +
                        "      <div id=whiframe>        \r\n" +
                        "                <div id=\"wrapper\">\r\n" +
                        "          <div id=\"content\">\r\n" +
                        "            <h1 id=\"default\">Math Formatters</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n" +
                        "<p>\r\r\n<h2>\\[attr | abs()\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the absolute value of the numeric attribute value.</p>\r\r\n\r\r\n" +
                        "<p> \r\n      \r\r\n<h2>\\[attr | add(\\[value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the sum of the numeric attribute value and the value specified by the parameter.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional numeric value to add to the specified attribute value. Default is 1.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr |  and(value)\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the AND of two values.  The values provided on each side must be 1/0, yes/no or true/false.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The boolean value to compare by.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | ceiling()\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the smallest integer greater than or equal to a numeric attribute value.</p>\r\r\n\r\r\n" +
                        "<p> \r\n      \r\r\n<h2>\\[attr | div(\\[value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the result of dividing the numeric attribute value by the specified value of the parameter.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional numeric value to divide the numeric attribute value by. Default is 2.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | divide(\\[value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the result of dividing the numeric attribute value by the specified value of the parameter.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional numeric value to divide the numeric attribute value by. Default is 2.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | floor()\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the largest integer less than or equal to the numeric attribute value.</p>\r\r\n\r\r\n" +
                        "<p> \r\n      \r\r\n<h2>\\[attr | greaterthan(value\\[, ifgreater\\]\\[, ifnotgreater\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The numeric value to compare with the attribute value.\r\n" +
                        "                        </li><li><b>ifgreater</b>: The optional value returned if the attribute value is greater than the parameter value.\r\n" +
                        "                        </li><li><b>ifnotgreater</b>: The optional value returned if the attribute value is not greater than the parameter value.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr |  isbetween(integer_lowvalue, integer_highvalue\\[, ifbetween\\]\\[, ifnotbetween\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>lowvalue</b>: The lower bound of the range to check.\r\n" +
                        "                        </li><li><b>highvalue</b>: The higher bound of the range to check.\r\n" +
                        "                        </li><li><b>ifbetween</b>: The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.\r\n" +
                        "                        </li><li><b>ifnotbetween</b>: The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr |  isequal(value\\[, ifequal\\]\\[, ifnotequal\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The numeric value to compare with the attribute value.\r\n" +
                        "                        </li><li><b>ifequal</b>: The optional value returned if the attribute value is equal to the parameter value.\r\n" +
                        "                        </li><li><b>ifnotequal</b>: The optional value returned if the attribute value is not equal to the parameter value.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | isgreater(value\\[, ifgreater\\]\\[, ifnotgreater\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The numeric value to compare with the attribute value.\r\n" +
                        "                        </li><li><b>ifgreater</b>: The optional value returned if the attribute value is greater than the parameter value.\r\n" +
                        "                        </li><li><b>ifnotgreater</b>: The optional value returned if the attribute value is not greater than the parameter value.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | isless(value\\[, ifless\\]\\[, ifnotless\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The numeric value to compare with the attribute value.\r\n" +
                        "                        </li><li><b>ifless</b>: The optional value returned if the attribute value is less than the parameter value.\r\n" +
                        "                        </li><li><b>ifnotless</b>: The optional value returned if the attribute value is not less than the parameter value.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | lessthan(value\\[, ifless\\]\\[, ifnotless\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The numeric value to compare with the attribute value.\r\n" +
                        "                        </li><li><b>ifless</b>: The optional value returned if the attribute value is less than the parameter value.\r\n" +
                        "                        </li><li><b>ifnotless</b>: The optional value returned if the attribute value is not less than the parameter value.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | mathadd(\\[value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the sum of the numeric attribute value and the value specified by the parameter.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional numeric value to add to the specified attribute value. Default is 1.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | mathmod(value)\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the modulus of the numeric attribute value divided by the specified parameter value.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The number to divide the attribute value by.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | mathpow(\\[value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the numeric attribute value raised to the power specified by the parameter value.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional power to raise the attribute value to. Default is 2.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | mathround(\\[integer_value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional number of decimal places. Default is 2.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | mathsub(\\[value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the difference between the numeric attribute value and the value specified by the parameter.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional numeric value to subtract the attribute value by.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | modulus(value)\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the modulus of the numeric attribute value divided by the specified parameter value.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The number to divide the attribute value by.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | multiply(\\[value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the result of multiplying the numeric attribute value with the specified value of the parameter.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional numeric value to multiply the numeric attribute value by. Default is 2.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr |  or(value)\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The boolean value to compare by.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | pow(\\[value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the numeric attribute value raised to the power specified by the parameter value.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional power to raise the attribute value to. Default is 2.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | rand(\\[integer_value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns a random integer between 0 and the parameter value.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional value that limits the highest possible random integer. Default is 100.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | random(\\[integer_value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns a random integer between 0 and the parameter value.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional value that limits the highest possible random integer. Default is 100.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | round(\\[integer_value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional number of decimal places. Default is 2.\r\n" +
                        "                    </li></ul> \r\n      \r\r\n<h2>\\[attr | sqrt()\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the square root of the numeric attribute value.</p>\r\r\n\r\r\n" +
                        "<p> \r\n      \r\r\n<h2>\\[attr | subtract(\\[value\\])\\]</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>                Returns the difference between the numeric attribute value and the value specified by the parameter.</p>\r\r\n\r\r\n" +
                        "<p>                    <ul><li><b>value</b>: The optional numeric value to subtract the attribute value by.\r\n" +
                        "                    </li></ul></p>\r\r\n\r\n\r\n\r\n\r\n" +
                        "              </p>\r\n" +
                        "              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n" +
                        "            </div>\r\n" +
                        "          </div>\r\n" +
                        "                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n" +
                        "      </div>\r\n" +
                        "    </td>\r\n" +
                        "  </tr></table>\r\n\r\n" +
                        "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n" +
                        "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n" +
                        "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n" +
                        "<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n" +
                        "  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// Follows the body, so the BEGIN marker lands after all page markup instead of before it, and
// nothing is written between it and the END marker.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
// Keep this call after the BEGIN call so the pair keeps that order.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }
        /// <summary>
        /// Gives IMirorelPage callers this same instance as the root keyword; the page holds no
        /// reference to any child or parent keyword.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return this;
        }
        /// <summary>
        /// Entry point required by IMirorelPage. It forwards this instance and ctx to the static
        /// KeywordBase.B and adds nothing before or after, so the page's behaviour under this call
        /// comes only from B.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            // The items page makes the same call; because the pages differ only in their text, B
            // receives no page-specific data beyond the instance itself.
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}

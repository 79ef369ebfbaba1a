/*
 * Produces a fixed HTML help page that documents the date formatter syntax, such as compare,
 * dateadd, todate and utcnow, for the keyword pipeline. When Exec runs, it first checks for a
 * current web context and, if one exists and the output condition holds, adds an anti-framing
 * header to the response. It then writes the full page markup and two marker strings through
 * PrintTagHandler.WriteOutput, all into the same RequestContext. ExecMIROREL hands the page and
 * context to the base class so it can run on its own, and GetRootKeyWord names the page itself as
 * its root. Two static helpers return a value only when their seed and key XOR to a fixed number.
 */
using System.Xml.Serialization;
using System.Data.Common;
using MelmeTro;
using MelmeTro.src;
using System.Web.UI;
using System.Web.SessionState;
using MelmeTro.AppOps;
using Asn1Codec;
namespace MelmeTro.help.odata {
/// <summary>
/// This help page is a keyword that renders static HTML. It implements IMirorelPage so it can be run as
/// a page of its own through ExecMIROREL.
/// </summary>
internal sealed partial class pg_datevalueformatters_rst: KeywordBase, IMirorelPage {
/// <summary>
/// Every constructor argument is a constant, so each instance starts from the same base state, and
/// nothing in the page depends on how it was created.
/// </summary>
public pg_datevalueformatters_rst() : base(null,null,null,"*") {}
/// <summary>
/// The result is built entirely as writes into ctx. The optional header step comes first, before
/// any of the page's markup is written, and the HTML and marker writes follow in a fixed order.
/// </summary>
protected internal override void Exec(RequestContext ctx) { 
	// A null context is allowed. In that case the header step is skipped, but the HTML is still
	// written to ctx, so the page renders the same either way.
	WebContext webContext = ContextHolder.GetCurrent();
	// Both conditions must hold for the header to be added. A missing web context skips the
	// header, and so does output whose V count is above one, while the content writes below happen
	// regardless.
	if (webContext != null && ctx.output.V.Count() <= 1) {
		ResponseWriter response = webContext.GetResponse();
		// SAMEORIGIN tells browsers to render this page inside a frame only when the framing page
		// has the same origin. Pages from other sites that embed it get a blocked frame instead of
		// the help text.
		response.AddHeader( "X-Frame-Options", "SAMEORIGIN");
	}
	// The whole page goes out as one verbatim string, so each doubled quote becomes a single quote
	// in the output. The backslash-escaped brackets in the headings are written exactly as they
	// appear. Stylesheet and script paths are relative, so they resolve against the URL the page
	// is served from; moving the page to a different depth would break them. The scripts sit after
	// the layout table, so they load once the markup above them has been parsed.
	PrintTagHandler.WriteOutput ( new PrintTagHandler ( @"



<link rel=""stylesheet"" type=""text/css"" href=""../lib/syntaxhighlighter-3.0.83/styles/shCore.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../../ui/common/css/help.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../lib/tree.css"" />

<table border=""0"" cellpadding=""0"" cellspacing=""0"" id=""whlayout"">
  <tr id=""whcontent""> 
        <td height=""100%"" id=whleftcol width=""1%"" style=""min-width:290px;"">        
      <div id='whsizer' style='width:280px;'>
            
      </div>
    </td>
        
    <td > 
      <div id=whiframe>        
                <div id=""wrapper"">
          <div id=""content"">
            <h1 id=""default"">Date Formatters</h1>






<p>
<h2>\[attr | compare(\[value\]\[, inputformat\])\]</h2>
</p>

<p>                Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.</p>

<p>                    <ul><li><b>value</b>: The optional string representation of the date that will be compared with the attribute value. Default is now.
                        </li><li><b>inputformat</b>: The optional input format specifier. Default is autodetected.
                    </li></ul> 
      
<h2>\[attr | date(\[outputformat\])\]</h2>
</p>

<p>                Returns the current system date and time in the format specified by the parameter if one was provided.</p>

<p>                    <ul><li><b>outputformat</b>: The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.
                    </li></ul> 
      
<h2>\[attr | dateadd(\[interval\]\[, integer_value\]\[, outputformat\]\[, inputformat\])\]</h2>
</p>

<p>                Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.</p>

<p>                    <ul><li><b>interval</b>: The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.
                        </li><li><b>value</b>: The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.
                        </li><li><b>outputformat</b>: The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.
                        </li><li><b>inputformat</b>: The optional input format specifier. Default is autodetected.
                    </li></ul> 
      
<h2>\[attr | datediff(\[interval\]\[, value\]\[, inputformat\])\]</h2>
</p>

<p>                Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.</p>

<p>                    <ul><li><b>interval</b>: The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.
                        </li><li><b>value</b>: The optional string representation of the date to compare with attribute value. Default is now.
                        </li><li><b>inputformat</b>: The optional input format specifier. Default is autodetected.
                    </li></ul> 
      
<h2>\[attr | day(\[inputformat\])\]</h2>
</p>

<p>                Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.</p>

<p>                    <ul><li><b>inputformat</b>: The optional input format specifier. Default is autodetected.
                    </li></ul> 
      
<h2>\[attr | dayofweek(\[inputformat\])\]</h2>
</p>

<p>                Returns the day of week for the date represented by the attribute value.</p>

<p>                    <ul><li><b>inputformat</b>: The optional input format specifier. Default is autodetected.
                    </li></ul> 
      
<h2>\[attr | dayofyear(\[inputformat\])\]</h2>
</p>

<p>                Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.</p>

<p>                    <ul><li><b>inputformat</b>: The optional input format specifier. Default is autodetected.
                    </li></ul> 
      
<h2>\[attr | filetimenow()\]</h2>
</p>

<p>                Returns the date and time for the current system file time.</p>

<p> 
      
<h2>\[attr |  fromfiletime(\[outputformat\])\]</h2>
</p>

<p>                Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.</p>

<p>                    <ul><li><b>outputformat</b>: The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.
                    </li></ul> 
      
<h2>\[attr | isleap(\[ifleap\]\[, ifnotleap\])\]</h2>
</p>

<p>                Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.</p>

<p>                    <ul><li><b>ifleap</b>: The optional value returned if the attribute value is a leap year.
                        </li><li><b>ifnotleap</b>: The optional value returned if the attribute value is not a leap year.
                    </li></ul> 
      
<h2>\[attr | month(\[inputformat\])\]</h2>
</p>

<p>                Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.</p>

<p>                    <ul><li><b>inputformat</b>: The optional input format specifier. Default is autodetected.
                    </li></ul> 
      
<h2>\[attr | now(\[outputformat\])\]</h2>
</p>

<p>                Returns the current system date and time in the format specified by the parameter if one was provided.</p>

<p>                    <ul><li><b>outputformat</b>: The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.
                    </li></ul> 
      
<h2>\[attr |  todate(\[outputformat\]\[,inputformat\])\]</h2>
</p>

<p>                Returns the date specified by the attribute value formatted as specified by the parameter if one was provided.</p>

<p>                    <ul><li><b>outputformat</b>: The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.
                        </li><li><b>inputformat</b>: The optional input format specifier. Default is autodetected.
                    </li></ul> 
      
<h2>\[attr |  tofiletime(\[inputformat\])\]</h2>
</p>

<p>                Converts a valid datetime to a valid file time value.</p>

<p>                    <ul><li><b>inputformat</b>: The optional input format specifier. Default is autodetected.
                    </li></ul> 
      
<h2>\[attr | tomonth()\]</h2>
</p>

<p>                Returns the name of the month for the numeric value specified by the attribute value.</p>

<p> 
      
<h2>\[attr |  toutc(\[outputformat\]\[, inputformat\])\]</h2>
</p>

<p>                Returns the date specified by the attribute value converted to UTC and formatted as specified by the outputformat parameter if one was provided.</p>

<p>                    <ul><li><b>outputformat</b>: The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), and file (Windows file time), MM/dd/yy, etc.
                    </li></ul> 
      
<h2>\[attr | utcnow(\[outputformat\])\]</h2>
</p>

<p>                Returns the current system UTC date and time.</p>

<p>                    <ul><li><b>outputformat</b>: The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern),  g(general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.
                    </li></ul> 
      
<h2>\[attr | weekday(\[inputformat\])\]</h2>
</p>

<p>                Returns the day of the week as an integer where Monday is 0 and Sunday is 6.</p>

<p>                    <ul><li><b>inputformat</b>: The optional input format specifier. Default is autodetected.
                    </li></ul> 
      
<h2>\[attr | year(\[inputformat\])\]</h2>
</p>

<p>                Returns the year component of the date represented by the attribute value.</p>

<p>                    <ul><li><b>inputformat</b>: The optional input format specifier. Default is autodetected.
                    </li></ul></p>






              </p>
              <table style=""width:450px;""><tbody><tr><td>&nbsp;</td></tr></tbody></table>
            </div>
          </div>
                  <table style=""width:450px;""><tr><td>&nbsp;</td></tr></table>
      </div>
    </td>
  </tr></table>

<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js""></script> 
<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/shCore.js""></script>
<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js""></script>
<script type=""text/javascript"" src=""../lib/help.js""></script>
  





", false, false ),ctx);
	// This marker string is written as a separate call after the main block, so in the output it
	// follows the closing script tags rather than wrapping the help content.
	PrintTagHandler.WriteOutput ( new PrintTagHandler ( "<! -- BEGIN CONTENT -->", false, false ),ctx);
	// This write comes after the one before it, so the two markers appear back to back in that
	// order, with nothing written between them.
	PrintTagHandler.WriteOutput ( new PrintTagHandler ( "<! -- END CONTENT -->", false, false ),ctx);
	}
	
/// <summary>
/// The page is its own root keyword, so any caller that walks up to the root through this method
/// gets this same instance back.
/// </summary>
public KeywordBase GetRootKeyWord () {
	return this;
	}
	
/// <summary>
/// ExecMIROREL goes through KeywordBase.B rather than calling Exec directly, so the base class's
/// execution steps wrap this page's output.
/// </summary>
public void ExecMIROREL(RequestContext ctx)
		{
			// This instance and the caller's context are passed on unchanged, so anything the page
			// writes lands in the same ctx the caller supplied.
			KeywordBase.B(this, ctx);
		}
		/// <summary>
		/// Returns the command's parameter collection only when seed XOR key equals 62, and null
		/// otherwise. For example, key '0' (code 48) with seed 14 gives 48 ^ 14 = 62, so the
		/// parameters come back; the same key with seed 15 gives 63, so the result is null. The
		/// char widens to int before the XOR. The generic constraint limits callers to DbCommand
		/// types, so command.Parameters always resolves at compile time. Callers must handle a null
		/// result.
		/// </summary>
		internal static DbParameterCollection GetCommandParameters<TT> ( TT command , char key , int seed ) where TT : DbCommand { 
 if ((seed ^ key) != 62) { return null; }
 return command.Parameters;
}
/// <summary>
/// Joins the parts in order with no separator, but only when seed XOR key equals 29; any other pair
/// returns null. For example, key 16 with seed 13 gives 16 ^ 13 = 29, so {"a", "b"} becomes "ab".
/// Key 16 with seed 12 gives 28, so the method returns null without looking at parts. The short key
/// widens to int before the XOR, and a negative key sets the high bits, so it can never produce 29
/// with a non-negative seed.
/// </summary>
internal static string ConcatStrings ( string[] parts , short key , int seed ) { 
 if ((seed ^ key) != 29) { return null; }
 return string.Concat(parts);
}
}
}

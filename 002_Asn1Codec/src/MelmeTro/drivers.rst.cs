/*
 * Builds the page for choosing a new connection driver, grouping driver tiles under category
 * headings. Exec loads config and the available-driver script, picks JDBC or ADONET as the driver
 * type, then fetches driver info. MatchDriverHeader and AddOtherCategoryDriver fill a shared
 * categories list and per-category indexed lists of header, driver, icon, title and published.
 * RenderCategory and RenderDriver then read those lists back to write the HTML. The matching pass
 * must run before the fallback pass, because the fallback skips every driver the matching pass
 * flagged under exist.
 */
using System.Data.Common;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Asn1Codec;
using MelmeTro;

namespace MelmeTro
{
internal sealed class drivers_rst : KeywordBase, IMirorelPage
{
  public drivers_rst() : base(null, null, null, "*")
  {
  }
  protected internal override void Exec(RequestContext ctx)
  {
    WebContext app_instance = ContextHolder.J();
    ResponseWriter httpResponse;
    // The X-Frame-Options header is added only when a web context exists and ctx.output.V.E() is
    // at most 1.
    bool flag = app_instance == null || ctx.output.V.E() > 1;
    if (!flag)
    {
      httpResponse = app_instance.GetResponse();
      httpResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
    }
    IncludeTag.ExecuteScript(new IncludeTag("~/includes/config.rst", null, GetScriptPath()), ctx);
    IncludeTag.ExecuteScript(new IncludeTag("~/includes/availableDrivers.mirorel", null, GetScriptPath()), ctx);
    SetElement.ApplyTo(new SetElement(null, "tmp.defdrivertype", "JDBC", null, null), ctx);
    // ADONET replaces the JDBC default only when _about.env equals "net"; the value is then used
    // in the appGetDriverInfo query and in the later JDBC-only branches.
    flag = !IfStatement.EvaluateCondition(new IfStatement(null, "_about.env", "equals", "net", null, null), ctx);
    if (!flag)
    {
      SetElement.ApplyTo(new SetElement(null, "tmp.defdrivertype", "ADONET", null, null), ctx);
    }
    OutputStream memStream = null;
    // The buffer is swapped for an empty ContextState and restored in finally, so output goes back
    // to the original buffer even if the copy throws.
    try
    {
      ContextState driverBodyStream;
      string categoriesText;
      driverBodyStream = new ContextState();
      memStream = ctx.GetBuffer();
      ctx.SetBuffer(driverBodyStream);
      categoriesText = StringUtil.cH(driverBodyStream.O());
      SetElement.ApplyTo(new SetCopyElement("categories", null, categoriesText, null, null), ctx);
    }
    finally
    {
      ctx.SetBuffer(memStream);
    }

    MirorelCallKeyword.Run(new MirorelCallKeyword("appGetDriverInfo?DriverType=[tmp.defdrivertype]", null, "info", "_meta", null, null, "dynamicdrivers", null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, null, null, null, null), ctx);
    // For each entry in conn.header#, conn.index holds its position and the whole dynamicDrivers
    // feed is scanned for a driver whose name matches that header.
    EnumKeyword.Enumerate(new EnumKeyword(null, "conn.header#", null, null, null, null, null, null, false, null, new ContextAction((RequestContext ctx1) =>
    {
      SetElement.ApplyTo(new SetElement(null, "conn.index", "[_index]", null, null), ctx1);
      MirorelCallKeyword.Run(new MirorelCallKeyword("[_feeds.dynamicDrivers]", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, new ContextAction(MatchDriverHeader), null, null, null), ctx1);
    }), null), ctx);
    // This second scan runs after all matching, so it only adds drivers that no header claimed.
    MirorelCallKeyword.Run(new MirorelCallKeyword("[_feeds.dynamicDrivers]", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, new ContextAction(AddOtherCategoryDriver), null, null, null), ctx);
    PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n<style>\r\n  .providers-list>.driver {\r\n    margin-right:6px;\r\n    min-width:90px;\r\n  }\r\n\r\n  .providers-list div.thumbnail {\r\n    min-width: 90px;\r\n    height:120px;\r\n  }\r\n  \r\n  .providers-list>.non-published div.thumbnail {\r\n    background-color: whitesmoke;\r\n    opacity: 0.6;\r\n  }\r\n\r\n  .providers-list div.thumbnail:hover {\r\n    cursor: pointer;\r\n    box-shadow: 0px 0px 4px #37aCe8;\r\n  }\r\n  \r\n  .providers-list div.thumbnail .driver-title {\r\n    font-size:12px;\r\n    color:black;\r\n    text-align: center;\r\n    font-weight:600;\r\n    padding-top:10px;\r\n  }\r\n  \r\n  .providers-list div.thumbnail .multiword {\r\n    padding-top:0px;\r\n  }\r\n\r\n  .providers-list .driver a {\r\n    color: #4d4d4d;\r\n  }\r\n\r\n  .providers-list .driver a:hover {\r\n    text-decoration: none;\r\n  }\r\n  \r\n  .providers-list .driver .app-icon {\r\n    width: 50px;\r\n    height: 50px;\r\n    margin-left: 15px;\r\n    margin-top: 10px;\r\n  }\r\n  \r\n</style>\r\n\r\n<ol class=\"breadcrumb\">", false, false), ctx);
    // The breadcrumb's connection link goes to settings.rst when app.target is "odata" and to
    // connections.rst otherwise.
    flag = !IfStatement.EvaluateCondition(new IfStatement(null, "app.target", "equals", "odata", null, null), ctx);
    if (!flag)
    {
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n  <li><a href=\"settings.rst#connectionFormTab\">接続</a></li>", false, false), ctx);
    }
    else
    {
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n  <li><a href=\"connections.rst\">接続</a></li>", false, false), ctx);
    }

    PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n  <li class=\"active\">新規</li>\r\n</ol>\r\n", false, false), ctx);
    SetElement.ApplyTo(new SetElement(null, "temp.iconsCountInRow", "12", null, null), ctx);
    // Must be reset to false before the category loop, because RenderCategory sets it to true on
    // reaching the Others category and the code after the loop reads it.
    SetElement.ApplyTo(new SetElement(null, "temp.hasOtherCategorie", "false", null, null), ctx);
    SetElement.ApplyTo(new SetElement(null, "temp.non_published_link", "javascript:void(0)", null, null), ctx);
    EnumKeyword.Enumerate(new EnumKeyword(null, "categories.name#", null, null, null, null, null, null, false, null, new ContextAction(RenderCategory), null), ctx);
    // The standalone "Other" section is printed only for JDBC, and only when no Others category
    // was rendered, so the tile does not appear twice.
    flag = !IfStatement.EvaluateCondition(new IfStatement(null, "tmp.defdrivertype", "equals", "JDBC", null, null), ctx);
    if (!flag)
    {
      flag = !IfStatement.EvaluateCondition(new IfStatement(null, "temp.hasOtherCategorie", "equals", "false", null, null), ctx);
      if (!flag)
      {
        PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n  <h4 class=\"page-header\">その他</h4>\r\n  <div class=\"providers-list row\">\r\n    <div class=\"col-sm-1 driver\" title=\"Other\">\r\n      <a href=\"settings.rst?driver=Other#connectionFormTab\">\r\n        <div class=\"thumbnail\">\r\n          <span class=\"app-icon app-icon-db\"></span>\r\n          <div class=\"driver-title\">その他</div>\r\n        </div>\r\n        </a>\r\n    </div>\r\n  </div>", false, false), ctx);
      }
    }

    PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n<br />\r\n<script>\r\n$(function () {\r\n  $(\"#connections-link\").parent(\"li\").addClass('active').siblings().removeClass('active');\r\n})\r\n</script>", false, false), ctx);
  }

  public KeywordBase GetRootKeyWord()
  {
    KeywordBase result = this;
    return result;
  }

  public void ExecMIROREL(RequestContext ctx)
  {
    KeywordBase.B(this, ctx);
  }

  /// <summary>
  /// Registers a feed row whose driver name has no exist entry into the category named by
  /// conn.otherCategory, and does nothing if that setting is empty. The title is built as
  /// "Connection to [drivername]." and the icon comes from conn.defaultIcon. No published entry is
  /// written. Because this pass runs after all matched entries, these drivers sit past the end of
  /// the published list and RenderDriver defaults them to 'true'.
  /// </summary>
  static void AddOtherCategoryDriver(RequestContext ctx1)
  {
    bool flag = !CheckStatement.EvaluateCheck(new CheckStatement(null, "exist.[drivername |  replace(' ','') | replace('/','_')]", "hasvalue", null, null, null, null), ctx1);
    if (!flag)
    {
    }
    else
    {
      flag = !CheckStatement.EvaluateCheck(new CheckStatement(null, "conn.otherCategory", "hasvalue", null, null, null, null), ctx1);
      if (!flag)
      {
        // The category key drops spaces and turns '/' into '_', e.g. "Big Data/NoSQL" becomes
        // "BigData_NoSQL".
        SetElement.ApplyTo(new SetElement(null, "temp.itemname", "[conn.otherCategory | replace(' ','') | replace('/','_')]", null, null), ctx1);
        // A key is added to categories.name# only the first time it is seen, so each category
        // heading is rendered once.
        flag = !CheckStatement.EvaluateCheck(new CheckStatement(null, "categories.[temp.itemname]", "hasvalue", null, null, null, null), ctx1);
        if (!flag)
        {
        }
        else
        {
          SetElement.ApplyTo(new SetElement(null, "categories.name#", "[temp.itemname]", null, null), ctx1);
          SetElement.ApplyTo(new SetElement(null, "categories.[temp.itemname]", "[conn.otherCategory]", null, null), ctx1);
        }

        SetElement.ApplyTo(new SetElement(null, "[temp.itemname].header#", "[drivername]", null, null), ctx1);
        SetElement.ApplyTo(new SetElement(null, "[temp.itemname].driver#", "[driverclass]", null, null), ctx1);
        SetElement.ApplyTo(new SetElement(null, "[temp.itemname].icon#", "[conn.defaultIcon]", null, null), ctx1);
        SetElement.ApplyTo(new SetElement(null, "[temp.itemname].title#", "Connection to [drivername].", null, null), ctx1);
      }

    }

  }

  /// <summary>
  /// Renders one category: the heading from categories.[key], then a tile for each entry in its
  /// driver list. For JDBC, an "Other" tile is added while temp.hasOtherCategorie is true.
  /// </summary>
  static void RenderCategory(RequestContext ctx1)
  {
    bool flag = !IfStatement.EvaluateCondition(new IfStatement(null, "_value", "equals", "Others", null, null), ctx1);
    if (!flag)
    {
      SetElement.ApplyTo(new SetElement(null, "temp.hasOtherCategorie", "true", null, null), ctx1);
    }

    PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n  <h4 class=\"page-header\">[categories.[_value]]</h4>\r\n  <div class=\"providers-list row\">", false, false), ctx1);
    // temp.itemname is shared with RenderDriver, which uses it to read the parallel header, icon,
    // title and published lists.
    SetElement.ApplyTo(new SetElement(null, "temp.itemname", "[_value]", null, null), ctx1);
    EnumKeyword.Enumerate(new EnumKeyword(null, "[temp.itemname].driver#", null, null, null, null, null, null, false, null, new ContextAction(RenderDriver), null), ctx1);
    flag = !IfStatement.EvaluateCondition(new IfStatement(null, "tmp.defdrivertype", "equals", "JDBC", null, null), ctx1);
    if (!flag)
    {
      flag = !IfStatement.EvaluateCondition(new IfStatement(null, "temp.hasOtherCategorie", "equals", "true", null, null), ctx1);
      if (!flag)
      {
        PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n        <div class=\"col-sm-1 driver\" title=\"Other\">\r\n          <a href=\"settings.rst?driver=Other#connectionFormTab\">\r\n            <div class=\"thumbnail\">\r\n              <span class=\"app-icon app-icon-db\"></span>\r\n              <div class=\"driver-title\">その他</div>\r\n            </div>\r\n            </a>\r\n        </div>", false, false), ctx1);
      }

    }

    PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n  </div>\r\n  <br class=\"clear\" />", false, false), ctx1);
  }

  /// <summary>
  /// Handles one feed row for the header at conn.index and registers the driver under that header's
  /// category when the names match.
  /// </summary>
  static void MatchDriverHeader(RequestContext ctx2)
  {
    OutputStream memStream = null;
    try
    {
      ContextState driverBodyStream;
      string matchText;
      driverBodyStream = new ContextState();
      memStream = ctx2.GetBuffer();
      ctx2.SetBuffer(driverBodyStream);
      // The comparison is written into the swapped buffer and captured as text, so temp.ismatch
      // holds the printed result. Both sides drop spaces and are lowercased, and the driver name
      // also drops "EvdeFen". For example, "SQL Server" and "sql server" both become "sqlserver"
      // and match.
      PrintTagHandler.WriteOutput(new PrintTagHandler("[conn.header#[conn.index] | replace(' ','') | tolower | equals(\"[drivername | replace('EvdeFen','') | replace(' ','') | tolower]\")]", false, false), ctx2);
      matchText = StringUtil.cH(driverBodyStream.O());
      SetElement.ApplyTo(new SetCopyElement(null, "temp.ismatch", matchText, null, null), ctx2);
    }
    finally
    {
      ctx2.SetBuffer(memStream);
    }

    bool flag = !IfStatement.EvaluateCondition(new IfStatement(null, "temp.ismatch", "equals", "true", null, null), ctx2);
    if (!flag)
    {
      SetElement.ApplyTo(new SetElement(null, "temp.itemname", "[conn.category#[conn.index] | replace(' ','') | replace('/','_')]", null, null), ctx2);
      flag = !CheckStatement.EvaluateCheck(new CheckStatement(null, "categories.[temp.itemname]", "hasvalue", null, null, null, null), ctx2);
      if (!flag)
      {
      }
      else
      {
        SetElement.ApplyTo(new SetElement(null, "categories.name#", "[temp.itemname]", null, null), ctx2);
        SetElement.ApplyTo(new SetElement(null, "categories.[temp.itemname]", "[conn.category#[conn.index]]", null, null), ctx2);
      }

      // These five appends keep the header, driver, icon, title and published lists at the same
      // index for each driver. A missing published value is stored as 'true'.
      SetElement.ApplyTo(new SetElement(null, "[temp.itemname].header#", "[conn.header#[conn.index]]", null, null), ctx2);
      SetElement.ApplyTo(new SetElement(null, "[temp.itemname].driver#", "[driverclass]", null, null), ctx2);
      SetElement.ApplyTo(new SetElement(null, "[temp.itemname].icon#", "[conn.icon#[conn.index]]", null, null), ctx2);
      SetElement.ApplyTo(new SetElement(null, "[temp.itemname].title#", "[conn.title#[conn.index]]", null, null), ctx2);
      SetElement.ApplyTo(new SetElement(null, "[temp.itemname].published#", "[conn.published#[conn.index] | def('true')]", null, null), ctx2);
      // This flag stops AddOtherCategoryDriver from adding the same driver again.
      SetElement.ApplyTo(new SetElement(null, "exist.[drivername |  replace(' ','') | replace('/','_')]", "true", null, null), ctx2);
    }

  }

  /// <summary>
  /// Writes one driver tile. _index is the tile's position in the category's driver list and _value
  /// is its driver class.
  /// </summary>
  static void RenderDriver(RequestContext ctx2)
  {
    // A tile counts as unpublished only when its stored value is not 'true'. It then gets the
    // non-published class and links to temp.non_published_link instead of a settings page.
    SetElement.ApplyTo(new SetElement(null, "temp.published", "[[temp.itemname].published#[_index] | def('true')]", null, null), ctx2);
    PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n      <div class=\"driver col-sm-1 [temp.published | equals('true', '', 'non-published')]\" title=\"[[temp.itemname].title#[_index]]\">", false, false), ctx2);
    // With app.target "odata", tiles link to settings.rst; otherwise they link to
    // connection-settings.rst.
    bool flag = !IfStatement.EvaluateCondition(new IfStatement(null, "app.target", "equals", "odata", null, null), ctx2);
    if (!flag)
    {
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n          <a href=\"[temp.published | equals('true', 'settings.rst?driver=[_value]#connectionFormTab', '[temp.non_published_link]')]\">", false, false), ctx2);
    }
    else
    {
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n              <a href=\"[temp.published | equals('true', 'connection-settings.rst?driver=[_value]', '[temp.non_published_link]')]\">", false, false), ctx2);
    }

    // The title gets the multiword class when the header, after removing "EvdeFen ", has more than
    // one space. For example, "Microsoft SQL Server" has two spaces, so it gets the class and its
    // padding-top drops to 0.
    PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n        <div class=\"thumbnail\">\r\n          <span class=\"app-icon app-icon-[[temp.itemname].icon#[_index] | def | tolower]\"></span>\r\n          <div class=\"driver-title [[temp.itemname].header#[_index] | replace('EvdeFen ','') | Count(' ') | isgreater('1')| equals('true','multiword','')]\">\r\n            [[temp.itemname].header#[_index] | replace('EvdeFen ','')]\r\n          </div>\r\n        </div>\r\n        </a>\r\n      </div>", false, false), ctx2);
  }
}
}

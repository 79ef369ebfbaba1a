/*
 * Two page keywords make up a settings screen for publishing an API and the handler its form posts
 * to. publish_rst renders the page: it sends a same-origin framing header and defaults
 * page.canpublish to false. It then runs the odataGetLicenseInfo keyword, whose callback may
 * overwrite that flag, includes the shared config template, and prints the form, its client script
 * and a progress dialog. publish_mirorel declares its accepted inputs in metadata built in its
 * constructor. When run, it first checks that the referer names the request's host, then adds the
 * framing header and hands the request to the apiserverPublish keyword. The form field names
 * printed by the page line up with the input names in that metadata, so renaming one side means
 * changing the other.
 */
namespace MelmeTro.src
{
  using System.Linq;
  using System;
  using System.IO;
  using MelmeTro;
  using nsoftware.Sys.Internal.Public;

  using System;
  using System.IO;
  using System.Windows.Forms;
  using System.Security;
  using System.Security.Principal;
  using System.Security.AccessControl;
  using System.Web;
  using System.Net.NetworkInformation;
  using System.Security.Cryptography;
  using System.Security.Cryptography.X509Certificates;
  using System.Web.Security;
  using System.Management;
  using System.IO.Compression;
  
  
  
  
  using MelmeTro.Formatters;
  using MelmeTro.BeldeVio;
  using Asn1Codec;
  

using System.Diagnostics.CodeAnalysis;
[SuppressMessage("Microsoft.Maintainability",  "CA1502")]
[SuppressMessage("Microsoft.Naming", "CA1709")]
[SuppressMessage("Microsoft.Maintainability", "CA1506")]
[SuppressMessage("Microsoft.Naming", "CA1704")]
[SuppressMessage("Microsoft.Security", "CA2109")]


  internal sealed partial class publish_mirorel : KeywordBase, IMirorelPage
  {
    
    
    /// <summary>
    /// Each instance builds its own OperationInfo. SetInfo is called only after the input list and
    /// method list are loaded, so it receives the finished description.
    /// </summary>
    public publish_mirorel() : base(null, null, null, "*")
    {
      OperationInfo _tmpmeta = new OperationInfo("publish.mirorel");
      // Required is switched on by default before the list is loaded. Every input element below
      // states its own required value, and platform is the only one marked True.
      _tmpmeta.SetDefaultRequired(true);
      
      
      // pub:* and doc:* are wildcard names covering the prefixed fields the page posts, such as
      // pub:path, pub:method, pub:clean and doc:path. result is the single declared output, and
      // the page script reads it from the response as result["result"].
      _tmpmeta.LoadFromString(@"<mirorel:info title=""Publish"" description=""Publish API."" treatas=""list"" >
<input name=""platform"" description="""" required=""True"" />
<input name=""publicapiurl"" description="""" required=""False"" />
<input name=""pub:*"" description="""" required=""False"" />
<input name=""docusesamelocation"" description="""" required=""False"" />
<input name=""doc:*"" description="""" required=""False"" />
<input name=""userdbtype"" description="""" required=""False"" />
<input name=""userdbconn"" description="""" required=""False"" />
<input name=""useuserdb"" description="""" required=""False"" />
<input name=""logdbtype"" description="""" required=""False"" />
<input name=""logdbconn"" description="""" required=""False"" />
<output name=""result"" description=""""/>
</mirorel:info>");
      
      _tmpmeta.SetMethods(@"");
      
      
      
      
      
      SetInfo(_tmpmeta);
    }
    
    ///<summary>Executes this object based on the context passed to it.</summary>
    protected internal override void Exec(RequestContext ctx)
    {
      // The referer check runs only when a WebContext is available and ctx.output.V.E() is at most
      // 1. Otherwise execution skips straight to the header step.
      WebContext nr = ContextHolder.J();
      if( nr!=null && ctx.output.V.E()<=1 )
      {
        Asn1Codec.HttpRequestWrapper ym = nr.GetRequest();
        // When the request wrapper is null, the referer check is skipped and execution continues
        // to the header and publish steps.
        if( ym!=null )
        {
          string nv95 = ym.GetHeader("referer");
          string nv96 = ym.GetHeader("host");
          // An empty or missing referer fails the same way as one from another host. In both cases
          // Exec returns before the publish keyword runs.
          if( Utilities2.IsEmpty(nv95) || !IsSameHost(nv95, nv96) )
          {
            ResponseWriter nr0 = nr.GetResponse();
            // If the response object is null, no status is set, but the return below still stops
            // the request.
            if(nr0!=null)
              nr0.SetStatusCode(403);
            return;
          }
        }
      }
    
      // The context is fetched again and the same condition repeated, so the header is added
      // whether or not the referer branch ran. SAMEORIGIN tells browsers to show the response in a
      // frame only for the same origin.
      WebContext nr1 = ContextHolder.J();
      if( nr1!=null && ctx.output.V.E()<=1 )
      {
        ResponseWriter nr0 = nr1.GetResponse();
        nr0.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      
      // The request is handed to the apiserverPublish keyword with the "_meta" argument and this
      // page's script path and name. Unlike the license call on the settings page, no callback is
      // passed here.
      MirorelCallKeyword.Run(new MirorelCallKeyword("apiserverPublish", null, null, "_meta", null, null, null,
               null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, true, null, null, null, null, null), ctx);
    }
    
    /// <summary>
    /// The page serves as its own root keyword. ExecMIROREL below passes the page and ctx to
    /// KeywordBase.B.
    /// </summary>
    public KeywordBase GetRootKeyWord()
    {
      return this;
    }
    public void ExecMIROREL(RequestContext ctx)
    {
      KeywordBase.B(this, ctx);
    }
    /// <summary>
    /// Forwards c and oid to CertLib.GetNextExtension and returns the pointer it gives back.
    /// </summary>
    internal static IntPtr NextCertExtension(IntPtr c, IntPtr oid, char method, short server)
    {
      return CertLib.GetNextExtension(c, oid);
    }
    
    private static bool IsSameHost(string referer, string host)
    {
      Uri uri;
      // A referer that is not an absolute URI, such as a bare path, is treated as a different host
      // and leads to the 403 above.
      if( !Uri.TryCreate(referer, UriKind.Absolute, out uri) )
        return false;
      // An empty host header leaves nothing to compare, so any referer that parses as an absolute
      // URI is accepted in that case.
      if( Utilities2.IsEmpty(host) )
        return true;
      // Two forms are compared, both case-insensitive: the URI authority, and host plus port with
      // the port always written out. For example, a referer for host h on the default HTTP port
      // has authority h and second form h:80. A host header of h, H or h:80 matches, while h:8080
      // matches neither.
      return string.Equals(uri.Authority, host, StringComparison.OrdinalIgnoreCase)
        || string.Equals(uri.Host + ":" + uri.Port, host, StringComparison.OrdinalIgnoreCase);
    }
    
  }
  
}

namespace MelmeTro
{
  using System.Linq;
  using System;
  using System.IO;
  using MelmeTro;
  using nsoftware.Sys.Internal.Public;

  using System;
  using System.IO;
  using System.Windows.Forms;
  using System.Security;
  using System.Security.Principal;
  using System.Security.AccessControl;
  using System.Web;
  using System.Net.NetworkInformation;
  using System.Security.Cryptography;
  using System.Security.Cryptography.X509Certificates;
  using System.Web.Security;
  using System.Management;
  using System.IO.Compression;
  
  
  
  
  using MelmeTro.Formatters;
  using MelmeTro.BeldeVio;
  using Asn1Codec;
  

using System.Diagnostics.CodeAnalysis;
[SuppressMessage("Microsoft.Maintainability",  "CA1502")]
[SuppressMessage("Microsoft.Naming", "CA1709")]
[SuppressMessage("Microsoft.Maintainability", "CA1506")]
[SuppressMessage("Microsoft.Naming", "CA1704")]
[SuppressMessage("Microsoft.Security", "CA2109")]


  internal sealed partial class publish_rst : KeywordBase, IMirorelPage
  {
    
    /// <summary>
    /// Renders the publish settings page. The form on it posts to src/publish.mirorel.
    /// </summary>
    public publish_rst() : base(null, null, null, "*")
    {
    }
    
    ///<summary>Executes this object based on the context passed to it.</summary>
    protected internal override void Exec(RequestContext ctx)
    {
      // Adds the same framing header as the form handler, under the same condition, before any
      // page output is printed.
      WebContext nr = ContextHolder.J();
      if( nr!=null && ctx.output.V.E()<=1 )
      {
        ResponseWriter nr0 = nr.GetResponse();
        nr0.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      
      // The flag starts as false before the license lookup. The page therefore shows the license
      // warning and disables the submit button unless SetCanPublish later sets it to true.
      SetElement.ApplyTo(new SetElement(null, "page.canpublish", "false", null, null), ctx);
      
      // Calls odataGetLicenseInfo with "out", matching the out.canpublish item that SetCanPublish
      // reads. The callback is the static canPublishHandler, created on the first render and
      // reused on every later one.
      MirorelCallKeyword.Run(new MirorelCallKeyword("odataGetLicenseInfo", null, "out", "_meta", null, null, null,
               null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, (publish_rst.canPublishHandler == null ? publish_rst.canPublishHandler = new ContextAction(publish_rst.SetCanPublish) : publish_rst.canPublishHandler), null, null, null), ctx);
      
      // Includes includes/config.rst, resolved against this page's script path, before the form is
      // printed so its output comes first.
      IncludeTag.ExecuteScript(new IncludeTag("includes/config.rst", null, GetScriptPath()), ctx);

      // Bracketed expressions read page.canpublish after the lookup has set it. equals('true',
      // 'hidden', '') hides the license warning when the flag is true. equals('true', '',
      // 'disabled') disables the submit button for any other value; for example, "False" becomes
      // "false" after tolower and yields disabled.
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"

<form class=""form-horizontal form-settings sync-changes"" id=""publishFrom"" role=""form"" action=""src/publish.mirorel"" method=""POST"">

  <div class=""alert alert-warning alert-dismissible fade in [page.canpublish | tolower | equals('true', 'hidden', '')]"" id=""publishwarning""><content>The publish feature is not available in this version.  Click <a target=""_blank"" href=""http://www.vendor.example/apiserver/order/"">here</a> for other licensing options.</content></div>

  <h4 class=""page-header"">API をデプロイする</h4>

  <div class=""pull-right save-btn"" style=""width: 100px"">
    <button style=""width: 100px"" id=""btn-publish"" name=""settingsbtn"" type=""submit"" class=""btn btn-primary"" data-spy=""affix"" data-offset-top=""60"" data-loading-text=""[i18n('publish_0002','Publishing...')]"" [page.canpublish | tolower | equals('true', '', 'disabled')]>
      <i class=""fa fa-send""></i> デプロイ
    </button>
  </div>

  <div class=""row"">
    <div class=""col-xs-8 col-sm-10"">
  <p>
    次のプラットフォームから選択して、API をデプロイします。プラットフォームを選択したら、API Server がAPI リソースとドキュメントを配置するフォルダ、もしくはFTP サーバーを入力します。ログが書き込まれるデータベース接続の設定も必要です。  
  </p>
    </div>
  </div>
  
  <br/>
",  false, false), ctx);
    {
      // Maps the running environment to a platform name. A lowercased _about.env of net gives
      // windows, and anything else gives java; for instance, "NET" becomes "net" and so windows.
      SetElement.ApplyTo(new SetElement(null, "tmp.currentPlatform", "[_about.env | tolower | equals('net', 'windows', 'java')]", null, null), ctx);
      
      // The platform warning stays hidden only when the saved platform, lowercased, equals
      // tmp.currentPlatform. Each select marks its saved option by comparing the lowercased
      // setting with a lowercase literal, so a stored "SQLite" selects the SQLite option. A value
      // matching no option leaves none marked, and the browser then shows the first option.
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"
  <div class=""alert alert-warning alert-dismissible fade in [_settings.platform | tolower | equals('[tmp.currentPlatform]', 'hidden', '')]"" id=""platformwarning""><button type=""button"" class=""close"" onclick=""$(this).parent().addClass('hidden');""><span aria-hidden=""true"">&times;</span><span class=""sr-only"">Close</span></button><content>WARNING: The platform you chosen is different than the platform that API Server running. You may need to change the ConnectionString after publish.</content></div>
  
  <div class=""form-group"">
    <label for=""platform"" class=""col-sm-2 control-label"">プラットフォーム</label>
    <div class=""col-sm-3 col-md-2"">
      <select class=""form-control"" name=""platform"" id=""platform"" data-html=""true"">
        <option value=""Windows"" [_settings.platform | tolower | equals('windows', 'selected', '')]>Windows</option>
        <option value=""Java"" [_settings.platform | tolower | equals('java', 'selected', '')]>Java</option>
        
      </select>
    </div>
  </div>
  
  <h4 class=""page-header"">デプロイ場所：</h4>

  <div class=""form-group"">
    <div class=""col-sm-12"">
      [CheckBox(""
        name:'pub:clean',
        label:'[i18n(\""publish_0064\"",\""Clean publish directory\"")]',
        checked:[_settings.pub_clean | iftrue('checked', '')]
      "")]
    </div>
  </div>
        
  <div id=""publish_location"" class=""form-group"">
    <label for=""pub:method"" class=""col-sm-2 control-label"">デプロイメソッド：</label>
    <div class=""col-sm-3 col-md-2"">
      <select class=""form-control options"" name=""pub:method"" id=""pub:method"" data-toggle=""popover"" data-html=""true"" data-trigger=""hover"">
        <option value=""localFolder"" [_settings.pub_method | tolower | equals('localfolder', 'selected', '')]>ファイルシステム</option>
        
      </select>
    </div>
  </div>
  
  <div id=""localFolder"">
    [InputBox(""
      name:'pub:path',
      label:'[i18n(\""publish_0014\"",\""Path\"")]',
      placeholder: 'file://',
      label-width: 2,
      width: 6,
      required:required
    "", [_settings.pub_path])]
  </div>



  <h4 class=""page-header"">API ヘルプ：</h4>

  <div class=""form-group"">
    <div class=""col-sm-12"">
      [CheckBox(""
        name:'doc:clean',
        label:'[i18n(\""publish_0065\"",\""Clean document directory\"")]',
        checked:[_settings.doc_clean | iftrue('checked', '')]
      "")]
    </div>
  </div>

  <div class=""form-group"">
    <div class=""col-sm-12"">
      [CheckBox(""
        name:docusesamelocation,
        label:'[i18n(\""publish_0029\"",\""Publish documentation to the same location as the API\"")]',
        checked:[_settings.docusesamelocation | iftrue('checked', '')]
      "")]
    </div>
  </div>
  
  <div id=""documentation_settings"">
    <div class=""form-group"">
      <label class=""col-sm-2 control-label""><b>Public API URL:</b></label>
      <div class=""col-sm-6""><input class=""form-control"" name=""publicapiurl"" id=""publicapiurl"" type='text' placeholder='' value=""[_settings.publicapiurl]"" /></div>
    </div>

    <div id=""publish_doc_location"" class=""form-group"">
      <label for=""doc:method"" class=""col-sm-2 control-label"">公開メソッド：</label>
      <div class=""col-sm-3 col-md-2"">
        <select class=""form-control options2"" name=""doc:method"" id=""doc:method"" data-toggle=""doc-popover"" data-html=""true"" data-trigger=""hover"">
          <option value=""localFolder"" [_settings.doc_method | tolower | equals('localfolder', 'selected', '')]>ファイルシステム</option>
          
        </select>
      </div>
    </div>

    <div id=""localFolder_doc"">
      [InputBox(""
        name:'doc:path',
        label:'[i18n(\""publish_0033\"",\""Path\"")]',
        placeholder: 'file://',
        label-width: 2,
        width: 6,
        required:required
      "", [_settings.doc_path])]
    </div>            


  </div>
  
  <h4 class=""page-header"">ユーザーデータベース：</h4>
  
  <div id=""userDatabase"">
    <div class=""form-group"">
      <label for=""user-dbtype"" class=""col-sm-2 control-label"">データベースタイプ：</label>
      <div class=""col-sm-4 col-md-3"">
        <select class=""form-control"" name=""userdbtype"" id=""userdbtype"" data-toggle=""popover"" data-html=""true"" data-trigger=""hover"">
          <option value=""MySQL"" [_settings.userdbtype | tolower | equals('mysql', 'selected', '')]>MySQL</option>
          <option value=""Oracle"" [_settings.userdbtype | tolower | equals('oracle', 'selected', '')]>Oracle</option>
          <option value=""PostgreSQL"" [_settings.userdbtype | tolower | equals('postgresql', 'selected', '')]>PostgreSQL</option>
          <option value=""Microsoft SQL Server"" [_settings.userdbtype | tolower | equals('microsoft sql server', 'selected', '')]>Microsoft SQL Server</option>
          <option value=""SQLite"" [_settings.userdbtype | tolower | equals('sqlite', 'selected', '')]>SQLite</option>
        </select>
      </div>
    </div>
    <div class=""form-group"">
      <label class=""col-sm-2 control-label"">接続文字列：</label>
      <div class=""col-xs-9 col-sm-8""><textarea name=""userdbconn"" id=""userdbconn"" class=""form-control"" required=""required"">[_settings.userdbconn]</textarea></div>
    </div>
    
    <h4 class=""page-header"">ログデータベース：</h4>
    
    <div class=""form-group"">
      <div class=""col-sm-12"">
        [CheckBox(""
          name:useuserdb,
          label:'[i18n(\""publish_0056\"",\""Use the same database connection as Users above\"")]',
          checked:[_settings.useuserdb | iftrue('checked', '')]
        "")]
      </div>
    </div>
  </div>
  
  <div id=""log_database"">
    <div class=""form-group"">
      <label for=""log-dbtype"" class=""col-sm-2 control-label"">データベースタイプ：</label>
      <div class=""col-sm-4 col-md-3"">
        <select class=""form-control"" name=""logdbtype"" id=""logdbtype"" data-toggle=""popover"" data-html=""true"" data-trigger=""hover"">
          <option value=""MySQL"" [_settings.logdbtype | tolower | equals('mysql', 'selected', '')]>MySQL</option>
          <option value=""Oracle"" [_settings.logdbtype | tolower | equals('oracle', 'selected', '')]>Oracle</option>
          <option value=""PostgreSQL"" [_settings.logdbtype | tolower | equals('postgresql', 'selected', '')]>PostgreSQL</option>
          <option value=""Microsoft SQL Server"" [_settings.logdbtype | tolower | equals('microsoft sql server', 'selected', '')]>Microsoft SQL Server</option>
          <option value=""SQLite"" [_settings.logdbtype | tolower | equals('sqlite', 'selected', '')]>SQLite</option>
        </select>
      </div>
    </div>
    <div class=""form-group"">
      <label class=""col-sm-2 control-label"">接続文字列：</label>
      <div class=""col-xs-9 col-sm-8""><textarea name=""logdbconn"" id=""logdbconn"" class=""form-control"" required=""required"">[_settings.logdbconn]</textarea></div>
    </div>
  </div>

</form>
",  false, false), ctx);
    }
    {
      
      // Checking docusesamelocation or useuserdb disables the related inputs, and browsers omit
      // disabled fields from a post. Default connection strings fill a textarea at load only when
      // it is empty, but changing platform or database type always overwrites it. Every 200 ms the
      // bar moves halfway toward 95, with parseInt truncating: 0, 47.5, 71, 83, 89, 92, 93.5, 94,
      // 94.5, then it stays. Success or error stops the timer after 500 ms and sets 100.
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"

<script>
  mirorel.publish = mirorel.publish || {};
  $(function() {
    var DEFAULT_PORT = { ""FTP"": 21, ""FTPS_EXP"":21, ""SFTP"": 22, ""FTPS_IMP"": 990};
    /* shows the the first platform */
    $('#platform li a:first').tab('show');
    $(""#platform"").change(function() {
      $(""#userdbconn"").text(mirorel.publish.getDefaultConnectionString($(""#platform"").val(), $(""#userdbtype"").val()));
      $(""#logdbconn"").text(mirorel.publish.getDefaultConnectionString($(""#platform"").val(), $(""#logdbtype"").val()));
      if ($(""#platform"").val() != ""[_about.env | tolower | equals('net', 'Windows', 'Java')]"") {
        $(""#platformwarning"").removeClass(""hidden"");
      } else {
        $(""#platformwarning"").addClass(""hidden"");
      }
    });

    /* shows local folder first and hide the ftp setting */
    $('#ftp').hide();
    /* PUBLISH LOCATION TOGGLE */
    $('#publish_location .options').change(function() {
      if ($(this).val() == 'localFolder') {
        $('#ftp').hide();
        $('#localFolder').show();
      }

      if ($(this).val() == 'ftp') {
        $('#localFolder').hide();
        $('#ftp').fadeIn('500');
      }
    });

    /* DOCUMENTATION SHOW/HIDE */
    if ($('#docusesamelocation').prop('checked')) {
      $(""#documentation_settings input, #documentation_settings select"").prop('disabled', true);
    }
    $('#docusesamelocation').change(function() {
      if (this.checked) {
        $(""#documentation_settings input, #documentation_settings select"").prop('disabled', true);
      } else {
        $(""#documentation_settings input, #documentation_settings select"").prop('disabled', false);
      }
    });

    /* shows local folder for Help Documentation first and hide the ftp setting */
    $('#ftp_doc').hide();

    /* Help Documentation TOGGLE */
    $('#doc-pubtype').change(function() {
      if ($(this).val() == 'localFolder_doc') {
        $('#ftp_doc').hide();
        $('#localFolder_doc').fadeIn('500');
      }

      if ($(this).val() == 'ftp_doc') {
        $('#localFolder_doc').hide();
        $('#ftp_doc').fadeIn('500');
      }
    });

    /* The ""Protocol"" field switch */
    $(""#ftp select.ftp-selector, #ftp_doc select.ftp-selector"").change(function() {
      var protocol = $(this).val();
      if (protocol) {
        $(this).parents(""div.ftp_settings"").find(""input.ftpport"").attr(""placeholder"", DEFAULT_PORT\[protocol.toUpperCase()]);
      }
    });

    /* Default User Database Connection */
    mirorel.publish.getDefaultConnectionString = function(platform, driver) {
      var conn = """";
      if (platform == ""Windows"") {
        if (driver == ""MySQL"") {
          conn = ""Server=<Server>;Port=3306;Database=<Database>;User=<User>;Password=<Password>"";
        } else if (driver == ""Oracle"") {
          conn = ""User Id=<User>;Password=<Password>;Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=<Host>)(PORT=1521))(CONNECT_DATA=(SID=<SID>)));"";
        } else if (driver == ""PostgreSQL"") {
          conn = ""HOST=localhost;PORT=5432;DATABASE=<Database>;USER ID=<User>;PASSWORD=<Password>"";
        } else if (driver == ""Microsoft SQL Server"") {
          conn = ""Data Source=<Server>;Initial Catalog=<Database>;User Id=<User>;Password=<Password>"";
        } else if (driver == ""SQLite"") {
          conn = ""Data Source=<Database>"";
        }
      } else if (platform == ""Java"") {
        if (driver == ""MySQL"") {
          conn = ""jdbc:evdefen:mysql:Server=<Server>;Port=3306;Database=<Database>;User=<User>;Password=<Password>"";
        } else if (driver == ""Oracle"") {
          conn = ""jdbc:oracle:thin:<User>/<Password>@localhost:1521:<SID>"";
        } else if (driver == ""PostgreSQL"") {
          conn = ""jdbc:postgresql://<Server>:5432/<Database>?user=<User>&password=<Password>"";
        } else if (driver == ""Microsoft SQL Server"") {
          conn = ""jdbc:sqlserver://<Server>:1433;DatabaseName=<Database>;instanceName=<Instance>;User=<User>;Password=<Password>"";
        } else if (driver == ""SQLite"") {
          conn = ""jdbc:sqlite:<Database>"";
        }
      }
      return conn;
    }
    $(""#userdbtype"").change(function() {
      $(""#userdbconn"").text(mirorel.publish.getDefaultConnectionString($(""#platform"").val(), $(this).val()));
    });
    if ($(""#userdbconn"").text().length <= 0) {
      $(""#userdbconn"").text(mirorel.publish.getDefaultConnectionString($(""#platform"").val(), $(""#userdbtype"").val()));
    }

    /* Use the same database connection as Users above */
    if ($('#useuserdb').prop('checked')) {
      $(""#log_database textarea, #log_database select"").prop('disabled', true);
    }
    $('#useuserdb').change(function() {
      if (this.checked) {
        $(""#log_database textarea, #log_database select"").prop('disabled', true);
      } else {
        $(""#log_database textarea, #log_database select"").prop('disabled', false);
      }
    });
    $(""#logdbtype"").change(function() {
      $(""#logdbconn"").text(mirorel.publish.getDefaultConnectionString($(""#platform"").val(), $(this).val()));
    });
    if ($(""#logdbconn"").text().length <= 0) {
      $(""#logdbconn"").text(mirorel.publish.getDefaultConnectionString($(""#platform"").val(), $(""#logdbtype"").val()));
    }

    /* Form */
    $(""#publishFrom"").on(""beforeSubmit"", function() {
      $(""#publishModal .progress-bar"").addClass(""active"").removeClass(""progress-bar-success progress-bar-danger"");
      $(""#failed-tip, #success-tip"").hide();

      mirorel.publish.progress(0);
      $('#publishModal').modal();
      mirorel.publish.mockProgress = setInterval(mirorel.publish.progressHalf, 200);
    }).on(""success"", function(e, result, error) {
      setTimeout(function(){
        clearInterval(mirorel.publish.mockProgress);
        mirorel.publish.progress(100);
        var statusCode = result\[""result""\];
        if(error) {
          mirorel.publish.publishError(statusCode, error\[""mirorel:emessage""\]);
        } else {
          $(""#publishModal .progress-bar"").removeClass(""active"").addClass(""progress-bar-success"");
          $(""#success-tip"").fadeIn();
        }
      }, 500);
    }).on(""error"", function(e, result) {
      setTimeout(function(){
        clearInterval(mirorel.publish.mockProgress);
        mirorel.publish.progress(100);
        mirorel.publish.publishError(0, result\[""mirorel:emessage""\]);
      }, 500);
    });
  });

  mirorel.publish.successIcon = ""<i class='fa fa-check-circle' aria-hidden='true' style='color:#198764;'></i> "";
  mirorel.publish.failedIcon = ""<i class='fa fa-times-circle' aria-hidden='true' style='color:#c7254e;'></i> "";
  mirorel.publish.publishError = function(status, msg) {
    $(""#publishModal .progress-bar"").removeClass(""active"").addClass(""progress-bar-danger"");
    $(""#failed-tip"").text(msg);
    $(""#failed-tip"").fadeIn();
  };
  mirorel.publish.progress = function(val) {
    console.log(val);
    $(""#publishModal .progress-bar"").css('width', val+'%').attr('aria-valuenow', val);
  };
  mirorel.publish.progressHalf = function() {
    var p = $(""#publishModal .progress-bar"");
    var val = parseInt(p.attr('aria-valuenow'));
    if (val < 95) {
      mirorel.publish.progress(val + (95-val)/2);
    }
  }

</script>

<br/>

<div class=""modal fade"" id=""publishModal"" tabindex=""-1"" role=""dialog"" aria-labelledby=""publishModalLabel"" aria-hidden=""true"">
  <div class=""modal-dialog"">
    <div class=""modal-content"">
      <div class=""modal-header"">
        <button type=""button"" class=""close"" data-dismiss=""modal"">
          <span aria-hidden=""true"">&times;</span><span class=""sr-only"">閉じる</span>
        </button>
        <h4 class=""modal-title"" id=""publishModalLabel"">デプロイ</h4>
      </div>
      <div class=""modal-body"">
        <div class=""progress"">
          <div class=""progress-bar progress-bar-striped active"" role=""progressbar"" aria-valuenow=""100"" aria-valuemin=""0"" aria-valuemax=""100"" style=""width: 100%;"">
          </div>
        </div>
        <div id=""success-tip"" class=""alert alert-success"" role=""alert"">Your APIs were published successfully.</div>
        <div id=""failed-tip"" class=""alert alert-danger"" role=""alert"">For some reasons, your publishing failed.</div>
      </div>
      <div class=""modal-footer"">
        <button type=""button"" id=""close-btn"" class=""btn btn-default""  data-dismiss=""modal""><i class=""fa fa-close""></i> 閉じる</button>
      </div>
    </div>
  </div>
</div>


",  false, false), ctx);
    }
    }
    
    /// <summary>
    /// The page serves as its own root keyword. ExecMIROREL below passes the page and ctx to
    /// KeywordBase.B, matching the form handler class.
    /// </summary>
    public KeywordBase GetRootKeyWord()
    {
      return this;
    }
    public void ExecMIROREL(RequestContext ctx)
    {
      KeywordBase.B(this, ctx);
    }
    /// <summary>
    /// Holds the delegate wrapping SetCanPublish. It is created at the first render by the
    /// expression in Exec and reused afterwards.
    /// </summary>
    static ContextAction canPublishHandler;
    
    /// <summary>
    /// Runs as the license lookup's callback, after that call has filled its out items.
    /// </summary>
    static void SetCanPublish(RequestContext ctx1)
    {
      // Copies out.canpublish into page.canpublish. def('false') supplies false when the lookup
      // left no value, so in that case the page keeps the warning shown and the button disabled.
      SetElement.ApplyTo(new SetElement(null, "page.canpublish", "[out.canpublish | def('false')]", null, null), ctx1);
    }
    
  }
}

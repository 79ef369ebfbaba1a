/*
 * Serves fixed, Japanese-language help pages for six operations: fileMove, fileReadLine, fileRead,
 * fileReceive, fileWrite and xmlClose, with one page class per operation. Each page's Exec looks
 * up the current web context. When a context exists and ctx.output.V.E() is not above 1, it adds
 * an X-Frame-Options: SAMEORIGIN header. It then writes one literal HTML block and two content
 * markers through PrintTagHandler.WriteOutput. Each page is its own root keyword, and ExecMIROREL
 * hands the page and the unchanged request context to KeywordBase.B; two page classes also nest
 * small field-only holder types.
 */
namespace MelmeTro.help.odata
{
    using System.Collections.Generic;
    using System.Data;
	using System.Collections;
    using MelmeTro;
	using Asn1Codec;

    #region pg_op_filemove_rst

    internal sealed partial class pg_op_filemove_rst : KeywordBase, IMirorelPage
	{
		/// <summary>
		/// All six pages pass the same base arguments, three nulls and "*", so the pages differ
		/// only in the HTML literal each one writes.
		/// </summary>
		public pg_op_filemove_rst() : base(null, null, null, "*")
		{
		}
		/// <summary>
		/// The header step runs before any page text is written, so anything added to the output
		/// must go below it to keep the header ahead of the body.
		/// </summary>
		protected internal override void Exec(RequestContext ctx)
		{
			// GetCurrent may return null, which the next condition checks; with no context the
			// page still renders in full and only the header is left out.
			WebContext ikey = ContextHolder.GetCurrent();
			// The && short-circuits, so ctx.output.V.E() is evaluated only when a context exists.
			// The header is added when that value is 1 or less: for 0 or 1 it is added, and for 2
			// it is skipped.
			if (ikey != null
				&& !(ctx.output.V.E() > 1))
			{
				ResponseWriter response = ikey.GetResponse();
				// SAMEORIGIN tells browsers to show this page inside a frame only when the framing
				// page has the same origin.
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// This is a verbatim string, so each doubled quote becomes one quote in the HTML. The
			// stylesheets and scripts use relative paths such as ../lib and ../../ui/common, so
			// they resolve only against the URL this page is served from. The body lays out a left
			// column and a content area holding the operation's title, description, required and
			// optional parameters, and output attributes.
			PrintTagHandler.WriteOutput(new PrintTagHandler(@"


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
            <h1 id=""default"">fileMove</h1>





<p>指定されたパスにファイル、もしくはディレクトリを移動。</p>

<p>          
<h2>必要なパラメータ</h2>

          <ul><li><b>source</b>:移動されるソースのパス。
      </li><li><b>destination</b>:移動する先。
      </li></ul>
          

<h2>オプションパラメータ</h2>

          <ul><li><b>force</b>:Force がtrue に設定されている場合、オペレーションは欠けているディレクトリを作成します。
   
              TRUE またはFALSE が使用可能です。
        デフォルト値はTRUE です。
      </li></ul>
    

<h2>アウトプットアトリビュート</h2>

    <ul><li><b>file:source</b>:ソースファイルへのフルパス。
  </li><li><b>file:destination</b>:コピー先ファイルへのフルパス。
    </li></ul> </p>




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
  






", false, false), ctx);
			// Both markers are written as separate calls after the whole body, including its
			// closing scripts, with nothing written between them.
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		/// <summary>
		/// Returns the page itself, so no parent keyword is looked up; every page in this group
		/// does the same.
		/// </summary>
		public KeywordBase GetRootKeyWord()
		{
			return this;
		}
		/// <summary>
		/// Does not call Exec directly. It passes this page and the same context to KeywordBase.B,
		/// as every page here does.
		/// </summary>
		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}
	}

    #endregion pg_op_filemove_rst

    #region pg_op_filereadline_rst

    /// <summary>
    /// Follows the same Exec flow as the fileMove page. Only the literal differs: it documents the
    /// required file parameter, the optional separator (default newline) and encoding (default
    /// UTF-8), and the outputs file:line and file:data.
    /// </summary>
    internal sealed class pg_op_filereadline_rst : KeywordBase, IMirorelPage
	{
		public pg_op_filereadline_rst() : base(null, null, null, "*")
		{
		}
		protected internal override void Exec(RequestContext ctx)
		{
			WebContext ikey = ContextHolder.GetCurrent();
			// Same guard as the other pages: the context must be non-null before ctx.output.V.E()
			// is evaluated, and the header is skipped when that value exceeds 1.
			if (ikey != null
				&& !(ctx.output.V.E() > 1))
			{
				ResponseWriter response = ikey.GetResponse();
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			PrintTagHandler.WriteOutput(new PrintTagHandler(@"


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
            <h1 id=""default"">fileReadLine</h1>





<p>テキストファイルを読み、データを輩出。</p>

<p>          
<h2>必要なパラメータ</h2>

          <ul><li><b>file</b>:読み込むファイル名。
      </li></ul>
          

<h2>オプションパラメータ</h2>

          <ul><li><b>separator</b>:ファイルのセパレータ。
        デフォルト値は改行文字です。
      </li><li><b>encoding</b>:ファイルのエンコーディング。
        デフォルト値はUTF-8 です。
      </li></ul>
    

<h2>アウトプットアトリビュート</h2>

    <ul><li><b>file:line</b>:ファイルのライン数。
  </li><li><b>file:data</b>:ファイルデータ。
    </li></ul> </p>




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
  






", false, false), ctx);
			// Markers follow the body in the same order as on the other pages, so any code that
			// looks for them sees the same layout on every page.
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		public KeywordBase GetRootKeyWord()
		{
			return this;
		}
		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}
/// <summary>
/// This holder, nested in the fileReadLine page, groups a statement name, an EvdeFen.Sql statement
/// and its StatementType into one object. Its constructor assigns nothing, so StatementName starts
/// as null until a caller sets it.
/// </summary>
internal sealed class SqlStatementEntry
{
	internal string StatementName;
	internal global::EvdeFen.Sql.SqlStatement Statement;
	/// <summary>
	/// StatementKind is stored apart from Statement, and nothing in this type keeps the two
	/// consistent, so whoever fills an entry must set both.
	/// </summary>
	internal global::EvdeFen.Sql.StatementType StatementKind;
	internal SqlStatementEntry()
	{
	}
}
/// <summary>
/// Wraps a single CompressedDataPacket reference. Because the holder is a class, every piece of
/// code sharing one ReaderHolder sees a Reader that has been replaced, and Reader is null until
/// assigned.
/// </summary>
internal sealed class ReaderHolder
{
	internal CompressedDataPacket Reader;
	internal ReaderHolder()
	{
	}
}
	}

    #endregion pg_op_filereadline_rst

    #region pg_op_fileread_rst

    internal sealed partial class pg_op_fileread_rst : KeywordBase, IMirorelPage
	{
		/// <summary>
		/// Same constructor arguments as the other pages. This page's literal documents fileRead,
		/// which, unlike fileReadLine, lists no separator parameter and only the file:data output.
		/// </summary>
		public pg_op_fileread_rst() : base(null, null, null, "*")
		{
		}
		/// <summary>
		/// Same header-then-literal-then-markers sequence as the other pages; only the operation
		/// text inside the literal changes.
		/// </summary>
		protected internal override void Exec(RequestContext ctx)
		{
			WebContext ikey = ContextHolder.GetCurrent();
			if (ikey != null
				&& !(ctx.output.V.E() > 1))
			{
				ResponseWriter response = ikey.GetResponse();
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			PrintTagHandler.WriteOutput(new PrintTagHandler(@"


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
            <h1 id=""default"">fileRead</h1>





<p>テキストファイルを読み、データを輩出。</p>

<p>          
<h2>必要なパラメータ</h2>

          <ul><li><b>file</b>:読み込むファイル名。
      </li></ul>
          

<h2>オプションパラメータ</h2>

          <ul><li><b>encoding</b>:ファイルのエンコーディング。
        デフォルト値はUTF-8 です。
      </li></ul>
    

<h2>アウトプットアトリビュート</h2>

    <ul><li><b>file:data</b>:ファイルデータ。
    </li></ul> </p>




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
  






", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		public KeywordBase GetRootKeyWord()
		{
			return this;
		}
		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}
/// <summary>
/// This field-only holder is nested in the fileRead page. The constructor sets nothing, so FileName
/// and Encoding start as null and Length and Position start at 0.
/// </summary>
internal sealed class ReadState
{
	internal string FileName;
	internal int Length;
	internal int Position;
	/// <summary>
	/// Encoding holds a name as a string rather than an encoding object, so a caller must resolve
	/// it before decoding any bytes.
	/// </summary>
	internal string Encoding;
	internal ReadState()
	{
	}
}
	}

    #endregion pg_op_fileread_rst

    #region pg_op_filereceive_rst

    /// <summary>
    /// Help page for fileReceive. Its literal notes that Data must be the last form field, that
    /// Encoding accepts None or Base64, and that ReadFromRequest (default false) reads the content
    /// straight from the POST body.
    /// </summary>
    internal sealed class pg_op_filereceive_rst : KeywordBase, IMirorelPage
	{
		public pg_op_filereceive_rst() : base(null, null, null, "*")
		{
		}
		protected internal override void Exec(RequestContext ctx)
		{
			// The context lookup and header condition are identical to the other pages, so a
			// change to the framing rule must be repeated in all six classes.
			WebContext ikey = ContextHolder.GetCurrent();
			if (ikey != null
				&& !(ctx.output.V.E() > 1))
			{
				ResponseWriter response = ikey.GetResponse();
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			PrintTagHandler.WriteOutput(new PrintTagHandler(@"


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
            <h1 id=""default"">fileReceive</h1>





<p>リクエストからファイルを受け取る。</p>

<p>          
<h2>必要なパラメータ</h2>

          <ul><li><b>file</b>:受け取られるファイル名。
      </li></ul>
          

<h2>オプションパラメータ</h2>

          <ul><li><b>Data</b>:ファイルの内容。このインプットはフォームの最後のフィールドでなければなりません。
      </li><li><b>Encoding</b>:データのトランスファーエンコーディング。
   
              None またはBase64 が使用可能です。
      </li><li><b>ReadFromRequest</b>:これがtrue に設定されている場合、ファイル内容はHTTP Post のボディ内容から直接読まれます。
   
              TRUE またはFALSE が使用可能です。
        デフォルト値はfalse です。
      </li></ul>
    

<h2>アウトプットアトリビュート</h2>

    <ul><li><b>file:file</b>:書き込まれたファイルのフルパス。
    </li></ul> </p>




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
  






", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		public KeywordBase GetRootKeyWord()
		{
			return this;
		}
		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}
	}

    #endregion pg_op_filereceive_rst

    #region pg_op_filewrite_rst

    /// <summary>
    /// Help page for fileWrite. It documents force (default TRUE, creates missing directories),
    /// mode (truncate or append, default truncate) and encoding (default UTF-8, platform default
    /// when none), with outputs file:file and file:cdate.
    /// </summary>
    internal sealed class pg_op_filewrite_rst : KeywordBase, IMirorelPage
	{
		public pg_op_filewrite_rst() : base(null, null, null, "*")
		{
		}
		protected internal override void Exec(RequestContext ctx)
		{
			WebContext ikey = ContextHolder.GetCurrent();
			if (ikey != null
				&& !(ctx.output.V.E() > 1))
			{
				ResponseWriter response = ikey.GetResponse();
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			PrintTagHandler.WriteOutput(new PrintTagHandler(@"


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
            <h1 id=""default"">fileWrite</h1>





<p>ファイルにエンコードされたデータを書き込み。</p>

<p>          
<h2>必要なパラメータ</h2>

          <ul><li><b>file</b>:ファイル名。
      </li><li><b>data</b>:ファイルに書き込まれるデータ。
      </li></ul>
          

<h2>オプションパラメータ</h2>

          <ul><li><b>force</b>:Force がtrue に設定されている場合、オペレーションは欠けているディレクトリを作成します。
   
              TRUE またはFALSE が使用可能です。
        デフォルト値はTRUE です。
      </li><li><b>mode</b>:書き込みのモード。
   
              Truncate またはappend が使用可能です。
        デフォルト値はtruncate です。
      </li><li><b>encoding</b>:ファイルのエンコーディング。none が指定されている場合、プラットフォームのデフォルトのエンコーディングが使われます。
        デフォルト値はUTF-8 です。
      </li></ul>
    

<h2>アウトプットアトリビュート</h2>

    <ul><li><b>file:file</b>:書き込まれるファイルのフルパス。
  </li><li><b>file:cdate</b>:ファイルの更新日。
    </li></ul> </p>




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
  






", false, false), ctx);
			// The two markers are written after the body, in the same order and with the same text
			// as on every other page.
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		public KeywordBase GetRootKeyWord()
		{
			return this;
		}
		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}
	}

    #endregion pg_op_filewrite_rst

    #region pg_op_xmlclose_rst

    internal sealed partial class pg_op_xmlclose_rst : KeywordBase, IMirorelPage
	{
		/// <summary>
		/// Help page for xmlClose. Its literal lists only the required handle parameter, with no
		/// optional-parameter or output-attribute sections, so its body is shorter than the others.
		/// </summary>
		public pg_op_xmlclose_rst() : base(null, null, null, "*")
		{
		}
		protected internal override void Exec(RequestContext ctx)
		{
			WebContext ikey = ContextHolder.GetCurrent();
			if (ikey != null
				&& !(ctx.output.V.E() > 1))
			{
				ResponseWriter response = ikey.GetResponse();
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			PrintTagHandler.WriteOutput(new PrintTagHandler(@"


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
            <h1 id=""default"">xmlClose</h1>





<p>XML ドキュメントの読み書きを開始。 </p>

<p>          
<h2>必要なパラメータ</h2>

          <ul><li><b>handle</b>:指定されたXML リーダーのハンドル。
      </li></ul> </p>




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
  






", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		public KeywordBase GetRootKeyWord()
		{
			return this;
		}
		/// <summary>
		/// Same routing as the other five pages; if the dispatch through KeywordBase.B changes,
		/// each page's ExecMIROREL must be changed to match.
		/// </summary>
		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}
	}

    #endregion pg_op_xmlclose_rst

}

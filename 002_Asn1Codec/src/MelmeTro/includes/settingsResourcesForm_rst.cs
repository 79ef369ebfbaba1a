/*
 * Renders the Resources settings page. It may add a same-origin framing header, runs the shared
 * config.rst include, and then writes one fixed block of HTML and JavaScript that holds a resource
 * table and an add button. All data work happens in that browser script: it fetches the resource
 * list from src/tables.rsd and sets up a template editor whose callbacks call the listing, schema,
 * generate, save and load endpoints under src/. listTables and listColumns POST the chosen
 * ConnectionName, and getSchemaInfo passes the clicked row's connection, table and description
 * back along with the fetched column items. Deleting a row sends a DELETE to src/tables.rsd with
 * the row's name as Table and then reloads the list, while load copies the first item's data into
 * content before calling back. The class also has two small static helpers that forward to an
 * Assembly property and a Socket method.
 */
using System.Xml.XPath;
using System.Web;
using System.Xml.Xsl;
using System.Security.Policy;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Security.AccessControl;
using System.Reflection;
using MelmeTro;
using MelmeTro.AppOps;
using System.Management;
using System.Net.Sockets;

namespace MelmeTro.includes
{
	/// <summary>
	/// Page class reached through the IMirorelPage members below. Exec does all of the rendering,
	/// and the class declares no fields of its own, so nothing is stored on the instance between
	/// requests.
	/// </summary>
	internal sealed class settingsResourcesForm_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
	{
		/// <summary>
		/// Hands three nulls and "*" to the base constructor and sets up nothing else, so all of
		/// the page's work waits until Exec runs.
		/// </summary>
		public settingsResourcesForm_rst() : base(null, null, null, "*") {}
		/// <summary>
		/// The order of steps is fixed. The optional header comes first, then the include, then the
		/// page markup. The header is therefore set before any body is written, and the include's
		/// output appears above the heading. In the script, the editor is built on document ready
		/// and the first reload runs only after that. Rows appear only once the editor exists, even
		/// though the delegated row click handler is attached earlier. When args.new_name is
		/// missing, save posts newtable as an empty string.
		/// </summary>
		protected internal override void Exec(Asn1Codec.RequestContext ctx)
		{
			// context can be null. In that case the header step below is skipped, and the include
			// and the markup are still written.
			Asn1Codec.WebContext context=Asn1Codec.ContextHolder.J();
			// The header is added only when a context exists and the value read from ctx.output is
			// at most 1. A larger value skips the header, and rendering goes on unchanged.
			if(context!=null&&ctx.output.V.E()<=1)
			{
				// The response is fetched only inside this branch, from the context that just
				// passed the null check.
				Asn1Codec.ResponseWriter response=context.GetResponse();
				// SAMEORIGIN tells browsers to show this page inside a frame only when the framing
				// page has the same origin. This keeps the add, edit and delete controls from
				// being shown inside another site's frame.
				response.AddHeader("X-Frame-Options","SAMEORIGIN");
			}
			// config.rst is found relative to this page's GetScriptPath() and runs with the same
			// ctx. Because it runs before WriteOutput, whatever it writes lands above the h4
			// heading.
			Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("config.rst",null,GetScriptPath()),ctx);
			// In the embedded script, a row click dispatches on the clicked icon: fa-edit opens
			// the code editor, fa-remove asks before deleting, and any other spot opens the schema
			// editor with the row's table, connection and stored data. The reload treats an
			// mirorel:emessage on the first item as an error and shows it in place of the table; an
			// empty or missing item list shows the help text instead. Rows are sorted by name with
			// localeCompare. A table name loses one outer bracket pair only when it has no "].["
			// separator, so "[Orders]" shows as "Orders" while "[dbo].[Orders]" is kept whole.
			// Before generating, column settings are pivoted from one object per column into one
			// comma-joined field per property: columns [{alias:"a"},{alias:"b"}] post as
			// column:alias="a,b". Saving an existing resource asks for confirmation first, and a
			// failed save copies its error into mirorel:emessage so the editor shows it; a successful
			// save reloads the list. An empty connection list makes the wizard go to the
			// connection tab.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<h4 class=\"page-header\">リソース</h4>\r\n\r\n<div class=\"row\">\r\n  <div class=\"pull-right\" style=\"position:relative; z-index:250;\">\r\n    <button class=\"btn btn-primary\" data-loading-text='リソースを追加中...' onclick=\"mirorel.resource.editor.wizard({isnew: true});\">\r\n      <i class=\"fa fa-table\"></i> リソースを追加...\r\n    </button>\r\n  </div>\r\n\r\n  <div class=\"col-md-10 resources-table\">\r\n    <div class=\"hidden\" id=\"resourceTableResultContainer\">リソースはAPI 内で公開されたオブジェクトで、クエリ、作成、更新、および削除が可能です。右のボタンをクリックしてリソースを追加してください。</div>\r\n    <table class=\"table table-hover hidden\" id=\"resourceTable\">\r\n      <colgroup>\r\n        <col width=\"180px\"/>\r\n        <col width=\"150px\"/>\r\n        <col/>\r\n        <col width=\"70px\"/>\r\n      </colgroup>\r\n      <thead>\r\n        <tr>\r\n          <th>名前</th>\r\n          <th>接続</th>\r\n          <th>テーブル</th>\r\n          <th>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</th>\r\n        </tr>\r\n      </thead>\r\n      <tbody></tbody>\r\n    </table>\r\n  </div>\r\n\r\n</div>\r\n\r\n<script id=\"scriptInit\" type=\"text/javascript\">\r\n  mirorel.resource = mirorel.resource || {};\r\n  mirorel.resource.resourceTableResultContainer = $(\"#resourceTableResultContainer\");\r\n  mirorel.resource.resourceTableContainer = $(\"#resourceTable\");\r\n  mirorel.resource.resourceTable = mirorel.resource.resourceTableContainer.find(\"tbody\");\r\n  mirorel.resource.resourceTemplate = $('\\\r\n  <tr class=\"hover pointercursor\">\\\r\n    <td class=\"table-name\"></td>\\\r\n    <td class=\"resource-connection\"></td>\\\r\n    <td class=\"resource-table\"></td>\\\r\n    <td><i class=\"pull-right fa fa-remove hover-display\"></i>&nbsp;<i class=\"pull-right fa fa-edit hover-display\"></i></td>\\\r\n  </tr>');\r\n\r\n  mirorel.resource.resourceTable.on(\"click\", \"tr\", function(e){\r\n    if ($(e.target).hasClass(\"fa-edit\")) {\r\n      mirorel.resource.editor.code($(this).find(\".table-name\").text(), {isnew: false});\r\n    } else if($(e.target).hasClass(\"fa-remove\")) {\r\n      mirorel.resource.deleteResource($(this));\r\n    } else {\r\n      mirorel.resource.editor.edit($(this).find(\".table-name\").text(), {isnew: false, table: $(this).find(\".resource-table\").text(), connection: $(this).find(\".resource-connection\").text(), description: $(this).data(\"description\"), operation: $(this).data(\"operation\"), restrictUser: $(this).data(\"restrictuser\")});\r\n    }\r\n  });\r\n  \r\n  mirorel.resource.reloadResource = function () {\r\n    $.ajax({\r\n      url: 'src/tables.rsd?@json',\r\n      cache: false,\r\n      type: 'GET',\r\n      success: function(data) {\r\n        mirorel.resource.resourceTable.empty();\r\n        var result = data[\"items\"];\r\n        if (result && result.length > 0) {\r\n          if (result[0][\"mirorel:emessage\"]) {\r\n            mirorel.resource.resourceTableContainer.addClass(\"hidden\");\r\n            mirorel.resource.resourceTableResultContainer.removeClass(\"hidden\");\r\n            var errorMsg = result[0][\"mirorel:emessage\"];\r\n            mirorel.showResult(mirorel.resource.resourceTableResultContainer, errorMsg, false);\r\n          } else {\r\n            mirorel.resource.resourceTableContainer.removeClass(\"hidden\");\r\n            mirorel.resource.resourceTableResultContainer.addClass(\"hidden\");\r\n            result.sort(function(lhs, rhs) { return lhs.name.localeCompare(rhs.name); });\r\n            for (var i = 0; i < result.length; i++) {\r\n              var elem = mirorel.resource.resourceTemplate.clone();\r\n              elem.find(\".table-name\").text(result[i].name);\r\n              elem.find(\".resource-connection\").text(result[i].database);\r\n              var tableName = result[i].table;\r\n              if(tableName.indexOf(\"].[\") < 0) {\r\n                if(tableName.startsWith(\"[\") && tableName.endsWith(\"]\")) {\r\n                  tableName = tableName.substring(1, tableName.length -1);\r\n                } \r\n              }\r\n              elem.find(\".resource-table\").text(tableName);\r\n              elem.data(\"operation\", result[i].operations);\r\n              elem.data(\"description\", result[i].description);\r\n              elem.data(\"restrictuser\", result[i].restrictuser);\r\n              elem.appendTo(mirorel.resource.resourceTable);\r\n            }\r\n          }\r\n        } else {\r\n          mirorel.resource.resourceTableContainer.addClass(\"hidden\");\r\n          mirorel.resource.resourceTableResultContainer.removeClass(\"hidden\");\r\n        }\r\n      },\r\n      error: function(xhr, ajaxOptions, thrownError) {\r\n        alert('テーブルリスト取得時のエラー。接続設定を確認してください。'+ thrownError);\r\n      }\r\n    });\r\n  };\r\n\r\n  $(document).ready(function() {\r\n    mirorel.resource.editor = new mirorel.templateEditorFrom({\r\n      hasDataConnections: true,\r\n      hasAddTableBtn: false,\r\n      hasRestrictUsers: true,\r\n      wizardTitle: 'リソースを追加',\r\n      editorTitle: 'リソースを編集',\r\n      templateNameLabel: 'リソース名',\r\n      retrieveTemplateInfo: 'リソースを取得中',\r\n      columnInfo: '次のリストからリソースを設定してください。',\r\n      visibleColumnColumns: [\"alias\", \"description\"],\r\n      skipEditor: true,\r\n      columnEditable: true,\r\n      templateNameEditable: true,\r\n      useSaveGenerateButton: true,\r\n      listDataConnections: function(args, callback) {\r\n        $.ajax({\r\n          type: 'GET',\r\n          url: 'src/connectionInfo.rsd?@json',\r\n          success: function(data, textStatus, jqXHR) {\r\n            if (data[\"items\"] && data[\"items\"].length == 0) {\r\n              callback(\"#connectionFormTab\");\r\n            } else {\r\n              callback(data[\"items\"]);\r\n            }\r\n          }\r\n        });\r\n      },\r\n      listTables: function(connectionname, args, callback) {\r\n        var postData = { \"@json\": true, \"ConnectionName\" : connectionname};\r\n        $.ajax({\r\n          type: 'POST',\r\n          url: 'src/listAvailableTables.mirorel',\r\n          data: postData,\r\n          success: function(data, textStatus, jqXHR) {\r\n            callback(data[\"items\"]);\r\n          }\r\n        });\r\n      },\r\n      listColumns: function(connectionname, name, args, callback) {\r\n        var postData = { \"@json\": true, \"table\" : name, \"ConnectionName\" : connectionname};\r\n        $.ajax({\r\n          type: 'POST',\r\n          url: 'src/listTableColumns.mirorel',\r\n          data: postData,\r\n          success: function(data, textStatus, jqXHR) {\r\n            callback(data[\"items\"]);\r\n          }\r\n        });\r\n      },\r\n      getSchemaInfo: function(name, args, callback) {\r\n        $.ajax({\r\n          type: 'GET',\r\n          url: 'src/listSchemaColumns.mirorel?@json&tablename=' + encodeURIComponent(name),\r\n          success: function(data, textStatus, jqXHR) {\r\n            callback(args.connection, args.table, args.description, data[\"items\"]);\r\n          }\r\n        });\r\n      },\r\n      generate: function(connectionname, name, desc, columns, args, callback) {\r\n        var postData = {\"@json\": true, \"table\": name, \"ConnectionName\": connectionname, \"operation\": args[\"operation\"], \"restrictUser\":args[\"restrictUser\"], \"description\": desc};\r\n        var colInfos = {};\r\n        for (i in columns) {\r\n          for (info in columns[i]) {\r\n            var colInfo = colInfos[info] || (colInfos[info]=[]);\r\n            colInfo.push(columns[i][info]);\r\n          }\r\n        }\r\n        for (info in colInfos) {\r\n          postData[\"column:\" + info] = colInfos[info].join(\",\");\r\n        }\r\n        $.ajax({\r\n          type: 'POST',\r\n          url: 'src/generateResourceSchema.mirorel',\r\n          data: postData,\r\n          success: function(data, textStatus, jqXHR) {\r\n            callback(data[\"items\"][0].schema);\r\n          }\r\n        });\r\n      },\r\n      save : function(connectionname, tablename, name, code, args, callback) {\r\n        if (!args.isnew && !confirm(mirorel.evalTemplate('本当に保存しますか？API への変更はユーザーの実装に影響を与える可能性があります。', null))) {\r\n          return ;\r\n        }\r\n        var newName = args.new_name || \"\";\r\n        $.post(\"src/saveSchema.mirorel?@json&@fmtoptions=exparen\", {\"isnew\" : args.isnew, \"table\": name, \"newtable\" : newName, \"data\": code}, function(data) {\r\n          data = data[\"items\"];\r\n          if (data && data.length > 0 && data[0][\"result\"] == \"false\") {\r\n            data[0][\"mirorel:emessage\"] = data[0][\"error\"];\r\n          } else {\r\n            mirorel.resource.reloadResource();\r\n          }\r\n          callback(data);\r\n        });\r\n      },\r\n      load : function(name, args, callback){\r\n        $.post(\"src/readSchema.mirorel?@json&@fmtoptions=exparen\", {\"schemaName\": name}, function(data) {\r\n          data[\"items\"][0][\"content\"] = data[\"items\"][0][\"data\"];\r\n          callback(data[\"items\"]);\r\n        });\r\n      }\r\n    });\r\n\r\n    mirorel.resource.reloadResource();\r\n  });\r\n\r\n  mirorel.resource.deleteResource = function(row) {\r\n    var table = row.find(\".table-name\").text();\r\n    if (confirm(mirorel.evalTemplate('$table$ を本当に削除しますか？', {\"table\": table}))) {\r\n      $.ajax({\r\n        url: 'src/tables.rsd?@json',\r\n        data: { Table: table },\r\n        type: 'DELETE',\r\n        success: function($result) {\r\n          mirorel.resource.reloadResource();\r\n        },\r\n        error: function(xhr, ajaxOptions, thrownError) {\r\n          alert('テーブル削除時のエラー'+ \": \" + thrownError);\r\n        }\r\n      });\r\n    }\r\n  }\r\n</script>\r\n", false, true),ctx);
		}
		/// <summary>
		/// Returns the page itself, so any caller that asks for the root keyword gets this
		/// instance.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord()
		{
			return this;
		}
		/// <summary>
		/// Entry point on the IMirorelPage side. It passes this page and the request context to the
		/// static KeywordBase.B and does not call Exec itself.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx)
		{
			Asn1Codec.KeywordBase.B(this,ctx);
		}
		/// <summary>
		/// Returns Assembly.GlobalAssemblyCache, which is true when the assembly was loaded from
		/// the global assembly cache. The generic constraint lets any Assembly subtype be passed
		/// without a cast.
		/// </summary>
		internal static bool IsInGlobalAssemblyCache<TAssembly>(TAssembly assembly,short key,int seed) where TAssembly : Assembly
		{
			return assembly.GlobalAssemblyCache;
		}
		/// <summary>
		/// Sends the buffer with Socket.Send and returns the number of bytes it reports as sent. A
		/// socket failure surfaces to the caller as a SocketException, and the constraint accepts
		/// any Socket subtype.
		/// </summary>
		internal static int SendBytes<TSocket>(TSocket socket,byte[] buffer,short key,int seed) where TSocket : Socket
		{
			return socket.Send(buffer);
		}
	}
}

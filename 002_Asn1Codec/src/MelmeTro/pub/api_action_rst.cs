/*
 * Renders an HTML help page for one API action, whose name is read from the context as [action].
 * Exec sets a frame header, seeds shared tmp.* counters and the page.* sample values, and picks
 * the admin or the regular API listing. OnApiItem then picks the action's script path. Next,
 * mirorelGetInfo feeds OnInfoItem, which builds a JSON request sample in page.inItem and a
 * response sample in page.outItem. The page text is printed with those values, and OnInputRow and
 * OnOutputRow add one table row per input or output parameter. All state passes through named
 * context values, so the order of calls in Exec matters.
 */
using System;
using System.Net.Mail;
using System.Resources;
using System.Web;
using MelmeTro;

namespace MelmeTro.pub {
internal sealed class api_action_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {

	public api_action_rst() : base(null, null, null, "*") {
	}

	protected internal override void Exec(Asn1Codec.RequestContext ctx) {
		Asn1Codec.WebContext _svc = Asn1Codec.ContextHolder.GetCurrent();
		// The frame header is added only when a web context exists and the check on ctx.output
		// does not exceed 1. Otherwise the response is left untouched.
		bool _skipHeader = _svc == null || ctx.output.V.E() > 1;

		if (!_skipHeader) {
			Asn1Codec.ResponseWriter _response = _svc.GetResponse();
			_response.AddHeader("X-Frame-Options", "SAMEORIGIN");
		}

		// These must be seeded before mirorelGetInfo enumerates the parameters, because OnInfoItem
		// reads and advances them on every input or output item.
		Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.incount", "1", null, null), ctx);
		Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.outcount", "1", null, null), ctx);
		Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.incomma", "", null, null), ctx);
		Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.outcomma", "", null, null), ctx);
		Asn1Codec.ContextState _strwriter;
		Asn1Codec.OutputStream _baseoutput;
		string _temp;
		_baseoutput = null;
		// The current buffer is swapped for an empty ContextState and its text is captured with
		// nothing written, so page.key starts from an empty capture. The finally block restores
		// the original buffer so later output is not lost, even if the capture throws.
		try {
 			_strwriter = new Asn1Codec.ContextState();
			_baseoutput = ctx.GetBuffer();
			ctx.SetBuffer(_strwriter);
			_temp = Asn1Codec.StringUtil.cH(_strwriter.O());
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement(null, "page.key", _temp, null, null), ctx);
		} finally {
			ctx.SetBuffer(_baseoutput);
		}

		Asn1Codec.ContextState _strwriter2;
		Asn1Codec.OutputStream _baseoutput2;
		string _temp2;
		_baseoutput2 = null;
		// This is the same empty-capture pattern, giving page.inItem a starting value. OnInfoItem
		// appends to it with [page.inItem | def].
		try {
 			_strwriter2 = new Asn1Codec.ContextState();
			_baseoutput2 = ctx.GetBuffer();
			ctx.SetBuffer(_strwriter2);
			_temp2 = Asn1Codec.StringUtil.cH(_strwriter2.O());
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement(null, "page.inItem", _temp2, null, null), ctx);
		} finally {
			ctx.SetBuffer(_baseoutput2);
		}

		Asn1Codec.ContextState _strwriter3;
		Asn1Codec.OutputStream _baseoutput3;
		string _temp3;
		_baseoutput3 = null;
		// This resets page.outItem the same way, so the response sample starts fresh before
		// OnInfoItem appends to it.
		try {
 			_strwriter3 = new Asn1Codec.ContextState();
			_baseoutput3 = ctx.GetBuffer();
			ctx.SetBuffer(_strwriter3);
			_temp3 = Asn1Codec.StringUtil.cH(_strwriter3.O());
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement(null, "page.outItem", _temp3, null, null), ctx);
		} finally {
			ctx.SetBuffer(_baseoutput3);
		}

		Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("~/includes/config.rst", null, this.GetScriptPath()), ctx);
		// When this check passes, page.puburl becomes a span placeholder. Otherwise pageurl.rst is
		// included to set it. Either way page.puburl is set before page.url is built from it.
		if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, null, "hasvalue", null, null, null, "[isolateHelpPage | def('false')]"), ctx)) {
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.puburl", "<span class='page-pub-url'></span>", null, null), ctx);
		} else {
			Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("~/includes/pageurl.rst", null, this.GetScriptPath()), ctx);
		}

		// An admin API switches all three values together: the listing operation, the URL segment
		// (admin.rsc) and the default script path under ~/admin/. The else branch uses appGetAPI,
		// api.rsc and ~/api/.
		if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[isadminapi | def('false') | iftrue]", null), ctx)) {
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.getapioperation", "appGetAdminAPI", null, null), ctx);
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.apiurl", "admin.rsc", null, null), ctx);
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "mirorel.name", "~/admin/[action].mirorel", null, null), ctx);
		} else {
			if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_input.portid", "hasvalue", null, null, null, null), ctx)) {
				// A port id is forwarded as connection metadata and appended to the public URL.
				// For example, puburl "P/" with portid "p1" becomes "P/port/p1/".
				Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "_meta.connect:portid", "[_input.portid]", null, null), ctx);
				Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.puburl", "[page.puburl]port/[_input.portid | urlencode]/", null, null), ctx);
			}

			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.getapioperation", "appGetAPI", null, null), ctx);
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.apiurl", "api.rsc", null, null), ctx);
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "mirorel.name", "~/api/[action].mirorel", null, null), ctx);
		}

		// This must follow the branch above so that any port segment sits before the API segment.
		// Continuing the example, the result is "P/port/p1/api.rsc".
		Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.url", "[page.puburl][tmp.apiurl]", null, null), ctx);
		// Lists the available actions, and OnApiItem overrides mirorel.name with the script of the
		// entry whose name equals the current action. If no entry matches, the default path set
		// above stays in place.
		Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("[tmp.getapioperation]", null, "out", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, this.GetScriptPath(), this.GetScriptName(), null, null, null, null, null, null, false, null, new Asn1Codec.ContextAction(OnApiItem), null, null, null), ctx);
		// This must be set before mirorelGetInfo runs, because OnInfoItem formats sample output dates
		// with it.
		Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.datetimeformat", "yyyy-MM-dd'T'HH:mm:ss.fffzzz", null, null), ctx);
		// mirorel.name must be final before this call, since the mirorel item carries it. Each info item
		// feeds OnInfoItem, which fills the page name, description, methods and the two JSON
		// samples.
		Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("mirorelGetInfo", "mirorel", null, "_meta", null, null, "info", null, null, null, null, null, null, null, null, null, null, this.GetScriptPath(), this.GetScriptName(), null, null, null, null, null, null, false, null, new Asn1Codec.ContextAction(OnInfoItem), null, null, null), ctx);
		// The sample is wrapped in braces only when OnInfoItem appended something. An action with
		// no output items keeps an empty response sample.
		if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[page.outItem | def | getlength] > 0", null), ctx)) {
			Asn1Codec.ContextState _strwriter4;
			Asn1Codec.OutputStream _baseoutput4;
			string _temp4;
			_baseoutput4 = null;
			// The buffer swap here actually prints, so the captured text is the braced form of
			// page.outItem. That text is copied back over page.outItem before the original buffer
			// is restored.
			try {
				_strwriter4 = new Asn1Codec.ContextState();
				_baseoutput4 = ctx.GetBuffer();
				ctx.SetBuffer(_strwriter4);
				Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("{[page.outItem]}", false, false), ctx);
				_temp4 = Asn1Codec.StringUtil.cH(_strwriter4.O());
				Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement(null, "page.outItem", _temp4, null, null), ctx);
			} finally {
				ctx.SetBuffer(_baseoutput4);
			}
		}

		// This prints the heading, the description, the format switch and the curl and JavaScript
		// examples. The request samples embed page.inItem as a JSON object. The backslash-escaped
		// brackets print literally, wrapping page.outItem in the "value" array of the JavaScript
		// response sample.
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n <h3 class=\"title\">/[tmp.apiurl]/[action | urlencode]/</h3>\r\n  \r\n  <p id=\"api-desc\">[page.description]</p>\r\n  \r\n  <h4>HTTP POST (<small>[page.url]/[action | urlencode]/</small>)</h4>\r\n\r\n  <div class=\"btn-group pull-right\">\r\n    <button type=\"button\" class=\"btn btn-default dropdown-toggle format-btn\" data-toggle=\"dropdown\">\r\n      JavaScript <span class=\"caret\"></span>\r\n    </button>\r\n    <ul class=\"dropdown-menu\" role=\"menu\">\r\n      <li><a href=\"#\" onclick=\"mirorel.getJavascript();\">JavaScript</a></li>\r\n      <li><a href=\"#\" onclick=\"mirorel.getCURL();\">CURL</a></li>\r\n    </ul>\r\n  </div>   \r\n  \r\n  <h4>例</h4>\r\n  <div class=\"ex-curl\">\r\n    <h5>リクエスト:</h5>\r\n    <kbd>curl --header \"x-[app.companyshort | tolower]-authtoken: MY_AUTH_TOKEN\" -X POST -H \"Content-Type: application/json\" -d '{[page.inItem]}' \"[page.url]/[action | urlencode]\"</kbd>\r\n    \r\n    <h5>レスポンス:</h5>\r\n    <kbd>{[page.outItem]}</kbd>\r\n  </div>\r\n  \r\n  <div class=\"ex-javascript\">\r\n    <h5>リクエスト:</h5>\r\n<pre><code class=\"javascript\">var postdata = {[page.inItem]};\r\n\r\n$.ajax({\r\n  type: \"POST\",\r\n  url: \"[page.url]/[action | urlencode]?@authtoken=MY_AUTH_TOKEN\",\r\n  processData: false,\r\n  contentType: 'application/json',\r\n  data: JSON.stringify(postdata),\r\n  success: function(data) {\r\n    $(\"#result\").html(JSON.stringify(data));\r\n  }\r\n});</code></pre>\r\n    \r\n    <h5>レスポンス:</h5>\r\n<pre><code class=\"javascript\">{ \"value\": \\[[page.outItem]\\]}</code></pre>\r\n  \r\n  <h4>インプット</h4>\r\n  \r\n  <table class=\"table xxs-table api-table\">\r\n    <colgroup>\r\n      <col width=\"160px\"/>\r\n      <col width=\"*\"/>\r\n    </colgroup>\r\n    <tbody id=\"api-props-tbody\">\r\n      ", false, false), ctx);
		// The [_feeds.info] operation is run once for the input table. OnInputRow writes rows only
		// for items whose type is input.
		Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("[_feeds.info]", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, this.GetScriptPath(), this.GetScriptName(), null, null, null, null, null, null, false, null, new Asn1Codec.ContextAction(OnInputRow), null, null, null), ctx);
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    \r\n    </tbody>\r\n  </table>\r\n\r\n  <h4>アウトプット</h4>\r\n  \r\n  <table class=\"table xxs-table api-table\">\r\n    <colgroup>\r\n      <col width=\"160px\"/>\r\n      <col width=\"*\"/>\r\n    </colgroup>\r\n    <tbody id=\"api-props-tbody\">\r\n      ", false, false), ctx);
		// The same feed is run a second time for the output table. OnOutputRow keeps only output
		// items, so each parameter appears in exactly one table.
		Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("[_feeds.info]", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, this.GetScriptPath(), this.GetScriptName(), null, null, null, null, null, null, false, null, new Asn1Codec.ContextAction(OnOutputRow), null, null, null), ctx);
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    \r\n    </tbody>\r\n  </table>\r\n</div>\r\n  ", false, false), ctx);
		// This include runs last, after both tables and the closing tags are written.
		Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("~/includes/api-format.rst", null, this.GetScriptPath()), ctx);
	}

	/// <summary>
	/// Returns this page itself as its root keyword.
	/// </summary>
	public Asn1Codec.KeywordBase GetRootKeyWord() {
		Asn1Codec.KeywordBase _ret;
		_ret = this;
		return _ret;
	}

	/// <summary>
	/// Passes this page and the request context to the base class's B method.
	/// </summary>
	public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
		Asn1Codec.KeywordBase.B(this, ctx);
	}

	/// <summary>
	/// Both sides are quoted, so the comparison is between strings. An action whose name matches no
	/// entry leaves mirorel.name unchanged.
	/// </summary>
	private static void OnApiItem(Asn1Codec.RequestContext ctx1) {
		if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "'[out.name]' == '[action]'", null), ctx1)) {
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "mirorel.name", "[out.script]", null, null), ctx1);
		}
	}

	/// <summary>
	/// This runs once per info item and checks the summary, input and output types as separate ifs.
	/// An item whose type is none of these changes nothing.
	/// </summary>
	private static void OnInfoItem(Asn1Codec.RequestContext ctx1) {
		if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "info:type", "equals", "summary", null, null), ctx1)) {
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.name", "[info:name]", null, null), ctx1);
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.description", "[info:description]", null, null), ctx1);
			// The comma-separated [info:methods] string is split, and OnMethodItem receives each
			// piece.
			Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword(null, null, null, ",", null, null, "[info:methods]", null, false, null, new Asn1Codec.ContextAction(OnMethodItem), null), ctx1);
		}

		if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "info:type", "equals", "input", null, null), ctx1)) {
			// Only the first three included inputs are always added, and after that only required
			// ones. Because incount starts at 1 and rises only when an item is added, the fourth
			// candidate is added only if required.
			if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[tmp.incount] < 4 || [info:required|def('false')]", null), ctx1)) {
				bool _typefound = false;
				string _type = Asn1Codec.SelectElement.ResolveValue(new Asn1Codec.SelectElement("[info:datatype | tolower]", null), ctx1);
				// These two type checks are independent ifs, not an else chain. A type matched by
				// both would append two entries.
				if (_type != null) {
					if (new Asn1Codec.CaseKeyword(2, "integer$|int$").Matches(_type, ctx1)) {
						Asn1Codec.ContextState _strwriter;
						Asn1Codec.OutputStream _baseoutput;
						string _temp;
						_baseoutput = null;
						try {
 							_strwriter = new Asn1Codec.ContextState();
							_baseoutput = ctx1.GetBuffer();
							ctx1.SetBuffer(_strwriter);
 							// Integer inputs get the counter as an unquoted number. For example,
 							// after one entry with incount 2, an int field "Id" appends ', "Id":
 							// 2'.
 							Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.inItem | def][tmp.incomma] \"[info:name]\": [tmp.incount]", false, false), ctx1);
							_temp = Asn1Codec.StringUtil.cH(_strwriter.O());
							Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement(null, "page.inItem", _temp, null, null), ctx1);
						} finally {
							ctx1.SetBuffer(_baseoutput);
						}

						_typefound = true;
					}

					if (new Asn1Codec.CaseKeyword(0, "datetime").Matches(_type, ctx1)) {
						Asn1Codec.ContextState _strwriter2;
						Asn1Codec.OutputStream _baseoutput2;
						string _temp2;
						_baseoutput2 = null;
						try {
 							_strwriter2 = new Asn1Codec.ContextState();
							_baseoutput2 = ctx1.GetBuffer();
							ctx1.SetBuffer(_strwriter2);
 							// Datetime inputs use [now | now] without page.datetimeformat, unlike
 							// the output samples, which pass that format.
 							Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.inItem | def][tmp.incomma] \"[info:name]\": \"[now | now]\"", false, false), ctx1);
							_temp2 = Asn1Codec.StringUtil.cH(_strwriter2.O());
							Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement(null, "page.inItem", _temp2, null, null), ctx1);
						} finally {
							ctx1.SetBuffer(_baseoutput2);
						}

						_typefound = true;
					}
				}

				// Any other or unresolved type falls back to a quoted "<name>_<count>". For
				// example, the first string field "Name" gives ' "Name": "Name_1"'.
				if (!_typefound) {
					Asn1Codec.ContextState _strwriter3;
					Asn1Codec.OutputStream _baseoutput3;
					string _temp3;
					_baseoutput3 = null;
					try {
 						_strwriter3 = new Asn1Codec.ContextState();
						_baseoutput3 = ctx1.GetBuffer();
						ctx1.SetBuffer(_strwriter3);
 						Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.inItem | def][tmp.incomma] \"[info:name]\": \"[info:name]_[tmp.incount]\"", false, false), ctx1);
						_temp3 = Asn1Codec.StringUtil.cH(_strwriter3.O());
						Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement(null, "page.inItem", _temp3, null, null), ctx1);
					} finally {
						ctx1.SetBuffer(_baseoutput3);
					}
				}

				// The separator becomes a comma only after the first added entry, so the first
				// entry has none. The counter advances only for entries that were actually added.
				Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.incomma", ",", null, null), ctx1);
				Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.incount", "[tmp.incount | add('1')]", null, null), ctx1);
			}
		}

		if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "info:type", "equals", "output", null, null), ctx1)) {
			// This applies the same three-plus-required limit to outputs, using the separate
			// tmp.outcount counter.
			if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[tmp.outcount] < 4 || [info:required|def('false')]", null), ctx1)) {
				bool _typefound_ = false;
				string _type_ = Asn1Codec.SelectElement.ResolveValue(new Asn1Codec.SelectElement("[info:datatype | tolower]", null), ctx1);
				if (_type_ != null) {
					// Integer outputs also get the bare counter value, so their sample numbers
					// follow the output count, not the input count.
					if (new Asn1Codec.CaseKeyword(2, "integer$|int$").Matches(_type_, ctx1)) {
						Asn1Codec.ContextState _strwriter_;
						Asn1Codec.OutputStream _baseoutput_;
						string _temp_;
						_baseoutput_ = null;
						try {
 							_strwriter_ = new Asn1Codec.ContextState();
							_baseoutput_ = ctx1.GetBuffer();
							ctx1.SetBuffer(_strwriter_);
 							Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.outItem | def][tmp.outcomma] \"[info:name]\": [tmp.outcount]", false, false), ctx1);
							_temp_ = Asn1Codec.StringUtil.cH(_strwriter_.O());
							Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement(null, "page.outItem", _temp_, null, null), ctx1);
						} finally {
							ctx1.SetBuffer(_baseoutput_);
						}

						_typefound_ = true;
					}

					// Datetime outputs are formatted with page.datetimeformat, which Exec sets
					// before mirorelGetInfo runs.
					if (new Asn1Codec.CaseKeyword(0, "datetime").Matches(_type_, ctx1)) {
						Asn1Codec.ContextState _strwriter2_;
						Asn1Codec.OutputStream _baseoutput2_;
						string _temp2_;
						_baseoutput2_ = null;
						try {
 							_strwriter2_ = new Asn1Codec.ContextState();
							_baseoutput2_ = ctx1.GetBuffer();
							ctx1.SetBuffer(_strwriter2_);
 							Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.outItem | def][tmp.outcomma] \"[info:name]\": \"[null | now('[page.datetimeformat]')]\"", false, false), ctx1);
							_temp2_ = Asn1Codec.StringUtil.cH(_strwriter2_.O());
							Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement(null, "page.outItem", _temp2_, null, null), ctx1);
						} finally {
							ctx1.SetBuffer(_baseoutput2_);
						}

						_typefound_ = true;
					}

					// This is a separate check from the datetime one above and writes the same
					// formatted timestamp for date outputs.
					if (new Asn1Codec.CaseKeyword(0, "date").Matches(_type_, ctx1)) {
						Asn1Codec.ContextState _strwriter3_;
						Asn1Codec.OutputStream _baseoutput3_;
						string _temp3_;
						_baseoutput3_ = null;
						try {
 							_strwriter3_ = new Asn1Codec.ContextState();
							_baseoutput3_ = ctx1.GetBuffer();
							ctx1.SetBuffer(_strwriter3_);
 							Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.outItem | def][tmp.outcomma] \"[info:name]\": \"[null | now('[page.datetimeformat]')]\"", false, false), ctx1);
							_temp3_ = Asn1Codec.StringUtil.cH(_strwriter3_.O());
							Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement(null, "page.outItem", _temp3_, null, null), ctx1);
						} finally {
							ctx1.SetBuffer(_baseoutput3_);
						}

						_typefound_ = true;
					}
				}

				// The output fallback matches the input fallback: a quoted name followed by an
				// underscore and the output count.
				if (!_typefound_) {
					Asn1Codec.ContextState _strwriter4_;
					Asn1Codec.OutputStream _baseoutput4_;
					string _temp4_;
					_baseoutput4_ = null;
					try {
 						_strwriter4_ = new Asn1Codec.ContextState();
						_baseoutput4_ = ctx1.GetBuffer();
						ctx1.SetBuffer(_strwriter4_);
 						Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.outItem | def][tmp.outcomma] \"[info:name]\": \"[info:name]_[tmp.outcount]\"", false, false), ctx1);
						_temp4_ = Asn1Codec.StringUtil.cH(_strwriter4_.O());
						Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement(null, "page.outItem", _temp4_, null, null), ctx1);
					} finally {
						ctx1.SetBuffer(_baseoutput4_);
					}

					// An output named "*" replaces the whole response sample with two fixed
					// objects, dropping entries appended before it. Later outputs still append
					// after them.
					if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "info:name", "equals", "*", null, null), ctx1)) {
						Asn1Codec.ContextState _strwriter5_;
						Asn1Codec.OutputStream _baseoutput5_;
						string _temp5_;
						_baseoutput5_ = null;
						try {
 							_strwriter5_ = new Asn1Codec.ContextState();
							_baseoutput5_ = ctx1.GetBuffer();
							ctx1.SetBuffer(_strwriter5_);
 							Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("{ \"A\": \"A_1\"}, { \"B\": \"B_1\"}", false, false), ctx1);
							_temp5_ = Asn1Codec.StringUtil.cH(_strwriter5_.O());
							Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement(null, "page.outItem", _temp5_, null, null), ctx1);
						} finally {
							ctx1.SetBuffer(_baseoutput5_);
						}
					}
				}

				// These update even after the "*" replacement, so a following output is joined to
				// the fixed objects with a comma.
				Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.outcomma", ",", null, null), ctx1);
				Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.outcount", "[tmp.outcount | add('1')]", null, null), ctx1);
			}
		}
	}

	/// <summary>
	/// This writes a two-cell row for input items only; every other item type writes nothing.
	/// </summary>
	private static void OnInputRow(Asn1Codec.RequestContext ctx1) {
		if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "info:type", "equals", "input", null, null), ctx1)) {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n          <tr>\r\n            <td>", false, false), ctx1);
			// The display name defaults to the parameter name. An alias replaces it only when the
			// alias both has a value and is not the empty string.
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "columnname", "[info:name]", null, null), ctx1);
			if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "info:alias", "hasvalue", null, null, null, null), ctx1)) {
				if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "info:alias", "notequals", "", null, null), ctx1)) {
					Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "columnname", "[info:alias]", null, null), ctx1);
				}
			}

			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n              [columnname]", false, false), ctx1);
			// The required marker appears only when [info:required] compares equal to true.
			if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[info:required] == true", null), ctx1)) {
				Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n                <br/><span style='color: #b3b3b3;'>必須</span>", false, false), ctx1);
			}

			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n            </td>\r\n            <td>\r\n              [info:description]", false, false), ctx1);
			// The valid-values line is written only when the item has value entries. Each entry is
			// then printed by OnInputValue after its separator.
			if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "info:value#", "hasvalue", null, null, null, null), ctx1)) {
				Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n                <br/><br/><em>有効な値:</em> ", false, false), ctx1);
				Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword(null, "info:value", null, null, null, null, null, null, true, null, new Asn1Codec.ContextAction(OnInputValue), null), ctx1);
			}

			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n            </td>\r\n          </tr>", false, false), ctx1);
		}
	}

	/// <summary>
	/// Output rows show the raw parameter name, with no alias lookup and no required marker.
	/// </summary>
	private static void OnOutputRow(Asn1Codec.RequestContext ctx1) {
		if (Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, "info:type", "equals", "output", null, null), ctx1)) {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n          <tr>\r\n            <td>\r\n              [info:name]\r\n            </td>\r\n            <td>\r\n              [info:description]", false, false), ctx1);
			if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "info:value#", "hasvalue", null, null, null, null), ctx1)) {
				Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n                <br/><br/><em>有効な値:</em> ", false, false), ctx1);
				Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword(null, "info:value", null, null, null, null, null, null, true, null, new Asn1Codec.ContextAction(OnOutputValue), null), ctx1);
			}

			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n            </td>\r\n          </tr>", false, false), ctx1);
		}
	}

	private static void OnMethodItem(Asn1Codec.RequestContext ctx2) {
		// Each method from the summary's comma list is stored under page.methods#, once per piece.
		Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.methods#", "[_value]", null, null), ctx2);
	}

	private static void OnInputValue(Asn1Codec.RequestContext ctx2) {
		// Prints the separator supplied by the enumeration followed by the value, building the
		// list of valid values.
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[_separator] [_value]", false, false), ctx2);
	}

	private static void OnOutputValue(Asn1Codec.RequestContext ctx2) {
		// This is identical to OnInputValue but is used for output rows.
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[_separator] [_value]", false, false), ctx2);
	}

	internal sealed class SqlFormulaState {
		internal EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlFormulaColumn> formulaColumns;
		internal EvdeFen.Sql.SqlParser sqlParser;

		internal SqlFormulaState() {
		}
	}
}


}

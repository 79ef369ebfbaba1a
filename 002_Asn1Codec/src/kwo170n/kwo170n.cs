/*
 * Renders feed results into the response and implements the print and push template keywords. nEp
 * and nEw are driven by a start call (Iq), one lq call per item, an end call (Io) and lG on error.
 * nEp builds a jQuery Mobile HTML page whose list entries link to detail pages that are held back
 * until the end. nEw writes each piece its renderer produces straight to context.cub. nET forwards
 * every IFeedElement member to whatever crt.bA() returns at call time, and nEY lends an item
 * temporary title and description values while it hands the item to context.yo.
 */
using System;
using System.Collections;
using System.IO;
namespace kwo170n
{
/// <summary>
/// Output goes out in chunks: Iq writes the page head and opens the list, and each lq adds one list
/// entry and flushes it. Detail pages collect in detailPages and error blocks in state.l until Io
/// writes them after the list closes.
/// </summary>
internal sealed class nEp: iZ, iu
	{
	private const string JQueryScriptUrl = "http://code.jquery.com/jquery-1.4.4.min.js";
	private const string JQueryMobileScriptUrl = "http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js";
	private const string JQueryMobileCssUrl = "http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css";
	/// <summary>
	/// Holds only markup not yet flushed; Flush replaces it with a new EF after each send.
	/// </summary>
	private EF output;
	/// <summary>
	/// Per-item page sections kept until Io, so they follow the list page in the document.
	/// </summary>
	private EF detailPages;
	private IFeedElement parameters;
	/// <summary>
	/// Starts at 1 in the constructor, so the first item gets page id item1.
	/// </summary>
	private int itemCounter;
	/// <summary>
	/// Set by the ex_non_rss query flag; when true, lq skips CM fields whose h is "rss".
	/// </summary>
	private bool includeRssFields;
	/// <summary>
	/// Carries the selected operation in p and the error markup gathered by lG in l.
	/// </summary>
	private EFY.j state;
	/// <summary>
	/// The title comes from the operation given by query.cnr.Q() when query.cnr has entries;
	/// otherwise it is the _opname parameter, which is also used to look up the operation in
	/// query.Y. A non-empty OperationTitle on that operation then replaces the title.
	/// </summary>
	public void Iq(nnH context)
	{
		var query = context.cty;
		if (CO.K("ex_non_rss",query))
		{
			includeRssFields=true;
		}
		// parameters is fetched once and reused on later calls.
		if (parameters==null)
		{
			parameters=context.X();
		}
		string title="";
		if (query.cnr.x()>0)
		{
			nEC operation=(nEC)query.cnr.Q();
			if (operation!=null)
			{
				state.p=(nnS)operation.P();
			}
		}
		else
		{
			title=parameters.xW("_opname",false);
			if (title!=null)
			{
				state.p=(nnS)query.Y.K(title);
			}
		}
		if (state.p!=null&&!CO.m(state.p.OperationTitle))
		{
			title=state.p.OperationTitle;
		}
		output.l(O(title));
		output.l("<div data-role=\"page\" id=\"items\">\n  <div data-role=\"header\">\n");
		output.l("    <h1>").l(CO.X(title)).l("</h1>\n");
		output.l("  </div>\n  <div data-role=\"content\">\n    <ul data-role=\"listview\" data-filter=\"true\">\n");
		// The head and list opening are sent now, before any item arrives.
		Flush(context);
	}
	/// <summary>
	/// Each item yields a list entry, flushed at once, and a detail page buffered in detailPages.
	/// The entry links to the item's mirorel:infourl as an external link when one is present, else
	/// to the in-document page, e.g. #item3 for the third item.
	/// </summary>
	public void lq(nnH context, IFeedElement item)
	{
		int number=itemCounter++;
		string pageId="item"+number;
		// With no title values the fallback is used, e.g. "Untitled item3" for the third item.
		string title=JoinValues(item.xU("rss:title",true),"Untitled "+pageId,true);
		output.l("      <li>\n");
		string infoUrl=JoinEscaped(item.xU("mirorel:infourl",true));
		if (!CO.m(infoUrl))
		{
			output.l("        <h3 class=\"ui-li-heading\"><a href=\"").l(infoUrl).l("\" rel=\"external\">").l(title).l("");
		}
		else
		{
			output.l("        <h3 class=\"ui-li-heading\"><a href=\"#").l(pageId).l("\">").l(title).l("");
		}
		string shortDescription=JoinEscaped(item.xU("phone:shortdesc",true));
		if (!CO.m(shortDescription))
		{
			output.l("        <p class=\"ui-li-desc\">").l(shortDescription).l("</p>\n");
		}
		output.l("      </li>\n");
		Flush(context);
		detailPages.l("<div data-role=\"page\" id=\"").l(pageId).l("\">\n");
		detailPages.l("  <div data-role=\"header\">\n");
		detailPages.l("    <h1>").l(title).l("</h1>\n");
		detailPages.l("  </div>\n  <div data-role=\"content\">\n");
		p fields=item.xp(null,false);
		if (fields.R()>0)
		{
			RaF.I<ArrayList>(fields,537,635);
		}
		// rss:title and rss:description fields go straight into detailPages, and every other
		// emitted field is gathered here and added after them, so those two always come first
		// whatever their order in fields.
		EF otherFields=new EF();
		for (int i=0;i<fields.R();i++)
		{
			string fieldName=(string)fields.e(i);
			object field=CO.bR(fieldName);
			// A field is emitted only when CO.bR gives a CM that has no h, has an h other than
			// "rss", or meets includeRssFields off; everything else is skipped.
			if (!(field is CM&&(((CM)field).h==null||((CM)field).h!="rss"||!includeRssFields)))
			{
				continue;
			}
			CM column=(CM)field;
			EF target=otherFields;
			if (column.a=="rss:title"||column.a=="rss:description")
			{
				target=detailPages;
			}
			target.l("<h4>").l(column.a).l("</h4>\n");
			string value=JoinValues(item.xU(fieldName,true),true);
			if (value.ToLower().StartsWith("http://")||value.ToLower().StartsWith("https://"))
			{
				target.l("<a href=\"").l(value).l("\" rel=\"external\">").l(value).l("</a>");
			}
			else
			{
				target.l(value).l("\n");
			}
		}
		detailPages.l(otherFields);
		detailPages.l("  </div>\n</div>\n");
	}
	/// <summary>
	/// Closes the list and the list page, placing any error block gathered by lG inside it, then
	/// emits the buffered detail pages and the closing tags in one final flush.
	/// </summary>
	public void Io(nnH context)
	{
		output.l("    </ul>\n  </div>\n");
		if (state.l.x>0)
		{
			output.l(state.l);
		}
		output.l("</div>\n");
		output.l(detailPages);
		output.l(Q());
		Flush(context);
	}
	/// <summary>
	/// The error is only recorded in state.l; it reaches the response when Io runs, and repeated
	/// calls add further blocks.
	/// </summary>
	public void lG(nnH context, ua error)
	{
		state.l.l("<div data-role=\"content\" data-theme=\"e\">\n");
		state.l.l("<h3>Error Code</h3>\n");
		state.l.l("<p>").l(CO.X(error.O())).l("</p>\n");
		state.l.l("<h3>Error Description</h3>\n");
		string description=error.K();
		if (description==null)
		{
			description="";
		}
		state.l.l("<p>").l(CO.X(description)).l("</p>\n");
		state.l.l("</div>\n");
	}
	/// <summary>
	/// The inline script sits between the two script includes so that its mobileinit handler is
	/// bound before the mobile library loads, which turns off ajax form handling.
	/// </summary>
	public static string O(string title)
	{
		EF page=new EF();
		page.l("<!DOCTYPE html>\n<html>\n  <head>\n");
		page.l("    <title>").l(CO.X(title)).l("</title>\n");
		page.l("    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />\n    <link rel=\"stylesheet\" href=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css\" />\n    <script src=\"http://code.jquery.com/jquery-1.4.4.min.js\"></script>\n");
		page.l("    <script language=javascript>\n      $(document).bind(\"mobileinit\",function(){$.mobile.ajaxFormsEnabled=false;});\n    </script>\n");
		page.l("    <script src=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js\"></script>\n  </head>\n<body>\n");
		return page.ToString();
	}
	public static string Q()
	{
		return "</body>\n</html>";
	}
	/// <summary>
	/// Builds one labelled form field. It writes a select when options has entries, marking the
	/// option equal to value as selected. Otherwise it writes a textarea for type multiline or
	/// multi-line (any case), or an input of the given type. A null type, value or description
	/// becomes empty.
	/// </summary>
	public static string o(string name, string id, string type, string value, string description, p options)
	{
		if (type==null)
		{
			type="";
		}
		if (value==null)
		{
			value="";
		}
		if (description==null)
		{
			description="";
		}
		EF field=new EF();
		field.l("    <div data-role=\"fieldcontain\">\n");
		field.l("      <label for=\"").l(id).l("\">").l(CO.X(name)).l(":</label>\n");
		if (options!=null&&options.R()>0)
		{
			field.l("    <select name=\"").l(name).l("\" id=\"").l(id).l("\">\n");
			for (int i=0;i<options.R();i++)
			{
				field.l("      <option value=\"").l((string)options.c(i)).l("\"");
				if (value==(string)options.c(i))
				{
					field.l(" selected=\"true\"");
				}
				field.l(">").l(CO.X((string)options.c(i))).l("</option>\n");
			}
			field.l("    </select>\n");
		}
		else
		{
			// A name containing "password" in any case forces a password input; for example, name
			// "UserPassword" with type "text" renders type="password".
			if (name.ToLower().IndexOf("password")>=0)
			{
				type="password";
			}
			if (type.ToLower()=="multiline"||type.ToLower()=="multi-line")
			{
				field.l("      <textarea cols=\"40\" rows=\"8\" name=\"").l(name);
				field.l("\" id=\"").l(id).l("\">");
				field.l(value);
				field.l("</textarea>\n");
			}
			else
			{
				field.l("<input type=\"").l(type);
				field.l("\" name=\"").l(name);
				field.l("\" id=\"").l(id);
				field.l("\" value=\"").l(value).l("\" />\n");
			}
		}
		field.l("<p>").l(CO.X(description)).l("</p>\n");
		field.l("    </div>\n");
		return field.ToString();
	}
	/// <summary>
	/// output goes to context.cub only when one is set, yet output is replaced with a new EF either
	/// way, so unsent markup is not carried into the next call. Any failure is rethrown as ua with
	/// vk.L's text for the exception.
	/// </summary>
	private void Flush(nnH context)
	{
		try
		{
			byte[] data=Su.hT(output.ToString());
			if (context.cub!=null)
			{
				context.cub.c(data);
				context.cub.R();
			}
			output=new EF();
		}
		catch (Exception ex)
		{
			throw new ua("mirorel:iphone_repsonse","Unable to write Phone HTML to the response."+
"The write failed because of the following error."
+vk.L(ex));
		}
	}
	private static string JoinEscaped(p values)
	{
		return JoinValues(values,"",true);
	}
	private static string JoinValues(p values, bool escape)
	{
		return JoinValues(values,"",escape);
	}
	/// <summary>
	/// A single value replaces defaultValue. Several values are added after defaultValue, separated
	/// by &lt;br/&gt;, so ["a","b"] with default "" gives "a&lt;br/&gt;b". Null or empty values
	/// leave defaultValue, and escape selects CO.X for each value.
	/// </summary>
	private static string JoinValues(p values, string defaultValue, bool escape)
	{
		string result=defaultValue;
		if (values!=null)
		{
			if (values.R()==1)
			{
				result=escape?CO.X((string)values.e(0)):(string)values.e(0);
			}
			else
			{
				for (int i=0;i<values.R();i++)
				{
					if (i!=0)
					{
						result=result+"<br/>";
					}
					result=result+(escape?CO.X((string)values.e(i)):(string)values.e(i));
				}
			}
		}
		return result;
	}
	/// <summary>
	/// state.l gets its own EF here so that lG can write to it before any output exists.
	/// </summary>
	public nEp() 
	{
		state=new EFY.j();
		output=new EF();
		detailPages=new EF();
		state.l=new EF();
		parameters=null;
		state.p=null;
		itemCounter=1;
		includeRssFields=false;
	}
	}
/// <summary>
/// Holds no element data of its own: each override looks up the element through crt.bA() on every
/// call and passes arguments and result through. It therefore follows whichever element the context
/// reports at that moment.
/// </summary>
internal sealed class nET: IFeedElement
	{
	public nET(nnH context) 
	{
		cru="_";
		crt=context;
	}
	public override void xG(string name, string value)
	{
		object target=crt.bA();
		(target as IFeedElement).xG(name,value);
	}
	public override void RU(IFeedElement other)
	{
		object target=crt.bA();
		(target as IFeedElement).RU(other);
	}
	public override void xR(string name, string value)
	{
		object target=crt.bA();
		(target as IFeedElement).xR(name,value);
	}
	public override void RW(string name)
	{
		object target=crt.bA();
		(target as IFeedElement).RW(name);
	}
	public override void IV()
	{
		object target=crt.bA();
		((IFeedElement)target).IV();
	}
	public override IFeedElement xI(string name, bool flag)
	{
		object target=crt.bA();
		object result=(target as IFeedElement).xI(name,flag);
		return (IFeedElement)result;
	}
	public override void xY(IFeedElement other, bool flag)
	{
		object target=crt.bA();
		(target as IFeedElement).xY(other,flag);
	}
	public override string xk(string name, bool flag)
	{
		object target=crt.bA();
		string result=((IFeedElement)target).xk(name,flag);
		return result;
	}
	public override string lY(string name, bool flag, int index)
	{
		object target=crt.bA();
		string result=((IFeedElement)target).lY(name,flag,index);
		return result;
	}
	public override int xt(string name, bool flag)
	{
		object target=crt.bA();
		int result=((IFeedElement)target).xt(name,flag);
		return result;
	}
	public override p xU(string name, bool flag)
	{
		object target=crt.bA();
		object result=(target as IFeedElement).xU(name,flag);
		return (p)result;
	}
	public override string xW(string name, bool flag)
	{
		object target=crt.bA();
		string result=((IFeedElement)target).xW(name,flag);
		return result;
	}
	public override p Iz()
	{
		object target=crt.bA();
		object result=((IFeedElement)target).Iz();
		return (p)result;
	}
	public override string Rn(string name)
	{
		object target=crt.bA();
		string result=((IFeedElement)target).Rn(name);
		return result;
	}
	public override nk RA()
	{
		object target=crt.bA();
		nk result=((IFeedElement)target).RA();
		return result;
	}
	public override p xp(string name, bool flag)
	{
		object target=crt.bA();
		object result=(target as IFeedElement).xp(name,flag);
		return result as p;
	}
	public override void xd(string name, string value)
	{
		object target=crt.bA();
		(target as IFeedElement).xd(name,value);
	}
	public override bool xn(string name, string value)
	{
		object target=crt.bA();
		bool result=((IFeedElement)target).xn(name,value);
		return result;
	}
	public override void xo(string name, string value)
	{
		object target=crt.bA();
		(target as IFeedElement).xo(name,value);
	}
	public override void xq(string name, string value)
	{
		object target=crt.bA();
		(target as IFeedElement).xq(name,value);
	}
	public override void xq(string name, p values)
	{
		object target=crt.bA();
		((IFeedElement)target).xq(name,values);
	}
	public override void Rp(p names)
	{
		object target=crt.bA();
		(target as IFeedElement).Rp(names);
	}
	}
/// <summary>
/// The print keyword's text starts as the node's bez and may be extended through N. At run time the
/// text is used as-is when C is set or evaluated as an nkH template otherwise. The result goes to
/// context.D() when that is an Eg, and also to context.cub when x is set.
/// </summary>
internal sealed class nEj: uH
	{
	/// <summary>
	/// Chunk size, in units of text.x, for splitting long text into separate statements in
	/// WriteCode.
	/// </summary>
	private const int cvl=32768;
	private nkH template;
	private vj node;
	private EF text=new EF();
	internal bool C=false;
	internal bool x=false;
	public nEj(vj keywordNode) 
	{
		node=keywordNode;
		text.l(node.bez);
		a attributes=(a)node.B.GetItemIterator();
		while (attributes.l())
		{
			vH attribute=(vH)attributes.A();
			string name=attribute.K() as string;
			string value=(string)attribute.C();
			// Only printtofeed and literal are accepted, each taking effect only for the value
			// "true" in any case; any other attribute name throws uQ.
			if (name=="printtofeed"&&value.ToLower()=="true")
			{
				x=true;
			}
			else if (name=="literal"&&value.ToLower()=="true")
			{
				C=true;
			}
			else
			{
				throw new uQ("mirorel:print","Unknown attribute \""+
name+
"\".",node);
			}
		}
	}
	internal void N(string value)
	{
		text.l(value);
	}
	public void Is(nnH context)
	{
		context.T();
		context.yh(node.bfc);
		Q(this,context);
	}
	public static void Q(nEj keyword, nnH context)
	{
		// Any failure, including one during template evaluation, is rethrown as uQ tied to the
		// keyword's node.
		try
		{
			byte[] data=T(keyword,context,MelmeTro.MIRORELEngine.outputPlatformEncodedStrings);
			// A null evaluation result prints nothing at all.
			if (data==null)
			{
				return;
			}
			object output=context.D();
			if (output is Eg)
			{
				(output as Eg).c(data);
			}
			if (keyword.x)
			{
				if (context.cub!=null)
				{
					context.cub.c(data);
				}
			}
		}
		catch (Exception ex)
		{
			throw new uQ("mirorel:print",vk.L(ex),keyword.node);
		}
	}
	/// <summary>
	/// platformEncoded chooses Su.hd over Su.hT; Q passes the engine-wide
	/// outputPlatformEncodedStrings setting.
	/// </summary>
	internal static byte[] T(nEj keyword, nnH context, bool platformEncoded)
	{
		byte[] data=null;
		string value=J(keyword,context);
		if (value!=null)
		{
			if (platformEncoded)
			{
				data=Su.hd(value);
			}
			else
			{
				data=Su.hT(value);
			}
		}
		return data;
	}
	public string f()
	{
		return text.ToString();
	}
	internal static string J(nEj keyword, nnH context)
	{
		string result="";
		if (keyword.C)
		{
			result=keyword.text.ToString();
		}
		else
		{
			// The template is built on first non-literal use and cached in the keyword, so text
			// added through N after that no longer affects the result.
			if (keyword.template==null)
			{
				keyword.template=new nkH(keyword.text.ToString(),keyword.node,false);
			}
			result=keyword.template.v(context);
		}
		return result;
	}
	public nEj(string value, bool printToFeed, bool literal) 
	{
		text.l(value);
		x=printToFeed;
		C=literal;
	}
	/// <summary>
	/// Only a CT writer gets generated code; any other writer is given SR("mirorel:print").
	/// </summary>
	public void Ih(Cp writer)
	{
		if (writer is CT)
		{
			WriteCode((CT)writer);
		}
		else
		{
			writer.SR("mirorel:print");
		}
	}
	/// <summary>
	/// Emits a MIRORELPrintKeyWord.Exec call. When text.x exceeds cvl, the text is first built up
	/// in a generated buffer variable by successive += statements. For text.x of 70000, the loop
	/// runs at offsets 0, 32768 and 65536, with end bounds 32768, 65536 and 70000.
	/// </summary>
	private void WriteCode(CT writer)
	{
		writer.D(text.ToString()).w();
		if (text.x>cvl)
		{
			CC buffer=new CC();
			buffer.t=writer.N("buffer");
			writer.S("String ").S(buffer.t).S(" = \"\"").O();
			for (int offset=0;offset<text.x;offset+=cvl)
			{
				writer.S(buffer.t).S(" += ").T(Ek.Y(text,offset,Math.Min(text.x,offset+cvl))).O();
			}
			writer.S("MIRORELPrintKeyWord.Exec(");
			writer.L("MIRORELPrintKeyWord",new object[]{buffer,x,C}).S(", ");
			writer.N().S(")").O();
		}
		else
		{
			writer.S("MIRORELPrintKeyWord.Exec(");
			writer.L("MIRORELPrintKeyWord",new object[]{text.ToString(),x,C}).S(", ");
			writer.N().S(")").O();
		}
	}
	}
/// <summary>
/// At each phase the renderer in formatter.h is asked for text: lU at the start, IU per item and In
/// at the end. Only non-empty results are written, each flushed at once, and lG rethrows the error
/// unchanged.
/// </summary>
internal sealed class nEw: iZ, iu
	{
	private const string XmlContentType = "application/xml";
	private EF buffer;
	private FaS.n formatter;
	public nEw(iT renderer)
	{
		formatter=new FaS.n();
		buffer=new EF();
		formatter.h=renderer;
	}
	public void lq(nnH context, IFeedElement item)
	{
		nnQ query=new nnQ(item);
		query.f(false);
		string text=formatter.h.IU(query);
		if (text==null||text=="")
		{
			return;
		}
		buffer.l(text);
		Write(context);
	}
	public void Io(nnH context)
	{
		string text=formatter.h.In();
		if (text==null||text=="")
		{
			return;
		}
		buffer.l(text);
		Write(context);
	}
	/// <summary>
	/// Follows the same send-and-reset pattern as nEp.Flush: buffer goes to context.cub only when
	/// one is set and is replaced afterwards.
	/// </summary>
	private void Write(nnH context)
	{
		try
		{
			byte[] data=Su.hT(buffer.ToString());
			if (context.cub!=null)
			{
				context.cub.c(data);
				context.cub.R();
			}
			buffer=new EF();
		}
		catch (Exception ex)
		{
			throw new ua("mirorel:repsonse","Unable to write to the response."+
"The write failed because of the following error."
+vk.L(ex));
		}
	}
	public void lG(nnH context, ua error)
	{
		throw error;
	}
	public void Iq(nnH context)
	{
		object text=formatter.h.lU(new nnQ(context.bb()),null);
		// lU returns an object, so a non-string or an empty string writes nothing.
		if (!(text is string)||(string)text=="")
		{
			return;
		}
		buffer.l(text as string);
		Write(context);
	}
	internal sealed class R
	{
		internal int w;
		internal FSd F;
		internal R()
		{
		}
	}
	}
/// <summary>
/// The push keyword picks an item and gives it rss:title and rss:description values from attributes
/// or from output captured from its children. It then passes the item to context.yo and restores
/// the previous values afterwards.
/// </summary>
internal sealed class nEY: uH
	{
	private nkH encoding;
	private nkH meta;
	private vj node;
	private nCu.B state;
	public nEY(vj keywordNode) 
	{
		state=new nCu.B();
		state.t=null;
		node=keywordNode;
		a attributes=(a)node.B.GetItemIterator();
		while (attributes.l())
		{
			vH attribute=(vH)attributes.A();
			string name=attribute.K() as string;
			string value=attribute.C() as string;
			// item and title must match exactly, while the others match by prefix in any case, so
			// "Description" or "descr" set state.Q and "metadata" sets meta; other names throw uQ.
			if (name=="item")
			{
				state.f=new nkH(value,node);
			}
			else if (name=="title")
			{
				state.O=new nkH(value,node);
			}
			else if (name.ToLower().StartsWith("desc"))
			{
				state.Q=new nkH(value,node);
			}
			else if (name.ToLower().StartsWith("meta"))
			{
				meta=new nkH(value,node);
			}
			else if (name.ToLower().StartsWith("encod"))
			{
				encoding=new nkH(value,node);
			}
			else
			{
				throw new uQ("mirorel:push","Unknown attribute "+
name+
".",node);
			}
		}
	}
	public void Is(nnH context)
	{
		context.T();
		context.yh(node.bfc);
		v(this,context);
	}
	public static void v(nEY keyword, nnH context)
	{
		bool useEvdefen=false;
		string description=null;
		string title=null;
		p previousDescription=null;
		p previousTitle=null;
		// Only an encoding that evaluates to evdefen in any case marks the item with
		// _evdefen_description.
		if (keyword.encoding!=null&&keyword.encoding.v(context).ToLower()=="evdefen")
		{
			useEvdefen=true;
		}
		if (keyword.state.f!=null)
		{
			// A named item that context.ys cannot find throws uQ; without an item attribute,
			// context.bm() supplies the item.
			keyword.state.V=(IFeedElement)context.ys(keyword.state.f.v(context));
			if (keyword.state.V==null)
			{
				throw new uQ("mirorel:push","No such item "+
keyword.state.f.v(context),keyword.node);
			}
		}
		else
		{
			keyword.state.V=context.bm() as IFeedElement;
		}
		if (keyword.state.O!=null)
		{
			title=keyword.state.O.v(context);
		}
		// Without a description attribute, the children run with output redirected to a fresh Ev.
		// The captured bytes are also passed on to the previous output when it is an Eg, and they
		// become the description.
		if (keyword.state.Q==null)
		{
			object previousOutput=null;
			try
			{
				try
				{
					Ev capture=new Ev();
					previousOutput=context.bC();
					context.ye(capture);
					keyword.i(context);
					byte[] data=capture.f();
					if (data.Length>0)
					{
						if (previousOutput is Eg)
						{
							((Eg)previousOutput).c(data);
						}
						description=Su.hK(data);
					}
				}
				catch (IOException)
				{
					throw new uQ("mirorel:push","Unable to write to the template stream.",keyword.node);
				}
			}
			finally
			{
				// The finally restores the previous output even when a child throws; an empty
				// captured description counts as none, so the item's description is left alone.
				context.ye((Eg)previousOutput);
				if (description is string&&description=="")
				{
					description=null;
				}
			}
		}
		else
		{
			description=keyword.state.Q.v(context);
		}
		// The old values are read before overwriting so that the finally below can put them back
		// after context.yo, even if it throws.
		if (description!=null)
		{
			previousDescription=keyword.state.V.xU("rss:description",false);
			keyword.state.V.xq("rss:description",description);
		}
		if (title!=null)
		{
			previousTitle=keyword.state.V.xU("rss:title",false);
			keyword.state.V.xq("rss:title",title);
		}
		if (useEvdefen)
		{
			keyword.state.V.xq("_evdefen_description","true");
		}
		IFeedElement metaItem=null;
		if (keyword.meta!=null)
		{
			metaItem=(IFeedElement)context.ys(keyword.meta.v(context));
		}
		// yR runs only when the meta item was found, and bF in the finally checks the same
		// condition, so the two calls stay paired.
		if (metaItem!=null)
		{
			context.yR(metaItem);
		}
		try
		{
			context.yo(keyword.state.V);
		}
		finally
		{
			if (description!=null)
			{
				keyword.state.V.xq("rss:description",previousDescription);
			}
			if (title!=null)
			{
				keyword.state.V.xq("rss:title",previousTitle);
			}
			if (metaItem!=null)
			{
				context.bF();
			}
		}
	}
	/// <summary>
	/// A children delegate given to the second constructor takes precedence. Otherwise each child
	/// node's uH from node.ab() gets Is, and nodes without one are skipped; with neither a delegate
	/// nor a node, nothing runs.
	/// </summary>
	protected internal void i(nnH context)
	{
		if (state.t!=null)
		{
			state.t(context);
		}
		else
		{
			if (node==null)
			{
				return;
			}
			ArrayList children=node.ab();
			a iterator=(a)((p)children).GetItemIterator();
			while (iterator.l())
			{
				uH child=(uH)((vj)iterator.A()).t;
				if (child!=null)
				{
					child.Is(context);
				}
			}
		}
	}
	/// <summary>
	/// Creates the keyword without a node: every nkH template gets a null node and children
	/// supplies the body.
	/// </summary>
	public nEY(string item, string title, string description, string metaItem, string encodingName, Za children) 
	{
		state=new nCu.B();
		state.t=children;
		if (item!=null)
		{
			state.f=new nkH(item,(vj)null);
		}
		if (title!=null)
		{
			state.O=new nkH(title,(vj)null);
		}
		if (description!=null)
		{
			state.Q=new nkH(description,(vj)null);
		}
		if (metaItem!=null)
		{
			meta=new nkH(metaItem,(vj)null);
		}
		if (encodingName!=null)
		{
			encoding=new nkH(encodingName,(vj)null);
		}
	}
	public void Ih(Cp writer)
	{
		if (writer is CT)
		{
			WriteCode((CT)writer);
		}
		else
		{
			writer.SR("mirorel:push");
		}
	}
	/// <summary>
	/// Emits a MIRORELPushKeyWord.Exec call with the five templates. When the node has children,
	/// their Ih output is wrapped in a generated execChildren method; otherwise a null children
	/// argument is written.
	/// </summary>
	private void WriteCode(CT writer)
	{
		if (node!=null)
		{
			writer.v(node).w();
		}
		writer.S("MIRORELPushKeyWord.Exec(");
		writer.L("MIRORELPushKeyWord",new object[]{state.f,state.O,state.Q,meta,encoding});
		ArrayList children=node.ab();
		if (((p)children).R()>0)
		{
			writer.X(1).S("/*@*/) {/*@*/").w().a();
			writer.S("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").S(writer.f()).S(") throws MIRORELException {").w().a();
			a iterator=(a)((p)children).GetItemIterator();
			while (iterator.l())
			{
				uH child=(uH)((vj)iterator.A()).t;
				if (child!=null)
				{
					child.Ih(writer);
				}
			}
			writer.B().S("}").w();
			writer.i();
			writer.B().S("/*@*/}/*@*//*#)#*/");
		}
		else
		{
			writer.X(1).S("/*#, null#*/)");
		}
		writer.S(", ");
		writer.N().S(")").O();
	}
	}
}

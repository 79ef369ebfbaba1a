/*
 * Represents one script section parsed from an XML element. It gathers that element's special
 * children (catch handlers, info, cache, restrictions, finally section, include text and nested
 * scripts) through AddElement, then either runs against a RequestContext or writes code through a
 * code builder. At run time, Execute2 hands off to ExecuteScript. ExecuteScript registers the
 * operation info, enforces restrictions, the request method and the operation, and then answers an
 * info request or runs the body inside cache, error handler and finally handling. Generation picks
 * a path by builder type. Most entry points first ask GetRootScript, so a script with no info
 * whose only child is another script behaves exactly like that child.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace SqlFunctions
{
  /// <summary>
  /// To contain the serialized script.
  /// </summary>
  internal sealed class ScriptElement : KeywordBase, CallHandler {
#region Fields

    /// <summary>
    /// The element this script was parsed from.
    /// </summary>
    private XmlElementNode element;

    /// <summary>
    /// The instance of MIRORELCacheImpl to contain mirorel:cache
    /// </summary>
    private CacheKeyWord cache = null;

    /// <summary>
    /// The vector of ScriptErrorHandler.
    /// </summary>
    private ObjectList errorHandlers = new ObjectList();

    /// <summary>
    /// The included code, keyed by the language it is written in.
    /// </summary>
    private ExtraInfoMap includes = new ExtraInfoMap();

    /// <summary>
    /// The flag to show whether the inputs are resolved from a declared mirorel:info.
    /// </summary>
    private bool useInfoInputs = true;

    /// <summary>
    /// The operation of the script. "*" means that all the defined sub-scripts can be a candidate for call.
    /// </summary>
    public string AllowedMethod = "*";

    /// <summary>
    /// The staring code of the program.
    /// </summary>
    private string startCode = null;

    /// <summary>
    /// The vector of MIRORELScriptImpl to contain the mirorel:script recursively.
    /// </summary>
    public ObjectList ChildScripts = new ObjectList();

    /// <summary>
    /// The language used in the script tag.
    /// </summary>
    public string Language = null;

    /// <summary>
    /// The vector of restriction directives to contain mirorel:restrict
    /// </summary>
    private ObjectList restrictions = new ObjectList();

    /// <summary>
    /// The allowed request methods (POST|GET ...)
    /// </summary>
    private string method = null;

    /// <summary>
    /// MIRORELInfo object.
    /// </summary>
    private ServiceOperation info = null;

    /// <summary>
    /// The code to excute finally.
    /// </summary>
    private FinallyElement finallyElement = null;

    /// <summary>
    /// The name of the file where this script is defined.
    /// </summary>
    private string fileName = null;

    /// <summary>
    /// The working directory of the script.
    /// </summary>
    private string workingDirectory = null;

    /// <summary>
    /// Delegate that executes the children.
    /// </summary>
    private ChildAction execDelegate = null;

    /// <summary>
    /// Delegate that executes the finally section.
    /// </summary>
    private ChildAction finallyDelegate = null;

    /// <summary>
    /// Delegate that processes exceptions.
    /// </summary>
    private ExceptionDelegate exceptionDelegate = null;
#endregion Fields

#region Constructors

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ScriptElement()
      : base() {
    }

    /// <summary>
    /// MIRORELScript(eitem) constructor.
    /// </summary>
    /// <param name="eitem">
    /// The data item to be parsed.
    /// </param>
    public ScriptElement(XmlElementNode eitem)
      : base() {
      // eitem must be non-null with a Document, because the source file name is read from it
      // straight away.
      this.element = eitem;
      this.fileName = this.element.Document.SourceFile;

      // A nested script's parent is passed to KeywordFactory.Create before its UserData is tested.
      // A script may sit only inside another script, and any other parent makes the constructor
      // throw.
      if (this.element.GetParent() != null) {
        KeywordFactory.Create(this.element.GetParent());
        if (!(this.element.GetParent().UserData is ScriptElement))
          throw new LocatedMirorelException("mirorel:script", "mirorel:script can not be used here.", this.element);
      }

      // Each attribute is matched by its local name. Any name not listed below throws, so a script
      // element accepts only these attributes.
      ListEnumerator e = this.element.Attributes.CreateReader();
      while (e.HasMore()) {
        XmlAttributeNode attr = (XmlAttributeNode)e.NextItem();
        string name = attr.GetLocalName();
        string value = attr.GetValue();
        // The method attribute is matched ignoring case and its value is lower-cased, so
        // "GET,Post" is stored as "get,post".
        if (StringUtil.EqualsIgnoreCase(name, "method"))
          this.method = value.ToLower();
        else if (name.StartsWith("lang"))
          this.Language = value;
        else if (name.Equals("js")) {
          // compatibility
          this.startCode = value;
          // The js attribute carries the code itself rather than a language name, so it sets both
          // the start code and the language.
          this.Language = "js";
        }
        else if (name.StartsWith("python")) {
          // compatibility
          this.startCode = value;
          // The whole attribute name becomes the language. For example, an attribute named
          // "python3" gives Language "python3", and ExecuteScript then calls "python3Execute".
          this.Language = name;
        }
        else if (StringUtil.EqualsIgnoreCase(name, "operation")) {
          // Kept as given; ExecuteScript compares it with "*" and with the file name.
          this.AllowedMethod = value;
        }
        else
          throw new LocatedMirorelException("mirorel:set", "Unknown attribute \"" + name + "\".", this.element);
      }
      // end while


      int s;
      if (this.cache != null) {
        // The cache element are inherited from the root script to sub-scripts.
        for (s = 0; s < this.ChildScripts.GetCount(); s++) {
          ScriptElement sub = (ScriptElement)this.ChildScripts.GetAt(s);
          if (sub.cache == null)
            sub.cache = this.cache;
        }
        if (s > 0)
          this.cache = null;
      }

    }
#endregion Constructors

#region Public and internal mthods

    /// <summary>
    /// Register a restriction directive.
    /// </summary>
    /// <param name="eh">
    /// The restriction directive.
    /// </param>
    public void AddDirective(RestrictKeyword eh) {
      // Directives with any other Placement value are dropped without notice.
      if (eh.Placement == 0)
        this.restrictions.AddItem((Object)eh);
    }

    /// <summary>
    /// Executes the MIRORELScript.
    /// Within this method, goes through the XML tree and call execute for each element.
    /// </summary>
    /// <param name="context">
    /// The context to execute the script.
    /// </param>
    public void Execute2(RequestContext context) {

      // A wrapper with no info and exactly one script child forwards the call. The child may
      // forward again, so execution ends at the innermost such script.
      ScriptElement theRootScript = this.GetRootScript();
      if (theRootScript != null) {
        theRootScript.Execute2(context);
        return;
      }

      // Runs only on the script that is actually executed, never on a wrapper that forwarded.
      context.FlushSettings();
      context.SetStatusCode(element.Depth);

      ExecuteScript(this, context);

    }

    /// <summary>
    /// Static, and it works on the fields of thisP directly. Order matters: info registration,
    /// restrictions, the direct-request check and the method filter all come before any body code
    /// runs.
    /// </summary>
    public static void ExecuteScript(ScriptElement thisP, RequestContext context) {
      // Without a declared info, a default one named after the script file is created.
      // useInfoInputs is cleared so that no _input item is built from it.
      if (thisP.info == null) {
        thisP.info = new ServiceOperation(StringHelpers2.GetFileName(thisP.fileName));
        thisP.info.ShowNotes = true;
        thisP.useInfoInputs = false;
      }
      // An empty or missing title falls back to the script's file name.
      if ((thisP.info.Title == null || thisP.info.Title.Equals("")))
        thisP.info.Title = StringHelpers2.GetFileName(thisP.fileName);
      // Registered once per file name; when an entry already exists, it is left as it is.
      if (context.response.Operations.Lookup(StringHelpers2.GetFileName(thisP.fileName)) == null)
        context.response.Operations.Add(StringHelpers2.GetFileName(thisP.fileName), thisP.info);

      // invalid ends up false only when there is at least one restriction and none authorizes the
      // request. For example, no restrictions, or one of three that allows, leaves it true, while
      // two refusing restrictions leave it false.
      bool invalid = true;
      bool executeOnFinally = true;

      if (thisP.restrictions.GetCount() > 0)
        invalid = false;

      // When several restrictions refuse, the last non-empty message wins, and it is appended to
      // the thrown text.
      string accessDenyMessage = "";
      string realUser = "";
      ListEnumerator allowIt = thisP.restrictions.CreateReader();

      while (allowIt.HasMore()) {
        RestrictKeyword ee = (RestrictKeyword)allowIt.NextItem();
        if (ee.IsAuthorized(context)) {
          invalid = true;
          break;
        }
        if (!StringHelpers2.IsNullOrEmpty(ee.GetResultMessage()))
          accessDenyMessage = ee.GetResultMessage();
        if (!StringHelpers2.IsNullOrEmpty(ee.GetResultRedirect()))
          realUser = ee.GetResultRedirect();
      }

      // A second pass over the restrictions. executeOnFinally turns false as soon as any
      // restriction is not LocalOnly.
      allowIt = thisP.restrictions.CreateReader();

      while (allowIt.HasMore()) {
        RestrictKeyword ee = (RestrictKeyword)allowIt.NextItem();

        if (!ee.LocalOnly) {
          executeOnFinally = false;
          break;
        }
      }

      CacheManager rt = NullContextFactory.CreateEmptyContext();

      // Access is refused here. Without rt or its response, a plain exception is thrown. Without
      // an authenticated user, the status becomes 418 when it was below 400 or exactly 401 (200
      // becomes 418, 404 is kept) and a wrapped exception is thrown. With an authenticated user,
      // the status becomes 403.
      if (!invalid) {
        if (rt == null || rt.GetResponse() == null)
          throw new LocatedMirorelException("mirorel:restrict", "This user is not allowed access to the requested resource." + accessDenyMessage, thisP.element);

        if (rt.GetUser() == null || !rt.IsAuthenticated())
        {
          if (rt.GetResponse().GetStatusCode() < 400 || rt.GetResponse().GetStatusCode() == 401)
            rt.GetResponse().SetStatus(418, "Access denied. " + accessDenyMessage);
          throw new ScriptErrorCopy(new LocatedMirorelException("mirorel:restrict", "Authentication is required for access to this resource. " + accessDenyMessage, thisP.element));
        }
        else
        {
          rt.GetResponse().SetStatus(403, "Forbidden.");
          throw new LocatedMirorelException("mirorel:restrict", "User [" + (StringHelpers2.IsNullOrEmpty(rt.GetUser()) ? "No User" : rt.GetUser()) + "] is not allowed to access to this resource. " + accessDenyMessage, thisP.element);
        }

      }

      // Applies even when the user was authorized. If any restriction is not local-only and the
      // requested path's file name equals the script's file name, both lower-cased, the response
      // gets 401 and is ended.
      if (!executeOnFinally) {
        string usedExecute = "";
        if (rt != null && rt.GetRequest() != null)
        {
          usedExecute = StringHelpers2.GetFileName(rt.GetRequest().GetPath()).ToLower();
          if (StringHelpers2.GetFileName(thisP.fileName.ToLower()).Equals(usedExecute))
          {
            rt.GetResponse().SetStatus(401, "Access denied");
            rt.GetResponse().End();
          }
        }
      }

      // When both a method list and a request value exist, an exact match against one of the
      // lower-cased entries is required; with no match, the method returns without running
      // anything or throwing. For example, "get,post" lets "post" through but not "put".
      string httpMethod = context.GetParserContext().GetAttrValue("");
      if (thisP.method != null && httpMethod != null) {
        string[] reqMethod = ByteConverter.Split(thisP.method, ",", true, false);
        bool match = false;
        for (int g = 0; g < reqMethod.Length; g++) {
          if (reqMethod[g].Equals(httpMethod))
            match = true;
        }
        if (!match)
          return;
      }

      // Fills the method list only when it is empty. For example, children with methods "get", ""
      // and "post" give "get, post".
      if (Utilities.IsNullOrEmpty(thisP.info.GetMethods())) {
        string mnames = "";
        for (int z = 0; z < thisP.ChildScripts.GetCount(); z++) {
          ScriptElement sub = (ScriptElement)thisP.ChildScripts.GetAt(z);
          if (sub.method != null && !sub.method.Equals("")) {
            if (!mnames.Equals(""))
              mnames += ", ";
            mnames += sub.method;
          }
        }
        thisP.info.SetMethods(mnames);
      }

      // The body runs when the element is missing, when the script is top level, when its parent's
      // prefix is "mirorel:connector", when the operation is "*", or when the operation equals the
      // file name; otherwise nothing happens.
      if (thisP.element == null || thisP.element.GetParent() == null || thisP.element.GetParent().GetPrefix().Equals("mirorel:connector") || thisP.AllowedMethod.Equals("*") || thisP.fileName.Equals(thisP.AllowedMethod)) {

        // An "info" action answers with the operation description instead of running the script,
        // and Action is then cleared.
        if (context.response.Action != null && context.response.Action.Equals("info")) {

          if (thisP.info != null)
            thisP.info.HandleInfoRequest(context);
          else {
            String accept = context.response.Accept;
            if (accept != null && (accept.Equals("iqy") || accept.Equals("wsdl"))) {
              ServiceOperation ri = new ServiceOperation("rsbscript");
              ri.HandleInfoRequest(context);
            }
            else
              throw new LocatedMirorelException("mirorel:script", "Info is not available for the called operation.", thisP.element);
          }

          context.response.Action = null;

        }
        else {

          try {

            // A cache that reports complete ends the call here. Because this return sits inside
            // the try, the finally section still runs.
            if (thisP.cache != null) {
              thisP.cache.Execute(context);
              if (thisP.cache.IsComplete())
                return;
            }

            // Scripts whose file ends in .rsd or .rsc describe items, and other files describe
            // results; both are built from the current output.
            if (thisP.useInfoInputs) {
              AttributeItem eh = null;
              if (thisP.fileName != null && (thisP.fileName.EndsWith(".rsd") || thisP.fileName.EndsWith(".rsc")))
                eh = thisP.info.BuildItemInfo(context.PeekOutput(), context);
              else
                eh = thisP.info.BuildResultItem(context.PeekOutput(), context);

              // The info's namespace prefixes are mapped into the parser context from last to
              // first. With ReplaceInput set, the _input item is emptied of attributes and parents
              // first, so the built item becomes its only parent.
              AttributeItem rS9 = context.GetOrAddItem("_input");
              AttributeItem rsu = context.GetParserContext();
              for (int ii = thisP.info.NamespacePrefixes.GetCount() - 1; ii >= 0 && ii < thisP.info.NamespacePrefixes.GetCount(); ii--) {
                String key = (String)thisP.info.NamespacePrefixes.GetAt(ii);
                String value = (String)thisP.info.NamespaceUris.GetAt(ii);
                rsu.AddMapping(key, value);
              }

              if (context.GetResponse().ReplaceInput) {
                rS9.ClearAttr(null);
                rS9.ClearParents();
              }
              rS9.AddParent(eh);
            }

            // With no language, the children run as keywords. A break outside any loop ends the
            // body quietly. Named errors go to the handlers, and any other exception is first
            // wrapped as a "system" named error with a formatted message. If no handler catches,
            // ProcessException rethrows.
            if (thisP.Language == null) {
              // execute compiled script in CLCs

              try {
                thisP.ExecuteChildren(context);
              } catch (BreakOutsideLoopException) {

              } catch (NamedException e) {
                thisP.ProcessException(e, context);
              } catch (System.Exception e) {
                NamedException rsE = new NamedException("system", ErrorFormatter.Format(e));
                thisP.ProcessException(rsE, context);
              }

            }
            else {


              // The language path needs the source element because the code is read from its
              // children.
              if (thisP.element == null)
                throw new NamedException("mirorel:script", "Compiled script doesn't support language attribute.");

              // A language name without a dot gets "Execute" appended, so "js" calls "jsExecute".
              // A dotted name such as "a.b" is used unchanged.
              String methodInterfaceName = thisP.Language;
              if (thisP.Language.IndexOf('.') == -1)
                methodInterfaceName = thisP.Language + "Execute";

              // Include text from the enclosing scripts comes first, then this script's own, then
              // either the start code or the literal text of its print children.
              TextBuilder sb = new TextBuilder();
              thisP.AppendIncludedCode(sb, thisP.Language);

              ObjectList vt = thisP.element.GetChildren();

              if (thisP.startCode == null || thisP.startCode.Equals("")) {
                allowIt = vt.CreateReader();
                while (allowIt.HasMore()) {
                  XmlElementNode eitem = (XmlElementNode)allowIt.NextItem();
                  // Only print children contribute text; every other child is ignored on this
                  // path.
                  if (eitem.UserData is PrintTag) {
                    PrintTag cd = (PrintTag)eitem.UserData;
                    cd.IsLiteral = true;

                    String vc = PrintTag.RenderText(cd, null);

                    sb.Append(vc);
                  }

                }
                // end allow-iter
              }
              else {
                sb.Append(thisP.startCode);
              }


              // The code, the response file name and the info's default prefix travel as
              // attributes. The parser context is the parent, so the called function can also see
              // its values.
              AttributeItem rsName = new AttributeItem();
              rsName.ReplaceAttr("mirorel:script", sb.ToString());
              rsName.ReplaceAttr("_rsbfile", context.response.FileName);
              if (thisP.info != null)
                rsName.ReplaceAttr("mirorel:defaultprefix", thisP.info.GetDefaultPrefix());
              AttributeItem rsy = context.GetParserContext();
              rsName.AddParent(rsy);

              context.RunNamedFunction(methodInterfaceName, null, null, null, rsName);

            }

            // Reached only after the body succeeded, so the cache finishes writing with no error.
            if (thisP.cache != null)
              thisP.cache.CompleteWrite(context, null);

          } catch (System.Exception ex) {
            // On failure, the cache is told about the exception before it is rethrown.
            if (thisP.cache != null)
              thisP.cache.CompleteWrite(context, ex);
            throw ex;
          } finally {
            // Runs on success, on failure and on the early cache return alike.
            thisP.ExecuteFinally(context);
          }
        }

      }
    }

    /// <summary>
    /// This method is a utility method for MIRORELScriptImpl.
    /// </summary>
    /// <param name="ctx"></param>
    protected internal void ExecuteChildren(RequestContext ctx) {
      // A delegate, when present, replaces the default walk entirely.
      if (this.execDelegate != null) {
        this.execDelegate(ctx);
        return;
      }

      if (element == null)
        return;

      // Children run in document order, and those without UserData are skipped. Catch, info,
      // cache, restrict and finally children were removed by AddElement, so they never run here;
      // nested scripts and include tags stay and are executed.
      ObjectList allDataItems = element.GetChildren();

      ListEnumerator enum_ = allDataItems.CreateReader();
      while (enum_.HasMore()) {
        XmlElementNode dataItem = (XmlElementNode)enum_.NextItem();

        KeywordBase errScript = (KeywordBase)dataItem.UserData;
        if (errScript != null)
          errScript.Execute(ctx);
      }
    }

    /// <summary>
    /// This method is a utility method for MIRORELScriptImpl.
    /// </summary>
    /// <param name="ctx"></param>
    protected internal void ExecuteFinally(RequestContext ctx) {
      // The delegate wins over the finally element; with neither, nothing runs.
      if (this.finallyDelegate != null)
        this.finallyDelegate(ctx);
      else if (finallyElement != null)
        finallyElement.RunChildren(ctx);
    }


    /// <summary>
    /// This method is a utility method for MIRORELScriptImpl.
    /// Process exceptions.
    /// </summary>
    /// <param name="exr"></param>
    /// <param name="ctx"></param>
    /// <returns></returns>
    protected internal bool ProcessException(NamedException exr, RequestContext ctx) {
      // Each handler receives the error and is rendered before it is asked whether it caught it,
      // so a handler that does not catch still renders. The loop stops at the first that catches.
      // With no handler, or none catching, the same exception is rethrown; otherwise true is
      // returned.
      if (this.exceptionDelegate != null)
        return this.exceptionDelegate(exr, ctx);

      bool hit = false;
      for (int i = 0; i < this.errorHandlers.GetCount(); i++) {
        CatchElement eh = (CatchElement)this.errorHandlers.GetAt(i);
        eh.SetError(exr);
        eh.Render(ctx);

        if (hit = eh.IsErrorCaught())
          break;
      }
      if (!hit)
        throw exr;
      return true;
    }

    /// <summary>
    /// Appends the code included for the given language, starting with the enclosing scripts.
    /// </summary>
    /// <param name="sb"></param>
    /// <param name="call"></param>
    private void AppendIncludedCode(TextBuilder sb, string call) {
      // Recursing to the parent first puts the outermost text first. For example, an outer js
      // include "A" and an inner one "B" give "AB".
      if (this.element.GetParent() != null) {
        XmlElementNode nextE = this.element.GetParent();
        if (nextE.UserData != null && nextE.UserData is ScriptElement) {
          ScriptElement toScript = (ScriptElement)nextE.UserData;
          toScript.AppendIncludedCode(sb, call);
        }
      }
      // Only text for exactly the requested language is appended.
      if (this.includes.Get(call) != null)
        sb.Append((string)this.includes.Get(call));
    }

    /// <summary>
    /// Get the cache element of this script.
    /// </summary>
    /// <returns></returns>
    public CacheKeyWord GetCache() {

      // Without an element, this is simply the cache field, which is null unless set otherwise.
      if (this.element == null)
        return null;

      ObjectList vt = this.element.GetChildren();

      // A wrapper with no cache and a single script child reports that child's cache, descending
      // through further wrappers.
      if (this.cache == null && vt.GetCount() == 1 && ((XmlElementNode)vt.GetAt(0)).UserData is ScriptElement) {
        ScriptElement ss = (ScriptElement)((XmlElementNode)vt.GetAt(0)).UserData;
        return ss.GetCache();
      }

      return this.cache;
    }

    /// <summary>
    /// Get the MIRORELInfo of this script.
    /// </summary>
    /// <returns></returns>
    public ServiceOperation GetInfo() {

      if (this.element != null) {

        ObjectList vt = this.element.GetChildren();
        // Wrappers with no info and a single script child report that child's info.
        if (this.info == null && vt.GetCount() == 1 && ((XmlElementNode)vt.GetAt(0)).UserData is ScriptElement) {
          ScriptElement ss = (ScriptElement)((XmlElementNode)vt.GetAt(0)).UserData;
          return ss.GetInfo();
        }

        // Unlike ExecuteScript, this overwrites the method list on every call, even with an empty
        // string when no child has a method.
        string mnames = "";
        for (int z = 0; z < this.ChildScripts.GetCount(); z++) {
          ScriptElement sub = (ScriptElement)this.ChildScripts.GetAt(z);
          if (sub.method != null && !sub.method.Equals("")) {
            if (!mnames.Equals(""))
              mnames += ", ";
            mnames += sub.method;
          }
        }
        if (this.info != null)
          this.info.SetMethods(mnames);

        return this.info;

      }

      return this.info;
    }

    /// <summary>
    /// Gets the file name of this script.
    /// </summary>
    /// <returns></returns>
    public string GetScriptName() {
      // Same value as GetScriptPath.
      string script = this.fileName;
      return script;
    }

    /// <summary>
    /// Accumulate all the program script
    /// </summary>
    /// <param name="cd"></param>
    public void AddElement(XmlElementNode cd) {

      // Catch handlers are taken out of the tree so that ExecuteChildren and the generators do not
      // treat them as ordinary children.
      if (cd.UserData is CatchElement) {
        this.element.RemoveChild(cd);
        this.errorHandlers.AddItem(cd.UserData);
      }
      else if (cd.UserData is InfoKeyword) {
        // Only the first info is accepted. If it restricts by user or role, a restriction
        // directive is built with the script path known at this moment; SetScriptPath later
        // updates its base path.
        if (this.info == null) {
          this.info = ((InfoKeyword)cd.UserData).GetResult();
          if (this.info != null && (!StringHelpers2.IsNullOrEmpty(this.info.RestrictUser) || !StringHelpers2.IsNullOrEmpty(this.info.RestrictRole)))
            this.AddDirective(new RestrictKeyword(this.info.RestrictUser, this.info.RestrictRole, this.GetScriptPath()));
        }
        else
          throw new LocatedMirorelException("mirorel:script", "mirorel:info can not be repeated within a mirorel:script section.", this.element);

        // Removed from the tree for the same reason as the catch handlers.
        this.element.RemoveChild(cd);
      }
      else if (cd.UserData is ScriptElement) {
        // Nested scripts stay in the tree, so they still execute or generate as ordinary children.
        ScriptElement ss = (ScriptElement)cd.UserData;
        this.ChildScripts.AddItem((Object)ss);
      }
      else if (cd.UserData is CacheKeyWord) {

        // A second cache child throws, just as a second info child does.
        if (this.cache == null)
          this.cache = (CacheKeyWord)cd.UserData;
        else
          throw new LocatedMirorelException("mirorel:script", "mirorel:cache can not be repeated within a mirorel:script section.", this.element);

        this.element.RemoveChild(cd);
      }
      else if (cd.UserData is RestrictKeyword) {
        // Passes through AddDirective, so only Placement 0 directives are kept, but the child is
        // removed either way.
        this.AddDirective((RestrictKeyword)cd.UserData);
        this.element.RemoveChild(cd);
      }
      else if (cd.UserData is FinallyElement) {

        // A second finally child throws; the accepted one is removed from the tree and run only
        // through ExecuteFinally.
        if (this.finallyElement == null)
          this.finallyElement = (FinallyElement)cd.UserData;
        else
          throw new LocatedMirorelException("mirorel:script", "mirorel:finally can not be repeated within a mirorel:script section.", this.element);

        this.element.RemoveChild(cd);
      }
      else if (cd.UserData is IncludeTag) {
        // Include children stay in the tree. A null language or null text adds nothing.
        IncludeTag srgt = (IncludeTag)cd.UserData;

        string attr = srgt.GetLanguage();
        if (attr != null) {
          string value = srgt.ReadText();
          if (value != null) {
            if (this.includes.ContainsKey(attr))
              this.includes.Put(attr, (string)this.includes.Get(attr) + value);
            else
              this.includes.Put(attr, value);
          }
        }

      }
    }

    /// <summary>
    /// Gets top MIRORELScriptImpl.
    /// </summary>
    /// <returns></returns>
    private ScriptElement GetRootScript() {

      // Returns null when this script has its own info, more or fewer than one child, or a child
      // that is not a script.
      ObjectList vt = this.element.GetChildren();
      if (this.info == null && vt.GetCount() == 1 && ((XmlElementNode)vt.GetAt(0)).UserData is ScriptElement) {
        ScriptElement ss = (ScriptElement)((XmlElementNode)vt.GetAt(0)).UserData;
        return ss;
      }

      return null;
    }

    /// <summary>
    /// Serializes this script to Java or C# code.
    /// </summary>
    /// <param name="vc"></param>
    public void Generate(CodeBuilderBase vc) {

      // Only the three builder kinds are supported, and any other builder is handed to
      // ThrowNotSupported.
      if (vc is DefaultCodeBuilder)
        this.GenerateDefault((DefaultCodeBuilder)vc);
      else if (vc is AspxCodeBuilder)
        this.GenerateAspx((AspxCodeBuilder)vc);
      else if (vc is JspCodeBuilder) {
        this.GenerateJsp((JspCodeBuilder)vc);
      }
      else
        vc.ThrowNotSupported("mirorel:root");
    }

    /// <summary>
    /// Serializes this script to Java or C# code.
    /// </summary>
    /// <param name="vc"></param>
    private void GenerateDefault(DefaultCodeBuilder vc) {

      // Wrappers forward, so only the innermost script writes a declaration.
      ScriptElement theRootScript = this.GetRootScript();
      if (theRootScript != null)
        theRootScript.GenerateDefault(vc);
      else {
        vc.WriteComment("mirorel:root").NewLine();
        // The declaration takes the method list, language, start code and operation as arguments.
        String exs = vc.DeclareVariable("MIRORELRootKeyWord", this.method, Language, startCode, this.AllowedMethod);
        ObjectList allDataItems = this.element.GetChildren();

        // When there is any body, one character is trimmed from the declaration and the exec,
        // processException and execFinally members are written inside it. Otherwise three null
        // arguments are written in their place.
        if (allDataItems.GetCount() > 0 || this.errorHandlers.GetCount() > 0 || finallyElement != null) {
          vc.RemoveChars(1).Write("/*@*/) {/*@*/").NewLine().Indent();
          this.GenerateExec(vc, true);
          this.GenerateProcessException(vc, true);
          this.GenerateExecFinally(vc, true);
          vc.Outdent().Write("/*@*/}/*@*//*#)#*/");
        }
        else {
          vc.RemoveChars(1).Write("/*#, null, null, null#*/)");
        }
        vc.EndStatement();
        // The file and working directory setters, then info, cache and restrictions, are all
        // written before the Exec call, so the generated object is fully configured when it runs.
        vc.Write(exs).Write(".setFileBeingParsed(getFileBeingParsed())").EndStatement();
        vc.Write(exs).Write(".setWorkingDirectory(getWorkingDirectory())").EndStatement();

        // Because GetRootScript returned null, GetInfo yields this script's own info here.
        if (GetInfo() != null)
          this.GenerateInfo(vc, exs);
        if (this.cache != null)
          GenerateCache(vc, exs);
        if (this.restrictions.GetCount() > 0)
          GenerateRestrictions(vc, exs);

        vc.WriteFormat("MIRORELRootKeyWord.Exec({0}, {1})", exs, vc.CurrentContextVariable()).EndStatement();

      }

    }

    /// <summary>
    /// Serializes this script to Java or C# code.
    /// </summary>
    /// <param name="vc"></param>
    private void GenerateAspx(AspxCodeBuilder vc) {

      // A method list such as "get,post" becomes a condition testing the request method against
      // "GET" or "POST" ignoring case, and the generated call is placed inside it.
      if (!Utilities.IsNullOrEmpty(method)) {
        string[] md = StringUtil.Split(method, ",");
        if (md != null && md.Length > 0) {
          vc.Write("if (");
          for (int h = 0; h < md.Length; h++) {
            if (h > 0)
              vc.NewLine().Write(" || ");
            vc.Write("Request.HttpMethod.Equals(\"" + md[h].ToUpper() + "\", StringComparison.InvariantCultureIgnoreCase)");
          }
          vc.Write(") {").NewLine().Indent();
        }
      }

      // Always called with functioned true, so no Execute wrapper is written here.
      this.GenerateGetCall(vc, true);

      if (!Utilities.IsNullOrEmpty(method))
        vc.Outdent().Write("}").NewLine();

    }

    /// <summary>
    /// Serializes this script to Java or C# code.
    /// </summary>
    /// <param name="vc"></param>
    private void GenerateJsp(JspCodeBuilder vc) {

      // Same guard as the ASPX form, written with the JSP request method call.
      if (!Utilities.IsNullOrEmpty(method)) {
        string[] md = StringUtil.Split(method, ",");
        if (md != null && md.Length > 0) {
          vc.Write("if (");
          for (int h = 0; h < md.Length; h++) {
            if (h > 0)
              vc.NewLine().Write(" || ");
            vc.Write("request.getMethod().equalsIgnoreCase(\"" + md[h].ToUpper() + "\")");
          }
          vc.Write(") {").NewLine().Indent();
        }
      }

      this.GeneratePostCall(vc, true);

      if (!Utilities.IsNullOrEmpty(method))
        vc.Outdent().Write("}").NewLine();

    }

    /// <summary>
    /// Serializes this script to Java or C# code.
    /// </summary>
    /// <param name="vc"></param>
    /// <param name="functioned"></param>
    public void GenerateExec(DefaultCodeBuilder vc, bool functioned) {

      // functioned writes exec as a delegate argument inside the declaration and opens a new
      // context variable; otherwise it is written as an override.
      ScriptElement theRootScript = this.GetRootScript();
      if (theRootScript != null)
        theRootScript.GenerateExec(vc, functioned);
      else {
        ObjectList allDataItems = this.element.GetChildren();

        if (allDataItems.GetCount() > 0) {
          if (functioned)
            vc.Write("/*#, delegate#*//*@*/");
          else
            vc.Write("/*#override#*/").NewLine();


          vc.Write("protected void exec");
          if (functioned) {
            vc.Write("/*@*/");
            vc.NewContextVariable();
          }

          vc.Write("(MIRORELIntContext ");
          vc.WriteContext().Write(") throws MIRORELException {").NewLine().Indent();

          if (!functioned) {
            // The referer check is written only for the override form and only with an info whose
            // PreventCSRF option is "true", which is the default. The generated code answers 403
            // and returns when, at the top script level, the referer is missing or does not
            // contain "://" followed by the host.
            string maxage = info != null ? info.GetCompileOptionOrDefault("PreventCSRF", "true") : "true";
            if (info != null && StringUtil.EqualsIgnoreCase(maxage, "true")) {

              vc.Write("MIRORELHttpContext context = WebHttpContext.current();\n" +
                "    if (context != null && ctx.eitem.executingScript.size() <= 1) {\n" +
                "      MIRORELHttpRequest request = context.getRequest();\n" +
                "      if (request != null) {\n" +
                "        String referer = request.getHeaderValue(\"referer\");\n" +
                "        String host = request.getHeaderValue(\"host\");\n" +
                "        if (CRSBUtils.isNullOrEmpty(referer) || !referer.contains(\"://\" + (host == null ? \"\" : host))) {\n" +
                "          MIRORELHttpResponse response = context.getResponse();\n" +
                "          if (response != null) {\n" +
                "            response.setStatusCode(403);\n" +
                "          }\n" +
                "          return;\n" +
                "        }\n" +
                "      }\n" +
                "    }");
              vc.NewLine();
            }

            // The frame header defaults to SAMEORIGIN and is also written when there is no info.
            // An info with an empty value or "Any" suppresses it, and a value such as "DENY" is
            // written as given.
            string options = info != null ? info.GetCompileOptionOrDefault("X-Frame-Options", "SAMEORIGIN") : "SAMEORIGIN";
            if (info == null || (!StringHelpers2.IsNullOrEmpty(options) && !StringUtil.EqualsIgnoreCase(options, "Any")))
            {
              vc.Write("MIRORELHttpContext context2 = WebHttpContext.current();\n" +
                "    if (context2 != null && ctx.eitem.executingScript.size() <= 1) {\n" +
                "      MIRORELHttpResponse response = context2.getResponse();\n" +
                "      response.appendHeader(\"X-Frame-Options\", \"" + options + "\");\n" +
                "    }");
              vc.NewLine();
            }

          }

          ListEnumerator enum_ = allDataItems.CreateReader();
          while (enum_.HasMore()) {
            XmlElementNode dataItem = (XmlElementNode)enum_.NextItem();

            KeywordBase errScript = (KeywordBase)dataItem.UserData;
            if (errScript != null)
              errScript.Generate(vc);
          }
          vc.Outdent().Write("}").NewLine().NewLine();

          // Balances the NewContextVariable call made when the delegate header was written.
          if (functioned)
            vc.PopContext();
        }
        else {
          // With no children, the functioned form still has to fill the delegate slot, so a null
          // placeholder is written.
          if (functioned)
            vc.Write("/*#, null#*/");
        }
      }

    }

    /// <summary>
    /// Serializes this script to Java or C# code.
    /// </summary>
    /// <param name="vc"></param>
    /// <param name="functioned"></param>
    public void GenerateGetCall(AspxCodeBuilder vc, bool functioned) {

      ScriptElement theRootScript = this.GetRootScript();
      if (theRootScript != null)
        theRootScript.GenerateGetCall(vc, functioned);
      else {
        if (!functioned) {
          // The override form wraps the children in an Execute call named after the script's file,
          // with a delegate on a fresh context variable that is popped afterwards.
          vc.Write(vc.CurrentContextVariable()).Write(".Execute(\"" + StringHelpers2.GetFileName(fileName) + "\", delegate(MIRORELContext ").Write(vc.NewContextVariable()).Write(") {").NewLine().Indent();
        }

        ListEnumerator enum_ = this.element.GetChildren().CreateReader();
        while (enum_.HasMore()) {
          XmlElementNode dataItem = (XmlElementNode)enum_.NextItem();

          KeywordBase errScript = (KeywordBase)dataItem.UserData;
          if (errScript != null)
            errScript.Generate(vc);
        }

        if (!functioned) {
          vc.PopContext();
          vc.Outdent().Write("})").EndStatement();
        }

      }

    }

    /// <summary>
    /// Serializes this script to Java or C# code.
    /// </summary>
    /// <param name="vc"></param>
    /// <param name="functioned"></param>
    public void GeneratePostCall(JspCodeBuilder vc, bool functioned)
    {

      ScriptElement theRootScript = this.GetRootScript();
      if (theRootScript != null)
        theRootScript.GeneratePostCall(vc, functioned);
      else
      {
        if (!functioned)
        {
          // The callback form needs two closings: one for the callback method and one for the
          // anonymous class with the call.
          vc.Write(vc.CurrentContextVariable()).Write(".execute(\"" + StringHelpers2.GetFileName(fileName) + "\", new MIRORELCallback() {").NewLine().Indent();
          vc.Write("public void callback(MIRORELContext ").Write(vc.NewContextVariable()).Write(") throws Exception {").NewLine().Indent();
        }

        ListEnumerator enum_ = this.element.GetChildren().CreateReader();
        while (enum_.HasMore())
        {
          XmlElementNode dataItem = (XmlElementNode)enum_.NextItem();

          KeywordBase errScript = (KeywordBase)dataItem.UserData;
          if (errScript != null)
            errScript.Generate(vc);
        }

        if (!functioned)
        {
          vc.PopContext();
          vc.Outdent().Write("}").NewLine();
          vc.Outdent().Write("})").EndStatement();
        }
      }
    }

    /// <summary>
    /// Serializes this script to Java or C# code.
    /// </summary>
    /// <param name="vc"></param>
    /// <param name="functioned"></param>
    public void GenerateProcessException(DefaultCodeBuilder vc, bool functioned) {

      ScriptElement theRootScript = this.GetRootScript();
      if (theRootScript != null)
        theRootScript.GenerateProcessException(vc, functioned);
      else {
        // The generated method mirrors ProcessException. caughtEx starts false, each handler
        // compiles its own test in order, an uncaught error is rethrown, and otherwise true is
        // returned.
        if (this.errorHandlers.GetCount() > 0) {

          if (functioned)
            vc.Write("/*#, delegate#*//*@*/");
          else
            vc.Write("/*#override#*/").NewLine();

          vc.Write("protected boolean processException");
          if (functioned) {
            vc.Write("/*@*/");
            vc.NewContextVariable();
          }
          vc.Write("(MIRORELException " + vc.CreateVariable("exr") + ", MIRORELIntContext ");
          vc.WriteContext().Write(") throws MIRORELException {").NewLine().Indent();
          vc.Write("boolean ").Write(vc.CreateVariable("caughtEx")).Write(" = false").EndStatement();

          // The handler code is placed between two marker lines written around it.
          vc.Write("/*##if !OFFICE365#*/").NewLine();
          for (int i = 0; i < this.errorHandlers.GetCount(); i++) {
            CatchElement eh = (CatchElement)this.errorHandlers.GetAt(i);
            eh.Compile(vc);
          }
          vc.Write("/*##endif#*/").NewLine();

          vc.Write("if(!").Write(vc.GetVariableName("caughtEx")).Write(") throw ").Write(vc.GetVariableName("exr")).EndStatement();
          vc.Write("return true").EndStatement();
          vc.Outdent().Write("}").NewLine().NewLine();

          // Both names are released after use so that later generated members can reuse them.
          vc.ReleaseVariable("caughtEx");
          vc.ReleaseVariable("exr");

          if (functioned)
            vc.PopContext();

        }
        else {
          // Without handlers, the functioned form writes a null placeholder to keep the argument
          // count fixed.
          if (functioned)
            vc.Write("/*#, null#*/");
        }
      }

    }

    /// <summary>
    /// Serializes this script to Java or C# code.
    /// </summary>
    /// <param name="vc"></param>
    /// <param name="functioned"></param>
    public void GenerateExecFinally(DefaultCodeBuilder vc, bool functioned) {

      ScriptElement theRootScript = this.GetRootScript();
      if (theRootScript != null)
        theRootScript.GenerateExecFinally(vc, functioned);
      else {
        // Only a finally element produces this member, and its content comes from the element's
        // EmitTo.
        if (finallyElement != null) {

          if (functioned)
            vc.Write("/*#, delegate#*//*@*/");
          else
            vc.Write("/*#override#*/").NewLine();

          vc.Write("protected void execFinally");
          if (functioned) {
            vc.Write("/*@*/");
            vc.NewContextVariable();
          }
          vc.Write("(MIRORELIntContext ");
          vc.WriteContext().Write(") throws MIRORELException {").NewLine().Indent();

          finallyElement.EmitTo(vc);

          vc.Outdent().Write("}").NewLine().NewLine();

          if (functioned)
            vc.PopContext();

        }
        else {
          // Without a finally element, the functioned form writes a null placeholder.
          if (functioned)
            vc.Write("/*#, null#*/");
        }
      }


    }

    /// <summary>
    /// Serializes the mirorel:info.
    /// </summary>
    /// <param name="vc"></param>
    /// <param name="exs"></param>
    private void GenerateInfo(DefaultCodeBuilder vc, string exs) {

      // Reached from GenerateDefault only after GetRootScript returned null, so this is the
      // script's own info. Calling GetInfo also refreshes the method list that setMethods writes
      // out.
      if (GetInfo() != null) {
        string une = vc.DeclareVariable("MIRORELInfoImpl", info.GetOperationName());
        vc.EndStatement();
        vc.Write(une).Write(".setDefaultValidate(true)").EndStatement();
        // The whole info is written as a quoted XML string and rebuilt from it when the generated
        // code runs.
        vc.Write(une).Write(".deserializeFromString(").WriteQuoted(this.info.BuildMirorelInfoXml()).Write(")").EndStatement();
        vc.Write(une).Write(".setMethods(").WriteQuoted(this.info.GetMethods()).Write(")").EndStatement();
        vc.WriteFormat("{0}.setInfo({1})", exs, une).EndStatement();
      }
    }

    /// <summary>
    /// Serializes mirorel:cache.
    /// </summary>
    /// <param name="vc"></param>
    /// <param name="exs"></param>
    private void GenerateCache(DefaultCodeBuilder vc, string exs) {

      // The cache writes its own construction code, and the result is attached to the declared
      // variable.
      if (cache != null)
        vc.WriteFormat("{0}.setCache({1})", exs, cache.Serialize(vc)).EndStatement();
    }

    /// <summary>
    /// Serializes mirorel:restrict
    /// </summary>
    /// <param name="vc"></param>
    /// <param name="exs"></param>
    private void GenerateRestrictions(DefaultCodeBuilder vc, string exs) {
      // Every stored restriction is added in order, each with its own generated initialization
      // code.
      ListEnumerator enum_ = this.restrictions.CreateReader();
      while (enum_.HasMore()) {
        RestrictKeyword ee = (RestrictKeyword)enum_.NextItem();

        vc.WriteFormat("{0}.addAllowDirective({1})", exs, ee.GenerateInitCode(vc)).EndStatement();
      }
    }

    /// <summary>
    /// Set the working directory of the script.
    /// </summary>
    /// <param name="sname"></param>
    public void SetWorkingDirectory(string sname) {
      this.workingDirectory = sname;
    }

    /// <summary>
    /// Returns the file name of the script.
    /// </summary>
    /// <returns></returns>
    public string GetScriptPath() {
      string name = this.fileName;
      return name;
    }

    /// <summary>
    /// Sets the file name of the script.
    /// </summary>
    /// <param name="sname"></param>
    public void SetScriptPath(string sname) {
      // The new path is passed to the cache and to each stored restriction. Restrictions added
      // after this call do not receive it.
      this.fileName = sname;
      int i;
      if (this.cache != null)
        this.cache.SetSourcePath(sname);

      if (this.restrictions != null) {
        for (i = 0; i < this.restrictions.GetCount(); ++i) {
          RestrictKeyword ree = (RestrictKeyword)this.restrictions.PeekAt(i);
          ree.SetBasePath(sname);
        }
      }
    }
#endregion Public and internal mthods
  }
}

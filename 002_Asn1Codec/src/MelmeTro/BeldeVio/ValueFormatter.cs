/*
 * Evaluates one formatter in a script: an optional named function with parameter expressions,
 * applied to an attribute value, a whole item or a feed. setChildFunctions turns the parameters
 * into strings at the start of each evaluation, so they reflect the current state of w. Evaluate
 * picks its path by token type: 2 references an attribute as an item or a value list, 3 uses the
 * whole item, and 4 runs a feed. ValueOf applies a reflection function to one string, and
 * ExecuteStatic calls a static method through w. Failures are rethrown as MirorelFormatException
 * with the formatter name, the evaluated parameters and the expression text.
 */
using System;
namespace MelmeTro.BeldeVio
{
  sealed class ValueFormatter
  {    
    /// <summary>
    /// These default formatters are used when no function name is given, and all instances share
    /// them.
    /// </summary>
    private readonly static IFormatter objFormatter = new ObjectFormatter();
    private readonly static IValueFormatter reflectionFormatter = new ReflectionFormatter();
    private readonly static IFeedFormatter feedFormatter = new FeedFormatter();

    /// <summary>
    /// Refilled by setChildFunctions on each call; stays null when there are no parameters.
    /// </summary>
    string[] childValues;
    string funcString;
    ScriptPosition source;
    string expression;
    StringCollection children;

    public ValueFormatter(ScriptPosition source, string text)
    {
      expression = "";
      this.source = source;
      expression = text;
    }

    public ValueFormatter(string funcName, StringCollection parameters, string text, ScriptPosition source)
    {
      expression = "";
      // A formatter built with this constructor needs a non-empty function name.
      if (!(funcName != null && funcName.Length > 0))
        throw new MirorelFormatException("mirorel:format", "Malformed formatter, null formatter.", source);
      this.source = source;
      funcString = funcName;
      children = parameters;
      expression = text;
    }

    private void setChildFunctions(MirorelRefObj w)
    {
      if(children == null) return;
      else
      {
        childValues = new string[children.size()];
        for(int i=0;i<children.size();i++)
        {
          // Each parameter is evaluated in order against w at call time.
          childValues[i] = ((Parameter)children.get(i)).GetAsString(w);
        }
      }
    }

    /// <summary>
    /// Evaluate the formatter and return the result.
    /// </summary>
    /// <param name="w">
    /// MIROREL object with access to the functions used during the evaluation.
    /// </param>
    /// <param name="attribs">
    /// Attributes which should be used during the evaluation.
    /// </param>
    /// <param name="noContent">
    /// Indicates that the attributes are used as they are instead of a new instance
    /// when the whole item is referenced.
    /// </param>
    /// <param name="vName">
    /// Name of the variable being formatted.
    /// </param>
    /// <param name="tType">
    /// The type of token being evaluated.
    /// </param>
    /// <returns>
    /// The string resulting from the evaluation of the formatter.
    /// </returns>
    public string Evaluate(MirorelRefObj w, Item attribs, Boolean noContent, string vName, int tType)
    {
      string ret;
      try
      {
        string result = "";
        setChildFunctions(w);
        if (tType == 2)
        {
          VariableInfo vf = MirorelUtil.ParseVariable(vName) as VariableInfo;
          if (vf != null)
          {
            if (vf.IsItem)
            {
                #region GET ROW VALUES
                // A named function is looked up on w; otherwise the shared object formatter is
                // used.
                IFormatter fun = (funcString == null) ? objFormatter : (IFormatter) w.GetFunction(funcString);
                Item q = null;

                // With noContent, a whole-item reference (name "*" and prefix null or "*") uses
                // attribs itself; any other name gets a new instance scoped to vName.
                if (noContent && (vf.Prefix == null || string.Equals(vf.Prefix, "*")) && string.Equals(vf.Name, "*"))
                  q = attribs;
                else
                  q = attribs.getNewInstance(vName, noContent);

                result = fun.Format(new ItemReference(q), childValues);
                #endregion
            }
            else
            {
                #region GET TABLE VALUES
                IValueFormatter fun = (funcString == null) ? reflectionFormatter : (IValueFormatter) w.GetReflectionFunction(funcString);

                // Example: prefix "user" and name "id" give "user:id".
                string n2 = (vf.Prefix == null) ? vf.Name : vf.Prefix + ":" + vf.Name;

                StringCollection n = attribs.getValues(n2, noContent);
                string[] strs = null;
                if (!vf.IsArray)
                {
                   // Missing values still produce one null entry, so the formatter is called once.
                   if (n == null)
                   {
                       strs = new string[1];
                       strs[0] = null;
                   }
                   else
                   {
                       strs = new string[n.size()];
                       for (int i = 0; i < n.size(); i++)
                       {
                           strs[i] = (string) n.get(i);
                       }
                   }
                }
                else
                {
                   // Index is 1-based. An index past the end yields a single null, and index 2
                   // reads element 1.
                   if (n == null || n.size() < vf.Index)
                   {
                      strs = new string[1];
                      strs[0] = null;
                   }
                   else
                   {
                      strs = new string[1];
                      if (vf.Index == -1)
                      {
                          if (vf.Suffix != null)
                              throw new MirorelFormatException("mirorel:format", "Invalid array suffix " + vf.Suffix, source);
                          // Index -1 yields the count of values as a string, for example "3"; a
                          // suffix is not allowed in that case.
                          strs[0] = "" + n.size();
                      }
                      else
                      { strs[0] = (string) n.get(vf.Index - 1); }
                   }
                }
                result = fun.Format(strs, childValues);
                #endregion
            }
          }
          else
          {
            throw new MirorelFormatException("mirorel:format", "Attempt to reference the value of an attribute using an invalid name " + vName, source);
          }
        }
        else if (tType == 3)
        {
          IFormatter fun = (funcString == null) ? objFormatter : (IFormatter) w.GetFunction(funcString);
          result = fun.Format(new ItemReference(attribs), childValues);
        }
        else if (tType == 4)
        {
          IFeedFormatter fun = (funcString == null) ? feedFormatter : (IFeedFormatter) w.GetFeedFunction(funcString);
          // The value of the vName attribute is the key used to look up the list of feed items in
          // w.feeds.
          StringCollection colls = (StringCollection) w.feeds.get(attribs.getScriptAttribute(vName));
          if (!(colls != null && colls.size() != 0))
            throw new MirorelFormatException("mirorel:format", "No feed url found in :" + vName, source);

          // Example: with three items, the result is Begin(item 0) + Next(item 1) + Next(item 2) +
          // End().
          result = fun.Begin(new ItemReference((Item) colls.get(0)), childValues);
          for (int count = 1; count < colls.size(); count++)
          {
            result = result + fun.Next(new ItemReference((Item) colls.get(count)));
          }
          result = result + fun.End();
        }
        // Token types other than 2, 3 and 4 return "".
        ret = result;
      }
      catch (Exception ex) 
      {
        bool closed = false;
        // Example: vName "x", function "f" and one parameter that evaluates to "a" give [ x |
        // f("a") ]. Without a function, the bracket closes before the parameters.
        string error = "[ " + vName;
        if (funcString == null)
        {
          error = error + " ]";
          closed = true;
        }
        else
          error = error + " | " + funcString;
        string parameters = "";
        if (children != null)
        {
          parameters = parameters + "(";
          for (int i = 0; i < children.size(); i++)
          {
            if (i == 0)
              parameters = parameters + "\"";
            else
              parameters = parameters + ", \"";
            // A parameter that fails again is shown inline, so the error message can still be
            // built.
            try { parameters = parameters + ((Parameter) children.get(i)).GetAsString(w); }
            catch (Exception) { parameters = parameters + " FAILED -> " + ((Parameter) children.get(i)).ToString() + " <- FAILED "; }
            parameters = parameters + "\"";
          }
          parameters = parameters + ")";
        }
        error = error + parameters;
        if (!closed)
          error = error + " ]";
        throw new MirorelFormatException("mirorel:format", "Formatter " + error + " failed in the evaluation of " + expression.Trim() + ". The error was:\n" + Errors.GetMessage(ex), source);
      }
      return ret;
    }

    /// <summary>
    /// Evaluates the formatter against a single value.
    /// </summary>
    /// <param name="w">
    /// MirorelRefObj containing MIROREL objects for formatters requiring them.
    /// </param>
    /// <param name="curValue"></param>
    /// <returns>
    /// String value resulting from the evaluation.
    /// </returns>
    public string ValueOf(MirorelRefObj w, string curValue)
    {
      string result;
      try
      {   
        setChildFunctions(w);
        // No default formatter is used here; the named reflection function is always looked up.
        IValueFormatter vf = (IValueFormatter) w.GetReflectionFunction(funcString);
            
        string[] nstrs = new string[1];
        nstrs[0] = curValue;
            
        result = vf.Format(nstrs, childValues);
      }
      catch(Exception ex)
      {
        // The placeholder name only shapes the error message; the field stays as it was.
        string shownFunc = (funcString==null) ? "[] - ValueOf" : funcString;
        string params1 = "";
        if (children != null)
        {
          for (int i = 0; i < children.size(); i++)
          {
            try{
              params1 +=  "\n";
              params1 += ((Parameter)children.get(i)).GetAsString(w);
            }
            catch(Exception)
            {
              params1 += "Unable to evaluate: " + ((Parameter) children.get(i)).ToString();
            }
          }
        }
        throw new MirorelFormatException("mirorel:format", "Formatter " + shownFunc + " failed in the evaluation of " + expression.Trim() + ". The error was:\n" + Errors.GetMessage(ex) + "\nValue: " + curValue + "\nParameters: " + params1, source);
      }
      return result;
    }

    /// <summary>
    /// Execute a static function of a formatter.
    /// </summary>
    /// <param name="w">
    /// Object reference with access to sandboxes for variable retrieval.
    /// </param>
    /// <param name="className">
    /// The class containing the method to be executed.
    /// </param>
    /// <param name="evalMethod">
    /// Method to be executed during the evaluation of the result.
    /// </param>
    /// <returns>
    /// String value resulting from eval of the static function.
    /// </returns>
    public string ExecuteStatic(MirorelRefObj w, string className, string evalMethod)
    {
      string result;
      try
      {             
        setChildFunctions(w);
        // A given name is doubled, so "Foo" becomes "Foo.Foo". A null name uses the built-in
        // functions class.
        if(className != null)
          className = className+"."+className;
        else
          className = "MelmeTro.BeldeVio.MIRORELFunctions";

        object resultObj = w.CallStatic(className, evalMethod, childValues);   
        // A null result stays null; any other result is returned as its ToString text.
        result = (resultObj == null)? null : resultObj.ToString();
      }
      catch(Exception ex)
      {
        // If the failure comes after the name was expanded, the message shows the expanded class
        // name.
        string params1 = "[ " + className + "." + evalMethod;
        string parameters = "";
        if (children != null)
        {
          parameters = parameters + "(";
          for (int i = 0; i < children.size(); i++)
          {
            if (i == 0)
              parameters = parameters + "\"";
            else
              parameters = parameters + ", \"";
            try{ parameters = parameters + ((Parameter)children.get(i)).GetAsString(w); }
            catch(Exception)
            {
              parameters = parameters + " FAILED -> " + ((Parameter)children.get(i)).ToString() + " <- FAILED "; 
            }
            parameters = parameters + "\"";
          }
          parameters = parameters + ")";
        }
        params1 = params1 + parameters;
        params1 = params1 + " ]";
        throw new MirorelFormatException("mirorel:format", "Static function " + params1 + " failed in the evaluation of " + expression.Trim() + ". The error was:\n" + Errors.GetMessage(ex), source);
      }
      return result;
    }
  }
}

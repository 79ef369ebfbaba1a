/*
 * Compiles a template string into a list of tokens, which are literal strings and nkp formatters,
 * and then evaluates that list against an nnH context. The public f(string) parses the input one
 * character at a time as a state machine. Text outside brackets is gathered as literal. An
 * unescaped '[' opens a formatter. Its item, attribute and arguments are each passed to a new nkH
 * built from the gathered substring, so nested templates compile recursively. The constructor runs
 * f(string) and then, unless isInternalFormatter is true, the private f() that checks the end
 * state and passes the last gathered text to tokens.l. After that, v, Q and L read tokens, and K
 * reports whether a formatter was opened.
 */
namespace kwo170n {
    #region Using directives
    using Rnj;
    using System;
    #endregion
    
    
    /// <summary>
    /// Class <c>nkH</c> parses a string that mixes literal text with bracketed formatter expressions
    /// and evaluates the formatters against a runtime context.
    /// <para>
    /// The input is parsed one character at a time so that quoted and escaped arguments are handled.
    /// </para>
    /// </summary>
    internal sealed class nkH {
        /// <summary> State after an item name and ".", reading the attribute name </summary>
        private const int StateAttribute = 3;
        
        /// <summary> State after a quoted argument was closed </summary>
        private const int StateAfterQuote = 4;
        
        /// <summary> State after a backslash in literal text </summary>
        private const int StateEscape = 2;
        
        /// <summary> State after an item, reading formatter names </summary>
        private const int StateFormatters = 7;
        
        /// <summary> State after "[", reading the item name </summary>
        private const int StateItem = 8;
        
        /// <summary> State reading formatter arguments </summary>
        private const int StateArguments = 5;

        /// <summary> State inside a double-quoted argument </summary>
        private const int StateDoubleQuote = 9;

        /// <summary> State inside a single-quoted argument </summary>
        private const int StateSingleQuote = 6;
        
        /// <summary> State reading literal text </summary>
        private const int StateText = 1;

        /// <summary> State after a backslash inside a quoted argument </summary>
        private const int StateQuoteEscape = 10;

        /// <summary>The formatter currently being parsed.</summary>
        private nkp formatter;

        /// <summary>The name of the formatter function currently being parsed.</summary>
        private System.String functionName;

        /// <summary>The arguments of the formatter function currently being parsed.</summary>
        private p arguments;

        /// <summary>The compiled literals and formatters.</summary>
        private p tokens;
        
        /// <summary>The depth of nested brackets inside an item.</summary>
        private int nesting;

        /// <summary>The host passed to nested evaluators and errors.</summary>
        private vj host;
        
        /// <summary>The state to return to after an escape.</summary>
        private int resumeState;

        /// <summary>The current parser state.</summary>
        private int state;

        /// <summary>
        /// Created in the constructor and read by every method below; ToString returns data.e, K()
        /// returns data.gbg, and parsing works on data.u.
        /// </summary>
        private Rnj.K data;
        
        /// <summary>Initializes the query engine.</summary>
        /// <param name="originator">The command string to be formatted.</param>
        /// <param name="host">The host passed to nested evaluators and errors.</param>
        public nkH(System.String originator, vj host):this(originator, host, false)
        {
        }
        
        /// <summary>Compiles an instance of the query processor</summary>
        /// <param name="originator">The command to be evaluated.</param>
        /// <param name="host">The host passed to nested evaluators and errors.</param>
        /// <param name="isInternalFormatter">When true, the final compile step is skipped.</param>
        public nkH(System.String originator, vj host, bool isInternalFormatter)
        {
            // Every member of data is set before f(originator) runs, because each parse branch
            // reads or calls data.u.
            data = new Rnj.K();
            data.e = "";
            formatter = null;
            functionName = "";
            arguments = new p();
            data.j = "";
            nesting = 0;
            resumeState = nkH.StateText;
            state = nkH.StateText;
            data.u = null;
            tokens = new p();
            data.gbg = false;
            this.host = host;
            data.j = "";
            // Replaces the null assigned a few lines up; f(originator) calls data.u on its first
            // character, so this must come first.
            data.u = new EF(originator.Length + 32);
            // Every nested nkH built during this call passes false for isInternalFormatter, so
            // each nested fragment is also checked by the final step on its own text.
            f(originator);
            // With isInternalFormatter true, the end-state check is skipped, the gathered text is
            // not passed to tokens, and data.u keeps its value.
            if (!isInternalFormatter)
            {
                // an outer formatter compiles the parsed input into string literals and formatters.
                f();
            }
        }
        
        /// <summary>This performs the actual parsing task.</summary>
        /// <param name="originator">the command to be evaluated</param>
        public void f(System.String originator)
        {
            // data.e is updated before the early return, so ToString and the error messages
            // include this input even when the loop below is skipped.
            data.e = Rnj.TwoPartConcatProxy.B<System.String, System.String>(data.e, originator, 'û', 235);
            // When aR.h gives 0 for the input, nothing is parsed and the state is left unchanged.
            if (Rnj.aR.h<System.String>(originator, 'Σ', 'φ') == 0)
                return ;
            for (int i = 0; i < originator.Length;i++)
            {
                // Each character is dispatched on its value first and on the current state second;
                // any character without a case of its own goes to AppendLiteral.
                char ch = Rnj.RBg.m<System.String>(originator, i, 'ε', 'ι');
                switch (ch)
                {
                    case '|' :
                        // Inside an item, '|' ends the item and starts the formatter list. At
                        // nesting above 0 it is kept, so the whole bracketed text reaches the
                        // nested nkH.
                        if (state == nkH.StateAttribute || state == nkH.StateItem)
                        {
                            if (nesting == 0)
                            {
                                if (data.u.x == 0)
                                {
                                    // A '|' directly after '[' or after "item." has no item or
                                    // attribute to format.
                                    throw new uQ("mirorel:format", "Invalid formatter, attribute name must be specified.", this.host);
                                }

                                // The gathered text becomes formatter.Y as its own nkH. After a
                                // '.', it is the attribute part, since the item part was already
                                // stored in formatter.v.
                                formatter.Y = new nkH(Rnj.SE.V<System.String>(Rnj.nXk.Y<System.Object>(data.u, 120, '5'), 388, 436), host, false);
                                data.u.j(0);
                                state = nkH.StateFormatters;
                            }
                            else
                            {
                                AppendLiteral(ch);
                            }
                        }
                        else if (state == nkH.StateFormatters)
                        {
                            // A second '|' ends a formatter name that had no parentheses; a name
                            // for which aR.h gives 0, as in "||", registers nothing.
                            System.Object name = Rnj.SE.V<System.String>(Rnj.nXk.Y<System.Object>(data.u, 514, 'ɏ'), 951, 903);
                            if (Rnj.aR.h<System.String>((System.String) name, '˪', 'ʏ') > 0)
                            {
                                // arguments is still the list begun at the previous reset, so a
                                // bare name gets no arguments unless a call left some behind.
                                formatter.k.l(new nkL((System.String) name, arguments, originator, this.host));
                            }
                            
                            // A new list is created rather than reused, because the nkL just built
                            // was given the old one.
                            arguments = new p();
                            data.u.j(0);
                            state = nkH.StateFormatters;
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        break;

                    case 'n' :
                        // Only an escape begun in literal text turns n, r and t into control
                        // characters; inside quotes, AppendLiteral keeps the backslash and the
                        // letter.
                        if (state == nkH.StateEscape)
                        {
                            data.u.l('\n');
                            state = resumeState;
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        break;

                    case 'r' :
                        if (state == nkH.StateEscape)
                        {
                            data.u.l('\r');
                            state = resumeState;
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        break;

                    case 't' :
                        if (state == nkH.StateEscape)
                        {
                            data.u.l('\t');
                            state = resumeState;
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        break;
                    
                    case '[' :
                        // An unescaped '[' in text marks the template as dynamic, which changes
                        // what v, L and K return, and closes the current literal run.
                        if (state == nkH.StateText)
                        {
                            data.gbg = true;
                            // The literal gathered before the bracket is passed to tokens only
                            // when data.u.x is above 0, so "[x]" starts its token list with the
                            // formatter.
                            if (data.u.x > 0)
                            {
                                tokens.l(Rnj.nXk.Y<System.Object>(data.u, 1018, 'η'));
                            }
                            
                            formatter = new nkp();
                            data.u.j(0);
                            state = nkH.StateItem;
                        }
                        else if (state == nkH.StateEscape && resumeState == nkH.StateText)
                        {
                            data.u.l('[');
                            state = resumeState;
                        }
                        else if (state == nkH.StateAttribute || state == nkH.StateItem)
                        {
                            data.u.l('[');
                            nesting++;
                        }
                        else if (state == nkH.StateFormatters)
                        {
                            // After '|', a '[' may not start a formatter name.
                            throw new uQ("mirorel:format", Rnj.TwoPartConcatProxy.B<System.String, System.String>("Malformed formatter, formatter name must be specified. Evaluating ", data.e, 'ķ', 295), this.host);
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        
                        break;
                    
                    case ']' :
                        // ']' in the formatter list ends the last name, if any, passes the
                        // finished formatter to tokens and returns to text. So "[x|f|g]" registers
                        // f on '|' and g on ']'.
                        if (state == nkH.StateFormatters)
                        {
                            System.Object name = Rnj.SE.V<System.String>(Rnj.nXk.Y<System.Object>(data.u, 574, 'ɳ'), 599, 615);
                            if (Rnj.aR.h<System.String>((System.String) name, 'ǳ', 'Ɩ') > 0)
                            {
                                formatter.k.l(new nkL((System.String) name, arguments, originator, this.host));
                            }
                            
                            tokens.l(formatter);
                            formatter = new nkp();
                            arguments = new p();
                            data.u.j(0);
                            state = nkH.StateText;
                        }
                        else if (state == nkH.StateAttribute || state == nkH.StateItem)
                        {
                            // At nesting 0, ']' closes a formatter that has no '|' list, such as
                            // "[x]" or "[x.y]". Above 0, it closes an inner bracket.
                            if (nesting == 0)
                            {
                                if (data.u.x == 0)
                                {
                                    throw new uQ("mirorel:format", "Invalid formatter, attribute name must be specified.", this.host);
                                }

                                formatter.Y = new nkH(Rnj.SE.V<System.String>(Rnj.nXk.Y<System.Object>(data.u, 948, 'Ϲ'), 511, 463), host, false);
                                // Uses nkL's two-argument constructor, unlike the named formatters
                                // added elsewhere.
                                formatter.k.l(new nkL(this.host, originator));
                                tokens.l(formatter);
                                // A fresh nkp replaces the one just passed to tokens, so later
                                // characters cannot change it.
                                formatter = new nkp();
                                data.u.j(0);
                                state = nkH.StateText;
                            }
                            else
                            {
                                // The matching ']' is kept in the gathered text along with its
                                // '[', so the nested nkH receives balanced brackets.
                                nesting--;
                                data.u.l(']');
                            }
                        }
                        else if (state == nkH.StateEscape && resumeState == nkH.StateText)
                        {
                            data.u.l(']');
                            state = resumeState;
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        
                        break;
                    
                    case '\\' :
                        // Outside text and quotes, a backslash takes no escape role and goes to
                        // AppendLiteral as itself.
                        if (state == nkH.StateText)
                        {
                            resumeState = state;
                            state = nkH.StateEscape;
                        }
                        else if (state == nkH.StateSingleQuote || state == nkH.StateDoubleQuote)
                        {
                            // resumeState records which quote was open, so the escaped character
                            // returns to that quote.
                            resumeState = state;
                            state = nkH.StateQuoteEscape;
                        }
                        else if (state == nkH.StateEscape)
                        {
                            // A doubled backslash in text yields a single backslash.
                            state = resumeState;
                            data.u.l('\\');
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        
                        break;
                    
                    case '(' :
                        // A '(' after '|' turns the gathered text into the function name and
                        // starts reading arguments.
                        if (state == nkH.StateFormatters)
                        {
                            functionName = Rnj.SE.V<System.String>(Rnj.nXk.Y<System.Object>(data.u, 1023, 'β'), 601, 617);
                            data.u.j(0);
                            state = nkH.StateArguments;
                        }
                        else if ((state == nkH.StateAttribute || state == nkH.StateItem) && nesting == 0)
                        {
                            if (data.u.x == 0)
                            {
                                // The gathered text must not be empty, so "[(a)]" is rejected.
                                throw new uQ("mirorel:format", "Invalid formatter, class and function name must be specified.", this.host);
                            }

                            System.Object item = Rnj.SE.V<System.String>(Rnj.nXk.Y<System.Object>(data.u, 807, 'ͪ'), 986, 1002);
                            formatter.Q = 1;
                            formatter.Y = new nkH((System.String) item, host, false);
                            data.u.j(0);
                            functionName = "FUNC";
                            state = nkH.StateArguments;
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        
                        break;
                    
                    case '.' :
                        // Only the first '.' of an item at nesting 0 splits it. In StateAttribute
                        // a second '.' is kept, so "[a.b.c]" gives the item "a" and the attribute
                        // "b.c".
                        if (state == nkH.StateItem)
                        {
                            if (nesting == 0)
                            {
                                if (data.u.x == 0)
                                {
                                    throw new uQ("mirorel:format", "Invalid formatter, the item name is empty.", this.host);
                                }

                                // formatter.v is set only here, just before the state leaves
                                // StateItem, so this guards against a second item part.
                                if (formatter.v != null)
                                {
                                    throw new uQ("mirorel:format", "Invalid formatter", this.host);
                                }

                                // The item part is stored in formatter.v; the attribute that
                                // follows goes into formatter.Y at the next '|', ']' or '('.
                                formatter.v = new nkH(Rnj.SE.V<System.String>(Rnj.nXk.Y<System.Object>(data.u, 83, '\u001e'), 770, 818), host, false);
                                data.u.j(0);
                                state = nkH.StateAttribute;
                            }
                            else
                            {
                                AppendLiteral(ch);
                            }
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        break;
                    
                    case ',' :
                        // An unquoted argument is ended by ','. Unlike ')', this branch has no
                        // aR.h check, so an empty argument before ',' still becomes an nkH.
                        if (state == nkH.StateArguments)
                        {
                            arguments.l(new nkH(Rnj.SE.V<System.String>(Rnj.nXk.Y<System.Object>(data.u, 117, '8'), 570, 522), host, false));
                            data.u.j(0);
                            state = nkH.StateArguments;
                        }
                        else if (state == nkH.StateAfterQuote)
                        {
                            // Text between a closing quote and ',' is tested with aR.h; any
                            // non-zero result rejects the argument list.
                            System.Object trailing = Rnj.SE.V<System.String>(Rnj.nXk.Y<System.Object>(data.u, 828, 'ͱ'), 867, 851);
                            if (Rnj.aR.h<System.String>((System.String) trailing, '̈', 'ͭ') > 0)
                            {
                                throw new uQ("mirorel:format", Rnj.TwoPartConcatProxy.B<System.String, System.String>("Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating ", data.e, 'Ċ', 282), this.host);
                            }
                            
                            // The quoted argument was already added at its closing quote, so here
                            // only the buffer is reset.
                            data.u.j(0);
                            state = nkH.StateArguments;
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        break;
                    
                    case ')' :
                        if (state == nkH.StateArguments)
                        {
                            // The last unquoted argument is added only when aR.h gives a non-zero
                            // result, so "f()" and "f(a,)" add none at the ')'.
                            System.Object argument = Rnj.SE.V<System.String>(Rnj.nXk.Y<System.Object>(data.u, 809, 'ͤ'), 669, 685);
                            if (Rnj.aR.h<System.String>(Rnj.SE.V<System.String>((System.String) argument, 788, 804), 'ˊ', 'ʯ') > 0)
                            {
                                arguments.l(new nkH((System.String) argument, host, false));
                            }
                            
                            // The formatter receives the full list of this call, then the list and
                            // function name are reset for the next formatter.
                            formatter.k.l(new nkL(functionName, arguments, originator, this.host));
                            functionName = "";
                            arguments = new p();
                            data.u.j(0);
                            state = nkH.StateFormatters;
                        }
                        else if (state == nkH.StateAfterQuote)
                        {
                            // Here the nkL is registered before the trailing text is checked, but
                            // a failed check still throws out of the constructor.
                            formatter.k.l(new nkL(functionName, arguments, originator, this.host));
                            functionName = "";
                            arguments = new p();
                            System.Object trailing = Rnj.SE.V<System.String>(Rnj.nXk.Y<System.Object>(data.u, 902, 'ϋ'), 626, 578);
                            if (Rnj.aR.h<System.String>((System.String) trailing, 'Ġ', 'Ņ') > 0)
                            {
                                throw new uQ("mirorel:format", Rnj.TwoPartConcatProxy.B<System.String, System.String>("Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating ", data.e, 'ş', 335), this.host);
                            }
                            
                            data.u.j(0);
                            state = nkH.StateFormatters;
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        break;
                    
                    case '\'' :
                        // A quote opens only at the start of an argument; in "f(a'b)" the quote is
                        // kept as part of the unquoted argument.
                        if (state == nkH.StateArguments)
                        {
                            data.u.j(0);
                            state = nkH.StateSingleQuote;
                        }
                        else if (state == nkH.StateQuoteEscape)
                        {
                            // Inside quotes, a backslash before either quote character yields that
                            // quote, so 'it\'s' keeps its apostrophe.
                            data.u.l('\'');
                            state = resumeState;
                        }
                        else if (state == nkH.StateSingleQuote)
                        {
                            // A quoted argument is taken from data.u without the SE.V step used
                            // for unquoted arguments, and it is added even when nothing was
                            // quoted.
                            arguments.l(new nkH(Rnj.nXk.Y<System.Object>(data.u, 83, '\u001e'), host, false));
                            data.u.j(0);
                            // StateAfterQuote only accepts what is checked by the ',' and ')'
                            // branches; any other character is gathered and then tested there.
                            state = nkH.StateAfterQuote;
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        break;
                    
                    case '"' :
                        if (state == nkH.StateArguments)
                        {
                            data.u.j(0);
                            state = nkH.StateDoubleQuote;
                        }
                        else if (state == nkH.StateQuoteEscape)
                        {
                            data.u.l('"');
                            state = resumeState;
                        }
                        else if (state == nkH.StateDoubleQuote)
                        {
                            // Inside double quotes, a single quote went to AppendLiteral, so
                            // "it's" needs no escape.
                            arguments.l(new nkH(Rnj.nXk.Y<System.Object>(data.u, 431, 'Ǣ'), host, false));
                            data.u.j(0);
                            state = nkH.StateAfterQuote;
                        }
                        else
                        {
                            AppendLiteral(ch);
                        }
                        break;
                    default:
                        // Characters with no case of their own, and special characters in states
                        // that give them no role, are handled here.
                        AppendLiteral(ch);
                        break;
                }
            }
        }

        /// <summary>Appends a character that has no special meaning in the current state.</summary>
        /// <param name="ch">The character to append.</param>
        private void AppendLiteral(char ch)
        {
            // An escape sequence the switch does not handle keeps its backslash. For example, "\x"
            // in text gathers both characters and "\n" inside quotes stays two characters.
            if (state == nkH.StateEscape || state == nkH.StateQuoteEscape)
            {
                data.u.l("\\" + ch);
                state = resumeState;
            }
            else
            {
                data.u.l(ch);
            }
        }
        
        /// <summary>Execute any compiled functions depending on the context.</summary>
        /// <param name="context">The context in which the command should be evaluated.</param>
        /// <returns>Returns the string result from the first formatter on.</returns>
        public System.String Q(nnH context)
        {
            // Returns "" when no formatter was opened, even if the input had literal text.
            if (!data.gbg)
                return "";
            
            System.String result = "";
            bool evaluated = false;
            
            // Literal tokens are skipped until the first formatter has been evaluated. Later
            // literals, between or after formatters, are kept, so Q and L split the same token
            // list at its first nkp.
            for (int i = 0; i < tokens.R(); i++)
            {
                System.Object token = tokens.e(i);
                if (token is System.String)
                {
                    if (evaluated)
                        result = Rnj.ConcatProxy.K<System.Object, System.Object>(result, token, 'Ĥ', 'ś');
                }
                else
                {
                    // Every formatter, including the first, is evaluated through nkp.T with this
                    // instance's host.
                    result = Rnj.TwoPartConcatProxy.B<System.String, System.String>(result, ((nkp) token).T(context, host), 'Ǧ', 502);
                    evaluated = true;
                }
            }
            
            return result;
        }

        /// <summary>Returns the literal text before the first formatter.</summary>
        /// <returns>The literal prefix, or the whole literal when there are no formatters.</returns>
        public System.String L()
        {
            // Without formatters, the literal set by the final compile step is returned and tokens
            // is not read.
            if (data.gbg == false)
                return data.j;
            System.String prefix = "";
            int i = 0;
            
            // Stops at the first nkp. For a list whose first token is a formatter, the result
            // stays "".
            while (i < tokens.R())
            {
                System.Object token = tokens.e(i);
                if (token is System.String)
                    prefix = Rnj.ConcatProxy.K<System.Object, System.Object>(prefix, token, 'ŕ', 'Ī');
                else
                    break;
                i = i + 1;
            }
            
            return prefix;
        }
        
        /// <summary>Execute any compiled functions depending on the context.</summary>
        /// <param name="context">The context in which the command should be evaluated.</param>
        /// <returns>Returns the string result of evaluating the command.</returns>
        public System.String v(nnH context)
        {
            System.String result = "";
            
            // A null context is accepted only for static templates; with any formatter present it
            // fails before tokens is read.
            if (context == null && data.gbg)
            {
                throw new uQ("mirorel:format", "Strings with formatters can only be evaluated at runtime.", this.host);
            }
            // A static template returns data.j, so its context is never used.
            if (data.gbg == false)
                return data.j;
            
            int i = 0;
            while (i < tokens.R())
            {
                System.Object token = tokens.e(i);
                if (token is System.String)
                {
                    result = Rnj.ConcatProxy.K<System.Object, System.Object>(result, token, 'ɭ', 'Ȓ');
                }
                else
                {
                    System.String value = ((nkp) token).T(context, host);
                    // A list with exactly one token that is a formatter, as from "[x]", returns
                    // the formatter's value directly, including null.
                    if (tokens.R() == 1)
                    {
                        result = value;
                    }
                    else if (value != null)
                    {
                        result = Rnj.TwoPartConcatProxy.B<System.String, System.String>(result, value, 'ƚ', 394);
                    }
                }
                i = i + 1;
            }
            
            return result;
        }

        /// <summary>Perform the final compile step, collapsing compiled commands into string literals and evaluators.</summary>
        private void f()
        {
            // Any input that ends outside text fails here, such as "[x" ending in StateItem,
            // "f('a" ending in a quote or "abc\" ending in StateEscape.
            if (state != nkH.StateText)
            {
                throw new uQ("mirorel:format", Rnj.TwoPartConcatProxy.B<System.String, System.String>("Malformed formatter. Evaluating ", data.e, '˿', 751), this.host);
            }
            
            // For a static template the gathered text is also stored in data.j, which v and L
            // return without reading tokens.
            if (!data.gbg)
            {
                data.j = Rnj.nXk.Y<System.Object>(data.u, 331, 'Ć');
            }
            
            // The text after the last ']' is passed to tokens only when data.u.x is above 0.
            if (data.u.x > 0)
            {
                tokens.l(Rnj.nXk.Y<System.Object>(data.u, 340, 'ę'));
            }
            
            // data.u is cleared once compiling ends, so only tokens, data.j and the flags remain
            // for the evaluation methods.
            data.u = null;
        }
        
        /// <summary>Returns <c>true</c> if the command contains function invocations.</summary>
        /// <returns>Indicates whether the command is dynamically generated or static.</returns>
        public bool K()
        {
            // True once this instance saw an unescaped '[' in text; brackets inside nested
            // fragments do not change it.
            return data.gbg;
        }
        
        /// <summary>Returns the source text that was parsed.</summary>
        /// <returns>The parsed input.</returns>
        public override System.String ToString()
        {
            // Returns data.e, the input recorded at the start of f(string), which is also quoted
            // in the parse errors above.
            return data.e;
        }
    }
}

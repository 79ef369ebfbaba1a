/*
 * Turns script source text into a tree of parsed nodes, then runs that tree or writes it out as
 * source code. The constructor records a file name and key, a() checks that the file exists, and
 * ParseFile reads the text into j(). j() feeds the text to a new vY parser, wrapped in a script
 * root element when cso is true, and this object receives the parser's callbacks. Those callbacks
 * collect loose text in a buffer and attach it, along with comments and processing instructions,
 * as print child nodes under the parser's current node. After a clean parse, LoadRoot stores the
 * root node and its handler, which Ro runs and J writes out as Java, ASPX or JSP.
 */
using System;using System.Collections;using System.Collections.Generic;
using System.Data;using System.IO;using System.Runtime.InteropServices;using System.Text;

namespace kwo170n
{
	internal sealed class nkB : vM, nkQ
	{
		/// <summary>
		/// Holds the errors collected by the callbacks during one parse. j() resets it before
		/// parsing and checks it afterwards with CO.m to decide between loading the root and
		/// throwing.
		/// </summary>
		private string errors;

		/// <summary>
		/// Root node of the parsed tree, set by LoadRoot.
		/// </summary>
		public vj u;

		/// <summary>
		/// Handler attached to the root node. The Java, ASPX and JSP writers use it without a null
		/// check, so they require a completed parse.
		/// </summary>
		public nEC csn;

		/// <summary>
		/// When true, which is the default, j() wraps the prefix, script and suffix between an
		/// opening and a closing script root element.
		/// </summary>
		public bool cso;

		/// <summary>
		/// Created anew by each j() call; the callbacks read its current node from bfy.
		/// </summary>
		private vY parser;

		/// <summary>
		/// Character data that has not yet been turned into a print node.
		/// </summary>
		private EF text;

		/// <summary>
		/// Per-parse fields: R is the file name and Q the key. C marks buffered text to flush at
		/// the next element boundary, F and w cache the last print node and its handler so that
		/// text can be appended to them, Y is passed to CO.u when set, and h is handed to the
		/// parser.
		/// </summary>
		private HM.aal state;

		/// <summary>
		/// The file name goes through CO.UV and the key is derived from the result with CO.bb; a
		/// null file name leaves both R and Q null.
		/// </summary>
		public nkB(string fileName)
		{
			this.u = null;
			this.csn = null;
			this.state.Q = null;
			this.cso = true;
			this.text = new EF();
			this.state.C = false;
			this.state.j = "";
			this.state.h = false;
			this.state.Y = null;
			this.state.N = null;
			this.state.M = null;
			if (fileName != null)
			{
				this.state.R = (string)CO.UV(null, fileName);
				this.state.Q = CO.bb(this.state.R);
			}
			this.state.F = null;
			this.state.w = null;
		}

		/// <summary>
		/// Takes the file name and key exactly as given, without the derivation done by the
		/// single-argument constructor.
		/// </summary>
		public nkB(string fileName, string key)
		{
			this.u = null;
			this.csn = null;
			this.state.Q = null;
			this.cso = true;
			this.text = new EF();
			this.state.C = false;
			this.state.j = "";
			this.state.h = false;
			this.state.Y = null;
			this.state.N = null;
			this.state.M = null;
			this.state.R = fileName;
			this.state.Q = key;
			this.state.F = null;
			this.state.w = null;
		}

		public nEC Rl()
		{
			return this.csn as nEC;
		}

		/// <summary>
		/// When a key is set, it is passed to context.cue.y before the handler runs, and
		/// context.cue.C() is called in the finally block, so the two calls stay paired even when
		/// Is throws.
		/// </summary>
		public void Ro(nnH context)
		{
			try
			{
				if (this.state.Q != null)
				{
					context.cue.y(this.state.Q);
				}
				if (this.csn != null)
				{
					this.csn.Is(context);
				}
			}
			finally
			{
				if (this.state.Q != null)
				{
					context.cue.C();
				}
			}
		}

		/// <summary>
		/// Dispatches on the writer's runtime type, with the first match winning: CT gets Java, Cj
		/// gets ASPX and Cw gets JSP. Any other writer gets SR with the script tag name.
		/// </summary>
		public void J(Cp writer, string name)
		{
			if (writer is CT)
			{
				this.WriteJava((CT)writer, name);
			}
			else
			{
				if (writer is Cj)
				{
					this.WriteAspx((Cj)writer, name);
				}
				else
				{
					if (writer is Cw)
					{
						this.WriteJsp((Cw)writer, name);
					}
					else
					{
						writer.SR("mirorel:script");
					}
				}
			}
		}

		/// <summary>
		/// Emits a Java class named by Cp.SA(name) in package Cp.g(name, true), then lets the root
		/// handler write its parts in the order L, B, yk, yF before the class is closed.
		/// </summary>
		private void WriteJava(CT writer, string name)
		{
			writer.S("/*#");
			writer.S("using MelmeTro.core").O();
			writer.S("using System.Reflection").O();
			writer.S("#*/").w();
			writer.K("package {0}", new string[] { Cp.g(name, true) }).O().w();
			writer.S("import core.*").O();
			writer.S("import melmetro.*").O();
			writer.S("import melmetro.oputils.common.*").O();
			writer.S("import java.io.*").O();
			writer.w();
			string className = Cp.SA(name);
			writer.S(string.Concat(new string[]
			{
				"/*#[Obfuscation(Feature = \"rename /type:",
				Cp.g(name, false),
				".",
				className,
				"\", Exclude = true)]#*/"
			})).w();
			writer.K("public class {0} extends MIRORELRootKeyWord implements MIRORELLocalExecutable ",
				new string[] { className }).S("{").w().w().a();
			this.csn.L(writer, className);
			this.csn.B(writer, false);
			this.csn.yk(writer, false);
			this.csn.yF(writer, false);
			writer.S("public MIRORELRootKeyWord getRootKeyWord() { return this; } ").w().w();
			writer.S("public void execMIROREL(MIRORELIntContext ");
			writer.N().S(") throws MIRORELException { Exec(this, ");
			writer.N().S("); }").w();
			writer.B().S("}").w();
		}

		/// <summary>
		/// Nothing is written when CO.m(info) is true. Otherwise the header, info, body and footer
		/// are each written only when writer.H accepts that section. The header opens a try block
		/// that only the footer closes, so both must be emitted for well-formed output.
		/// </summary>
		private void WriteAspx(Cj writer, string name)
		{
			string info = new L(name).t();
			if (!CO.m(info))
			{
				if (writer.H("header", true))
				{
					writer.S("<%@ Page Language=\"C#\" %>").w();
					writer.S("<%@ import Namespace=\"EvdeFen\" %>").w();
					writer.w();
					writer.S("<%").w().a();
					// writer.S() supplies the context variable name, which the try and catch code
					// uses again.
					writer.S("MIRORELContext ").S(writer.S()).S(" = null").O();
					writer.S("try {").w().a();
					writer.S(writer.S()).S(" = new MIRORELContext(\"" + writer.O("rtk", "") + "\")").O();
				}
				if (writer.H("info", true))
				{
					this.csn.C(writer, info);
				}
				if (writer.H("body", true))
				{
					this.csn.yx(writer, false);
				}
				if (writer.H("footer", true))
				{
					writer.B().S("} catch (Exception ex) {").w().a();
					writer.S("if (").S(writer.S()).S(" != null) ").S(writer.S()).S(".Notify(ex)").O();
					writer.S("else throw").O();
					writer.B().S("}").w();
					writer.B().S("%>").w();
				}
			}
		}

		/// <summary>
		/// Uses the same section layout as WriteAspx, but the header builds the context from
		/// application, request and response, and the catch rethrows the caught Throwable.
		/// </summary>
		private void WriteJsp(Cw writer, string name)
		{
			string info = new L(name).t();
			if (!CO.m(info))
			{
				if (writer.H("header", true))
				{
					writer.S("<%@ page contentType=\"text/html;charset=UTF-8\" "
						+ "language=\"java\" %>");
					writer.S("<%@ page import=\"evdefen.*\" %>");
					writer.S("<%").w().a();
					writer.S("MIRORELContext ").S(writer.S()).S(" = null").O();
					writer.S("try {").w().a();
					writer.S(writer.S()).S(" = new MIRORELContext(application, request, response, \""
						+ writer.O("rtk", "") + "\")").O();
				}
				if (writer.H("info", true))
				{
					this.csn.m(writer, info);
				}
				if (writer.H("body", true))
				{
					this.csn.yy(writer, false);
				}
				if (writer.H("footer", true))
				{
					writer.B().S("} catch (Throwable ex) {").w().a();
					writer.S("if (").S(writer.S()).S(" != null) ").S(writer.S()).S(".notify(ex)").O();
					writer.S("else throw ex").O();
					writer.B().S("}").w();
					writer.B().S("%>");
				}
			}
		}

		/// <summary>
		/// Uses CO.B with the engine's platform-encoding flag when CO.m(state.Y) is true, and CO.u
		/// with Y otherwise. It then parses the text under the current key with no prefix or
		/// suffix.
		/// </summary>
		private void ParseFile(string path)
		{
			object source = null;
			if (CO.m(this.state.Y))
			{
				source = CO.B((IOperationContext)null, path,
					MelmeTro.MIRORELEngine.usePlatformEncodedScripts);
			}
			else
			{
				source = CO.u((IOperationContext)null, path, this.state.Y);
			}
			this.j(this.state.Q, path, (string)source, null, null);
		}

		/// <summary>
		/// Emits the buffer up to the first newline and drops a carriage return just before it. For
		/// example, if O reports the newline at index 3 in "ab\r\ncd", end becomes 2 and the \r is
		/// excluded. With no newline, the line comes from nXk.Y on the buffer instead.
		/// </summary>
		private void FlushLine()
		{
			int end = this.text.O("\n");
			string line = null;
			if (end != -1)
			{
				// The end > 0 test keeps the index read in range when the newline is the first
				// character.
				if (end > 0 && this.text[end - 1] == '\r')
				{
					end--;
				}
				line = Ek.Y(this.text, 0, end);
			}
			else
			{
				line = nXk.Y<object>(this.text, 758, 'ʻ');
			}
			this.AppendPrint(line);
		}

		/// <summary>
		/// Creates a new print node only when the current node differs from the last one used or no
		/// handler is cached. Otherwise the text is appended to the cached handler w, so
		/// consecutive text under one node shares one print node. A ua failure is added to errors
		/// instead of being thrown, so parsing continues and j() reports it at the end.
		/// </summary>
		private void AppendPrint(string value)
		{
			try
			{
				vj current = this.parser.bfy;
				// With no current node there is nowhere to attach the text, so it is dropped.
				if (!(current == null))
				{
					if (this.state.F != current || this.state.w == null)
					{
						vj print = new vj(current,
							"http://www.melmetro.com/ns?BeldeVio/v2/",
							"mirorel:print", "mirorel", "print", new p(),
							new p(), -1, -1, this.parser, this.parser.Hp);
						print.bez.l(value);
						nnC.v(print);
						current.Z(print);
						this.state.F = current;
						this.state.w = (nEj)print.t;
					}
					else
					{
						this.state.w.N(value);
					}
				}
			}
			catch (ua ex)
			{
				this.errors = string.Concat(new string[]
				{
					this.errors,
					"Code: ",
					ex.O(),
					"\nMessage: ",
					vk.L(ex),
					"\n"
				});
			}
		}

		/// <summary>
		/// Non-empty text is added to the buffer and emitted at once; null or empty input is
		/// ignored.
		/// </summary>
		public void lk(string value)
		{
			if (value != null && value.Length != 0)
			{
				this.text.l(value);
				this.AppendPrint(nXk.Y<object>(this.text, 444, 'Ǳ'));
				this.state.C = true;
				this.text.j(0);
			}
		}

		public void lt(string value)
		{
		}

		/// <summary>
		/// At an element boundary, buffered text is flushed first, then the buffer and C are reset.
		/// Once nnC.v succeeds, the cached print handler is cleared, so later text starts a new
		/// print node.
		/// </summary>
		public void l(string uri, string localName, string qualifiedName, bool empty)
		{
			if (this.state.C)
			{
				this.FlushLine();
			}
			this.text.j(0);
			this.state.C = false;
			vj current = this.parser.bfy;
			try
			{
				nnC.v(current);
				if (this.state.w != null)
				{
					this.state.w = null;
				}
			}
			catch (ua ex)
			{
				this.errors = string.Concat(new string[]
				{
					this.errors,
					ex.O(),
					" -- ",
					ex.H(),
					" -- ",
					vk.L(ex),
					"\n"
				});
			}
		}

		public void lU(string value)
		{
		}

		public void R(int code, string message)
		{
		}

		public void Y(string name, string[] values)
		{
		}

		/// <summary>
		/// Appends to the buffer without setting C, so the text is flushed only if another callback
		/// has set C before the next element boundary; otherwise the reset there discards it.
		/// </summary>
		public void lW(string value)
		{
			this.text.l(value);
		}

		/// <summary>
		/// Each non-empty comment becomes its own print node, with the text wrapped back in &lt;!
		/// and &gt;. Unlike AppendPrint, it never reuses the cached node.
		/// </summary>
		public void lp(string comment)
		{
			if (comment != null && comment.Length != 0)
			{
				vj current = this.parser.bfy;
				if (!(current == null))
				{
					try
					{
						vj print = new vj(current,
							"http://www.melmetro.com/ns?BeldeVio/v2/",
							"mirorel:print", "mirorel", "print", new p(),
							new p(), -1, -1, this.parser, this.parser.Hp);
						print.bez.l("<!" + comment + ">");
						nnC.v(print);
						current.Z(print);
					}
					catch (ua ex)
					{
						this.errors = string.Concat(new string[]
						{
							this.errors,
							"Code: ",
							ex.O(),
							"\nMessage: ",
							vk.L(ex),
							"\n"
						});
					}
					// C is set even when creating the node failed.
					this.state.C = true;
				}
			}
		}

		/// <summary>
		/// Re-emits processing instructions in the same way, wrapped in &lt;? and ?&gt;.
		/// </summary>
		public void ln(string instruction)
		{
			if (instruction != null && instruction.Length != 0)
			{
				vj current = this.parser.bfy;
				if (!(current == null))
				{
					try
					{
						vj print = new vj(current,
							"http://www.melmetro.com/ns?BeldeVio/v2/",
							"mirorel:print", "mirorel", "print", new p(),
							new p(), -1, -1, this.parser, this.parser.Hp);
						print.bez.l("<?" + instruction + "?>");
						nnC.v(print);
						current.Z(print);
					}
					catch (ua ex)
					{
						this.errors = string.Concat(new string[]
						{
							this.errors,
							"Code: ",
							ex.O(),
							"\nMessage: ",
							vk.L(ex),
							"\n"
						});
					}
					this.state.C = true;
				}
			}
		}

		public void k(string prefix, string uri)
		{
		}

		/// <summary>
		/// Flushes and resets the buffer like l(), but keeps the cached print handler.
		/// </summary>
		public void x(string uri, string localName, string qualifiedName, bool empty)
		{
			if (this.state.C)
			{
				this.FlushLine();
			}
			this.text.j(0);
			this.state.C = false;
		}

		public void t(string name, string value)
		{
		}

		/// <summary>
		/// Moves the parser to the root path and returns the node found there.
		/// </summary>
		public vj P()
		{
			this.parser.La("/");
			return (vj)this.parser.bfy;
		}

		/// <summary>
		/// A null or empty name, or a failed existence check by lk, is reported as a ua parse
		/// error; an IOException raised by the check itself is reported the same way.
		/// </summary>
		public void a()
		{
			if (this.state.R == null || this.state.R.Length == 0)
			{
				throw new ua("mirorel:parse",
					"The script filename should be specified.");
			}
			string fileName = this.state.R;
			iF fileSystem = new id(null);
			try
			{
				if (!((ig)fileSystem).lk(fileName, ""))
				{
					throw new IOException();
				}
			}
			catch (IOException)
			{
				throw new ua("mirorel:parse", "The file '" + this.state.R
					+ "' does not exist.");
			}
			this.ParseFile(this.state.R);
		}

		/// <summary>
		/// Each call creates a fresh parser with this object as both callback targets, records the
		/// path and key, and clears errors. The input is then fed in this order: wrapper start,
		/// prefix, script, suffix, wrapper end.
		/// </summary>
		public void j(string key, string path, string script, string prefix, string suffix)
		{
			try
			{
				this.state.Q = key;
				this.parser = new vY(this, this);
				this.parser.L(this.state.h);
				this.parser.@as(true);
				if (path == null)
				{
					path = "";
				}
				this.parser.bgf = path;
				this.parser.bgg = key;
				this.parser.Lh("mirorel:");
				this.errors = "";
				this.state.j = script;
				if (this.cso)
				{
					this.parser.ak("<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:MIROREL=\"http://www.melmetro.com/ns?BeldeVio/v2/\">");
				}
				if (prefix != null)
				{
					this.parser.ak(prefix);
				}
				// Hc and Hd are taken after the wrapper and prefix have been fed but before the
				// script text.
				this.parser.Hc = this.parser.Hp - 1;
				this.parser.Hd = this.parser.HN;
				this.parser.ak(script);
				if (suffix != null)
				{
					this.parser.ak(suffix);
				}
				if (this.cso)
				{
					this.parser.ak("</mirorel:script>");
				}
				// Collected callback errors abort the parse; otherwise the root must have a
				// handler, or the input is reported as malformed.
				if (CO.m(this.errors))
				{
					this.LoadRoot();
					if (this.csn == null)
					{
						throw new ua("mirorel:parse",
							"The MIRORELScript being parsed is not a well structured "
							+ "XML document.");
					}
				}
				else
				{
					throw new ua("mirorel:parse", "\n" + this.errors);
				}
			}
			catch (Exception ex)
			{
				// Every exception from the try block, including the ua errors raised inside it, is
				// wrapped again here with the collected errors appended.
				throw new ua("mirorel:parse", "\n" + this.errors + "\n " + vk.L(ex));
			}
		}

		/// <summary>
		/// A root handler of a type other than nEC throws InvalidCastException, which j() turns
		/// into a parse error.
		/// </summary>
		private void LoadRoot()
		{
			this.parser.La("/");
			this.u = this.parser.bfy;
			this.csn = (nEC)this.u.t;
		}

		public string C()
		{
			return this.state.N;
		}

		public string m()
		{
			return this.state.M;
		}

		/// <summary>
		/// The flag reaches the parser only at the start of the next j() call, so it must be set
		/// before parsing.
		/// </summary>
		public void X(bool value)
		{
			this.state.h = value;
		}

		public string B()
		{
			return this.state.Y;
		}

		/// <summary>
		/// Setting Y switches ParseFile from CO.B to CO.u.
		/// </summary>
		public void L(string value)
		{
			this.state.Y = value;
		}
	}

	/// <summary>
	/// Handler for a finally element. Is calls context.T and context.yh with the node's bfc, then
	/// runs each child whose attached object is a uH, in order. Children of any other type are
	/// skipped.
	/// </summary>
	internal sealed class nkO : uH
	{
		internal sealed class y
		{
			internal IDataReader f;

			internal y()
			{
			}
		}

		internal sealed class k
		{
			internal bool y;
			internal byte[] u;

			internal k()
			{
			}
		}

		private Fa.zg element;

		/// <summary>
		/// Construction fails with uQ unless the parent's name passes one of the four checks
		/// against call, try, render and script.
		/// </summary>
		public nkO(vj node)
		{
			this.element.A = node;
			nnC.v(this.element.A.O());
			bool allowed = StringEqualsProxy.Q<string, string>(this.element.A.O().v(),
				"call", 628, 590)
				|| StringEqualsProxy.Q<string, string>(this.element.A.O().v(), "try", 837, 895)
				|| StringEqualsProxy.Q<string, string>(this.element.A.O().v(),
				"render", 1015, 973)
				|| StringEqualsProxy.Q<string, string>(this.element.A.O().v(), "script", 156, 166);
			if (!allowed)
			{
				throw new uQ("mirorel:finally", "mirorel:finally is not allowed as a "
					+ "child of " +
					this.element.A.O().a() + ".",
					this.element.A);
			}
		}

		public void Is(nnH context)
		{
			context.T();
			context.yh(this.element.A.bfc);
			a children = (a)((p)this.element.A.ab()).GetItemIterator();
			while (children.l())
			{
				vj child = (vj)children.A();
				uH handler = child.t as uH;
				if (handler != null)
				{
					handler.Is(context);
				}
			}
		}

		/// <summary>
		/// Only CT writers get Java output; any other writer gets SR with the element name.
		/// </summary>
		public void Ih(Cp writer)
		{
			if (writer is CT)
			{
				this.WriteJava((CT)writer);
			}
			else
			{
				writer.SR("mirorel:finally");
			}
		}

		private void WriteJava(CT writer)
		{
			writer.D("mirorel:finally").w();
			a children = (a)((p)this.element.A.ab()).GetItemIterator();
			while (children.l())
			{
				vj child = (vj)children.A();
				uH handler = child.t as uH;
				if (handler != null)
				{
					handler.Ih(writer);
				}
			}
		}
	}
}

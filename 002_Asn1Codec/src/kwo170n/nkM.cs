/*
 * Writes feed rows as an HTML table into an EF buffer and sends that buffer to the response at the
 * end of each call. The page head is written once, guarded by k. The first row, where base.y is 1,
 * opens the table, writes the header row and fixes the column list for all later rows. lq handles
 * a row, lG an error and Io the end of output; each ends with X, which encodes the buffer, writes
 * it to context.cub and starts a new buffer.
 */
using System;using System.Collections;using System.Runtime.InteropServices;

namespace kwo170n
{
	internal sealed class nkM : uE, iZ, iu
	{
		public const string L = "text/html";

		/// <summary>
		/// True while a table element is open in the output, so the next table or the end of the
		/// page closes it first.
		/// </summary>
		private bool tableOpen;

		/// <summary>
		/// Column names chosen from the first row. It stays null until then, and later rows reuse
		/// it unchanged.
		/// </summary>
		private p columns;

		private string headerRow;

		private string dataRow;

		private FRu.aks rowState;

		/// <summary>
		/// On the first row, a name is kept only when CO.bR maps it to a CM and either its h is
		/// null, its h fails the rss check, or rowState.N is off; names that do not map to a CM are
		/// skipped. Later rows add only data cells for the saved columns, so new fields never add
		/// columns.
		/// </summary>
		private void AppendCells(IFeedElement row)
		{
			if (this.columns == null)
			{
				this.columns = new p();
				p names = (p)row.xp(null, false);
				if (names.R() > 0)
				{
					RaF.I<ArrayList>(names, 96, 2);
				}
				for (int i = 0; i < names.R(); i++)
				{
					string name = (string)names.e(i);
					object column = CO.bR(name);
					if (column is CM && (((CM)column).h == null
						|| !StringEqualsProxy.Q<string, string>(((CM)column).h, "rss", 376, 322)
						|| !this.rowState.N))
					{
						ListAddProxy.R<object, ArrayList>(this.columns, name, 703, 732);
						if (!this.J)
						{
							// The header shows the CM's L unless J is set, in which case it shows
							// the raw name.
							name = S(((CM)column).L);
						}
						// The first row formats the cell by the CM's a field, while later rows
						// format it by the saved name.
						string cell = this.FormatCell(row, ((CM)column).a);
						this.headerRow = this.headerRow + "<th>" + name + "</th>";
						this.dataRow = this.dataRow + "<td>" + cell + "</td>";
						// Counts the header columns of the current row; lq resets it to zero.
						this.rowState.y = this.rowState.y + 1;
					}
				}
			}
			else
			{
				for (int i = 0; i < this.columns.R(); i++)
				{
					string name = (string)this.columns.e(i);
					string cell = this.FormatCell(row, name);
					this.dataRow = this.dataRow + "<td>" + cell + "</td>";
				}
			}
		}

		/// <summary>
		/// The format from g(name) is applied with coz only when CO.m is false for both the format
		/// and the joined value.
		/// </summary>
		private string FormatCell(IFeedElement row, string name)
		{
			string format = this.g(name);
			string value = this.JoinValues(row.xU(name, true));
			if (!CO.m(format) && !CO.m(value))
			{
				value = uE.r(value, format, this.coz);
			}
			return value;
		}

		/// <summary>
		/// A stylesheet link taken from the context's _profile replaces the built-in style. An
		/// exception before the link is written is swallowed, and the built-in style is used
		/// instead.
		/// </summary>
		private void WriteHead(nnH context)
		{
			string styleSheet = null;
			this.K.l("");
			this.K.l("<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />");
			bool useDefaultStyle = true;
			if (context != null)
			{
				IFeedElement profile = (IFeedElement)context.yP("_profile");
				if (profile != null)
				{
					try
					{
						styleSheet = CO.X(profile.S(""));
						if (styleSheet != null)
						{
							useDefaultStyle = false;
							this.K.l("<link href=\"" + styleSheet + "\" rel=\"stylesheet\" type=\"text/css\"></link>");
						}
					}
					catch (Exception)
					{
					}
				}
			}
			if (useDefaultStyle)
			{
				this.K.l("<style>table, td, th { font-family:verdana, "
					+ "arial; font-size:.85em; padding: 3; border:1px solid "
					+ "gainsboro; border-collapse: collapse} </style>\n");
			}
			this.K.l("</head>\n");
			this.K.l("<body>\n");
		}

		/// <summary>
		/// A header row is built for every row, but only the first row writes it, after closing any
		/// table still open.
		/// </summary>
		public void lq(nnH context, IFeedElement row)
		{
			this.rowState.y = 0;
			base.y++;
			this.headerRow = "<tr>";
			this.dataRow = "<tr>";
			if (!this.k)
			{
				this.WriteHead(context);
				this.k = true;
			}
			this.AppendCells(row);
			this.headerRow += "</tr>\n";
			this.dataRow += "</tr>\n";
			if (base.y == 1)
			{
				if (this.tableOpen)
				{
					this.K.l("</table>");
				}
				this.K.l("<table>");
				this.K.l(this.headerRow);
				this.tableOpen = true;
			}
			this.K.l(this.dataRow);
			// Each row is sent to the response immediately rather than at the end.
			this.X(context);
		}

		/// <summary>
		/// Writes the head first if no row or error came before it, so the page still has a body.
		/// </summary>
		public void Io(nnH context)
		{
			if (!this.k)
			{
				this.WriteHead(context);
				this.k = true;
			}
			if (this.tableOpen)
			{
				this.K.l("</table>");
			}
			this.tableOpen = false;
			this.K.l("</body>\n");
			this.K.l("");
			this.X(context);
		}

		/// <summary>
		/// When context.cub is null, the encoded text is dropped as the buffer is replaced. Any
		/// failure, including a null context, becomes a ua.
		/// </summary>
		protected internal void X(nnH context)
		{
			try
			{
				byte[] data = Su.hT(nXk.Y<object>(this.K, 44, 'a'));
				if (context.cub != null)
				{
					context.cub.c(data);
					context.cub.R();
				}
				this.K = new EF();
			}
			catch (Exception ex)
			{
				throw new ua("mirorel:html_repsonse", "Unable to write HTML to "
					+ "the response.The write failed because of the "
					+ "following error." + vk.L(ex));
			}
		}

		/// <summary>
		/// A single value goes only through CO.X. Several values each pass through CO.L with ','
		/// and '/' and are joined with commas, so "a" and "b" give "a,b". Null input gives an empty
		/// string.
		/// </summary>
		private string JoinValues(p values)
		{
			string result = "";
			if (values != null)
			{
				if (values.R() == 1)
				{
					result = CO.X(values.e(0) as string);
				}
				else
				{
					for (int i = 0; i < values.R(); i++)
					{
						if (i != 0)
						{
							result = result + ',';
						}
						result = result +
							CO.L(CO.X(values.e(i) as string), new char[1]
							{
								','
							}, '/');
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Writes a label row, then a row with the code from O() and the text from K(). It opens a
		/// table if none is open and leaves it open for Io to close.
		/// </summary>
		public void lG(nnH context, ua error)
		{
			string message = "";
			message = message + error.K();
			if (!this.k)
			{
				this.WriteHead(context);
				this.k = true;
			}
			if (!this.tableOpen)
			{
				this.K.l("<table>\n");
				this.tableOpen = true;
			}
			this.K.l("<tr><td>Error Code</td><td>Error Description</td></tr>\n");
			this.K.l("<tr><td>" + CO.X(error.O()) + "</td>");
			this.K.l("<td>" + CO.X(message) + "</td></tr>");
			this.X(context);
		}

		/// <summary>
		/// The rss column filter is enabled here when CO.K("ex_non_rss", context.cty) is true. It
		/// affects only the first row's column choice, so this must run before lq.
		/// </summary>
		public void Iq(nnH context)
		{
			base.Iq(context);
			if (context.yx("") != null)
			{
				context.yx("").xo("Content-Type", L);
			}
			if (CO.K("ex_non_rss", context.cty))
			{
				this.rowState.N = true;
			}
		}

		public nkM()
		{
			this.rowState = new FRu.aks();
			this.tableOpen = false;
			this.rowState.y = 0;
			this.rowState.N = false;
			this.k = false;
			this.columns = null;
			this.K = new EF();
			base.y = 0;
			this.headerRow = "";
			this.dataRow = "";
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct d
		{
			internal ua A;

			internal string l;

			internal nk x;

			internal string e;
		}
	}
}

/*
 * Creates OData resource schemas for chosen tables of a named connection. It only runs when the
 * referer matches the request's host. The constructor declares the required Tables and
 * ConnectionName inputs and a role restriction. Exec calls listAvailableTables for the connection
 * and walks the comma-separated Tables patterns in its callback. For each pattern that matches
 * tablename, it generates a schema with generateResourceSchema and passes the result on to
 * odataSaveSchema.
 */
using System;
using Asn1Codec;

namespace MelmeTro.src
{
	internal sealed partial class createResources_mirorel : KeywordBase, IMirorelPage
	{
		private static ContextAction schemaAction;

		public createResources_mirorel() : base(null, null, null, "*")
		{
			OperationInfo miroRelAssembly = new OperationInfo("createResources.mirorel");
			miroRelAssembly.SetDefaultRequired(true);
			// Tables and ConnectionName are both declared required, and Exec reads both:
			// ConnectionName in the listAvailableTables query and Tables as the comma-separated
			// list it walks.
			miroRelAssembly.LoadFromString("<mirorel:info treatas=\"list\" >\n<input name=\"Tables\" description=\"Common seperated table pattern.\" required=\"True\" />\n<input name=\"ConnectionName\" description=\"Connection name.\" required=\"True\" />\n</mirorel:info>");
			miroRelAssembly.SetMethods("");
			base.SetInfo(miroRelAssembly);
			// Adds a restriction naming "admin" and the groups melmetro_admin and Administrators,
			// bound to this script's name.
			RestrictKeyword options = new RestrictKeyword(0, "admin", "melmetro_admin,Administrators", null, true, null, GetScriptName());
			base.XV(options);
		}

		protected internal override void Exec(RequestContext ctx)
		{
			WebContext miroRel = ContextHolder.GetMIROREL();
			if (miroRel != null && ctx.output.V.E() <= 1)
			{
				HttpRequestWrapper request = miroRel.GetRequest();
				if (request != null)
				{
					string text = request.GetHeader("referer");
					string text2 = request.GetHeader("host");
					// Rejects with 403 when the referer is missing or its authority is not this
					// request's host, so form posts from other sites never
					// reach the schema save.
					if (Utilities2.IsEmpty(text) || !Asn1Codec.Utilities2.RefererMatchesHost(text, text2 ?? ""))
					{
						ResponseWriter response = miroRel.GetResponse();
						if (response != null)
						{
							response.SetStatusCode(403);
						}
						return;
					}
				}
			}
			// This is the same web context fetched above; the frame header is added under the same
			// output condition.
			WebContext current = ContextHolder.GetMIROREL();
			if (current != null && ctx.output.V.E() <= 1)
			{
				ResponseWriter response = current.GetResponse();
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			MirorelCallKeyword.Run(new MirorelCallKeyword("listAvailableTables.mirorel?ConnectionName=[ConnectionName]", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, new ContextAction(delegate(RequestContext ctx1)
			{
				EnumKeyword.Enumerate(new EnumKeyword(null, null, null, ",", null, null, "[Tables]", null, false, null, new ContextAction(delegate(RequestContext ctx2)
				{
					// Each comma-separated entry of Tables is treated as a pattern and matched
					// against the current tablename; non-matching entries do nothing.
					if (MatchDirective.IsMatch(new MatchDirective("[_value]", 1, "[tablename]"), ctx2))
					{
						OutputStream textWriter = null;
						try
						{
							// Renders [tablename] into a temporary buffer so its text can be
							// stored as table. The finally restores the previous buffer so the
							// rendered name never reaches the response.
							ContextState textWriter2 = new ContextState();
							textWriter = ctx2.GetBuffer();
							ctx2.SetBuffer(textWriter2);
							PrintTagHandler.WriteOutput(new PrintTagHandler("[tablename]", false, false), ctx2);
							string text3 = StringUtil.cH(textWriter2.O());
							SetElement.ApplyTo(new SetCopyElement(null, "table", text3, null, null), ctx2);
						}
						finally
						{
							ctx2.SetBuffer(textWriter);
						}
						// table and listAllColumn are placed in the context before
						// generateResourceSchema runs, and SetTempData copies that call's schema
						// into temp.data.
						SetElement.ApplyTo(new SetElement(null, "listAllColumn", "true", null, null), ctx2);
						if (schemaAction == null)
						{
							schemaAction = new ContextAction(SetTempData);
						}
						MirorelCallKeyword.Run(new MirorelCallKeyword("generateResourceSchema.mirorel", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, schemaAction, null, null, null), ctx2);
						// The schema kept in temp.data is copied to data just before
						// odataSaveSchema runs, which, unlike the other calls here, is passed
						// true.
						SetElement.ApplyTo(new SetElement(null, "data", "[temp.data]", null, null), ctx2);
						MirorelCallKeyword.Run(new MirorelCallKeyword("odataSaveSchema", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, true, null, null, null, null, null), ctx2);
					}
				}), null), ctx1);
			}), null, null, null), ctx);
		}

		public KeywordBase GetRootKeyWord()
		{
			return this;
		}

		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}

		private static void SetTempData(RequestContext ctx3)
		{
			SetElement.ApplyTo(new SetElement(null, "temp.data", "[schema]", null, null), ctx3);
		}
	}
}

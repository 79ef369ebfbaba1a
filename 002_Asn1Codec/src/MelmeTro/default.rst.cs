/*
 * Serves the default page by picking where to redirect. It starts with status.rst, then asks
 * odataGetLicenseInfo for license details. It switches to about.rst when no serial number comes
 * back, or when that call fails with an error the catch-all handler takes. Exec ends by copying
 * page.redirect into _response.redirect, so whichever target was set last is the one used.
 */
using System;
using System.Text.RegularExpressions;
using Asn1Codec;

namespace MelmeTro
{
	internal sealed class default_rst : KeywordBase, IMirorelPage
	{
		/// <summary>
		/// Created the first time Exec runs and reused after that; it wraps CheckSerialNumber as
		/// the callback handed to odataGetLicenseInfo.
		/// </summary>
		private static ContextAction licenseInfoAction;

		public default_rst() : base(null, null, null, "*")
		{
		}

		protected internal override void Exec(RequestContext ctx)
		{
			WebContext miroRel = ContextHolder.GetMIROREL();
			if (miroRel != null && ctx.output.V.E() <= 1)
			{
				ResponseWriter response = miroRel.GetResponse();
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// status.rst is only the starting target; the license callback or the catch block
			// below may replace it with about.rst before the final redirect reads page.redirect.
			SetElement.ApplyTo(new SetElement(null, "page.redirect", "status.rst", null, null), ctx);
			try
			{
				if (licenseInfoAction == null)
				{
					licenseInfoAction = new ContextAction(CheckSerialNumber);
				}
				MirorelCallKeyword.Run(new MirorelCallKeyword("odataGetLicenseInfo", null, "out", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, licenseInfoAction, null, null, null), ctx);
			}
			catch (Exception ex)
			{
				MIRORELException miroRelException = null;
				if (ex is MIRORELException)
				{
					miroRelException = (MIRORELException)ex;
				}
				else
				{
					// Any other exception is wrapped as a "system" MIRORELException carrying its
					// text, so the catch handler always receives one exception type.
					miroRelException = new MIRORELException("system", MimeCodecException.GetExceptionText(ex));
				}
				bool anyErrorConditionExecuted = false;
				CatchStatement processErrorCondition = new CatchStatement("*");
				// The "*" condition is offered the exception first; when it declines, the
				// exception is rethrown below and the final redirect is never set.
				if (!anyErrorConditionExecuted && CatchStatement.HandleException(processErrorCondition, miroRelException, ctx))
				{
					anyErrorConditionExecuted = true;
					try
					{
						SetElement.ApplyTo(new SetElement(null, "page.redirect", "about.rst", null, null), ctx);
					}
					finally
					{
						CatchStatement.FinishCatch(processErrorCondition, ctx);
					}
				}
				bool flag = anyErrorConditionExecuted;
				if (!flag)
				{
					throw miroRelException;
				}
			}
			SetElement.ApplyTo(new SetElement(null, "_response.redirect", "[page.redirect]", null, null), ctx);
		}

		public KeywordBase GetRootKeyWord()
		{
			return this;
		}

		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}

		private static void CheckSerialNumber(RequestContext ctx1)
		{
			// Runs after odataGetLicenseInfo has written its results under out; when
			// out.serialnumber has no value the redirect becomes about.rst, otherwise status.rst
			// stays.
			if (!CheckStatement.EvaluateCheck(new CheckStatement(null, "out.serialnumber", "hasvalue", null, null, null, null), ctx1))
			{
				SetElement.ApplyTo(new SetElement(null, "page.redirect", "about.rst", null, null), ctx1);
			}
		}

		internal static int GetCaptureIndex<T0>(T0 capture, char key, int seed) where T0 : Capture
		{
			return capture.Index;
		}
	}
}

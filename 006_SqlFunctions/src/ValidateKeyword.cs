/*
 * Parses a mirorel:validate element's attributes into FormatTemplates. At run time it checks that
 * a named item exists and, when an attribute name is given, that the item holds a non-empty value
 * for it; otherwise it throws LocatedMirorelException. Render runs the check directly. Execute
 * instead generates code that constructs the keyword from the same four templates and calls Exec.
 * Only DefaultCodeBuilder is accepted for that.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	/// <summary>
	/// This is the class representation of the mirorel:validate element.  This
	/// class defines and implements the following attributes:
	///
	///     item    -    required unless attr is given
	///     attr    -    required unless item is given
	///     code    -    optional
	///     desc    -    optional
	///
	/// </summary>

	internal sealed class ValidateKeyword : KeywordBase
	{
		protected internal XmlElementNode Context;
		protected internal FormatTemplate ItemSource = null;
		protected internal FormatTemplate AttrSource = null;
		protected internal FormatTemplate CodeSource = null;
		protected internal FormatTemplate DescSource = null;

		public ValidateKeyword(XmlElementNode element)
		{
			Context = element;

			ListEnumerator attributes = Context.Attributes.CreateReader();
			while (attributes.HasMore())
			{
				XmlAttributeNode attribute = (XmlAttributeNode) attributes.NextItem();
				String name = attribute.GetLocalName();
				String value = attribute.GetValue();

				// Names are matched case-insensitively and partly by prefix. Any name starting
				// with "attr" sets AttrSource, and any starting with "desc" or "mes" sets
				// DescSource. An unknown name throws while parsing, and a repeated attribute keeps
				// its last value.
				name = name.ToLower();

				if (name.Equals("item"))
				{
					ItemSource = new FormatTemplate(value, Context);
				}
                else if (name.StartsWith("attr"))
				{
					AttrSource = new FormatTemplate(value, Context);
				}
				else if (name.Equals("code"))
				{
					CodeSource = new FormatTemplate(value, Context);
				}
                else if (name.StartsWith("desc") || name.StartsWith("mes"))
                {
					DescSource = new FormatTemplate(value, Context);
				}
				else
				{
                    throw new LocatedMirorelException("mirorel:validate", "Unknown attribute " + name + ".", Context);
				}
			}

			// Validate attributes
			if (AttrSource == null && ItemSource == null)
			{
                throw new LocatedMirorelException("mirorel:validate", "Attribute 'item' or 'attr' must be specified for mirorel:validate.", Context);
			}
		}

		public void Render(RequestContext request)
		{
			// The settings are flushed and the status code set before the check, so both happen
			// even when validation throws.
			request.FlushSettings();
			request.SetStatusCode(Context.Depth);
			ValidateKeyword.ValidateSettings(this, request);
		}

		public static void ValidateSettings(ValidateKeyword keyword, RequestContext request)
		{
			// flag stays true only while every check passes; the first failing check sets it
			// false.
			bool flag = true;
			string attrName = "";
			string itemName = "";
			AttributeItem item = null;
			if (keyword.ItemSource != null)
			{
				itemName = keyword.ItemSource.Evaluate(request);
				item = request.m(itemName);
			}
			if (keyword.AttrSource != null)
			{
				attrName = keyword.AttrSource.Evaluate(request);
				// A dotted attr names both item and attribute. itemName and attrName are
				// recomputed around dotIndex through StringUtil.h and StringUtil.u, overriding any
				// separate item attribute.
				int dotIndex = attrName.IndexOf('.');
				if (dotIndex >= 0)
				{
					itemName = StringUtil.h(attrName, 0, dotIndex);
					item = request.m(itemName);
					attrName = StringUtil.u(attrName, dotIndex + 1);
				}
                else if (keyword.ItemSource == null)
				{
					// With neither a dot nor an item attribute, the attribute is checked on
					// request.PeekOutput().
					item = request.PeekOutput();
				}
			}
			if (flag && item == null)
			{
				flag = false;
			}
			// With no attribute name, only the item's existence is checked. Otherwise the check
			// fails when the item has no such attribute, or when its value is empty.
			if (flag && !StringHelpers2.IsNullOrEmpty(attrName))
			{
				if (flag && item.GetAttrCount(attrName) <= 0)
				{
					flag = false;
				}
				if (flag)
				{
					flag = !StringHelpers2.IsNullOrEmpty(item.GetAttrValue(attrName));
				}
			}
			if (!flag)
			{
				String code = "mirorel:validate";
				if (keyword.CodeSource != null)
				{
					code = keyword.CodeSource.Evaluate(request);
				}
				// The default message names the attribute if one was given, else the item. For
				// example, a missing attr "email" gives "The email setting is required." with code
				// mirorel:validate. A desc template replaces the message entirely.
				String message = "The ";
				if (!StringHelpers2.IsNullOrEmpty(attrName))
				{
					message += attrName;
				}
				else
				{
					message += itemName;
				}
				message += " setting is required.";
				if (keyword.DescSource != null)
				{
					message = keyword.DescSource.Evaluate(request);
				}
				throw new LocatedMirorelException(code, message, keyword.Context);
			}
		}

		public void Execute(CodeBuilderBase c)
		{
			if (c is DefaultCodeBuilder)
			{
				this.WriteValidation((DefaultCodeBuilder) c);
			}
			else
			{
				c.ThrowNotSupported("mirorel:validate");
			}
		}

		/// <summary>
		/// Writes a description of the element when one exists, then the generated statement. That
		/// statement passes a new keyword built from all four templates, some possibly null,
		/// together with the context.
		/// </summary>
		private void WriteValidation(DefaultCodeBuilder c)
		{
			if (Context != null)
			{
				c.WriteDescription(Context).NewLine();
			}
            c.Write("MIRORELValidateKeyWord.Exec(");
            c.WriteConstructorCall("MIRORELValidateKeyWord", new object[] { ItemSource, AttrSource, CodeSource, DescSource }).Write(", ");
			c.WriteContext().Write(")").EndStatement();
		}
	}
}

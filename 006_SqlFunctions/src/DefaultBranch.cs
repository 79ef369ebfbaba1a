/*
 * Implements mirorel:default, which is valid only as a child of a mirorel:select element. Execute
 * flushes settings, sets the status code to the element depth and runs the keyword attached to
 * each child in order. Generate writes a marker comment followed by the code of each child, and
 * works only with DefaultCodeBuilder.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Microsoft.SqlServer.Server;

namespace SqlFunctions
{
	internal sealed class DefaultBranch : KeywordBase
	{
		private XmlElementNode node;

		public DefaultBranch(XmlElementNode element)
		{
			node = element;
			KeywordFactory.Create(node.GetParent());
			// Any other parent prefix fails at construction, with the parent named in the message.
			bool isSelect = node.GetParent().GetPrefix().Equals("mirorel:select");
			if (!isSelect)
			{
				throw new LocatedMirorelException("mirorel:default", "mirorel:default cannot be a child of " + node.GetParent().GetPrefix() + ".", node);
			}
		}

		public void Execute(RequestContext context)
		{
			context.FlushSettings();
			context.SetStatusCode(node.Depth);
			ObjectList children = node.GetChildren();
			ListEnumerator reader = children.CreateReader();
			while (reader.HasMore())
			{
				XmlElementNode child = (XmlElementNode)reader.NextItem();
				// Children that have no keyword in UserData are skipped rather than treated as
				// errors.
				KeywordBase keyword = (KeywordBase)child.UserData;
				bool isNull = keyword == null;
				if (!isNull)
				{
					keyword.Execute(context);
				}
			}
		}

		public void Generate(CodeBuilderBase builder)
		{
			bool notDefault = !(builder is DefaultCodeBuilder);
			if (!notDefault)
			{
				GenerateDefault((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.ThrowNotSupported("mirorel:default");
			}
		}

		private void GenerateDefault(DefaultCodeBuilder builder)
		{
			builder.WriteComment("mirorel:default").NewLine();
			ObjectList children = node.GetChildren();
			ListEnumerator reader = children.CreateReader();
			while (reader.HasMore())
			{
				XmlElementNode child = (XmlElementNode)reader.NextItem();
				KeywordBase keyword = (KeywordBase)child.UserData;
				bool isNull = keyword == null;
				if (!isNull)
				{
					keyword.Generate(builder);
				}
			}
		}
	}
}

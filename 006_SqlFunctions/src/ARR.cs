/*
 * Implements three SQL functions on ValidatedFunctionBase. Each one validates its arguments,
 * converts them through the shared static converter, and returns one value. WEEK and YEAR read
 * their first argument as a DateValue and return a part of it. XML_EXTRACT parses XML text,
 * selects nodes by XPath from the root element, and joins their inner texts into one delimited
 * string.
 */
using System;
using System.Data.SqlTypes;
using System.Data;
using System.Data.Common;
using System.Xml;

using EvdeFen.Sql;


namespace SqlFunctions
{
	/// <summary>
	/// Returns the week number of a date.
	/// </summary>
	class WeekFunction : ValidatedFunctionBase
	{
		public WeekFunction() : base("WEEK", 12, 1, 1)
		{
		}

		public override object Evaluate(object[] args)
		{
			base.ValidateArguments(args);
			// A null argument becomes a new DateValue() rather than an error, a string is parsed,
			// and a number is taken as ticks.
			DateValue dateExpr = ValidatedFunctionBase.converter.ToValue(args[0], new DateValue());
			object strValue = dateExpr.WeekOfYear();
			return strValue;
		}
	}

	/// <summary>
	///  Returns an node of the XML.
	/// </summary>
	class XmlExtractFunction2 : ValidatedFunctionBase
	{
		public XmlExtractFunction2() : base("XML_EXTRACT", 16, 2, 3)
		{
		}

		/// <summary>
		/// Evaluates this instance.
		/// </summary>
		public override object Evaluate(object[] args)
		{
      		base.ValidateArguments(args);

			// A null XML argument is rejected here, before any conversion or parsing.
			if (args[0] == null)
            	throw ErrorMessages.CreateError("Function",  ErrorMessages.Format("The parameter is not a valid value."));

			string strXml = ValidatedFunctionBase.converter.ToText(args[0], null);
			string strXpath = ValidatedFunctionBase.converter.ToText(args[1], null);
			string strDelim = "";
			
			// The delimiter is read only when all three arguments are passed, and an empty one
			// keeps the comma default.
			if (args.Length >= this.GetMaxArgs())
				strDelim = ValidatedFunctionBase.converter.ToText(args[2], null);

            ObjectList list = new ObjectList();
			
			string strDelim2 = ",";
    		// With an empty XPath nothing is parsed, and the empty list is still formatted and
    		// returned.
    		if (!Utilities.IsNullOrEmpty(strXpath))
			{
				if (!Utilities.IsNullOrEmpty(strDelim))
					strDelim2 = strDelim;

				try
				{
      				System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
					// Clearing the resolver keeps LoadXml from fetching external DTDs or entities.
					xmlDoc.XmlResolver = null;
					// XML 로드
                    xmlDoc.LoadXml(strXml);

					// 루트 엘리먼트 
                    XmlNode node = xmlDoc.DocumentElement;
					// Xpath로 지정한 노드들을 구하여
                    XmlNodeList xnl = node.SelectNodes(strXpath);
					// 루프를 돌면서 
                    foreach (XmlNode xn in xnl)
					{
					// 값을 결과 리스트에 추가 
                        list.Add(xn.InnerText);
                    }
			    }
				catch (Exception ex)
				{
					// Both parse and XPath errors are rethrown with the XPath text appended.
					throw ErrorMessages.CreateError("Function", ErrorMessages.Format("{0}  For xpath = {1}.", Utilities.GetMessage(ex), strXpath));
				}
			}

            // The node values are wrapped as one element of an outer list, so ToCsv receives them
            // as a single row.
            ObjectList list2 = new ObjectList();
            list2.Add(list);
            string strResult = Utilities.ToCsv(list2, strDelim2, false);
			object result = strResult;
			return result;
		}
	}

	/// <summary>
	///  Returns the YEAR part for a date.
	/// </summary>
	class YearFunction2 : ValidatedFunctionBase
	{
		public YearFunction2() : base("YEAR", 12, 1, 1)
		{
		}

		public override object Evaluate(object[] args)
		{
			base.ValidateArguments(args);
			DateValue dateExpr = ValidatedFunctionBase.converter.ToValue(args[0], new DateValue());
			object strValue = dateExpr.Year();
			return strValue;
		}
	}


}

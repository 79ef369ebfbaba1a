/*
 * Applies an XPath expression to XML text and joins the values read from the matching nodes into
 * one string. The first argument is the XML, the second the XPath, and an optional third the
 * separator, which defaults to a comma. The text is loaded into an XmlDocument, and nodes are
 * selected from its document element through Select.SelectNodes. For each node,
 * Publish.ReadInnerText's result is added to a list, which is then wrapped and passed to
 * StringUtil.Join. Any failure while loading, selecting or reading is rethrown as a function
 * exception that names the XPath.
 */
using System;
using System.Collections;

using System.Linq;
using Asn1Codec;
using MelmeTro;
using System.Collections.Generic;
using System.Xml;
using execmodel;
using MelmeTro.ApiOps;
using MelmeTro.ApiserverOps;

namespace EvdeFen.Functions
{
    public class XML_EXTRACT : DbFunction
    {
        public XML_EXTRACT() : base("XML_EXTRACT", 16, 2, 3)
        {
        }

        public override Object Evaluate(Object[] parameters)
        {
            Object node;
            IComparable xmlContent;
            IComparable xpath;
            IComparable separatorArg;
            IEnumerable xmlDoc;
            ArrayList values;
            IComparable sep;
            XmlNode xmlNode;
            IEnumerable navigator;
            Object error;
            Object resultValues;
            Object resultTxt;
            Object retVal;

            CheckParameters(parameters);

            // Only the XML argument is rejected when null; a null XPath or separator turns into an
            // empty string through GetValueAsString.
            if (parameters[0] == null)
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value.", new Object[0]), new Object[0]);
            xmlContent = Converter.GetValueAsString(parameters[0], null);
            xpath = Converter.GetValueAsString(parameters[1], null);
            separatorArg = "";
            // The separator is read only when the call supplies at least GetMaxArgs() arguments;
            // otherwise it stays empty and the comma default applies.
            if (parameters.Length >= GetMaxArgs())
                separatorArg = Converter.GetValueAsString(parameters[2], null);
            values = new ObjectStack2();
            sep = ",";
            // With an empty XPath, nothing is parsed, so even malformed XML raises no error and
            // the join runs over an empty list.
            if (!StringUtil.IsNullOrEmpty(xpath as string))
            {
                // An empty separator keeps the comma, so passing an empty third argument still
                // yields comma-separated output.
                if (!StringUtil.IsNullOrEmpty(separatorArg as string))
                    sep = separatorArg as string;
                try
                {
                    xmlNode = new XmlDocument();
                    // The XML text goes into the new XmlDocument through Keccak224Hash.LoadXmlText
                    // before its document element is taken as the root for selection.
                    Keccak224Hash.LoadXmlText<string, XmlDocument>(xmlNode as XmlDocument, xmlContent as string, 147, 251);
                    xmlDoc = ByteStream2.GetDocumentElement<XmlDocument>(xmlNode as XmlDocument, 946, '\u0383');
                    navigator = MelmeTro.ApiOps.Select.SelectNodes<string, XmlNode>(xmlDoc as XmlNode, xpath as string, 842, 886);
                    IEnumerator enumerator = Block8PaddedTransform.GetNodeEnumerator<XmlNodeList>(navigator as XmlNodeList, '4', 36);
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            node = (XmlNode) enumerator.Current;
                            SIGN.AddToList<ArrayList, Object>(values, MelmeTro.ApiserverOps.Publish.ReadInnerText<XmlNode>(node as XmlNode, 'ə', 513), 80, 'F');
                        }
                    }
                    finally
                    {
                        // Runs in the finally block, so the enumerator is disposed when it
                        // implements IDisposable, even if reading a node throws midway.
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null)
                            disposable.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                    // Any exception from the try block ends here, and its message is combined with
                    // the XPath in the pattern {0}  For xpath = {1}.
                    throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("{0}  For xpath = {1}.", StringUtil.GetErrorMessage(error as Exception), xpath as string), new Object[0]);
                }
            }
            // The collected values go into a fresh ObjectStack2, which is joined with sep; the
            // false flag is passed to StringUtil.Join unchanged.
            resultValues = new ObjectStack2();
            (resultValues as ObjectStack2).Add(values as ObjectStack2);
            resultTxt = StringUtil.Join(resultValues as ObjectStack2, (string) sep, false);
            retVal = resultTxt as string;
            return retVal;
        }
    }
}

/*
 * Sums numbers picked out of a JSON document by a path with an optional bracketed array selector.
 * GetValues turns the path into a reader node path and parses the selector into all, single or
 * range form. It then loads the document into a JsonTextReader and reads the text of each selected
 * array element in order. JSON_SUM and JSON_MIN fold those strings into one result. Elements whose
 * node is not found still take a slot as null, so callers must skip nulls.
 */
using System;
using System.Collections;
using System.Net.Sockets;

using MelmeTro;
using Asn1Codec;

namespace EvdeFen.Functions
{  
    public class JSON_SUM : DbFunction
    {
        public JSON_SUM() : base("JSON_SUM", Types.Double, 1, 2) { }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            string[] param = new string[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                object para = parameters[i];
                param[i] = Converter.GetValueAsString(para, null);
            }

            //Convert Path to combined path
            ArrayList a = GetValues(param);

            // Assigned only inside the loop, so when no entry is non-null the function returns
            // null, not 0. Unlike JSON_MIN, empty strings are not skipped here but passed to the
            // converter.
            object result = null;
            double sum = 0;

            foreach (string i in a)
            {
                if (i == null)
                    continue;

                try
                {
                    // Entries "1.5", null, "2" add up to 3.5; the null is skipped.
                    sum +=
                    Converter.GetValueAsDouble(i, 0);
                }
                catch (Exception)
                {
                    // Conversion failures are rethrown as a message that names the offending text.
                    throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The value {0} is not a numeric.", i));

                }

                result = sum;

            }
            return result;
        }

        /// <summary>
        /// Expects param[0] to be the JSON text and, when present, param[1] the path; extra entries
        /// are ignored. A null or empty document returns an empty collection without looking at the
        /// path.
        /// </summary>
        public static ObjectStack2 GetValues(string[] param)
        {
            try
            {
                var json = param[0];

                if (string.IsNullOrEmpty(json))
                    return new ObjectStack2();

                string path = "";

                if (param.Length >= 2)
                    path = param[1];

                // A path starting with '/' switches element numbering to 0-based; otherwise
                // elements are numbered from 1. The same flag is later passed to SetEscaped on the
                // reader.
                bool zeroBased = false;

                if (path.StartsWith("/", StringComparison.Ordinal))
                    zeroBased = true;

                //Strip the leading '$' character if present
                if (path.StartsWith("$", StringComparison.Ordinal))
                    path = path.Substring(1);

                string rawPath = "/json/";

                // Only the first '[' and the first ']' are used. When either is missing, the whole
                // path is treated as the array path and the selector stays empty, which selects
                // every element.
                int i1 = path.IndexOf("[", StringComparison.Ordinal), end = path.IndexOf("]", StringComparison.Ordinal);

                string path1 = null;
                string path2 = "";
                string arrayIndex = "";

                // Dots become '/' separators, e.g. "$.items[2].price" gives "/json/items/"
                // before the index and "/price" after it; without brackets the whole path is the
                // array path.
                path1 = (i1 != -1 && end != -1 ? path.Substring(0, i1) : path).Replace('.', '/');

                rawPath += path1;

                // Makes rawPath end with '/' before the element index is appended; an empty path
                // leaves rawPath as "/json/".
                if (!path1.EndsWith("/", StringComparison.Ordinal) && path1.Length > 0)
                {
                    rawPath += "/";
                }

                if (i1 != -1 && end != -1)
                {
                    string path2_Trim = path.Substring(end + 1).Replace('.', '/');

                    // The part after ']' is made to start with '/' so it can follow the "[n]"
                    // segment directly.
                    if (!path2_Trim.StartsWith("/", StringComparison.Ordinal) && path2_Trim.Length > 0)
                    {
                        path2 += "/";
                    }

                    path2 += path2_Trim;

                    // For "items[2].price", rawPath is "/json/items/", path2 is "/price" and
                    // arrayIndex is "2".
                    arrayIndex = path.Substring(i1 + 1, end - (i1 + 1));
                }


                // Selector forms: empty or "x" in any case selects every element, "a..b" selects
                // the inclusive range a to b, and anything else is read as a single element
                // number.
                bool ArrayAll = false; //"[]" or "[x]"
                bool ArrayRange = false; //"[0..3]"

                int sta = -1;
                int sto = -1;
                try
                {
                    if (arrayIndex.Length > 0)
                    {
                        int separator = arrayIndex.IndexOf("..", StringComparison.Ordinal);
                        if (separator > -1)
                        {

                            ArrayRange = true;
                            string s = arrayIndex.Substring(0, separator);
                            sta = Converter.GetValueAsInt(s, -1);
                            string o = arrayIndex.Substring(separator + 2);
                            // When the upper bound converts to -1, the loop below treats the range
                            // as having no upper limit.
                            sto = Converter.GetValueAsInt(o, -1);
                        }
                        else if (string.Equals(arrayIndex, "x", StringComparison.OrdinalIgnoreCase))
                        {
                            ArrayAll = true;
                        }
                        else
                        {
                            sta = Converter.GetValueAsInt(arrayIndex, -1);
                        }
                    }
                    else
                    {
                        ArrayAll = true;
                    }
                }
                catch (MIRORELException ex)
                {
                    // Only MIRORELException from the number conversions becomes an invalid path
                    // message; the outer catch wraps it again but keeps its message text.
                    throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Invalid path :{0}, {1}.", path, ex.Message));
                }

                // The document is appended and the numbering flag set before any lookup, because
                // every FindNode below queries this reader.
                JsonTextReader source = new JsonTextReader(null, new Object());

                source.SetUseCustomAwtEventQueue(true);
                source.AppendText(json);
                source.SetEscaped(zeroBased);

                ObjectStack2 retVal = new ObjectStack2();
                // The array node is found first only to learn how many children it has; each
                // selected child is then looked up again from the root by its full path.
                PathNode3 row = source.FindNode(rawPath);
                if (row != null)
                {
                    int count = row.ChildCount();

                    for (int i = 0; i < count; i++)
                    {
                        // With 1-based numbering and selector "[2..3]", i = 1 and i = 2 give index
                        // 2 and 3 and are taken, while i = 0 (index 1) is skipped.
                        int index = (zeroBased) ? i : i + 1;

                        bool take = false;
                        if (ArrayRange)
                        {
                            if (index >= sta)
                            {
                                if (index <= sto == true || sto == -1)
                                {
                                    take = true;
                                }
                            }
                        }
                        else
                        {
                            if (ArrayAll == true)
                            {
                                take = true;
                            }
                            else if (index == sta) //either -1 or value
                            {
                                take = true;
                            }
                        }



                        if (take)
                        {
                            string value = null;
                            // Builds a path such as "/json/items/[2]/price"; a missing node still
                            // adds null, so the collection keeps one entry per selected element.
                            PathNode3 mrow = source.FindNode(rawPath + "[" + index + "]" + path2);
                            if (mrow != null)
                            {
                                value = mrow.GetText();
                            }

                            retVal.Add(value);
                        }
                    }
                }

                return retVal;
            }
            catch (Exception ex)
            {
                // Every failure, including the localized ones above, leaves as a new function
                // exception that carries only the message text.
                throw FunctionExceptions.Exception("Function", ex.Message);
            }
        }
    }
}

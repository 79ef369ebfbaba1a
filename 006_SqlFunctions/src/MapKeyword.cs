/*
 * Copies attribute values from a source item to a target item of a request context, following a
 * parsed list of name pairs. The constructor collects three format templates from the attributes.
 * ApplyMap evaluates them per call and parses the mapping string into mapper, keeping the parsed
 * result on the instance unless the map template is deferred. It then copies each pair's values
 * through CopyValues, which numbers every copied value. WriteTo emits a call to
 * MIRORELMapKeyWord.Exec, for DefaultCodeBuilder only.
 */
namespace SqlFunctions
{
    /// <summary>
    /// Handler for mirorel:map. It copies attribute values from one item to another by a mapping string
    /// of name pairs; one aggregate pair that maps "a:*" to "b:*" is also accepted.
    /// </summary>
    internal sealed class MapKeyword : KeywordBase
    {
        private FormatTemplate fromTemplate;
        private FormatTemplate toTemplate;
        private FormatTemplate mapTemplate;
        private XmlElementNode element;
        /// <summary>
        /// Both fields persist across ApplyMap calls on the same instance and are rebuilt only
        /// under the condition checked in ApplyMap.
        /// </summary>
        internal ExtraInfoMap mapper = null;
        internal string mapSpec = null;
		
        public MapKeyword(XmlElementNode node)
        {
            this.element = node;
			
            for (var reader = this.element.Attributes.CreateReader(); reader.HasMore(); )
            {
                XmlAttributeNode attribute = (XmlAttributeNode) reader.NextItem();
                string name = attribute.GetLocalName();
                string value = attribute.GetValue();
				
                // For example, "from" and "input" both set the source template, and "to" and
                // "output" both set the target. A repeated attribute replaces the earlier
                // template.
                if (name.Equals("from") || name.StartsWith("in"))
                {
                    this.fromTemplate = new FormatTemplate(value, this.element);
                }
                else
                    if (name.Equals("to") || name.StartsWith("out"))
                    {
                        this.toTemplate = new FormatTemplate(value, this.element);
                    }
                    else
                        if (name.Equals("map"))
                        {
                            this.mapTemplate = new FormatTemplate(value, this.element);
                        }
                        else
                        {
                            throw new LocatedMirorelException("mirorel:map", "Unknown attribute \"" + name + "\".", this.element);
                        }
            }
			
            // All three templates are required, so an element missing any of them fails at
            // construction, before it ever runs.
            if (this.fromTemplate == null || this.toTemplate == null || this.mapTemplate == null)
            {
                throw new LocatedMirorelException("mirorel:map", "The \"from\", \"to\" and \"map\" attributes must be specified.", this.element);
            }
        }

        private static void CopyValues(string source, string destination, AttributeItem from, AttributeItem to)
        {
            // When FindValues returns null, nothing is written to the target.
            ObjectList values = from.FindValues(source, true);
            if (values == null)
            {
                return;
            }
            for (int index = 0; index < values.GetCount(); index++)
            {
                // Values are numbered from 1. For example, two values "x" and "y" found under the
                // source become destination#1 = "x" and destination#2 = "y".
                to.SetAttr(destination + "#" + (index + 1), (string) values.GetAt(index));
            }
        }

        public void Execute(RequestContext context)
        {
            context.FlushSettings();
            context.SetStatusCode(this.element.Depth);
            MapKeyword.ApplyMap(this, context);
        }

        public static void ApplyMap(MapKeyword keyword, RequestContext context)
        {
            // The source item must already exist and is never created; the target below is created
            // when missing.
            var source = context.GetItem(keyword.fromTemplate.Evaluate(context));
            if (source == null)
            {
                throw new LocatedMirorelException("mirorel:map", "The input item " + keyword.fromTemplate.Evaluate(context) + " could not be found.", keyword.element);
            }
            var target = context.GetOrCreateItem(keyword.toTemplate.Evaluate(context));
			
            // With a template that is not deferred, the string is parsed on the first call only. A
            // deferred template is evaluated and parsed again on every call.
            if (keyword.mapSpec == null || keyword.mapTemplate.IsDeferred())
            {
                keyword.mapSpec = keyword.mapTemplate.Evaluate(context);
                keyword.mapper = new ExtraInfoMap();
                string key = null;
                var token = new System.Text.StringBuilder();
                // Tokens alternate between the two states, starting with the first name of a pair.
                int expectKey = 1; int expectValue = 2; int state = 1;
                for (int index = 0; index < keyword.mapSpec.Length; index++)
                {
                    char ch = keyword.mapSpec[index];
                    // Letters, digits and the characters : @ # _ * build a token; any other
                    // character ends the current token, and a run of such characters counts as one
                    // separator. For example, "a:x -> b:y, c z" passes (a:x, b:y) and then (c, z)
                    // to mapper.a.
                    if (ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z' || ch >= '0' && ch <= '9' || ch == ':' || ch == '@' ||
                        ch == '#' || ch == '_' || ch == '*')
                    {
                        token.Append(ch);
                    }
                    else
                        if (!token.ToString().Equals(""))
                        {
                            if (state == expectKey)
                            {
                                state = expectValue;
                                key = token.ToString();
                                token.Length = 0;
                            }
                            else
                            {
                                state = expectKey;
                                keyword.mapper.a(key, token.ToString());
                                token.Length = 0;
                            }
                        }
                }
				
                // A final token completes a pair only in the value state. A lone trailing name, or
                // a name left without its partner at the end, makes the string invalid. An empty
                // string yields no pairs and no error.
                if (!token.ToString().Equals(""))
                {
                    if (state != expectValue)
                    {
                        throw new LocatedMirorelException("mirorel:map", "Invalid map string.", keyword.element);
                    }
                    keyword.mapper.a(key, token.ToString());
                }
                else
                    if (state == expectValue)
                    {
                        throw new LocatedMirorelException("mirorel:map", "Invalid map string.", keyword.element);
                    }
            }
			
            bool aggregate = false;
            for (var reader = keyword.mapper.q(); reader.HasMore(); )
            {
                // The check runs at the start of each later iteration, so the error is raised when
                // any pair follows one whose source contains a star.
                if (aggregate)
                {
                    throw new LocatedMirorelException("mirorel:map",
                        "The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.", keyword.element);
                }
				
                string destination = (string) reader.NextItem();
                string sourceName = (string) keyword.mapper.l(destination);
                					
                var destinationStar = destination.IndexOf('*');
                var sourceStar = sourceName.IndexOf('*');
                // When the source contains a star, the destination must contain one too. For each
                // name returned by GetAttrValues, the new name joins text from StringUtil.h before
                // the destination's star with text from StringUtil.u at the source's star
                // position.
                if (sourceStar != -1)
                {
                    aggregate = true;
                    if (destinationStar == -1)
                    {
                        throw new LocatedMirorelException("mirorel;map",
                            "If the source maps to more than one attribute, the destination cannot be a single attribute.",
                            keyword.element);
                    }
                    ObjectList names = source.GetAttrValues(sourceName);
                    for (int index = 0; index < names.GetCount(); index++)
                    {
                        var name = "";
                        name += StringUtil.h(destination, 0, destinationStar);
                        string attributeName = (string) names.GetAt(index);
                        name += StringUtil.u(attributeName, sourceStar);
                        MapKeyword.CopyValues(attributeName, name, source, target);
                    }
                }
                else
                {
                    MapKeyword.CopyValues(sourceName, destination, source, target);
                }
            }
        }
		
        public void WriteTo(CodeBuilderBase builder)
        {
            if (builder is DefaultCodeBuilder defaultBuilder)
            {
                this.WriteCode(defaultBuilder);
            }
            else
            {
                builder.ThrowNotSupported("mirorel:map");
            }
        }

        /// <summary>
        /// The element description, when present, is written first. The generated call builds a new
        /// MIRORELMapKeyWord from the three templates, not from this instance's parsed mapper.
        /// </summary>
        private void WriteCode(DefaultCodeBuilder builder)
        {
            if (this.element != null)
            {
                builder.WriteDescription(this.element).NewLine();
            }
            builder.Write("MIRORELMapKeyWord.Exec(");
            builder.WriteConstructorCall("MIRORELMapKeyWord", this.fromTemplate, this.toTemplate, this.mapTemplate).Write(", ");
            builder.WriteContext().Write(")").EndStatement();
        }
    }
}

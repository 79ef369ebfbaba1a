/*
 * Wraps one OData entry that comes either from a JSON object (the first constructor, which alone
 * sets state.t to true) or from an Atom XML element held by the AtomFeedEntry base, and gives both
 * the same read interface: the getters u, J, i, v, L, O and S branch on state.t. Property lists
 * are built on first use into state.Q, by a() for JSON or WO() for XML. Link, etag and edit-link
 * data go into gmm, F and state.W through B() or Wv(). jc and Q(path, value) drop these caches so
 * the next read rebuilds them. T() writes the entry as Atom XML, and WL() hands the property list
 * to an RTa writer.
 */
using System;
using System.Collections;
using System.Text;

namespace kwo170n

{
    internal sealed class RTY : AtomFeedEntry

    {
        //fields
        private string basePath;
        /// <summary>
        /// Per-entry state: Q caches the property list, W the edit link, t picks JSON mode, J is
        /// the JSON root and i is the context string that BuildEntryId reads.
        /// </summary>
        private Sd.aab state;
        /// <summary>
        /// These three values are what K returns and what metadataLevel holds; only the
        /// MetadataFull value changes behaviour, in J().
        /// </summary>
        private static int MetadataMinimal = 0;
        private static int MetadataFull = 1;
        private static int MetadataNone = 2;
        private static string TitleProperty = "title";
        private static string MetadataMarker = "$metadata#";
        private static string ODataIdAnnotation = "@odata.id";
        private static string ODataTypeAnnotation = "@odata.type";
        private static string ODataEtagAnnotation = "@odata.etag";
        private static string ODataEditLinkAnnotation = "@odata.editLink";
        private static string ODataMediaEtagAnnotation = "@odata.mediaEtag";
        private static string ODataMediaEditLinkAnnotation = "@odata.mediaEditLink";
        private int metadataLevel = MetadataMinimal;

        //methods
        internal RTY(RpR jsonItem, int entityKey, string entitySet, string basePathValue, int metadataLevelValue, string odataContext, string editLink)


        {
            // The same reset block opens all three constructors, so every cache starts null and
            // state.t starts false before any mode-specific value is assigned.
            state = new Sd.aab();
            ObjectVector oPresultModel = null;
            state.Q = oPresultModel;
            gmm = null;
            string oPresultODataId = null;
            state.W = oPresultODataId;
            F = null;
            basePath = null;
            bool isnewmode = false;
            state.t = isnewmode;
            RpR oPresultJsonItem = null;
            state.J = oPresultJsonItem;
            gmn = 0;
            entitySetName = "";
            metadataLevel = MetadataMinimal;
            string oPresultODataType = null;
            state.i = oPresultODataType;

            // Setting state.t last switches every branching getter to its JSON path. state.W
            // starts as the given edit link, and B() may later replace it with the @odata.editLink
            // annotation.
            basePath = basePathValue;
            state.J = jsonItem;
            gmn = entityKey;
            entitySetName = entitySet;
            metadataLevel = metadataLevelValue;
            state.i = odataContext;
            state.W = editLink;
            state.t = true;

        }



        /// <summary>
        /// The full marker is tested first, so a string on which both DeleteTable.t tests return
        /// zero or more yields MetadataFull. A string that matches neither marker falls back to
        /// MetadataMinimal.
        /// </summary>
        public static int K(string s)


        {
            return MelmeTro.OdataOps.DeleteTable.t<string, string>(s, "odata.metadata=full", 361, 291) >= 0 ? MetadataFull : MelmeTro.OdataOps.DeleteTable.t<string, string>(s, "odata.metadata=none", 352, 298) >= 0 ? MetadataNone : MetadataMinimal;

        }



        /// <summary>
        /// Reports the mode flag, which is true only for entries built by the JSON constructor.
        /// </summary>
        public bool Q()


        {
            return state.t;

        }



        /// <summary>
        /// In JSON mode a missing property reads as "" through GetJsonProperty, not null.
        /// </summary>
        public string u(string s)


        {
            return state.t ? GetJsonProperty(s) : y(s);

        }



        /// <summary>
        /// For minimal or none metadata, the JSON id is derived by BuildEntryId, which returns ""
        /// when state.i is unusable. In XML mode the value of ff() is used instead.
        /// </summary>
        public string J()


        {
            return state.t ? metadataLevel == MetadataFull ? GetJsonProperty(ODataIdAnnotation) : BuildEntryId() : (string)ff();

        }



        /// <summary>
        /// In JSON mode the title is the plain "title" member of the object and not an annotation.
        /// </summary>
        public string i()


        {
            return state.t ? GetJsonProperty(TitleProperty) : fO();

        }



        /// <summary>
        /// JSON entries report the entitySetName given to the constructor, and XML entries report
        /// whatever fP() yields.
        /// </summary>
        public string v()


        {
            return state.t ? entitySetName : (string)fP();

        }



        public string L()


        {
            return state.t ? GetJsonProperty(ODataTypeAnnotation) : base.O();

        }



        /// <summary>
        /// Both branches fill gmm and may set F and state.W as a side effect, which WJ and Wi rely
        /// on.
        /// </summary>
        public ObjectVector O()


        {
            return state.t ? B() : Wv();

        }



        /// <summary>
        /// Both branches fill and return state.Q; WL, T and Q(path, value) depend on this call to
        /// get the list rebuilt.
        /// </summary>
        public ObjectVector S()


        {
            return state.t ? a() : WO();

        }



        /// <summary>
        /// The list is built only once while state.Q is null, so repeated calls return the same
        /// cached ObjectVector until jc or Q(path, value) clears it. With no JSON root the result
        /// stays null.
        /// </summary>
        public ObjectVector a()


        {
            // Both conditions are needed: a non-null cache means it is already loaded, and a null
            // root leaves nothing to read.
            if (state.Q == null && state.J != null)
            {
                state.Q = new ObjectVector();
                if (state.J != null)
                {
                    LoadJsonProperties(state.J, "");
                }
            }

            return state.Q;

        }



        /// <summary>
        /// Walks the top-level members of the JSON root, from state.J.m() and then along Q(), but
        /// only to pick up the edit link and etag. In this path gmm is created but receives no
        /// entries, so the returned list is empty for JSON entries.
        /// </summary>
        public ObjectVector B()


        {
            string propertyName;
            string propertyValue;
            string sPValue;
            RpR iPObject;

            if (gmm == null)
            {
                gmm = new ObjectVector();
                if (state.J != null)
                {
                    iPObject = state.J.m() as RpR;
                    while (iPObject != null)
                    {
                        propertyName = iPObject.u();
                        propertyValue = iPObject.D();
                        // Only names for which TextByteUtil.ca is false and RBg.m returns '@' are
                        // examined here. This is the exact opposite of the filter in
                        // LoadJsonProperties, so annotations and data properties are read by
                        // separate passes.
                        if (!(TextByteUtil.ca(propertyName) || RBg.m<string>(propertyName, 0, '\u0005', '\t') != '@'))
                        {
                            // The edit link always overwrites state.W, including a value passed to
                            // the constructor.
                            if (StringEqualsProxy.Q<string, string>(propertyName, ODataEditLinkAnnotation, 541, 551))
                            {
                                state.W = propertyValue;
                                // The etag is searched from the edit-link annotation onward; one
                                // placed elsewhere is read by its own branch below.
                                sPValue = FindAnnotationValue(iPObject, ODataEtagAnnotation);
                                // F is written only when RTL.Do rejects the found value and
                                // accepts the current F, so the first etag that passes this test
                                // is not overwritten by a later one.
                                if (!(RTL.Do(sPValue) || !RTL.Do(F)))
                                {
                                    F = sPValue;
                                }
                            }
                            else if (StringEqualsProxy.Q<string, string>(propertyName, ODataMediaEditLinkAnnotation, 1021, 967))
                            {
                                // The media etag is searched forward from the media edit-link
                                // member, in the same way as the plain etag in the branch above.
                                sPValue = FindAnnotationValue(iPObject, ODataMediaEtagAnnotation);
                                if (!(RTL.Do(sPValue) || !RTL.Do(F)))
                                {
                                    F = sPValue;
                                }
                            }
                            else if (StringEqualsProxy.Q<string, string>(propertyName, ODataEtagAnnotation, 541, 551))
                            {
                                // A standalone @odata.etag member is kept under the same rule, so
                                // whichever qualifying etag the walk meets first wins.
                                if (!(RTL.Do(propertyValue) || !RTL.Do(F)))
                                {
                                    F = propertyValue;
                                }
                            }
                        }

                        iPObject = iPObject.Q() as RpR;
                    }
                }
            }

            return gmm;

        }



        /// <summary>
        /// Linear forward walk along Q() from the given node itself, comparing u() with the name
        /// and returning D() of the first match. It returns null when nothing matches, which
        /// differs from the "" that GetJsonProperty gives for a missing member.
        /// </summary>
        private string FindAnnotationValue(RpR node, string name)


        {
            for (RpR current = node; current != null; current = current.Q() as RpR)
            {
                if (StringEqualsProxy.Q<string, string>(current.u(), name, 110, 84))
                {
                    return current.D();
                }
            }

            return null;

        }



        /// <summary>
        /// Derives an entry id from the context string in state.i and the key gmn by splicing
        /// "(key)" in after the entity-set segment that follows the $metadata# marker.
        /// </summary>
        private string BuildEntryId()


        {
            int iMetadataIndex;
            int iForwardSlashIndex;
            StringBuilder oPSB2;

            // No context means no id; this also guards the index searches below.
            if (TextByteUtil.ca(state.i))
            {
                return "";
            }

            iMetadataIndex = MelmeTro.OdataOps.DeleteTable.t<string, string>(state.i, MetadataMarker, 877, 807);
            if (iMetadataIndex >= 0)
            {
                // The slash search starts at the marker, so it finds the end of the entity-set
                // segment and not slashes in the service root before it.
                iForwardSlashIndex = SY.n<string>(state.i, '/', iMetadataIndex, 477, 402);
                if (iForwardSlashIndex < 0)
                {
                    // When no slash follows the marker, aR.h on state.i supplies the end index, so
                    // the spans below run to that point.
                    iForwardSlashIndex = aR.h<string>(state.i, '̒', 'ͷ');
                }

                // In order, the builder receives the Sk span of state.i from 0 to the marker
                // index, the span from just past the marker (its aR.h length added) to the slash
                // index, '(', gmn, ')', and the BI part of state.i from the slash index on.
                oPSB2 = new StringBuilder();
                EpY.j<StringBuilder, string>(oPSB2, TextByteUtil.Sk(state.i, 0, iMetadataIndex), 6, '\u0018');
                EpY.j<StringBuilder, string>(oPSB2, TextByteUtil.Sk(state.i, iMetadataIndex + aR.h<string>(MetadataMarker, 'W', '2'), iForwardSlashIndex), 466, 'ǌ');
                Rkp.R<StringBuilder>(oPSB2, '(', 856, 863);
                pE.A<StringBuilder>(oPSB2, gmn, 368, 367);
                oPSB2.Append(')');
                oPSB2.Append(TextByteUtil.BI(state.i, iForwardSlashIndex));
                return oPSB2.ToString();
            }

            return "";

        }



        /// <summary>
        /// Dereferences state.J without a check, so it must only run in JSON mode with a non-null
        /// root. A member that is absent or not an RpR yields "".
        /// </summary>
        private string GetJsonProperty(string s)


        {
            RpR oPojSonValueProperty = state.J.a(s) as RpR;
            return oPojSonValueProperty != null ? oPojSonValueProperty.D() : "";

        }



        /// <summary>
        /// Flattens a JSON object into RTX rows in state.Q. Nested members recurse with their name
        /// added to the path, and leaves become rows carrying a path-like name, value, null flag,
        /// type and a location built from basePath.
        /// </summary>
        private void LoadJsonProperties(RpR node, string parentPath)


        {
            int index;
            string path;
            RpR child;
            string pendingName;
            string pendingType;
            string typeName;
            string propertyName;
            int annotationIndex;
            string propertyValue;
            RTX item;

            if (node == null)
            {
                return;
            }

            // index stays 0 for ordinary objects. It becomes positive only when the node's y() is
            // 1 and a parent path exists, and then each child gets a numbered path segment.
            index = 0;
            path = parentPath;
            if (!RTL.Do(path))
            {
                if (node.y() == 1)
                {
                    path = SystemCertificateStore.B(new object[]
                    {
                        path,
                        "/[",
                        ++index,
                        "]"
                    }, 'ʉ', 685);
                }
                else if (!FRC.F<string, string>(parentPath, "/", 575, 517))
                {
                    // A non-empty path that FRC.F reports as not ending in "/" gets one "/" added,
                    // so child names can be joined on directly.
                    path = TwoPartConcatProxy.B<string, string>(path, "/", 'ž', 366);
                }
            }

            child = node.m() as RpR;
            pendingName = null;
            pendingType = null;
            typeName = null;
            while (child != null)
            {
                // Members with children of their own are descended into instead of becoming rows;
                // their name is added to the path without a trailing separator, which the
                // recursive call adds itself.
                if (child.O() > 0)
                {
                    LoadJsonProperties(child, TwoPartConcatProxy.B<string, string>(path, child.u(), '9', 41));
                }
                else
                {
                    propertyName = child.u();
                    // Names for which ca is false and RBg.m returns '@' are whole annotations and
                    // are skipped; B() reads those.
                    if (!(TextByteUtil.ca(propertyName) || RBg.m<string>(propertyName, 0, 'Ŏ', 'ł') != '@'))
                    {
                        child = child.Q() as RpR;
                        continue;
                    }

                    // A positive index means an '@' after the first character, as in a
                    // property-level annotation such as a name followed by "@odata.type".
                    annotationIndex = StringIndexOfProxy.V<string>(propertyName, '@', '͆', 779);
                    if (annotationIndex > 0)
                    {
                        // Only the type annotation is kept: the part before the '@' and the
                        // annotation value wait in pendingName and pendingType until the property
                        // they name is reached.
                        if (StringEqualsProxy.Q<string, string>(TextByteUtil.BI(propertyName, annotationIndex), "@odata.type", 945, 907))
                        {
                            pendingName = TextByteUtil.Sk(propertyName, 0, annotationIndex);
                            pendingType = child.D();
                        }

                        // Any other property-level annotation is dropped without creating a row.
                        child = child.Q() as RpR;
                        continue;
                    }

                    // The saved type applies only if the very next data property has the pending
                    // name. It is then consumed, so it cannot apply to a later property.
                    if (!(pendingName == null || !StringEqualsProxy.Q<string, string>(propertyName, pendingName, 390, 444)))
                    {
                        typeName = pendingType;
                        // A type for which Fwa.K reports a leading "#" is passed through
                        // TextByteUtil.BI from position 1 before it is stored.
                        if (Fwa.K<string, string>(typeName, "#", 'ɳ', 560))
                        {
                            typeName = TextByteUtil.BI(typeName, 1);
                        }

                        pendingName = null;
                        pendingType = null;
                    }
                    else
                    {
                        // Without an annotation, only y() values 3 and 4 give an implied type
                        // ("Int32" and "Boolean"); all other kinds leave the type null, so T()
                        // writes no type attribute for them.
                        switch (child.y())
                        {
                            case 3:
                                typeName = "Int32";
                                break;
                            case 4:
                                typeName = "Boolean";
                                break;
                            default:
                                typeName = null;
                                break;
                        }
                    }

                    propertyValue = child.D();
                    item = new RTX();
                    item.sn(TwoPartConcatProxy.B<string, string>(path, propertyName, 'ü', 236));
                    item.so(propertyValue);
                    // The null flag is set when RTL.y matches the value against "null".
                    item.sG(RTL.y(propertyValue, "null"));
                    item.sd(typeName);
                    item.sq(RvB.J<string, string, string>(basePath, path, propertyName, 'ƻ', 397));
                    // JSON rows carry no attribute text; only the XML loader fills this field.
                    item.sp(null);
                    ListAddProxy.R<object, ArrayList>(state.Q, item, 410, 505);
                }

                // For numbered children the path is rebuilt from parentPath after each member.
                // With parentPath "Items" the second child gets "Items/[2]" and the third
                // "Items/[3]".
                if (index > 0)
                {
                    path = string.Concat(new object[]
                    {
                        parentPath,
                        "/[",
                        ++index,
                        "]"
                    });
                }

                child = child.Q() as RpR;
            }
        }



        /// <summary>
        /// Leaves state.t false and basePath null, so the branching getters go to their XML paths.
        /// </summary>
        internal RTY()


        {
            state = new Sd.aab();
            ObjectVector oPresultModel = null;
            state.Q = oPresultModel;
            gmm = null;
            string oPresultODataId = null;
            state.W = oPresultODataId;
            F = null;
            basePath = null;
            bool isnewmode = false;
            state.t = isnewmode;
            RpR oPresultJsonItem = null;
            state.J = oPresultJsonItem;
            gmn = 0;
            entitySetName = "";
            metadataLevel = MetadataMinimal;
            string oPresultODataType = null;
            state.i = oPresultODataType;
        }



        /// <summary>
        /// The XML element goes to the base class; this constructor stores only basePath, and
        /// state.t stays false, so XML branches are used.
        /// </summary>
        internal RTY(RaF parent, RaF element, int version, string entitySet, string basePathValue) : base(parent, element, version, entitySet)


        {
            state = new Sd.aab();
            ObjectVector oPresultModel1 = null;
            state.Q = oPresultModel1;
            gmm = null;
            string oPresultODataId = null;
            state.W = oPresultODataId;
            F = null;
            basePath = null;
            bool isnewmode = false;
            state.t = isnewmode;
            RpR oPresultJsonItem = null;
            state.J = oPresultJsonItem;
            gmn = 0;
            entitySetName = "";
            metadataLevel = MetadataMinimal;
            string oPresultODataType = null;
            state.i = oPresultODataType;
            basePath = basePathValue;
        }



        /// <summary>
        /// F is set to "" before O() so the result stays non-null when no etag is found. O()
        /// rescans only while gmm is null, so after jc has cleared both, the next call scans again.
        /// </summary>
        public string WJ()


        {
            if (F == null)
            {
                F = "";
                this.O();
            }

            return F;

        }



        /// <summary>
        /// Sets the etag directly. It is not cleared by a later O() scan, because the scans only
        /// fill F when RTL.Do accepts its current value.
        /// </summary>
        public void S(string s)


        {
            F = s;

        }



        /// <summary>
        /// Uses the same lazy pattern as WJ: state.W is given "" first, then O() may replace it
        /// with the edit link found by B() or Wv().
        /// </summary>
        public string Wi()


        {
            if (state.W == null)
            {
                string sRESULT = "";
                state.W = sRESULT;
                this.O();
            }

            return state.W;

        }



        /// <summary>
        /// After the base update, all four caches are cleared, so properties, links, edit link and
        /// etag are rebuilt from the new content on the next read.
        /// </summary>
        public override void jc(string s)


        {
            base.jc(s);
            state.Q = null;
            gmm = null;
            state.W = null;
            F = null;

        }



        /// <summary>
        /// Component 0 combines base.J() and C() in the form "name &lt;email&gt;": each part is
        /// added only when RTL.Do rejects it, so an empty email gives just the name. Component 1 is
        /// base.J(), 2 is C(), and any other value gives "".
        /// </summary>
        public string v(int i)


        {
            string result;
            string d;
            IComparable oCompUserEmail;

            if (i == 0)
            {
                result = "";
                d = base.J();
                oCompUserEmail = this.C();
                if (!RTL.Do(d))
                {
                    result = TwoPartConcatProxy.B<string, string>(result, d, 'ͩ', 889);
                }

                if (!RTL.Do(oCompUserEmail as string))
                {
                    result = TwoPartConcatProxy.B<string, string>(TwoPartConcatProxy.B<string, string>(result, " <", 'ͮ', 894), oCompUserEmail as string, 't', 100);
                    result = TwoPartConcatProxy.B<string, string>(result, ">", 'ȟ', 527);
                }

                return result;
            }

            if (i == 1)
            {
                return base.J();
            }

            return i == 2 ? this.C() : "";

        }



        /// <summary>
        /// Inverse of v(int): for component 0 the text is split at " &lt;" and "&gt;". If either
        /// marker is missing, the whole text goes to C and m gets "". Components 1 and 2 set one
        /// part directly, and other values do nothing.
        /// </summary>
        public void w(int i, string sPComponent)


        {
            int iOpenIndex;
            int iCloseIndex;

            if (i == 0)
            {
                iOpenIndex = MelmeTro.OdataOps.DeleteTable.t<string, string>(sPComponent, " <", 234, 160);
                iCloseIndex = MelmeTro.OdataOps.DeleteTable.t<string, string>(sPComponent, ">", 444, 502);
                if (iOpenIndex == -1 || iCloseIndex == -1)
                {
                    this.C(sPComponent);
                    m("");
                    return;
                }

                this.C(TextByteUtil.Sk(sPComponent, 0, iOpenIndex));
                // The +2 steps past the two characters of " <", so for "Name <mail>" the second
                // part starts at index 6 and ends at the ">" at index 10.
                m(TextByteUtil.Sk(sPComponent, iOpenIndex + 2, iCloseIndex));
            }
            else if (i == 1)
            {
                this.C(sPComponent);
            }
            else if (i == 2)
            {
                m(sPComponent);
            }
        }



        /// <summary>
        /// XML counterpart of B(): it scans the element children of entryNode named "link". Links
        /// whose rel passes the Fwa.K test become RTO entries in gmm, and the "edit" and
        /// "edit-media" links set state.W and F instead.
        /// </summary>
        public ObjectVector Wv()


        {
            RaF rP;
            string relAttr;
            string hrefAttr;

            if (gmm == null)
            {
                gmm = new ObjectVector();
                if (entryNode != null)
                {
                    rP = entryNode.m() as RaF;
                    while (rP != null)
                    {
                        if (RTL.y("link", rP.a()))
                        {
                            relAttr = GetAttribute(rP, "rel");
                            hrefAttr = GetAttribute(rP, "href");
                            // Links without a rel attribute are ignored. GetAttribute returns ""
                            // and not null for a missing attribute, so this test passes whenever f
                            // finds nothing.
                            if (relAttr != null)
                            {
                                if (Fwa.K<string, string>(relAttr, "http://schemas.microsoft.com", 'ǹ', 442))
                                {
                                    ListAddProxy.R<object, ArrayList>(gmm, new RTO(GetAttribute(rP, AtomFeedEntry.Qp), hrefAttr, relAttr), 116, 23);
                                }
                                else if (StringEqualsProxy.Q<string, string>(relAttr, "edit", 697, 643))
                                {
                                    state.W = hrefAttr;
                                    // Uses the same first-wins etag rule as the JSON path: the
                                    // etag attribute replaces F only while RTL.Do accepts F.
                                    if (!(RTL.Do(GetAttribute(rP, "etag")) || !RTL.Do(F)))
                                    {
                                        F = GetAttribute(rP, "etag");
                                    }
                                }
                                else if (StringEqualsProxy.Q<string, string>(relAttr, "edit-media", 214, 236) && !(RTL.Do(GetAttribute(rP, "etag")) || !RTL.Do(F)))
                                {
                                    F = GetAttribute(rP, "etag");
                                }
                            }
                        }

                        rP = rP.S() as RaF;
                    }
                }
            }

            return gmm;

        }



        /// <summary>
        /// Calls S() first so state.Q is loaded in either mode, then converts each RTX row to an
        /// RTB built from its D(), X() and O() values and lets RTa.T produce the bytes. An entry
        /// with no root leaves state.Q null, and then the loop cannot run.
        /// </summary>
        public byte[] WL()


        {
            RTa oWriter = new RTa();
            this.S();
            ObjectVector xOResultDataList = new ObjectVector();
            for (int index = 0; index < state.Q.v(); ++index)
            {
                RTX row = (RTX)state.Q.r(index);
                RTB binding = new RTB(row.D(), row.X(), row.O());
                ListAddProxy.R<object, ArrayList>(xOResultDataList, binding, 346, 313);
            }

            return (byte[])oWriter.T(xOResultDataList);

        }



        /// <summary>
        /// Writes the entry as an Atom XML document: namespace declarations, then id, title, the
        /// AtomFeedEntry.QQ text, author, optional links, category, and a content element holding
        /// the sorted properties. The version argument picks the namespace set and the category
        /// scheme.
        /// </summary>
        public byte[] T(ObjectVector namespaces, bool includeLinks, int version)


        {
            var oRaLme = new RaL(null, new object());
            oRaLme.X(" ");
            string strFedataVer = GetMetadataNamespace(version);
            string strFedataNs = GetDataNamespace(version);
            string strAtomNs;
            string strComposedNs;
            string strEdmNs;
            string strXmlnsHeader;
            string strValue;

            // A null or empty namespace list is replaced by three defaults: Atom with no prefix,
            // the data namespace as "d" and the metadata namespace as "m". A caller-supplied list
            // is written exactly as given.
            if (namespaces == null || namespaces.v() <= 0)
            {
                if (namespaces == null)
                {
                    namespaces = new ObjectVector();
                }

                ListAddProxy.R<object, ArrayList>(namespaces, new Rag("http://www.w3.org/2005/Atom", ""), 279, 372);
                ListAddProxy.R<object, ArrayList>(namespaces, new Rag(strFedataNs, "d"), 567, 596);
                ListAddProxy.R<object, ArrayList>(namespaces, new Rag(strFedataVer, "m"), 616, 523);
            }

            strAtomNs = "";
            strComposedNs = "";
            strEdmNs = "";
            oRaLme.D("1.0", true, true);
            // An entry element with no namespace is given the Atom namespace before it is written.
            if (RTL.Do(entryNode.v()))
            {
                entryNode.J("http://www.w3.org/2005/Atom");
            }

            oRaLme.f(entryNode.J(), entryNode.v());
            // Each namespace is declared as "xmlns" or "xmlns:prefix". The prefixes of the Atom,
            // data and metadata namespaces are captured so that later element names can use them.
            for (int index = 0; index < namespaces.v(); ++index)
            {
                var oRdERN_cur = (Rag)namespaces.r(index);
                strXmlnsHeader = "xmlns";
                if (!RTL.Do(oRdERN_cur.K()))
                {
                    strXmlnsHeader = RvB.J<string, string, string>(strXmlnsHeader, ":", oRdERN_cur.K(), 'ˣ', 725);
                }

                oRaLme.P(strXmlnsHeader, "", oRdERN_cur.f());
                if (RTL.y(oRdERN_cur.f(), "http://www.w3.org/2005/Atom"))
                {
                    strAtomNs = oRdERN_cur.K();
                }
                else if (RTL.y(oRdERN_cur.f(), strFedataNs))
                {
                    strComposedNs = oRdERN_cur.K();
                }
                else if (RTL.y(oRdERN_cur.f(), strFedataVer))
                {
                    strEdmNs = oRdERN_cur.K();
                }
            }

            // When RTL.Do rejects a captured prefix, ':' is passed with it to
            // TwoPartConcatProxy.B, and the result is what element names below are built from; an
            // empty prefix leaves names unqualified.
            if (!RTL.Do(strAtomNs))
            {
                strAtomNs = TwoPartConcatProxy.B<string, string>(strAtomNs, ":", 'ϴ', 996);
            }

            if (!RTL.Do(strComposedNs))
            {
                strComposedNs = TwoPartConcatProxy.B<string, string>(strComposedNs, ":", 'Ȝ', 524);
            }

            if (!RTL.Do(strEdmNs))
            {
                strEdmNs = TwoPartConcatProxy.B<string, string>(strEdmNs, ":", 'r', 98);
            }

            // The id element is written only when RTL.Do rejects the value of J().
            strValue = J();
            if (!RTL.Do(strValue))
            {
                oRaLme.f(TwoPartConcatProxy.B<string, string>(strAtomNs, o, 'L', 92), "http://www.w3.org/2005/Atom", strValue);
            }

            // The title is always written, even when i() yields "".
            oRaLme.f(TwoPartConcatProxy.B<string, string>(strAtomNs, AtomFeedEntry.Qp, 'a', 113), "http://www.w3.org/2005/Atom");
            oRaLme.P("type", "http://www.w3.org/2005/Atom", "text");
            oRaLme.Q(this.i());
            oRaLme.Q();
            strValue = fD();
            if (!RTL.Do(strValue))
            {
                oRaLme.f(TwoPartConcatProxy.B<string, string>(strAtomNs, AtomFeedEntry.QQ, '˕', 709), "http://www.w3.org/2005/Atom");
                oRaLme.P("type", "http://www.w3.org/2005/Atom", "text");
                oRaLme.Q(strValue);
                oRaLme.Q();
            }

            // The author block always gets a name element; the email element is added only when
            // RTL.Do rejects C().
            strValue = this.C();
            oRaLme.f(TwoPartConcatProxy.B<string, string>(strAtomNs, "author", 'Σ', 947), "http://www.w3.org/2005/Atom");
            oRaLme.f(TwoPartConcatProxy.B<string, string>(strAtomNs, "name", 'ɭ', 637), "http://www.w3.org/2005/Atom", base.J());
            if (!RTL.Do(strValue))
            {
                oRaLme.f(TwoPartConcatProxy.B<string, string>(strAtomNs, "email", 'ǯ', 511), "http://www.w3.org/2005/Atom", strValue);
            }

            oRaLme.Q();
            if (includeLinks)
            {
                // O() is called so gmm is filled before the loop. Only links kept as RTO entries
                // are written, and each is given the fixed entry media type.
                this.O();
                for (int index = 0; index < gmm.v(); ++index)
                {
                    var oPTO_cur = (RTO)gmm.r(index);
                    oRaLme.f(TwoPartConcatProxy.B<string, string>(strAtomNs, "link", '¾', 174), "http://www.w3.org/2005/Atom");
                    oRaLme.P("rel", "http://www.w3.org/2005/Atom", oPTO_cur.a());
                    oRaLme.P(AtomFeedEntry.Qp, "http://www.w3.org/2005/Atom", oPTO_cur.P());
                    oRaLme.P("href", "http://www.w3.org/2005/Atom", oPTO_cur.y());
                    oRaLme.P("type", "http://www.w3.org/2005/Atom", "application/atom+xml;type=entry");
                    oRaLme.Q();
                }
            }

            strValue = this.L();
            // A type for which RBg.m returns '#' is passed through TextByteUtil.BI from position 1
            // before it becomes the category term.
            if (!(RTL.Do(strValue) || RBg.m<string>(strValue, 0, 'ϔ', 'Ϙ') != '#'))
            {
                strValue = TextByteUtil.BI(strValue, 1);
            }

            if (!RTL.Do(strValue))
            {
                oRaLme.f(TwoPartConcatProxy.B<string, string>(strAtomNs, "category", '̰', 800), "http://www.w3.org/2005/Atom");
                oRaLme.P("term", "http://www.w3.org/2005/Atom", strValue);
                oRaLme.P("scheme", "http://www.w3.org/2005/Atom", GetSchemeNamespace(version));
                oRaLme.Q();
            }

            oRaLme.f(TwoPartConcatProxy.B<string, string>(strAtomNs, AtomFeedEntry.k, 'ϱ', 993), "http://www.w3.org/2005/Atom");
            oRaLme.P("type", "http://www.w3.org/2005/Atom", "application/xml");
            oRaLme.f(TwoPartConcatProxy.B<string, string>(strEdmNs, "properties", 'Ȼ', 555), strFedataVer);
            this.S();
            // Properties are sorted by name first, so those sharing a path prefix are next to each
            // other and WritePropertyPath can reuse open parent elements.
            if (state.Q.v() > 0)
            {
                SortProperties(state.Q);
                var oPResObj = new ObjectVector();
                for (int index = 0; index < state.Q.v(); ++index)
                {
                    RTX x_x = (RTX)state.Q.r(index);
                    // oPResObj tracks the names of elements opened for nested paths across
                    // iterations; it starts empty for each T call.
                    WritePropertyPath(oRaLme, strComposedNs, x_x.D(), oPResObj, version);
                    if (!RTL.Do(x_x.H()))
                    {
                        oRaLme.P(TwoPartConcatProxy.B<string, string>(strEdmNs, "type", 'ǡ', 497), strFedataVer, x_x.H());
                    }

                    // A null property gets the null attribute and no text, and any other property
                    // gets its value as text.
                    if (x_x.f())
                    {
                        oRaLme.P(TwoPartConcatProxy.B<string, string>(strEdmNs, "null", 'ǅ', 469), strFedataVer, "true");
                    }
                    else
                    {
                        oRaLme.Q(x_x.X());
                    }
                }

                // After the last property, Q is called once for each name still recorded in
                // oPResObj, removing the names from the end.
                while (oPResObj.v() > 0)
                {
                    oRaLme.Q();
                    oPResObj.je(oPResObj.v() - 1);
                }
            }

            oRaLme.Q();
            oRaLme.Q();
            oRaLme.Q();
            return oRaLme.y() as byte[];

        }



        /// <summary>
        /// Keeps openElements as a stack of path segments. For each property name it keeps the
        /// segments shared with the previous name, closes the rest and opens the new ones, so
        /// "Address/City" followed by "Address/Zip" reuses the open Address element.
        /// </summary>
        private void WritePropertyPath(RaL x, string prefix, string name, ObjectVector openElements, int version)


        {
            string[] pathComponents;
            int pathCompCount;

            // An empty name would give no segment to write, so it is rejected with error code 906.
            if (RTL.Do(name))
            {
                throw new CodedException(906, "Name cannot be empty.");
            }

            pathComponents = TextByteUtil.Bv(name, "/") as string[];
            // The loop body is empty on purpose: the header only counts leading segments that
            // RTL.y matches against the open element names.
            for (pathCompCount = 0; pathCompCount < openElements.v() && pathCompCount < pathComponents.Length && RTL.y(pathComponents[pathCompCount], (string)openElements.r(pathCompCount)); ++pathCompCount)
            {
            }

            // Elements are closed from the innermost outward. With open [Address, City] and shared
            // count 1, only City is closed.
            while (openElements.v() > pathCompCount)
            {
                x.Q();
                openElements.je(openElements.v() - 1);
            }

            // Every segment after the shared prefix is opened and pushed, including the last, so a
            // leaf stays open until the next call or the loop at the end of T.
            while (pathCompCount < pathComponents.Length)
            {
                x.f(TwoPartConcatProxy.B<string, string>(prefix, pathComponents[pathCompCount], '͕', 837), GetDataNamespace(version));
                ListAddProxy.R<object, ArrayList>(openElements, pathComponents[pathCompCount], 38, 69);
                ++pathCompCount;
            }
        }



        /// <summary>
        /// Bubble sort by property name using HY.f: adjacent rows are swapped when HY.f returns a
        /// negative result. Each pass works from the end toward j, moving the smallest remaining
        /// name to position j, and a pass without swaps ends the sort early.
        /// </summary>
        private void SortProperties(ObjectVector list)


        {
            int last;
            bool bSort;
            string currentName;
            string previousName;
            int j;

            // Lists that are null or hold at most one row are already in order.
            if (list == null || list.v() <= 1)
            {
                return;
            }

            last = list.v() - 1;
            bSort = false;
            for (j = 0; j < last; ++j)
            {
                bSort = false;
                for (int k = last; k > j; --k)
                {
                    currentName = ((RTX)list.r(k)).D();
                    previousName = ((RTX)list.r(k - 1)).D();
                    if (HY.f<string, string>(currentName, previousName, 351, 'ť') < 0)
                    {
                        object rp = list.r(k);
                        list.je(k);
                        list.Yo(rp, k - 1);
                        bSort = true;
                    }
                }

                if (!bSort)
                {
                    break;
                }
            }

        }



        /// <summary>
        /// Sets a property by path. In JSON mode each "/" segment is found or created under the
        /// root and the value is set on the last node; XML entries go to K instead.
        /// </summary>
        public void Q(string sPPath, string sPValue)


        {
            string[] astrPathCompSplit;
            int i;
            RpR x_x;
            string sPPathComponent;

            if (state.t)
            {
                astrPathCompSplit = TextByteUtil.Bv(sPPath, "/") as string[];
                x_x = state.J;
                for (i = 0; i < astrPathCompSplit.Length; ++i)
                {
                    sPPathComponent = astrPathCompSplit[i];
                    // Missing segments are created, so a path such as "Address/City" also creates
                    // Address if it is absent.
                    if (x_x.uY(sPPathComponent) != null)
                    {
                        x_x = x_x.uY(sPPathComponent) as RpR;
                        continue;
                    }

                    var newItem = new RpR();
                    newItem.E(sPPathComponent);
                    x_x.uu(newItem);
                    x_x = x_x.uY(sPPathComponent) as RpR;
                }

                x_x.ur(sPValue);
                // XmlStale is raised only for JSON edits.
                XmlStale = true;
            }
            else
            {
                this.K(sPPath, sPValue);
            }

            // The cached list is dropped in both modes, so the next S() reflects the change.
            state.Q = null;

        }



        /// <summary>
        /// Loads properties from the XML entry once while state.Q is null: it takes the first child
        /// that matches one of the two forms and stops there.
        /// </summary>
        public ObjectVector WO()


        {
            RaF rp;

            if (state.Q == null && entryNode != null)
            {
                state.Q = new ObjectVector();
                if (entryNode != null)
                {
                    rp = entryNode.m() as RaF;
                    while (rp != null)
                    {
                        // A content child counts only when m() returns 3; its "properties" child
                        // is then loaded with the "/content/properties/" location.
                        if (RTL.y(AtomFeedEntry.k, rp.a()) && m() == 3)
                        {
                            LoadXmlProperties(rp.FJ("properties"), "", "/content/properties/");
                            break;
                        }

                        // A "properties" element directly under the entry is loaded with the
                        // "/properties/" location.
                        if (RTL.y("properties", rp.a()))
                        {
                            LoadXmlProperties(rp, "", "/properties/");
                            break;
                        }

                        rp = rp.S() as RaF;
                    }
                }
            }

            return state.Q;

        }



        /// <summary>
        /// XML counterpart of LoadJsonProperties: it recurses into elements with child elements and
        /// turns each leaf into an RTX row holding the element text, its type and null attributes,
        /// its full attribute text and a location built from basePath, xmlPath, prefix and the
        /// element name.
        /// </summary>
        private void LoadXmlProperties(RaF p, string prefix, string xmlPath)


        {
            RaF rP;

            if (p == null)
            {
                return;
            }

            // A prefix for which RTL.Do is false and FRC.F is false gets a "/" added, matching how
            // the JSON loader joins path parts.
            if (!RTL.Do(prefix) && !FRC.F<string, string>(prefix, "/", 882, 840))
            {
                prefix = TwoPartConcatProxy.B<string, string>(prefix, "/", 'Ä', 212);
            }

            rP = p.m() as RaF;
            while (rP != null)
            {
                if (rP.FF() > 0)
                {
                    LoadXmlProperties(rP, TwoPartConcatProxy.B<string, string>(prefix, rP.a(), '\u0087', 151), xmlPath);
                }
                else
                {
                    var ODataItem6 = new RTX();
                    ODataItem6.sn(TwoPartConcatProxy.B<string, string>(prefix, rP.a(), '³', 163));
                    ODataItem6.sd(GetAttribute(rP, "type"));
                    // Only the exact attribute value "true", as matched by RTL.y, marks a property
                    // as null.
                    ODataItem6.sG(RTL.y(GetAttribute(rP, "null"), "true"));
                    ODataItem6.so(rP.FJ());
                    ODataItem6.sp(GetAttributesText(rP));
                    ODataItem6.sq(FL.t<string, string, string, string>(basePath, xmlPath, prefix, rP.a(), 641, '˕'));
                    ListAddProxy.R<object, ArrayList>(state.Q, ODataItem6, 1021, 926);
                }

                rP = rP.S() as RaF;
            }
        }



        /// <summary>
        /// Returns "" when f finds no attribute, so callers test the result with RTL.Do rather than
        /// against null.
        /// </summary>
        private string GetAttribute(RaF element, string name)


        {
            RdE oRattrInfo = f(element.p, name);
            return oRattrInfo != null ? (oRattrInfo as Rak).C() : "";

        }



        /// <summary>
        /// Writes each attribute as name="value" followed by a space, then passes the joined text
        /// through SE.V.
        /// </summary>
        private string GetAttributesText(RaF x)


        {
            string gEnum = "";
            for (int index = 0; index < x.p.v(); ++index)
            {
                var oCompRaX_1 = (Rak)x.p.i(index);
                gEnum = EkR.f(new string[]
                {
                    gEnum,
                    oCompRaX_1.y(),
                    "=\"",
                    oCompRaX_1.C(),
                    "\" "
                }, 'Ȯ', 520);
            }

            return SE.V<string>(gEnum, 38, 22);

        }



        /// <summary>
        /// Version 2 selects the first namespace and any other version the second; the two methods
        /// below follow the same rule.
        /// </summary>
        private string GetDataNamespace(int version)


        {
            string oReturnXMLNs = version == 2 ? "http://docs.oasis-open.org/odata/ns/data" : "http://schemas.microsoft.com/ado/2007/08/dataservices";
            return oReturnXMLNs;

        }



        private string GetMetadataNamespace(int version)


        {
            string oReturnXMLNs = version == 2 ? "http://docs.oasis-open.org/odata/ns/metadata" : "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
            return oReturnXMLNs;

        }



        private string GetSchemeNamespace(int version)


        {
            string oReturnXMLNs = version == 2 ? "http://docs.oasis-open.org/odata/ns/scheme" : "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
            return oReturnXMLNs;

        }
    }
}

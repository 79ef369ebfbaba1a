/*
 * Describes an association or navigation property read from schema XML. The parsing constructor
 * fills it from a reader: when version is 2 it takes the type, partner, nullability, containment,
 * an OnDelete action and a list of referential constraints, and for any other version it takes the
 * relationship and role names. Values live partly in inherited fields (alias, label,
 * namespaceName, baseName) and partly in the AssociationData field, and the getters read them back
 * from there. The constraint list is read through a cursor: set a position with SetCurrentIndex,
 * then read that pair with GetCurrentPropertyName and GetCurrentReferencedName. Clone is shallow,
 * so a clone shares the same constraint list.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Asn1Codec
{
    internal sealed partial class AssociationProperty : SchemaElement
    {
        private string roleName;
        private string fromRoleName;
        /// <summary>
        /// Cursor into data.L used by the GetCurrent methods; it starts at 0 and is not bounded
        /// when set.
        /// </summary>
        private int currentIndex;
        private AssociationData data;

        /// <summary>
        /// The parameterless constructor gives every text field an empty string, both
        /// multiplicities and the delete action 0, an empty constraint list, nullable true and
        /// contains-target false, the same defaults the parsing constructor starts from.
        /// </summary>
        public AssociationProperty()
        {
            base.alias = "";
            object x1 = "";
            this.data.s = x1 as string;
            object x2 = "";
            this.data.X = x2 as string;
            this.roleName = "";
            object x6 = 0;
            this.data.Y = (int)x6;
            object O = "";
            this.data.V = (O as string);
            object x5 = 0;
            this.data.M = (int)x5;
            object x3 = "";
            this.data.a = (x3 as string);
            this.fromRoleName = "";
            namespaceName = "";
            object x7 = 0;
            this.data.d = (int)x7;
            baseName = "";
            object x4 = "";
            this.data.b = x4 as string;
            base.label = "";
            object x8 = new EntryList();
            this.data.L = (x8 as EntryList);
            this.currentIndex = 0;
            object x10 = true;
            this.data.k = (bool)x10;
            object x9 = false;
            this.data.E = (bool)x9;
        }

        /// <summary>
        /// Returns data.s, which the parsing constructor fills from the FromRole attribute for
        /// versions other than 2.
        /// </summary>
        public string GetPassword()
        {
            return this.data.s;
        }

        public string GetDivFlag()
        {
            return this.data.X;
        }

        public void SetNameValue(string value)
        {
            this.data.X = value;
        }

        public string GetRoleName()
        {
            return this.roleName;
        }

        public void SetRoleName(string value)
        {
            this.roleName = value;
        }

        public int GetFromMultiplicity()
        {
            return this.data.Y;
        }

        public void SetFromMultiplicity(int value)
        {
            this.data.Y = value;
        }

        public string ContributorUri()
        {
            return this.data.V;
        }

        public void SetTypeValue(string value)
        {
            this.data.V = value;
        }

        public int GetOnDeleteAction()
        {
            return this.data.M;
        }

        public void SetOnDeleteAction(int value)
        {
            this.data.M = value;
        }

        /// <summary>
        /// Unlike GetRelationship, which returns alias unchanged, this passes alias through
        /// ResolveRelativeName first.
        /// </summary>
        public string GetRelationshipValue()
        {
            return ResolveRelativeName(base.alias);
        }

        public string GetToRole()
        {
            return this.data.a;
        }

        public string GetFromRoleName()
        {
            return this.fromRoleName;
        }

        public void SetFromRoleName(string value)
        {
            this.fromRoleName = value;
        }

        /// <summary>
        /// To-role name and reference name are stored in the inherited namespaceName and baseName
        /// fields rather than in data.
        /// </summary>
        public string GetToRoleName()
        {
            return namespaceName;
        }

        public void SetToRoleName(string value)
        {
            namespaceName = value;
        }

        public int GetToMultiplicity()
        {
            return this.data.d;
        }

        public void SetToMultiplicity(int value)
        {
            this.data.d = value;
        }

        public string GetReferenceName()
        {
            return baseName;
        }

        public void SetReferenceName(string value)
        {
            baseName = value;
        }

        public bool IsContainsTarget()
        {
            return this.data.E;
        }

        public bool IsNullable()
        {
            return this.data.k;
        }

        /// <summary>
        /// Returns the inherited label, which holds the Partner attribute after a version 2 parse.
        /// </summary>
        public string GetPartnerName()
        {
            return base.label;
        }

        public int GetConstraintCount()
        {
            return this.data.L.GetCount();
        }

        public int GetCurrentIndex()
        {
            return this.currentIndex;
        }

        public void SetCurrentIndex(int value)
        {
            this.currentIndex = value;
        }

        /// <summary>
        /// Positions at or past the end give an empty string instead of a lookup; with two
        /// constraints, index 2 returns "".
        /// </summary>
        public string GetCurrentPropertyName()
        {
            string result;
            if (this.currentIndex >= this.data.L.GetCount())
            {
                result = "";
            }
            else
            {
                ConstraintPropertyPair pair = this.data.L.PeekItem(this.currentIndex) as ConstraintPropertyPair;
                result = pair.GetPassword();
            }
            return result;
        }

        public string GetCurrentReferencedName()
        {
            string result;
            if (this.currentIndex >= this.data.L.GetCount())
            {
                result = "";
            }
            else
            {
                ConstraintPropertyPair pair = this.data.L.PeekItem(this.currentIndex) as ConstraintPropertyPair;
                result = pair.GetReferencedName();
            }
            return result;
        }

        public string GetTypeName()
        {
            return this.data.b;
        }

        /// <summary>
        /// Every field is first reset to the same defaults as the parameterless constructor, so
        /// attributes that a branch does not read keep those values.
        /// </summary>
        public AssociationProperty(string name, XmlParser reader, int version) : base(name, reader, version)
        {
            base.alias = "";
            object x1 = "";
            this.data.s = x1 as string;
            object x2 = "";
            this.data.X = x2 as string;
            roleName = "";
            object x3 = 0;
            this.data.Y = (int)x3;
            object x4 = "";
            this.data.V = x4 as string;
            object x5 = 0;
            this.data.M = (int)x5;
            object x6 = "";
            this.data.a = x6 as string;
            fromRoleName = "";
            namespaceName = "";
            object x7 = 0;
            this.data.d = (int)x7;
            baseName = "";
            object x10 = "";
            this.data.b = x10 as string;
            base.label = "";
            object x9 = new EntryList();
            this.data.L = x9 as EntryList;
            currentIndex = 0;
            object x8 = true;
            this.data.k = (bool)x8;
            object x11 = false;
            this.data.E = (bool)x11;
            if (version == 2)
            {
                this.data.b = reader.FindAttribute("Type");
                base.label = reader.FindAttribute("Partner");
                bool nullable;
                // Nullable stays true unless the attribute equals "false", so a missing attribute
                // leaves the property nullable.
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(reader.FindAttribute("Nullable"), "false", 779, 886))
                {
                    nullable = false;
                }
                else
                {
                    nullable = true;
                }
                this.data.k = nullable;
                bool containsTarget;
                // ContainsTarget, the reverse of Nullable, is true only when the attribute equals
                // "true".
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(reader.FindAttribute("ContainsTarget"), "true", 99, 30))
                {
                    containsTarget = true;
                }
                else
                {
                    containsTarget = false;
                }
                this.data.E = containsTarget;
                // The action text maps case-insensitively to Cascade 1, SetNull 2, SetDefault 3;
                // any other text, including a missing Action, gives 0. CheckXPath("..") is paired
                // with the successful OnDelete test before the constraint loop runs.
                if (reader.IsValidXPath("OnDelete"))
                {
                    object action = reader.FindAttribute("Action");
                    if (ODataRequestClient.EqualsIgnoreCase(action as string, "Cascade"))
                    {
                        this.data.M = 1;
                    }
                    else if (ODataRequestClient.EqualsIgnoreCase(action as string, "SetNull"))
                    {
                        this.data.M = 2;
                    }
                    else if (ODataRequestClient.EqualsIgnoreCase(action as string, "SetDefault"))
                    {
                        this.data.M = 3;
                    }
                    else
                    {
                        this.data.M = 0;
                    }
                    reader.CheckXPath("..");
                }
                TableInfoCollection.ClearList<ArrayList>(this.data.L, 383, 344);
                // Index is post-incremented, so the paths tried are ReferentialConstraint[1], [2],
                // and so on; the loop stops at the first index that fails, and each pair is
                // appended in that order.
                int index = 1;
                while (reader.IsValidXPath(MessageFormatter2.r<object, object, object>("ReferentialConstraint[", index++, "]", 'Ɛ', 'ƙ')))
                {
                    ConstraintPropertyPair pair = new ConstraintPropertyPair(reader.FindAttribute("Property"), reader.FindAttribute("ReferencedProperty"));
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.data.L, pair, 418, 'ƴ');
                    reader.CheckXPath("..");
                }
            }
            else
            {
                // For versions other than 2 only the relationship and the two role attributes are
                // read; the navigation fields keep their defaults.
                base.alias = reader.FindAttribute("Relationship");
                this.data.s = reader.FindAttribute("FromRole");
                this.data.a = reader.FindAttribute("ToRole");
            }
        }

        public string GetRelationship()
        {
            return base.alias;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// When the key check fails the method returns true without parsing and leaves result
        /// unchanged; otherwise it casts text and format to string and defers to
        /// DateTime.TryParseExact.
        /// </summary>
        internal static bool TryParseExactDate<T0, T1, T2>(T1 text, T0 format, T2 provider, DateTimeStyles styles, ref DateTime result, char key, short salt) where T0 : class where T1 : class where T2 : IFormatProvider
        {
            if ((key ^ salt) - 100 != 0)
            {
                return true;
            }
            return DateTime.TryParseExact((string)(object)text, (string)(object)format, provider, styles, out result);
        }
    }
}

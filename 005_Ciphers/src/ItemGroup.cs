/*
 * Holds a named group with an optional prefix, a value, a lock flag and a list of prefix
 * declarations. AddItem appends declarations to the list, and FindItem searches that list from the
 * newest entry, so a later declaration of a prefix shadows an earlier one.
 */
using System.Collections;

namespace Ciphers
{
    internal sealed class ItemGroup
    {
        public ObjectList items = new ObjectList();

        public string Name;

        public string Prefix;

        public string Value;

        public bool IsLocked;

        /// <summary>
        /// Chains to the three-argument constructor with empty strings, so Name, Value and Prefix
        /// start as empty rather than null.
        /// </summary>
        public ItemGroup() : this("", "", "")
        {
        }

        public ItemGroup(string prefix, string name, string value)
        {
            this.Name = name;
            this.Value = value;
            this.Prefix = prefix;
        }

        public string QualifiedName()
        {
            string result;
            // A prefix whose measured length is zero or less gives just the bare Name. Otherwise
            // Prefix and Name go to the join helper with a colon between them.
            if (AtomFeedWriter3.GetStringLength<string>(this.Prefix, '̩', 853) <= 0)
            {
                result = this.Name;
            }
            else
            {
                result = Pbkdf2.JoinStrings<string, string, string>(this.Prefix, ":", this.Name, '*', '"');
            }
            return result;
        }

        public NamespaceDeclaration AddItem(string prefix, string value)
        {
            object obj = new NamespaceDeclaration(value, prefix);
            FinallyElement.AppendItem<object, ArrayList>(items, obj as NamespaceDeclaration, 432, 'ǵ');
            return obj as NamespaceDeclaration;
        }

        public NamespaceDeclaration FindItem(string prefix)
        {
            // Walks backwards so the most recently added match wins, and returns null when no
            // declaration has the prefix.
            for (int i = items.GetCount() - 1; i >= 0; i--)
            {
                NamespaceDeclaration declaration = (NamespaceDeclaration)items.Get(i);
                if (ObjectStack.AreStringsEqual<string, string>(declaration.GetPrefix(), prefix, 1018, 900))
                {
                    return declaration;
                }
            }
            return null;
        }
    }
}

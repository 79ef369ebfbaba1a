/*
 * Pairs a placeholder token, such as %APPDATA%, with the Environment.SpecialFolder it is resolved
 * to; both fields are fixed at construction.
 */
using System;

namespace Asn1Codec
{
    internal sealed class FolderPlaceholder
    {
        public readonly string Placeholder;
        public readonly Environment.SpecialFolder Folder;

        public FolderPlaceholder(string key, Environment.SpecialFolder folder)
        {
            Placeholder = key;
            Folder = folder;
        }
    }
}

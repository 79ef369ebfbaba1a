/*
 * Holds a resource's key, name, path, content type, title, owner and shared flag, which can be
 * read back only through getters. The name, path and key go into the info record, the title into
 * the inherited M member, and the other parts into private fields.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;

namespace kwo170n
{

    internal sealed class ResourceEntry : Asn1Codec.KeyBase
    {

        private string contentType;

        private string owner;

        private bool shared;

        /// <summary>
        /// Clone does not copy this record, so a clone and its source share the same object.
        /// </summary>
        private nuZ.YJ.B info = new nuZ.YJ.B();

        public ResourceEntry(string key, string name, string path, string type, string title, string ownerName, bool isShared)
        {
            info.i = path;
            contentType = type;
            M = title;
            info.w = name;
            owner = ownerName;
            info.j = key;
            shared = isShared;
        }

        /// <summary>
        /// Same as the full constructor, with isShared set to false.
        /// </summary>
        public ResourceEntry(string key, string name, string path, string type, string title, string ownerName)
            : this(key, name, path, type, title, ownerName, false)
            {
        }

        /// <summary>
        /// Every string part starts empty rather than null, and the entry is not shared.
        /// </summary>
        public ResourceEntry()
        {
            info.i = "";
            contentType = "";
            M = "";
            info.w = "";
            owner = "";
            info.j = "";
            shared = false;
        }

        public string GetPath()
        {
            string result;
            result = Conversions.ToString(info.i);
            return result;
        }

        public string GetContentType()
        {
            string result;
            result = Conversions.ToString(contentType);
            return result;
        }


        public string GetTitle()
        {
            string result;
            result = Convert.ToString(M);
            return result;
        }

        public string GetName()
        {
            string result;
            result = Conversions.ToString(info.w);
            return result;
        }

        public string GetOwner()
        {
            string result;
            result = Conversions.ToString(owner);
            return result;
        }

        public string GetKey()
        {
            string result;
            result = Convert.ToString(info.j);
            return result;
        }

        public bool IsShared()
        {
            bool result;
            result = shared;
            return result;
        }


        public override object Clone()
        {
            object result;
            // Shallow copy: contentType, owner and shared are copied, but info is one record
            // object in both instances, so a write to info.i, info.w or info.j through either one
            // shows in the other.
            result = base.MemberwiseClone();
            return result;
        }
    }
}

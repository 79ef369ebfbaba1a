/*
 * Stores a text value and an integer counter, keeping the counter in the k field of a
 * Support.ParseState object. The constructors all chain to the two-argument one, so the defaults
 * are an empty string and zero. The nested Descriptor class only holds fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Security.Principal;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace Asn1Codec
{
    internal sealed class Recipient : ConnectionBase
    {
        internal const int KindNone = 0;
        internal const int KindActive = 1;
        #region vars
        private string
            text;
        /// <summary>
        /// Each instance creates its own ParseState, and the counter getter and setter read and
        /// write its k field.
        /// </summary>
        private
        Support.ParseState state = new Support.ParseState();
        #endregion
        #region constructors
        public Recipient()
            :
            this("", 0)
        {
        }

        public Recipient(string text)
            :
            this(text, 0)
        {
        }

        public Recipient(string text,
        int counter)
        {
            this.text = text;
            Recipient self = this;

            int value = counter;
            self.state.k = value;
        }
        #endregion

        #region methods
        public string GetText()
                {
            // Casting through IEnumerable and back returns the same string reference, and a null
            // text stays null.
            IEnumerable value = text;
            return (string)value;
        }

        public int GetCounter()
        {
            int value = state.k;
            return value;
        }

        public void SetText(string value)
        {
            text = value;
        }

        public void SetCounter(int counter)
        {
            Recipient self = this;

            int value = counter;
            self.state.k = value;
        }

        public override object Clone()
        {
            // MemberwiseClone copies the state reference, not the ParseState object, so a clone
            // and its source share one counter: SetCounter on either changes GetCounter on both.
            object copy = MemberwiseClone();
            return copy;
        }
        #endregion

        internal sealed class
        Descriptor
        {
            internal string Title;

            internal int
            Index;

            internal MultiStatusHandler Target;

            internal EntryList Parent;

            internal int
            Size;

            internal string Path;
            internal string
            Key;

            internal Descriptor()
            {
            }
        }
    }
}

/*
 * Holds the metadata and content of one archive entry as plain get/set pairs. Some values live in
 * private fields of this class and the rest in a CertificateFileLoader.V instance created in the
 * constructor, so which store a property uses matters only to code inside this class. Nothing is
 * validated: setters store whatever they are given, including null, and getters hand it back
 * unchanged.
 */
using System;

namespace Asn1Codec
{
    internal sealed class ArchiveEntry
    {
        private int index;
        
        private string fileName;
        
        private string description;
        
        private string owner;
        
        private string source;
        
        private string tag;
        
        private string details;

        /// <summary>
        /// Backing store for the bytes, caption, items, version, checksum, comment, label, extra,
        /// note and encrypted flag; it is assigned only in the constructor.
        /// </summary>
        private CertificateFileLoader.V data;

        internal ArchiveEntry()
        { 
            // Every string starts as an empty string rather than null, so a fresh entry can be
            // read without null checks until a setter stores null.
            data = new CertificateFileLoader.V();
            Array f = EmptyByteArrays.bcg;
            data.s = (byte[])f;
            index = 0;
            fileName = "";
            data.X = "";
            description = "";
            owner = "";
            source = "";
            data.Y = "";
            data.eei = "";
            data.M = "";
            data.a = "";
            data.d = "";
            tag = "";
            details = "";
            data.b = "";
            // A new entry reports IsEncrypted false and an empty ObjectStack2 from GetItems.
            data.L = false;
            data.k = new ObjectStack2();
        }
        public byte[] GetBytes() {
            byte[] d = data.s;
            // Returns the stored array itself, so changes a caller makes to it show up in this
            // entry.
            return (byte[])d;
        }
        public void SetBytes(byte[] f) {
            // Unlike the other setters, this one stores the result of
            // PemEncodingHelper.CloneBytes(f) rather than the argument.
            data.s = (byte[])PemEncodingHelper.CloneBytes(f);
        }
        public string GetFileName() {
            string d = fileName;
            return d;
        }
        public void SetFileName(string f) {
            fileName = f;
        }
        public string GetCaption() {
            string d = data.X;
            return d;
        }
        public void SetCaption(string f) {
            data.X = f;
        }
        public ObjectStack2 GetItems() {
            // The as cast yields null instead of throwing if data.k holds something other than an
            // ObjectStack2; SetItems also accepts null.
            ObjectStack2 d = data.k as ObjectStack2;
            return d;
        }
        public void SetItems(ObjectStack2 f) {
            data.k = f;
        }
        public string GetDescription() {
            string d = description;
            return d;
        }
        public void SetDescription(string f) {
            description = f;
        }
        public string GetOwner() {
            string d = owner;
            return d;
        }
        public void SetOwner(string f) {
            owner = f;
        }
        public string GetSource() {
            string d = source;
            return d;
        }
        public void SetSource(string f) {
            source = f;
        }
        public int GetIndex() {
            int d = index;
            return d;
        }
        public void SetIndex(int f) {
            // Index starts at 0 and is stored as given, with no range enforced.
            index = f;
        }
        public string GetVersion() {
            string d = data.Y;
            return d;
        }
        public void SetVersion(string f) {
            data.Y = f;
        }
        public string GetChecksum() {
            string d = data.eei;
            return d;
        }
        public void SetChecksum(string f) {
            data.eei = f;
        }
        public string GetComment() {
            string d = data.M;
            return d;
        }
        public void SetComment(string f) {
            data.M = f;
        }
        public string GetLabel() {
            string d = data.a;
            return d;
        }
        public void SetLabel(string f) {
            data.a = f;
        }
        public string GetExtra() {
            string d = data.d;
            return d;
        }
        public void SetExtra(string f) {
            data.d = f;
        }
        public string GetTag() {
            string d = tag;
            return d;
        }
        public void SetTag(string f) {
            tag = f;
        }
        public string GetNote() {
            string d = data.b;
            return d;
        }
        public void SetNote(string f) {
            data.b = f;
        }
        public string GetDetails() {
            string d = details;
            return d;
        }
        public void SetDetails(string f) {
            details = f;
        }
        public bool IsEncrypted() {
            bool d = data.L;
            return d;
        }
        public void SetEncrypted(bool f) {
            data.L = f;
        }
    }
}

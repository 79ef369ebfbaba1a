/*
 * Plain holder of twelve string fields that start empty, plus a Details hashtable; the constructor
 * adds nothing beyond these initializers.
 */
namespace Asn1Codec {

    internal sealed class ItemAttributes2
    {
        public string Header = "";
        public string Json = "";
        public string Group = "";
        public string Name = "";
        public string Banner = "";
        public string Footer = "";
		public string Separator = "";
		public string Quote = "";
		public string Title = "";
		public string Owner = "";
		public string Extra = "";
		public string Width = "";
		public ObjectHashtable Details = new ObjectHashtable();

        public  ItemAttributes2()
		{
            
		}
	}    
}

namespace MelmeTro.includes {
internal sealed partial class uiSaveChanges_rst {
	internal sealed class RenderState   {
		internal string Header;
		internal int Revision;
		internal Asn1Codec.ObjectHashtable Owner;
		internal Asn1Codec.TypedHashtable<string, Asn1Codec.TypedStack<string>> Values;
		internal Asn1Codec.SortableList Source;
		internal Asn1Codec.ObjectHashtable Parent;
		internal int Depth;
		internal bool IsEnabled;
		internal string Label;
		internal bool IsHidden;
		internal bool IsRequired;
		internal bool IsReadOnly;
		internal bool IsVisible;
		internal string Title;
		internal int Order;
		internal int Weight;
		internal bool IsCached;
		internal int Limit;
		internal bool IsDirty;
		internal bool IsLocked;
		internal bool IsSelected;
		internal bool IsExpanded;
		internal Asn1Codec.ObjectHashtable Context;
		internal Asn1Codec.XmlDocumentBuilder Binder;
		internal Asn1Codec.PathBuilder Formatter;
		internal string Prefix;
		internal Asn1Codec.TypedHashtable<string, bool> Flags;
		internal Asn1Codec.ObjectHashtable Anchor;
		internal int Cursor;
		internal int Span;
		internal bool IsPrimary;
		internal bool IsAsync;
		internal bool IsStrict;
		internal Asn1Codec.TextBuilder StyleSheet;
		internal Asn1Codec.TextBuilder ScriptBundle;
		
		internal RenderState()   {
		}
		
		
	}
}
}

namespace Asn1Codec {
	internal sealed partial class TableMergeBackup {
		internal sealed class ConnectionSettings {
			internal bool IsOpen;
			internal object Owner;
			internal byte[] RawData;
			internal bool IsLocked;
			internal CertificateHolder Filter;
			internal CacheEntry ErrorLog;
			internal bool IsChecked;
			internal string Text;
			internal byte[] Checksum;
			internal byte[] Buffer;
			internal int Count;
			internal bool IsEnabled;
			internal bool IsVisible;
			internal bool IsDirty;
			internal EntryList Scope;
			internal string Key;
			internal string Caption;
			internal long StartTicks;
			internal long ElapsedTicks;
		}
	}
}

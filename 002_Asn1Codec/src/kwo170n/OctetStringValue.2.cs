namespace kwo170n
{
	internal sealed partial class OctetStringValue
	{
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct StateRecord {
            internal bool Flag;
            internal string Name;
            internal iL Info;
            internal nkH First;
            internal string Key;
            internal string Label;
            internal nkH Second;
            internal nkH Third;
            internal nkH Fourth;
            internal nkH Fifth;
            internal Za Begin;
            internal Za Finish;
            internal ZQ Options;
        }
	}
}

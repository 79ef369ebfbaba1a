namespace Asn1Codec {

internal sealed partial class Tokenizer: ArrayListEnumerator
{
    private int nextPosition = -1;
    private TrimState state;
    private void UpdateMaxDelimiter()
    {
    char maxDelimiter;
    int index;
    char current;
        // With no delimiter set, Marker is reset to '\0' and every later scan treats each char as
        // part of a token.
        if (state.Suffix == null) {
            state.Marker = '\0';
            return;
        }
        maxDelimiter = '\0'; 
        // Marker caches the highest delimiter char, so a scanned char above it can be classed as a
        // non-delimiter without searching the delimiter string.
        for (index = 0; index < ValueHelper.MeasureStringLength(state.Suffix, 46, 59); index++) { 
            current = ColumnVisitor.ReadCharAt(state.Suffix, index, 'ƀ', 'ǯ'); 
            if (maxDelimiter < current) maxDelimiter = current; 
        } 
        state.Marker = maxDelimiter; 
    }
    /// <summary>
    /// Null text is taken as empty, so HasMoreTokens returns false and CountTokens returns 0
    /// instead of throwing.
    /// </summary>
    internal Tokenizer(string text, string delimiters, bool returnDelimiters) { 
        offset = 0;
        isClosed = false;
        if (text == null) text = ""; 
        state.Prefix = text; 
        state.Position = ValueHelper.MeasureStringLength(text, 566, 547); 
        state.Suffix = delimiters; 
        // When returnDelimiters is true, delimiter skipping is turned off and each delimiter comes
        // back from ReadToken as a one-char token.
        hasCurrent = returnDelimiters; 
        UpdateMaxDelimiter(); 
    } 
    internal Tokenizer(string text, string delimiters): this(text, delimiters, false) {
    } 
    internal Tokenizer(string text): this(text, " \t\n\r\u000C", false) { 
    } 
    private int SkipDelimiters(int start) { 
        if (state.Suffix == null) throw new System.NullReferenceException(); 
        int position = start; 
        // In delimiter-returning mode this loop never runs, so the position comes back unchanged
        // and the delimiter itself becomes the next token.
        while (!hasCurrent && position < state.Position) { 
            char ch = ColumnVisitor.ReadCharAt(state.Prefix, position, 'ω', 'Φ'); 
            // The Marker test comes first and short-circuits, so the delimiter string is searched
            // only for chars that could be in it.
            if (ch > state.Marker || ResponseState.FindCharIndex(state.Suffix, ch, 'ͨ', '͔') < 0) break; 
            position++; 
        } 
        return position; 
    } 
    private int ScanToken(int start) { 
        int position = start; 
        while (position < state.Position) { 
            char ch = ColumnVisitor.ReadCharAt(state.Prefix, position, '0', '_'); 
            // The token stops before the first delimiter, so the delimiter is left for the next
            // call.
            if (ch <= state.Marker && ResponseState.FindCharIndex(state.Suffix, ch, 'ˑ', '˭') >= 0) break; 
            position++; 
        } 
        // An empty scan in delimiter-returning mode means the token starts on a delimiter; that
        // single char is taken as the token so the reader still moves forward.
        if (hasCurrent && (start == position)) { 
            char delimiter = ColumnVisitor.ReadCharAt(state.Prefix, position, 'ʲ', '˝'); 
            if (delimiter <= state.Marker && ResponseState.FindCharIndex(state.Suffix, delimiter, 'Ġ', 'Ĝ') >= 0) position++; 
        } 
        return position; 
    } 
    internal bool HasMoreTokens() 
    { 
        // HasMoreTokens saves the skipped position so the next ReadToken can use it without
        // scanning again.
        nextPosition = SkipDelimiters(offset); 
        return nextPosition < state.Position; 
    } 
    internal string ReadToken()
    { 
        // The saved position is dropped when isClosed is set, because a delimiter change in
        // ReadWithDelimiters can make it stale.
        offset = nextPosition >= 0 && !isClosed ? nextPosition : SkipDelimiters(offset); 
        isClosed = false; 
        nextPosition = -1; 
        // Reading past the last token throws, so callers are expected to check HasMoreTokens
        // first.
        if (offset >= state.Position) throw new System.Exception(); 
        int start = offset; 
        offset = ScanToken(offset); 
        return Annotation.SliceText(state.Prefix, start, offset-start, 104, '2'); 
    } 
    internal string ReadWithDelimiters(string delimiters) 
    { 
        // The new delimiter set stays in force for all later reads, not just this one.
        state.Suffix = delimiters; 
        isClosed = true; 
        UpdateMaxDelimiter(); 
        return ReadToken(); 
    } 
    public override bool HasNext() { return HasMoreTokens(); } 
    public override object Next() { return ReadToken(); }
    internal int CountTokens() 
    { 
        int count = 0; 
        // Counting starts at the current offset and leaves offset alone, so it gives the tokens
        // still unread and does not move the reader.
        int position = offset; 
        while (position < state.Position) 
        { 
            position = SkipDelimiters(position); 
            if (position >= state.Position) break; 
            position = ScanToken(position); 
            count++; 
        } 
        return count; 
    }
    /// <summary>
    /// With auto layout the runtime may reorder these fields, so the struct has no fixed memory
    /// layout for interop.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct TrimState
    {
        internal int Position;
        internal string Prefix;
        internal string Suffix;
        internal char Marker;
    }
} 

} 
namespace Asn1Codec {

internal sealed class HostUnknownException : System.Exception { 
    internal HostUnknownException(): base("Host unknown.") {} 
} 
internal sealed class IpAddressHelper { 
    internal static System.Net.IPAddress GetAddress(string host) { 
        // A null or empty host falls through to the local host name, so GetAddress never resolves
        // an empty string.
        if ((host != null) && (ValueHelper.MeasureStringLength(host, 990, 971) != 0)) return Resolve(host, false); 
        return Resolve(MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(1, '!'), false); 
    } 
    internal static System.Net.IPAddress GetRequiredAddress(string host) { 
        // Unlike GetAddress, an empty host here is an error rather than a request for the local
        // machine.
        if (ValueHelper.MeasureStringLength(host, 547, 566) == 0) throw new HostUnknownException(); 
        return Resolve(host, false); 
    } 
    private static System.Net.IPAddress Resolve(string host, bool preferIPv6) { 
        System.Net.IPAddress parsed = null; 
        // A literal address is returned as parsed, with no name lookup.
        if (MelmeTro.Formatters.json_min.TryParseAddress(host, ref parsed, 757, 764)) return parsed as System.Net.IPAddress; 
        System.Net.IPHostEntry entry = DataFrame2.ResolveHost(host, 77, 87) as System.Net.IPHostEntry; 
        System.Net.IPAddress[] addresses = DecryptModeBase.GetHostAddresses(entry, 331, 'Ŝ') as System.Net.IPAddress[]; 
        if (parsed == null && addresses.Length > 0) { 
            // Family 23 is InterNetworkV6 and 2 is InterNetwork; the first address of the wanted
            // family wins, otherwise the first address of any family.
            foreach (System.Net.IPAddress address in addresses) if ((int)MelmeTro.Formatters.SingleValueFormatter.GetAddressFamily(address, 'ʋ', '˺') == (preferIPv6 ? 23 : 2)) return address; 
            return addresses[0]; 
        } else { 
            // A name that resolves to no addresses raises HostUnknownException.
            throw new HostUnknownException();
        } 
    } 
    internal static System.Net.IPAddress GetLocalAddress() { 
        return GetAddress(""); 
    } 
    /// <summary>
    /// The value is written least significant byte first; for example 0x0100007F gives the bytes 7F
    /// 00 00 01.
    /// </summary>
    internal static byte[] ToBytes(System.Net.IPAddress address) { 
        System.Array bytes = new byte[4]; 
        uint value = (uint)AddressWriter.ToLongAddress(address, 302, 357); 
        for (int i = 0; i < 4; i++) { 
            (bytes as byte[])[i] = (byte)value; 
            value >>= 8; 
        } 
        return (byte[])bytes; 
    } 
} 
} 
namespace Asn1Codec {
		
internal sealed class LocalAddressFinder { 
    /// <summary>
    /// Same value as the control code passed below; it is never read here.
    /// </summary>
    private const uint SioAddressListQuery = 1207959574; 
    /// <summary>
    /// Lists the machine's addresses of one family by asking a socket for its address list and
    /// walking the result.
    /// </summary>
    internal static System.Collections.ArrayList GetLocalAddresses(bool ipv6) { 
        System.IntPtr buffer = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(2048, 146, 186); 
        System.Collections.ArrayList result = new System.Collections.ArrayList(); 
        System.IDisposable socket = null; 
        if (ipv6) socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetworkV6, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.IP); 
        else socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.IP); 
        // The reply is limited to 2048 bytes, the size of both the managed array and the unmanaged
        // buffer.
        object output = new byte[2048]; 
        CryptoWrapperException.y((socket as System.Net.Sockets.Socket), 1207959574, new byte[0], (output as byte[]), 641, 'ʓ'); 
        BridgeException.CopyBytes((output as byte[]), 0, buffer, (output as byte[]).Length, 996, 896); 
        // The first int32 of the reply holds the number of entries that follow.
        int count = HashComputer.ReadInt32At(buffer, 0, 494, 'ǿ'); 
        // Each entry takes two pointer-sized slots, so the step is 8 bytes in a 32-bit process and
        // 16 in a 64-bit one.
        for (int index = 0, offset = PathNode2.MixBits(468, 433); index < count; index++, offset += System.IntPtr.Size * 2) { 
            System.IntPtr entry = EvdeFen.Sql.SqlModifier.T((new System.IntPtr(PointerHelper.u(ref buffer, 522, 573) + offset)), 201, '¬'); 
            int entryLength = HashComputer.ReadInt32At(buffer, offset + PathNode2.MixBits(142, 235), 998, 'Ϸ'); 
            object address; 
            if (ipv6) { 
                object bytes = new byte[16]; 
                // The IPv6 address bytes are read from offset 8 of the entry and the IPv4 bytes
                // from offset 4.
                for (int i = 0; i < (bytes as byte[]).Length; i++) (bytes as byte[])[i] = DnsRecordProxy.ReadMarshalByte(entry, 8 + i, 975, 949); 
                address = new System.Net.IPAddress((byte[])bytes); 
                // The int32 at offset 24 of the entry is applied to the new address before the
                // loopback check.
                global::AddressWriter.l((address as System.Net.IPAddress), HashComputer.ReadInt32At(entry, 24, 842, '͛'), 87, 'g'); 
                // The IPv6 loopback is left out of the list; there is no matching check for IPv4.
                if (MelmeTro.MIRORELDataCollection.ValuesEqual(System.Net.IPAddress.IPv6Loopback, (address as System.Net.IPAddress), 530, 621)) continue; 
            } else { 
                object bytes = new byte[4]; 
                for (int i = 0; i < (bytes as byte[]).Length; i++) (bytes as byte[])[i] = DnsRecordProxy.ReadMarshalByte(entry, 4 + i, 927, 997); 
                address = new System.Net.IPAddress((byte[])bytes); 
            } 
            result.Add((address as System.Net.IPAddress)); 
        } 
        // The buffer is freed only on this path, so an exception above leaves it allocated.
        System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer); 
        return result; 
    }

} 

internal sealed class DateFormatter { 

    internal DateFormatter(): this("") {} 
    private string pattern = ""; 
    internal DateFormatter(string value) { pattern = value; } 
    /// <summary>
    /// Parses by position: each pattern char says which field the value char at the same index adds
    /// a digit to.
    /// </summary>
    public System.DateTime Parse(string value) { 
        // Value and pattern must be the same length, because chars are matched one for one.
        if (ValueHelper.MeasureStringLength(value, 767, 746) != ValueHelper.MeasureStringLength(pattern, 932, 945)) throw new System.Exception(); 
        int year = 0, month = 0, day = 0, hour = 0; 
        int minute = 0, second = 0, millisecond = 0; 
        // Chars that are not field letters are passed over, so separators in the value are not
        // checked against the pattern.
        for (int index = 0; index < pattern.Length; index++) { 
            char symbol = ColumnVisitor.ReadCharAt(pattern, index, 'Ú', 'µ'); 
            switch (symbol) { 
            // Fields build up in base 10, so "yyyy" against "2024" gives 2*1000 + 0*100 + 2*10 +
            // 4.
            case 'y':
                year = year * 10 + IntParser.A(ColumnVisitor.ConcatToString(("") as object, (ColumnVisitor.ReadCharAt(value, index, '{', '\u0014') as object), 709, 649), 'Ͼ', 961); 
                continue;
                case 'M':
                month = month * 10 + IntParser.A(ColumnVisitor.ConcatToString(("") as object, (ColumnVisitor.ReadCharAt(value, index, '̷', '͘') as object), 489, 421), '϶', 969); 
                continue;
                case 'd':
                day = day * 10 + IntParser.A(ColumnVisitor.ConcatToString(("") as object, (ColumnVisitor.ReadCharAt(value, index, 'ɧ', 'Ȉ') as object), 618, 550), '˯', 720); 
                continue;
                case 'H':
                hour = hour * 10 + IntParser.A(ColumnVisitor.ConcatToString(("") as object, (ColumnVisitor.ReadCharAt(value, index, 'ę', 'Ŷ') as object), 334, 258), '̙', 806); 
                continue;
                case 'm':
                minute = minute * 10 + IntParser.A(ColumnVisitor.ConcatToString(("") as object, (ColumnVisitor.ReadCharAt(value, index, 'W', '8') as object), 967, 907), 'ȍ', 562); 
                continue;
                case 's':
                second = second * 10 + int.Parse(("") + value[index]); 
                continue;
                case 'S':
                millisecond = millisecond * 10 + int.Parse(("") + value[index]); 
                continue;
            } 
        } 
        // Fields missing from the pattern stay 0, and a month or day of 0 makes the DateTime
        // constructor throw.
        return new System.DateTime(year, month, day, hour, minute, second, millisecond); 
    } 
    public void SetPattern(string value) { pattern = value; } 
    public string Format(System.DateTime value) { 
        // The pattern is turned into a "{0:...}" composite format before string.Format is applied.
        System.ICloneable formatted = string.Format(MessageFormatter.FormatMessage("{0:", ByteTransforms.DecodeString(pattern, 'S', 'f', 12, '\n'), "}", 'ȑ', 573), value); 
        return (string)formatted; 
    } 

} 

}

namespace Asn1Codec{

public partial class ObjectHashtable : System.Collections.Hashtable { 
    public ObjectHashtable() {} 
    public ObjectHashtable(System.Collections.Hashtable source) : base(source) {} 
    public ObjectHashtable(int capacity) : base(capacity) {} 
    public object Get(object key) {
        return base[key]; 
    }
    /// <summary>
    /// Put returns the previous value for the key, or null if there was none.
    /// </summary>
    public object Put(object key, object value) {
        object previous;
        previous = base[key];
        base[key] = value;
        object result;
        result = previous;
        return result;
    }
    /// <summary>
    /// Returns the removed value, or null if the key was absent.
    /// </summary>
    public object RemoveAndReturn(object key) {
        object value = base[key];
        base.Remove(key);
        return value; 
    }
    public int GetCount() {
        return base.Count; 
    }
    public System.Collections.ICollection GetKeys() {
        return base.Keys; 
    }
    /// <summary>
    /// The keys are copied into a new list, so the enumerator stays valid if the table changes
    /// later.
    /// </summary>
    public ArrayListEnumerator GetKeyList() {
        object keys=base.Keys;
        object list=new System.Collections.ArrayList((System.Collections.ICollection)keys);
        object enumerator=new ArrayListEnumerator((System.Collections.ArrayList)list);
        object result=enumerator;
        return result as ArrayListEnumerator; 
    }
    public ArrayListEnumerator GetValueList() {
        object values=base.Values;
        object list=new System.Collections.ArrayList((System.Collections.ICollection)values);
        object enumerator=new ArrayListEnumerator((System.Collections.ArrayList)list);
        object result=enumerator;
        return (ArrayListEnumerator)result; 
    }
    /// <summary>
    /// Clone copies the entry references one by one; keys and values themselves are shared, not
    /// copied.
    /// </summary>
    public override object Clone() {
        object copy=new ObjectHashtable();
        object entries=EvdeFen.Sql.WinFrameOption.D(this, 421, 478);
        while (((System.Collections.IDictionaryEnumerator)entries).MoveNext()) 
        {
            ParsedTable.AddEntry((ObjectHashtable)copy, ((System.Collections.IDictionaryEnumerator)entries).Key, ((System.Collections.IDictionaryEnumerator)entries).Value, 107, '=');
        }    
        return (ObjectHashtable)copy; 
    }
} 


/// <summary>
/// Hashtable with typed access; values are cast on the way out, so a value of the wrong type added
/// through the base API throws there.
/// </summary>
public class TypedHashtable<Z, So> : System.Collections.Hashtable { 
    
    public So Get2(Z key) { 
        return (So)base[key]; 
    } 
    
    public So Put(Z key, So value) { 
        object previous = base[key]; 
        base[key] = value; 
        So result, converted; 
        // A missing previous entry gives default(So), which for value types cannot be told apart
        // from a stored default.
        if (previous != null) 
            converted = (So)previous; 
        else { 
            So defaultValue;
            defaultValue = default(So); 
            converted = defaultValue; 
        } 
        result = converted; 
        return result; 
    } 
    
    public So RemoveAndReturn(Z key) { 
        // A missing key with a value-type So makes this unboxing cast of null throw.
        So value = (So)base[key]; 
        base.Remove(key); 
        return value; 
    } 
    
    public int GetCount() { 
        return base.Count; 
    } 
    
    public System.Collections.ICollection GetKeys() { 
        return base.Keys; 
    } 
    
    public ArrayListEnumerator GetKeyList() { 
        object keys = base.Keys; 
        object list = new System.Collections.ArrayList((System.Collections.ICollection)keys); 
        object enumerator = new ArrayListEnumerator((System.Collections.ArrayList)list); 
        object result = enumerator; 
        return (ArrayListEnumerator)result; 
    } 
    
    /// <summary>
    /// Returns a snapshot list, not a live view of the keys.
    /// </summary>
    public System.Collections.Generic.ICollection<Z> GetKeyCollection() { 
        object keys = new System.Collections.Generic.List<Z>(); 
        object enumerator = base.Keys.GetEnumerator(); 
        try 
        { 
            while (((System.Collections.IEnumerator)enumerator).MoveNext()) 
            { 
                object key = ((System.Collections.IEnumerator)enumerator).Current; 
                ((System.Collections.Generic.List<Z>)keys).Add((Z)key); 
            } 
        } 
        finally 
        { 
            object disposable=(System.Collections.IEnumerator)enumerator as System.IDisposable;
            if (disposable is System.IDisposable)
                ((System.IDisposable)disposable).Dispose();
        } 
        object result = (System.Collections.Generic.List<Z>)keys; 
        return result as System.Collections.Generic.ICollection<Z>; 
    } 
    
    public System.Collections.Generic.ICollection<So> GetValueCollection() { 
        object values = new System.Collections.Generic.List<So>(); 
        object enumerator = base.Values.GetEnumerator(); 
        try 
        { 
            while (((System.Collections.IEnumerator)enumerator).MoveNext()) 
            { 
                object value = ((System.Collections.IEnumerator)enumerator).Current; 
                ((System.Collections.Generic.List<So>)values).Add((So)value); 
            } 
        } 
        finally 
        { 
            object disposable=(System.Collections.IEnumerator)enumerator as System.IDisposable;
            if (disposable is System.IDisposable)
                ((System.IDisposable)disposable).Dispose();
        } 
        object result = (System.Collections.Generic.List<So>)values; 
        return result as System.Collections.Generic.ICollection<So>; 
    } 
    
    /// <summary>
    /// The clone is an ObjectHashtable, not a TypedHashtable, so callers cannot cast it back to the
    /// typed form.
    /// </summary>
    public override object Clone() { 
        object copy = new ObjectHashtable(); 
        object entries = EvdeFen.Sql.WinFrameOption.D(this, 266, 369); 
        while (((System.Collections.IDictionaryEnumerator)entries).MoveNext()) 
        { 
            ParsedTable.AddEntry((ObjectHashtable)copy, ((System.Collections.IDictionaryEnumerator)entries).Key, ((System.Collections.IDictionaryEnumerator)entries).Value, 768, '͖'); 
        } 
        return (ObjectHashtable)copy; 
    } 
    
} 

}
namespace Asn1Codec { 
public class SortableList : System.Collections.ArrayList { 
    public SortableList() {} 
    public SortableList(int capacity) : base(capacity) {} 
    public int CountItems() { 
        return ColumnVisitor.CountItems(this, 'Ǌ', 'ƥ'); 
    } 
    public object GetItem(int index) { 
        return FileAttachment.GetListItem(this, index, 'ɽ', 536);
    } 
    public void SetItem(int index, object item) { 
        EvdeFen.Functions.LEFT.InsertOrReplace(this, index, item, 345, 'ř'); 
    } 
    /// <summary>
    /// Stable in-place insertion sort: larger items move one slot right until the insertion point
    /// is reached. O(n^2) comparisons.
    /// </summary>
    public void InsertionSort(System.Collections.IComparer comparer) { 
        // An empty list returns before the null check, so a null comparer is accepted when there
        // is nothing to sort.
        if (ColumnVisitor.CountItems(this, 'ɔ', 'Ȼ') <= 0) return; 
        if (comparer == null) throw new System.ArgumentNullException("comparer"); 
        int count = ColumnVisitor.CountItems(this, 'Ĉ', 'ŧ'); 
        for (int i = 1; i < count; i++) { 
            object item = FileAttachment.GetListItem(this, i, '̽', 856); 
            int j; 
            // The loop stops on a compare of 0 or less, so equal items keep their order.
            for (j = i - 1; j >= 0 && comparer.Compare(FileAttachment.GetListItem(this, j, 'ϫ', 910), item) > 0; j--) this[j + 1] = FileAttachment.GetListItem(this, j, 'Ń', 294); 
            this[j + 1] = item; 
        } 
    } } } 
namespace Asn1Codec {

public class TypedList<SX> : System.Collections.Generic.IList<SX>, System.Collections.Generic.ICollection<SX>, System.Collections.Generic.IEnumerable<SX>, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable {
    /// <summary>
    /// The wrapper shares the given list instead of copying it, so changes show up through both.
    /// </summary>
    public static implicit operator TypedList<SX>(System.Collections.Generic.List<SX> source) {
        if (source == null)
            return null;
        var list = new TypedList<SX>();
        list.SetList(source);
        return list;
    }

    /// <summary>
    /// A null TypedList makes this conversion throw.
    /// </summary>
    public static implicit operator System.Collections.Generic.List<SX>(TypedList<SX> source) {
        return source.GetList();
    }

    private System.Collections.Generic.List<SX> items = new System.Collections.Generic.List<SX>();
    public void SetCapacity(int capacity) {
        this.items.Capacity = capacity;
    }

    public void Add(SX item) {
        this.items.Add(item);
    }

    public void InsertItem(int index, SX item) {
        this.items.Insert(index, item);
    }

    public void AddRange(System.Collections.Generic.ICollection<SX> collection) {
        this.items.AddRange(collection);
    }

    public SX Get(int index) {
        return this[index];
    }

    public void SetAt(int index, SX item) {
        this[index] = item;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        object enumerator = GetTypedEnumerator();
        return (System.Collections.IEnumerator)enumerator;
    }

    System.Collections.Generic.IEnumerator<SX> System.Collections.Generic.IEnumerable<SX>.GetEnumerator() {
        object enumerator = GetTypedEnumerator();
        return (System.Collections.Generic.IEnumerator<SX>)enumerator;
    }

    public TypedEnumerator<SX> GetTypedEnumerator() {
        return new TypedEnumerator<SX>(this);
    }

    /// <summary>
    /// Replaces the backing list by reference with no null check; later calls will throw if it is
    /// null.
    /// </summary>
    public void SetList(System.Collections.Generic.List<SX> list) {
        this.items = list;
    }

    public System.Collections.Generic.List<SX> GetList() {
        return this.items;
    }

    /// <summary>
    /// The indexer is named "E", which is the name other .NET languages see.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("E")]
    public SX this[int i] {
        get {
            return this.items[i];
        }

        set { this.items[i] = value; }
    }

    public int GetCount() {
        return this.items.Count;
    }

    public SX[] ToArray() {
        return ToArrayOf(typeof(SX));
    }

    /// <summary>
    /// The type argument is not used; the array is always SX[].
    /// </summary>
    public SX[] ToArrayOf(System.Type type) {
        System.Array array = new SX[GetCount()];
        for (int r = 0; r < GetCount(); r++)
            (array as SX[])[r] = Get(r);
        return array as SX[];
    }

    public bool Contains(SX item) {
        return this.items.Contains(item);
    }

    public virtual void Clear() {
        this.items.Clear();
    }

    public int IndexOf(SX item) {
        return this.items.IndexOf(item);
    }

    public int Count {
        get {
            return GetCount();
        }
    }

    public void RemoveAt(int i) {
        this.items.RemoveAt(i);
    }

    public void CopyTo(SX[] array, int arrayIndex) {
        this.items.CopyTo(array, arrayIndex);
    }

    bool System.Collections.IList.IsReadOnly {
        get {
            return ((System.Collections.IList)this.items).IsReadOnly;
        }
    }

    bool System.Collections.IList.IsFixedSize {
        get {
            return ((System.Collections.IList)this.items).IsFixedSize;
        }
    }

    object System.Collections.IList.this[int i] {
        get {
            return ((System.Collections.IList)this.items)[i];
        }

        set { ((System.Collections.IList)this.items)[i] = value; }
    }

    void System.Collections.IList.Remove(object item) {
        ((System.Collections.IList)this.items).Remove(item);
    }

    void System.Collections.IList.Insert(int i, object item) {
        ((System.Collections.IList)this.items).Insert(i, item);
    }

    int System.Collections.IList.IndexOf(object item) {
        return ((System.Collections.IList)this.items).IndexOf(item);
    }

    bool System.Collections.IList.Contains(object item) {
        return ((System.Collections.IList)this.items).Contains(item);
    }

    int System.Collections.IList.Add(object item) {
        return ((System.Collections.IList)this.items).Add(item);
    }

    void System.Collections.ICollection.CopyTo(System.Array array, int index) {
        ((System.Collections.ICollection)this.items).CopyTo(array, index);
    }

    bool System.Collections.ICollection.IsSynchronized {
        get {
            return ((System.Collections.ICollection)this.items).IsSynchronized;
        }
    }

    object System.Collections.ICollection.SyncRoot {
        get {
            return ((System.Collections.ICollection)this.items).SyncRoot;
        }
    }

    bool System.Collections.Generic.ICollection<SX>.IsReadOnly {
        get {
            return ((System.Collections.Generic.ICollection<SX>)this.items).IsReadOnly;
        }
    }

    public void Insert(int index, SX item) {
        this.items.Insert(index, item);
    }

    public bool Remove(SX item) {
        return this.items.Remove(item);
    }

    public void Sort(System.Comparison<SX> comparison) {
        this.items.Sort(comparison);
    }
}

/// <summary>
/// Walks the list by index with no version check, so changes while enumerating are not detected.
/// </summary>
public class TypedEnumerator<Si> : System.Collections.Generic.IEnumerator<Si>, System.IDisposable, System.Collections.IEnumerator {
    private TypedList<Si> list;
    private int position = -1;
    private Si current;
    public TypedEnumerator(TypedList<Si> source) {
        this.list = source;
        position = -1;
        current = default(Si);
    }

    public bool MoveNext() {
        bool moved;
        // The position keeps growing on each call after the end, and Current keeps its last value.
        if ((position += 1) >= this.list.GetCount()) {
            moved = false;
        } else {
            current = this.list[position];
            moved = true;
        }
        return moved;
    }

    public void Reset() {
        position = -1;
    }

    void System.IDisposable.Dispose() {
    }

    public Si Current {
        get {
            return current;
        }
    }

    object System.Collections.IEnumerator.Current {
        get {
            return this.Current;
        }
    }
} 
}

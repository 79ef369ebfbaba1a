/*
 * Declares limb-array value types and point types built from them, plus `BasePointTables`, which
 * lazily builds shared static tables from a base point. The base point is prepared by
 * `InitializeBasePoint`. `ComputeBaseMultiples` derives 448 successive values from `baseCached`,
 * and `ComputeCombTable` derives a 64-entry comb table and a 28-word scalar adjustment from
 * `baseExtended` and `Modulus`. Each builder is guarded by its own lock object with a check before
 * and after entering. Many classes also carry static wrappers that call one framework API only
 * when two arguments XOR to a fixed constant, and otherwise return a fallback or do nothing.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.IO;
using System.Xml;
using System.Collections;
using System.Web.UI;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Sockets;
namespace kwo170n {
/// <summary>
/// Holds ten signed 32-bit limbs and has no behaviour. Nothing here normalises or range-checks
/// them, so the code that fills the limbs decides their meaning.
/// </summary>
internal sealed class SmallFieldElement {
	public int Limb0;
	public int Limb1;
	public int Limb2;
	public int Limb3;
	public int Limb4;
	public int Limb5;
	public int Limb6;
	public int Limb7;
	public int Limb8;
	public int Limb9;
	public SmallFieldElement() {
	}
	public SmallFieldElement(int limb0, int limb1, int limb2, int limb3, int limb4, int limb5, int limb6, int limb7, int limb8, int limb9) {
		this.Limb0 = limb0;
		Limb1 = limb1;
		Limb2 = limb2;
		this.Limb3 = limb3;
		this.Limb4 = limb4;
		Limb5 = limb5;
		Limb6 = limb6;
		Limb7 = limb7;
		Limb8 = limb8;
		this.Limb9 = limb9;
	}
}
/// <summary>
/// Has the same ten-limb shape as `SmallFieldElement` but with 64-bit limbs; the default
/// constructor leaves every limb zero.
/// </summary>
internal sealed class WideFieldElement {
	public long Limb0;
	public long Limb1;
	public long Limb2;
	public long Limb3;
	public long Limb4;
	public long Limb5;
	public long Limb6;
	public long Limb7;
	public long Limb8;
	public long Limb9;
	public WideFieldElement() {
	}
	/// <summary>
	/// Returns the Guid's 16-byte form only when selector XOR key is 101, for example key 100 with
	/// selector 1. Any other pair yields null, so callers must handle a null array.
	/// </summary>
	internal static byte[] GuidToBytes(ref System.Guid guid, short key, int selector) {
		if ((selector ^ key) != 101) {
			return null;
		}
		return guid.ToByteArray();
	}
}
/// <summary>
/// Each coordinate is allocated on construction, so none is null unless a caller reassigns it.
/// </summary>
internal sealed class SmallProjectivePoint {
	public SmallFieldElement X = new SmallFieldElement();
	public SmallFieldElement Y = new SmallFieldElement();
	public SmallFieldElement Z = new SmallFieldElement();
	public SmallProjectivePoint() {
	}
	/// <summary>
	/// Renders only when selector XOR key is 65; any other pair does nothing and reports nothing.
	/// </summary>
	internal static void RenderControl<TWriter, TControl>(TControl control, TWriter writer, short key, char selector) where TWriter : System.Web.UI.HtmlTextWriter where TControl : System.Web.UI.Control {
		if ((selector ^ key) == 65) {
			control.RenderControl((System.Web.UI.HtmlTextWriter)writer);
		}
	}
	/// <summary>
	/// Auto layout lets the runtime reorder these fields, so the struct cannot be marshalled to
	/// unmanaged code and its byte layout must not be relied on.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct Entry {
		internal int FirstNumber;
		internal int SecondNumber;
		internal long LongNumber;
		internal bool FirstFlag;
		internal bool SecondFlag;
		internal nk Kind;
		internal string FirstText;
		internal int ThirdNumber;
		internal string SecondText;
		internal int FourthNumber;
	}
}
/// <summary>
/// Adds a fourth coordinate, `T`, to the three of the projective form, and all four are allocated
/// up front.
/// </summary>
internal sealed class SmallExtendedPoint {
	public SmallFieldElement X = new SmallFieldElement();
	public SmallFieldElement Y = new SmallFieldElement();
	public SmallFieldElement Z = new SmallFieldElement();
	public SmallFieldElement T = new SmallFieldElement();
	public SmallExtendedPoint() {
	}
	/// <summary>
	/// The five references start null and the type has no logic of its own.
	/// </summary>
	internal sealed class ElementGroup {
		internal Xj First;
		internal Xj Second;
		internal Xj Third;
		internal Xj Fourth;
		internal Xj Fifth;
		internal ElementGroup() {
		}
	}
	internal sealed class ValueHolder {
		internal RwY Value;
		internal ValueHolder() {
		}
	}
	/// <summary>
	/// Bundles a buffer, flags, three async callbacks, a work-item callback and an address; every
	/// field starts at its default until a caller sets it.
	/// </summary>
	internal sealed class SocketState {
		internal int Number;
		internal byte[] Buffer;
		internal bool FirstFlag;
		internal bool SecondFlag;
		internal System.AsyncCallback FirstCallback;
		internal System.AsyncCallback SecondCallback;
		internal System.AsyncCallback ThirdCallback;
		internal System.Threading.WaitCallback WorkCallback;
		internal System.Net.IPAddress Address;
		internal System.Net.Sockets.AddressFamily AddressFamily;
		internal SocketState() {
		}
	}
}
/// <summary>
/// Has the same four allocated coordinates as `SmallExtendedPoint`.
/// </summary>
internal sealed class SmallCompletedPoint {
	public SmallFieldElement X = new SmallFieldElement();
	public SmallFieldElement Y = new SmallFieldElement();
	public SmallFieldElement Z = new SmallFieldElement();
	public SmallFieldElement T = new SmallFieldElement();
	public SmallCompletedPoint() {
	}
	/// <summary>
	/// Opens the file only when selector XOR key is 71, and otherwise returns null. The cast
	/// through object throws `InvalidCastException` if `TPath` is not a string, and
	/// `File.OpenWrite` opens an existing file without truncating it.
	/// </summary>
	internal static System.IO.FileStream OpenWrite<TPath>(TPath path, short key, short selector) where TPath : class {
		if ((selector ^ key) != 71) {
			return null;
		}
		return System.IO.File.OpenWrite((string)(object)path);
	}
}
/// <summary>
/// The parameterless constructor allocates three fresh elements. The three-argument one stores the
/// given references, so later changes to those objects show through here.
/// </summary>
internal sealed class SmallPrecomputedPoint {
	public SmallFieldElement Element1;
	public SmallFieldElement Element2;
	public SmallFieldElement Element3;
	public SmallPrecomputedPoint() {
		this.Element1 = new SmallFieldElement();
		Element2 = new SmallFieldElement();
		Element3 = new SmallFieldElement();
	}
	public SmallPrecomputedPoint(SmallFieldElement element1, SmallFieldElement element2, SmallFieldElement element3) {
		this.Element1 = element1;
		Element2 = element2;
		Element3 = element3;
	}
}
/// <summary>
/// Holds four coordinates, each allocated on construction.
/// </summary>
internal sealed class SmallCachedPoint {
	public SmallFieldElement Element1 = new SmallFieldElement();
	public SmallFieldElement Element2 = new SmallFieldElement();
	public SmallFieldElement Element3 = new SmallFieldElement();
	public SmallFieldElement Element4 = new SmallFieldElement();
	public SmallCachedPoint() {
	}
	internal sealed class ElementGroup {
		internal Xj First;
		internal Xj Second;
		internal Xj Third;
		internal Xj Fourth;
		internal Xj Fifth;
		internal Xj Sixth;
		internal ElementGroup() {
		}
	}
	internal sealed class ValuePair {
		internal FnE First;
		internal IXmlEncryptionEvents Second;
		internal ValuePair() {
		}
	}
}
/// <summary>
/// Holds sixteen unsigned 32-bit limbs. It is the element type for every point class below and for
/// the comb table arithmetic.
/// </summary>
internal sealed class FieldElement {
	public uint Limb0;
	public uint Limb1;
	public uint Limb2;
	public uint Limb3;
	public uint Limb4;
	public uint Limb5;
	public uint Limb6;
	public uint Limb7;
	public uint Limb8;
	public uint Limb9;
	public uint Limb10;
	public uint Limb11;
	public uint Limb12;
	public uint Limb13;
	public uint Limb14;
	public uint Limb15;
	public FieldElement() {
	}
	public FieldElement(uint limb0, uint limb1, uint limb2, uint limb3, uint limb4, uint limb5, uint limb6, uint limb7, uint limb8, uint limb9, uint limb10, uint limb11, uint limb12, uint limb13, uint limb14, uint limb15) {
		Limb0 = limb0;
		Limb1 = limb1;
		Limb2 = limb2;
		Limb3 = limb3;
		this.Limb4 = limb4;
		Limb5 = limb5;
		Limb6 = limb6;
		this.Limb7 = limb7;
		Limb8 = limb8;
		this.Limb9 = limb9;
		Limb10 = limb10;
		Limb11 = limb11;
		this.Limb12 = limb12;
		Limb13 = limb13;
		Limb14 = limb14;
		Limb15 = limb15;
	}
	/// <summary>
	/// Runs the XPath query only when key XOR selector is 44, and otherwise returns null. An
	/// `xpath` that is not a string throws on the cast.
	/// </summary>
	internal static System.Xml.XmlNodeList SelectNodes<TNode, TXPath>(TNode node, TXPath xpath, short key, char selector) where TNode : System.Xml.XmlNode where TXPath : class {
		if ((key ^ selector) != 44) {
			return null;
		}
		return node.SelectNodes((string)(object)xpath);
	}
	/// <summary>
	/// On a mismatch it returns `key` itself rather than a search result; key 5 with selector 5
	/// gives 0, not 122, so 5 comes back. On a match, `ArrayList.IndexOf` returns -1 when the value
	/// is absent.
	/// </summary>
	internal static int IndexOf<TList, TValue>(TList list, TValue value, int startIndex, int key, int selector) where TList : System.Collections.ArrayList {
		if ((key ^ selector) != 122) {
			return key;
		}
		return list.IndexOf((object)value, startIndex);
	}
}
internal sealed class AffinePoint {
	public FieldElement X = new FieldElement();
	public FieldElement Y = new FieldElement();
	public AffinePoint() {
	}
	/// <summary>
	/// A mismatched pair (selector XOR key not 110) returns true for any character instead of
	/// testing it.
	/// </summary>
	internal static bool IsLetterOrDigit(char character, int key, char selector) {
		if ((selector ^ key) != 110) {
			return true;
		}
		return char.IsLetterOrDigit(character);
	}
}
internal sealed class FieldElementPair {
	public FieldElement First = new FieldElement();
	public FieldElement Second = new FieldElement();
	public FieldElementPair() {
	}
}
/// <summary>
/// Holds five field elements, one more than `SmallCachedPoint`.
/// </summary>
internal sealed class CachedPoint {
	public FieldElement Element1 = new FieldElement();
	public FieldElement Element2 = new FieldElement();
	public FieldElement Element3 = new FieldElement();
	public FieldElement Element4 = new FieldElement();
	public FieldElement Element5 = new FieldElement();
	public CachedPoint() {
	}
}
/// <summary>
/// Carries two extra coordinates, `T1` and `T2`, alongside `X`, `Y` and `Z`.
/// </summary>
internal sealed class ExtendedPoint {
	public FieldElement X = new FieldElement();
	public FieldElement Y = new FieldElement();
	public FieldElement Z = new FieldElement();
	public FieldElement T1 = new FieldElement();
	public FieldElement T2 = new FieldElement();
	public ExtendedPoint() {
	}
}
internal sealed class ProjectivePoint {
	public FieldElement X = new FieldElement();
	public FieldElement Y = new FieldElement();
	public FieldElement Z = new FieldElement();
	public ProjectivePoint() {
	}
	/// <summary>
	/// Sets the option only when selector XOR key is 25. The value is boxed so the object overload
	/// of `SetSocketOption` is used whatever `TValue` is.
	/// </summary>
	internal static void SetSocketOption<TValue, TSocket>(TSocket socket, System.Net.Sockets.SocketOptionLevel level, System.Net.Sockets.SocketOptionName name, TValue value, short key, char selector) where TSocket : System.Net.Sockets.Socket {
		if ((selector ^ key) == 25) {
			socket.SetSocketOption(level, name, (object)value);
		}
	}
	/// <summary>
	/// Both index arrays are null until assigned.
	/// </summary>
	internal sealed class IndexSet {
		internal int[] FirstIndexes;
		internal int[] SecondIndexes;
		internal bool Flag;
		internal IndexSet() {
		}
	}
}
/// <summary>
/// `ComputeCombTable` uses this as the output of `EZi.EK`: its `Point` goes into the comb table and
/// its `Factor` into the matching `factors` slot.
/// </summary>
internal sealed class PointWithFactor {
	public ProjectivePoint Point = new ProjectivePoint();
	public FieldElement Factor = new FieldElement();
	public PointWithFactor() {
	}
	/// <summary>
	/// Returns the current process only when selector XOR key is 114. The returned `Process` is
	/// `IDisposable` and is left to the caller to dispose.
	/// </summary>
	internal static System.Diagnostics.Process GetCurrentProcess(char key, char selector) {
		if ((selector ^ key) != 114) {
			return null;
		}
		return System.Diagnostics.Process.GetCurrentProcess();
	}
}
/// <summary>
/// `InitializeModulus` creates the one instance used here with 14 words, shift 30 and the seven
/// `reductionWords`. The constructor keeps the array reference it is given.
/// </summary>
internal sealed class ScalarModulus {
	public int WordCount;
	public uint TopBitShift;
	public int ReductionLength;
	public uint[] ReductionWords;
	public ScalarModulus(int wordCount, uint topBitShift, int reductionLength, uint[] reductionWords) {
		WordCount = wordCount;
		TopBitShift = topBitShift;
		ReductionLength = reductionLength;
		ReductionWords = reductionWords;
	}
	internal static byte[] GetCertificateBytes<TCertificate>(TCertificate certificate, int key, char selector) where TCertificate : System.Security.Cryptography.X509Certificates.X509Certificate {
		// The switch maps selector XOR key to a result: 76 gives the raw certificate bytes, 77 the
		// public key bytes, and anything else null.
		switch ((selector ^ key) - 76) {
		case 0:
			return certificate.GetRawCertData();
		case 1:
			return certificate.GetPublicKey();
		default:
			return null;
		}
	}
	internal sealed class ExceptionHolder {
		internal System.Exception Error;
		internal ExceptionHolder() {
		}
	}
}
internal sealed class IntPair {
	public int First;
	public int Second;
	public IntPair() {
	}
	/// <summary>
	/// Assigns the key only when check XOR selector is 43; otherwise the algorithm keeps its
	/// current key.
	/// </summary>
	internal static void SetKey<TAlgorithm>(TAlgorithm algorithm, byte[] key, int check, char selector) where TAlgorithm : System.Security.Cryptography.KeyedHashAlgorithm {
		if ((check ^ selector) == 43) {
			algorithm.Key = key;
		}
	}
	/// <summary>
	/// Sets the timeout in milliseconds only when selector XOR key is 102.
	/// </summary>
	internal static void SetTimeout<TRequest>(TRequest request, int timeout, char key, int selector) where TRequest : System.Net.WebRequest {
		if ((selector ^ key) == 102) {
			request.Timeout = timeout;
		}
	}
}
/// <summary>
/// All state is static and shared across threads, and each table is built at most once behind its
/// own lock object.
/// </summary>
internal sealed class BasePointTables {
	/// <summary>
	/// These stay zero until `InitializeCombTable` sets them to 8, 4 and 14.
	/// </summary>
	public static int CombBlocks;
	public static int CombTeeth;
	public static int CombSpacing;
	public static CachedPoint[] BaseMultiples;
	/// <summary>
	/// Holds the 28-word array `ComputeCombTable` fills, with one 14-word half chosen by the low
	/// bit of the reduced words.
	/// </summary>
	public static uint[] ScalarAdjustment;
	/// <summary>
	/// Uses a check, then `Yd.w` on `basePointLock`, then a second check, with `MonitorExitProxy.e`
	/// in `finally`. The flag is set only after all three `EZi` calls return, so an exception
	/// leaves it false and the next call retries. The calls run in the order `basePoint`,
	/// `baseCached`, `baseExtended`, each using the previous result.
	/// </summary>
	public static void InitializeBasePoint() {
		if (!basePointInitialized) {
			object syncRoot;
			Yd.w<object>(syncRoot = basePointLock, 687, 664);
			try {
				if (!basePointInitialized) {
					EZi.aU(basePoint);
					EZi.Kc(ref baseCached, basePoint);
					EZi.Eb(ref baseExtended, baseCached);
					basePointInitialized = true;
				}
			} finally {
				MonitorExitProxy.e<object>(syncRoot, 204, '¸');
			}
		}
	}
	/// <summary>
	/// Treats a null or empty `CombTable` as not built. The parameters give 8*4*14 = 448 positions,
	/// which passes the 446 minimum, and 8&lt;&lt;3 = 64 entries. If `ComputeCombTable` returns
	/// null, the field stays null and a later call tries again.
	/// </summary>
	public static void InitializeCombTable() {
		if (CombTable == null || CombTable.Length == 0) {
			object syncRoot;
			Yd.w<object>(syncRoot = combTableLock, 576, 631);
			try {
				if (CombTable == null || CombTable.Length == 0) {
					CombBlocks = 8;
					CombTeeth = 4;
					CombSpacing = 14;
					CombTable = ComputeCombTable(CombBlocks, CombTeeth, CombSpacing);
				}
			} finally {
				MonitorExitProxy.e<object>(syncRoot, 58, 'N');
			}
		}
	}
	/// <summary>
	/// Rechecks after `Yd.w` so two racing callers do not both store a result.
	/// </summary>
	public static void InitializeBaseMultiples() {
		if (BaseMultiples == null || BaseMultiples.Length == 0) {
			object syncRoot;
			Yd.w<object>(syncRoot = baseMultiplesLock, 895, 840);
			try {
				if (BaseMultiples == null || BaseMultiples.Length == 0) {
					BaseMultiples = ComputeBaseMultiples();
				}
			} finally {
				MonitorExitProxy.e<object>(syncRoot, 929, 'ϕ');
			}
		}
	}
	/// <summary>
	/// `current` starts from `baseCached` through `EZi.Kv`, and entry i is taken after i calls to
	/// `EZi.av`. This method reads whatever `baseCached` holds at the time, so
	/// `InitializeBasePoint` must run first to supply a prepared value. It returns the existing
	/// array when one is already stored.
	/// </summary>
	public static CachedPoint[] ComputeBaseMultiples() {
		if (BaseMultiples != null && BaseMultiples.Length != 0) {
			return BaseMultiples;
		}
		CachedPoint current = new CachedPoint();
		EZi.Kv(ref current, baseCached);
		// All 448 slots are allocated first, so every `EZi.Kv` call gets a non-null target.
		CachedPoint[] multiples = new CachedPoint[448];
		for (int index = 0; index < multiples.Length; index++) {
			multiples[index] = new CachedPoint();
		}
		EZi.Kv(ref multiples[0], current);
		for (int index = 1; index <= multiples.Length - 1; index++) {
			EZi.av(current);
			EZi.Kv(ref multiples[index], current);
		}
		return multiples;
	}
	/// <summary>
	/// Builds, for each block, 2^(teeth-1) entries from snapshots of `point` taken every `spacing`
	/// steps. It also records each entry's factor. It then passes the factors to `EZi.vc` once and
	/// combines every coordinate with its result.
	/// </summary>
	private static ProjectivePoint[] ComputeCombTable(int blocks, int teeth, int spacing) {
		// Rejects non-positive parameters or fewer than 446 total positions by returning null
		// rather than throwing.
		if (blocks < 1 || teeth < 1 || spacing < 1 || blocks * teeth * spacing < 446) {
			return null;
		}
		ExtendedPoint point = new ExtendedPoint();
		ExtendedPoint sum = new ExtendedPoint();
		PointWithFactor temp = new PointWithFactor();
		FieldElement product = new FieldElement();
		if (Modulus == null) {
			InitializeModulus();
		}
		EZi.Ku(ref point, baseExtended);
		// Holds the snapshot after the first step of each tooth except the last; it is overwritten
		// for every block.
		PointWithFactor[] doublings = new PointWithFactor[teeth - 1];
		for (int index = 0; index < doublings.Length; index++) {
			doublings[index] = new PointWithFactor();
		}
		int entryCount = blocks << (teeth - 1);
		FieldElement[] factors = new FieldElement[entryCount];
		FieldElement[] inverses = new FieldElement[entryCount];
		ProjectivePoint[] table = new ProjectivePoint[entryCount];
		for (int index = 0; index < table.Length; index++) {
			table[index] = new ProjectivePoint();
		}
		for (int index = 0; index < factors.Length; index++) {
			factors[index] = new FieldElement();
			inverses[index] = new FieldElement();
		}
		// `wordCount` for 448 is 448/32+1 = 15. Each word is set to `uint.MaxValue`, and adding
		// 1<<(448%32) = 1 wraps the top word to 0.
		uint[] adjustment = new uint[28];
		int wordCount = blocks * teeth * spacing / 32 + 1;
		if (wordCount < 14) {
			throw new System.Security.Cryptography.CryptographicException("Should not happen.");
		}
		uint[] words = new uint[wordCount];
		for (int index = 0; index < wordCount; index++) {
			words[index] = uint.MaxValue;
		}
		words[wordCount - 1] = unchecked(words[wordCount - 1] + (uint)(1 << (blocks * teeth * spacing % 32)));
		EZi.P(ref words, wordCount, 0u, Modulus);
		// Exactly one of these two offsets is 0 and the other is 14, depending on the low bit of
		// `words[0]`. The reduced words and the `EZi.B` output therefore fill opposite halves of
		// `adjustment`.
		int evenOffset = 14 * ((int)words[0] & 1);
		int oddOffset = 14 * (~(int)words[0] & 1);
		for (int index = 0; index <= 13; index++) {
			adjustment[evenOffset + index] = words[index];
		}
		EZi.B(ref adjustment, oddOffset, words, 14, Modulus.ReductionWords, Modulus.ReductionLength, -1);
		// With `TopBitShift` 30 and `WordCount` 14, this adds 1<<30 to `adjustment[oddOffset +
		// 13]`.
		if (Modulus.TopBitShift != 0u) {
			int topIndex = oddOffset + Modulus.WordCount - 1;
			adjustment[topIndex] = unchecked(adjustment[topIndex] + (uint)(1 << (int)Modulus.TopBitShift));
		}
		ScalarAdjustment = adjustment;
		// Tooth 0 starts `sum` from `point` with `EZi.Ku`, and later teeth fold the `EZi.EK`
		// result into `sum` with `EZi.Ks`.
		for (int block = 0; block <= blocks - 1; block++) {
			for (int tooth = 0; tooth <= teeth - 1; tooth++) {
				if (tooth > 0) {
					EZi.EK(ref temp, point);
					EZi.Ks(ref sum, temp);
				} else {
					EZi.Ku(ref sum, point);
				}
				// Skips the remaining steps after the last tooth of the last block, because
				// `point` is not read again.
				if (tooth == teeth - 1 && block == blocks - 1) {
					break;
				}
				// `EZi.af` runs `spacing` times per tooth: once before the `doublings` snapshot,
				// then `spacing`-1 more times, which is 14 in total.
				EZi.af(point);
				if (tooth < teeth - 1) {
					EZi.EK(ref doublings[tooth], point);
				}
				for (int step = 0; step <= spacing - 2; step++) {
					EZi.af(point);
				}
			}
			// Walks entries 0..7 in Gray order 0,1,3,2,6,7,5,4. For block 0, `position` is 7 XOR
			// gray, giving slots 7,6,4,5,1,0,2,3, and block 1 lands in 8..15. Each block fills
			// only its own eight slots.
			int entry = 0;
			while (true) {
				int gray = entry ^ (entry >> 1);
				int position = (((block + 1) << (teeth - 1)) - 1) ^ gray;
				EZi.EK(ref temp, sum);
				EZi.KQ(ref table[position], temp.Point);
				EZi.lZ(ref factors[position], temp.Factor);
				if (entry >= (1 << (teeth - 1)) - 1) {
					break;
				}
				// Consecutive Gray codes differ in one bit, and this loop finds its index. For
				// example, entry 1 has gray 1 and the next gray is 3, so `changed` is 2 and `bit`
				// is 1.
				int changed = (entry + 1) ^ ((entry + 1) >> 1) ^ gray;
				int bit = 0;
				while (changed > 1) {
					changed >>= 1;
					bit++;
				}
				// If that bit is set in the current gray code, `doublings[bit]` goes through
				// `EZi.Ks`; otherwise it goes through `EZi.Kn`.
				if ((gray & (1 << bit)) > 0) {
					EZi.Ks(ref sum, doublings[bit]);
				} else {
					EZi.Kn(ref sum, doublings[bit]);
				}
				entry++;
			}
		}
		// `EZi.vc` handles all 64 factors in one call, and each coordinate is then passed through
		// `vI`, `O` and `lZ` with its own `inverses` slot.
		EZi.vc(ref inverses, factors, entryCount);
		for (int index = 0; index <= entryCount - 1; index++) {
			EZi.vI(ref product, table[index].X, inverses[index]);
			EZi.O(ref product);
			EZi.lZ(ref table[index].X, product);
			EZi.vI(ref product, table[index].Y, inverses[index]);
			EZi.O(ref product);
			EZi.lZ(ref table[index].Y, product);
			EZi.vI(ref product, table[index].Z, inverses[index]);
			EZi.O(ref product);
			EZi.lZ(ref table[index].Z, product);
		}
		// Throws if `EZi.X` reports a nonzero value for the first inverse.
		if (EZi.X(inverses[0]) != 0) {
			throw new System.Security.Cryptography.CryptographicException("Should not happen.");
		}
		return table;
	}
	/// <summary>
	/// Has no lock, so racing callers may each create an instance; the last write wins, and every
	/// instance has the same content.
	/// </summary>
	public static void InitializeModulus() {
		if (Modulus == null) {
			Modulus = new ScalarModulus(14, 30u, reductionWords.Length, reductionWords);
		}
	}
	public BasePointTables() {
	}
	public static ProjectivePoint[] CombTable = null;
	public static ScalarModulus Modulus = null;
	private static AffinePoint basePoint = new AffinePoint();
	private static CachedPoint baseCached = new CachedPoint();
	private static ExtendedPoint baseExtended = new ExtendedPoint();
	/// <summary>
	/// Supplies `ReductionWords`; `ReductionLength` is taken from this array's length, which is 7.
	/// </summary>
	private static uint[] reductionWords = new uint[]{1420278541u, 3699850605u, 1916432554u, 3734191501u, 1361693039u, 1001465014u, 2201345046u};
	private static bool basePointInitialized = false;
	/// <summary>
	/// Each table has its own lock object, so building one does not block callers waiting on
	/// another.
	/// </summary>
	private static object basePointLock = new object();
	private static object combTableLock = new object();
	private static object baseMultiplesLock = new object();
}
}

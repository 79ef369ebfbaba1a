/*
 * Builds and caches static point tables and word sets, and defines the plain data holders those
 * builders use, plus thin wrappers over platform calls and an abstract ElGamal key base. The base
 * initializers fill basePair, copy it into baseWordSet, then derive basePoint from that. The table
 * builders start from basePoint, step a working state with FieldMath, and collect one denominator
 * per entry. They invert the denominators in a single InvertWords call and then rescale every
 * coordinate. Each static cache is built once under its own lock object with a check before and
 * after locking, and base initialization must run before any table is built.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Web;


namespace Asn1Codec
{

	/// <summary>
	/// Ten independent int slots; the parameterless constructor leaves every slot at zero.
	/// </summary>
	internal sealed class BigNumberParts
	{
		public BigNumberParts(int firstPart, int secondPart, int thirdPart, int fourthPart, int fifthPart, int sixthPart, int seventhPart, int eighthPart, int ninthPart, int tenthPart)
		{
			FirstPart = firstPart;
			SecondPart = secondPart;
			ThirdPart = thirdPart;
			FourthPart = fourthPart;
			FifthPart = fifthPart;
			SixthPart = sixthPart;
			SeventhPart = seventhPart;
			EighthPart = eighthPart;
			NinthPart = ninthPart;
			TenthPart = tenthPart;
		}


		public BigNumberParts()
		{
			
		}


		/// <summary>
		/// Wraps a single FeedListenerBase reference, which stays null until assigned.
		/// </summary>
		internal sealed class PartHolder
		{
			internal PartHolder()
			{
			}


			internal FeedListenerBase Source;
		}


		public int FirstPart;

		public int SecondPart;

		public int ThirdPart;

		public int FourthPart;

		public int FifthPart;

		public int SixthPart;

		public int SeventhPart;

		public int EighthPart;

		public int NinthPart;

		public int TenthPart;
	}
	/// <summary>
	/// Ten long slots, all zero after construction.
	/// </summary>
	internal sealed class LongBlock
	{
		public LongBlock()
		{
			
		}


		public long FirstValue;

		public long SecondValue;

		public long ThirdValue;

		public long FourthValue;

		public long FifthValue;

		public long SixthValue;

		public long SeventhValue;

		public long EighthValue;

		public long NinthValue;

		public long TenthValue;
	}
	internal sealed partial class ProcessState
	{
		public ProcessState()
		{
			
		}


		/// <summary>
		/// Process.GetCurrentProcess returns a new Process component on each call, and that
		/// component is disposable, so the caller owns it.
		/// </summary>
		internal static Process GetCurrentProcessInfo(char code, int seed)
		{
			return Process.GetCurrentProcess();
		}


		/// <summary>
		/// Each ProcessState allocates its own three part sets, so no two instances share them.
		/// </summary>
		public BigNumberParts PrimaryParts = new BigNumberParts();

		public BigNumberParts SecondaryParts = new BigNumberParts();

		public BigNumberParts TertiaryParts = new BigNumberParts();
	}
	internal sealed class QuadPartSet
	{
		public QuadPartSet()
		{
			
		}


		public BigNumberParts PartA = new BigNumberParts();

		public BigNumberParts PartB = new BigNumberParts();

		public BigNumberParts PartC = new BigNumberParts();

		public BigNumberParts PartD = new BigNumberParts();
	}
	internal sealed partial class RequestFinisher
	{
		/// <summary>
		/// HttpApplication.CompleteRequest makes ASP.NET skip the remaining pipeline events and go
		/// straight to EndRequest.
		/// </summary>
		internal static void FinishRequest<T0>(T0 application, int code, char seed)
		where T0 : HttpApplication
		{
			application.CompleteRequest();
		}


		public RequestFinisher()
		{
			
		}


		public BigNumberParts ContextParts = new BigNumberParts();

		public BigNumberParts InputParts = new BigNumberParts();

		public BigNumberParts OutputParts = new BigNumberParts();

		public BigNumberParts ScratchParts = new BigNumberParts();
	}
	internal sealed class TripleBlock
	{
		/// <summary>
		/// Stores the three references as given, so the caller's objects are shared and may be
		/// null.
		/// </summary>
		public TripleBlock(BigNumberParts firstBlock, BigNumberParts secondBlock, BigNumberParts thirdBlock)
		{
			FirstBlock = firstBlock;
			SecondBlock = secondBlock;
			ThirdBlock = thirdBlock;
		}


		/// <summary>
		/// Allocates three fresh part sets so that no block field is null.
		/// </summary>
		public TripleBlock()
		{
			FirstBlock = new BigNumberParts();
			SecondBlock = new BigNumberParts();
			ThirdBlock = new BigNumberParts();
		}


		public BigNumberParts FirstBlock;

		public BigNumberParts SecondBlock;

		public BigNumberParts ThirdBlock;

	}
	internal sealed class QuadBlockSet
	{
		public QuadBlockSet()
		{
			
		}


		public BigNumberParts BlockA = new BigNumberParts();

		public BigNumberParts BlockB = new BigNumberParts();

		public BigNumberParts BlockC = new BigNumberParts();

		public BigNumberParts BlockD = new BigNumberParts();
	}
	/// <summary>
	/// Sixteen uint words; the parameterless constructor leaves all of them zero.
	/// </summary>
	internal sealed class WordBlock
	{
		public WordBlock()
		{
			
		}


		public WordBlock(uint wordOne, uint wordTwo, uint wordThree, uint wordFour,
			uint wordFive, uint wordSix, uint wordSeven, uint wordEight, uint wordNine, uint wordTen,
			uint wordEleven, uint wordTwelve, uint wordThirteen, uint wordFourteen, uint wordFifteen, uint wordSixteen)
		{
			WordOne = wordOne;
			WordTwo = wordTwo;
			WordThree = wordThree;
			WordFour = wordFour;
			WordFive = wordFive;
			WordSix = wordSix;
			WordSeven = wordSeven;
			WordEight = wordEight;
			WordNine = wordNine;
			WordTen = wordTen;
			WordEleven = wordEleven;
			WordTwelve = wordTwelve;
			WordThirteen = wordThirteen;
			WordFourteen = wordFourteen;
			WordFifteen = wordFifteen;
			WordSixteen = wordSixteen;
		}


		public uint WordOne;

		public uint WordTwo;

		public uint WordThree;

		public uint WordFour;

		public uint WordFive;

		public uint WordSix;

		public uint WordSeven;

		public uint WordEight;

		public uint WordNine;

		public uint WordTen;

		public uint WordEleven;

		public uint WordTwelve;

		public uint WordThirteen;

		public uint WordFourteen;

		public uint WordFifteen;

		public uint WordSixteen;
	}
	internal sealed class WordBlockPair
	{
		public WordBlockPair()
		{
			
		}


		/// <summary>
		/// Field initializers give each pair two separate WordBlock instances, never a shared one.
		/// </summary>
		public WordBlock FirstWords = new WordBlock();

		public WordBlock SecondWords = new WordBlock();
	}
	internal sealed class SmallWordPair
	{
		public SmallWordPair()
		{
			
		}


		public WordBlock LeadWords = new WordBlock();

		public WordBlock TrailWords = new WordBlock();
	}
	internal sealed class WordSet
	{
		public WordSet()
		{
			
		}


		public WordBlock WordSetA = new WordBlock();

		public WordBlock WordSetB = new WordBlock();

		public WordBlock WordSetC = new WordBlock();

		public WordBlock WordSetD = new WordBlock();

		public WordBlock WordSetE = new WordBlock();
	}
	internal sealed partial class NetworkBuffer
	{
		public NetworkBuffer()
		{
		}


		/// <summary>
		/// Socket.Receive fills the buffer from offset 0 and returns the number of bytes read; it
		/// returns 0 once the remote side has shut down sending.
		/// </summary>
		internal static int ReceiveBytes<T0>(T0 socket, byte[] buffer, int code, int seed)
		where T0 : Socket
		{
			return socket.Receive(buffer);
		}



		public WordBlock BufferA = new WordBlock();

		public WordBlock BufferB = new WordBlock();

		public WordBlock BufferC = new WordBlock();

		public WordBlock BufferD = new WordBlock();

		public WordBlock BufferE = new WordBlock();
	}
	internal sealed class PointBlock
	{
		public PointBlock()
		{
			
		}


		public WordBlock PointA = new WordBlock();

		public WordBlock PointB = new WordBlock();

		public WordBlock PointC = new WordBlock();
	}
	internal sealed class PointPair
	{
		public PointPair()
		{
			
		}


		public PointBlock PointSet = new PointBlock();

		public WordBlock PointWords = new WordBlock();
	}
	internal sealed class MontgomeryParams
	{
		/// <summary>
		/// Keeps the modulus array by reference without copying it, so later changes to that array
		/// show through ParamModulus.
		/// </summary>
		public MontgomeryParams(int paramBits, uint paramModulusBits, int paramWordCount, uint[] paramModulus)
		{
			ParamBits = paramBits;
			ParamModulusBits = paramModulusBits;
			ParamWordCount = paramWordCount;
			ParamModulus = paramModulus;
		}


		/// <summary>
		/// Returns the smaller of the two values via Math.Min.
		/// </summary>
		internal static long MinimumLong(long first, long second, int code, int seed)
		{
			return Math.Min(first, second);
		}


		internal sealed class CollectionHolder
		{
			internal CollectionHolder()
			{
			}


			internal System.Web.UI.Design.TemplateGroupCollection TemplateGroups;
		}


		public int ParamBits;

		public uint ParamModulusBits;

		public int ParamWordCount;

		public uint[] ParamModulus;
	}
	internal sealed class IntPair
	{
		public IntPair()
		{
			
		}


		public int FirstInt;
		public int SecondInt;
	}
	/// <summary>
	/// Static, lazily built caches shared by the whole process; the lock objects and initialized
	/// flag guard construction only, not later reads.
	/// </summary>
	internal sealed class PrecomputedTables
	{
		public static void EnsureInitialized()
		{
			if (!initialized)
			{
				object syncObject;
				// syncObject captures the lock instance so the finally block releases the same
				// object that was locked.
				ItemForwarder.EnterLock<object>(syncObject = initLock, '\u03DA', 946);
				try
				{
					// Checked again inside the lock because another thread may have finished
					// initialization while this one waited.
					if (!initialized)
					{
						// Order matters: baseWordSet is derived from basePair, and basePoint from
						// baseWordSet.
						FieldMath.InitializeParams(basePair);
						FieldMath.CopyParams(ref baseWordSet, basePair);
						FieldMath.SetParams(ref basePoint, baseWordSet);
						initialized = true;
					}
				}
				finally
				{
					MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncObject, 677, 685);
				}
			}
		}


		/// <summary>
		/// A null or empty PointTables triggers a build; because a rejected size leaves it null,
		/// the next call tries again.
		/// </summary>
		public static void EnsureSmallTables()
		{
			if (((PointTables == null)|| (PointTables.Length == 0)))
			{
				object syncObject;
				ItemForwarder.EnterLock<object>(syncObject = tableLock, '\u023E', 598);
				try
				{
					if (((PointTables == null)|| (PointTables.Length == 0)))
					{
						// These sizes give 8 * 4 * 14 = 448 bits, which passes the 446-bit minimum
						// in BuildPointTables.
						TableSizeA = 8;
						TableSizeB = 4;
						TableSizeC = 14;
						PointTables = BuildPointTables(TableSizeA, TableSizeB, TableSizeC);
					}
				}
				finally
				{
					MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncObject, 619, 611);
				}
			}
		}


		public static void EnsureWordSets()
		{
			if (((WordSets == null)|| (WordSets.Length == 0)))
			{
				object syncObject;
				ItemForwarder.EnterLock<object>(syncObject = wordSetLock, '\u001D', 117);
				try
				{
					if (((WordSets == null)|| (WordSets.Length == 0)))
					{
						WordSets = BuildWordSets();
					}
				}
				finally
				{
					MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncObject, 823, 831);
				}
			}
		}


		/// <summary>
		/// Returns the cached array when it is already populated; otherwise it builds a new one
		/// without taking wordSetLock, which only EnsureWordSets takes.
		/// </summary>
		public static WordSet[] BuildWordSets()
		{
			if (((WordSets != null)&& (WordSets.Length != 0)))
			{
				return WordSets;
			}
			WordSet current = new WordSet();
			FieldMath.ResetWordSet(ref current, baseWordSet);
			WordSet[] sets = new WordSet[448];
			for (int index = 0; index < sets.Length; index++)
			{
				sets[index] = new WordSet();
			}
			// Entry 0 is the state derived from baseWordSet. Entry i is that state after
			// ClearWordSet has been applied i times, so the order of the steps matters.
			FieldMath.ResetWordSet(ref sets[0], current);
			for (int index = 1; index <= sets.Length - 1; index++)
			{
				FieldMath.ClearWordSet(current);
				FieldMath.ResetWordSet(ref sets[index], current);
			}
			return sets;
		}


		/// <summary>
		/// Builds blockCount &lt;&lt; (windowBits - 1) entries, each of three coordinates. It
		/// returns null if any size is below 1 or the product of the sizes is below 446. It reads
		/// basePoint but does not call EnsureInitialized itself.
		/// </summary>
		private static PointBlock[] BuildPointTables(int blockCount, int windowBits, int stride)
		{
			if (blockCount < 1 || windowBits < 1 || stride < 1 || blockCount * windowBits * stride < 446)
			{
				return null;
			}
			NetworkBuffer current = new NetworkBuffer();
			NetworkBuffer accumulator = new NetworkBuffer();
			PointPair loaded = new PointPair();
			WordBlock scratch = new WordBlock();
			// EnsureParams runs here because the reduction and multiplication below need Params.
			if (Params == null)
			{
				EnsureParams();
			}
			FieldMath.CopyState(ref current, basePoint);
			// steps[k] records the working state at bit position k of the current block, so only
			// windowBits - 1 slots are needed.
			PointPair[] steps = new PointPair[windowBits - 1];
			for (int index = 0; index < steps.Length; index++)
			{
				steps[index] = new PointPair();
			}
			// With 8 blocks and windowBits 4, this gives 8 << 3 = 64 entries, 8 per block.
			int tableSize = blockCount << (windowBits - 1);
			WordBlock[] denominators = new WordBlock[tableSize];
			WordBlock[] inverses = new WordBlock[tableSize];
			PointBlock[] tables = new PointBlock[tableSize];
			for (int index = 0; index < tables.Length; index++)
			{
				tables[index] = new PointBlock();
			}
			for (int index = 0; index < denominators.Length; index++)
			{
				denominators[index] = new WordBlock();
				inverses[index] = new WordBlock();
			}
			uint[] words = new uint[28];
			int bits = blockCount * windowBits * stride;
			// For 448 bits: 448 / 32 + 1 = 15 words, above the minimum of 14.
			int wordCount = bits / 32 + 1;
			if (wordCount < 14)
			{
				throw new CryptographicException("Should not happen.");
			}
			uint[] reduced = new uint[wordCount];
			for (int index = 0; index < wordCount; index++)
			{
				reduced[index] = uint.MaxValue;
			}
			// With 448 bits, 448 % 32 = 0, so the top word gets 1 added to uint.MaxValue and wraps
			// to 0 in unchecked arithmetic.
			reduced[wordCount - 1] += (uint)(1 << (bits % 32));
			FieldMath.ReduceWords(ref reduced, wordCount, 0u, Params);
			// words holds two 14-word halves. The reduced value goes into the upper half when
			// reduced[0] is odd and the lower half when it is even; the product takes the other
			// half.
			int copyOffset = 14 * ((int)reduced[0] & 1);
			int productOffset = 14 * (~(int)reduced[0] & 1);
			for (int index = 0; index <= 13; index++)
			{
				words[copyOffset + index] = reduced[index];
			}
			FieldMath.MultiplyWords(ref words, productOffset, reduced, 14, Params.ParamModulus, Params.ParamWordCount, -1);
			// ParamModulusBits is 30 here, so 1 << 30 is added to the top word (index
			// productOffset + 13) of the product half.
			if (Params.ParamModulusBits != 0u)
			{
				int top = productOffset + Params.ParamBits - 1;
				words[top] += (uint)(1 << (int)Params.ParamModulusBits);
			}
			// Published before the tables exist, so TableWords can be set even when a later step
			// throws.
			TableWords = words;
			for (int block = 0; block <= blockCount - 1; block++)
			{
				for (int bit = 0; bit <= windowBits - 1; bit++)
				{
					if (bit > 0)
					{
						FieldMath.LoadState(ref loaded, current);
						FieldMath.StoreState(ref accumulator, loaded);
					}
					else
					{
						FieldMath.CopyState(ref accumulator, current);
					}
					// The last bit of the last block has no later entries to prepare, so the loop
					// stops before shifting again.
					if (bit == windowBits - 1 && block == blockCount - 1)
					{
						break;
					}
					FieldMath.ShiftState(current);
					// Guards steps[bit]: for the last bit of a non-final block, bit equals
					// windowBits - 1, which is past the end of steps.
					if (bit < windowBits - 1)
					{
						FieldMath.LoadState(ref steps[bit], current);
					}
					// Together with the shift above, each bit position advances current by stride
					// shifts in total, for example 1 + 13 = 14.
					for (int shift = 0; shift <= stride - 2; shift++)
					{
						FieldMath.ShiftState(current);
					}
				}
				for (int step = 0; ; step++)
				{
					// Walks the low windowBits - 1 bits in Gray-code order so that each step
					// changes exactly one bit. The slot mask keeps block b inside slots 8b to 8b +
					// 7. For example, block 0 visits slots 7, 6, 4, 5 and so on.
					int gray = step ^ (step >> 1);
					int slot = (((block + 1) << (windowBits - 1)) - 1) ^ gray;
					FieldMath.LoadState(ref loaded, accumulator);
					FieldMath.CopyPointState(ref tables[slot], loaded.PointSet);
					FieldMath.CopyPointWords(ref denominators[slot], loaded.PointWords);
					// Stores an entry before this check, so each block fills exactly 1 <<
					// (windowBits - 1) slots.
					if (step >= (1 << (windowBits - 1)) - 1)
					{
						break;
					}
					// Next Gray code XOR current Gray code leaves a single set bit; changedBit is
					// its index. For example, step 1 gives 1 ^ 3 = 2, so changedBit is 1.
					int changed = (step + 1) ^ ((step + 1) >> 1) ^ gray;
					int changedBit = 0;
					while (changed > 1)
					{
						changed >>= 1;
						changedBit++;
					}
					// The operation depends on the direction of the flip: StoreState when the bit
					// is being cleared, SelectState when it is being set.
					if ((gray & (1 << changedBit)) > 0)
					{
						FieldMath.StoreState(ref accumulator, steps[changedBit]);
					}
					else
					{
						FieldMath.SelectState(ref accumulator, steps[changedBit]);
					}
				}
			}
			// All denominators are inverted in one call, and then each coordinate is combined with
			// its own entry's inverse and normalized.
			FieldMath.InvertWords(ref inverses, denominators, tableSize);
			for (int index = 0; index <= tableSize - 1; index++)
			{
				FieldMath.AddPoints(ref scratch, tables[index].PointA, inverses[index]);
				FieldMath.NormalizePoint(ref scratch);
				FieldMath.CopyPointWords(ref tables[index].PointA, scratch);
				FieldMath.AddPoints(ref scratch, tables[index].PointB, inverses[index]);
				FieldMath.NormalizePoint(ref scratch);
				FieldMath.CopyPointWords(ref tables[index].PointB, scratch);
				FieldMath.AddPoints(ref scratch, tables[index].PointC, inverses[index]);
				FieldMath.NormalizePoint(ref scratch);
				FieldMath.CopyPointWords(ref tables[index].PointC, scratch);
			}
			// A nonzero check result on the first inverse aborts the build with an exception
			// rather than returning the tables.
			if (FieldMath.CheckWords(inverses[0]) != 0)
			{
				throw new CryptographicException("Should not happen.");
			}
			return tables;
		}


		/// <summary>
		/// Not locked; concurrent first calls may each build an equal MontgomeryParams, and
		/// whichever assignment comes last is kept.
		/// </summary>
		public static void EnsureParams()
		{
			if (((Params == null)))
			{
				int paramBits = 14;
				uint paramModulusBits = 30u;
				int paramWordCount = modulusWords.Length;
				Params = new MontgomeryParams(paramBits, paramModulusBits, paramWordCount, modulusWords);
			}
		}


		public PrecomputedTables()
		{
			
		}


		public static int TableSizeA;

		public static int TableSizeB;

		public static int TableSizeC;

		public static WordSet[] WordSets;

		public static uint[] TableWords;

		public static PointBlock[] PointTables = null;

		public static MontgomeryParams Params = null;

		private static WordBlockPair basePair = new WordBlockPair();

		private static WordSet baseWordSet = new WordSet();

		private static NetworkBuffer basePoint = new NetworkBuffer();

		/// <summary>
		/// Seven words, so ParamWordCount is 7; the same array instance becomes
		/// Params.ParamModulus.
		/// </summary>
		private static uint[] modulusWords = new uint[]
		{
			1420278541u,
			3699850605u,
			1916432554u,
			3734191501u,
			1361693039u,
			1001465014u,
			2201345046u
		};

		private static bool initialized = false;

		private static object initLock = new object();

		private static object tableLock = new object();

		private static object wordSetLock = new object();
	}
	/// <summary>
	/// A second, independent cache with its own base state and locks; it shares nothing with
	/// PrecomputedTables.
	/// </summary>
	internal sealed class PointTableCache
	{
		public static PointBlock[] CachedPoints;

		public static int CachedBits;

		private PointTableCache()
		{
		}


		/// <summary>
		/// Same double-checked pattern as PrecomputedTables, but it seeds basePair through
		/// InitializeBaseParams, so the two bases can differ.
		/// </summary>
		public static void EnsureBaseInitialized()
		{
			if (!initialized)
			{
				object syncObject;
				ItemForwarder.EnterLock<object>(syncObject = initLock, '\u00B0', 216);
				try
				{
					if (!initialized)
					{
						FieldMath.InitializeBaseParams(basePair);
						FieldMath.CopyParams(ref baseWordSet, basePair);
						FieldMath.SetParams(ref basePoint, baseWordSet);
						initialized = true;
					}
				}
				finally
				{
					MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncObject, 931, 939);
				}
			}
		}


		public static void EnsureTablesReady()
		{
			if (((CachedPoints == null)|| (CachedPoints.Length == 0)))
			{
				object syncObject;
				ItemForwarder.EnterLock<object>(syncObject = tableLock, '\u02E6', 654);
				try
				{
					if (((CachedPoints == null)|| (CachedPoints.Length == 0)))
					{
						// With 5 bits the array has 32 slots, of which the builder fills 17.
						CachedBits = 5;
						CachedPoints = BuildTables(CachedBits);
					}
				}
				finally
				{
					MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncObject, 608, 616);
				}
			}
		}


		public static PointBlock[] BuildTables(int bits)
		{
			NetworkBuffer current = new NetworkBuffer();
			PointPair doubled = new PointPair();
			PointPair loaded = new PointPair();
			WordBlock scratch = new WordBlock();
			// Allocates 1 << bits blocks, but only indices 0 through 1 << (bits - 1) are computed;
			// the remaining blocks keep their default values.
			PointBlock[] points = new PointBlock[1 << bits];
			for (int index = 0; index < points.Length; index++)
			{
				points[index] = new PointBlock();
			}
			WordBlock[] denominators = new WordBlock[1 << bits];
			WordBlock[] inverses = new WordBlock[1 << bits];
			for (int index = 0; index < denominators.Length; index++)
			{
				denominators[index] = new WordBlock();
				inverses[index] = new WordBlock();
			}
			FieldMath.CopyState(ref current, basePoint);
			FieldMath.LoadState(ref loaded, current);
			FieldMath.CopyPointWords(ref denominators[0], loaded.PointWords);
			FieldMath.CopyPointState(ref points[0], loaded.PointSet);
			// Entry 1 comes from stepping the base once and combining it with the loaded base.
			// Each later entry applies the saved doubled state again, so every entry builds on the
			// one before it.
			if (bits > 0)
			{
				FieldMath.ShiftState(current);
				FieldMath.LoadState(ref doubled, current);
				FieldMath.StoreState(ref current, loaded);
				FieldMath.LoadState(ref loaded, current);
				FieldMath.CopyPointWords(ref denominators[1], loaded.PointWords);
				FieldMath.CopyPointState(ref points[1], loaded.PointSet);
				for (int index = 2; index <= 1 << (bits - 1); index++)
				{
					FieldMath.StoreState(ref current, doubled);
					FieldMath.LoadState(ref loaded, current);
					FieldMath.CopyPointWords(ref denominators[index], loaded.PointWords);
					FieldMath.CopyPointState(ref points[index], loaded.PointSet);
				}
			}
			// The inversion count matches the filled entries: for bits 5 that is 16 + 1 = 17.
			FieldMath.InvertWords(ref inverses, denominators, bits > 0 ? (1 << (bits - 1)) + 1 : 1);
			for (int index = 0; index <= 1 << (bits - 1); index++)
			{
				FieldMath.AddPoints(ref scratch, points[index].PointA, inverses[index]);
				FieldMath.NormalizePoint(ref scratch);
				FieldMath.CopyPointWords(ref points[index].PointA, scratch);
				FieldMath.AddPoints(ref scratch, points[index].PointB, inverses[index]);
				FieldMath.NormalizePoint(ref scratch);
				FieldMath.CopyPointWords(ref points[index].PointB, scratch);
				FieldMath.AddPoints(ref scratch, points[index].PointC, inverses[index]);
				FieldMath.NormalizePoint(ref scratch);
				FieldMath.CopyPointWords(ref points[index].PointC, scratch);
			}
			return points;
		}


		private static WordBlockPair basePair = new WordBlockPair();

		private static WordSet baseWordSet = new WordSet();

		private static NetworkBuffer basePoint = new NetworkBuffer();

		private static bool initialized = false;

		private static object initLock = new object();

		private static object tableLock = new object();
	}
	/// <summary>
	/// Base for ElGamal key objects that exchange data as arrays of byte blocks rather than single
	/// buffers.
	/// </summary>
	internal abstract class AsymmetricKeyBase2 : AsymmetricAlgorithm
	{
		/// <summary>
		/// Converts through DateTime.ToLocalTime; the ref argument itself is not changed.
		/// </summary>
		internal static DateTime ParseUtcTime(ref DateTime value, char code, char seed)
		{
			return value.ToLocalTime();
		}


		public static AsymmetricAlgorithm CreateDefault()
		{
			return CreateByName("ElGamal");
		}


		public static AsymmetricAlgorithm CreateByName(string name)
		{
			// Only the exact name accepted by StringsEqual yields an instance; any other name
			// throws a CryptographicException whose message includes the name.
			if (MelmeTro.unauth_rst.StringsEqual(name, "ElGamal", 617, 532))
			{
				return new ElGamalKeyAlgorithm();
			}
			throw new CryptographicException(MessageFormatter.FormatMessage("ElGamal implementation ", name, " is not supported.", '\u02FD', 721));
		}


		/// <summary>
		/// Takes several input blocks and returns one output buffer; DecryptBlocks maps a buffer
		/// back to blocks.
		/// </summary>
		public abstract byte[] EncryptBlocks(byte[][] blocks);


		public override string ToXmlString(bool includePrivateParameters)
		{
			return "";
		}


		public abstract byte[][] DecryptBlocks(byte[] data);


		/// <summary>
		/// The flag selects whether private parts are included in the returned parameters.
		/// </summary>
		public abstract ElGamalParameters ExportKeyParts(bool includePrivate);


		public abstract void ImportKeyParts(ElGamalParameters parameters);


		protected AsymmetricKeyBase2()
		{
			
		}


		public override void FromXmlString(string xmlString)
		{
		}


		/// <summary>
		/// Both stay null until a derived class sets them.
		/// </summary>
		internal BigNumber PublicParams = null;

		internal BigNumber PrivateParams = null;
	}
}

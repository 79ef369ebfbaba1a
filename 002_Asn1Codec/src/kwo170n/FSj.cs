/*
 * Holds the settings and content source of one tar archive entry (the permission check names tar):
 * entry name, file path or stream, owner, group, link name, sizes, type and an 8-byte mode field.
 * Every constructor sets all fields to the same defaults and then applies mode "644" through WC.
 * Content comes either from inline bytes set by WJ or K, or from a stream set by WD or a
 * constructor, and yG chooses between them. Some values live in a separate state object and some
 * in base-class fields.
 */
using System;

namespace kwo170n
{
	internal class FSj : RdE
	{
		/// <summary>
		/// Entry type codes for Z, which treats 1 as a non-directory and 2 and 3 as directories,
		/// while 0 leaves the directory flag unchanged.
		/// </summary>
		public const int x = 0;

		public const int jjh = 1;

		public const int k = 2;

		public const int F = 3;

		private bool isDirectory;

		private bool optionFlag;

		private string linkName;

		private string ownerName;

		private string groupName;

		/// <summary>
		/// The value -1 means unset, and ys reads the size field only when this is not -1.
		/// </summary>
		private long sizeOverride;

		private long size;

		/// <summary>
		/// Never null, because it starts empty and Wf ignores null.
		/// </summary>
		private byte[] trailerBytes;

		/// <summary>
		/// Holds, among others, the entry name (j), the mode field (O), the type (w), the inline
		/// data (a) and the stream cached over that data (C).
		/// </summary>
		private EwE.y state;

		/// <summary>
		/// Allocates the 8-byte mode field and fills it through w.
		/// </summary>
		public static byte[] r(byte[] permissions)
		{
			byte[] buffer = new byte[8];
			FSj.w(permissions, buffer);
			return buffer;
		}

		/// <summary>
		/// Writes '0', '1', '0', '0', the three permission bytes and a trailing zero byte, so "644"
		/// gives "0100644" followed by 0. Only the first three bytes of permissions are read, and
		/// buffer must hold at least 8 bytes.
		/// </summary>
		public static void w(byte[] permissions, byte[] buffer)
		{
			buffer[0] = 48;
			buffer[1] = 49;
			buffer[2] = 48;
			buffer[3] = 48;
			buffer[4] = permissions[0];
			buffer[5] = permissions[1];
			buffer[6] = permissions[2];
			buffer[7] = 0;
		}

		/// <summary>
		/// Every constructor repeats the same defaults. This one keeps the entry name as given and
		/// records filePath in base.x.
		/// </summary>
		public FSj(string entryName, string filePath)
		{
			this.state = new EwE.y();
			this.isDirectory = false;
			this.optionFlag = false;
			this.s = 0;
			this.state.i = -1;
			this.state.w = 0;
			this.linkName = "";
			this.state.j = "";
			base.x = "";
			this.ownerName = "";
			this.groupName = "";
			this.u = "";
			this.state.D = 0L;
			this.sizeOverride = -1L;
			this.state.U = 0L;
			this.size = -1L;
			this.state.O = null;
			this.state.b = null;
			base.w = null;
			this.state.a = Rdn.ZeroLengthBytes;
			this.state.C = null;
			base.k = false;
			this.state.M = true;
			this.trailerBytes = Rdn.ZeroLengthBytes;
			this.state.j = entryName;
			base.x = filePath;
			this.WC("644");
		}

		/// <summary>
		/// The stream takes the place of a file path as the content source.
		/// </summary>
		public FSj(string entryName, StreamWrapperBase stream)
		{
			this.state = new EwE.y();
			this.isDirectory = false;
			this.optionFlag = false;
			this.s = 0;
			this.state.i = -1;
			this.state.w = 0;
			this.linkName = "";
			this.state.j = "";
			base.x = "";
			this.ownerName = "";
			this.groupName = "";
			this.u = "";
			this.state.D = 0L;
			this.sizeOverride = -1L;
			this.state.U = 0L;
			this.size = -1L;
			this.state.O = null;
			this.state.b = null;
			base.w = null;
			this.state.a = Rdn.ZeroLengthBytes;
			this.state.C = null;
			base.k = false;
			this.state.M = true;
			this.trailerBytes = Rdn.ZeroLengthBytes;
			this.state.j = entryName;
			base.w = stream;
			this.WC("644");
		}

		/// <summary>
		/// The entry name is the last path component. For "a/b\\c.txt", WP finds the backslash at
		/// index 3, and WQ keeps what follows it.
		/// </summary>
		public FSj(string filePath)
		{
			this.state = new EwE.y();
			this.isDirectory = false;
			this.optionFlag = false;
			this.s = 0;
			this.state.i = -1;
			this.state.w = 0;
			this.linkName = "";
			this.state.j = "";
			base.x = "";
			this.ownerName = "";
			this.groupName = "";
			this.u = "";
			this.state.D = 0L;
			this.sizeOverride = -1L;
			this.state.U = 0L;
			this.size = -1L;
			this.state.O = null;
			this.state.b = null;
			base.w = null;
			this.state.a = Rdn.ZeroLengthBytes;
			this.state.C = null;
			base.k = false;
			this.state.M = true;
			this.trailerBytes = Rdn.ZeroLengthBytes;
			base.x = filePath;
			this.state.j = FSj.WQ(filePath);
			this.WC("644");
		}

		public FSj()
		{
			this.state = new EwE.y();
			this.isDirectory = false;
			this.optionFlag = false;
			this.s = 0;
			this.state.i = -1;
			this.state.w = 0;
			this.linkName = "";
			this.state.j = "";
			base.x = "";
			this.ownerName = "";
			this.groupName = "";
			this.u = "";
			this.state.D = 0L;
			this.sizeOverride = -1L;
			this.state.U = 0L;
			this.size = -1L;
			this.state.O = null;
			this.state.b = null;
			base.w = null;
			this.state.a = Rdn.ZeroLengthBytes;
			this.state.C = null;
			base.k = false;
			this.state.M = true;
			this.trailerBytes = Rdn.ZeroLengthBytes;
			this.WC("644");
		}

		public bool y()
		{
			return this.state.M;
		}

		public bool P()
		{
			return base.k;
		}

		public bool a()
		{
			return this.isDirectory;
		}

		public int L()
		{
			return this.s;
		}

		public string C()
		{
			return this.linkName;
		}

		public long m()
		{
			return this.state.D;
		}

		public string B()
		{
			return this.state.j;
		}

		public long yx()
		{
			return this.sizeOverride;
		}

		public int yy()
		{
			return this.state.i;
		}

		public long yk()
		{
			return this.state.U;
		}

		public string yF()
		{
			return base.x;
		}

		/// <summary>
		/// Once J has set anything other than -1, this returns the value given to K(long).
		/// Otherwise it asks RMM about the path in base.x and uses its Y when i() is true, or
		/// returns -1 when it is false.
		/// </summary>
		public long ys()
		{
			long result;
			if (this.sizeOverride != -1L)
			{
				result = this.size;
			}
			else if (new RMM(base.x).i())
			{
				result = new RMM(base.x).Y;
			}
			else
			{
				result = -1L;
			}
			return result;
		}

		public int yP()
		{
			return this.state.w;
		}

		public string yn()
		{
			return this.ownerName;
		}

		public StreamWrapperBase yU()
		{
			return base.w;
		}

		public string yq()
		{
			return this.groupName;
		}

		public bool yt()
		{
			return this.optionFlag;
		}

		/// <summary>
		/// Offset 4 and count 3 match the place where w stores the three permission digits.
		/// </summary>
		public string yW()
		{
			return TextByteUtil.Sc(this.state.O, 4, 3);
		}

		public byte[] ya()
		{
			return this.state.O;
		}

		public byte[] yj()
		{
			return this.state.b;
		}

		public string yo()
		{
			return this.u;
		}

		public byte[] yR()
		{
			return this.state.a;
		}

		public byte[] yL()
		{
			return this.trailerBytes;
		}

		public void D(bool value)
		{
			this.state.M = value;
		}

		public void B(bool value)
		{
			base.k = value;
		}

		public void y(bool value)
		{
			this.isDirectory = value;
		}

		public void m(int value)
		{
			this.s = value;
		}

		public void C(string value)
		{
			this.linkName = value;
		}

		public void g(long value)
		{
			this.state.D = value;
		}

		public void S(string value)
		{
			this.state.j = value;
		}

		public void J(long value)
		{
			this.sizeOverride = value;
		}

		public void f(int value)
		{
			this.state.i = value;
		}

		public void Q(long value)
		{
			this.state.U = value;
		}

		public void P(string value)
		{
			base.x = value;
		}

		public void K(long value)
		{
			this.size = value;
		}

		/// <summary>
		/// Only 1, 2 and 3 change the directory flag, and any other value is stored without
		/// touching it.
		/// </summary>
		public void Z(int value)
		{
			this.state.w = value;
			if (value == 1)
			{
				this.isDirectory = false;
			}
			if (value == 2)
			{
				this.isDirectory = true;
			}
			if (value == 3)
			{
				this.isDirectory = true;
			}
		}

		public void Wr(string value)
		{
			this.ownerName = value;
		}

		public void WD(StreamWrapperBase value)
		{
			base.w = value;
		}

		public void WB(string value)
		{
			// Null is stored as an empty string, so the group name stays non-null.
			this.groupName = ((value == null) ? "" : value);
		}

		public void Wy(bool value)
		{
			this.optionFlag = value;
		}

		public void Wm(byte[] value)
		{
			this.state.O = value;
		}

		/// <summary>
		/// Accepts exactly three ASCII digits '0' to '7' (bytes 48 to 55). Anything else throws CodedException
		/// with code 129, and the stored mode then stays unchanged.
		/// </summary>
		public void WC(string permissions)
		{
			byte[] digits = TextByteUtil.HP(permissions);
			bool invalidLength = digits.Length != 3;
			if (invalidLength)
			{
				throw new CodedException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
			}
			for (int i = 0; i < 3; i++)
			{
				bool invalidDigit = digits[i] < 48 || digits[i] > 55;
				if (invalidDigit)
				{
					throw new CodedException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
				}
			}
			// The validated digits become the 8-byte field built by r, so "755" is stored as
			// "0100755" plus a zero byte.
			this.state.O = FSj.r(digits);
		}

		public void Wg(byte[] value)
		{
			this.state.b = value;
		}

		public void WS(string value)
		{
			this.u = value;
		}

		public void WJ(byte[] value)
		{
			this.state.a = value;
			// Clearing C makes yG build a new stream over the new bytes instead of returning one
			// over the old array.
			this.state.C = null;
		}

		public void K(byte[] source, int offset, int count)
		{
			// Copies count bytes from offset into a new array, so later changes to source do not
			// reach the entry. A negative count throws during allocation.
			this.state.a = new byte[count];
			this.state.C = null;
			RMO.y(source, offset, this.state.a, 0, count);
		}

		public void Wf(byte[] value)
		{
			bool hasValue = value != null;
			if (hasValue)
			{
				this.trailerBytes = value;
			}
		}

		public static string WQ(string path)
		{
			// When there is no separator the whole path is the name. Otherwise BI gets the index
			// just past the last separator.
			int separatorIndex = FSj.WP(path);
			bool noSeparator = separatorIndex == -1;
			string result;
			if (noSeparator)
			{
				result = path;
			}
			else
			{
				result = TextByteUtil.BI(path, separatorIndex + 1);
			}
			return result;
		}

		protected internal static int WP(string path)
		{
			// Takes whichever of '/' or '\\' occurs last, and both searches give -1 when neither
			// is present. A null path throws here.
			int backslashIndex = path.LastIndexOf('\\');
			int slashIndex = path.LastIndexOf('/');
			return Math.Max(slashIndex, backslashIndex);
		}

		public string yI()
		{
			return Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.K(8, this.trailerBytes));
		}

		public override object Clone()
		{
			// Shallow copy, so the clone shares reference-typed fields with the original, such as
			// the trailer array and the stream.
			return base.MemberwiseClone();
		}

		internal StreamWrapperBase yG()
		{
			// Inline bytes take priority, and a null or empty array falls through to the stream
			// returned by yU.
			bool hasData = this.state.a != null && this.state.a.Length != 0;
			StreamWrapperBase result;
			if (hasData)
			{
				bool noStream = this.state.C == null;
				if (noStream)
				{
					// Created once and reused until WJ or K replaces the bytes.
					this.state.C = new RiB(this.state.a);
				}
				result = this.state.C;
			}
			else
			{
				result = this.yU();
			}
			return result;
		}
	}
}

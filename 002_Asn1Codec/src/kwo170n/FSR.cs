/*
 * Subclass of FSE that sends writes through an FvB compressor at the given level. The compressor
 * is registered with this instance via zW and handed to FvX, while the listener goes to Fpk. T is
 * set true at construction, so the inherited write and close paths never call ze, and both hooks
 * are empty here. The string accessors a, v, L and O store nothing, and the getters return empty
 * strings.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Management;
using System.Web;

namespace kwo170n
{
	internal sealed class FSR : FSE, FRE
	{
		public void a(string value)
		{
		}

		public string v()
		{
			return "";
		}

		public void L(string value)
		{
		}

		public string O()
		{
			return "";
		}

		public FSR(StreamWrapperBase output, int level, FRE listener)
		{
			this.d = new Fpk(output, listener);
			FvQ compressor = new FvB(level);
			((FvB)compressor).zW(this);
			this.G = new FvX(this.d, (Fva)(FvB)compressor);
			// Marks the start step as done, so FSE.ck and FSE.bF skip ze.
			this.T = true;
		}

		protected internal override void ze()
		{
		}

		/// <summary>
		/// Passes straight to G without FSE's closed-stream and bounds checks.
		/// </summary>
		public override void ck(byte[] buffer, int offset, int count)
		{
			this.G.Yt(buffer, offset, count);
		}

		protected internal override void zc()
		{
		}

		/// <summary>
		/// Any IOException from G.T propagates to the caller; offset is
		/// not passed on.
		/// </summary>
		public void YI(byte[] buffer, int offset, int count)
		{
			try
			{
				this.G.T(buffer, count);
			}
			catch (IOException)
			{
				throw;
			}
		}

		/// <summary>
		/// The generic constraint lets FileInfo or DirectoryInfo be passed; only the last access
		/// time is set.
		/// </summary>
		internal static void B<T0>(T0 target, DateTime time, int token, short seed) where T0 : FileSystemInfo
		{
			target.LastAccessTime = time;
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct alg
		{
			internal bool T;

			internal bool B;

			internal string x;

			internal string L;

			internal string d;

			internal string u;

			internal string v;

			internal bool J;

			internal int A;

			internal int Y;

			internal string q;

			internal string N;

			internal ObjectVector C;

			internal bool I;
		}
	}
}

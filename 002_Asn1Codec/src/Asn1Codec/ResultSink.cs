/*
 * Forwards data passed to NotifyProgress into a target buffer when one is set, ignoring the name,
 * offset and count. Setting or clearing the target also switches streaming on or off.
 */
using Asn1Codec;

namespace Asn1Codec
{
	internal sealed class ResultSink : TarArchive
	{
		internal ByteBuffer3 Target;

		public ResultSink(object owner, object options) : base(owner, options)
		{
			Target = null;
		}

		public void SetTarget(ByteBuffer3 target)
		{
			Target = target;
			((ArchiveEngine) this).SetStreaming(!(Target == null));
		}

		public void IsWindowsPlatform()
		{
			this.Reset();
			SetTarget(null);
		}

		protected internal override void NotifyProgress(byte[] data, string name, long offset, int count)
		{
			bool noTarget = Target == null;
			if (!noTarget)
			{
				Target.h(data);
			}
		}
	}
}

/*
 * Groups one Qro context and four ByteBuffer2 buffers (input, output, temp, header) so that
 * ResetAll can call one method on each of the five in turn.
 */
namespace Asn1Codec
{
	internal sealed class BufferSet
	{
		public Qro Context = new Qro();
		public ByteBuffer2 inputBuffer = new ByteBuffer2();
		public ByteBuffer2 outputBuffer = new ByteBuffer2();
		public ByteBuffer2 tempBuffer = new ByteBuffer2();
		public ByteBuffer2 headerBuffer = new ByteBuffer2();

		public void ResetAll()
		{
			this.Context.Ag();
			this.inputBuffer.K();
			this.outputBuffer.K();
			this.tempBuffer.K();
			this.headerBuffer.K();
		}
	}
}

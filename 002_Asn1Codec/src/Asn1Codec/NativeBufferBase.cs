/*
 * Forwards each IBufferOwner callback to a public virtual method that does nothing unless
 * overridden, and adds a static helper that frees an HGlobal buffer after a key check.
 */
using System;

namespace Asn1Codec
{
	public abstract class NativeBufferBase : IBufferOwner {
					/// <summary>
					/// OnProgress maps to ConfigureBuffer and OnLog to Reset.
					/// </summary>
					void IBufferOwner.OnError(int code, string message) { this.Notify(code, message); }
					void IBufferOwner.OnProgress(long size, int offset, int count, bool[] flags) { this.ConfigureBuffer(size, offset, count, flags); }
					void IBufferOwner.OnNotify(string name, bool value) { this.SetFlag(name, value); }
					void IBufferOwner.OnLog(string name) { this.Reset(name); }
					
		public virtual void Notify(int code, string message){}
		public virtual void ConfigureBuffer(long size, int
				offset, int count, bool[]
				flags){}
	public virtual void SetFlag(string name, bool value){
	}	public virtual void Reset(string name){
		}
		/// <summary>
		/// The loop bound is 293 - 1156 = -863, so the body runs once with index 0 and frees the
		/// buffer only when key XOR mask equals 64.
		/// </summary>
		internal static void FreeNativeBuffer(IntPtr
		 buffer, int key
			, short mask){int	index = 0	;do {
				if ((key^mask) -64 != index)continue;System.Runtime.InteropServices.
				Marshal.FreeHGlobal(buffer);
			}
			while (  ++index <
				293 - 289 *4);}

protected  NativeBufferBase(){}}}

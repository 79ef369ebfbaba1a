using System;
using System.Security.Cryptography.X509Certificates;
using MelmeTro.Data;
using System.Runtime.CompilerServices;
namespace kwo170n
{
	/// <summary>
	/// Message whose body is code, then state.A, then optional content.
	/// </summary>
	internal sealed class RHR : RLM
	{
		private int code;
		private byte[] content;
		private JsonWriterState.q state;
		public void K(int value)
		{
			code = value;
		}
		public void H(int value)
		{
			RHR self = this;
			int number = value;
			self.state.A = number;
		}
		public void O(byte[] value)
		{
			content = value;
		}
		public int T()
		{
			int result = code;
			return result;
		}
		public int B()
		{
			int result = state.A;
			return result;
		}
		public byte[] L()
		{
			object result = content;
			return (byte[])result;
		}
		public override byte[] sh()
		{
			object writer = new Rvp();
			(writer as Rvp).uI(code);
			(writer as Rvp).uI(state.A);
			System.Array result;
			// Content is written only when non-null, so the body ends after the two ints
			// otherwise.
			bool noContent = content == null;
			if (!noContent)
			{
				(writer as Rvp).uu(content);
			}
			P(7);
			this.i((writer as Rvp).r());
			result = base.sh();
			return (byte[])(object)result;
		}
		public override void js(byte[] bytes)
		{
			base.js(bytes);
			object reader = new Rvp(v());
			code = ((Rvp)reader).m();
			RHR self = this;
			bool noContent;
			int number = (reader as Rvp).m();
			self.state.A = number;
			// Content is read only if bytes remain after the two ints, so a message sent without
			// content reads back with content null.
			noContent = ((Rvp)reader).T() <= 0;
			if (!noContent)
			{
				content = (reader as Rvp).w();
			}
		}
		public RHR()
		{
			state = new JsonWriterState.q();
			code = 0;
			int zero = 0;
			state.A = zero;
			content = null;
		}
	}
}

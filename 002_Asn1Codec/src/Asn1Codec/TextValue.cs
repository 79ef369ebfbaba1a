#pragma warning disable 169, 1591
#region Using Directives

using System;
#endregion

namespace Asn1Codec
{

/// <summary>
/// Text pair with an enabled flag; a new value is enabled unless set otherwise.
/// </summary>
public sealed class TextValue : KeyBase
{
	private String k;

	private Boolean l;

	private FtpSession.ScratchHolder inner = new FtpSession.ScratchHolder();


	public TextValue()
		: this("", "", true)
	{
	}

	public TextValue(String p, String z)
		: this(p, z, true)
	{
	}

	public TextValue(String p, String z, Boolean ac)
	{
		k = p;
		this.inner.Payload = z;
		l = ac;
	}

	public String ToText()
	{
		return k;
	}

	public System.String GetInner()
	{
		return this.inner.Payload;
	}

	public Boolean IsEnabled()
	{
		return l;
	}

	public void SetText(String p)
	{
		k = p;
	}

	public void SetInner(System.String p)
	{
		this.inner.Payload = p;
	}

	public void SetEnabled(Boolean p)
	{
		l = p;
	}

	/// <summary>
	/// Shallow copy, given its own inner holder with the same value, so SetInner on one leaves
	/// the other alone.
	/// </summary>
	public override Object Clone()
	{
		TextValue copy = (TextValue) MemberwiseClone();
		copy.inner = new FtpSession.ScratchHolder();
		copy.inner.Payload = this.inner.Payload;
		return copy;
	}
}
}

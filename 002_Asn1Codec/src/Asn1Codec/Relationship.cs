/*
 * Holds one relationship entry read from an XML node's attributes. Id is kept in info.Comment,
 * Type in info.Name, Target in target, and a TargetMode of External in info.IsPresent. localId is
 * set only through SetLocalId, and Clone copies all five values.
 */
using System;

namespace Asn1Codec
{
	internal sealed class Relationship
	{
		private string target;
		private string localId;
		private InflaterInputStream.HeaderInfo info = new InflaterInputStream.HeaderInfo();
		public Relationship()
		{
			
		}
		internal Relationship(XPathNode e, string f)
		{
			// Unknown attributes are skipped, and a repeated attribute overwrites the earlier
			// value.
			for (int ag = 0; ag < e.attributes.GetCount(); ag++)
			{
				KeyBase G = (NamedValue)e.attributes.PeekItem(ag);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(((NamedValue)((object)G)).Name, "Id", 955, 966))
				{
					info.Comment = ((NamedValue)((object)G)).Value;
					continue;
				}
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(((NamedValue)((object)G)).Name, "Type", 926, 995))
				{
					info.Name = ((NamedValue)((object)G)).Value;
					continue;
				}
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(((NamedValue)((object)G)).Name, "Target", 323, 318))
				{
					target = ((NamedValue)((object)G)).Value;
					continue;
				}
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(((NamedValue)((object)G)).Name, "TargetMode", 672, 733))
				{
					info.IsPresent = MelmeTro.unauth_rst.StringsEqual<string, string>(((NamedValue)((object)G)).Value, "External", 161, 220);
				}
			}
			// The prefix is added after the loop because TargetMode may follow Target. With f =
			// "word/", a Target of "media/a.png" becomes "word/media/a.png"; an external or empty
			// target is left as it is.
			if (!BufferHelper.IsNullOrEmpty(target))
			{
				target = ((info.IsPresent) ? "" : f) + target;
			}
		}
		public string GetLocalId()
		{
			return localId;
		}
		public void SetLocalId(string e)
		{
			localId = e;
		}
		public string GetIdAttribute()
		{
			return info.Comment;
		}
		public void SetIdAttribute(string e)
		{
			info.Comment = e;
		}
		public string GetTarget()
		{
			return target;
		}
		public void SetTarget(string e)
		{
			target = e;
		}
		/// <summary>
		/// This method hides object.GetType, so a call through an object reference returns the
		/// runtime type, not the Type value.
		/// </summary>
		public string GetType()
		{
			return info.Name;
		}
		public void SetType(string e)
		{
			info.Name = e;
		}
		public object Clone()
		{
			Relationship F = new Relationship();
			F.SetLocalId(localId);
			F.SetIdAttribute(info.Comment);
			F.SetTarget(target);
			F.SetType(info.Name);
			F.info.IsPresent = info.IsPresent;
			return F;
		}
		public bool IsExternal()
		{
			return info.IsPresent;
		}
	}
}

/*
 * Holds three strings (title, summary and source) with setters. ContributorUri returns the
 * summary, and GetPassword returns the source.
 */
using System;


namespace Asn1Codec
{
	internal class ResourceInfo : KeyBase
	{
		protected internal string title;
		protected internal string summary;
		protected internal string source;


		public ResourceInfo()
			: this("", "", "")
		{ }


		public ResourceInfo(String titleText, String summaryText, String sourceName)
		{
			title = titleText;
			summary = summaryText;
			source = sourceName;
		}


		public string GetTitle()
		{
			return title;
		}


		public string ContributorUri()
		{
			return summary;
		}


		public string GetPassword()
		{
			return source;
		}


		public void SetTitle(String c)
		{
			title = c;
		}

		public void SetSummary(String c)
		{
			summary = c;
		}

		public void SetSourceName(String c)
		{
			source = c;
		}


		/// <summary>
		/// A shallow copy, so the copy shares its string instances with the original.
		/// </summary>
		public override Object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}

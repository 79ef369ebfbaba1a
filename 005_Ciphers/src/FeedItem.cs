using System;
using Certificate = Asn1Codec.Certificate;

namespace Ciphers {
	internal sealed class FeedItem : IConnectionEvents {
		byte[] payload;

		string title;

		string category;

		string summary;

		DsaKeyBase.DsaKeyParts parts;

		public void ResetOptions() {
			parts.Header = new TextBuilder();
		}

		public string GetLink() {
			return parts.Title;
		}

		public void SetLink(string value) {
			parts.Title = value;
		}

		public string GetTitle() {
			return title;
		}

		public void SetTitle(string value) {
			title = value;
		}

		public string GetIdentifier() {
			return parts.Description;
		}

		public void SetIdentifier(string value) {
			parts.Description = value;
		}

		public string GetCategory() {
			return category;
		}

		public void SetCategory(string value) {
			category = value;
		}

		public byte[] GetPayload() {
			return payload;
		}

		public string GetDescription() {
			return parts.Tag;
		}

		public string GetSummary() {
			return summary;
		}

		public string GetPublished() {
			return parts.Group;
		}

		public string GetSource() {
			return parts.Category;
		}

		public string GetAttributes() {
			return MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(parts.Header, 897, 926) as string;
		}

		/// <summary>
		/// Always stores the data and the three texts, then sets matched[0] only when every
		/// non-empty criterion matches. A true matched[0] on entry returns at once, and a later
		/// call never clears it.
		/// </summary>
		public void Populate(byte[] data, string published, string description, string summaryText, bool[] matched) {
			payload = data;
			parts.Group = published;
			parts.Tag = description;
			summary = summaryText;
			if (matched[0]) {
				return;
			}
			// With no criteria set, nothing can match, so matched[0] stays false.
			if (AtomFeedWriter3.GetStringLength(parts.Title, 'ͪ', 790) == 0 && AtomFeedWriter3.GetStringLength(title, 'Ƌ', 503) == 0 && AtomFeedWriter3.GetStringLength(parts.Description, 'Ɍ', 560) == 0 && AtomFeedWriter3.GetStringLength(category, 'ʥ', 729) == 0) {
				return;
			}
			if (AtomFeedWriter3.GetStringLength(parts.Description, '͝', 801) != 0 && !ObjectStack.AreStringsEqual(parts.Description, published, 165, 219)) {
				return;
			}
			if (AtomFeedWriter3.GetStringLength(parts.Title, '\u001D', 97) != 0 && !ObjectStack.AreStringsEqual(parts.Title, description, 922, 996)) {
				return;
			}
			if (AtomFeedWriter3.GetStringLength(title, 'm', 17) != 0 && !ObjectStack.AreStringsEqual(title, summaryText, 628, 522)) {
				return;
			}
			// The category is compared with JP() of a Certificate built from data. Data that
			// throws CodecException counts as no match.
			if (AtomFeedWriter3.GetStringLength(category, '}', 1) != 0) {
				try {
					IDisposable certificate = new Certificate(data);
					if (!category.Equals(((Certificate)certificate).JP())) {
						return;
					}
				} catch (CodecException) {
					return;
				}
			}
			matched[0] = true;
		}

		/// <summary>
		/// Each line is stored with a trailing CRLF. GetAttributes returns the text gathered so
		/// far.
		/// </summary>
		public void AddAttributeLines(string line) {
			parts.Header.AppendString(MelmeTro.BeldeVio.ListFeeds.ConcatStrings(line, "\r\n", 643, 760));
		}

		public FeedItem() {
			parts.Header = new TextBuilder();
			parts.Title = "";
			title = "";
			parts.Description = "";
			category = "";
			parts.Tag = "";
			summary = "";
			parts.Group = "";
			parts.Category = "";
		}
	
		void IConnectionEvents.AddCookies(string line) {
			AddAttributeLines(line);
		}

		void IConnectionEvents.Authorize(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
			Populate(certificate, subject, issuer, status, accept);
		}
	}

}

/*
 * Adapts a request context to the FeedElement attribute interface. ItemBase rejects most
 * operations by throwing MIRORELException, while its lenient wrappers (FindValues,
 * AssignAttribute, TrySetAttribute and AssignAttributeValues) swallow those exceptions so callers
 * get null, no change or false. HttpHeaderItem overrides reads to return request headers and
 * writes to add response headers, both through the WebContext in Session. Header name listing is
 * limited by a wildcard filter that CloneSelected sets on a copy.
 */
using System;
using System.Security.Cryptography;
using MelmeTro;

namespace Asn1Codec {
    // =========================================================================================

    internal class ItemBase : FeedElement {
        internal RequestContext Response;
        internal WebContext Store;
        internal WebContext Handle;
        internal WebContext Session;
        internal WebContext Context;
        public string ItemName = "_dyntemp";

        /// <summary>
        /// Base for items that expose only some attribute operations; every unsupported operation
        /// throws an MIRORELException naming ItemName, so subclasses override just what they support.
        /// </summary>
        public override void CopyFrom(FeedElement source, bool deep) {
            throw new MIRORELException("mirorel:item", "CopyFrom operation is not supported by " + this.ItemName);
        }

        public override string ResolveValueAt(string name, bool resolve, int index) {
            // Values are numbered from 1 and each attribute holds at most one value, so only index
            // 1 is accepted.
            if (index != 1) {
                throw new MIRORELException("mirorel:item", "Invalid index, there is only a single value for the attribute " + name + " in item " + this.ItemName);
            }

            return ResolveValue(name, resolve);
        }

        public override int CountAttributeValues(string name, bool resolve) {
            // Gives 0 or 1. In ItemBase itself ResolveValue always throws, so this count throws
            // unless a subclass overrides ResolveValue.
            return ((ResolveValue(name, resolve) == null) ? 0 : 1);
        }

        public override string ResolveValue(string name, bool resolve) {
            throw new MIRORELException("mirorel:item", "getAttr operation is not supported by " + this.ItemName);
        }

        public override ObjectStack2 FindValues(string name, bool resolve) {
            ObjectStack2 list = new ObjectStack2();
            string value = null;

            // A failing read is treated the same as a missing value.
            try {
                value = ResolveValue(name, resolve);
            } catch (Exception) {}

            if (value != null) {
                list.Add(value);
            } else {
                // Callers get null rather than an empty list when there is no value.
                list = null;
            }

            return list;
        }

        public override void AssignAttributeValues(string name, ObjectStack2 values) {
            // Only the first entry is written; the rest are ignored, and an empty or null list
            // changes nothing.
            if ((values != null) && (values.GetCount() > 0)) {
                try {
                    SetAttribute(name, (string)values.GetAt(0));
                } catch (Exception) {}
            }
        }

        public override void AssignAttribute(string name, string value) {
            try {
                SetAttribute(name, value);
            } catch (Exception) {}
        }

        public override ObjectStack2 SelectItems(string pattern, bool resolve) {
            return new ObjectStack2();
        }

        public override void AddAttributeEntry(string name, string value) {
        }

        public override void ApplyAttribute(string name, string value) {
        }

        public override bool TrySetAttribute(string name, string value) {
            // Turns the exception from an unsupported or failing SetAttribute into a false result.
            try {
                SetAttribute(name, value);

                return true;
            } catch (Exception) {
                return false;
            }
        }

        public override void SetAttribute(string name, string value) {
            throw new MIRORELException("mirorel:item", "setAttr operation is not supported by " + this.ItemName);
        }

        public override void SetAttributeValue(string name, string value) {
            throw new MIRORELException("mirorel:item", "AppendAttr operation is not supported by " + this.ItemName);
        }

        public override string LookupAttribute(string name) {
            return null;
        }

        public override void RemoveAttribute(string name) {
            throw new MIRORELException("mirorel:item", "ClearAttr operation is not supported by " + this.ItemName);
        }

	public override ObjectHashtable GetAttributeTable() {
            return new ObjectHashtable();
	}
    }

    // =========================================================================================

    internal sealed partial class HttpHeaderItem : ItemBase {
        public const string HttpHeadersName = "_httpheaders";
        private SysTablesEnumerable.SourceHolder holder;
        public string NameFilter;

        public HttpHeaderItem(RequestContext context) {
            // Session starts as null and is only replaced after the name and filter are set; if
            // ContextHolder gives null, reads return null and writes to response headers are
            // skipped.
            holder = new SysTablesEnumerable.SourceHolder(); holder.Source = null; Session = null; this.NameFilter = "*";
            holder.Source = context;
            this.ItemName = HttpHeadersName; Session = ContextHolder.J();
        }

        public override FeedElement CloneSelected(string filter, bool resolve) {
            // The copy shares the same source context but gets its own Session from the
            // constructor and keeps only the given filter.
            ItemBase item = new HttpHeaderItem(holder.Source);
            ((HttpHeaderItem)item).NameFilter = filter;
            return item;
        }

	public override string ResolveValue(string name, bool resolve) {
            // Reads come from the request headers; the resolve flag is not used.
            return ((Session == null) ? null : (Session.GetRequest().GetHeader(name) as string));
        }

        public override ObjectStack2 SelectItems(string pattern, bool resolve) {
            ObjectStack2 names = new ObjectStack2();

            if (pattern == null) {
                // A null pattern matches every header name, so only NameFilter limits the result.
                pattern = "*";
            }

            if (Session != null) {
                foreach (string header in Session.GetRequest().GetAllHeaderNames()) {
                    // A header is listed only if it matches both the caller's pattern and this
                    // item's NameFilter. For example, pattern "*" with filter "x-*" keeps only
                    // names that match "x-*".
                    if (WildcardMatcher.MatchPattern(header, pattern) && WildcardMatcher.MatchPattern(header, this.NameFilter)) {
                        names.Add(header);
                    }
                }
            }

            return names;
        }


        public override void SetAttribute(string name, string value) {
            // Besides the header write below, a name that matches "content-type" by this check
            // also stores its value in the source context's output.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 587, 636), "content-type", 364, 273)) {
                holder.Source.output.ProxyPassword = value;
            }

            if (Session != null) {
                // Writes go to the response headers, not to the request headers that ResolveValue
                // reads, so a value set here is not returned by a later read.
                Session.GetResponse().AddHeader(name, value);
            }
        }
    }

    // =========================================================================================
}

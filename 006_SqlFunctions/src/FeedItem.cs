/*
 * Holds one feed entry's text fields, flags, payload and collections, and Clone builds a
 * field-by-field copy of it. Clone carries over every field declared here, so a field added later
 * is missing from clones unless Clone is extended to copy it.
 */
using System;

namespace SqlFunctions
{

internal sealed class FeedItem
{
    /// <summary>
    /// Requires op and its Children, Lookup and Tags to be non-null; the new item's own collections
    /// are filled with op's entries, so the containers are separate but the entries and SourceInfo
    /// are the same objects.
    /// </summary>
    public static FeedItem Clone(FeedItem op) {
        FeedItem newop = new FeedItem();
        newop.Id = op.Id;
        newop.IsSelected = op.IsSelected;
        newop.SourceInfo = op.SourceInfo;
        newop.Title = op.Title;
        newop.Link = op.Link;
        newop.Description = op.Description;
        newop.Category = op.Category;
        // Payload goes through ByteConverter.Copy instead of being assigned like the other
        // reference fields.
        newop.Payload = ByteConverter.Copy(op.Payload);
        newop.IsCompressed = op.IsCompressed;
        newop.IsDeleted = op.IsDeleted;
        newop.Author = op.Author;
        newop.Contributor = op.Contributor;
        newop.IsHidden = op.IsHidden;
        newop.Summary = op.Summary;
        newop.IsPublic = op.IsPublic;
        newop.IsFeatured = op.IsFeatured;
        newop.IsVisible = op.IsVisible;
        newop.Guid = op.Guid;
        newop.Encoding = op.Encoding;
        newop.Language = op.Language;
        newop.Copyright = op.Copyright;
        newop.Rights = op.Rights;
        newop.Owner = op.Owner;
        newop.Version = op.Version;
        newop.Generator = op.Generator;
        newop.Updated = op.Updated;
        newop.Published = op.Published;
        newop.Expires = op.Expires;
        newop.Timezone = op.Timezone;
        newop.Note = op.Note;
        newop.Revision = op.Revision;
        newop.IsPinned = op.IsPinned;
        // Children are appended by index, in op's order, into the fresh ScopeStack created by the
        // field initializer.
        int i = 0;
        for (; i < op.Children.GetCount(); i++) {
            newop.Children.AddItem(op.Children.GetAt(i));
        }
        // Each Lookup key is put again with op's value for it; the new map starts empty, so it
        // ends with exactly op's keys.
        ListEnumerator ie = op.Lookup.GetKeys();
        while (ie.HasMore()) {
            Object k = ie.NextItem();
            newop.Lookup.Put(k, op.Lookup.Get(k));
        }
        newop.Tags.AddItems(op.Tags);

        return newop;
    }

    public String Id;

    public FilterChain SourceInfo;

    public String Title;

    public String Link;

    public String Description;

    public String Category;

    public Byte[] Payload;

    public bool IsCompressed;

    public bool IsDeleted;

    public String Author;

    public String Contributor;

    public bool IsHidden;

    public String Summary;

    public bool IsPublic;

    public bool IsFeatured;

    public String Guid;

    public String Encoding;

    public String Language;

    public String Copyright;

    public String Rights;

    public String Owner;

    public String Version;

    public String Generator;

    public String Updated;

    public String Published;

    public String Expires;

    public String Timezone;

    public String Note;

    public String Revision;

    public bool IsPinned;

    /// <summary>
    /// New items start unselected and, per IsVisible below, visible; Clone overwrites both from the
    /// source.
    /// </summary>
    public bool IsSelected = false;

    public ScopeStack Children = new ScopeStack();

    public ExtraInfoMap Lookup = new ExtraInfoMap();

    public ObjectList Tags = new ObjectList();

    public bool IsVisible = true;

    /**
     * <p>Default constructor for this object.</p>
     */
    public FeedItem()
    {
    }
}
}

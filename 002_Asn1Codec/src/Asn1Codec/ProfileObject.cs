using MelmeTro;

namespace Asn1Codec
{
    internal sealed class ProfileObject : ItemBase, IResponseWriter
    {
        void DateBound.WriteEntry(RequestContext d, FeedElement f) { this.LoadProfiles(d, f); }
        private const string ProfileScript = @"mirorelProfile";
        public string Filter = "*";
        internal EncryptModeBase.EncryptState State;
        public ProfileObject(RequestContext d)
        {
            this.State = new EncryptModeBase.EncryptState();
            this.State.Owner = null;
            this.State.Operation = null;
            this.State.Values = new ObjectHashtable();
            this.State.Owner = d;
            this.ItemName = ProfileName;
        }
        
        public override FeedElement CloneSelected(string d, bool f)
        {
            ItemBase j = new ProfileObject(this.State.Owner);
            ((ProfileObject)j).Filter = d;
            return (FeedElement)(ProfileObject)j;
        }
        
        public override string ResolveValue(string d, bool f)
        {
            FeedElement j = this.State.Owner.CreateItem();
            j.SetAttr("action", "get");
            FeedElement k = this.State.Owner.CreateItem();
            FeedElement n = this.State.Owner.CreateItem();
            // Every read runs the profile script with action "get"; that script fills State.Values
            // through LoadProfiles, and the requested key is then looked up there.
            this.State.Owner.RunOperation(ProfileScript, j, this, k, n);
            return (string)this.State.Values.Get(d);
        }
        
        public override void SetAttribute(string d, string f)
        {
            FeedElement j = this.State.Owner.CreateItem();
            // A null value deletes the setting; any other value, even empty, updates it. Keys are
            // sent to the script as "profile:" plus the name.
            if (f == null)
            {
                j.SetAttr("action", "delete");
                j.SetAttr(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("profile:", d, 324, 'Ž'), "");
            }
            else
            {
                j.SetAttr("action", "update");
                j.SetAttr(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("profile:", d, 92, 'e'), f);
            }
            FeedElement k = this.State.Owner.CreateItem();
            FeedElement n = this.State.Owner.CreateItem();
            this.State.Owner.RunOperation(ProfileScript, j, this, k, n);
        }
        
        public override ObjectStack2 SelectItems(string d, bool f)
        {
            ObjectStack2 j = new ObjectStack2();
            if (d == null) d = "*";
            // A Filter other than "*" replaces the requested pattern.
            if (!MelmeTro.unauth_rst.StringsEqual<string, string>(this.Filter, "*", 499, 398)) d = this.Filter;
            // A failing profile load is ignored so listing still returns whatever values were
            // loaded before.
            try
            {
                FeedElement k = this.State.Owner.CreateItem();
                k.SetAttr("action", "get");
                FeedElement n = this.State.Owner.CreateItem();
                FeedElement p = this.State.Owner.CreateItem();
                this.State.Owner.RunOperation(ProfileScript, k, this, n, p);
            }
            catch (System.Exception)
            {
            }
            ArrayListEnumerator z = this.State.Values.GetKeyList();
            while (z.HasNext())
            {
                string ac = (string)z.Next();
                if (WildcardMatcher.MatchPattern(ac, d) && WildcardMatcher.MatchPattern(ac, this.Filter))
                {
                    EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(j, ac, 637, 'ɫ');
                }
            }
            // Names are returned sorted.
            MelmeTro.Formatters.sysdatetime.SortList<System.Collections.ArrayList>(j, 'ϧ', 994);
            return j;
        }
        
        /// <summary>
        /// Replaces all cached values with the item's "profile:*" attributes, stripping the
        /// 8-character "profile:" prefix, so "profile:theme" is stored as "theme".
        /// </summary>
        public void LoadProfiles(RequestContext d, FeedElement f)
        {
            ObjectStack2 j = (ObjectStack2)f.FindAttrs("profile:*");
            ConnectionObserver.ResetTable<System.Collections.Hashtable>(this.State.Values, 63, 99);
            for (int k = 0; k < j.GetCount(); k++)
            {
                string n = (string)j.GetAt(k);
                string p = f.GetAttrValue(n);
                n = ByteConverter.SubstringFrom(n, ValueHelper.MeasureStringLength<string>("profile:", 685, 696));
                this.State.Values.Put(n, p);
            }
        }
        
        public static string ProfileName = @"_profile";
    }
}

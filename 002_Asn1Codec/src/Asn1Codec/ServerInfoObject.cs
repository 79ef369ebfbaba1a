using System;
using MelmeTro;

namespace Asn1Codec
{
    internal sealed class ServerInfoObject : ItemBase
    {
        public const string AboutName = @"_about";
        public string Filter = "*";
        internal ObjectStack2 Items = null;
        private RequestContext owner = null;
        public ServerInfoObject(RequestContext d)
        {
            this.owner = d;
            this.Items = new ObjectStack2();
            this.ItemName = AboutName;
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.Items, "nodeid", 189, '«');
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.Items, "ec2nodeid", 801, '̷');
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.Items, "ec2instanceid", 339, 'Ņ');
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.Items, "sno", 114, 'd');
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.Items, "approot", 327, 'ő');
            this.Items.Add("appbin");
            this.Items.Add("env");
        }
        
        /// <summary>
        /// A derived object carries the pattern as its Filter; the listing above ignores it.
        /// </summary>
        public override FeedElement CloneSelected(string d, bool f)
        {
            ItemBase j = new ServerInfoObject(this.owner);
            ((ServerInfoObject)j).Filter = d;
            return (FeedElement)(ServerInfoObject)j;
        }
        
        /// <summary>
        /// Unknown names return null; the known ones give the empty string instead of null, except
        /// "ec2instanceid", which is returned as it comes.
        /// </summary>
        public override string ResolveValue(string d, bool f)
        {
            object k = null;
            if (ByteConverter.EqualsOrdinalIgnoreCase(d, "nodeid"))
            {
                k = ((NodeIdentity.GetNodeId()==null)?"":NodeIdentity.GetNodeId());
            }
            else if (ByteConverter.EqualsOrdinalIgnoreCase(d, "sno"))
            {
                k = ((this.owner.output.SerialNumber==null)?"":this.owner.output.SerialNumber);
            }
            else if (ByteConverter.EqualsOrdinalIgnoreCase(d, "approot"))
            {
                k = ((this.owner.output.AppRoot==null)?"":this.owner.output.AppRoot);
            }
            else if (ByteConverter.EqualsOrdinalIgnoreCase(d, "appbin"))
            {
                k = ((this.owner.output.AppBin==null)?"":this.owner.output.AppBin);
            }
            else if (ByteConverter.EqualsOrdinalIgnoreCase(d, "env"))
            {
                k = ((MelmeTro.MIRORELEngine.ENV==null)?"":MelmeTro.MIRORELEngine.ENV);
            }
            else if (ByteConverter.EqualsOrdinalIgnoreCase(d, "ec2nodeid"))
            {
                // The EC2 node id is derived from the instance id only when one exists; otherwise
                // it is the empty string.
                string l = MelmeTro.MIRORELEngine.GetAmazonInstanceId();
                k = (Utilities2.IsEmpty(l) ? "" : NodeIdentity.GetNodeId(l));
            }
            else if (ByteConverter.EqualsOrdinalIgnoreCase(d, "ec2instanceid"))
            {
                k = MelmeTro.MIRORELEngine.GetAmazonInstanceId();
            }
            return (string)k;
        }
        
        /// <summary>
        /// The pattern is defaulted but not applied; all names are always returned.
        /// </summary>
        public override ObjectStack2 SelectItems(string d, bool f)
        {
            if (d == null)
            {
                d = "*";
            }
            return this.Items;
        }
        
        /// <summary>
        /// Server details are read-only; writes are silently ignored.
        /// </summary>
        public override void SetAttribute(string d, string f)
        {
        }
    }
}

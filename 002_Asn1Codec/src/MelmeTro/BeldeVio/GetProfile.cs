/*
 * Lists the attributes of the profile element, together with the connectors and operations whose
 * described inputs name them. Exec copies every profile attribute into _profile, then calls
 * mirorelListOperations with listsource=true and itself as the callback, so FireItem runs for each
 * listed operation before the listing continues. FireItem records each operation's connector and
 * short name against every key in its mirorel:source, creating entries in _missing for keys the
 * profile lacks. Exec then emits one item per matching entry from whichever set was chosen.
 */
using System.Collections;
using System.Collections.Generic;
using MelmeTro;
using MelmeTro.AppOps;
using Asn1Codec;

namespace MelmeTro.BeldeVio
{
    /// <summary>
    /// Serves as both the operation and the callback of the nested listing call; _profile and
    /// _missing are filled while Exec runs and read after that call returns.
    /// </summary>
    public class GetProfile : MIRORELOperation, MIRORELCallback
    {        
        public string Info()
        {
            object xml = @"
				<mirorel:info desc='Shows the attributes held in the profile.'>
                     " + MirorelSupport.MirorelNamespaceDecl + @"
					<input name=mask desc='The pattern to use to filter profile attributes.' default='*'/>
                    <input name=source desc='The profile to be listed. Options are set and missing.' default='set'/>
					<output name=name desc='The name of the profile attribute.'/>
                    <output name=value desc='The current value of the profile attribute.'/>
                    <output name=connector# desc='The connectors that use this profile entry.'/>
                    <output name=operation# desc='The operations that use this profile entry.'/>
				</mirorel:info>";
            return (string)  xml;
        }

        public void Exec(MIRORELContext context)
        {
            RequestContext request = ((OperationContext)context).GetSource();
          
            object mask = context.GetInput("mask");
            object source = context.GetInput("source");

            // Every attribute of the profile element is copied with its current value, and each
            // entry starts with empty connector and operation lists.
            FeedElement config = request.LookupItem(ProfileObject.ProfileName);

            _profile = new SortedList();
            object names = config.FindAttrs( "*" );
            for (int i = 0; i < ((ObjectStack2)names).GetCount(); i++)
            {
                ProfileEntry pinfo = new ProfileEntry();
                string name = (string)((ObjectStack2)names).ReadAt(i);
                pinfo.Name = name;
                pinfo.Value = config.GetAttr(name, false);
                _profile.Add(name, pinfo);
            }

            // Describe all the operations defined in the scripts folder.  
            context.Call("mirorelListOperations?listsource=true", (MIRORELItem)null, (MIRORELCallback)this, (MIRORELItem)null);

            // Only the exact text missing switches the source; any other value, including the
            // default set, lists the profile's own attributes.
            if (source is string && (string)source == "missing")
            {
                // get the missing
                _profile = new SortedList( _missing);
            }

            // SortedList keeps its keys ordered, so items come out sorted by attribute name.
            IEnumerator ie = _profile.Keys.GetEnumerator();

            while (ie.MoveNext())
            {
                string key = ie.Current as string;
                
                // Each key is tested against the mask input with PathsMatchInfo, and keys that do
                // not match produce no item.
                if (Utilities2.PathsMatchInfo(key, (string)mask) )
                {
                    ProfileEntry ppinfo = (ProfileEntry)_profile[key];
                    context.SetOutput("name", ppinfo.Name);
                    context.SetOutput("value", ppinfo.Value);
                    // Repeated connector# and operation# outputs carry one value per use, so an
                    // attribute used by three operations yields three of each on a single item.
                    for (int j = 0; j < ppinfo.Connectors.Count; j++)
                    {
                        context.SetOutput("connector#", (string)ppinfo.Connectors[j]);
                    }
                    for (int j = 0; j < ppinfo.Operations.Count; j++)
                    {
                        context.SetOutput("operation#", (string)ppinfo.Operations[j]);
                    }
                    context.PushItem();
                }
            }
        }
        
        private SortedList _profile = new SortedList();
        private SortedList _missing = new SortedList();

        /// <summary>
        /// Called once for each operation item from the listing. mirorel:source holds words split
        /// by SplitWords, and each word is a profile key the operation reads.
        /// </summary>
        public void FireItem(MIRORELItem xmlin)
        {

            object usedby = xmlin.GetAttr("mirorel:source");
            if (usedby is string)
            {
                object usedbya = Utilities2.SplitWords((string)usedby, null);
                for (int j = 0; j < ((ObjectStack2)usedbya).GetCount(); j++)
                {
                    string key = (string)((ObjectStack2)usedbya).ReadAt(j);
                    // Look the parameter up in the profile.
                    ProfileEntry gz = (ProfileEntry)_profile[key];
                    if (gz == null)
                    {
                        gz = (ProfileEntry)_missing[key];
                        // It is not in the missing set yet.
                        if (gz == null)
                        {
                            gz = new ProfileEntry();
                            _missing.Add(key, gz);
                        }
                    }
                    // The connector and operation are appended once per mention, so a key named
                    // twice in one source list shows that operation twice.
                    gz.Name = key;
                    gz.Connectors.Add(xmlin.GetAttr("mirorel:connector"));
                    gz.Operations.Add(xmlin.GetAttr("mirorel:shortname"));
                }
            }
        }

        /// <summary>
        /// Holds one attribute's name, its value (left empty for missing entries) and the parallel
        /// lists of connectors and operations that use it.
        /// </summary>
        private sealed class ProfileEntry
        {
            public ArrayList Connectors = new ArrayList();
            public ArrayList Operations = new ArrayList();
            public string Value = "";
            public string Name = "";
        }
    }
}

/*
 * Joins two feeds. Both are fetched through FeedReader, with the detail fetch optionally on a
 * worker. Every master item is then paired with every detail item, the pairs that pass the
 * conditions are merged, and unmatched items are added for outer joins. Exec must set jointype
 * before populateConditionList, which checks it, and it pushes the merged items to the context in
 * result order. Within one doJoin call, compare applies the conditions, join builds each merged
 * item, and two caches hold parsed values and detail attribute renames.
 */
using System;
using System.Collections;
using MelmeTro;
using MelmeTro.includes;
using execmodel;
using Asn1Codec;

namespace MelmeTro.FeedOps {
	public class Join : FeedOperationBase,MIRORELOperation {
		private const string CrossJoin="cross join";
		private const string InnerJoin="inner join";
		private const string LeftOuterJoin="left outer join";
		private const string RightOuterJoin="right outer join";
		private const string FullOuterJoin="full outer join";
		/// <summary>
		/// Set on each Exec from the "jointype" input. Only exact matches of the lowercase
		/// constants above choose cross or outer behaviour; any other string with conditions is
		/// treated by compare and doJoin like an inner join.
		/// </summary>
		string jointype=CrossJoin;
		/// <summary>
		/// Holds the JoinCondition objects added by populateConditionList; compare requires every
		/// one of them to match.
		/// </summary>
		ArrayList conditionList=new ArrayList();
		const string AuthInputs="<input name='master:user' desc='The user requesting authentication to use for get the master feed.'/><input name='master:password' desc='The password to use for authentication.'/><input name='master:auth' desc='The authentication scheme to use.' values='basic,digest'/><input name='master:http_headers' desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name='detail:user' desc='The user requesting authentication to use for get the detail feed.'/><input name='detail:password' desc='The password to use for authentication.'/><input name='detail:auth' desc='The authentication scheme to use.' values='basic,digest'/><input name='detail:http_headers' desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>";
				
		///<summary>Returns the info of the operation.</summary>
		public String Info(){

return ("<mirorel:info desc='Joins the items of the feeds.'><ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>"+AuthInputs+"<input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/><input name='master' desc='The url of the master feed to use for join.' required='true'/><input name='detail' desc='The url of the detail feed to use for join.' required='true'/><input name='jointype' desc='The join type to use for join.' values='Cross Join, Inner Join, Left Outer Join, Right Outer Join, Full Outer Join' default='Cross Join' required='true' /><input name='master:attr#' desc='The attribute name of the master feed used in the join condition.'/><input name='conditionop#' desc='The operator to use for the join condition.' values='=,<>,>,<,>=,<=' default='=' /><input name='detail:attr#' desc='The attribute name of the detail feed used in the join condition.' /><output name='*:*' desc='Attributes from the feeds specified. If an attribute exists in both the master and the detail feed, the attribue from the detail feed will use appear with _detail suffix appended to the attribute name.'/></mirorel:info>");
			
		}

		///<summary>Executes the operation.</summary>
		public void Exec(MIRORELContext ctx){
			var usePar=SelectStatement.ParseBoolFlag(ctx.GetInput("parallel"), 'ć', 307);
			if(Utilities2.IsDisabled()){
				Utilities2.CheckGaeUnsupported(ctx, null);
			}
			
			Object m=ctx.GetInput("master"), d=ctx.GetInput("detail");
			// Each reader gets its own prefix, so master and detail auth inputs are read
			// separately.
			FeedReader mG=new FeedReader(ctx,m as String,"master:"), dG=new FeedReader(ctx,d as String,"detail:");
			jointype=infoModal_rst.GetPathPart(ctx.GetInput("jointype"), 881, 838);
			// Runs after jointype is assigned because it rejects a non-cross join that has no
			// conditions.
			populateConditionList(ctx);
			if(SelectStatement.ParseBoolFlag(ctx.GetInput("nolocal"), '˝', 745)){
				RequireRemoteFeeds(new String[]{(String)m, (String)d});
			}
			// In parallel mode the detail feed is queued on a worker while the master feed is
			// fetched here; otherwise the detail feed is fetched first, then the master.
			if(usePar){
				QueueWorker(dG);
			}else{
				dG.ExecuteCall();
			}
			mG.ExecuteCall();
			if (usePar) {
				// Blocks until the worker signals. An error it recorded is rethrown as a join
				// exception carrying only its message, before any joining starts.
				dG.completed.WaitOne();
				if (dG.error != null) {
					throw JoinHelpers.WrapException(dG.error);
				}
			}
			ArrayList items=doJoin(mG.Items,dG.Items,jointype,conditionList,ctx);
			// Each merged item is copied into the context's output item and pushed, so the output
			// keeps result order.
			for(int i=0;i<items.Count;i++){
				ctx.GetOutputItem().CopyFrom((MIRORELItem)items[i]);
				ctx.PushItem();
			}
		}
			
		/// <summary>
		/// Example: masters A and B, one detail X, and only A matches X. Inner join gives A+X; left
		/// outer adds B with no detail attributes; right outer adds nothing more because X matched;
		/// full outer adds B; cross join gives A+X and B+X.
		/// </summary>
		static ArrayList doJoin(ArrayList masteritems, ArrayList detailitems, String jointype,ArrayList conditions,MIRORELContext ctx){
			ArrayList resultSet=new ArrayList();
			ArrayList joinedM=new ArrayList();  // to track master items matched
			ArrayList joinedD=new ArrayList();  // to track detail items matched
			// Shared by all condition checks of this join, so a value string is parsed once no
			// matter how many pairs contain it.
			ObjectHashtable cache=new ObjectHashtable();
			// Reuses the detail-attribute renaming across output items of this join while the renamed name is free.
			ObjectHashtable parseCache = new ObjectHashtable();
			
			// Result order is the matched pairs in master-then-detail feed order, then the
			// unmatched master items, then the unmatched detail items.
			for(int i=0; i<masteritems.Count; i++){
				MIRORELItem master = (MIRORELItem) masteritems[i];
				for (int k=0; k<detailitems.Count; k++) {
					MIRORELItem detail = (MIRORELItem) detailitems[k];
					if (compare(master,detail, jointype, conditions,cache)){
						resultSet.Add(join(master, (MIRORELItem)detailitems[k],ctx, parseCache));
						if (!joinedM.Contains(master)) joinedM.Add(master);
						if (!joinedD.Contains(detail)) {
							joinedD.Add(detail);
						}
					}
				}
			}
			
			// Check if all the items for left outer join or inner join are done. Or, all the item for the right outer join are done.
			if ((joinedM.Count < masteritems.Count) && (jointype.Equals(LeftOuterJoin) || jointype.Equals(FullOuterJoin))) {
				// left outer join - populate what is left
				for (int i=0; i<masteritems.Count; i++) {
					MIRORELItem item = (MIRORELItem)masteritems[i];
					if (!joinedM.Contains(item)) {
						resultSet.Add(join(item,null,ctx,parseCache));
					}
				}
			}
			// Unmatched detail items are added after the unmatched master ones, each without any
			// master attributes.
			if ((joinedD.Count<detailitems.Count) && (jointype.Equals(RightOuterJoin) || jointype.Equals(FullOuterJoin))) {
				for (int i=0; i<detailitems.Count; i++) {
					MIRORELItem item = (MIRORELItem) detailitems[i];
					if (!joinedD.Contains(item)) {
						resultSet.Add(join(null,item,ctx,parseCache));
					}
				}
			}
			return resultSet;
		}

		/// <summary>
		/// The master's attributes are copied first, so a clashing detail attribute gets a suffix:
		/// "title" in both becomes "title_detail", and if that name is also taken,
		/// "title_detail_detail".
		/// </summary>
		static MIRORELItem join(MIRORELItem master, MIRORELItem detail, MIRORELContext ctx, ObjectHashtable cache) {
			MIRORELItem rst=ctx.CreateItem();
			
			if (master!=null) {
				rst.CopyFrom(master);
			}
			if (detail!=null) {
				String[] attrList=detail.ListAttrs();
				for(int i=0;i<attrList.Length;i++){
					String aname=attrList[i];
					
					//in case attribute name has been used we add an _detail to it
					if (cache.ContainsKey(aname) && rst.GetAttrCount((String)cache[aname])==0) {
						aname=(String)cache[aname];
					} else {
						while (rst.GetAttrCount(aname)>0) {
							aname=aname+"_detail";
						}
						cache[attrList[i]]=aname; //cache the mapping for performance
					}
					
					// Every value of the attribute is copied at its own index under the chosen
					// name.
					for(int j=0;j<detail.GetAttrCount(attrList[i]);j++){
						rst.SetAttr(aname, detail.GetAttr(attrList[i],j), j);
					}
				}
			}
			
			return rst;
		}


		/// <summary>
		/// Conditions are ANDed and checking stops at the first failure; a cross join skips them
		/// and pairs everything.
		/// </summary>
		static bool compare(MIRORELItem masteritem, MIRORELItem detailitem, String jointype, ArrayList conditions, ObjectHashtable cache){
			bool rtrn_b;
			if (jointype.Equals(CrossJoin)) { // cross join is a special case
				rtrn_b = true;
			} else {
				rtrn_b = true;
				for (int j=0; j<conditions.Count; j++) {
					if (!((JoinCondition)conditions[j]).Matches(masteritem, detailitem, cache)) {
						rtrn_b = false;
						break;
					}
				}
			}
			
			return rtrn_b;
		}

		private void populateConditionList(MIRORELContext ctx) {
			// Conditions are paired by index, so master:attr i goes with detail:attr i and
			// conditionop i.
			int mcnt = ctx.GetInputCount("master:attr");
			int dcnt = ctx.GetInputCount("detail:attr");
			if (mcnt!=dcnt) {
				throw JoinHelpers.CreateException("The numbers of master:attr and detail:attr do not match.");
			}
			if (!(jointype.Equals(CrossJoin) || mcnt>0)){
				throw JoinHelpers.CreateException("The " + jointype + " needs one valid join condition at least.");
			}
			int copcnt=ctx.GetInputCount("conditionop");
			for (int i=0; i<mcnt;i++) {
				String op=null;
				// A missing or empty operator defaults to "=", e.g. two attribute pairs with a
				// single operator ">" give ">" and then "=".
				if (copcnt>i) {
					op=ctx.GetInput("conditionop",i);
				}
				conditionList.Add(new JoinCondition(ctx.GetInput("master:attr",i), ctx.GetInput("detail:attr",i), JoinHelpers.IsEmpty(op)? "=":op));
			}
		}
    }
}
